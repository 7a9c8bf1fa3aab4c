/*
 * Runs the game end to end from its scenes, one feature per test, through a GameRun that drives
 * keys, clicks on named handlers, axes, drags and touches, and advances time. Results are read
 * back from objects found by name, UI texts, animator flags, and piece and pile locations written
 * as "row, col, level" strings. Tests that check saved data open a second GameRun on the first
 * run's DataPath. Input.touchSupported is set before any run where touch changes what the game
 * shows.
 */
using System;
using System.IO;
using System.Linq;
using Fensania.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Fensania.Tests
{
    // One short test for each thing the game does, run from the start as the program joins it.
    public class FeatureTests
    {
        [Fact]
        public void LaunchFadesInTheLogoFlashesTheLoadingTextAndLoadsTheMainMenu()
        {
            using GameRun run = new GameRun("Loader");
            Image logo = GameObject.Find("LanroRexLogo").GetComponent<Image>();
            run.Seconds(1);
            // One second in, the logo's alpha is partway through its fade-in.
            Assert.InRange(logo.color.a, 0.2f, 0.6f);
            run.Seconds(1);
            Assert.NotNull(GameObject.Find("GameLoadingText"));
            run.Seconds(1);
            // Three seconds in, the loader has switched to the main menu in PreGame mode.
            Assert.Equal(GameMode.PreGame, run.State.Mode);
            Assert.True(GameObject.Find("MainMenuPanel").activeInHierarchy);
        }

        [Fact]
        public void NewGameTutorsAFirstPlayerAndStartsWithFoundationHeroAndPiece()
        {
            using GameRun run = new GameRun();
            // A first player gets the tutorial at once.
            run.Click("OnNewGameClick");
            Assert.StartsWith("Welcome to Fensania!", run.Text("TutorialText"));
            // N closes the tutorial and play begins.
            run.Key(KeyCode.N);
            Assert.Null(GameObject.Find("TutorialPanel"));
            Assert.Equal(GameMode.Running, run.State.Mode);
            // A 5x5 foundation at level 3: i = 7 gives row 7/5+1 = 2 and col 7%5+1 = 3.
            Assert.Equal(Enumerable.Range(0, 25).Select(i => (i / 5 + 1) + ", " + (i % 5 + 1) + ", 3"), run.PileAt);
            // The hero stands one level above the foundation.
            Assert.Equal("2, 2, 4", run.Controller.BlockStack.Hero.Blocks.Single().Location.ToString());
            Assert.Equal(7, run.Controller.BlockStack.Piece.Blocks.Max(block => block.Location.Level)); // a level down from 8
            Assert.Equal("Climb!", run.Text("LevelText"));
        }

        [Fact]
        public void PieceFallsOverItsShadowLandsOnThePileAndTheNextComes()
        {
            using GameRun run = new GameRun();
            // With oneBlocks the piece is a single block, which Single() needs.
            run.NewGame(oneBlocks: true);
            BlockStackLocation at = run.Controller.BlockStack.Piece.Blocks.Single().Location;
            Assert.Equal(7, at.Level);
            // The shadow is at y 3.51, just over the foundation blocks at level 3, with x taken
            // from the col and z from the row, as BlockStackLocationToGlobal maps them.
            Assert.Equal(new Vector3(at.Col, 3.51f, at.Row), GameObject.Find("ShadowQuad(Clone)").transform.position);
            // The piece falls one level in the first 1.5 s, then two more by 3.5 s, stopping at
            // level 4 on the foundation.
            run.Seconds(1.5f);
            Assert.Equal(at.Row + ", " + at.Col + ", 6", run.PieceAt);
            run.Seconds(2f);
            Assert.Equal(at.Row + ", " + at.Col + ", 4", run.PieceAt);
            // A second later it has joined the pile, 25 + 1 = 26 blocks, and a new piece is in
            // play.
            run.Seconds(1f);
            Assert.Equal(26, run.PileAt.Length);
            Assert.Contains(at.Row + ", " + at.Col + ", 4", run.PileAt);
            Assert.NotEqual("", run.PieceAt);
        }

        [Fact]
        public void PieceMovesByEveryInputDropsFasterAndIsBlockedByThePile()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            run.Key(KeyCode.Backslash); // debug mode: the piece waits for the player
            run.SteerPiece(5, 1);
            // W takes a row off and D adds a col, so 5, 1 becomes 4, 2.
            run.Key(KeyCode.W);
            run.Key(KeyCode.D);
            Assert.Equal("4, 2, 7", run.PieceAt);
            // The joystick axis takes another row off.
            run.Axis("JMovePieceHorizontal", 1f);
            Assert.Equal("3, 2, 7", run.PieceAt);
            run.Drag(900f, 600f, 950f, 650f); // up the screen's diagonal
            Assert.Equal("3, 3, 7", run.PieceAt);
            // Space, Shift+Down and a downward scroll each drop the piece one level, from 7 to 4.
            run.Key(KeyCode.Space);
            run.Key(KeyCode.DownArrow, KeyCode.LeftShift);
            run.Axis("Mouse ScrollWheel", -1f);
            Assert.Equal("3, 3, 4", run.PieceAt);
            Input.touchSupported = true;
            Input.SetTouch(new Vector2(900f, 600f), TouchPhase.Began); // a long touch drops it until it lands
            // PiecesGenerated reaching 2 means the first piece landed and the next one was made,
            // within 1 s.
            Assert.True(run.StepUntil(() => run.Controller.PiecesGenerated == 2, 1f));
            Input.SetTouch(new Vector2(900f, 600f), TouchPhase.Ended);
            Assert.Contains("3, 3, 4", run.PileAt);
            run.SteerPiece(3, 4);
            // Four drops from level 7 can go only three levels before the foundation at level 3
            // stops the piece at level 4.
            for (int level = 8; level > 4; level--) run.Key(KeyCode.Space);
            // The only occupied neighbour at level 4 is the block that landed at 3, 3, 4, so the
            // pile keeps the piece in place.
            run.Key(KeyCode.DownArrow);
            Assert.Equal("3, 4, 4", run.PieceAt);
        }

        [Fact]
        public void PieceTurnsAndFlipsByEveryInputAndTurnsBackFlat()
        {
            using GameRun run = new GameRun();
            run.NewGame();
            run.Key(KeyCode.Backslash);
            run.Key(KeyCode.Alpha8); // an L-shaped piece
            run.SteerPiece(3, 3);
            // Each shape lists the other two blocks as row,col,level offsets from the first. Flat
            // lies on the first block's level; turned is flat after a quarter turn, (r, c) to (c,
            // -r); flipped mirrors the last block of turned across the row line.
            string flat = "0,1,0 0,2,0 1,0,0", turned = "1,0,0 2,0,0 0,-1,0", flipped = "1,0,0 2,0,0 0,1,0";
            (Action input, string shape)[] steps =
            {
                (() => run.Click("OnRotatePieceToColRowPlane"), flat),
                (() => run.Key(KeyCode.RightArrow, KeyCode.LeftAlt), turned),
                (() => run.Key(KeyCode.LeftArrow, KeyCode.LeftAlt), flat),
                (() => run.Key(KeyCode.Mouse1), turned),
                (() => run.Key(KeyCode.JoystickButton4), flat),
                (() => run.Click("OnRotatePiece", 1), turned),
                (() => run.Key(KeyCode.UpArrow, KeyCode.LeftAlt), flipped),
                (() => run.Key(KeyCode.DownArrow, KeyCode.LeftAlt), turned),
                (() => run.Key(KeyCode.JoystickButton3), flipped),
                (() => run.Click("OnFlipPiece", 1), "0,0,-1 0,0,-2 0,-1,0"),
                (() => { run.Key(KeyCode.Mouse0); run.Key(KeyCode.Mouse0); }, "1,0,0 2,0,0 0,0,1"),
                (() => run.Click("OnRotatePieceToColRowPlane"), turned),
                (() => run.Key(KeyCode.Z), "1,0,0 2,0,0 0,0,1"),
                (() => run.Key(KeyCode.X), "0,0,1 0,0,2 -1,0,0"),
                (() => run.Key(KeyCode.C, KeyCode.LeftShift), "0,0,1 0,0,2 0,1,0"),
            };
            // Each input undoes or repeats the one before it, so turning and flipping pairs check
            // against the same shapes; the later entries lift blocks off the first block's level.
            foreach ((Action input, string shape) in steps)
            {
                input();
                BlockStackLocation first = run.Controller.BlockStack.Piece.Blocks.First().Location; // the blocks turn about it
                // The first block stays at row 3, col 3 at every step; only its level may change.
                Assert.StartsWith("3, 3, ", first.ToString());
                Assert.Equal(shape, string.Join(" ", run.Controller.BlockStack.Piece.Blocks.Skip(1).Select(block =>
                    (block.Location.Row - first.Row) + "," + (block.Location.Col - first.Col) + "," + (block.Location.Level - first.Level))));
            }
        }

        [Fact]
        public void BoardTurnsViewLightAndHeroAndTheArrowKeysFollow()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            run.Key(KeyCode.Backslash);
            run.SteerPiece(3, 3);
            // The hero is looked up before the turn so its facing can be compared afterwards.
            Transform hero = GameObject.Find("HeroBlock(Clone)").transform;
            Vector3 facing = Forward(hero);
            // Shift+Right starts a quarter turn of the board, done within half a second.
            run.Key(KeyCode.RightArrow, KeyCode.LeftShift);
            run.Seconds(0.5f);
            Assert.Equal(90f, run.State.CurrentCameraAngleOffset, 3);
            Near(new Vector3(-3f, 9f, 9f), Camera.main.transform.position); // a quarter turn round the centre, (3, 3)
            Near(new Vector3(0f, 10f, 6f), GameObject.Find("Directional Light").transform.position);
            // The hero turns with the view: a facing of (x, z) becomes (z, -x).
            Near(new Vector3(facing.z, 0f, -facing.x), Forward(hero));
            run.Key(KeyCode.LeftArrow);
            // At 90 degrees Left adds a col: 3, 3 becomes 3, 4.
            Assert.Equal("3, 4, 7", run.PieceAt);
            // The joystick axis turns the view back to 0.
            run.Axis("JRotateCamera", -1f);
            run.Seconds(0.5f);
            Assert.Equal(0f, run.State.CurrentCameraAngleOffset, 3);
            run.Drag(900f, 100f, 700f, 100f); // low on the screen
            run.Seconds(0.5f);
            // The right-to-left drag turns it to -90.
            Assert.Equal(-90f, run.State.CurrentCameraAngleOffset, 3);
            run.Key(KeyCode.LeftArrow);
            // At -90 degrees Left takes a col off instead, back to 3, 3.
            Assert.Equal("3, 3, 7", run.PieceAt);
        }

        [Fact]
        public void HeroClimbsByItselfCountsStepsSpeedsTheDropAndCelebrates()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            Transform hero = GameObject.Find("HeroBlock(Clone)").transform;
            Animator animator = hero.GetComponent<Animator>();
            // Facing is read before the climb so the turn can be checked.
            Vector3 facing = Forward(hero);
            run.DropPieceAt(2, 3); // a step east of the hero
            Assert.True(run.HeroReaches(2));
            Assert.True(animator.GetBool("IsClimbing"));
            // Climbing turns the hero round to face the other way.
            Near(facing * -1f, Forward(hero));
            Assert.Equal("Steps:  1", run.Text("LevelText"));
            Assert.Equal(0.95f, run.Controller.PieceDropSpeedSeconds, 3);
            // One step per pass takes the count from 1 to 5.
            for (int level = 3; level <= 6; level++)
            {
                run.DropPieceAt(2, level % 2 == 1 ? 2 : 3, KeyCode.Alpha2); // upright bars on the column the hero has left
                Assert.True(run.HeroReaches(level));
            }
            Assert.Equal("Steps:  5", run.Text("LevelText"));
            // The drop time went from 0.95 after one step to 0.75 after five, 0.05 less for each
            // of the four steps between.
            Assert.Equal(0.75f, run.Controller.PieceDropSpeedSeconds, 3);
            // The celebration sound has played exactly once by five steps.
            Assert.Equal(1, Get<AudioSource>("HeroCelebratedSound").playCount);
            // An idle animation, 5 or 6, follows within 3 s.
            Assert.True(run.StepUntil(() => animator.GetBool("IsIdle5") || animator.GetBool("IsIdle6"), 3f));
        }

        [Fact]
        public void TallPileLosesItsBottomLevelAndTheStackRises()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            run.DropPieceAt(2, 3); // the hero climbs off the foundation
            Assert.True(run.HeroReaches(2));
            // The camera, the ground grid and the scaffolding box should rise together when the
            // stack rises.
            Transform[] risers = { Camera.main.transform, GameObject.Find("GroundLevelGrid").transform, GameObject.Find("WireframeBox(Clone)").transform };
            float[] heights = risers.Select(riser => riser.position.y).ToArray();
            run.DropPieceAt(5, 5, KeyCode.Alpha3);
            // The three-block drop raises the stack level to 1.
            Assert.Equal(1, run.Controller.CurrentStackLevel);
            run.DropPieceAt(5, 5, KeyCode.Alpha2); // levels 3 to 8
            Assert.Equal(2, run.Controller.CurrentStackLevel);
            // Level 3 is gone from the pile, while the block at level 8 stays.
            Assert.DoesNotContain(run.PileAt, at => at.EndsWith(", 3"));
            Assert.Contains("5, 5, 8", run.PileAt);
            risers[2] = GameObject.Find("WireframeBox(Clone)").transform; // the scaffolding is built anew
            // Each riser ends one unit higher than before the two drops, within 0.001.
            Assert.Equal(heights.Select(y => y + 1f), risers.Select(riser => riser.position.y), (a, b) => Math.Abs(a - b) < 0.001f);
            Assert.Equal(GameMode.Running, run.State.Mode);
        }

        [Fact]
        public void FoundationBlockShakesAndFallsSoonerAsTheHeroClimbs()
        {
            using GameRun run = new GameRun();
            // Time is measured from before the new game starts.
            float start = Time.unscaledTime;
            run.NewGame(oneBlocks: true);
            run.DropPieceAt(2, 3);
            Assert.True(run.HeroReaches(2));
            run.Key(KeyCode.Backslash); // debug mode: no more pieces land
            // 24 blocks left at level 3 means one foundation block has fallen; up to 10 s are
            // allowed.
            Assert.True(run.StepUntil(() => run.PileAt.Count(at => at.EndsWith(", 3")) == 24, 10f));
            Assert.InRange(Time.unscaledTime - start, 9.7f, 9.85f); // 10 s at the first level, a quarter second less a level up
            Animator[] shaking = UnityEngine.Object.FindObjectsOfType<Animator>().Where(block => block.GetBool("IsShaking")).ToArray();
            Assert.Equal(1, shaking.Length);
            // 1.1 s later that block has stopped shaking and its Rigidbody is moving down.
            run.Seconds(1.1f);
            Assert.False(shaking[0].GetBool("IsShaking"));
            Assert.True(shaking[0].GetComponent<Rigidbody>().velocity.y < 0f);
        }

        [Fact]
        public void GameEndsWhenHeroIsCrushedOrFallsOrNoPieceFits()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            run.DropPieceAt(2, 3);
            Assert.True(run.HeroReaches(2));
            run.DropPieceAt(2, 3); // onto the hero
            Assert.Equal(GameMode.GameOver, run.State.Mode);
            Assert.True(Get<Animator>("HeroBlock(Clone)").GetBool("IsCrushing"));
            // LevelReachedText shows 1 after the single step.
            Assert.Equal("1", run.Text("LevelReachedText"));

            // N starts a new game from the game over state.
            run.Key(KeyCode.N);
            run.DropPieceAt(5, 5, KeyCode.Alpha2);
            run.DropPieceAt(5, 5, KeyCode.Alpha3); // levels 3 to 8: the foundation under the hero goes
            Assert.Equal(GameMode.GameOver, run.State.Mode);
            Assert.True(Get<Animator>("HeroBlock(Clone)").GetBool("IsFalling"));
            // The hero never climbed in this game, so 0 is reached.
            Assert.Equal("0", run.Text("LevelReachedText"));

            run.Key(KeyCode.Backslash); // debug mode, where the hero and the pieces wait
            run.Key(KeyCode.Alpha3, KeyCode.LeftShift); // a 3x3 stack: every 2x2 piece covers the hero's row and col
            foreach (int row in new[] { 1, 1, 3, 3 })
            {
                run.SteerPiece(row, 2);
                run.DropPiece();
            }
            // The game keeps running while these pieces land.
            Assert.Equal(GameMode.Running, run.State.Mode);
            run.Key(KeyCode.Alpha6); // a cube, two levels high, on blocks two levels high
            // No place fits the cube, so the game ends.
            Assert.Equal(GameMode.GameOver, run.State.Mode);
            Assert.NotNull(GameObject.Find("GameOverPanel"));
        }

        [Fact]
        public void HighScoresAreKeptAndShownBestFirstTheNewOneHighlighted()
        {
            // The data path outlives the first run so the second run can read the saved scores.
            string dataPath;
            using (GameRun run = new GameRun())
            {
                dataPath = run.DataPath;
                run.NewGame(oneBlocks: true);
                run.DropPieceAt(2, 3);
                Assert.True(run.HeroReaches(2));
                run.DropPieceAt(2, 3); // crushes the hero after a step
                run.Key(KeyCode.N);
                // In a second game the hero climbs to levels 2 and 3 before the next drop crushes
                // it.
                run.DropPieceAt(2, 3);
                Assert.True(run.HeroReaches(2));
                run.DropPieceAt(2, 2, KeyCode.Alpha2);
                Assert.True(run.HeroReaches(3));
                run.DropPieceAt(2, 2); // after two
                ShowHighScores(run);
                // The newer score ranks first, with today's date in d-MMM-yyyy form.
                Assert.Equal(DateTime.Now.ToString("d-MMM-yyyy"), run.Text("HighScoreDateText1"));
                Assert.NotNull(GameObject.Find("HighScoresAlertPanel"));
                // The new best is coloured black; the older score is not.
                Assert.Equal(Color.black, Get<Text>("HighScoreStepsText1").color);
                Assert.NotEqual(Color.black, Get<Text>("HighScoreStepsText2").color);
            }
            // A fresh run on the same data shows the saved scores with no alert and no highlight.
            using (GameRun run = new GameRun(dataPath: dataPath))
            {
                ShowHighScores(run);
                Assert.Null(GameObject.Find("HighScoresAlertPanel"));
                Assert.NotEqual(Color.black, Get<Text>("HighScoreStepsText1").color);
            }

            // Opens the high scores and waits out their entrance before checking the ranks.
            static void ShowHighScores(GameRun run)
            {
                run.Click("OnHighScoresClick");
                Assert.True(run.StepUntil(() => run.Text("HighScoreStepsText1")?.Length > 0)); // once the tiles slid in
                Image dialog = Get<Image>("HighScoresDialogPanel");
                Assert.True(dialog.color.a < 1f); // it fades in, and the tiles are gone
                // Within 2 s the dialog is fully opaque.
                Assert.True(run.StepUntil(() => dialog.color.a >= 1f, 2f));
                Assert.Null(GameObject.Find("HighScoresWindow").transform.Find("Tile(Clone)"));
                // Scores read best first, 2 then 1, and the empty third rank shows -.
                Assert.Equal(new[] { "2", "1", "-" }, new[] { 1, 2, 3 }.Select(rank => run.Text("HighScoreStepsText" + rank)));
            }
        }

        [Fact]
        public void GamePausesResumesEndsAndGoesBackToTheMainMenu()
        {
            using GameRun run = new GameRun();
            run.NewGame();
            // The piece's place is kept to show that pausing freezes it.
            string piece = run.PieceAt;
            run.Key(KeyCode.Escape);
            Assert.Equal(GameMode.Paused, run.State.Mode);
            Assert.Equal("Paused", run.Text("GamePausedText"));
            run.Seconds(2f);
            Assert.Equal(piece, run.PieceAt);
            run.Click("OnShowUserSettingsDialog");
            // A slider value of 0.9 is saved as 90.
            Get<Slider>("MouseTouchDragSensitivitySlider").value = 0.9f;
            run.Key(KeyCode.Escape); // resuming closes every window over the play panel, and the settings are kept
            Assert.Null(GameObject.Find("GamePausedPanel"));
            Assert.NotNull(GameObject.Find("GamePlayPanel"));
            // The settings are stored as JSON text under the UserSettings key in PlayerPrefs.
            Assert.Contains("\"MouseTouchDragSensitivity\":90", PlayerPrefs.GetString("UserSettings"));
            run.Seconds(1.5f);
            // After resuming, 1.5 s is enough for the piece to move on.
            Assert.NotEqual(piece, run.PieceAt);
            run.Click("OnTogglePauseGameClick");
            run.Click("OnNavigateBackClick");
            run.Click("OnTogglePauseGameClick"); // the paused panel is already closed
            Assert.NotNull(GameObject.Find("GamePlayPanel"));
            run.Click("OnTogglePauseGameClick");
            // Ending the game clears the pile and returns to the main menu.
            run.Click("OnEndGameClick");
            Assert.NotNull(GameObject.Find("MainMenuPanel"));
            Assert.Empty(run.PileAt);
            // The high scores replace the main menu until Back.
            run.Click("OnHighScoresClick");
            Assert.Null(GameObject.Find("MainMenuPanel"));
            run.Click("OnNavigateBackClick");
            Assert.NotNull(GameObject.Find("MainMenuPanel"));
            run.NewGame();
            // Leaving a running game returns to PreGame.
            run.Click("OnNavigateBackToMainClick");
            Assert.Equal(GameMode.PreGame, run.State.Mode);
            Assert.NotNull(GameObject.Find("MainMenuPanel"));
            while (LanroRex.Unity.UI.WindowManager.GetCurrentShown() != null) LanroRex.Unity.UI.WindowManager.Close(UnityEngine.EventSystems.EventSystem.current); // the last window closes too
            // With every window closed, the main menu is gone too.
            Assert.Null(GameObject.Find("MainMenuPanel"));
        }

        [Fact]
        public void SettingsAreResetKeptAndUsedByTheMouseDrag()
        {
            // Each slider has a matching Text that shows its value times 100.
            string[] sliders = { "MouseTouchDragSensitivity", "DoubleClickTouchSensitivity", "RotationScreenThreshold" };
            string dataPath;
            using (GameRun run = new GameRun())
            {
                dataPath = run.DataPath;
                run.Click("OnShowUserSettingsDialog");
                // The defaults are 64, 7 and 32.
                Assert.Equal(new[] { "64", "7", "32" }, sliders.Select(name => run.Text(name + "Text")));
                Assert.Equal("Mouse Drag Sensitivity", run.Text("MouseTouchDragSensitivityPromptText"));
                Assert.Equal("Version 1.0.0", run.Text("ApplicationVersionText"));
                // Every slider and the sounds are changed so the reset has something to undo.
                foreach (string name in sliders) Get<Slider>(name + "Slider").value = 0.5f;
                Get<Toggle>("SoundsToggle").isOn = false;
                Get<SettingsController>("UserSettingsWindow").OnResetSettings();
                Assert.Equal(new[] { "64", "7", "32" }, sliders.Select(name => run.Text(name + "Text")));
                Assert.True(Get<Toggle>("SoundsToggle").isOn);
                // 1 and 0.53 show as 100 and 53 in the next run.
                Get<Slider>("MouseTouchDragSensitivitySlider").value = 1f;
                Get<Slider>("DoubleClickTouchSensitivitySlider").value = 0.53f;
                Get<Toggle>("MusicToggle").isOn = false;
                run.Click("OnNavigateBackClick");
                run.NewGame(oneBlocks: true);
                run.Key(KeyCode.Backslash);
                run.SteerPiece(3, 3);
                run.Drag(900f, 600f, 925f, 625f); // 35 pixels: a place at the highest sensitivity, none at 64
                // A drag of (25, 25) is about 35.4 pixels, enough at 100 to move the piece one
                // col, from 3, 3 to 3, 4.
                Assert.Equal("3, 4, 7", run.PieceAt);
            }
            // With touch supported, the next run's drag prompt mentions touch.
            Input.touchSupported = true;
            using (GameRun run = new GameRun(dataPath: dataPath))
            {
                run.Click("OnShowUserSettingsDialog");
                // The changed values and the music setting come back from the saved data.
                Assert.Equal(new[] { "100", "53", "32" }, sliders.Select(name => run.Text(name + "Text")));
                Assert.False(Get<Toggle>("MusicToggle").isOn);
                Assert.Equal("Mouse/Touch Drag Sensitivity", run.Text("MouseTouchDragSensitivityPromptText"));
            }
        }

        [Fact]
        public void TutorialRestrictsCommandsWaitsForThemAndEndsTheFirstPlay()
        {
            using GameRun run = new GameRun();
            // The tutorial starts its own game, with an outline showing where the first piece
            // goes.
            run.Click("OnStartTutorialClick");
            run.Seconds(4.5f);
            // After 4.5 s the outline is at 4, 3, 8 and 4, 4, 8.
            Assert.Equal("4, 3, 8 4, 4, 8", string.Join(" ", run.Controller.BlockStack.TutorialPiece.Blocks.Select(block => block.Location)));
            Block outline = run.Controller.BlockStack.TutorialPiece.Blocks.First();
            outline.Move(new BlockStackVector(0, 0, 1)); // the wireframe follows its block
            // A wireframe stands at the outline block's world place, so moving the block moved the
            // wireframe.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), at => at.name == "WireframeBlock(Clone)" && at.position == run.State.BlockStackLocationToGlobal(outline.Location));
            // The block is put back so the tutorial can go on.
            outline.Move(new BlockStackVector(0, 0, -1));
            run.Seconds(2.6f);
            run.Key(KeyCode.Space); // neither dropping nor turning yet
            run.Key(KeyCode.RightArrow, KeyCode.LeftAlt);
            // The piece is still where the tutorial placed it, at 4, 1 and 4, 2.
            Assert.Equal("4, 1, 8 4, 2, 8", run.PieceAt);
            Assert.StartsWith("Steer the piece", run.Text("TutorialText"));
            run.SteerPiece(4, 3); // into the outline
            Assert.StartsWith("Well done!", run.Text("TutorialText"));
            run.DropPiece();
            Assert.StartsWith("Turn the piece", run.Text("TutorialText"));
            string corner = run.PieceAt;
            // Space is ignored at this stage, so the piece stays.
            run.Key(KeyCode.Space);
            Assert.Equal(corner, run.PieceAt);
            run.Key(KeyCode.LeftArrow, KeyCode.LeftAlt); // away from the block the hero climbs
            Assert.NotEqual(corner, run.PieceAt);
            // After 6 s the tutorial moves on to dropping.
            run.Seconds(6f);
            Assert.StartsWith("Drop it where", run.Text("TutorialText"));
            run.DropPiece();
            Assert.StartsWith("Turn the board", run.Text("TutorialText"));
            run.Key(KeyCode.RightArrow, KeyCode.LeftShift);
            Assert.StartsWith("Watch out", run.Text("TutorialText"));
            // The tutorial waits up to 10 s for a foundation block to fall.
            Assert.True(run.StepUntil(() => run.PileAt.Count(at => at.EndsWith(", 3")) == 24, 10f));
            Assert.StartsWith("That's all!", run.Text("TutorialText"));
            Assert.True(run.StepUntil(() => GameObject.Find("TutorialPanel") == null));
            // Finishing the tutorial clears the first-play flag.
            Assert.False(run.State.UserSettings.IsFirstPlay);
            run.Click("OnStartTutorialClick");
            // Skipping closes the tutorial and leaves a piece in play.
            run.Click("OnSkipTutorialClick");
            Assert.Null(GameObject.Find("TutorialPanel"));
            Assert.NotEqual("", run.PieceAt);
        }

        [Fact]
        public void KShowsAndHidesTheKeys()
        {
            using GameRun run = new GameRun();
            // K shows the keys panel, whose text lists each binding.
            run.Key(KeyCode.K);
            foreach (string key in new[] { " K: Show/Hide Keys", " N: New game", " Left: Move the block left", " Shift+Down: Move the block down",
                " Shift+Right: Rotate the block stack", " \\: Debug mode on/off", " L: Sequence feature on/off" }) Assert.Contains(key, run.Text("KeysText"));
            // A second K hides it again.
            run.Key(KeyCode.K);
            Assert.Null(GameObject.Find("KeysPanel"));
        }

        [Fact]
        public void DebugModeShowsPanelAndRouteAndRunsDebugKeys()
        {
            using GameRun run = new GameRun();
            run.NewGame();
            // Flipping and rotating in this order opens the debug panel.
            foreach (char action in "FFRRFFRRFR") run.Click(action == 'F' ? "OnFlipPiece" : "OnRotatePiece", 1);
            Assert.StartsWith("Debug Mode:", run.Text("DebugText"));
            // Period hides the panel.
            run.Key(KeyCode.Period);
            Assert.Null(GameObject.Find("DebugPanel"));
            run.Key(KeyCode.Backslash);
            run.Key(KeyCode.R); // one-block pieces
            run.SteerPiece(2, 3);
            run.DropPiece();
            Assert.NotNull(GameObject.Find("PathBlock(Clone)")); // the hero's route up the new block
            run.Key(KeyCode.Y);
            // After Y the hero is at level 2.
            Assert.Equal(2, run.Controller.CurrentHeroLevel);
            // Digit keys pick the piece kind.
            run.Key(KeyCode.Alpha3);
            Assert.Equal(PieceKind.ThreeBlockBar, run.Controller.BlockStack.Piece.Kind);
            run.Key(KeyCode.Alpha0); // the kinds in turn, from the first
            Assert.Equal(PieceKind.OneBlock, run.Controller.BlockStack.Piece.Kind);
            int level = run.Controller.BlockStack.Piece.Blocks.First().Location.Level;
            // Shift+Up raises the piece one level.
            run.Key(KeyCode.UpArrow, KeyCode.LeftShift);
            Assert.Equal(level + 1, run.Controller.BlockStack.Piece.Blocks.First().Location.Level);
            // These keys change the debug settings that are read back below.
            foreach (KeyCode key in new[] { KeyCode.RightBracket, KeyCode.LeftBracket, KeyCode.LeftBracket, KeyCode.T }) run.Key(key);
            Assert.Contains("Random Piece: False", run.Text("DebugText"));
            Assert.Contains("Starting Drop Speed (seconds): " + 0.95f.ToString("0.00"), run.Text("DebugText"));
            Assert.Contains("Auto Move: True", run.Text("DebugText"));
            run.Key(KeyCode.Alpha4, KeyCode.LeftShift);
            Assert.Equal(16, run.PileAt.Length); // a 4x4 stack
        }

        [Fact]
        public void SequenceColumnIsHighlightedAndLosesItsBottomBlock()
        {
            using GameRun run = new GameRun();
            run.NewGame(oneBlocks: true);
            foreach (KeyCode key in new[] { KeyCode.Backslash, KeyCode.L, KeyCode.O, KeyCode.O, KeyCode.O, KeyCode.P }) run.Key(key); // length 3
            run.SteerPiece(5, 5);
            run.DropPiece();
            Assert.Contains("5, 5, 3", run.PileAt); // a column of 2
            run.SteerPiece(5, 5);
            run.DropPiece();
            // Three drops made the column at 5, 5 three blocks high, from level 3 to 5, and its
            // bottom block has left the pile.
            Assert.DoesNotContain("5, 5, 3", run.PileAt);
            Assert.Contains("5, 5, 5", run.PileAt);
            BlockController[] highlighted = UnityEngine.Object.FindObjectsOfType<BlockController>()
                .Where(block => block.BlockStates.Contains(BlockStateKind.Highlighted)).ToArray();
            // Every highlighted block is in that column, at x 5 and z 5.
            Assert.All(highlighted, block => Assert.Equal(new Vector3(5f, block.transform.position.y, 5f), block.transform.position));
            // The block at y 3 shakes and the one at y 4 does not.
            Assert.Equal(new[] { true, false }, new[] { 3f, 4f }.Select(level =>
                highlighted.Single(block => block.transform.position.y == level).GetComponent<Animator>().GetBool("IsShaking")));
        }

        [Fact]
        public void SecretSequenceDarkensTheWorld()
        {
            using GameRun run = new GameRun();
            run.NewGame();
            run.Key(KeyCode.Backslash); // the piece waits
            Light light = Get<Light>("Directional Light");
            // Each Play clicks flips (F) and rotations (R), then waits 2 s.
            Play(run, "FFFRRR");
            Play(run, "FFFRF"); // too slow: the sequence starts over
            Assert.True(light.enabled);
            // The whole sequence in one go turns the light off and the background black.
            Play(run, "FFFRRRFFFRF");
            Assert.False(light.enabled);
            Assert.Equal(Color.black, Camera.main.backgroundColor);

            static void Play(GameRun run, string actions)
            {
                foreach (char action in actions) run.Click(action == 'F' ? "OnFlipPiece" : "OnRotatePiece", 1);
                run.Seconds(2f);
            }
        }

        [Fact]
        public void SoundsAndMusicFollowTheSettings()
        {
            using GameRun run = new GameRun();
            // Music plays from the start.
            AudioSource music = Get<AudioSource>("Music");
            AudioSource pieceSound = Get<AudioSource>("PieceGeneratedSound");
            Assert.True(music.isPlaying);
            Set(run, false);
            Assert.False(music.isPlaying);
            run.NewGame();
            // With sounds off, the new game's piece makes no sound.
            Assert.Equal(0, pieceSound.playCount);
            Set(run, true);
            Assert.True(music.isPlaying);
            // With sounds back on, the next new game plays it once.
            run.Key(KeyCode.N);
            Assert.Equal(1, pieceSound.playCount);

            static void Set(GameRun run, bool on)
            {
                run.Click("OnShowUserSettingsDialog");
                Get<Toggle>("MusicToggle").isOn = on;
                Get<Toggle>("SoundsToggle").isOn = on;
                run.Click("OnNavigateBackClick");
            }
        }

        [Fact]
        public void TouchButtonsNeedTouchAndQuitEndsTheProgram()
        {
            // These buttons appear only in the run where touch is supported.
            string[] buttons = { "PauseButton", "FlipButton", "SpinButton" };
            using (GameRun run = new GameRun())
            {
                run.NewGame();
                Assert.All(buttons, button => Assert.Null(GameObject.Find(button)));
            }
            Input.touchSupported = true;
            using (GameRun run = new GameRun())
            {
                run.NewGame();
                Assert.All(buttons, button => Assert.NotNull(GameObject.Find(button)));
                run.Click("OnQuitGameClick");
                // Quitting is seen through Application.hasQuit.
                Assert.True(Application.hasQuit);
            }
            using (GameRun run = new GameRun("Loader"))
            {
                // The command file for Program.Main holds one command per line.
                string commands = run.DataPath + "/commands.txt";
                // The loader needs 3 s to reach the main menu; the click with an extra argument
                // cannot be invoked, and the quit after it still runs.
                File.WriteAllText(commands, "seconds 3\nclick OnNavigateBackClick 1\nclick OnQuitGameClick\n");
                StringWriter output = new StringWriter();
                TextWriter console = Console.Out;
                // Console output is captured so the error report and the quit message can be
                // compared.
                Console.SetOut(output);
                Fensania.Play.Program.Main(new[] { commands }); // a command it cannot run is reported, and the next one runs
                Console.SetOut(console);
                // "Parameter count mismatch." is the reflection error for invoking a method with
                // the wrong number of arguments.
                Assert.Equal("cannot run 'click OnNavigateBackClick 1': Parameter count mismatch." + Environment.NewLine + "The game has quit." + Environment.NewLine, output.ToString());
            }
        }

        /// <summary>
        /// Expects the named object to exist.
        /// </summary>
        private static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

        /// <summary>
        /// The world direction of the transform's local +z.
        /// </summary>
        private static Vector3 Forward(Transform transform) => transform.rotation * new Vector3(0f, 0f, 1f);

        /// <summary>
        /// Vectors count as equal when they are within 0.001 of each other.
        /// </summary>
        private static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 0.001f, "not there");
    }
}
