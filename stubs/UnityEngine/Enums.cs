// Stand-in for Unity's engine: enumerations and script attributes.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Escape = 27,
		Space = 32,
		A = 97, C = 99, D = 100, M = 109, P = 112, R = 114, S = 115, T = 116, W = 119,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		FlashPlayer = 15,
	}

	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		Acceleration = 5,
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public enum DeviceOrientation
	{
		Unknown,
		LandscapeLeft = 3,
		LandscapeRight,
	}

	public enum ScreenOrientation
	{
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public enum DeviceType
	{
		Desktop = 3,
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// Unity's attribute also has constructors for two and three types; this stub takes one.
		/// </summary>
		public RequireComponent(Type type)
		{
			m_Type0 = type;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped here; Unity keeps it for its Component menu.
		/// </summary>
		public AddComponentMenu(string menuName)
		{
		}
	}
}
