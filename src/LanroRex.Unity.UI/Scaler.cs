/*
 * Converts reference-resolution values to screen pixels using the ratio of screen size to the
 * scaler's reference resolution on each axis. For example, a width of 1920 with a reference of 960
 * turns an x of 100 into 200.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LanroRex.Unity.UI {
	public static class Scaler {
		public static float ScaleX(CanvasScaler canvasScaler, float x) {
			float screenWidth = Screen.width;
			float widthFactor = screenWidth / canvasScaler.referenceResolution.x;
			return x * widthFactor;
		}

		public static float ScaleY(CanvasScaler canvasScaler, float y) {
			float screenHeight = Screen.height;
			float heightFactor = screenHeight / canvasScaler.referenceResolution.y;
			return y * heightFactor;
		}
	}
}
