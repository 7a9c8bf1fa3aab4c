/*
 * Animates a window's appearance: on each enable, copies of prefabTile drop straight down into a
 * grid covering windowPanel, in groups that start at different heights. When every tile's path has
 * ended, the tiles are destroyed and the panel fades in from transparent. Update ticks the state
 * manager, whose start and end events create, remove and reveal objects. The tiles' PathAnimator
 * Ended events count completions and hand over from TilesSliding to WindowAppearing. The grid size
 * is the panel's size divided by the padded tile size, and only 3x3 and 4x3 grids have a tile
 * layout.
 */
using LanroRex.Orchestration;
using LanroRex.Unity.Animation;
using LanroRex.Unity.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum WindowAnimationStateKind
{
    TilesSliding = 0,
    WindowAppearing = 1
}

public class WindowAnimationOrchestrator : MonoBehaviour
{
    public GameObject windowPanel;
    public GameObject prefabTile;

    public float tilePadding = 1.0f;
    public float animationStartDelaySeconds;

    private RectTransform rtWindowPanel;
    private Image imgWindowPanel;

    private RectTransform rtTile;
    private float tileWidth;
    private float tileHeight;

    private int rows;
    private int cols;

    private List<GameObject> tiles = new List<GameObject>();
    /// <summary>
    /// Counts tiles whose paths have ended; it is reset when sliding begins and compared with rows
    /// times cols.
    /// </summary>
    private int completedTileAnimationCount;
    /// <summary>
    /// Frame time built up since the last fade step.
    /// </summary>
    private float timeSinceLastWindowPanelAlphaChange;

    private StateManager<WindowAnimationStateKind> stateManager = new StateManager<WindowAnimationStateKind>();
    private bool isAnimationCompleted;
    private bool gameObjectActiveToggled;

    private void OnPathAnimatorEnded(object sender, EventArgs e)
    {
        int complete_tile_animation_count_threshold = this.rows * this.cols;

        this.completedTileAnimationCount += 1;

        // Only the last tile to land moves on: in a 4x3 grid the twelfth Ended event ends sliding
        // and begins the fade, both after 0.025 seconds.
        if (this.completedTileAnimationCount == complete_tile_animation_count_threshold)
        {
            this.stateManager.EndState(WindowAnimationStateKind.TilesSliding, 0.025f);
            this.stateManager.BeginState(WindowAnimationStateKind.WindowAppearing, 0.025f);
        }
    }

    private void OnStateStarted(object sender, StateEventArgs<WindowAnimationStateKind> e)
    {
        if (e.StateKind == WindowAnimationStateKind.TilesSliding)
        {
            this.completedTileAnimationCount = 0;

            // Other grid sizes create no tiles, so no Ended events arrive to move on.
            if (this.rows == 3 && this.cols == 3)
            {
                this.GenerateTiles_3x3();
            }
            else if (this.rows == 4 && this.cols == 3)
            {
                this.GenerateTiles_4x3();
            }
        }
        else if (e.StateKind == WindowAnimationStateKind.WindowAppearing)
        {
            // Alpha is zeroed before the panel is activated, so the panel first appears fully
            // transparent.
            this.imgWindowPanel.color = new Color(this.imgWindowPanel.color.r, this.imgWindowPanel.color.g, this.imgWindowPanel.color.b, 0.0f);
            this.windowPanel.SetActive(true);
        }
    }

    private void OnStateEnded(object sender, StateEventArgs<WindowAnimationStateKind> e)
    {
        if (e.StateKind == WindowAnimationStateKind.TilesSliding)
        {
            foreach (GameObject tile in this.tiles)
            {
                // SetActive hides the tile at once, while Destroy takes effect later in the frame.
                tile.SetActive(false);
                GameObject.Destroy(tile);
            }

            this.tiles.Clear();
        }
        else if (e.StateKind == WindowAnimationStateKind.WindowAppearing)
        {
            this.isAnimationCompleted = true;
            this.SelectedButtonBugFix();
        }
    }

    private void Start()
    {
        this.stateManager.StateStarted += OnStateStarted;
        this.stateManager.StateEnded += OnStateEnded;

        this.rtWindowPanel = this.windowPanel.GetComponent<RectTransform>();
        this.imgWindowPanel = this.windowPanel.GetComponent<Image>();

        this.rtTile = this.prefabTile.GetComponent<RectTransform>();
        // Padding is added on both sides; a 98x98 prefab with padding 1 gives 100x100 cells.
        this.tileWidth = rtTile.rect.width + (this.tilePadding * 2.0f);
        this.tileHeight = rtTile.rect.height + (this.tilePadding * 2.0f);

        // The cast truncates to whole cells: a 300x400 panel gives 3 cols and 4 rows, and a
        // 350-wide panel still gives 3 cols.
        this.rows = (int)(this.rtWindowPanel.rect.height / this.tileHeight);
        this.cols = (int)(this.rtWindowPanel.rect.width / this.tileWidth);

        this.SetToInitialState();
    }

    private void Update()
    {
        // Handled here rather than in OnEnable, which runs before Start on first activation,
        // before handlers and sizes are set.
        if (this.gameObjectActiveToggled == true)
        {
            this.gameObjectActiveToggled = false;
            this.SetToInitialState();
            this.stateManager.BeginState(WindowAnimationStateKind.TilesSliding, this.animationStartDelaySeconds);
        }

        this.stateManager.Tick(Time.deltaTime);
        this.ProcessCurrentWindowAnimationStates();
    }

    private void OnEnable()
    {
        this.gameObjectActiveToggled = true;
    }

