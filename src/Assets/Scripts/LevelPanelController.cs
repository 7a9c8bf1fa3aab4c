/*
 * Shows the hero's current step count on the attached Text every frame, or the prompt "Climb!"
 * while that count is zero.
 */
using Fensania.Models;
using LanroRex.Unity.Animation;
using UnityEngine;
using UnityEngine.UI;

public class LevelPanelController : MonoBehaviour {
	private GameState gameState;
	private Text text;
	public GameObject game;

	// Use this for initialization
	void Start () {
        gameState = game.GetComponent<GameState>();
		text = GetComponent<Text>();
		UpdateDisplay();
	}
	
	// Update is called once per frame
	void Update () {
        UpdateDisplay();
    }

    private void UpdateDisplay()
    {
		// Only zero gets the prompt. Any other value is shown as a number; for example, 3 gives
		// "Steps:  3".
		if(gameState.Controller.CurrentHeroSteps == 0) {
			text.text = "Climb!";
		}
		else {
			text.text = "Steps:  " + gameState.Controller.CurrentHeroSteps;
		}
    }
}
