/*
 * Fills the high score dialog from the game state's high score list and sizes its stack of panels.
 * Start looks up the GameState component and the dialog panels by scene name once; after that,
 * Start and every Update call UpdateDisplay. UpdateDisplay writes each rank row's date, step count
 * and color, then calls UpdatePanelLayout, which shows the alert panel only while a new high score
 * index is set. Rows are filled from the end of the list backwards, so the last list entry appears
 * in rank 1.
 */
using Fensania.Models;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HighScoresController : MonoBehaviour {
	private readonly string DATE_FORMAT = "d-MMM-yyyy";
	GameState gameState;
	public GameObject game;
	private GameObject highScoresHeaderPanel;
	private GameObject highScoresAlertPanel;
	private GameObject highScoresContentPanel;
	private GameObject highScoresActionPanel;
	private VerticalLayoutGroup verticalLayoutGroup;
	private Color normalColor = new Color(0.54f, 0.5f, 0.51f);
	private Color highlightColor = new Color(0f, 0f, 0.0f);

    void Start () {
		this.gameState = this.game.GetComponent<GameState>();
		// These lookups run once, and GameObject.Find only returns active objects, so all four
		// panels must be active at Start; the alert panel is cached here because UpdatePanelLayout
		// later deactivates it.
		this.verticalLayoutGroup = GameObject.Find("HighScoresDialogPanel").GetComponent<VerticalLayoutGroup>();
		this.highScoresHeaderPanel = GameObject.Find("HighScoresHeaderPanel");
		this.highScoresAlertPanel = GameObject.Find("HighScoresAlertPanel");
        this.highScoresContentPanel = GameObject.Find("HighScoresContentPanel");
        this.highScoresActionPanel = GameObject.Find("HighScoresActionPanel");
        this.UpdateDisplay();
	}
	
    void Update () {
        // The dialog is rebuilt every frame, so it follows changes to the list and to
        // NewHighScoreIndex without any notification.
        this.UpdateDisplay();
	}

	/// <summary>
	/// Update the top 3 high score display
	/// </summary>
    private void UpdateDisplay() {
		List<HighScore> highScores = this.gameState.HighScoreList.HighScores;

		// Walks the list backwards: with 2 entries, row 1 shows entry 1, row 2 shows entry 0, and
		// any further rows show dashes.
		int highScoreIndex = highScores.Count - 1;

		for (int rank = 0; rank < GameState.MAX_HIGH_SCORES; rank++) {
			// Row objects are found by the suffix rank + 1, so HighScoreRankText1 through the
			// MAX_HIGH_SCORES row must exist in the scene.
			GameObject rankGameObject = GameObject.Find("HighScoreRankText" + (rank + 1));
			GameObject dateGameObject = GameObject.Find("HighScoreDateText" + (rank + 1));
			GameObject stepsGameObject = GameObject.Find("HighScoreStepsText" + (rank + 1));

			Text rankTextComponent = rankGameObject.GetComponent<Text>();
			Text dateTextComponent = dateGameObject.GetComponent<Text>();
			Text stepsTextComponent = stepsGameObject.GetComponent<Text>();

			if (highScoreIndex >= 0) {
				HighScore highScore = highScores[highScoreIndex];

				System.DateTime date = new System.DateTime(highScore.GameDateTicks);

				dateTextComponent.text = date.ToString(DATE_FORMAT);
				stepsTextComponent.text = highScore.HeroSteps.ToString();
				
				// The color is chosen by the list index, not by the row number, and GetTextColor
				// compares that index with NewHighScoreIndex.
				rankTextComponent.color = this.GetTextColor(highScoreIndex);
				dateTextComponent.color = this.GetTextColor(highScoreIndex);
				stepsTextComponent.color = this.GetTextColor(highScoreIndex);
				
				highScoreIndex--;
			}
			else {
				// Empty rows keep their rank text; only the date and steps are blanked.
				dateTextComponent.text = "-";
				stepsTextComponent.text = "-";

				// Passing -1 keeps empty rows in the normal color whenever NewHighScoreIndex holds
				// an index of zero or more.
				rankTextComponent.color = this.GetTextColor(-1);
				dateTextComponent.color = this.GetTextColor(-1);
				stepsTextComponent.color = this.GetTextColor(-1);
			}
		}

        this.UpdatePanelLayout();
	}

	/// <summary>
	/// Color the text: Normal or Highlight
	/// </summary>
	/// <param name="rankIndex">Rank index.</param>
	private Color GetTextColor(int rankIndex) {
		if (this.gameState.NewHighScoreIndex.HasValue) {
			if (rankIndex == this.gameState.NewHighScoreIndex) {
				return this.highlightColor;
			}
			else {
				return this.normalColor;
			}
		}
		else {
			return this.normalColor;
		}
	}

	/// <summary>
	/// Update the layout of individual panels, and the overall vertical stack
	/// </summary>
	private void UpdatePanelLayout() {
		float totalHeight = 0f;
		totalHeight = AddPanelToVerticalStack(this.highScoresHeaderPanel, totalHeight);
		if (this.gameState.NewHighScoreIndex.HasValue) {
			this.highScoresAlertPanel.SetActive(true);
            totalHeight = AddPanelToVerticalStack(this.highScoresAlertPanel, totalHeight);
		}
		else {
			this.highScoresAlertPanel.SetActive(false);
		}
		totalHeight = AddPanelToVerticalStack(this.highScoresContentPanel, totalHeight);
		totalHeight = AddPanelToVerticalStack(this.highScoresActionPanel, totalHeight);
	}

	/// <summary>
	/// Adds the height of the panel to the vertical stack, including spacing
	/// </summary>
	/// <returns>The total height so far.</returns>
	/// <param name="panelGameObject">Panel game object.</param>
	/// <param name="totalHeight">Total height.</param>
	private float AddPanelToVerticalStack(GameObject panelGameObject, float totalHeight) {
		RectTransform rt = panelGameObject.GetComponent<RectTransform>();
		// Adds the panel's rect height plus the layout group's spacing; for example, a 40 high
		// panel with spacing 10 on a total of 0 returns 50.
		return totalHeight += rt.rect.height + this.verticalLayoutGroup.spacing;
	}
}
