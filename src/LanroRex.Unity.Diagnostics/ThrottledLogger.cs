/*
 * Limits Debug.Log output to frames that follow an Update opening the gate. Update must be called
 * each frame before Log.
 */
using UnityEngine;

namespace LanroRex.Unity.Diagnostics {
    public class ThrottledLogger {
		public ThrottledLogger(float outputIntervalSeconds = 0.25f) {
			this.OutputIntervalSeconds = outputIntervalSeconds;
			lastOutputTime = 0.0f;
			outputThisFrame = false;
		}

		public float OutputIntervalSeconds {get;set;}

		private float lastOutputTime;
		private bool outputThisFrame;

		public void Update() {
			// With the default of 0.25 and a last opening at 1.0, the gate opens again once
			// Time.fixedTime reaches 1.25.
			if (Time.fixedTime - lastOutputTime >= this.OutputIntervalSeconds) {
				lastOutputTime = Time.fixedTime;
				outputThisFrame = true;
			}
			else {
				outputThisFrame = false;
			}
		}

		public void Log(object message, UnityEngine.Object context = null) {
			if (outputThisFrame) {
				Debug.Log(message, context);
			}
		}
	}
}
