// Stand-in for Unity's engine: Input, fed by the host (keys, axes, buttons, mouse, touches, acceleration, typed text).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		// what the host has set, and what this frame and the last one saw
		static HashSet<KeyCode> hostKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static bool[] hostMouse = new bool[3], mouse = new bool[3], lastMouse = new bool[3];
		static Vector3 hostMousePosition, frameMousePosition;
		static string pendingString = "";
		static Touch[] hostTouches = new Touch[0], frameTouches = new Touch[0];

		public static Vector3 acceleration;
		public static DeviceOrientation deviceOrientation = DeviceOrientation.Unknown;
		public static string inputString { get; private set; } = "";

		/// <summary>
		/// Axes and buttons come from this fixed key table rather than the Input Manager; a name
		/// not in it gives 0 or false, where Unity throws an ArgumentException.
		/// </summary>
		static readonly Dictionary<string, KeyCode[][]> axes = new Dictionary<string, KeyCode[][]>
		{
			{ "Horizontal", new[] { new[] { KeyCode.RightArrow, KeyCode.D }, new[] { KeyCode.LeftArrow, KeyCode.A } } },
			{ "Vertical", new[] { new[] { KeyCode.UpArrow, KeyCode.W }, new[] { KeyCode.DownArrow, KeyCode.S } } },
			{ "Speedboost", new[] { new[] { KeyCode.Space, KeyCode.LeftShift, KeyCode.RightShift }, new KeyCode[0] } },
		};

		// ---- host ----

		public static void SetKey(KeyCode key, bool down)
		{
			if (down)
				hostKeys.Add(key);
			else
				hostKeys.Remove(key);
		}

		public static void SetMousePosition(Vector3 screenPosYUp)
		{
			hostMousePosition = screenPosYUp;
		}

		public static void SetMouseButton(int button, bool down)
		{
			hostMouse[button] = down;
		}

		public static void AddInputString(string s)
		{
			pendingString += s;
		}

		public static void SetTouches(Touch[] t)
		{
			hostTouches = t ?? new Touch[0];
		}

		internal static void NewFrame()
		{
			HashSet<KeyCode> k = lastKeys;
			lastKeys = keys;
			keys = k;
			keys.Clear();
			keys.UnionWith(hostKeys);
			Array.Copy(mouse, lastMouse, 3);
			Array.Copy(hostMouse, mouse, 3);
			frameMousePosition = hostMousePosition;
			inputString = pendingString;
			if (GetKeyDown(KeyCode.Backspace))
				inputString += "\b";
			pendingString = "";
			frameTouches = (Touch[])hostTouches.Clone();
		}

		internal static void Reset()
		{
			hostKeys.Clear();
			keys.Clear();
			lastKeys.Clear();
			hostMouse = new bool[3];
			mouse = new bool[3];
			lastMouse = new bool[3];
			hostMousePosition = frameMousePosition = Vector3.zero;
			pendingString = inputString = "";
			hostTouches = frameTouches = new Touch[0];
			acceleration = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
		}

		// ---- game ----

		// by the KeyCode's name, as the game asks for "c"
		static KeyCode Key(string name)
		{
			KeyCode k;
			// Names are parsed as KeyCode member names, so Unity's spaced names such as "left
			// shift" give None and false here.
			return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Key(name)); }

		public static bool anyKey
		{
			get { return keys.Count > 0 || mouse[0] || mouse[1] || mouse[2]; }
		}

		public static float GetAxis(string axisName)
		{
			KeyCode[][] a;
			if (!axes.TryGetValue(axisName, out a))
				return 0f;
			// The value jumps straight to -1, 0 or 1; Unity eases keyboard axes toward it by the
			// axis's sensitivity and gravity.
			return (Any(a[0], keys) ? 1f : 0f) - (Any(a[1], keys) ? 1f : 0f);
		}

		public static bool GetButton(string buttonName)
		{
			KeyCode[][] a;
			return axes.TryGetValue(buttonName, out a) && (Any(a[0], keys) || Any(a[1], keys));
		}

		public static bool GetButtonDown(string buttonName)
		{
			KeyCode[][] a;
			if (!axes.TryGetValue(buttonName, out a))
				return false;
			foreach (KeyCode[] side in a)
				foreach (KeyCode k in side)
					if (GetKeyDown(k))
						return true;
			return false;
		}

		static bool Any(KeyCode[] list, HashSet<KeyCode> set)
		{
			foreach (KeyCode k in list)
				if (set.Contains(k))
					return true;
			return false;
		}

		public static Vector3 mousePosition { get { return frameMousePosition; } }
		public static bool GetMouseButton(int button) { return mouse[button]; }
		public static bool GetMouseButtonDown(int button) { return mouse[button] && !lastMouse[button]; }
		public static bool GetMouseButtonUp(int button) { return !mouse[button] && lastMouse[button]; }

		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }
		public static int touchCount { get { return frameTouches.Length; } }
	}
}
