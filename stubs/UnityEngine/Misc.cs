// Stand-in for Unity's engine: Time, PlayerPrefs, Debug, Screen, SystemInfo, QualitySettings, RenderSettings,
// Resources, TextAsset, WWW (file URLs) and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
	// simulated: a frame is 1/60 s scaled by timeScale; realtimeSinceStartup runs unscaled
	public static class Time
	{
		internal static double t, real, levelStart;

		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float time { get { return (float)t; } }
		public static float realtimeSinceStartup { get { return (float)real; } }
		/// <summary>
		/// Returns deltaTime unchanged in this stub, whereas Unity returns a smoothed average of
		/// recent frame times.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float timeSinceLevelLoad { get { return (float)(t - levelStart); } }

		internal static void Reset()
		{
			t = real = levelStart = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			deltaTime = 0;
			frameCount = 0;
		}
	}

	// in memory
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data = new Dictionary<string, object>();

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return data.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { data[key] = value; }
		public static void SetFloat(string key, float value) { data[key] = value; }
		public static void SetString(string key, string value) { data[key] = value; }
		public static void DeleteKey(string key) { data.Remove(key); }
		public static void DeleteAll() { data.Clear(); }
	}

	// one line each on standard output
	public static class Debug
	{
		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Console.WriteLine(Text(message));
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + Text(message));
		}
	}

	public static class Screen
	{
		public static bool fullScreen;
		public static bool showCursor = true;
		public static ScreenOrientation orientation = ScreenOrientation.Landscape;
		/// <summary>
		/// Width, height and dpi are fixed values in this stub, whereas Unity reports the actual
		/// screen or window.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static float dpi { get { return 96f; } }

		internal static void Reset()
		{
			fullScreen = false;
			showCursor = true;
			orientation = ScreenOrientation.Landscape;
		}
	}

	// a high-end desktop; fields, so the host can play another device
	public static class SystemInfo
	{
		public static string deviceModel;
		public static DeviceType deviceType;
		public static int systemMemorySize;
		public static int graphicsMemorySize;
		public static int graphicsPixelFillrate;

		static SystemInfo()
		{
			Reset();
		}

		internal static void Reset()
		{
			deviceModel = "PC";
			deviceType = DeviceType.Desktop;
			systemMemorySize = 4096;
			graphicsMemorySize = 1024;
			graphicsPixelFillrate = 10000;
		}
	}

	public static class QualitySettings
	{
		public static int antiAliasing;
	}

	public static class RenderSettings
	{
		public static bool fog = true;
	}

	public class TextAsset : Object
	{
		public string text;
	}

	/// <summary>
	/// A download of a file:// URL, done at once: error when there is no such file, else texture, a
	/// blank placeholder named after the URL, as nothing renders.
	/// </summary>
	public class WWW
	{
		public string error;
		public Texture2D texture;

		public WWW(string url)
		{
			if (File.Exists(url.Replace("file://", string.Empty)))
				texture = new Texture2D(64, 64) { name = url };
			else
				error = "No file at " + url;
		}
	}

	public class ScriptableObject : Object
	{
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path, Type type)
		{
			GameObject prefab;
			if (Engine.prefabs.TryGetValue(path, out prefab) && !prefab.destroyed)
			{
				if (typeof(Component).IsAssignableFrom(type))
					return prefab.GetComponent(type);
			}
			string key = type.FullName + ":" + path;
			Object o;
			if (cache.TryGetValue(key, out o) && o)
				return o;
			o = Make(path, type);
			if (o != null)
				cache[key] = o;
			return o;
		}

		static Object Make(string path, Type type)
		{
			// A texture or audio clip is made for any path here, even one with no file, whereas
			// Unity returns null for an asset it cannot find.
			if (type == typeof(Texture2D))
				return new Texture2D(64, 64) { name = path };
			if (type == typeof(AudioClip))
				return new AudioClip() { name = path };
			string file = FindFile(path);
			if (file == null)
				return null;
			if (typeof(ScriptableObject).IsAssignableFrom(type))
				return LoadScriptable(file, type, path);
			if (type == typeof(TextAsset) || type == typeof(Object))
				return new TextAsset { name = path, text = File.ReadAllText(file) };
			return null;
		}

		// Resources/<path>.* beside the running assembly
		static string FindFile(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			if (!Directory.Exists(dir))
				return null;
			foreach (string f in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"))
					return f;
			return null;
		}

		// a JSON object holding the public fields
		static Object LoadScriptable(string file, Type type, string path)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = path;
			JsonData d = JsonMapper.ToObject(File.ReadAllText(file));
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (d.IsObject && d.ContainsKey(f.Name))
					f.SetValue(so, Convert.ChangeType(d[f.Name].ToString(), f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			return so;
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Engine.FindAll(type, true);
		}

		/// <summary>
		/// This stub's body is empty and returns nothing, whereas Unity unloads unreferenced assets
		/// and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}
}
