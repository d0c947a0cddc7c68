// Stand-in for Unity's engine: GameObject (components, activation, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool keep;     // DontDestroyOnLoad (on a root)
		internal bool isAsset;  // a registered prefab's root
		Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }

		public bool activeInHierarchy
		{
			get { return activeSelf_ && (_transform._parent == null || _transform._parent.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			Engine.SetActive(this, value);
		}

		internal bool InAsset
		{
			get { return _transform.root.go.isAsset; }
		}

		// shortcuts

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
				Engine.Activate(mb);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T)
					return (T)c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type || c.GetType().FullName == type)
					return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> l = new List<T>();
			foreach (Component c in components)
				if (c is T)
					l.Add((T)c);
			return l.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> l = new List<Component>();
			Collect(type, false, false, l);
			return l.Count > 0 ? l[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<Component> l = new List<Component>();
			Collect(typeof(T), false, includeInactive, l);
			T[] a = new T[l.Count];
			for (int i = 0; i < a.Length; i++)
				a[i] = (T)l[i];
			return a;
		}

		// depth first: own components, then each child's
		void Collect(Type type, bool selfOnly, bool includeInactive, List<Component> l)
		{
			if (!selfOnly && !includeInactive && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					l.Add(c);
			if (selfOnly)
				return;
			foreach (Transform t in _transform.children)
				t.go.Collect(type, false, includeInactive, l);
		}

		public void SendMessage(string methodName) { Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.Send(this, methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName) { Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true); }

		// by name, or by path "a/b" ("/a/b": from a root)
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in Engine.objects.ToArray())
			{
				if (g.destroyed || g.name != parts[0] || (rooted && g._transform._parent != null) || g.InAsset)
					continue;
				Transform t = g._transform;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.FindChild(parts[i]);
				if (t != null && t.go.activeInHierarchy)
					return t.go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null here, and an empty array from
		/// FindGameObjectsWithTag; Unity throws a UnityException instead.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject g in Engine.objects)
				if (!g.destroyed && g.tag == tag && g.activeInHierarchy && !g.InAsset)
					l.Add(g);
			return l.ToArray();
		}
	}
}
