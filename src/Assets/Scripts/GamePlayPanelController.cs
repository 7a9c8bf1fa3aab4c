/*
 * Shows the on-screen pause, flip and spin buttons only on devices that report touch support, and
 * hides them elsewhere.
 */
using UnityEngine;


public class GamePlayPanelController : MonoBehaviour {
    
    GameObject pauseButton;
    GameObject flipButton;
    GameObject spinButton;
    // Use this for initialization
    void Start () {
        // GameObject.Find returns only active objects, so the three buttons must be active when
        // Start runs; the visibility is decided once.
        pauseButton = GameObject.Find("PauseButton");
        flipButton = GameObject.Find("FlipButton");
        spinButton = GameObject.Find("SpinButton");
        SetButtonsVisible(Input.touchSupported);
    }
	
	// Update is called once per frame
	void Update () {

    }

    private void SetButtonsVisible(bool visible)
    {
        pauseButton.SetActive(visible);
        flipButton.SetActive(visible);
        spinButton.SetActive(visible);
    }
}
