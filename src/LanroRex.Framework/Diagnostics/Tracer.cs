/*
 * Sends a context string to any Trace subscribers; with no subscribers, DoTrace does nothing.
 */
using System;

namespace LanroRex.Diagnostics {
	public static class Tracer {
		public static event EventHandler<TraceEventArgs> Trace;
		
		public static void DoTrace(object sender, string context) {
			if (Trace != null) {
				Trace(sender, new TraceEventArgs(context));
			}
		}
	}
}
