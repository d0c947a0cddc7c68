// Stand-in for Unity's engine: the base Object (null once destroyed, Instantiate, Destroy, FindObjectsOfType).
using System;

namespace UnityEngine
{
	/// <summary>
	/// A destroyed object compares equal to null and converts to false, as in Unity; Destroy is
	/// handed to Engine to schedule, and DontDestroyOnLoad marks the whole root object to be kept.
	/// </summary>
	public class Object
	{
		static int nextId;
		internal int instanceId = ++nextId;
		internal bool destroyed;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		internal Object ShallowClone()
		{
			Object o = (Object)MemberwiseClone();
			o.instanceId = ++nextId;
			o.destroyed = false;
			return o;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object o)
		{
			if (o == null)
				return destroyed;
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed;
			bool bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj)
				Engine.ScheduleDestroy(obj, t);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Engine.FindAll(type, false);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.keep = true;
		}
	}
}
