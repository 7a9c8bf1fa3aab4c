/*
 * Draws a flat grid of line objects under the block stack and keeps it at the stack's current
 * ground level. Start builds the lines once, as children at the starting level, but only when grid
 * drawing is enabled, and then hides the grid. GameStart and GameOver show and hide it. Each stack
 * level change moves this parent object vertically, so all child lines shift together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Fensania.Models;
using LanroRex.Unity.Animation;

public class GroundLevelGridController : MonoBehaviour {

  private GameState gameState;
  /// <summary>
  /// Y at which CreateGrid placed the lines; it stays 0 when no grid was built. Subtracting it
  /// turns the ground level's world y into a shift relative to where the lines already sit.
  /// </summary>
  private float startPosYOffset;

  public GameObject gridBodyPrefab;
  public GameObject gridTipRightPrefab;
  public GameObject gridTipLeftPrefab;
  public GameObject gridLinePrefab;
  public GameObject game;

  private void OnGameStart(object sender, EventArgs e) {
    this.SetGridActive(true);
  }

  private void OnGameEnd(object sender, EventArgs e) {
    this.SetGridActive(false);
  }

  private void OnStackLevelChanged(object sender, LevelEventArgs args) {
    int newGroundLevel = gameState.Controller.BlockStack.GroundLevel;
    BlockStackLocation gridBSL = new BlockStackLocation(0, 0, newGroundLevel);
    Vector3 gridWorldLoc = gameState.BlockStackLocationToGlobal(gridBSL);
    // The parent was at y 0 when the lines were built at startPosYOffset, so this shift puts every
    // line at the new ground level's y minus half a block.
    gridWorldLoc.y -= startPosYOffset + (gameState.blockScale * 0.5f);
    // Only the height changes; x and z keep the origin set in Start.
    gridWorldLoc.x = transform.position.x;
    gridWorldLoc.z = transform.position.z;
    this.transform.position = gridWorldLoc;

  }

  // Start is called before the first frame update
  void Start() {
    this.gameState = this.game.GetComponent<GameState>();

    // The parent sits at the origin with no rotation before lines are created at world positions,
    // so their local positions equal those positions and later moves of this object act as plain
    // offsets.
    this.transform.SetPositionAndRotation(new Vector3(0, 0, 0), Quaternion.identity);

    if (this.gameState.drawGridLines) {
      CreateGrid();
    }

    gameState.Controller.StackLevelChanged += OnStackLevelChanged;
    gameState.Controller.GameStart += this.OnGameStart;
    gameState.Controller.GameOver += this.OnGameEnd;

    // The grid stays hidden until the controller raises GameStart.
    this.SetGridActive(false);
  }

  private void SetGridActive(bool isActive) {
    this.gameObject.SetActive(isActive);
  }

  // Update is called once per frame
  void Update() {

  }

  private void CreateGrid() {
    int numRows = this.gameState.stackRows;
    int numCols = this.gameState.stackCols;
    int gridStartLevel = this.gameState.startLevel;

    BlockStackLocation gridBSL;
    Vector3 gridWorldLoc = new Vector3();

    GameObject secondarySideOfGrid = null;
 
    
    // Draw Front Lines
    for (int rowCount = 0; rowCount <= numRows; rowCount++) {
      gridBSL = new BlockStackLocation(rowCount, 1, gridStartLevel);
      gridWorldLoc = this.gameState.BlockStackLocationToGlobal(gridBSL);
      // This shifts each front line along x; with numRows 4 and blockScale 1 the shift is 2 - 0.5
      // = 1.5.
      gridWorldLoc.x += (this.gameState.blockScale * ((float)numRows  / 2))
        - (this.gameState.blockScale * 0.5f);
      gridWorldLoc.y -= this.gameState.blockScale * 0.5f;
      gridWorldLoc.z += this.gameState.blockScale * 0.5f;
      GameObject lineBlock =
        Instantiate(this.gridLinePrefab, gridWorldLoc,
          this.gridLinePrefab.transform.rotation, transform);
      Vector3 oldScale = lineBlock.transform.localScale;
      // Length scales with the column count: 7 columns give (7 - 1) / 3 = 2.
      oldScale.x = ((float)numCols - 1) / 3;
      lineBlock.transform.localScale = oldScale;

      // The row 1 line is copied, turned 90 degrees about the vertical axis and moved to serve as
      // the template for the side lines, so the side loop needs numRows of at least 1.
      if (rowCount == 1) {
        secondarySideOfGrid = Instantiate(lineBlock);
        secondarySideOfGrid.transform.RotateAround(
            secondarySideOfGrid.transform.position,
            new Vector3(0, 1, 0), 90);
        secondarySideOfGrid.transform.Translate(
          -(numCols / 2.0F) + 1, 0.0F,  -(numRows / 2.0F));
      }
    }  // for rowCount

    // Draw Side Lines
    for (int colCount = 0; colCount <= numCols; colCount++) {
      gridBSL = new BlockStackLocation(1, colCount, gridStartLevel);
      gridWorldLoc = this.gameState.BlockStackLocationToGlobal(gridBSL);
      gridWorldLoc.z += (this.gameState.blockScale * ((float)numCols / 2))
        - (this.gameState.blockScale * 0.5f);
      gridWorldLoc.y -= this.gameState.blockScale * 0.5f;
      gridWorldLoc.x += this.gameState.blockScale * 0.5f;
      GameObject lineBlock =
        Instantiate(secondarySideOfGrid, gridWorldLoc,
          secondarySideOfGrid.transform.rotation, transform);
      Vector3 oldScale = lineBlock.transform.localScale;
      oldScale.x = ((float)numRows - 1) / 3;
      lineBlock.transform.localScale = oldScale;
    }  // for colCount

    // The template copy was made without a parent, so it is hidden here rather than moving with
    // the grid.
    secondarySideOfGrid.gameObject.SetActive(false);
    // This value comes from the last side line built.
    this.startPosYOffset = gridWorldLoc.y;
  }
}
