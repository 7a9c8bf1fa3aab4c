/*
 * Every frame while no game is in progress, writes the controller's hero step count into the
 * LevelReachedText label.
 */
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;

public class GameOverPanelController : MonoBehaviour {

    GameState gameState;
    Text levelReachedText;
    public GameObject game;

    // Use this for initialization
    void Start () {
        gameState = game.GetComponent<GameState>();
        // The label is looked up by name once, so it must exist and be active when Start runs.
        levelReachedText = GameObject.Find("LevelReachedText").GetComponent<Text>();       
    }
	
	// Update is called once per frame
	void Update () {

        if (gameState.IsGameInProgress == false)
        {
            levelReachedText.text =  gameState.Controller.CurrentHeroSteps.ToString();
                
         }
         
    }
}
