using UnityEngine;

namespace LanroRex.Util {
	public class CameraController : MonoBehaviour {
		public bool cameraControlEnabled = false;

		public float moveSpeed = 1f;
		public float rotateSpeed = 1f;
		public float scrollSpeed = 1f;

		void Start () {
		
		}
		
		void Update () {
		
		}

		/// <summary>
		/// Runs on the physics step and does nothing until cameraControlEnabled is set.
		/// </summary>
		void FixedUpdate () {
			if (!cameraControlEnabled) {
				return;
			}

			// Camera movement/rotation handling:
			// 	Mouse Right Button Drag: rotate on horizontal against the vertical axis
			// 	Mouse Left Button Drag: rotate on vertical against the horizontal axis
			// 	W & S: fly forward and backward
			// 	A & D: fly lateral
			// 	Left Control: combine with WASD to fly vertical

			float rotateX = Input.GetAxis("Mouse X") * this.rotateSpeed;
			float rotateY = Input.GetAxis("Mouse Y") * this.rotateSpeed;
			
			// The right button wins, so with both buttons held only the right-drag rotation
			// applies.
			if (Input.GetMouseButton(1)) {
				transform.Rotate(new Vector3(rotateY, 0f, -rotateX));
			}
			else if (Input.GetMouseButton(0)) {
				transform.Rotate(new Vector3(rotateY, rotateX, 0f));
			}

			float moveX = Input.GetAxis("Horizontal") * moveSpeed;
			float moveZ = Input.GetAxis("Vertical") * moveSpeed;

			// The scroll wheel only moves the camera when the Vertical axis is idle, so keys take
			// priority over the wheel.
			if (moveZ == 0f) {
				// Also allow the scroll wheel to control z movement
				moveZ = Input.GetAxis("Mouse ScrollWheel") * scrollSpeed;
			}

			// Holding Left Control turns forward input into local vertical movement.
			if (UnityEngine.Input.GetKey(KeyCode.LeftControl)) {
				transform.Translate(new Vector3(moveX, moveZ, 0f));
			}
			else {
				transform.Translate(new Vector3(moveX, 0f, moveZ));
			}
		}
	}
}
