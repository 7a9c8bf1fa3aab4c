/*
 * Event data carrying a read-only progress count of current out of total; no range check is made
 * on either value.
 */
using System;

namespace LanroRex.Unity.Events {
    public class ProgressEventArgs : EventArgs {
        public ProgressEventArgs(int current, int total) {
            this.current = current;
            this.total = total;
        }

        private int current;
        private int total;

        public int Current {
            get { return this.current; }
        }

        public int Total {
            get { return this.total; }
        }

    }
}
