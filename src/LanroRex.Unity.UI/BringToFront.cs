/*
 * Moves this object to last among its siblings whenever it is enabled, so Unity UI draws it above
 * them.
 */
using UnityEngine;

namespace LanroRex.Unity.UI {
	public class BringToFront : MonoBehaviour {
		void OnEnable () {
			transform.SetAsLastSibling();
		}
	}
}
