/*
 * Runs the game's flow on Unity's frame loop. Awake builds the tutorial manager and controller and
 * loads the user settings and high scores, which are kept as JSON in PlayerPrefs. Update copies
 * the inspector values into the controller and ticks the controller and tutorial while the mode is
 * Running. It also advances a pending camera turn and keeps the music in step with the settings.
 * RestartGame moves from PreGame to Running; pausing switches between Running and Paused. The
 * controller's GameOver event leads to GameOver, and ShowMainMenu returns to PreGame. Screens sit
 * on WindowManager's stack with the main menu at the bottom, and the closes made here go through
 * CloseWindow.
 */
using System;
using Fensania.Core;
using Fensania.Models;
using Fensania.Tutorial;
using LanroRex.Unity.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The game's hub: it owns the controller, the tutorial, the settings and the high scores, runs the game modes and
// maps block stack locations to the scene.
public class GameState : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys under which the settings and high scores are saved as JSON strings.
    /// </summary>
    static readonly string USER_SETTINGS_KEY = "UserSettings";
    static readonly string HIGH_SCORE_LIST_KEY = "HighScoreList";
    public static readonly int MAX_HIGH_SCORES = 3; // The high scores dialog shows the top 3

    private GameMode gameMode = GameMode.PreGame;
    /// <summary>
    /// While degrees left is above 0, Update turns the camera each frame and SetupCameraRotation
    /// ignores new turn requests.
    /// </summary>
    private float cameraRotationDirection;
    private float cameraRotationDegreesLeft;
    private float cameraRotationDegreesPerSecond;

    #region Inspector values

    /// <summary>
    /// World units per block step, used by the coordinate methods.
    /// </summary>
    public float blockScale = 1f;
    public int stackRows = 5;
    public int stackCols = 5;
    public int startLevel = 3;
    public int sequenceLength = 5;
    public bool isSequenceFeatureEnabled = false;
    public float pieceStartingDropSpeedSeconds = 1f;
    public float pieceDropSpeedMinimumSeconds = 0.1f;
    public float pieceDropSpeedDecreaseSecondsOnLevelChange = 0.05f;
    public float randomDetachStartingIntervalSeconds = 10f;
    public float randomDetachDecreaseSecondsOnLevelChange = 0.25f;
    public float randomDetachMinimumSeconds = 3f;
    public bool debugAutoMove = false;
    public bool debugRandomPieceKind = true;
    public bool isDebugMode = false;
    public bool isKeysVisible = false;
    public float inputTriggerSpeed = 8f;
    public float userBlockDropSpeed = 10f;
    public float rotationSpeedInDegreesPerSecond = 180f;
    public bool autoRotateTo90DegreeOffset = true;
    public float cameraMovementOnLevelChange = 1f;
    public bool drawGridLines = true;
    public bool showScaffolding = true;
    public bool useShadowQuadToShowWherePieceWillLand = true;
    public bool drawShadowsOnEmptySquares = true;
    public float shadowQuadOffsetFromBlock = 0.01f;

    public GameObject mainCamera;
    public GameObject directionalLight;
    public GameObject mainMenuPanel;
    public GameObject gamePlayPanel;
    public GameObject gamePausedPanel;
    public GameObject gameOverPanel;
    public GameObject highScoresWindow;
    public GameObject userSettingsWindow;
    public GameObject keysPanel;
    public GameObject debugPanel;
    public GameObject tutorialPanel;
    public Text tutorialText;
    public AudioSource music;

    #endregion

    public FensaniaController Controller { get; private set; }

    public TutorialManager TutorialMngr { get; private set; }

    public SystemProperties SystemProp { get; private set; }

    public UserSettings UserSettings { get; private set; }

    public HighScoreList HighScoreList { get; private set; }

    /// <summary>
    /// Position of the score added at the last game over; null when that game set no high score or
    /// a new game has started.
    /// </summary>
    public int? NewHighScoreIndex { get; private set; }

    public InputController InputCtrl { get; set; }

    /// <summary>
    /// Sum of all camera turns since the last reset, in degrees; it is not wrapped, so it can pass
    /// 360 or go negative.
    /// </summary>
    public float CurrentCameraAngleOffset { get; private set; }

    public GameMode Mode => gameMode;

    public bool IsGameInProgress => gameMode == GameMode.Running || gameMode == GameMode.Paused;

    public bool IsGameRunning => gameMode == GameMode.Running;

    public bool IsGamePaused => gameMode == GameMode.Paused;

    public string CustomDebugOutput =>
        "Stack Level: " + Controller.CurrentStackLevel +
        " Hero Level: " + Controller.CurrentHeroLevel +
        " Pieces: " + Controller.PiecesGenerated +
        " Runtime: " + Controller.GameRuntimeFormatted;

    #region Game flow

    public void RestartGame()
    {
        RestartGame(false);
    }

    public void SetModePaused()
    {
        // With the time scale at 0, Time.deltaTime is 0, which also stalls a camera turn under
        // way.
        Time.timeScale = 0f;
        WindowManager.Show(gamePausedPanel, EventSystem.current, null);
        gameMode = GameMode.Paused;
    }

    public void SetModeRunning()
    {
        Time.timeScale = 1f;
        CloseWindowsDownTo(gamePlayPanel);
        gameMode = GameMode.Running;
    }

    public void EndGame()
    {
        Controller.Stop();
        ShowMainMenu();
    }

    public void NavigateBack()
    {
        // The main menu is the bottom window, so going back stops there.
        if (WindowManager.GetCurrentShown() != mainMenuPanel)
        {
            CloseWindow();
        }
    }

    public void NavigateBackToMain()
    {
        // Leaving a running or paused game stops the controller first.
        if (IsGameInProgress)
        {
            EndGame();
        }
        else
        {
            ShowMainMenu();
        }
    }

    public void ShowHighScores()
    {
        WindowManager.Show(highScoresWindow, EventSystem.current, null);
    }

    public void ShowUserSettingsDialog()
    {
        WindowManager.Show(userSettingsWindow, EventSystem.current, null);
    }

    public void SetDebugMode(bool value)
    {
        isDebugMode = value;
        WindowManager.ShowFloating(debugPanel, value);
    }

    public void SetKeysVisible(bool value)
    {
        isKeysVisible = value;
        WindowManager.ShowFloating(keysPanel, value);
    }

    public void ForceDarkWorld()
    {
        directionalLight.GetComponent<Light>().enabled = false;
        mainCamera.GetComponent<Camera>().backgroundColor = Color.black;
    }

    private void RestartGame(bool isTutorialStarting)
    {
        // A tutorial start keeps the tutorial that SetTutorialMode has just started; any other
        // restart stops it.
        if (!isTutorialStarting)
        {
            StopTutorial();
        }

        ResetCamera();
        Controller.ResizeBlockStack(stackRows, stackCols, startLevel, sequenceLength);
        // The inspector values must reach the controller before Start.
        ApplySettings();
        Controller.PieceStartingDropSpeedSeconds = pieceStartingDropSpeedSeconds;
        Controller.RandomPieceKind = debugRandomPieceKind;
        NewHighScoreIndex = null;
        // Restarting from the pause screen needs the time scale set back to 1.
        Time.timeScale = 1f;

        Controller.Start();

        // Only the main menu stays under the new play panel, whatever was open before.
        CloseWindowsDownTo(mainMenuPanel);
        WindowManager.Show(gamePlayPanel, EventSystem.current, null);
        gameMode = GameMode.Running;
    }

    private void ShowMainMenu()
    {
        StopTutorial();
        Time.timeScale = 1f;
        CloseWindowsDownTo(mainMenuPanel);
        gameMode = GameMode.PreGame;
    }

    private void CloseWindowsDownTo(GameObject panel)
    {
        // Pops windows one at a time until the given panel is on top, saving the settings if their
        // window is among them.
        while (WindowManager.GetCurrentShown() != panel)
        {
            CloseWindow();
        }
    }

    // The settings are saved whenever their window closes
    private void CloseWindow()
    {
        if (WindowManager.GetCurrentShown() == userSettingsWindow)
        {
            SaveUserSettings();
        }

        WindowManager.Close(EventSystem.current);
    }

    private void OnGameOver(object sender, GameOverEventArgs e)
    {
        // A game ended by the player gets no game-over screen and no high score.
        if (e.Reason == GameOverReason.PlayerQuit)
        {
            return;
        }

        gameMode = GameMode.GameOver;
        WindowManager.Show(gameOverPanel, EventSystem.current, null);

        // The score is the hero's step count. A new high score is saved to PlayerPrefs at once,
        // with the current time in ticks and the operating system's user name.
        int heroSteps = Controller.CurrentHeroSteps;

        if (HighScoreList.IsHighScore(heroSteps, MAX_HIGH_SCORES))
        {
            NewHighScoreIndex = HighScoreList.AddHighScore(DateTime.Now.Ticks, Environment.UserName, heroSteps, MAX_HIGH_SCORES);
            PlayerPrefs.SetString(HIGH_SCORE_LIST_KEY, JsonUtility.ToJson(HighScoreList));
            PlayerPrefs.Save();
        }
    }

    // The values the debug keys change reach the controller
    private void ApplySettings()
    {
        Controller.IsSequenceFeatureEnabled = isSequenceFeatureEnabled;
        Controller.SequenceLength = sequenceLength;
        Controller.PieceDropSpeedMinimumSeconds = pieceDropSpeedMinimumSeconds;
        Controller.PieceDropSpeedDecreaseSecondsOnLevelChange = pieceDropSpeedDecreaseSecondsOnLevelChange;
        Controller.RandomDetachStartingIntervalSeconds = randomDetachStartingIntervalSeconds;
        Controller.RandomDetachDecreaseSecondsOnLevelChange = randomDetachDecreaseSecondsOnLevelChange;
        Controller.RandomDetachMinimumSeconds = randomDetachMinimumSeconds;

        if (Controller.PieceStartingDropSpeedSeconds != pieceStartingDropSpeedSeconds)
        {
            Controller.PieceStartingDropSpeedSeconds = pieceStartingDropSpeedSeconds;
        }
    }

    #endregion

    #region Tutorial

    public void SetTutorialMode()
    {
        // Needs a text asset named Tutorial in a Resources folder; without one, tutorial.text
        // throws NullReferenceException.
        TextAsset tutorial = Resources.Load("Tutorial", typeof(TextAsset)) as TextAsset;
        TutorialMngr.LoadTutorialFromXml(tutorial.text);
        TutorialMngr.Start();

        // The tutorial is started before the restart so that RestartGame(true) keeps it running.
        RestartGame(true);
        WindowManager.ShowFloating(tutorialPanel, true);
    }

    public void SkipTutorial()
    {
        StopTutorial();
        // Also reached when the tutorial completes, so the first-play flag is cleared and saved
        // and a normal game follows.
        UserSettings.IsFirstPlay = false;
        SaveUserSettings();
        RestartGame();
    }

    private void StopTutorial()
    {
        TutorialMngr.Stop();
        WindowManager.ShowFloating(tutorialPanel, false);
    }

    private void UpdateTutorial()
    {
        if (TutorialMngr.isTutorialComplete())
        {
            SkipTutorial();
            return;
        }

        // A condition met this frame is marked complete before the next event is asked for, so the
        // manager can go on in the same frame.
        if (TutorialMngr.IsWaitingOnCondition && TutorialMngr.IsCondition("PIECE_IN_TUTORIAL_PIECE", string.Empty) &&
            Controller.BlockStack.DoesPieceFullyIntersectTutorialPiece())
        {
            Controller.BlockStack.ClearTutorialPiece();
            TutorialMngr.SetEventConditionComplete();
        }

        // The manager is advanced by the frame's time; a null event ends this frame's tutorial
        // work.
        TutorialEvent tutorialEvent = TutorialMngr.NextEvent(Time.deltaTime);

        if (tutorialEvent == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(tutorialEvent.Text))
        {
            // The joystick wording replaces the normal text when a joystick is present and the
            // event has one.
            tutorialText.text = SystemProp.hasJoystick && !string.IsNullOrEmpty(tutorialEvent.TextJoystick) ? tutorialEvent.TextJoystick : tutorialEvent.Text;
        }

        // The event's row, col and level serve as the location for all three commands.
        BlockStackLocation location = new BlockStackLocation(tutorialEvent.Row, tutorialEvent.Col, tutorialEvent.Level);

        if (tutorialEvent.isCommandAction("GENERATE_PIECE"))
        {
            Controller.GeneratePiece(true, location, Piece.StringToPieceKind(tutorialEvent.PieceKindString), tutorialEvent.RotationPlane);
        }
        else if (tutorialEvent.isCommandAction("GENERATE_TUTORIAL_PIECE"))
        {
            Controller.GenerateTutorialPiece(location, Piece.StringToPieceKind(tutorialEvent.PieceKindString), tutorialEvent.RotationPlane);
        }
        else if (tutorialEvent.isCommandAction("DETACH_BLOCK"))
        {
            Controller.DetachRandomFoundationBlock(true, location);
        }
    }

    #endregion

    #region Camera

    public void SetupCameraRotation(float direction, float degreesPerSecond, float deltaTime, bool autoRotateTo90DegreeOffset)
    {
        // Without auto-rotation the camera turns at once by direction times speed times frame
        // time. With it, a 90-degree turn is set up for Update to carry out, and a request made
        // during a turn is dropped.
        if (!autoRotateTo90DegreeOffset)
        {
            RotateCamera(direction * degreesPerSecond * deltaTime);
        }
        else if (cameraRotationDegreesLeft <= 0f)
        {
            cameraRotationDirection = direction;
            cameraRotationDegreesPerSecond = degreesPerSecond;
            cameraRotationDegreesLeft = 90f;
        }
    }

    public void ResetCamera()
    {
        // Cancels any turn under way. Turning the hero back by the accumulated offset keeps it in
        // line with the reset camera.
        cameraRotationDegreesLeft = 0f;
        mainCamera.GetComponent<MainCameraController>().ResetCamera();
        directionalLight.GetComponent<LightController>().ResetLight();
        Controller.RotateHero(-CurrentCameraAngleOffset);
        CurrentCameraAngleOffset = 0f;
    }

    private void RotateCamera(float angle)
    {
        mainCamera.GetComponent<MainCameraController>().RotateCamera(angle);
        directionalLight.GetComponent<LightController>().RotateLight(angle);
        Controller.RotateHero(angle);
        CurrentCameraAngleOffset += angle;
    }

    #endregion

    #region Coordinates

    // Rows run along z, cols along x and levels along y
    public Vector3 BlockStackLocationToGlobal(BlockStackLocation location, bool isHero = false)
    {
        float level = isHero ? location.Level - 0.5f : location.Level; // The hero stands on the block under it

        // Example: row 2, col 4, level 3 at scale 1 maps to (4, 3, 2); as the hero, to (4, 2.5,
        // 2).
        return new Vector3(location.Col * blockScale, level * blockScale, location.Row * blockScale);
    }

    public Vector3 BlockStackLocationToGlobalForShadowQuad(BlockStackLocation location)
    {
        // Half a block above the level: level 3 at scale 1 gives y = 3.5.
        return new Vector3(location.Col * blockScale, (location.Level + 0.5f) * blockScale, location.Row * blockScale);
    }

    public Vector3 GetBlockStackCenterinXZPlane()
    {
        BlockStack blockStack = Controller.BlockStack;

        // With 5 cols, 5 rows and scale 1, the centre is (3, 0, 3).
        return new Vector3((blockStack.Cols + 1) * 0.5f * blockScale, 0f, (blockStack.Rows + 1) * 0.5f * blockScale);
    }

    // True when the move, as the player sees it, goes right or toward the viewer
    public bool DoesFensaniaFaceForwardForMoveVector(BlockStackVector vector)
    {
        // Quarter turns of the camera, rounded and brought into 0 to 3 even for negative offsets:
        // -90 degrees gives -1 % 4 = -1, then 3; 450 degrees gives 5, then 1.
        int cameraAngle = ((int)Math.Round(CurrentCameraAngleOffset / 90) % 4 + 4) % 4;
        int row = vector.RowTranslation;
        int col = vector.ColTranslation;

        // Undo the turn InputController.MapDirectionBasedOnCameraRotation gives a key's direction
        for (int i = 0; i < cameraAngle; i++)
        {
            // Each quarter turn maps (row, col) to (col, -row): row 1, col 0 becomes row 0, col
            // -1.
            int turnedRow = row;
            row = col;
            col = -turnedRow;
        }

        return row < 0 || col < 0;
    }

    #endregion

    #region Saved data

    private UserSettings LoadUserSettings()
    {
        if (!PlayerPrefs.HasKey(USER_SETTINGS_KEY))
        {
            // Defaults used until the settings have first been saved.
            return new UserSettings
            {
                MouseTouchDragSensitivity = 64,
                DoubleClickTouchSensitivity = 7,
                RotationScreenThreshold = 32,
                MusicEnabled = true,
                SoundsEnabled = true,
                IsFirstPlay = true
            };
        }

        // Settings are stored in the SerializableUserSettings form and converted back.
        return JsonUtility.FromJson<SerializableUserSettings>(PlayerPrefs.GetString(USER_SETTINGS_KEY)).ToUserSettings();
    }

    private void SaveUserSettings()
    {
        PlayerPrefs.SetString(USER_SETTINGS_KEY, JsonUtility.ToJson(new SerializableUserSettings(UserSettings)));
        PlayerPrefs.Save();
    }

    private HighScoreList LoadHighScoreList()
    {
        if (!PlayerPrefs.HasKey(HIGH_SCORE_LIST_KEY))
        {
            return new HighScoreList();
        }

        return JsonUtility.FromJson<HighScoreList>(PlayerPrefs.GetString(HIGH_SCORE_LIST_KEY));
    }

    #endregion

    void Awake()
    {
        // Order matters: the tutorial manager exists before the controller is given it, the
        // GameOver handler is attached before any game starts, and the settings are loaded before
        // Update reads them.
        SystemProp = new SystemProperties();
        TutorialMngr = new TutorialManager(Application.platform.ToString(), SystemProp.hasJoystick);
        Controller = new FensaniaController();
        Controller.TutorialMngr = TutorialMngr;
        Controller.GameOver += OnGameOver;
        UserSettings = LoadUserSettings();
        HighScoreList = LoadHighScoreList();
    }

    void Start()
    {
        WindowManager.Show(mainMenuPanel, EventSystem.current, null);
        gameMode = GameMode.PreGame;
    }

    void Update()
    {
        // Runs every frame, paused or not, so inspector changes reach the controller at once.
        ApplySettings();

        if (IsGameRunning)
        {
            Controller.Tick(Time.deltaTime);

            if (TutorialMngr.TutorialIsRunning)
            {
                UpdateTutorial();
            }
        }

        if (cameraRotationDegreesLeft > 0f)
        {
            // The last step is cut to what is left, so a turn totals exactly 90 degrees: at 180
            // degrees a second and 0.02 s frames, it takes 25 steps of 3.6.
            float angle = Math.Min(cameraRotationDegreesLeft, cameraRotationDegreesPerSecond * Time.deltaTime);
            cameraRotationDegreesLeft -= angle;
            RotateCamera(cameraRotationDirection * angle);
        }

        // Play or Stop is called only on a mismatch, so a playing track is not restarted each
        // frame.
        if (music.isPlaying != UserSettings.MusicEnabled)
        {
            if (UserSettings.MusicEnabled)
            {
                music.Play();
            }
            else
            {
                music.Stop();
            }
        }
    }
}
