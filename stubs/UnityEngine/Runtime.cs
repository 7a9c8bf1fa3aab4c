// Stand-in for the Unity engine: time, screen, application, system info, logging, resources, saved preferences and JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine {
	public static class Time {
		public static float timeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedTime { get; private set; }
		public static float fixedUnscaledTime { get; private set; }

		// A fixed frame step, so that runs repeat.
		internal static void Advance(float frameSeconds) {
			deltaTime = frameSeconds * timeScale;
			unscaledTime += frameSeconds;
			fixedTime += deltaTime;
			fixedUnscaledTime = unscaledTime;
		}
	}

	public struct Resolution {
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen {
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;

		public static float dpi {
			// Always 96 in this stub, unlike Unity, which reports the display's actual DPI.
			get { return 96f; }
		}

		public static Resolution currentResolution {
			get { return new Resolution { width = width, height = height }; }
		}
	}

	public enum RuntimePlatform {
		OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer, LinuxEditor, WebGLPlayer, WSAPlayerX86, WSAPlayerX64, WSAPlayerARM
	}

	public static class Application {
		/// <summary>
		/// Never gives an editor platform in this stub, unlike Unity, which returns the editor
		/// values when running inside the editor.
		/// </summary>
		public static RuntimePlatform platform {
			get {
				if (OperatingSystem.IsWindows()) {
					return RuntimePlatform.WindowsPlayer;
				}
				return OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}

		// The game's version, set in its build file.
		public static string version {
			get {
				Assembly game = AppDomain.CurrentDomain.GetAssemblies().First(assembly => assembly.GetName().Name == "Assembly-CSharp");
				return game.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
			}
		}

		public static string persistentDataPath { get; set; } =
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "LanroRex", "Fensania");

		// Stand-in only: the player loop ends once the game has quit.
		public static bool hasQuit { get; set; }

		public static void Quit() {
			hasQuit = true;
		}
	}

	public enum OperatingSystemFamily {
		Other, MacOSX, Windows, Linux
	}

	public static class SystemInfo {
		public static OperatingSystemFamily operatingSystemFamily {
			get {
				if (OperatingSystem.IsWindows()) {
					return OperatingSystemFamily.Windows;
				}
				if (OperatingSystem.IsMacOS()) {
					return OperatingSystemFamily.MacOSX;
				}
				return OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
			}
		}
	}

	public static class Debug {
		// As in a development build.
		public static bool isDebugBuild {
			get { return true; }
		}

		/// <summary>
		/// The context argument is ignored in this stub, unlike Unity, which links the message to
		/// that object in the editor.
		/// </summary>
		public static void Log(object message, Object context = null) {
			Console.Error.WriteLine(message);
		}

		public static void LogException(Exception exception) {
			Console.Error.WriteLine(exception);
		}
	}

	public class TextAsset : Object {
		public TextAsset(string text) {
			this.text = text;
		}

		public string text { get; }
	}

	public class Material : Object {
	}

	// Loads the files under Assets/Resources copied beside the program; null when there is none.
	public static class Resources {
		public static Object Load(string path, Type systemTypeInstance) {
			string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
			if (file == null) {
				return null;
			}
			// Any type but TextAsset comes back as an empty new instance, unlike Unity, which
			// loads the asset's data.
			Object asset = systemTypeInstance == typeof(TextAsset) ? new TextAsset(File.ReadAllText(file)) : (Object)Activator.CreateInstance(systemTypeInstance);
			asset.name = Path.GetFileName(path);
			return asset;
		}
	}

	// A key store in one file under persistentDataPath.
	public static class PlayerPrefs {
		private static Dictionary<string, string> store;
		private static string storePath;

		private static string FilePath {
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		private static Dictionary<string, string> Store {
			get {
				if (storePath != FilePath) {
					storePath = FilePath;
					store = File.Exists(storePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(storePath)) : new Dictionary<string, string>();
				}
				return store;
			}
		}

		public static bool HasKey(string key) {
			return Store.ContainsKey(key);
		}

		public static string GetString(string key) {
			return Store.GetValueOrDefault(key, "");
		}

		public static void SetString(string key, string value) {
			Store[key] = value;
		}

		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
		}
	}

	// The public fields of [Serializable] types, handed on to System.Text.Json.
	public static class JsonUtility {
		private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string ToJson(object obj) {
			// Public properties are written too, unlike Unity's JsonUtility, which serializes only
			// fields.
			return JsonSerializer.Serialize(obj, obj.GetType(), options);
		}

		public static T FromJson<T>(string json) {
			JsonObject node = JsonNode.Parse(json).AsObject();
			Type type = typeof(T);
			object result = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
			// Only public fields are read here, while Unity also fills private fields marked
			// SerializeField.
			foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) {
				if (node.TryGetPropertyValue(field.Name, out JsonNode value)) {
					field.SetValue(result, value.Deserialize(field.FieldType, options));
				}
			}
			return (T)result;
		}
	}
}
