/*
 * Builds the game's two scenes in code and registers each builder with PlayerLoop under the name
 * "Loader" or "FensaniaMain", so loading a scene by that name runs the matching method.
 * BuildLoader makes a canvas with a logo and a loading panel and hands both to a GameLoader.
 * BuildMain makes the Game object, then the camera, the light and the controller objects, each
 * given the Game object and its prefabs, then the audio sources and the canvas panels, whose
 * references go into GameState. PlayerLoop.LoadScene holds back Awake and OnEnable while a builder
 * runs, so every field set here is in place before any script wakes.
 */
using System;
using System.Linq;
using LanroRex.Unity.Animation;
using LanroRex.Unity.UI;
using LanroRex.Util;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Fensania.Play
{
    // What the game's two Unity scene files hold, built in code: the objects with the names the scripts look up and
    // the fields wired as the inspector would. Prefabs sit under an inactive "Prefabs" object, out of play.
    public static class Scenes
    {
        /// <summary>
        /// Must run before either scene is loaded, since PlayerLoop.LoadScene looks the builder up
        /// in a dictionary by name; registering a name again replaces its builder.
        /// </summary>
        public static void Register()
        {
            PlayerLoop.RegisterScene("Loader", BuildLoader);
            PlayerLoop.RegisterScene("FensaniaMain", BuildMain);
        }

        private static void BuildLoader()
        {
            Transform canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler)).transform;
            GameObject logo = Ui("LanroRexLogo", canvas, 600, 300, typeof(Image));
            GameObject loadingPanel = Ui("GameLoadingPanel", canvas, 400, 80);
            GameLoader loader = Make("GameLoader", null, typeof(GameLoader)).GetComponent<GameLoader>();
            loader.lanroRexLogo = logo;
            loader.gameLoadingPanel = loadingPanel;
            loader.gameLoadingText = Label("GameLoadingText", loadingPanel.transform, "Loading...");
        }

        private static void BuildMain()
        {
            GameObject game = Make("Game", null, typeof(GameState), typeof(InputController), typeof(SoundsController));
            GameState gameState = game.GetComponent<GameState>();
            Transform prefabs = Make("Prefabs", null).transform;
            // Deactivated before anything is put under it, so every prefab below is inactive in
            // the hierarchy from the start and is skipped by GameObject.Find, FindObjectsOfType,
            // the Update pass and the activation after loading; a clone copies the prefab's own
            // active flag, which is still true, so the clone runs once it is placed under an
            // active parent.
            prefabs.gameObject.SetActive(false);

            gameState.mainCamera = Make("Main Camera", null, typeof(Camera), typeof(MainCameraController), typeof(CameraController));
            // Camera.main finds the camera among active objects by this tag.
            gameState.mainCamera.tag = "MainCamera";
            gameState.mainCamera.transform.position = new Vector3(-3f, 9f, -3f);
            // Each controller's game field gets the Game object itself, not its GameState
            // component, here and below.
            gameState.mainCamera.GetComponent<MainCameraController>().game = game;
            gameState.directionalLight = Make("Directional Light", null, typeof(Light), typeof(LightController));
            gameState.directionalLight.transform.position = new Vector3(0f, 10f, 0f);
            gameState.directionalLight.GetComponent<LightController>().game = game;

            PileController pile = Make("Pile", null, typeof(PileController)).GetComponent<PileController>();
            pile.game = game;
            pile.prefabBlock = Block("PileBlock", prefabs);
            PieceController piece = Make("Piece", null, typeof(PieceController)).GetComponent<PieceController>();
            piece.game = game;
            piece.prefabBlock = Block("PieceBlock", prefabs);
            piece.prefabWireFrameBlock = Make("WireframeBlock", prefabs, typeof(MeshRenderer));
            HeroController hero = Make("Hero", null, typeof(HeroController)).GetComponent<HeroController>();
            hero.game = game;
            hero.prefabHero = Make("HeroBlock", prefabs, typeof(PathAnimator), typeof(HeroBlockController), typeof(Animator), typeof(Rigidbody));
            // The hero prefab is a world object, so PathAnimator moves its transform position at
            // two world units per second.
            hero.prefabHero.GetComponent<PathAnimator>().speedUnitsPerSecond = 2f;
            PathController path = Make("Path", null, typeof(PathController)).GetComponent<PathController>();
            path.game = game;
            path.prefabPath = Make("PathBlock", prefabs, typeof(PathBlockController), typeof(MeshRenderer));
            path.isPrefabPathQuad = true;
            ScaffoldingController scaffolding = Make("Scaffolding", null, typeof(ScaffoldingController)).GetComponent<ScaffoldingController>();
            scaffolding.game = game;
            scaffolding.prefabWireframeBox = Make("WireframeBox", prefabs, typeof(MeshRenderer));
            ShadowQuadsController shadowQuads = Make("ShadowQuads", null, typeof(ShadowQuadsController)).GetComponent<ShadowQuadsController>();
            shadowQuads.game = game;
            shadowQuads.prefabShadowQuad = Make("ShadowQuad", prefabs, typeof(MeshRenderer));
            shadowQuads.ShadowMaterial = new Material { name = "Shadow" };
            shadowQuads.ShadownGroundLevelMaterial = new Material { name = "ShadowGroundLevel" };
            GroundLevelGridController grid = Make("GroundLevelGrid", null, typeof(GroundLevelGridController)).GetComponent<GroundLevelGridController>();
            grid.game = game;
            grid.gridLinePrefab = Make("GridLine", prefabs, typeof(MeshRenderer));

            // No field keeps these five sources, so only their object names tie them to the rest
            // of the game.
            foreach (string sound in new[] { "PieceGeneratedSound", "BlockDetachedSound", "HeroCelebratedSound", "HeroFellSound", "HeroCrushedSound" })
            {
                Make(sound, null, typeof(AudioSource));
            }
            gameState.music = Make("Music", null, typeof(AudioSource)).GetComponent<AudioSource>();
            Make("EventSystem", null, typeof(EventSystem));

            Transform canvas = Make("Canvas", null, typeof(RectTransform), typeof(CanvasScaler), typeof(CanvasController)).transform;
            gameState.mainMenuPanel = MainMenu(canvas, game);
            gameState.gamePlayPanel = Panel("GamePlayPanel", canvas, typeof(GamePlayPanelController));
            Label("LevelText", gameState.gamePlayPanel.transform).gameObject.AddComponent<LevelPanelController>().game = game;
            foreach (string button in new[] { "PauseButton", "FlipButton", "SpinButton" })
            {
                Ui(button, gameState.gamePlayPanel.transform, 80, 80, typeof(Image));
            }
            gameState.gamePausedPanel = Panel("GamePausedPanel", canvas, typeof(GamePausedController));
            Label("GamePausedText", gameState.gamePausedPanel.transform, "Paused");
            gameState.gameOverPanel = Panel("GameOverPanel", canvas);
            // Added after Panel rather than listed in it, so that the returned component's game
            // field can be set; GamePausedController, listed in Panel, gets no game field here.
            gameState.gameOverPanel.AddComponent<GameOverPanelController>().game = game;
            Label("GameOverText", gameState.gameOverPanel.transform, "Game Over");
            Label("LevelReachedText", gameState.gameOverPanel.transform);
            gameState.highScoresWindow = HighScoresWindow(canvas, game, prefabs);
            gameState.userSettingsWindow = SettingsWindow(canvas);
            // The keys and debug panels carry their controllers on the text label, while the
            // tutorial label has none and goes to GameState as tutorialText.
            gameState.keysPanel = Panel("KeysPanel", canvas, typeof(BringToFront));
            Label("KeysText", gameState.keysPanel.transform).gameObject.AddComponent<KeysPanelController>();
            gameState.debugPanel = Panel("DebugPanel", canvas, typeof(BringToFront));
            Label("DebugText", gameState.debugPanel.transform).gameObject.AddComponent<DebugPanelController>().game = game;
            gameState.tutorialPanel = Panel("TutorialPanel", canvas, typeof(BringToFront));
            gameState.tutorialText = Label("TutorialText", gameState.tutorialPanel.transform);

            // Input is wired last because it needs the piece object created above; the sounds
            // controller gets only the Game object.
            InputController input = game.GetComponent<InputController>();
            input.game = game;
            input.piece = piece.gameObject;
            game.GetComponent<SoundsController>().game = game;
        }

        /// <summary>
        /// Builds the hidden main menu with its SplashController, two fixed texts and a full-size
        /// title animation panel whose orchestrator gets the hero and block images, and returns the
        /// panel for GameState.
        /// </summary>
        private static GameObject MainMenu(Transform canvas, GameObject game)
        {
            GameObject mainMenu = Panel("MainMenuPanel", canvas);
            mainMenu.AddComponent<SplashController>().game = game;
            Label("TitleText", mainMenu.transform, "Fensania");
            Label("KeysPromptText", mainMenu.transform, "Arrow Keys/WASD to Move Stack");
            GameObject titleAnimationPanel = Ui("TitleAnimationPanel", mainMenu.transform, 1920, 1080);
            TitleAnimationOrchestrator title = titleAnimationPanel.AddComponent<TitleAnimationOrchestrator>();
            title.titleAnimationPanel = titleAnimationPanel;
            title.animationStartDelaySeconds = 0.5f;
            title.hero = Ui("TitleHero", titleAnimationPanel.transform, 100, 150, typeof(Image), typeof(Animator), typeof(PathAnimator));
            // The title objects are UI objects, so PathAnimator moves their anchored positions and
            // these speeds are canvas units per second, far above the hero prefab's two world
            // units.
            title.hero.GetComponent<PathAnimator>().speedUnitsPerSecond = 500f;
            title.block = Ui("TitleBlock", titleAnimationPanel.transform, 150, 150, typeof(Image), typeof(PathAnimator));
            title.block.GetComponent<PathAnimator>().speedUnitsPerSecond = 1000f;
            return mainMenu;
        }

        /// <summary>
        /// Builds the hidden high scores window: a dialog holding a header, an alert, a content
        /// panel of score rows and an empty action panel, plus a WindowAnimationOrchestrator on the
        /// window that gets the dialog and a tile prefab.
        /// </summary>
        private static GameObject HighScoresWindow(Transform canvas, GameObject game, Transform prefabs)
        {
            GameObject window = Panel("HighScoresWindow", canvas);
            GameObject dialog = Ui("HighScoresDialogPanel", window.transform, 300, 300, typeof(Image), typeof(VerticalLayoutGroup));
            dialog.AddComponent<HighScoresController>().game = game;
            Label("HighScoresHeaderText", Ui("HighScoresHeaderPanel", dialog.transform, 300, 60).transform, "High Scores");
            Label("HighScoresAlertText", Ui("HighScoresAlertPanel", dialog.transform, 300, 40).transform, "New High Score!");
            Transform content = Ui("HighScoresContentPanel", dialog.transform, 300, 150).transform;
            // Three rows, each named by its rank: rank 2 gives HighScoreRankText2 showing "2", and
            // empty HighScoreDateText2 and HighScoreStepsText2.
            for (int rank = 1; rank <= 3; rank++)
            {
                Label("HighScoreRankText" + rank, content, rank.ToString());
                Label("HighScoreDateText" + rank, content);
                Label("HighScoreStepsText" + rank, content);
            }
            Ui("HighScoresActionPanel", dialog.transform, 300, 50);

            WindowAnimationOrchestrator animation = window.AddComponent<WindowAnimationOrchestrator>();
            animation.windowPanel = dialog;
            // The tile prefab is a UI object but is parented under Prefabs, so it stays inactive
            // like the world prefabs until cloned.
            animation.prefabTile = Ui("Tile", prefabs, 98, 98, typeof(Image), typeof(PathAnimator));
            animation.prefabTile.GetComponent<PathAnimator>().speedUnitsPerSecond = 2000f;
            return window;
        }

        /// <summary>
        /// For each setting key, adds a prompt label, a 200 by 20 slider and a value label named
        /// from the key, so "MouseTouchDragSensitivity" gives MouseTouchDragSensitivityPromptText,
        /// MouseTouchDragSensitivitySlider and MouseTouchDragSensitivityText.
        /// </summary>
        private static GameObject SettingsWindow(Transform canvas)
        {
            GameObject window = Panel("UserSettingsWindow", canvas, typeof(SettingsController));
            foreach ((string setting, string prompt) in new[] { ("MouseTouchDragSensitivity", "Mouse Drag Sensitivity"),
                ("DoubleClickTouchSensitivity", "Double Click Sensitivity"), ("RotationScreenThreshold", "Rotation Screen Threshold") })
            {
                Label(setting + "PromptText", window.transform, prompt);
                Ui(setting + "Slider", window.transform, 200, 20, typeof(Slider));
                Label(setting + "Text", window.transform);
            }
            Ui("MusicToggle", window.transform, 20, 20, typeof(Toggle));
            Ui("SoundsToggle", window.transform, 20, 20, typeof(Toggle));
            Label("ApplicationVersionText", window.transform);
            return window;
        }

        /// <summary>
        /// The root holds the path, animation, physics and collider components, while the mesh sits
        /// on a child named Block under it.
        /// </summary>
        private static GameObject Block(string name, Transform prefabs)
        {
            GameObject block = Make(name, prefabs, typeof(PathAnimator), typeof(BlockController), typeof(Animator), typeof(Rigidbody), typeof(BoxCollider));
            Make("Block", block.transform, typeof(MeshRenderer));
            return block;
        }

        // A panel starts hidden: GameState shows it.
        private static GameObject Panel(string name, Transform canvas, params Type[] components)
        {
            // Every panel is full canvas size, 1920 by 1080, whatever it holds.
            GameObject panel = Ui(name, canvas, 1920, 1080, components);
            panel.SetActive(false);
            return panel;
        }

        /// <summary>
        /// Labels are 400 by 40, with empty text unless a text is given.
        /// </summary>
        private static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Ui(name, parent, 400, 40, typeof(Text)).GetComponent<Text>();
            label.text = text;
            return label;
        }

        private static GameObject Ui(string name, Transform parent, float width, float height, params Type[] components)
        {
            // Appending RectTransform makes the constructor build a RectTransform, so the cast
            // below holds; if a caller already listed it, the constructor skips it when adding
            // components, so it is never added twice.
            GameObject ui = Make(name, parent, components.Append(typeof(RectTransform)).ToArray());
            ((RectTransform)ui.transform).sizeDelta = new Vector2(width, height);
            return ui;
        }

        /// <summary>
        /// The constructor adds the object to PlayerLoop's list; SetParent with worldPositionStays
        /// false keeps the default local position, rotation and scale under the parent, and a null
        /// parent leaves the object at the root.
        /// </summary>
        private static GameObject Make(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }
    }
}
