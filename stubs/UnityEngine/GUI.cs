// Stand-in for Unity's engine: the immediate GUI (GUI, GUIStyle, GUISkin, GUIContent).
// Nothing is rendered; each frame records what it drew (GUI.drawn) and reads clicks and typing from Input.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		public class Drawn
		{
			public string kind;
			public Rect rect;
			public string text;

			public override string ToString()
			{
				return kind + " " + rect + " " + text;
			}
		}

		// What the last complete frame drew.
		public static List<Drawn> drawn = new List<Drawn>();

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static bool changed;
		public static GUISkin skin;

		static List<Drawn> frame = new List<Drawn>();
		static List<Vector2> offsets = new List<Vector2>();
		static List<Rect> clips = new List<Rect>();
		static bool clickUsed;
		static bool pressUsed;
		static bool focused;
		static Rect focusRect;

		internal static void BeginFrame()
		{
			frame = new List<Drawn>();
			matrix = Matrix4x4.identity;
			color = Color.white;
			changed = false;
			offsets.Clear();
			clips.Clear();
			clickUsed = false;
			pressUsed = false;
		}

		internal static void EndFrame()
		{
			if (Input.GetMouseButtonDown(0) && !pressUsed)
			{
				focused = false;
			}
			drawn = frame;
			frame = new List<Drawn>();
		}

		internal static void Reset()
		{
			BeginFrame();
			drawn = new List<Drawn>();
			focused = false;
		}

		// A control's rect in top-level GUI space (scroll views applied, not the matrix).
		static Rect Shift(Rect r)
		{
			Vector2 o = offsets.Count > 0 ? offsets[offsets.Count - 1] : Vector2.zero;
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static Rect ToScreen(Rect r)
		{
			Rect s = Shift(r);
			Vector3 a = matrix.MultiplyPoint3x4(new Vector3(s.x, s.y, 0));
			Vector3 b = matrix.MultiplyPoint3x4(new Vector3(s.xMax, s.yMax, 0));
			return new Rect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
		}

		static bool Visible(Rect r)
		{
			Rect s = Shift(r);
			for (int i = 0; i < clips.Count; i++)
			{
				Rect c = clips[i];
				if (s.xMax <= c.x || s.x >= c.xMax || s.yMax <= c.y || s.y >= c.yMax)
				{
					return false;
				}
			}
			return true;
		}

		// Is the mouse over the control's rect, inside every enclosing scroll view?
		static bool MouseOver(Rect r)
		{
			Vector3 m = Input.mousePosition;
			Vector3 g = matrix.inverse.MultiplyPoint3x4(new Vector3(m.x, Screen.height - m.y, 0));
			Vector2 p = new Vector2(g.x, g.y);
			for (int i = 0; i < clips.Count; i++)
			{
				if (!clips[i].Contains(p))
				{
					return false;
				}
			}
			return Shift(r).Contains(p);
		}

		static void Record(string kind, Rect r, string text)
		{
			if (Visible(r))
			{
				frame.Add(new Drawn { kind = kind, rect = ToScreen(r), text = text });
			}
		}

		static string NameOf(Texture t)
		{
			return t == null ? null : t.name;
		}

		public static void Label(Rect position, string text)
		{
			Record("Label", position, text);
		}

		/// <summary>
		/// The style is ignored here; Unity draws the text with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("Label", position, text);
		}

		public static void Label(Rect position, Texture image)
		{
			Record("Label", position, NameOf(image));
		}

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Record("Button", position, text);
			return Clicked(position);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			Record("Button", position, NameOf(image));
			return Clicked(position);
		}

		// True in the frame the mouse button is released over it; the first button hit takes the click.
		static bool Clicked(Rect position)
		{
			// Unity counts a click only when the press also began on the same button; here a
			// release over the button is enough.
			if (clickUsed || !Input.GetMouseButtonUp(0) || !MouseOver(position))
			{
				return false;
			}
			clickUsed = true;
			return true;
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			if (text == null)
			{
				text = "";
			}
			Rect key = ToScreen(position);
			if (!pressUsed && Input.GetMouseButtonDown(0) && MouseOver(position))
			{
				pressUsed = true;
				focused = true;
				focusRect = key;
			}
			if (focused && focusRect == key)
			{
				string typed = Input.inputString;
				string result = text;
				if (!string.IsNullOrEmpty(typed))
				{
					foreach (char c in typed)
					{
						if (c == '\b')
						{
							if (result.Length > 0)
							{
								result = result.Substring(0, result.Length - 1);
							}
						}
						else if (c != '\n' && c != '\r' && (maxLength < 0 || result.Length < maxLength))
						{
							result += c;
						}
					}
				}
				if (result != text)
				{
					changed = true;
					text = result;
				}
			}
			Record("TextField", position, text);
			return text;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			DrawTexture(position, image, ScaleMode.StretchToFill, true);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
		{
			DrawTexture(position, image, scaleMode, true);
		}

		/// <summary>
		/// Scale mode and alpha blending are ignored here; Unity uses them to fit and blend the
		/// image.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			if (image != null)
			{
				Record("DrawTexture", position, image.name);
			}
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
		{
			DrawTextureWithTexCoords(position, image, texCoords, true);
		}

		public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
		{
			if (image != null)
			{
				Record("DrawTextureWithTexCoords", position, image.name);
			}
		}

		// What is inside is shifted by the view's position less the (clamped) scroll position and clipped to the view.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			// No scrollbars are drawn and both always-show flags are ignored; Unity draws
			// scrollbars when content overflows, taking room from the view.
			scrollPosition.x = Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width));
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height));
			Rect view = Shift(position);
			clips.Add(view);
			offsets.Add(new Vector2(view.x - scrollPosition.x - viewRect.x, view.y - scrollPosition.y - viewRect.y));
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			if (offsets.Count > 0)
			{
				offsets.RemoveAt(offsets.Count - 1);
				clips.RemoveAt(clips.Count - 1);
			}
		}
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyle
	{
		public string name = "";

		public GUIStyle()
		{
		}

		/// <summary>
		/// Each character counts as 8 by 16 pixels, whatever the style; Unity measures text with
		/// the style's font, padding and border.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			int n = content == null || content.text == null ? 0 : content.text.Length;
			return new Vector2(n * 8, 16);
		}
	}

	public class GUISkin : ScriptableObject
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

		/// <summary>
		/// An unknown name gets a new empty style here; Unity returns null.
		/// </summary>
		public GUIStyle FindStyle(string styleName)
		{
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s))
			{
				s = new GUIStyle { name = styleName };
				styles[styleName] = s;
			}
			return s;
		}
	}
}
