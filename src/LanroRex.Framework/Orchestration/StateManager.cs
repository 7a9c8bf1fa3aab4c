using System;
using System.Collections.Generic;

namespace LanroRex.Orchestration {
	/// <summary>
	/// Tracks running states of type T and a queue of timed begin/end transitions that advances
	/// only through Tick.
	/// </summary>
	public class StateManager<T> where T : struct {
		public event EventHandler<StateEventArgs<T>> StateStarted;
		public event EventHandler<StateEventArgs<T>> StateEnded;

		// The set of states currently running
		private List<T> states = new List<T>();

		internal class StateTransition {
			public StateTransition(T stateKind, StateTransitionKind stateTransitionKind, float occurInSeconds) {
				this.StateKind = stateKind;
				this.StateTransitionKind = stateTransitionKind;
				this.OccurInSeconds = occurInSeconds;
			}

			public StateTransitionKind StateTransitionKind;
			public T StateKind { get; set; }
			public float OccurInSeconds { get; set; }
		}

		// A queue of states waiting to start or end
		private List<StateTransition> stateTransitionQueue = new List<StateTransition>();

		public IEnumerable<T> States { get { return states; } }

        // checks that no states are running and no state transitions are pending
        public bool IsIdle() {
            return (states.Count == 0 && stateTransitionQueue.Count == 0);
        }

		/// <summary>
		/// Clear all active states and queued states
		/// </summary>
		public void Clear() {
			// Dropping states here raises no StateEnded events.
			states.Clear();
			stateTransitionQueue.Clear();
		}

		/// <summary>
		/// Advance the state manager
		/// </summary>
		/// <param name="tickInterval">Tick interval.</param>
		public void Tick(float tickInterval) {
			// Check queued state transitions, and raise the state events that are due
			this.ProcessStateTransitionQueue(tickInterval);
		}

		/// <summary>
		/// Queue a Begin State transition
		/// </summary>
		/// <param name="stateKind">State.</param>
		/// <param name="occurInSeconds">Occur in.</param>
		public void BeginState(T stateKind, float occurInSeconds = 0.0f) {
			// Begin is always queued, even with zero delay, so it takes effect on the next Tick at
			// the earliest.
			StateTransition stateTransition = new StateTransition(stateKind, StateTransitionKind.Begin, occurInSeconds);
			this.stateTransitionQueue.Add(stateTransition);
		}

		public void EndState(T stateKind, float occurInSeconds = 0.0f) {
			// A zero or negative delay ends the state at once and raises StateEnded synchronously,
			// unlike BeginState.
			if (occurInSeconds <= 0.0f) {
				DoEndState(stateKind);
			}
			else {
				StateTransition stateTransition = new StateTransition(stateKind, StateTransitionKind.End, occurInSeconds);
				this.stateTransitionQueue.Add(stateTransition);
			}
		}

		/// <summary>
		/// Check for transitions in the transition queue and raise the appropriate state transition events
		/// </summary>
		/// <param name="deltaTime">Delta time.</param>
		private void ProcessStateTransitionQueue(float deltaTime) {
			// Finished transitions are removed after the loop because changing the list during
			// foreach throws. Handlers run inside that loop, so queuing a delayed transition from
			// one throws too.
			List<StateTransition> stateTransitionsCompleted = new List<StateTransition>();

			foreach (StateTransition stateTransition in this.stateTransitionQueue) {
				// For example, a 1.0 s delay ticked by 0.4 fires on the third tick (0.6, 0.2,
				// -0.2). Transitions due in the same tick fire in queue order.
				stateTransition.OccurInSeconds = stateTransition.OccurInSeconds - deltaTime;
				if (stateTransition.OccurInSeconds <= 0.0f) {
					if (stateTransition.StateTransitionKind == StateTransitionKind.Begin) {
						DoBeginState(stateTransition.StateKind);
					}
					else {
						DoEndState(stateTransition.StateKind);
					}

					stateTransitionsCompleted.Add(stateTransition);
                }
 			}

			foreach (StateTransition x in stateTransitionsCompleted) {
				// StateTransition does not override Equals, so Remove takes out exactly these
				// instances.
				this.stateTransitionQueue.Remove(x);
			}
		}

		private void DoBeginState(T stateKind) {
			// States act as a set. Beginning a running state again adds no duplicate but still
			// raises StateStarted.
			if (!this.states.Contains(stateKind)) {
				states.Add(stateKind);
			}
			if (StateStarted != null) {
				StateStarted(this, new StateEventArgs<T>(stateKind));
			}
		}

		private void DoEndState(T stateKind) {
			// StateEnded is raised even if the state was not running.
			states.Remove(stateKind);
			if (StateEnded != null) {
				StateEnded(this, new StateEventArgs<T>(stateKind));
			}
		}
	}
}