    private void OnDisable()
    {
        // Only a finished animation is reset here; an interrupted one is reset by the restart in
        // the first Update after re-enabling.
        if (this.isAnimationCompleted == true)
        {
            this.SetToInitialState();
        }
    }

    private void ProcessCurrentWindowAnimationStates()
    {
        if (this.stateManager.States.Contains(WindowAnimationStateKind.WindowAppearing) == true)
        {
            // Alpha rises by 0.1 each time 0.1 seconds of frame time have built up, so the fade
            // takes about ten steps, roughly one second, before the state ends.
            if (this.imgWindowPanel.color.a < 1.0f)
            {
                this.timeSinceLastWindowPanelAlphaChange += Time.deltaTime;

                if (this.timeSinceLastWindowPanelAlphaChange >= 0.1f)
                {
                    this.imgWindowPanel.color = new Color(this.imgWindowPanel.color.r, this.imgWindowPanel.color.g, this.imgWindowPanel.color.b, this.imgWindowPanel.color.a + 0.1f);
                    this.timeSinceLastWindowPanelAlphaChange = 0.0f;
                }
            }
            else
            {
                this.stateManager.EndState(WindowAnimationStateKind.WindowAppearing, 0.0f);
            }
        }
    }

    /// <summary>
    /// Four waves start 1000, 1250, 1500 and 1750 units above their cells; row 0 is the bottom row.
    /// </summary>
    private void GenerateTiles_3x3()
    {
        GenerateTile(0, 1, 0.0f, 1000.0f);
        GenerateTile(0, 2, 0.0f, 1000.0f);

        GenerateTile(0, 0, 0.0f, 1250.0f);

        GenerateTile(1, 1, 0.0f, 1500.0f);
        GenerateTile(1, 2, 0.0f, 1500.0f);
        GenerateTile(2, 2, 0.0f, 1500.0f);

        GenerateTile(1, 0, 0.0f, 1750.0f);
        GenerateTile(2, 0, 0.0f, 1750.0f);
        GenerateTile(2, 1, 0.0f, 1750.0f);
    }

    /// <summary>
    /// Twelve calls, one per cell of the 4x3 grid, use the same four starting heights.
    /// </summary>
    private void GenerateTiles_4x3()
    {
        GenerateTile(0, 0, 0.0f, 1000.0f);
        GenerateTile(0, 1, 0.0f, 1000.0f);
        GenerateTile(0, 2, 0.0f, 1000.0f);

        GenerateTile(1, 0, 0.0f, 1000.0f);
        GenerateTile(1, 1, 0.0f, 1250.0f);
        GenerateTile(1, 2, 0.0f, 1250.0f);

        GenerateTile(2, 1, 0.0f, 1500.0f);
        GenerateTile(2, 2, 0.0f, 1500.0f);
        GenerateTile(3, 2, 0.0f, 1500.0f);

        GenerateTile(2, 0, 0.0f, 1750.0f);
        GenerateTile(3, 0, 0.0f, 1750.0f);
        GenerateTile(3, 1, 0.0f, 1750.0f);
    }

    /// <summary>
    /// Cell centers are measured from the panel rect's minimum corner, so row 0 is the bottom row
    /// and col 0 the left column. With a centered 300x400 panel (rect.x -150, rect.y -200) and
    /// 100-unit cells, (0, 0) lands at (-100, -150) and (3, 2) at (100, 150).
    /// </summary>
    private Vector2 TileGridLocationToAnchoredPosition(int row, int col)
    {
        float firstTileAnchoredPositionX = this.rtWindowPanel.rect.x + (this.tileWidth / 2.0f);
        float firstTileAnchoredPositionY = this.rtWindowPanel.rect.y + (this.tileHeight / 2.0f);

        return new Vector2(firstTileAnchoredPositionX + (col * this.tileWidth), firstTileAnchoredPositionY + (row * this.tileHeight));
    }

    private void GenerateTile(int row, int col, float startingOffsetX, float startingOffsetY)
    {
        GameObject goTile = GameObject.Instantiate(this.prefabTile, this.gameObject.transform);

        this.tiles.Add(goTile);

        // rtTile held the prefab's transform for sizing in Start and now points at this new tile.
        this.rtTile = goTile.GetComponent<RectTransform>();
        Vector2 endingAnchoredPosition = this.TileGridLocationToAnchoredPosition(row, col);
        Vector2 startingAnchoredPosition = new Vector2(endingAnchoredPosition.x + startingOffsetX, endingAnchoredPosition.y + startingOffsetY);
        this.rtTile.anchoredPosition = startingAnchoredPosition;

        PathAnimator paTile = goTile.GetComponent<PathAnimator>();
        // Each new tile's Ended event feeds the completion count.
        paTile.Ended += OnPathAnimatorEnded;
        paTile.SetPath(PathDirect.GetPath(new Vector3(startingAnchoredPosition.x, startingAnchoredPosition.y, 0.0f), new Vector3(endingAnchoredPosition.x, endingAnchoredPosition.y, 0.0f)));
        paTile.StartAnimation();
    }

    private void SetToInitialState()
    {
        this.stateManager.Clear();

        this.windowPanel.SetActive(false);

        // Tiles are only hidden here; they are destroyed when TilesSliding ends.
        foreach (GameObject goTile in this.tiles)
        {
            goTile.SetActive(false);
        }
    }

    /// <summary>
    /// Calls SafeSelect.Reselect with the scene object named EventSystem once the window is fully
    /// shown.
    /// </summary>
    private void SelectedButtonBugFix()
    {
        SafeSelect.Reselect(GameObject.Find("EventSystem").GetComponent<EventSystem>());
    }
}
