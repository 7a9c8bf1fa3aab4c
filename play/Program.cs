/*
 * Drives the game from a script of text commands instead of a player. Main registers the scenes,
 * loads the Loader scene and hands each non-blank line not starting with # to Run. Run turns the
 * line's first word into simulated key, mouse, touch, axis or UI input on the static Input class,
 * and advances the game with PlayerLoop.Step. Click calls button methods by reflection. Show
 * prints what is on screen and, once a GameState exists, its stack, hero, camera and sound state.
 * Errors of the caught kinds are printed and reading goes on; any other exception ends Main.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Fensania.Play
{
    // The start: does the Unity player's part. It loads the splash scene, then reads commands, one a line, from
    // standard input or the file named as its argument, until the input ends or the game quits.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Scenes.Register();
            PlayerLoop.LoadScene("Loader");

            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;

            // hasQuit is checked before each read, so once a command makes the game quit, no
            // further line is read and the closing message below is printed.
            while (!Application.hasQuit && (line = input.ReadLine()) != null)
            {
                // Removing empty entries lets words be separated by several spaces; a tab is not a
                // separator.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }

                try
                {
                    Run(words);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is NullReferenceException || e is TargetParameterCountException || e is TargetInvocationException)
                {
                    // A button method that throws arrives wrapped in TargetInvocationException, so
                    // the inner message is shown; a missing word gives IndexOutOfRangeException
                    // and an object name that Find does not match gives NullReferenceException,
                    // both caught here.
                    Console.WriteLine("cannot run '" + line + "': " + (e.InnerException ?? e).Message);
                }
            }

            if (Application.hasQuit)
            {
                Console.WriteLine("The game has quit.");
            }
        }

        private static void Run(string[] words)
        {
            switch (words[0])
            {
                case "frames":
                    PlayerLoop.Step(int.Parse(words[1]));
                    break;
                case "seconds":
                    // The duration becomes a whole number of frames, rounded to the nearest with
                    // halves going to the even count; less than half a frame gives 0 frames.
                    PlayerLoop.Step((int)Math.Round(Number(words[1]) / PlayerLoop.FrameSeconds));
                    break;
                case "key":
                    // A tap spans two frames, one with the key pressed and one after its release,
                    // so code polling for key-down and key-up each gets its own frame.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                    PlayerLoop.Step();
                    Input.ReleaseKey(Enum.Parse<KeyCode>(words[1]));
                    PlayerLoop.Step();
                    break;
                case "hold":
                    // hold and release step no frame; the key stays down through later commands
                    // until released.
                    Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "release":
                    Input.ReleaseKey(Enum.Parse<KeyCode>(words[1]));
                    break;
                case "click":
                    // The words after the method name are its integer arguments: click Name 2 3
                    // calls Name(2, 3); then one frame runs.
                    Click(words[1], words.Skip(2).ToArray());
                    PlayerLoop.Step();
                    break;
                case "slider":
                    GameObject.Find(words[1]).GetComponent<Slider>().value = Number(words[2]);
                    break;
                case "toggle":
                    GameObject.Find(words[1]).GetComponent<Toggle>().isOn = words[2] == "on";
                    break;
                case "mouse":
                    Input.MoveMouse(new Vector3(Number(words[1]), Number(words[2])));
                    break;
                case "mousedown":
                    // The button number is an offset from Mouse0, so 0, 1 and 2 give Mouse0 to
                    // Mouse2.
                    Input.PressKey(KeyCode.Mouse0 + int.Parse(words[1]));
                    break;
                case "mouseup":
                    Input.ReleaseKey(KeyCode.Mouse0 + int.Parse(words[1]));
                    break;
                case "wheel":
                    // The scroll value lasts one frame and is then set back to 0, so one command
                    // gives one scroll step.
                    Input.SetAxis("Mouse ScrollWheel", Number(words[1]));
                    PlayerLoop.Step();
                    Input.SetAxis("Mouse ScrollWheel", 0f);
                    break;
                case "touch":
                    Input.touchSupported = true;
                    Input.SetTouch(new Vector2(Number(words[1]), Number(words[2])), Enum.Parse<TouchPhase>(words[3], true));
                    PlayerLoop.Step();
                    break;
                case "axis":
                    // The last word is the value and the words between it and the command form the
                    // axis name: axis Mouse X 0.5 sets Mouse X to 0.5. With only one word after
                    // axis, the name is empty and SetAxis throws ArgumentException.
                    Input.SetAxis(string.Join(" ", words.Skip(1).SkipLast(1)), Number(words.Last()));
                    break;
                case "show":
                    Show();
                    break;
                default:
                    Console.WriteLine("unknown command: " + string.Join(" ", words));
                    break;
            }
        }

        // What a menu button does: the method it is wired to, on the active object that has it (InputController's first),
        // with the button's argument.
        private static void Click(string methodName, string[] arguments)
        {
            // InputController instances sort first because false orders before true, and OrderBy
            // keeps the rest in their found order. DeclaredOnly requires the method to be declared
            // on the behaviour's own class, not inherited.
            MonoBehaviour target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().OrderBy(behaviour => !(behaviour is InputController))
                .FirstOrDefault(behaviour => behaviour.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) != null);
            if (target == null)
            {
                throw new ArgumentException("no button method " + methodName + " on screen");
            }
            // Each argument is parsed as an int. A wrong count throws
            // TargetParameterCountException and a parameter of another type throws
            // ArgumentException; Main catches both.
            target.GetType().GetMethod(methodName).Invoke(target, arguments.Select(argument => (object)int.Parse(argument)).ToArray());
        }

        private static void Show()
        {
            GameState gameState = UnityEngine.Object.FindObjectsOfType<GameState>().FirstOrDefault();
            Console.WriteLine("mode: " + (gameState == null ? "splash" : gameState.Mode.ToString()));

            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(text => text.text.Length > 0))
            {
                Console.WriteLine("[" + text.name + "] " + text.text.TrimEnd().Replace("\n", "\n    "));
            }

            string[] buttons = UnityEngine.Object.FindObjectsOfType<Transform>().Select(transform => transform.name).Where(name => name.EndsWith("Button")).ToArray();
            if (buttons.Length > 0)
            {
                Console.WriteLine("buttons: " + string.Join(", ", buttons));
            }

            GameObject logo = GameObject.Find("LanroRexLogo");
            if (logo != null)
            {
                Console.WriteLine("logo: alpha " + logo.GetComponent<Image>().color.a.ToString("0.00") + ", scale " + logo.transform.localScale.x.ToString("0.00"));
            }

            if (gameState != null)
            {
                Console.WriteLine("stack: " + gameState.Controller.BlockStack.ToJSON());
                Console.WriteLine("hero: level " + gameState.Controller.CurrentHeroLevel + ", steps " + gameState.Controller.CurrentHeroSteps);
                // The camera angle is the unwrapped total of turns, printed in whole degrees, so
                // it can exceed 360 or be negative.
                Console.WriteLine("camera: " + gameState.CurrentCameraAngleOffset.ToString("0") + " degrees, light " + (gameState.directionalLight.GetComponent<Light>().enabled ? "on" : "off"));
                Console.WriteLine("sounds: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<AudioSource>()
                    .Select(source => source.name + " " + (source.name == "Music" ? (source.isPlaying ? "playing" : "off") : source.playCount + " played"))));
            }
        }

        private static float Number(string word)
        {
            // The invariant culture makes 0.5 parse with a point whatever the machine's locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }
    }
}
