/*
 * Fills the attached UI Text once, in Start, with a fixed help listing of key bindings.
 * Development builds get an extra section of debug-only keys. The listing is hard-coded text and
 * is not read from any input configuration, so it stays the same when bindings change. Update is
 * empty, so the text is never refreshed after Start.
 */
using Fensania.Models;
using LanroRex.Unity.Animation;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class KeysPanelController : MonoBehaviour {
	private Text text;

	// Use this for initialization
	void Start () {
		// The Text must sit on the same GameObject as this component, because the finished listing
		// is written into it in a single assignment at the end of Start.
		text = GetComponent<Text>();
		var sb = new StringBuilder();

		sb.AppendLine("Default Keys - Modify on Game Launcher Screen:");
		sb.AppendLine(" K: Show/Hide Keys");
		sb.AppendLine(" ESC: Quit");
		sb.AppendLine(" N: New game");
		sb.AppendLine(" Left: Move the block left");
		sb.AppendLine(" Right: Move the block right");
		sb.AppendLine(" Up: Move the block away from you");
		sb.AppendLine(" Down: Move the block towards you");
		sb.AppendLine(" Shift+Down: Move the block down");
		sb.AppendLine(" Shift+Left: Rotate the block stack (reverse)");
		sb.AppendLine(" Shift+Right: Rotate the block stack");
		sb.AppendLine(" Ctrl+Left: Rotate the block (reverse)");
		sb.AppendLine(" Ctrl+Right: Rotate the block");
		sb.AppendLine(" Ctrl+Up: Flip the block");
		sb.AppendLine(" Ctrl+Down: Flip the block (reverse)");

		// Debug.isDebugBuild is true in the Unity editor and in players built as Development
		// Build. Release players show only the default list above.
		if (Debug.isDebugBuild) {
			sb.AppendLine(" \\: Debug mode on/off");
			// AppendLine with an empty string adds only a newline, which leaves a blank line
			// between the default keys and the debug heading.
			sb.AppendLine(string.Empty);
			sb.AppendLine("Debug Mode Only:");
			sb.AppendLine(" T: Auto drop on/off");
			sb.AppendLine(" R: Random piece on/off");
			sb.AppendLine(" [: Reduce drop seconds");
			sb.AppendLine(" ]: Increase drop seconds");
			sb.AppendLine(" G: Move Fensania left");
			sb.AppendLine(" J: Move Fensania right");
			sb.AppendLine(" Y: Move Fensania up");
			sb.AppendLine(" H: Move Fensania down");
			sb.AppendLine(" Shift+Up: Move the block up");
			sb.AppendLine(" Z: Rotate the block around the X axis");
			sb.AppendLine(" Shift+Z: Rotate the block around the X axis (reverse)");
			sb.AppendLine(" X: Rotate the block around the Y axis");
			sb.AppendLine(" Shift+X: Rotate the block around the Y axis (reverse)");
			sb.AppendLine(" C: Rotate the block around the Z axis");
			sb.AppendLine(" Shift+C: Rotate the block around the Z axis (reverse)");
			sb.AppendLine(" 0-9: Select a specific shape");
			sb.AppendLine(" Shift+0-9: Change the size of the stack");
			sb.AppendLine(" O: Decrease sequence length");
			sb.AppendLine(" P: Increase sequence length");
			sb.AppendLine(" L: Sequence feature on/off");
			sb.AppendLine(" B: Update the hero route");
		}

		// The StringBuilder is turned into one string and assigned once; nothing else in this
		// component writes the text again.
		text.text = sb.ToString();
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
