/*
 * Keeps one static stack of panels. Showing a panel hides the one beneath and selects a given
 * object. Closing a panel hides it and restores the panel below, together with the object chosen
 * when that panel was shown. Floating panels bypass the stack.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace LanroRex.Unity.UI {
	public static class WindowManager {
		internal class WindowStackItem {
			public WindowStackItem(GameObject panel, GameObject selectedGameObject) {
				this.Panel = panel;
				this.SelectedGameObject = selectedGameObject;
			}

			public GameObject Panel { get; set; }
			public GameObject SelectedGameObject { get; set; }
		}

		private static Stack<WindowStackItem> windowStack = new Stack<WindowStackItem>();

		public static void Show(GameObject panel, EventSystem eventSystem, GameObject selectedGameObject) {
			// Suppress the panel below
			if (windowStack.Count > 0) {
				WindowStackItem suppressablePanel = windowStack.Peek();
				suppressablePanel.Panel.SetActive(false);
			}

			// Show and select panel above
			WindowStackItem windowStackItem = new WindowStackItem(panel, selectedGameObject);
			windowStack.Push(windowStackItem);
			panel.SetActive(true);

			SafeSelect.Select(eventSystem, selectedGameObject);
		}

		public static void Close(EventSystem eventSystem) {
			// Hide the top panel
			WindowStackItem windowStackItem = windowStack.Peek();
			windowStackItem.Panel.SetActive(false);
			windowStack.Pop();
			if (windowStack.Count == 0) {
				return;
			}

			// Show and select the next panel down
			windowStackItem = windowStack.Peek();
			windowStackItem.Panel.SetActive(true);
			
			// Restores the selection saved at Show, not any later selection the user made on that
			// panel.
			SafeSelect.Select(eventSystem, windowStackItem.SelectedGameObject);
		}

		public static void ShowFloating(GameObject panel, bool isVisible) {
			panel.SetActive(isVisible);
		}

		/// <summary>
		/// Returns null when nothing is shown; floating panels are never returned because they are
		/// not on the stack.
		/// </summary>
		public static GameObject GetCurrentShown() {
			if (windowStack.Count > 0) {
				return windowStack.Peek().Panel;
			}
			else {
				return null;
			}
		}
	}
}
