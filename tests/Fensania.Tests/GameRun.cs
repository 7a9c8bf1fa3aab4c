using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Fensania.Play;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Fensania.Tests
{
    // Starts the game as play/ does, from play's scene code, with PlayerPrefs in a folder of the test's own.
    public sealed class GameRun : IDisposable
    {
        /// <summary>
        /// Each run gets a new temp folder unless one is given; passing an earlier run's DataPath
        /// starts again on the PlayerPrefs it saved.
        /// </summary>
        public GameRun(string scene = "FensaniaMain", string dataPath = null)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("fensania").FullName;
            // This is set before the scene loads, so the scene reads and writes PlayerPrefs in
            // this folder.
            Application.persistentDataPath = DataPath;
            // Application, Time and Input are shared by every test, so each run resets them; for
            // the same reason tests don't run in parallel.
            Application.hasQuit = false;
            Time.timeScale = 1f;
            Scenes.Register();
            PlayerLoop.LoadScene(scene);
            Step();

            // In the game the splash scene has run for seconds first; the key repeat timers count from the clock's start.
            while (scene == "FensaniaMain" && Time.fixedTime < 1f)
            {
                Step();
            }
        }

        public string DataPath { get; }

        /// <summary>
        /// Single throws unless the scene holds exactly one GameState.
        /// </summary>
        public GameState State => UnityEngine.Object.FindObjectsOfType<GameState>().Single();

        public Fensania.Core.FensaniaController Controller => State.Controller;

        public void Step(int frames = 1) => PlayerLoop.Step(frames);

        /// <summary>
        /// Seconds are rounded to whole frames, so less than half a frame steps none.
        /// </summary>
        public void Seconds(float seconds) => Step((int)Math.Round(seconds / PlayerLoop.FrameSeconds));

        /// <summary>
        /// The held keys go down before the key and come up after it, and the press and the release
        /// each get a frame of their own.
        /// </summary>
        public void Key(KeyCode key, params KeyCode[] held)
        {
            foreach (KeyCode modifier in held) Input.PressKey(modifier);
            Input.PressKey(key);
            Step();
            Input.ReleaseKey(key);
            foreach (KeyCode modifier in held) Input.ReleaseKey(modifier);
            Step();
        }

        // What a menu button does.
        public void Click(string method, params object[] arguments)
        {
            InputController input = UnityEngine.Object.FindObjectsOfType<InputController>().Single();
            // GetMethod finds public methods only and gives null for an unknown name, so a wrong
            // name fails here.
            typeof(InputController).GetMethod(method).Invoke(input, arguments);
            Step();
        }

        // A normal game, the tutorial already done; with the controller's own setting, of one-block pieces only.
        public void NewGame(bool oneBlocks = false)
        {
            // These are set before the click, so the new game starts with them.
            State.debugRandomPieceKind = !oneBlocks;
            State.UserSettings.IsFirstPlay = false;
            Click("OnNewGameClick");
        }

        public string Text(string name) => GameObject.Find(name)?.GetComponent<Text>().text;

        // The piece's and the pile's block locations, "row, col, level".
        public string PieceAt => string.Join(" ", Controller.BlockStack.Piece.Blocks.Select(block => block.Location));

        public string[] PileAt => Controller.BlockStack.Pile.Blocks.Select(block => block.Location.ToString()).ToArray();

        /// <summary>
        /// The condition is checked before each frame and once more at the end, so a condition that
        /// is already true steps nothing.
        /// </summary>
        public bool StepUntil(Func<bool> done, float seconds = 5f)
        {
            for (int frame = 0; frame < seconds / PlayerLoop.FrameSeconds && !done(); frame++) Step();
            return done();
        }

        public bool HeroReaches(int level) => StepUntil(() => Controller.CurrentHeroLevel == level);

        // A joystick axis or the mouse wheel, pushed for a frame.
        public void Axis(string name, float value)
        {
            Input.SetAxis(name, value);
            Step();
            // The axis is reset without a frame, so its value is read for one frame only.
            Input.SetAxis(name, 0f);
        }

        // The left mouse button held down from one place on the screen to another.
        public void Drag(float x, float y, float toX, float toY)
        {
            Input.MoveMouse(new Vector3(x, y));
            Input.PressKey(KeyCode.Mouse0);
            Step();
            Input.MoveMouse(new Vector3(toX, toY));
            Step();
            Input.ReleaseKey(KeyCode.Mouse0);
        }

        // The arrow keys, as the unturned board is seen: Left and Right move the piece along rows, Up and Down along cols.
        public void SteerPiece(int row, int col)
        {
            Fensania.Models.BlockStackLocation at = Controller.BlockStack.Piece.Blocks.First().Location;
            // Each row or col of distance takes one key: from row 2 to row 4 is two LeftArrow
            // presses. Only the first block is steered onto the spot.
            for (int i = at.Row; i != row; i += Math.Sign(row - at.Row)) Key(row > at.Row ? KeyCode.LeftArrow : KeyCode.RightArrow);
            for (int i = at.Col; i != col; i += Math.Sign(col - at.Col)) Key(col > at.Col ? KeyCode.UpArrow : KeyCode.DownArrow);
        }

        // In debug mode, where pieces wait: makes a bar of a digit key's kind, flipped upright if it lies flat (or keeps the piece),
        // lifts it over the pile (Shift+Up), steers it, drops it and lifts the next piece away; then the game goes on.
        public void DropPieceAt(int row, int col, KeyCode kind = KeyCode.None)
        {
            Key(KeyCode.Backslash);
            if (kind != KeyCode.None)
            {
                Key(kind);
                // When all the blocks are on one level, the bar lies flat.
                if (Controller.BlockStack.Piece.Blocks.Select(block => block.Location.Level).Distinct().Count() == 1) Click("OnFlipPiece", 1);
            }
            Lift(3);
            SteerPiece(row, col);
            DropPiece();
            Lift(4);
            Key(KeyCode.Backslash);
        }

        // Space until the piece lands (a new piece comes) or the game is over, and the frame after, where the game goes on.
        public void DropPiece()
        {
            int pieces = Controller.PiecesGenerated;
            // At most 20 presses, stopping at a new piece or at the end of the game.
            for (int i = 0; i < 20 && State.IsGameRunning && Controller.PiecesGenerated == pieces; i++) Key(KeyCode.Space);
            Step();
        }

        private void Lift(int levels)
        {
            for (int i = 0; i < levels; i++) Key(KeyCode.UpArrow, KeyCode.LeftShift);
        }

        public void Dispose()
        {
            // Every key is released, so none stays held into the next test.
            foreach (KeyCode key in Enum.GetValues<KeyCode>()) Input.ReleaseKey(key);
            Input.touchSupported = false;
            Input.SetTouch(new Vector2(), TouchPhase.Canceled);
            Input.MoveMouse(new Vector3());
            Step();
        }
    }
}
