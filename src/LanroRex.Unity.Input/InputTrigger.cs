using UnityEngine;

namespace LanroRex.Unity.Input {
	/// <summary>
	/// Auto-repeat for a held button or axis. It fires on press, then at most Speed times per
	/// second while held.
	/// </summary>
	public class InputTrigger {
        public InputTrigger(float speed = 1.0f) {
			this.Speed = speed;
		}

		public float Speed { get; set; }

		private float lastTriggerTime;

		/// <summary>
		/// The raw value must already lean the requested way. Then either the smoothed axis must
		/// pass half or the button must be held. A direction of 0 always gives false.
		/// </summary>
		public bool IsInputPresent(string buttonOrAxisName, int direction) {
			// direction should be -1 if negative button/axis, 1 if positive
            if (direction < 0 && UnityEngine.Input.GetAxisRaw(buttonOrAxisName) < 0f) {
                // analog axis
                return (UnityEngine.Input.GetAxis(buttonOrAxisName) < -0.5f || UnityEngine.Input.GetButton(buttonOrAxisName));
            }
			else if (direction > 0 && UnityEngine.Input.GetAxisRaw(buttonOrAxisName) > 0f) {
                // analog axis
                return (UnityEngine.Input.GetAxis(buttonOrAxisName) > 0.5f || UnityEngine.Input.GetButton(buttonOrAxisName));
            } else {
                return false;
            }
		}

        public bool IsTriggered(string buttonOrAxisName, int direction) {
            bool triggered = false;

			if (IsInputPresent(buttonOrAxisName, direction)) {
				// speed is 1/repeat rate
				if (this.Speed * (Time.fixedTime - lastTriggerTime) > 1.0) {
						lastTriggerTime = Time.fixedTime;
						triggered = true;
					}
			}
                
			// Each time the button or key goes up we reset the last trigger time to accelerate the repeat rate on the next press
			if (UnityEngine.Input.GetButtonUp(buttonOrAxisName)) {
                // With zero stored, the next press fires as soon as fixedTime exceeds 1/Speed.
                lastTriggerTime = 0.0f;
            }

            return triggered;
        }

    }
}
