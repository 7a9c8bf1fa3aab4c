/*
 * Turns keyboard, joystick, mouse, touch and UI button input into commands on the shared GameState
 * and its Controller, polled once per frame from Update. Start has to run first: it fetches
 * GameState and PieceController from the assigned objects, registers itself on GameState,
 * subscribes to user-setting changes and builds the repeat triggers that Update polls. Mouse and
 * touch share one set of handlers and one set of per-press flags. A press in the lower band of the
 * screen starts a camera-rotation drag, and a press elsewhere starts a piece drag that turns into
 * rapid drop when held still. Piece rotations and flips are also recorded as a timed sequence that
 * can force the dark world or toggle debug mode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Fensania.Core;
using Fensania.Models;
using LanroRex.Unity.Input;
using UnityEngine;
using UnityEngine.EventSystems;

public class InputController : MonoBehaviour
{

	// Set the min and max for touch and rotation when convert user settings into
	// real quantities internally. We may want to make this configurable.
	static readonly int MIN_DRAG_FOR_ROTATION_POSITION_MOVE_THRESHOLD = 32;
	static readonly int MAX_DRAG_FOR_ROTATION_POSITION_MOVE_THRESHOLD = 96;
	/// <summary>
	/// Fraction of Screen.height used as the rotation band. A press whose y is below Screen.height
	/// times the derived fraction starts camera rotation.
	/// </summary>
	static readonly float MIN_ROTATION_SCREEN_THRESHOLD = 0.1f; // 10% rotation at top
	static readonly float MAX_ROTATION_SCREEN_THRESHOLD = 0.4f; // 40% rotation at top
	/// <summary>
	/// Screen pixels, measured along the 45-degree rotated axes, that one grid step of piece drag
	/// needs.
	/// </summary>
	static readonly float MIN_PIECE_DRAG_PIXELS_PER_GRID_SPACE = 32f;
	static readonly float MAX_PIECE_DRAG_PIXELS_PER_GRID_SPACE = 96f;
	/// <summary>
	/// Bounds in seconds for the double-click window handed to DoubleClickTrigger, chosen from the
	/// double-click sensitivity setting.
	/// </summary>
	static readonly float MIN_DOUBLE_CLICK_INTERVAL = 0.2f;
	static readonly float MAX_DOUBLE_CLICK_INTERVAL = 1.0f;
	
	// Secret action handling.
	enum SecretAction {
		/// <summary>
		/// Each rotate or flip made while the game runs is recorded as one of these values and
		/// compared against the trigger arrays below.
		/// </summary>
		FlipPiece,
		RotatePiece
	}
	
	private GameState gameState;
	private PieceController pieceController;
    /// <summary>
    /// Counts camera rotations issued during the current rotation drag. It is reset on each press,
    /// and with auto-rotate to 90 degrees only the first one is allowed.
    /// </summary>
    private int rotationCallCount;
    /// <summary>
    /// Set once a rotation drag passes the threshold. After that, any horizontal movement rotates
    /// the camera until the next press.
    /// </summary>
    private bool rotationDragInProgress;
    /// <summary>
    /// True once a piece drag has moved the piece; it keeps the press from entering rapid drop.
    /// </summary>
    private bool userTranslatingPiece;
    private bool doubleTouchInitiated;
    /// <summary>
    /// Unscaled fixed time of the latest single press, used to tell when a hold has lasted long
    /// enough for rapid drop.
    /// </summary>
    private float lastTouchStartTimeSeconds;
    /// <summary>
    /// Time of the last rapid-drop step, or of the last hold frame while the hold hasn't yet
    /// qualified. A step fires once more than 0.1 s has passed since it.
    /// </summary>
    private float lastTouchHoldRapidDropTime;
    /// <summary>
    /// Set when a rapid-drop step results in a new piece being generated. This ends rapid drop
    /// until the next press.
    /// </summary>
    private bool rapidDropPieceMerged;
    /// <summary>
    /// Mode chosen at press time. Exactly one of rotation or translation is set, and rapid drop can
    /// only follow translation.
    /// </summary>
    private bool touchForRotation;
    private bool touchForPieceTranslation;
    private bool touchForRapidDrop;
    /// <summary>
    /// Repeat triggers polled by Update. All except rapid drop use the shared input trigger speed.
    /// </summary>
    private InputTrigger rotateInputTrigger;
    private InputTrigger moveVerticalInputTrigger;
    private InputTrigger moveHorizontalInputTrigger;
    private InputTrigger flipInputTrigger;
    private InputTrigger cameraInputTrigger;
    private InputTrigger rapidDropTrigger;
    private DoubleClickTrigger leftDoubleClickInputTrigger;
    /// <summary>
    /// Index into the PieceKind names for the cycling debug key. Once cycled, it stays between 1
    /// and the last index.
    /// </summary>
    private int lastDebugPieceKind;
    /// <summary>
    /// Recent rotate and flip actions. The list is cleared only when an action arrives 1.5 s or
    /// more after the previous one.
    /// </summary>
    private List<SecretAction> secretActions = new List<SecretAction>();
    /// <summary>
    /// Seconds since the last recorded secret action, advanced by Time.deltaTime in each Update.
    /// </summary>
    private float timeSinceLastSecretAction;
    
    /// <summary>
    /// A press held for longer than this without moving the piece switches to rapid drop.
    /// </summary>
    private static readonly float TIME_REQUIRED_FOR_RAPID_DROP_SECONDS = 0.4f;
    /// <summary>
    /// Multiplied by elapsed seconds, a step fires when the product exceeds 1. That is on the first
    /// frame after more than a tenth of a second.
    /// </summary>
    private static readonly float TOUCH_RAPID_DROP_SPEED = 10.0f;
    private static readonly float MAX_TIME_BETWEEN_SECRET_ACTION_SECONDS = 1.5f;
    
    /// <summary>
    /// The recorded list must equal this whole array. A stray action in between spoils the match
    /// until a pause of 1.5 s clears the list.
    /// </summary>
    static SecretAction[] darkWorldOverrideTrigger = { 
    	SecretAction.FlipPiece, SecretAction.FlipPiece, SecretAction.FlipPiece,
		SecretAction.RotatePiece, SecretAction.RotatePiece, SecretAction.RotatePiece,
		SecretAction.FlipPiece, SecretAction.FlipPiece, SecretAction.FlipPiece,
		SecretAction.RotatePiece, SecretAction.FlipPiece
    };
    
    /// <summary>
    /// Matching this toggles debug mode, which only takes effect in a debug build. Its third entry
    /// differs from the dark-world array, so one recorded list can't match both.
    /// </summary>
    static SecretAction[] debugModeTrigger = {
    	SecretAction.FlipPiece, SecretAction.FlipPiece,	SecretAction.RotatePiece, 
		SecretAction.RotatePiece, SecretAction.FlipPiece, SecretAction.FlipPiece,
		SecretAction.RotatePiece, SecretAction.RotatePiece, SecretAction.FlipPiece,
		SecretAction.RotatePiece
    };
    
    #region User interface commands

    /// <summary>
    /// Must be set before Start, which reads GameState from game and PieceController from piece.
    /// </summary>
    public GameObject game;
    public GameObject piece;
    /// <summary>
    /// Set to null by both release handlers.
    /// </summary>
    public BlockStackLocation moveToLocation;

    /// <summary>
    /// These UI handlers call the controller's debug rotation directly. Unlike RotatePiece, they
    /// are not recorded as secret actions.
    /// </summary>
    public void OnRotateAroundXAxisClick()
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.DebugRotatePiece(new BlockStackRotation(1, 0, 0));
        }
    }

    public void OnRotateAroundYAxisClick()
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.DebugRotatePiece(new BlockStackRotation(0, 1, 0));
        }
    }

    public void OnRotateAroundZAxisClick()
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.DebugRotatePiece(new BlockStackRotation(0, 0, 1));
        }
    }

    /// <summary>
    /// On first play this starts the tutorial instead of a plain restart.
    /// </summary>
    public void OnNewGameClick()
    {
        if (gameState.UserSettings.IsFirstPlay)
        {
            StartTutorial();
        }
        else
        {
            RestartGame();
        }
    }

    public void OnStartTutorialClick()
    {
        StartTutorial();
    }

    public void OnTogglePauseGameClick()
    {
        PauseGame();
    }

    public void OnQuitGameClick()
    {
        QuitGame();
    }

    public void OnHighScoresClick()
    {
        HighScores();
    }

    public void OnNavigateBackClick()
    {
        NavigateBack();
    }

    public void OnNavigateBackToMainClick()
    {
        NavigateBackToMain();
    }

    public void OnEndGameClick()
    {
        EndGame();
    }

    /// <summary>
    /// RotatePiece and FlipPiece check IsGameRunning again, so on this path the flag is tested
    /// twice.
    /// </summary>
    public void OnRotatePiece(int direction)
    {
        if (gameState.IsGameRunning)
        {
            RotatePiece(direction);
        }
    }

    /// <summary>
    /// Uses the plane overload, which also records a rotate secret action.
    /// </summary>
    public void OnRotatePieceToColRowPlane()
    {
        if (gameState.IsGameRunning)
        {
            RotatePiece(FensaniaPlane.ColRow);
        }
    }

    public void OnFlipPiece(int direction)
    {
        if (gameState.IsGameRunning)
        {
            FlipPiece(direction);
        }
    }

    public void OnShowUserSettingsDialog()
    {
        ShowUserSettingsDialog();
    }

    public void OnSkipTutorialClick()
    {
        SkipTutorial();
    }
    
    #endregion

    #region User game Input

    /// <summary>
    /// Anchor for drags. For rotation drags it holds a raw screen point; for piece drags it holds a
    /// point on the 45-degree rotated axes, so its meaning depends on the mode set at press time.
    /// </summary>
    private Vector3 lastMouseOrTouchPosition = new Vector3();

    /// <summary>
    /// Only the double-click trigger caches a setting, so only that property needs a rebuild. Drag
    /// sensitivity and the rotation band are read fresh on each use.
    /// </summary>
    void OnUserSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    	if (e.PropertyName.Equals("DoubleClickTouchSensitivity")) {
			InitLeftDoubleClickTrigger();
    	}
    }

    /// <summary>
    /// Must run before any input handling, because every handler dereferences gameState. The
    /// double-click trigger is built last because it reads UserSettings through gameState.
    /// </summary>
    void Start()
    {
        gameState = game.GetComponent<GameState>();
        gameState.InputCtrl = this;
        gameState.UserSettings.PropertyChanged += OnUserSettingsPropertyChanged;
        pieceController = piece.GetComponent<PieceController>();
        rotateInputTrigger = new InputTrigger(gameState.inputTriggerSpeed);
        moveVerticalInputTrigger = new InputTrigger(gameState.inputTriggerSpeed);
        moveHorizontalInputTrigger = new InputTrigger(gameState.inputTriggerSpeed);
        flipInputTrigger = new InputTrigger(gameState.inputTriggerSpeed);
        cameraInputTrigger = new InputTrigger(gameState.inputTriggerSpeed);
		// Rapid drop repeats at the user block drop speed rather than the shared trigger speed.
		rapidDropTrigger = new InputTrigger(gameState.userBlockDropSpeed);
		InitLeftDoubleClickTrigger();
    }

    /// <summary>
    /// Runs in three stages each frame: global keys first, then debug keys when debug mode is on,
    /// then piece, camera, touch and mouse input only while the game is running. Several stages can
    /// act in the same frame.
    /// </summary>
    void Update()
    {
    	// Advanced every frame, even when the game isn't running. Any gap of 1.5 s or more between
    	// actions therefore resets the sequence.
    	timeSinceLastSecretAction += Time.deltaTime;
    
        #region General user commands
        
        // Either key toggles debug mode; ToggleDebugMode ignores the request outside debug builds.
        if (Input.GetKeyDown(KeyCode.Backslash) || Input.GetKeyDown(KeyCode.Period))
        {
            ToggleDebugMode();
        }

        if (Input.GetButtonDown("Keys"))
        {
            ToggleKeysVisible();
        }

        if (Input.GetButtonDown("NewGame"))
        {
            RestartGame();
        }

        // Pause is a toggle and only responds while a game is in progress.
        if (gameState.IsGameInProgress && Input.GetButtonDown("PauseGame"))
        {
            PauseGame();
        }

        #endregion

        #region Debug mode input

        // With Shift, number keys rebuild the stack as an n by n grid and restart. Without Shift,
        // they generate a fixed piece kind. The 0 key cycles through all kinds, and Shift runs the
        // cycle backward.
        if (gameState.isDebugMode)
        {
            if (Input.GetKeyDown(KeyCode.B))
            {
                DebugUpdateHeroRoute();
            }

            if (Input.GetKeyDown(KeyCode.LeftBracket))
            {
                DebugChangePieceDropSpeed(-1);
            }

            if (Input.GetKeyDown(KeyCode.RightBracket))
            {
                DebugChangePieceDropSpeed(1);
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                DebugToggleRandomPieceKind();
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                DebugToggleAutoMove();
            }

            if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(1, 1);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.OneBlock);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(2, 2);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.TwoBlockBar);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(3, 3);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.ThreeBlockBar);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(4, 4);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.FourBlockPanel);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(5, 5);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.SixBlockPanel);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(6, 6);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.EightBlocks);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(7, 7);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.Corner);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(8, 8);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.LShape);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    ResizeBlockStack(9, 9);
                }
                else
                {
                    DebugGeneratePiece(PieceKind.TShape);
                }
            }

            if (Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
            {
                int direction = 1;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    direction = -1;
                }

                DebugGeneratePiece(direction);
            }

            if (Input.GetKeyDown(KeyCode.O))
            {
                DebugChangeSequenceLength(-1);
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                DebugChangeSequenceLength(1);
            }

            if (Input.GetKeyDown(KeyCode.L))
            {
                DebugToggleSequenceFeatureEnabled();
            }

            // Hero moves and raw debug rotations work while a game is in progress, even when
            // paused. The Shift+Up relocation needs a running game.
            if (gameState.IsGameInProgress)
            {
                // Move the hero
                if (Input.GetKeyDown(KeyCode.G))
                {
                    DebugMoveHero(BlockStackVector.North());
                }

                if (Input.GetKeyDown(KeyCode.J))
                {
                    DebugMoveHero(BlockStackVector.South());
                }

                if (Input.GetKeyDown(KeyCode.Y))
                {
                    DebugMoveHero(BlockStackVector.East());
                }

                if (Input.GetKeyDown(KeyCode.H))
                {
                    DebugMoveHero(BlockStackVector.West());
                }

                if (gameState.IsGameRunning)
                {
                    if (Input.GetKeyDown(KeyCode.UpArrow) && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                    {
                        // Lifts the piece one level. The regular handler below ignores positive
                        // vertical input when Shift is held, so only this path acts on it.
                        MovePiece(new BlockStackVector(0, 0, 1), BlockMoveKind.Relocate);
                    }
                }

                // Shift reverses all three debug rotations. Z uses the sign as is, while X and C
                // negate it.
                int rotDirection = 1;
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    rotDirection = -1;
                }

                if (Input.GetKeyDown(KeyCode.Z))
                {
                    DebugRotatePiece(new BlockStackRotation(rotDirection, 0, 0));
                }

                if (Input.GetKeyDown(KeyCode.X))
                {
                    DebugRotatePiece(new BlockStackRotation(0, -rotDirection, 0));
                }

                if (Input.GetKeyDown(KeyCode.C))
                {
                    DebugRotatePiece(new BlockStackRotation(0, 0, -rotDirection));
                }
            }
        }

        #endregion

        #region Regular game play input

        // On the vertical axis, the negative side drops one level with Shift and flips with Alt.
        // On the horizontal axis, Shift turns the camera and Alt rotates the piece. Otherwise the
        // piece moves relative to the camera.
        if (gameState.IsGameRunning)
        {
            if (moveVerticalInputTrigger.IsTriggered("MovePieceVertical", -1))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    MovePiece(new BlockStackVector(0, 0, -1), BlockMoveKind.RelocateContinueAnimation);
                }
                else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    FlipPiece(-1);
                }
                else
                {
                    MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(0, -1, 0)),
                        BlockMoveKind.RelocateContinueAnimation);
                }
            }

            // Shift on the positive vertical side does nothing here; in debug mode the branch
            // above handles it.
            if (moveVerticalInputTrigger.IsTriggered("MovePieceVertical", 1))
            {
                if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift))
                {
                    if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                    {
                        FlipPiece(1);
                    }
                    else
                    {
                        MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(0, 1, 0)),
                            BlockMoveKind.RelocateContinueAnimation);
                    }
                }
            }

            // Negative horizontal input maps to +1 on the first component, and positive input maps
            // to -1, before the camera mapping is applied.
            if (moveHorizontalInputTrigger.IsTriggered("MovePieceHorizontal", -1))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    RotateCamera(-1);
                }
                else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    RotatePiece(-1);
                }
                else
                {
                    MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(1, 0, 0)),
                        BlockMoveKind.RelocateContinueAnimation);
                }
            }

            if (moveHorizontalInputTrigger.IsTriggered("MovePieceHorizontal", 1))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    RotateCamera(1);
                }
                else if (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
                {
                    RotatePiece(1);
                }
                else
                {
                    MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(-1, 0, 0)),
                        BlockMoveKind.RelocateContinueAnimation);
                }
            }

            // Joystick moves form an else-if chain, so at most one joystick move happens per
            // frame. The trigger objects are the same ones used for the keyboard axes.
            if (moveVerticalInputTrigger.IsTriggered("JMovePieceVertical", -1))
            {
                MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(0, -1, 0)),
                    BlockMoveKind.RelocateContinueAnimation);
            }
            else if (moveVerticalInputTrigger.IsTriggered("JMovePieceVertical", 1))
            {
                MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(0, 1, 0)),
                    BlockMoveKind.RelocateContinueAnimation);
            }
            else if (moveHorizontalInputTrigger.IsTriggered("JMovePieceHorizontal", -1))
            {
                MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(1, 0, 0)),
                    BlockMoveKind.RelocateContinueAnimation);
            }
            else if (moveHorizontalInputTrigger.IsTriggered("JMovePieceHorizontal", 1))
            {
                MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(-1, 0, 0)),
                    BlockMoveKind.RelocateContinueAnimation);
            }

            if (flipInputTrigger.IsTriggered("JFlipPieceReverse", 1))
            {
                FlipPiece(-1);
            }

            if (flipInputTrigger.IsTriggered("JFlipPiece", 1))
            {
                FlipPiece(1);
            }

            if (rotateInputTrigger.IsTriggered("JRotatePieceReverse", 1))
            {
                RotatePiece(-1);
            }

            if (rotateInputTrigger.IsTriggered("JRotatePiece", 1))
            {
                RotatePiece(1);
            }

            if (cameraInputTrigger.IsTriggered("JRotateCamera", -1))
            {
                RotateCamera(-1);
            }

            if (cameraInputTrigger.IsTriggered("JRotateCamera", 1))
            {
                RotateCamera(1);
            }

            // Held rapid-drop input lowers the piece one level each time its trigger fires.
            if (rapidDropTrigger.IsTriggered("RapidDropPiece", 1))
            {
                MovePiece(new BlockStackVector(0, 0, -1), BlockMoveKind.RelocateContinueAnimation);
            }

            // Touch input
            {
                // Touch is driven by the first finger's phase. If that finger is over a UI
                // element, the whole touch block is skipped. One finger goes to the left-button
                // handlers and two or more go to the right-button ones.
                if (Input.touchSupported && Input.touchCount > 0 && !EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Began)
                        {
                            if (Input.touchCount == 1)
                            {
                                LeftMouseButtonOrSingleTouchDown(Input.GetTouch(0).position);
                            }
                            else
                            {
                                RightMouseButtonOrDoubleTouchDown(Input.GetTouch(0).position,
                                    Input.GetTouch(1).position);
                            }
                        }
                    }

                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Stationary ||
                            Input.GetTouch(0).phase == TouchPhase.Moved)
                        {
                            if (Input.touchCount == 1)
                            {
                                LeftMouseButtonOrSingleTouchHold(Input.GetTouch(0).position);
                            }
                            else
                            {
                                RightMouseButtonOrDoubleTouchHold(Input.GetTouch(0).position);
                            }
                        }
                    }

                    if (Input.touchCount > 0)
                    {
                        if (Input.GetTouch(0).phase == TouchPhase.Ended ||
                            Input.GetTouch(0).phase == TouchPhase.Canceled)
                        {
                            if (Input.touchCount == 1)
                            {
                                LeftMouseButtonOrSingleTouchRelease();
                            }
                            else
                            {
                                RightMouseButtonOrDoubleTouchRelease();
                            }
                        }
                    }
                }

                // Polled on every running frame, independent of touch. When the double-click
                // trigger fires for argument 0, the piece flips with direction 1.
                if (leftDoubleClickInputTrigger.IsTriggered(0))
                {
                    FlipPiece(1);
                }
            }

            // Mouse input
            {
                // Right press rotates and scroll-down drops even over UI, because these checks sit
                // outside the pointer-over-UI test.
                if (Input.GetMouseButtonDown(1))
                {
                    RotatePiece(1);
                }

                if (Input.GetAxis("Mouse ScrollWheel") < 0f)
                {
                    MovePiece(new BlockStackVector(0, 0, -1), BlockMoveKind.RelocateContinueAnimation);
                }

                // Mouse drag handling is skipped when no mouse is present or the pointer is over
                // UI.
                if (Input.mousePresent && !EventSystem.current.IsPointerOverGameObject())
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        LeftMouseButtonOrSingleTouchDown(Input.mousePosition);
                    }

                    if (Input.GetMouseButton(0))
                    {
                        LeftMouseButtonOrSingleTouchHold(Input.mousePosition);
                    }

                    if (Input.GetMouseButtonUp(0))
                    {
                        LeftMouseButtonOrSingleTouchRelease();
                    }

                    if (Input.GetMouseButtonDown(1))
                    {
                        RightMouseButtonOrDoubleTouchDown(Input.mousePosition, new Vector3(-1f, -1f, -1f));
                    }

                    if (Input.GetMouseButton(1))
                    {
                        RightMouseButtonOrDoubleTouchHold(Input.mousePosition);
                    }

                    if (Input.GetMouseButtonUp(1))
                    {
                        RightMouseButtonOrDoubleTouchRelease();
                    }
                }
            }
        }

        #endregion

    }

    #endregion

    #region Input handlers

    /// <summary>
    /// Only effective in debug builds, whether reached by key or by secret sequence.
    /// </summary>
    private void ToggleDebugMode()
    {
        if (Debug.isDebugBuild)
        {
            gameState.SetDebugMode(!gameState.isDebugMode);
        }
    }

    private void ToggleKeysVisible()
    {
        gameState.SetKeysVisible(!gameState.isKeysVisible);
    }

    private void RestartGame()
    {
        gameState.RestartGame();
    }

    private void QuitGame()
    {
        Application.Quit();
    }

    private void PauseGame()
    {
        if (gameState.IsGamePaused)
        {
            gameState.SetModeRunning();
        }
        else
        {
            gameState.SetModePaused();
        }
    }

    private void HighScores()
    {
        gameState.ShowHighScores();
    }

    /// <summary>
    /// Debug mode is switched off before the tutorial starts.
    /// </summary>
    private void StartTutorial()
    {
        gameState.SetDebugMode(false);
        gameState.SetTutorialMode();
    }

    private void NavigateBack()
    {
        gameState.NavigateBack();
    }

    private void NavigateBackToMain()
    {
        gameState.NavigateBackToMain();
    }

    private void EndGame()
    {
        gameState.EndGame();
    }

    private void SkipTutorial()
    {
        gameState.SkipTutorial();
    }

    #endregion

    #region Debug input handlers

    private void DebugUpdateHeroRoute()
    {
        gameState.Controller.GetBestRoute();
    }

    /// <summary>
    /// Changes the starting drop interval by the per-level step. Negative shortens it but never
    /// below the minimum, and positive lengthens it with no cap. Example: start 1.0, step 0.1 and
    /// minimum 0.95 give 0.95 after one press down, not 0.9.
    /// </summary>
    private void DebugChangePieceDropSpeed(int direction)
    {
        if (direction < 0)
        {
            gameState.pieceStartingDropSpeedSeconds -= gameState.pieceDropSpeedDecreaseSecondsOnLevelChange;

            if (gameState.pieceStartingDropSpeedSeconds < gameState.pieceDropSpeedMinimumSeconds)
            {
                gameState.pieceStartingDropSpeedSeconds = gameState.pieceDropSpeedMinimumSeconds;
            }
        }
        else
        {
            gameState.pieceStartingDropSpeedSeconds += gameState.pieceDropSpeedDecreaseSecondsOnLevelChange;
        }
    }

    /// <summary>
    /// Flips the flag and mirrors it onto the controller. Turning it off also asks the controller
    /// for a new piece with no kind given.
    /// </summary>
    private void DebugToggleRandomPieceKind()
    {
        gameState.debugRandomPieceKind = !gameState.debugRandomPieceKind;
        gameState.Controller.RandomPieceKind = gameState.debugRandomPieceKind;

        if (!gameState.debugRandomPieceKind)
        {
            gameState.Controller.GeneratePiece(null);
        }
    }

    private void DebugToggleAutoMove()
    {
        gameState.debugAutoMove = !gameState.debugAutoMove;
    }

    private void DebugGeneratePiece(PieceKind pieceKind)
    {
        gameState.Controller.GeneratePiece(pieceKind);
    }

    /// <summary>
    /// Cycles through PieceKind names in Enum.GetNames order, which follows underlying value, and
    /// skips index 0. With 10 names: from 0 forward gives 1, from 9 forward wraps to 1, and from 1
    /// or 0 backward gives 9.
    /// </summary>
    private void DebugGeneratePiece(int direction)
    {
        var pieceKinds = Enum.GetNames(typeof(PieceKind));

        if (direction < 0)
        {
            if (lastDebugPieceKind <= 1)
            {
                lastDebugPieceKind = pieceKinds.Length - 1;
            }
            else
            {
                lastDebugPieceKind--;
            }
        }
        else
        {
            if (lastDebugPieceKind >= pieceKinds.Length - 1)
            {
                lastDebugPieceKind = 1;
            }
            else
            {
                lastDebugPieceKind++;
            }
        }

        // Parse turns the chosen name back into the enum value.
        var pieceKind = (PieceKind) Enum.Parse(typeof(PieceKind), pieceKinds[lastDebugPieceKind]);
        this.DebugGeneratePiece(pieceKind);
    }

    /// <summary>
    /// Sequence length never drops below 1 and has no upper limit.
    /// </summary>
    private void DebugChangeSequenceLength(int direction)
    {
        if (direction < 0)
        {
            if (gameState.sequenceLength > 1)
            {
                gameState.sequenceLength--;
            }
        }
        else
        {
            gameState.sequenceLength++;
        }
    }

    private void DebugToggleSequenceFeatureEnabled()
    {
        gameState.isSequenceFeatureEnabled = !gameState.isSequenceFeatureEnabled;
    }

    private void DebugMoveHero(BlockStackVector vector)
    {
        gameState.Controller.MoveHero(vector, BlockMoveKind.Animate);
    }

    private void DebugRotatePiece(BlockStackRotation rotation)
    {
        gameState.Controller.DebugRotatePiece(rotation);
    }

    #endregion

    #region Input field movement commands

    /// <summary>
    /// Every move goes through the game controller, with the piece controller's validity check
    /// passed along.
    /// </summary>
    private void MovePiece(BlockStackVector vector, BlockMoveKind moveKind = BlockMoveKind.Relocate)
    {
        gameState.Controller.MovePiece(vector, moveKind, pieceController.IsPieceBlockMovementValid);
    }

    /// <summary>
    /// During a tutorial, board rotation is dropped unless the tutorial allows ROTATE_BOARD. If a
    /// step is waiting on a condition, the raw direction as text ("1" or "-1") is checked against
    /// it and may complete it before the rotation goes ahead.
    /// </summary>
    private void RotateCamera(int direction)
    {
        if (gameState.TutorialMngr.TutorialIsRunning == true)
        {
            if (!gameState.TutorialMngr.IsAllowableCmd("ROTATE_BOARD"))
            {
                return;
            }
            
            if (gameState.TutorialMngr.IsWaitingOnCondition == true)
            {
                var tutCmdKey = direction.ToString();

                if (gameState.TutorialMngr.IsCondition("ROTATE_BOARD", tutCmdKey) == true)
                {
                    gameState.TutorialMngr.SetEventConditionComplete();
                }
            }
        }
    
        // Any negative direction becomes -1 and anything else becomes +1, so the turn speed is
        // always the same. Time.deltaTime and the auto-rotate flag are passed through unchanged.
        var newDirection = 1f;

        if (direction < 0)
        {
            newDirection = -1f;
        }

        gameState.SetupCameraRotation(newDirection, gameState.rotationSpeedInDegreesPerSecond, Time.deltaTime, gameState.autoRotateTo90DegreeOffset);
    }

    /**
     * On touch input manager single finger right mouse buttom is left mouse button
     * double finger touch is right mouse button.
     */
    private void RightMouseButtonOrDoubleTouchDown(Vector3 position, Vector3 touch2position)
    {
        // Only the first position is stored; the second position is not read.
        lastMouseOrTouchPosition = position;
        
        // Used to rotate by holding
        doubleTouchInitiated = true;
    }

    private void RightMouseButtonOrDoubleTouchHold(Vector3 position)
    {
    }

    /// <summary>
    /// Resets all per-press state, then picks the mode from where the press landed. Unity screen y
    /// is measured from the bottom, so with height 1000 and fraction 0.25 a press below y 250
    /// rotates the camera, and any higher press drags the piece.
    /// </summary>
    private void LeftMouseButtonOrSingleTouchDown(Vector3 position)
    {
        doubleTouchInitiated = false;
        userTranslatingPiece = false;
        rotationDragInProgress = false;
        rotationCallCount = 0;
        lastMouseOrTouchPosition = position;
        
        touchForRotation = false;
        touchForPieceTranslation = false;
        touchForRapidDrop = false;
        
        // Both timers start at the press, so the hold for rapid drop is measured from here.
        // Time.fixedUnscaledTime ignores Time.timeScale.
        lastTouchStartTimeSeconds = Time.fixedUnscaledTime;
        lastTouchHoldRapidDropTime = lastTouchStartTimeSeconds;
        
        rapidDropPieceMerged = false;
        
        if (position.y < Screen.height * GetRotationScreenThreshold())
        {
            touchForRotation = true;
        }
        else
        {
            touchForPieceTranslation = true;
            // For piece drags the anchor is stored in rotated coordinates, so later hold positions
            // are compared in the same space.
            lastMouseOrTouchPosition = Convert2DScreenCoordinateTo45DegreeRotatedCoordinate(lastMouseOrTouchPosition);
        }
    }

    /// <summary>
    /// Projects a screen point onto unit axes along (1,-1) and (1,1), giving coordinates rotated by
    /// 45 degrees. Example: (100, 0) becomes about (70.7, 70.7), and (100, 100) becomes (0, 141.4).
    /// A drag along a screen diagonal therefore changes only one component.
    /// </summary>
    private Vector3 Convert2DScreenCoordinateTo45DegreeRotatedCoordinate(Vector3 position)
    {
        var unitvector1 = Vector3.Normalize(new Vector3(1.0f, -1.0f));
        var unitvector2 = Vector3.Normalize(new Vector3(1.0f, 1.0f));
    
        var v1 = Vector3.Dot(position, unitvector1);
        var v2 = Vector3.Dot(position, unitvector2);
    
        return new Vector3(v1, v2, 0.0f);
    }

    /**
     * On touch input manager single finger right mouse buttom is left mouse button
     * double finger touch is right mouse button.
     */
    private void LeftMouseButtonOrSingleTouchHold(Vector3 position)
    {
        // Horizontal distance from the anchor must first exceed the drag threshold. After that,
        // any movement rotates the camera one step per frame and moves the anchor, so the next
        // delta is measured from the new point. With auto-rotate to 90 degrees, only the first
        // step of a press is issued.
        if (touchForRotation)
        {
            var deltaX = (position.x - lastMouseOrTouchPosition.x);

            if (Math.Abs(deltaX) > GetDragForRotationPositionMoveThreshold())
            {
                rotationDragInProgress = true;
            }

            if (rotationDragInProgress && Math.Abs(deltaX) > 0.001f)
            {
                if (!gameState.autoRotateTo90DegreeOffset ||
                    (gameState.autoRotateTo90DegreeOffset && rotationCallCount == 0))
                {
                    // Adjust last position
                    lastMouseOrTouchPosition = position;
                    rotationCallCount++;

                    int direction = 1;
                    if (deltaX < 0)
                    {
                        direction = -1;
                    }

                    RotateCamera(direction);
                }
            }

            // Rotation mode never falls through to piece translation.
            return;
        }

        if (touchForPieceTranslation)
        {
            // Each whole multiple of the grid spacing along a rotated axis moves the piece that
            // many spaces. The anchor advances by exactly that amount, so the remainder carries
            // over. Example: spacing 40 and difference 95 move 2 spaces and leave 15 pixels, while
            // -95 truncates toward zero to -2. The comparison is strict, so exactly 40 doesn't
            // move.
            if (!touchForRapidDrop)
            {
                var coordinate45 = Convert2DScreenCoordinateTo45DegreeRotatedCoordinate(position);
                var difference = coordinate45 - lastMouseOrTouchPosition;
                var pieceDragPixelsPerGridSpace = GetPieceDragPixelsPerGridSpace();

                if (Math.Abs(difference.x) > pieceDragPixelsPerGridSpace)
                {
                    var moved = (int) (difference.x / pieceDragPixelsPerGridSpace);

                    lastMouseOrTouchPosition.x += moved * pieceDragPixelsPerGridSpace;

                    // The first rotated axis is negated before the camera mapping; the second is
                    // not.
                    MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(-moved, 0, 0)),
                        BlockMoveKind.RelocateContinueAnimation);
                    userTranslatingPiece = true;
                }

                if (Math.Abs(difference.y) > pieceDragPixelsPerGridSpace)
                {
                    var moved = (int) (difference.y / pieceDragPixelsPerGridSpace);

                    lastMouseOrTouchPosition.y += moved * pieceDragPixelsPerGridSpace;

                    MovePiece(MapDirectionBasedOnCameraRotation(new BlockStackVector(0, moved, 0)),
                        BlockMoveKind.RelocateContinueAnimation);
                    userTranslatingPiece = true;
                }
            }

            // While the piece hasn't been dragged, the step timer keeps refreshing. Once the hold
            // passes 0.4 s, the first drop step comes a little over 0.1 s later.
            if (!userTranslatingPiece && !touchForRapidDrop)
            {
                if (Time.fixedUnscaledTime - lastTouchStartTimeSeconds > TIME_REQUIRED_FOR_RAPID_DROP_SECONDS)
                {
                    touchForRapidDrop = true;
                }

                lastTouchHoldRapidDropTime = Time.fixedUnscaledTime;
            }

            // Each step drops one level. If PiecesGenerated changes across the move, the piece has
            // landed and a new one appeared, so rapid drop stops for this press rather than
            // dropping the next piece too.
            if (touchForRapidDrop && !rapidDropPieceMerged &&
                ((Time.fixedUnscaledTime - lastTouchHoldRapidDropTime) * TOUCH_RAPID_DROP_SPEED) > 1.0f)
            {
                var pieces = gameState.Controller.PiecesGenerated;
                this.MovePiece(new BlockStackVector(0, 0, -1), BlockMoveKind.RelocateContinueAnimation);

                if (pieces != gameState.Controller.PiecesGenerated)
                {
                    // Exit mode and prevent dropping more blocks
                    rapidDropPieceMerged = true;
                }

                lastTouchHoldRapidDropTime = Time.fixedUnscaledTime;
            }
        }
    }

    /**
     * On touch input manager single finger right mouse buttom is left mouse button
     * double finger touch is right mouse button.
     */
    private void LeftMouseButtonOrSingleTouchRelease()
    {
        if (touchForPieceTranslation && !userTranslatingPiece)
        {
        }

        // Drag and rapid-drop flags are left set; the next press resets them before use.
        moveToLocation = null;
    }

    /**
     * On touch input manager single finger right mouse buttom is left mouse button
     * double finger touch is right mouse button.
     */
    private void RightMouseButtonOrDoubleTouchRelease()
    {
        if (doubleTouchInitiated)
        {
        }

        // Clears only the two-finger flag; the single-press flags are left as they are.
        doubleTouchInitiated = false;
        moveToLocation = null;
    }

    #endregion

    #region Supporting methods

    /// <summary>
    /// Casts a ray from the main camera through the screen point against every layer except
    /// CollisionBlocks and maps the hit object to a block. The block is returned only if it belongs
    /// to the current piece; otherwise the result is null.
    /// </summary>
    private Block GetBlockInPieceAtScreenPosition(Vector3 position)
    {
        Block block = null;
        var ray = Camera.main.ScreenPointToRay(position);
        var layerMask = ~LayerMask.GetMask("CollisionBlocks");

        if (Physics.Raycast(ray, out var hit, Mathf.Infinity, layerMask))
        {
            block = pieceController.GetBlockMatchingGameObject(hit.transform.gameObject);
        }

        if (block == null)
        {
            return null;
        }

        if (gameState.Controller.BlockStack.Piece.Blocks.Contains(block))
        {
            return block;
        }

        return null;
    }

    /// <summary>
    /// Turns a screen-relative move into stack axes by the camera's quarter turns, reduced to 0..3.
    /// C# remainder keeps the sign, so an offset of -90 gives -1, which is fixed to 3. Quarter 0
    /// keeps the vector, 2 negates both components, 3 returns (col, -row) and 1 returns (-col,
    /// row). The level is never changed. Example: an offset of 270 gives 3.
    /// </summary>
    private BlockStackVector MapDirectionBasedOnCameraRotation(BlockStackVector vector)
    {
        var cameraAngle = (int) Math.Round(gameState.CurrentCameraAngleOffset / 90);
        cameraAngle %= 4;

        if (cameraAngle < 0)
        {
            cameraAngle = 4 + cameraAngle;
        }

        if (cameraAngle % 2 == 0 && cameraAngle % 4 != 0)
        {
            return new BlockStackVector(vector.RowTranslation * -1, vector.ColTranslation * -1, vector.LevelTranslation);
        }
        else
        if (cameraAngle % 4 == 0)
        {
            return new BlockStackVector(vector.RowTranslation, vector.ColTranslation, vector.LevelTranslation);
        }
        else
        if (cameraAngle % 3 == 0)
        {
            return new BlockStackVector(vector.ColTranslation, vector.RowTranslation * -1, vector.LevelTranslation);
        }

        return new BlockStackVector(vector.ColTranslation * -1, vector.RowTranslation, vector.LevelTranslation);
    }

    /// <summary>
    /// Resets the camera first, then sets rows, columns and sequence length to the new size. The
    /// restart applies these values.
    /// </summary>
    private void ResizeBlockStack(int newRows, int newCols)
    {
        gameState.ResetCamera();

        gameState.stackRows = newRows;
        gameState.stackCols = newCols;
        gameState.sequenceLength = newRows;

        this.RestartGame();
    }

    /// <summary>
    /// The action is recorded after the controller call whether or not the piece could actually
    /// turn. Nothing is recorded while the game isn't running.
    /// </summary>
    private void RotatePiece(int direction)
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.RotatePiece(direction, pieceController.IsPieceBlockMovementValid);
            this.ProcessSecretAction(SecretAction.RotatePiece);
        }
    }

    private void RotatePiece(FensaniaPlane plane)
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.RotatePiece(plane, pieceController.IsPieceBlockMovementValid);
            this.ProcessSecretAction(SecretAction.RotatePiece);
        }
    }

    private void FlipPiece(int direction)
    {
        if (gameState.IsGameRunning)
        {
            gameState.Controller.FlipPiece(direction, pieceController.IsPieceBlockMovementValid);
            this.ProcessSecretAction(SecretAction.FlipPiece);
        }
    }

    private void ShowUserSettingsDialog()
    {
        gameState.ShowUserSettingsDialog();
    }

    #endregion
    
    #region User settings helper methods

    /// <summary>
    /// Sensitivity is inverted: a setting of 80 passes 0.2 and 20 passes 0.8 as the fraction of the
    /// 32 to 96 range. The result is truncated to int.
    /// </summary>
    private int GetDragForRotationPositionMoveThreshold()
    {
        var percent = (100 - gameState.UserSettings.MouseTouchDragSensitivity) / 100.0f;

        return (int)FensaniaUtil.GetPercentOfRangeValue(
            MIN_DRAG_FOR_ROTATION_POSITION_MOVE_THRESHOLD, 
            MAX_DRAG_FOR_ROTATION_POSITION_MOVE_THRESHOLD, 
            percent
        );
    }

    /// <summary>
    /// Uses the same inverted fraction as the rotation threshold, but returns a float with no
    /// truncation.
    /// </summary>
    private float GetPieceDragPixelsPerGridSpace()
    {
        var percent = (100 - gameState.UserSettings.MouseTouchDragSensitivity) / 100.0f;

        return FensaniaUtil.GetPercentOfRangeValue(
            MIN_PIECE_DRAG_PIXELS_PER_GRID_SPACE, 
            MAX_PIECE_DRAG_PIXELS_PER_GRID_SPACE, 
            percent
        );
    }
    
    /// <summary>
    /// Unlike the drag settings this fraction isn't inverted, so a setting of 50 passes 0.5.
    /// </summary>
    private float GetRotationScreenThreshold()
    {
        // Convert setting value to float between 0 and 1
        var percent = this.gameState.UserSettings.RotationScreenThreshold / 100.0f;
        
        return FensaniaUtil.GetPercentOfRangeValue(
            MIN_ROTATION_SCREEN_THRESHOLD,
            MAX_ROTATION_SCREEN_THRESHOLD,
            percent
        );
    }
    
    /// <summary>
    /// A new trigger is built on each call, so changing the setting discards any click the old
    /// trigger was tracking.
    /// </summary>
    private void InitLeftDoubleClickTrigger()
    {
    	var percent = gameState.UserSettings.DoubleClickTouchSensitivity / 100.0f;
		var maxInterval = FensaniaUtil.GetPercentOfRangeValue(MIN_DOUBLE_CLICK_INTERVAL, MAX_DOUBLE_CLICK_INTERVAL, percent);
    
    	leftDoubleClickInputTrigger = new DoubleClickTrigger(maxInterval);
    }
    
    #endregion

    #region Secret action handling
    
    /// <summary>
    /// Clears the history first if the gap since the last action is 1.5 s or more, then restarts
    /// the timer and appends. The list is never trimmed or cleared on a match, so after a wrong
    /// action only a pause makes a sequence possible again.
    /// </summary>
    private void ProcessSecretAction(SecretAction secretAction)
    {
        if (timeSinceLastSecretAction >= MAX_TIME_BETWEEN_SECRET_ACTION_SECONDS)
        {
            secretActions.Clear();
        }
        timeSinceLastSecretAction = 0.0f;
        
        // Add latest action
        secretActions.Add(secretAction);
        
        // Check for key sequences
        if (this.IsSecretActionTriggered(InputController.darkWorldOverrideTrigger))
        {
            gameState.ForceDarkWorld();
        }

        if (this.IsSecretActionTriggered(InputController.debugModeTrigger))
        {
            this.ToggleDebugMode();
        }
    }
    
    /// <summary>
    /// Matches only when the whole recorded list equals the trigger element by element. A list of
    /// any other length fails at once.
    /// </summary>
    private bool IsSecretActionTriggered(SecretAction[] trigger)
    {
        if (trigger.Length != secretActions.Count)
        {
            return false;
        }
        
        for (int i=0; i<trigger.Length; i++)
        {
            if (trigger[i] != secretActions[i])
            {
                return false;
            }
        }
        
        return true;
    }
    
    #endregion
    
}
