/*
 * Event data that carries one value-type state, which is read-only after construction.
 */
using System;

namespace LanroRex.Orchestration {
	public class StateEventArgs<T> : EventArgs where T : struct {
		public StateEventArgs(T stateKind) {
			this.stateKind = stateKind;
		}

		private T stateKind;

		public T StateKind {
			get { return this.stateKind; }
		}
	}
}
