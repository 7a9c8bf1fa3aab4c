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
        public GameRun(string scene = "FensaniaMain", string dataPath = null)
        {
            DataPath = dataPath ?? Directory.CreateTempSubdirectory("fensania").FullName;
            Application.persistentDataPath = DataPath;
            Application.hasQuit = false;
            Time.timeScale = 1f;
            Scenes.Register();
            PlayerLoop.LoadScene(scene);
            Step();
        }

        public string DataPath { get; }

        public GameState State => UnityEngine.Object.FindObjectsOfType<GameState>().Single();

        public Fensania.Core.FensaniaController Controller => State.Controller;

        public void Step(int frames = 1) => PlayerLoop.Step(frames);

        public void Seconds(float seconds) => Step((int)Math.Round(seconds / PlayerLoop.FrameSeconds));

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
            typeof(InputController).GetMethod(method).Invoke(input, arguments);
            Step();
        }

        // A normal game, the tutorial already done.
        public void NewGame()
        {
            State.UserSettings.IsFirstPlay = false;
            Click("OnNewGameClick");
        }

        public string Text(string name) => GameObject.Find(name)?.GetComponent<Text>().text;

        public void Dispose()
        {
            foreach (KeyCode key in Enum.GetValues<KeyCode>()) Input.ReleaseKey(key);
            Step();
        }
    }
}
