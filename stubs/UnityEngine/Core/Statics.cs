// Stand-in for Unity's engine (UnityEngine): Time, Input, Screen, Application, SystemInfo, PlayerPrefs, Debug, LayerMask, ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float smoothDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			frameCount++;
			realtimeSinceStartup += dt;
			deltaTime = dt * timeScale;
			smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.5f;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}

		internal static void LevelLoaded() { timeSinceLevelLoad = 0f; }

		internal static void ResetState()
		{
			time = deltaTime = smoothDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public class Gyroscope
	{
		Quaternion device = Quaternion.identity, last = Quaternion.identity;
		bool on;
		public bool enabled { get { return on; } set { if (on && !value) last = device; on = value; } }
		public float updateInterval { get; set; }
		/// <summary>Follows the device while enabled; a disabled gyroscope keeps its last attitude.</summary>
		public Quaternion attitude { get { return on ? device : last; } internal set { device = value; } }
		public Vector3 gravity { get; internal set; } = new Vector3(0f, -1f, 0f);
	}

	public static class Input
	{
		static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; internal set; }
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static Gyroscope gyro { get; private set; } = new Gyroscope();
		public static bool compensateSensors { get; set; } = true;
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static bool GetMouseButton(int button) { return buttons.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return buttonsUp.Contains(button); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		internal static void SetButton(int button, bool down)
		{
			if (down) { buttons.Add(button); buttonsDown.Add(button); }
			else { buttons.Remove(button); buttonsUp.Add(button); }
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (!down) keysUp.Add(key);
		}

		internal static void EndFrame()
		{
			buttonsDown.Clear(); buttonsUp.Clear(); keysUp.Clear();
		}

		internal static void ResetState()
		{
			buttons.Clear(); EndFrame();
			mousePosition = Vector3.zero;
			touches = new Touch[0];
			gyro = new Gyroscope();
			compensateSensors = multiTouchEnabled = simulateMouseWithTouches = true;
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static float dpi { get; internal set; } = 400f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		/// <summary>
		/// Width and height change at once and the fullscreen argument is ignored; Unity applies
		/// the switch after the current frame ends and also sets full-screen mode.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void ResetState()
		{
			width = 1920; height = 1080; dpi = 400f;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope { get; internal set; } = true;
		/// <summary>
		/// This is a fixed model name, unlike Unity, which reports the actual device.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
	}

	public static class Application
	{
		/// <summary>
		/// isEditor is always false and isPlaying always true here, whatever the running context;
		/// Unity reports the actual state.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// This is a folder under the system temp path, unlike Unity, which uses a per-platform
		/// location tied to the application.
		/// </summary>
		public static string persistentDataPath { get { return Path.Combine(Path.GetTempPath(), "unity-persistent-data"); } }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the life of the process; Unity keeps them on disk between
		/// runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetFloat(string key, float value) { values[key] = value; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>
		/// The context object is ignored; Unity uses it to highlight that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
		/// <summary>
		/// The DrawLine and DrawRay overloads draw nothing; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest = true) { }
	}

	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly Dictionary<string, int> userLayers = new Dictionary<string, int>();

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		/// <summary>Unity's built-in names; any other name gets the next free user layer (8-31), standing in for the project's layer settings.</summary>
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(builtIn, layerName);
			if (i >= 0 && layerName != "") return i;
			// Unity gives -1 for any name not defined in the project's layer settings; here an
			// unknown name gets a new layer until 24 exist, and -1 only after that.
			if (!userLayers.TryGetValue(layerName, out int layer))
			{
				if (userLayers.Count >= 24) return -1;
				userLayers[layerName] = layer = 8 + userLayers.Count;
			}
			return layer;
		}

		internal static void ResetState() { userLayers.Clear(); }
	}

	public static class ScreenCapture
	{
		// A 1x1 transparent PNG: nothing is rendered here.
		static readonly byte[] blankPng = System.Convert.FromBase64String(
			"iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		public static void CaptureScreenshot(string filename)
		{
			// A blank image is written at once; Unity captures the rendered frame and writes the
			// file asynchronously.
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, blankPng);
		}
	}
}
