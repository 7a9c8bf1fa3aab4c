// Stand-in for the Unity engine: UI components, the event system, scene loading and value-changed events.
// Nothing is drawn; each component keeps the values the game sets and raises its events on change.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events {
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0> {
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) {
			this.listeners.Add(call);
		}

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> listener in this.listeners.ToArray()) {
				listener(arg0);
			}
		}
	}
}

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;

		// No tween here: the colour is set at once.
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			// Unity tweens the renderer's colour and leaves color unchanged. Here color itself
			// changes.
			this.color = new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : this.color.a);
		}
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
	}

	public class Slider : MonoBehaviour {
		private float sliderValue;

		public UnityEvent<float> onValueChanged = new UnityEvent<float>();

		public float value {
			get { return this.sliderValue; }
			set {
				// The range is fixed at 0 to 1 here. Unity clamps to the slider's minValue and
				// maxValue.
				float clamped = Math.Clamp(value, 0f, 1f);
				if (clamped != this.sliderValue) {
					this.sliderValue = clamped;
					this.onValueChanged.Invoke(clamped);
				}
			}
		}
	}

	public class Toggle : MonoBehaviour {
		private bool toggleIsOn;

		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		public bool isOn {
			get { return this.toggleIsOn; }
			set {
				if (value != this.toggleIsOn) {
					this.toggleIsOn = value;
					this.onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class CanvasScaler : MonoBehaviour {
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public float scaleFactor = 1f;
	}

	public class VerticalLayoutGroup : MonoBehaviour {
		public float spacing;
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public static EventSystem current { get; private set; }

		public GameObject currentSelectedGameObject { get; private set; }

		public void SetSelectedGameObject(GameObject selected) {
			this.currentSelectedGameObject = selected;
		}

		// No UI layout is laid out, so the pointer is over no UI object.
		public bool IsPointerOverGameObject() {
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId) {
			return false;
		}

		private void OnEnable() {
			current = this;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The registered scene replaces the current one on the next frame.
		public static AsyncOperation LoadSceneAsync(string sceneName) {
			return PlayerLoop.LoadSceneAsync(sceneName);
		}
	}
}

namespace UnityEngine.Profiling {
	// The game names this namespace but calls nothing in it.
	public static class Profiler {
	}
}

namespace UnityEngine {
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
}
