// Stand-in for the engine's runtime services (UnityEngine): time, application, scene loading,
// screen, log, PlayerPrefs kept in a file, system info and input state set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Stubs;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// Fixed at 0.02 seconds in this stub, whereas Unity measures each frame.
		/// </summary>
		public static float deltaTime => 0.02f;
		public static float fixedDeltaTime => 0.02f;
		public static float unscaledDeltaTime => 0.02f;
	}

	public class AsyncOperation
	{
		public bool isDone => Engine.iPendingScene < 0;
	}

	public static class Application
	{
		internal static int iLoadedLevel;
		public static string persistentDataPath = ".";
		public static string version = "1.0";
		/// <summary>Pages the game asked to open.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static int loadedLevel => iLoadedLevel;
		public static AsyncOperation LoadLevelAsync(int index) => SceneManagement.SceneManager.LoadSceneAsync(index);
		/// <summary>
		/// Only sets a flag here; it does not end the process as Unity's Quit does in a player.
		/// </summary>
		public static void Quit() => Engine.QuitRequested = true;
		/// <summary>
		/// Records the link instead of opening it.
		/// </summary>
		public static void OpenURL(string url) => OpenedURLs.Add(url);
	}

	public static class Screen
	{
		/// <summary>
		/// Plain fields in this stub, not read from a display as in Unity.
		/// </summary>
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public static class SystemInfo
	{
		public static DeviceType deviceType => DeviceType.Desktop;
		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => Environment.OSVersion.ToString();
	}

	/// <summary>Keys kept in one file in the data folder.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> oKeys;
		static string sPath;

		static Dictionary<string, string> Keys
		{
			get
			{
				string sFile = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				if (oKeys == null || sPath != sFile)
				{
					sPath = sFile;
					oKeys = File.Exists(sFile) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(sFile)) : new Dictionary<string, string>();
				}
				return oKeys;
			}
		}

		public static bool HasKey(string key) => Keys.ContainsKey(key);
		public static string GetString(string key) => Keys.TryGetValue(key, out string s) ? s : string.Empty;
		public static void SetString(string key, string value) => Keys[key] = value;
		/// <summary>
		/// Nothing reaches the file until Save is called; Unity also writes the prefs when the
		/// application quits.
		/// </summary>
		public static void Save() => File.WriteAllText(sPath ?? Path.Combine(Application.persistentDataPath, "playerprefs.json"), JsonSerializer.Serialize(Keys));
	}

	public enum KeyCode { None, Escape = 27 }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
	}

	/// <summary>Input state; the host sets it for the next frame through the Set methods.</summary>
	public static class Input
	{
		static readonly HashSet<string> oHeld = new HashSet<string>();
		static readonly HashSet<string> oDown = new HashSet<string>();
		static bool bMouse, bMouseDown;
		static Vector3 vMouse, vLastMouse;
		static float fWheel;
		static Touch[] oTouches = new Touch[0];

		public static Vector3 mousePosition => vMouse;
		public static Touch[] touches => oTouches;
		public static int touchCount => oTouches.Length;
		public static Touch GetTouch(int index) => oTouches[index];

		static string Name(KeyCode k) => k.ToString().ToLowerInvariant();
		public static bool GetKey(string name) => oHeld.Contains(name.ToLowerInvariant());
		public static bool GetKeyDown(KeyCode key) => oDown.Contains(Name(key));
		/// <summary>
		/// Only the left button, 0, is known here; other buttons always read false.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && bMouse;
		public static bool GetMouseButtonDown(int button) => button == 0 && bMouseDown;

		// The engine's default axes, without smoothing.
		public static float GetAxis(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return (GetKey("d") || GetKey("rightarrow") ? 1 : 0) - (GetKey("a") || GetKey("leftarrow") ? 1 : 0);
				case "Vertical": return (GetKey("w") || GetKey("uparrow") ? 1 : 0) - (GetKey("s") || GetKey("downarrow") ? 1 : 0);
				case "Mouse X": return (vMouse.x - vLastMouse.x) * 0.1f;
				case "Mouse Y": return (vMouse.y - vLastMouse.y) * 0.1f;
				case "Mouse ScrollWheel": return fWheel;
				default: throw new ArgumentException("Input Axis " + axis + " is not setup.");
			}
		}

		public static void SetKey(string name, bool held, bool down)
		{
			name = name.ToLowerInvariant();
			if (held) oHeld.Add(name); else oHeld.Remove(name);
			if (down) oDown.Add(name);
		}
		public static void SetMouse(Vector3 position, bool? button)
		{
			vMouse = position;
			if (button == true && !bMouse) bMouseDown = true;
			if (button.HasValue) bMouse = button.Value;
		}
		public static void SetWheel(float delta) => fWheel = delta;
		public static void SetTouches(params Touch[] touches) => oTouches = touches;

		internal static void EndFrame()
		{
			oDown.Clear();
			bMouseDown = false;
			vLastMouse = vMouse;
			fWheel = 0;
			oTouches = new Touch[0];
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The switch happens at the end of the frame.
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			Engine.iPendingScene = sceneBuildIndex;
			return new AsyncOperation();
		}
	}
}

namespace UnityStandardAssets.CrossPlatformInput
{
	// Stand-in for the store asset's input manager: it reads the engine's axes.
	public static class CrossPlatformInputManager
	{
		public static float GetAxis(string name) => UnityEngine.Input.GetAxis(name);
	}
}
