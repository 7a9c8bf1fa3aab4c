using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Rebuilds the whole debug readout every frame from GameState and live input. Needs a Text
/// component on this object and a game object carrying GameState.
/// </summary>
public class DebugPanelController : MonoBehaviour {

    GameState gameState;
    Text text;
    public GameObject game;

    // Use this for initialization
    void Start () {
        gameState = game.GetComponent<GameState>();
        text = GetComponent<Text>();
    }
	
	// Update is called once per frame
	void Update () {

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("Debug Mode:");
        // Looked up by name every frame. An object named "Canvas" with a CanvasScaler must exist,
        // or this throws.
        GameObject canvas = GameObject.Find("Canvas");
        CanvasScaler cs = canvas.GetComponent<CanvasScaler>();

        sb.AppendLine("Custom: " + gameState.CustomDebugOutput);
        // Display the current resolution
        sb.AppendLine(" Resolution: " + Screen.currentResolution.width + "x" +
            Screen.currentResolution.height + " " + Screen.dpi + "dpi " + 
            cs.scaleFactor + " scale");
        sb.AppendLine(" Auto Move: " + gameState.debugAutoMove.ToString());
        sb.AppendLine(" Starting Drop Speed (seconds): " +
            gameState.pieceStartingDropSpeedSeconds.ToString("0.00"));
        sb.AppendLine(" Random Piece: " + gameState.debugRandomPieceKind.ToString());        
        sb.AppendLine(" Rows: " + gameState.Controller.BlockStack.Rows.ToString());
        sb.AppendLine(" Cols: " + gameState.Controller.BlockStack.Cols.ToString());
        sb.AppendLine(" Ground Level: " + gameState.Controller.BlockStack.GroundLevel.ToString());
        sb.AppendLine(" Seq. Enabled: " + gameState.isSequenceFeatureEnabled.ToString());
        sb.AppendLine(" Seq. Length: " + gameState.sequenceLength.ToString());

        if (Input.mousePresent)
        {
            sb.AppendLine(" Mouse x,y: " + Input.mousePosition.x + ", " + Input.mousePosition.y);
        }

        // JVertical is the left/right and is set by joystick pad buttons like "2-10" or 
        // keyboard  left/right and is defined under Input=>Vertical given to us by unity.  The 
        // jVertical value is not sent back to us form END canmvas.
        sb.AppendLine(" JMovePieceHoriontal:" + Input.GetButtonDown("JMovePieceHorizontal").ToString() + ", "
            + Input.GetAxisRaw("JMovePieceHorizontal"));
        sb.AppendLine(" JMovePieceVertical: " + Input.GetButtonDown("JMovePieceVertical").ToString() + ", "
            + Input.GetAxisRaw("JMovePieceVertical"));
        sb.AppendLine(" Mouse ScrollWheel: " + Input.GetAxis("Mouse ScrollWheel"));


        // Replaces the previous frame's text rather than appending to it.
        text.text = sb.ToString();
    }
}
