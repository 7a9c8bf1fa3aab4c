/*
 * Detects a double click by comparing the fixed-time stamps of successive presses that are not
 * over a UI element. IsTriggered must be polled every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanroRex.Unity.Input {
    public class DoubleClickTrigger {
        const float DEFAULT_DOUBLE_CLICK_INTERVAL = 0.33f;

		public DoubleClickTrigger(float doubleClickInterval = DEFAULT_DOUBLE_CLICK_INTERVAL) {
            DoubleClickInterval = doubleClickInterval;
        }

        public float DoubleClickInterval { get; set; }

        private float firstClickTime;

        public bool IsTriggered(int button) {
            bool triggered = false;
			if (!EventSystem.current.IsPointerOverGameObject() && UnityEngine.Input.GetMouseButtonDown(button)) {
                // A firstClickTime of zero means no first click is pending, so this press starts a
                // new pair.
                if (firstClickTime == 0.0f) {
                    firstClickTime = Time.fixedTime;
                }
                else {
                    float timeToClick = Time.fixedTime - firstClickTime;

                    // With the default of 0.33, presses at 2.00 and 2.30 trigger and clear the
                    // pending click; presses at 2.00 and 2.50 do not, and 2.50 becomes the new
                    // first click.
                    triggered = timeToClick <= DoubleClickInterval;
                    if (triggered) {
                        firstClickTime = 0.0f;
                    }
                    else {
                        // start the interval over based on this click time
                        firstClickTime = Time.fixedTime;
                    }
                }
            }

            return triggered;
        }
    }
}
