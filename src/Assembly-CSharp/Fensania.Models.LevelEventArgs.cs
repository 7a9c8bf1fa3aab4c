/*
 * Carries a level number, fixed at construction, as event data.
 */
using System;

namespace Fensania.Models
{
    public class LevelEventArgs : EventArgs
    {
        private int level;

        public LevelEventArgs(int level)
        {
            this.level = level;
        }

        public int Level
        {
            get { return this.level; }
        }
    }
}
