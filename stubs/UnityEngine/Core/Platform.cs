// Stand-in for Unity's Debug, Application, Screen, Input, LayerMask and their enums (engine not in the project).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// Writes the log to the console and to Application.logMessageReceived.
	public static class Debug {
		/// <summary>
		/// Settable here and false unless set; in Unity it is read-only and reflects whether the
		/// build is a development build.
		/// </summary>
		public static bool isDebugBuild { get; set; }
		public static bool developerConsoleVisible { get; set; }

		internal static void Write(LogType type, object message) {
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assertion failed: " : "Error: ";
			Console.WriteLine(prefix + text);
			Application.RaiseLog(text, type == LogType.Exception && message is Exception e ? e.StackTrace ?? "" : "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored here, as in the other context overloads; Unity uses it to
		/// point the editor console's entry at that object.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
		public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message); }
		/// <summary>
		/// Does nothing here, unlike Unity, where it pauses the editor.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Draws nothing here (DrawRay likewise), unlike Unity, which draws the line in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	/// The player's settings and paths; the Player or a test sets what it needs.
	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		/// Runs when Quit is called (the Player stops its frames).
		public static event Action quitting;

		static string sPersistentDataPath, sTemporaryCachePath;
		/// A folder of the Player's or a test's choosing (a temp folder until set).
		public static string persistentDataPath {
			get { return sPersistentDataPath ??= MakeDir(Path.Combine(Path.GetTempPath(), "unity-standin", "persistent")); }
			// Settable here, and setting it creates the folder; Unity's persistentDataPath is
			// read-only.
			set { sPersistentDataPath = value; if (value != null) Directory.CreateDirectory(value); }
		}
		public static string temporaryCachePath {
			get { return sTemporaryCachePath ??= MakeDir(Path.Combine(Path.GetTempPath(), "unity-standin", "cache")); }
			set { sTemporaryCachePath = value; }
		}
		static string MakeDir(string p) { Directory.CreateDirectory(p); return p; }
		public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
		public static string version { get; set; } = "1.0.0";
		public static string identifier { get; set; } = "com.company.product";
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get; set; } = "product";
		public static string companyName { get; set; } = "company";
		/// <summary>
		/// A fixed string here, whereas Unity reports the version of the engine that is running.
		/// </summary>
		public static string unityVersion { get { return "2018.4.0f1"; } }
		/// <summary>
		/// Settable and Android unless set; Unity's platform is read-only and reports the device
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>
		/// Fixed here: never the editor and always playing, and isFocused is always true, whatever
		/// runs the code.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Japanese unless set; Unity reads the device's language and does not allow setting it.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Only prints the link, unlike Unity, which opens it in a browser or app.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		/// Runs OnApplicationQuit on the scripts and the quitting event; the Player then stops.
		public static void Quit() {
			if (Frames.quitRequested) return;
			Frames.quitRequested = true;
			foreach (var b in Frames.sBehaviours.ToArray()) if (!b.mDestroyed) LifeCycle.Call(b, "OnApplicationQuit");
			quitting?.Invoke();
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type) {
			logMessageReceived?.Invoke(condition, stackTrace, type);
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
		}
		internal static void Reset() {
			version = "1.0.0";
			platform = RuntimePlatform.Android;
			targetFrameRate = -1;
			systemLanguage = SystemLanguage.Japanese;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
	public sealed class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	/// A phone's screen, 750x1334 unless set.
	public static class Screen {
		/// <summary>
		/// Width and height are settable here; in Unity they are read-only.
		/// </summary>
		public static int width { get; set; } = 750;
		public static int height { get; set; } = 1334;
		public static float dpi { get; set; } = 326;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; } = true;
		/// <summary>
		/// Always the whole screen here, while Unity reports the part of the device's screen free
		/// of notches and rounded corners.
		/// </summary>
		public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
		/// <summary>
		/// Takes effect at once here; Unity applies a resolution change after the current frame
		/// ends.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { width = 750; height = 1334; dpi = 326; orientation = ScreenOrientation.Portrait; sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}
	public class Gyroscope {
		public bool enabled { get; set; }
		public Quaternion attitude { get { return Quaternion.identity; } }
		public Vector3 rotationRate { get { return Vector3.zero; } }
		public Vector3 gravity { get { return Vector3.zero; } }
		public Vector3 userAcceleration { get { return Vector3.zero; } }
	}

	/// No input devices: no touches, no buttons or keys pressed, the mouse at the origin.
	public static class Input {
		static readonly Gyroscope sGyro = new Gyroscope();
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition { get { return Vector3.zero; } }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetButton(string name) { return false; }
		public static bool GetButtonDown(string name) { return false; }
		public static bool GetButtonUp(string name) { return false; }
		public static bool GetKey(string name) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKeyUp(string name) { return false; }
		public static float GetAxis(string name) { return 0; }
		public static float GetAxisRaw(string name) { return 0; }
		public static bool anyKey { get { return false; } }
		public static bool anyKeyDown { get { return false; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static Gyroscope gyro { get { return sGyro; } }
	}

	/// Layer masks over the project's layers (Unity's built-in ones unless more are named).
	[Serializable]
	public struct LayerMask {
		static readonly string[] sNames = new string[32];
		static LayerMask() { sNames[0] = "Default"; sNames[1] = "TransparentFX"; sNames[2] = "Ignore Raycast"; sNames[4] = "Water"; sNames[5] = "UI"; }
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? sNames[layer] ?? "" : ""; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(sNames, layerName); }
		/// Bits of the named layers; unknown names add nothing.
		public static int GetMask(params string[] layerNames) { return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l); }
		/// Names a user layer (the project's tag manager settings).
		internal static void SetLayerName(int layer, string layerName) { sNames[layer] = layerName; }
	}
}
