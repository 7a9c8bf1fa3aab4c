/*
 * Moves the camera to match the stack: it raises or lowers the camera when the controller reports
 * a new stack level, and rotates it around the block stack's centre about the vertical axis. It
 * keeps a running total of the angle applied, so ResetCamera can turn it back and return it to its
 * starting position.
 */
using LanroRex.Unity.Animation;
using UnityEngine;

public class MainCameraController : MonoBehaviour {
	private GameState gameState;
	private Vector3 startingPosition;
	private Vector3 currentOrigin;
	private float rotationAngle;
	public GameObject game;

	private void OnStackLevelChanged(object sender, Fensania.Models.LevelEventArgs e) {
		Vector3 newPosition = new Vector3(
			gameObject.transform.position.x,
			startingPosition.y + (e.Level - 1) * gameState.cameraMovementOnLevelChange,
			gameObject.transform.position.z
		);
		gameObject.transform.position = newPosition;
	}

	public void RotateCamera(float angle) {
		currentOrigin = gameState.GetBlockStackCenterinXZPlane();
		Vector3 axis = new Vector3(0, 1, 0);

		gameObject.transform.RotateAround(currentOrigin, axis, angle);
		rotationAngle += angle;
	}

	public void ResetCamera() {
		Vector3 axis = new Vector3(0, 1, 0);
		// Turning back by the total restores the camera's orientation around the last origin used
		// by RotateCamera.
		gameObject.transform.RotateAround(currentOrigin, axis, -rotationAngle);
		rotationAngle = 0f;
		// This also removes any height added by level changes, until the next StackLevelChanged
		// event.
		gameObject.transform.position = startingPosition;
	}

	// Use this for initialization
	void Start () {
		gameState = game.GetComponent<GameState>();
		gameState.Controller.StackLevelChanged += OnStackLevelChanged;
		startingPosition = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		currentOrigin = gameState.GetBlockStackCenterinXZPlane();
	}
	
	// Update is called once per frame
	void Update () {

	}
}
