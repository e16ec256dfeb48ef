// Stand-in for the Unity engine's runtime services: Time, Input, Application, Screen, Physics2D, Cursor,
// Debug (to standard error), Resources (files beside the build and the prefabs the start
// registered), WWW, SceneManager, LayerMask, the inspector attributes and small enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; } = Engine.FrameTime;
		public static float unscaledDeltaTime { get; internal set; } = Engine.FrameTime;
		public static float fixedDeltaTime { get; set; } = Engine.FrameTime;
		public static float timeScale { get; set; } = 1;
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
	}

	/// <summary>Reports what the start's commands pressed: a key or button pressed by a command is
	/// down for the next frame and held during it; a held key stays held until released.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(), pressOnce = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode k) => held.Contains(k) || pressOnce.Contains(k);
		public static bool GetKeyDown(KeyCode k) => down.Contains(k);
		public static bool GetKeyUp(KeyCode k) => up.Contains(k);
		public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
		public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
		public static bool GetMouseButtonUp(int b) => GetKeyUp(KeyCode.Mouse0 + b);
		public static bool anyKey => held.Count > 0 || pressOnce.Count > 0;
		public static bool anyKeyDown => down.Count > 0;
		/// <summary>Where the start's commands put the mouse on the screen.</summary>
		public static Vector3 mousePosition { get; internal set; }

		public static KeyCode Parse(string name)
		{
			name = name.Trim();
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			switch (name.ToLowerInvariant())
			{
				case "enter": return KeyCode.Return;
				case "esc": return KeyCode.Escape;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "ctrl": return KeyCode.LeftControl;
				case "alt": return KeyCode.LeftAlt;
				case "shift": return KeyCode.LeftShift;
			}
			return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
		}

		/// <summary>The key is down on the next frame and released after it.</summary>
		public static void Press(KeyCode k) { pressOnce.Add(k); down.Add(k); }
		/// <summary>Holds or releases a key (or mouse button) until told otherwise.</summary>
		public static void Hold(KeyCode k, bool value)
		{
			if (value && held.Add(k)) down.Add(k);
			if (!value && held.Remove(k)) up.Add(k);
		}

		internal static void EndFrame()
		{
			down.Clear(); up.Clear();
			foreach (KeyCode k in pressOnce) if (!held.Contains(k)) up.Add(k);
			pressOnce.Clear();
		}
	}

	public enum RuntimePlatform { WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer, WindowsEditor, OSXEditor, LinuxEditor }
	public enum SystemLanguage { English, French, German, Portuguese, Spanish, Italian, Dutch, Polish, Czech, Russian, Japanese, Unknown }

	public static class Application
	{
		public static string persistentDataPath => Engine.DataPath;
		public static string streamingAssetsPath => Engine.StreamingAssetsPath;
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static bool isMobilePlatform => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage => SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		/// <summary>No browser: the address is noted in Engine.OpenedUrls.</summary>
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
		/// <summary>Ends the program: the start sends OnApplicationQuit and stops.</summary>
		public static void Quit() => Engine.QuitRequested = true;
		[Obsolete("Use SceneManager.LoadSceneAsync")]
		public static AsyncOperation LoadLevelAsync(string name) => SceneManagement.SceneManager.LoadSceneAsync(name);
	}

	public static class Screen
	{
		public static Resolution currentResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		static bool full = true;
		/// <summary>Full screen shows the monitor's resolution.</summary>
		public static bool fullScreen
		{
			get => full;
			set { full = value; if (value) { width = currentResolution.width; height = currentResolution.height; } }
		}
		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static void SetResolution(int w, int h, bool full)
		{
			width = w; height = h; fullScreen = full;
			if (full) currentResolution = new Resolution { width = w, height = h, refreshRate = currentResolution.refreshRate };
		}
	}

	public static class Physics2D
	{
		/// <summary>The enabled collider whose box holds the point, the one of lowest z if several.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			Collider2D hit = null;
			foreach (Component c in Engine.LiveComponents())
				if (c is BoxCollider2D b && b.isActiveAndEnabled && b.Holds(point) && (hit == null || b.transform.position.z < hit.transform.position.z)) hit = b;
			return hit;
		}
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class TouchScreenKeyboard
	{
		public static bool visible => false;
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = screenPoint;
			return true;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild => false;
		public static TextWriter Out { get; set; } = Console.Error;
		public static void Log(object message) => Out.WriteLine(message);
		public static void LogWarning(object message) => Out.WriteLine("Warning: " + message);
		public static void LogError(object message) { Out.WriteLine("Error: " + message); Engine.Errors.Add(new Exception(message?.ToString())); }
		public static void LogException(Exception e) { Out.WriteLine("Exception: " + e); Engine.Errors.Add(e); }
	}

	public static class Resources
	{
		/// <summary>A prefab the start registered under the path, else the text file
		/// Resources/&lt;path&gt;.txt beside the build as a TextAsset, else null.</summary>
		public static Object Load(string path)
		{
			Object prefab = Engine.Prefab(path);
			if (prefab != null) return prefab;
			string file = Path.Combine(Engine.ResourcesPath, path + ".txt");
			return File.Exists(file) ? TextAsset.FromFile(file) : null;
		}
		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}

	[Obsolete("Use UnityWebRequest")]
	public sealed class WWW : CustomYieldInstruction
	{
		readonly string url;
		readonly byte[] bytes;
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path)) bytes = File.ReadAllBytes(path);
		}
		public Texture2D texture
		{
			get
			{
				if (bytes == null) return null;
				var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
				t.LoadImage(bytes);
				return t;
			}
		}
		public override bool keepWaiting => false;
	}

	public struct LayerMask
	{
		public int value;
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Board", "UIGlobal" };
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene(Engine.ActiveScene);
		/// <summary>The scene is loaded at the start of the next frame, as in Unity.</summary>
		public static void LoadScene(string name) => Engine.RequestScene(name, null);
		/// <summary>Progress stops at 0.9 while activation is held back; the scene loads on the
		/// frame after allowSceneActivation is true.</summary>
		public static AsyncOperation LoadSceneAsync(string name)
		{
			var op = new AsyncOperation();
			Engine.RequestScene(name, op);
			return op;
		}
	}
}
