// Stand-in for the Unity engine: keyboard, mouse, touch and axis input. The axis and button names come from
// ProjectSettings/InputManager.txt; the stand-in-only calls at the bottom press, hold and release keys, move the mouse,
// touch and set axes, as a player's devices would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, Period, Backslash, LeftBracket, RightBracket,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
		JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}

	public enum TouchPhase {
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int fingerId { get; set; }
	}

	public static class Input {
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static readonly List<Touch> touches = new List<Touch>();
		private static Dictionary<string, (KeyCode[] positive, KeyCode[] negative)> bindings;

		public static bool mousePresent {
			// Always true in this stub, whereas Unity reports whether a mouse is attached.
			get { return true; }
		}

		public static bool touchSupported { get; set; }

		public static bool multiTouchEnabled { get; set; }

		public static Vector3 mousePosition { get; private set; }

		public static int touchCount {
			get { return touches.Count; }
		}

		public static Touch GetTouch(int index) {
			return touches[index];
		}

		public static string[] GetJoystickNames() {
			// Always empty in this stub; Unity lists the connected joysticks' names.
			return new string[0];
		}

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return pressed.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key) {
			return released.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return GetKey(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button) {
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonUp(int button) {
			return GetKeyUp(KeyCode.Mouse0 + button);
		}

		public static bool GetButton(string buttonName) {
			return Keys(buttonName).Any(GetKey);
		}

		public static bool GetButtonDown(string buttonName) {
			return Keys(buttonName).Any(GetKeyDown);
		}

		public static bool GetButtonUp(string buttonName) {
			return Keys(buttonName).Any(GetKeyUp);
		}

		// Keys held give -1, 0 or 1; otherwise the device's axis value.
		public static float GetAxisRaw(string axisName) {
			(KeyCode[] positive, KeyCode[] negative) = Binding(axisName);
			float value = (positive.Any(GetKey) ? 1f : 0f) - (negative.Any(GetKey) ? 1f : 0f);
			return value != 0f ? value : axes.GetValueOrDefault(axisName);
		}

		public static float GetAxis(string axisName) {
			// Returns the raw value in this stub, without the sensitivity and gravity smoothing
			// Unity applies to keyboard axes.
			return GetAxisRaw(axisName);
		}

		private static IEnumerable<KeyCode> Keys(string name) {
			(KeyCode[] positive, KeyCode[] negative) = Binding(name);
			return positive.Concat(negative);
		}

		private static (KeyCode[] positive, KeyCode[] negative) Binding(string name) {
			if (bindings == null) {
				bindings = new Dictionary<string, (KeyCode[], KeyCode[])>();
				foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "InputManager.txt"))) {
					if (line.Trim().Length == 0 || line.StartsWith("#")) {
						continue;
					}
					string[] nameAndKeys = line.Split('=');
					string[] sides = nameAndKeys[1].Split('/');
					bindings[nameAndKeys[0].Trim()] = (ParseKeys(sides[0]), sides.Length > 1 ? ParseKeys(sides[1]) : new KeyCode[0]);
				}
			}
			if (!bindings.TryGetValue(name, out var binding)) {
				throw new ArgumentException("Input Axis " + name + " is not setup.");
			}
			return binding;
		}

		private static KeyCode[] ParseKeys(string keys) {
			return keys.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<KeyCode>).ToArray();
		}

		// Stand-in only: what the player's devices do.
		public static void PressKey(KeyCode key) {
			if (held.Add(key)) {
				pressed.Add(key);
			}
		}

		public static void ReleaseKey(KeyCode key) {
			if (held.Remove(key)) {
				released.Add(key);
			}
		}

		public static void SetAxis(string axisName, float value) {
			Binding(axisName);
			axes[axisName] = value;
		}

		public static void MoveMouse(Vector3 position) {
			mousePosition = position;
		}

		// One finger; it stays down, stationary, until it ends.
		public static void SetTouch(Vector2 position, TouchPhase phase) {
			touches.Clear();
			touches.Add(new Touch { position = position, phase = phase });
		}

		internal static void EndFrame() {
			pressed.Clear();
			released.Clear();
			if (touches.Count > 0) {
				Touch touch = touches[0];
				touches.Clear();
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					touches.Add(new Touch { position = touch.position, phase = TouchPhase.Stationary });
				}
			}
		}
	}
}
