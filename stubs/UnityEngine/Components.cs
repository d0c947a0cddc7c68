// Stand-in for Unity's engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke, messages).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set { if (go != null) go.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			set { go.tag = value; }
		}

		// shortcuts
		public Renderer renderer { get { return go.GetComponent<Renderer>(); } }
		public AudioSource audio { get { return go.GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody>(); } }
		public Camera camera { get { return go.GetComponent<Camera>(); } }
		public Collider collider { get { return go.GetComponent<Collider>(); } }
		public Animation animation { get { return go.GetComponent<Animation>(); } }

		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return go.GetComponentsInChildren<T>(false); }

		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb == null)
					return;
				if (value)
					Engine.Activate(mb);
				else
					Engine.Deactivate(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; live: OnEnable ran and OnDisable not since; started: Start ran
		internal bool awoken, live, started;
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return Engine.StartCoroutineByName(this, methodName, value);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.StopCoroutines(this, methodName);
		}

		public void Invoke(string methodName, float time)
		{
			// When due, a name with no matching method is skipped without any message, as
			// Engine.Call just returns false; Unity logs an error that the method couldn't be
			// called.
			Engine.AddInvoke(this, methodName, time, 0f, false);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate, true);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvokes(this, methodName);
		}
	}
}
