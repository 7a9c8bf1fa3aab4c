/*
 * Selects a UI object by setting it, clearing the selection and setting it again, so the selection
 * is reapplied even when that object was already selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace LanroRex.Unity.UI {
	public static class SafeSelect {

		public static void Select(EventSystem eventSystem, GameObject selectedGameObject) {
			eventSystem.SetSelectedGameObject(selectedGameObject);
			Reselect(eventSystem);
		}

		public static void Reselect(EventSystem eventSystem) {
			GameObject selectedGameObject = eventSystem.currentSelectedGameObject;
			eventSystem.SetSelectedGameObject(null);
			eventSystem.SetSelectedGameObject(selectedGameObject);
		}
	}
}
