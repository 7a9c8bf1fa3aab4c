/*
 * Event arguments holding a single context string, fixed at construction.
 */
using System;

namespace LanroRex.Diagnostics {
	public class TraceEventArgs : EventArgs {
		private readonly string context;

		public TraceEventArgs(string context) {
			this.context = context;
		}

		public string Context {
			get { return this.context; }
		}
	}
}
