/*
 * Reads input and platform capabilities from Unity's Input, SystemInfo and Application once at
 * construction, then answers whether named input methods are available. A later change, such as a
 * joystick being plugged in, is not seen until a new instance is made.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SystemProperties {
	public SystemProperties() {
		this.hasMouse = Input.mousePresent;
		this.touchSupported = Input.touchSupported;
		this.OSFamily = SystemInfo.operatingSystemFamily.ToString();
		this.runtimePlatform = Application.platform;
		this.multiTouchSupported = Input.multiTouchEnabled;

		// Editor and player variants both count, so the checks behave the same in the editor as in
		// a build for that OS.
		this.isWindowsPlatform = runtimePlatform == RuntimePlatform.WindowsEditor || runtimePlatform == RuntimePlatform.WindowsPlayer;
		this.isOSXPlatform = runtimePlatform == RuntimePlatform.OSXEditor || runtimePlatform == RuntimePlatform.OSXPlayer;
		this.isLinuxPlatform = runtimePlatform == RuntimePlatform.LinuxEditor || runtimePlatform == RuntimePlatform.LinuxPlayer;
		this.isWebGLPlatform = runtimePlatform == RuntimePlatform.WebGLPlayer;
		this.isWindowsStorePlatform = runtimePlatform == RuntimePlatform.WSAPlayerX86 || runtimePlatform == RuntimePlatform.WSAPlayerARM || runtimePlatform == RuntimePlatform.WSAPlayerX64;

		if (Input.GetJoystickNames().Length == 0) {
			this.hasJoystick = false;
		}
		else {
			this.hasJoystick = true;
		}
	}

	public string OSFamily { get; set; }
	public RuntimePlatform runtimePlatform { get; set; }

	public bool hasMouse { get; set; }
	public bool touchSupported { get; set; }
	public bool hasJoystick { get; set; }
	public bool multiTouchSupported { get; set; }

	public bool isWindowsPlatform { get; set; }
	public bool isOSXPlatform { get; set; }
	public bool isLinuxPlatform { get; set; }
	public bool isWebGLPlatform { get; set; }
	public bool isWindowsStorePlatform { get; set; }
	public bool isMobileDevice { get; set; }

	/// <summary>
	/// These are the names that IsInputMethodSupported accepts; they are compared
	/// case-insensitively with the invariant culture, so "mouse" matches MOUSE.
	/// </summary>
	public static class InputMethodStrings {
		public static string JOYSTICK = "Joystick";
		public static string MOUSE = "Mouse";
		public static string KEYBOARD = "Keyboard";
		public static string TOUCH = "Touch";
		public static string MULTITOUCH = "MultiTouch";
	}

	/// <summary>
	/// Returns true only when the name matches a method whose flag is set. A keyboard is assumed
	/// only on Windows, macOS and Linux, so it is false on WebGL or Windows Store, and unknown
	/// names also give false.
	/// </summary>
	public bool IsInputMethodSupported(string inputMethod) {
		if (inputMethod.Equals(InputMethodStrings.JOYSTICK, StringComparison.InvariantCultureIgnoreCase) && this.hasJoystick) {
			return true;
		}
		if (inputMethod.Equals(InputMethodStrings.MOUSE, StringComparison.InvariantCultureIgnoreCase) && this.hasMouse) {
			return true;
		}
		if (inputMethod.Equals(InputMethodStrings.TOUCH, StringComparison.InvariantCultureIgnoreCase) && this.touchSupported) {
			return true;
		}
		if (inputMethod.Equals(InputMethodStrings.MULTITOUCH, StringComparison.InvariantCultureIgnoreCase) && this.multiTouchSupported) {
			return true;
		}
		if (inputMethod.Equals(InputMethodStrings.KEYBOARD, StringComparison.InvariantCultureIgnoreCase)) {
			if (this.isWindowsPlatform || this.isOSXPlatform || this.isLinuxPlatform) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// ANDs every result, so one unsupported name gives false and an empty list gives true;
	/// checking continues after a false.
	/// </summary>
	public bool AreAllInputMethodsSupported(List<string> InputMethods) {
		bool supported = true;

		foreach (string inputMethod in InputMethods) {
			supported &= this.IsInputMethodSupported(inputMethod);
		}

		return supported;
	}
}
