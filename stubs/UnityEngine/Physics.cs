// Stand-in for Unity's engine: physics (box colliders, rigidbodies, contacts, triggers, raycasts).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// Any collider other than a BoxCollider is treated as a unit box at its transform here,
		/// whereas Unity gives each collider type its own shape.
		/// </summary>
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		public Bounds bounds
		{
			get { return Physics.BoxOf(this).Bounds(); }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>
		/// Angular velocity is never applied, so bodies never rotate in this stub, unlike Unity.
		/// </summary>
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		internal Vector3 accel, impulse;

		static void Add(ref Vector3 acc, ref Vector3 imp, Vector3 v, ForceMode mode, float mass)
		{
			switch (mode)
			{
				case ForceMode.Force: acc += v / mass; break;
				case ForceMode.Acceleration: acc += v; break;
				// ForceMode.VelocityChange also lands here and is divided by mass, whereas in
				// Unity it changes velocity without regard to mass.
				default: imp += v / mass; break;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Add(ref accel, ref impulse, force, mode, mass);
		}

	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = ~(1 << 2);

		// A collider as a world box: centre, unit axes and half extents along them.
		internal struct Box
		{
			public Vector3 c;
			public Vector3[] u;
			public float[] e;

			public float Radius(Vector3 n)
			{
				return e[0] * Mathf.Abs(Vector3.Dot(u[0], n)) + e[1] * Mathf.Abs(Vector3.Dot(u[1], n)) + e[2] * Mathf.Abs(Vector3.Dot(u[2], n));
			}

			public Bounds Bounds()
			{
				Vector3 ext = new Vector3(Radius(Vector3.right), Radius(Vector3.up), Radius(Vector3.forward));
				return new Bounds(c, ext * 2f);
			}

			public Vector3 Closest(Vector3 p)
			{
				Vector3 r = c;
				for (int i = 0; i < 3; i++)
					r += u[i] * Mathf.Clamp(Vector3.Dot(p - c, u[i]), -e[i], e[i]);
				return r;
			}
		}

		internal static Box BoxOf(Collider col)
		{
			Transform t = col.transform;
			Vector3 lc = col.LocalCenter, half = col.LocalSize * 0.5f;
			Box b = new Box { c = t.TransformPoint(lc), u = new Vector3[3], e = new float[3] };
			Vector3[] axes = { Vector3.right, Vector3.up, Vector3.forward };
			float[] h = { half.x, half.y, half.z };
			for (int i = 0; i < 3; i++)
			{
				b.u[i] = t.TransformDirection(axes[i]);
				b.e[i] = (t.TransformPoint(lc + axes[i] * h[i]) - b.c).magnitude;
			}
			return b;
		}

		// Overlap of two boxes over their six face axes: the smallest penetration and the axis to push a out along
		// (its side taken from a's centre before this step). A push up of at most 0.05 is preferred, so that a body
		// steps onto low surfaces and over seams between ground boxes instead of being stopped by their sides.
		static float Overlap(Box a, Box b, Vector3 prevA, out Vector3 normal)
		{
			float best = float.MaxValue;
			normal = Vector3.up;
			float stepPen = float.MaxValue;
			Vector3 stepNormal = Vector3.up;
			for (int i = 0; i < 6; i++)
			{
				Vector3 n = i < 3 ? a.u[i] : b.u[i - 3];
				float d = Vector3.Dot(b.c - a.c, n);
				float pen = a.Radius(n) + b.Radius(n) - Mathf.Abs(d);
				float dPrev = Vector3.Dot(b.c - prevA, n);
				Vector3 push = (Mathf.Abs(dPrev) > 1e-5f ? (dPrev > 0 ? -n : n) : (d > 0 ? -n : n));
				if (pen < best)
				{
					best = pen;
					normal = push;
				}
				if (push.y > 0.7f && pen < stepPen)
				{
					stepPen = pen;
					stepNormal = push;
				}
			}
			if (best > 0f && stepPen <= 0.05f)
			{
				normal = stepNormal;
				return stepPen;
			}
			return best;
		}

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> triggering = new HashSet<(Collider, Collider)>();

		static void Send(Component target, Rigidbody rb, string msg, object arg)
		{
			target.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != target.gameObject)
				rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Simulate(float dt)
		{
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
				bodies.Add((Rigidbody)o);
			Dictionary<Rigidbody, Vector3> prevPos = new Dictionary<Rigidbody, Vector3>();
			foreach (Rigidbody rb in bodies)
			{
				Vector3 acc = rb.accel, imp = rb.impulse;
				rb.accel = rb.impulse = Vector3.zero;
				if (rb.isKinematic)
					continue;
				if (rb.useGravity)
					acc += gravity;
				rb.velocity += acc * dt + imp;
				prevPos[rb] = rb.transform.position;
				rb.transform.position += rb.velocity * dt;
			}

			List<Collider> cols = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled)
					cols.Add(c);
			}
			Dictionary<Collider, Rigidbody> owner = new Dictionary<Collider, Rigidbody>();
			foreach (Collider c in cols)
				owner[c] = c.attachedRigidbody;
			// colliders without a rigidbody don't move during the step: their boxes are made once
			Dictionary<Collider, Box> still = new Dictionary<Collider, Box>();
			foreach (Collider c in cols)
				if (owner[c] == null)
					still[c] = BoxOf(c);

			// Solid contacts: a moving body's colliders against colliders without a rigidbody.
			HashSet<(Collider, Collider)> nowTouching = new HashSet<(Collider, Collider)>();
			List<System.Action> events = new List<System.Action>();
			foreach (Collider a in cols)
			{
				Rigidbody rb = owner[a];
				if (a.isTrigger || rb == null || rb.isKinematic || !prevPos.ContainsKey(rb))
					continue;
				foreach (Collider b in cols)
				{
					if (b.isTrigger || owner[b] != null)
						continue;
					Box ba = BoxOf(a), bb = still[b];
					Vector3 prevA = ba.c - (rb.transform.position - prevPos[rb]);
					Vector3 n;
					float pen = Overlap(ba, bb, prevA, out n);
					if (pen <= -0.01f)
						continue;
					nowTouching.Add((a, b));
					Vector3 relVel = rb.velocity;
					if (pen > 0f)
					{
						rb.transform.position += n * pen;
						float into = Vector3.Dot(rb.velocity, n);
						if (into < 0f)
							rb.velocity -= n * into;
					}
					if (touching.Contains((a, b)))
						continue;
					Vector3 point = bb.Closest(BoxOf(a).c);
					Collision mine = new Collision { collider = b, relativeVelocity = relVel,
						contacts = new[] { new ContactPoint { point = point, normal = n, thisCollider = a, otherCollider = b } } };
					Collision theirs = new Collision { collider = a, relativeVelocity = -relVel,
						contacts = new[] { new ContactPoint { point = point, normal = -n, thisCollider = b, otherCollider = a } } };
					Collider ca = a, cb = b;
					events.Add(() => Send(ca, rb, "OnCollisionEnter", mine));
					events.Add(() => Send(cb, null, "OnCollisionEnter", theirs));
				}
			}
			touching = nowTouching;

			// Triggers: a collider under any rigidbody that starts to overlap another, either being a trigger.
			HashSet<(Collider, Collider)> nowTriggering = new HashSet<(Collider, Collider)>();
			List<Box> boxes = cols.ConvertAll(BoxOf);
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if ((owner[a] == null && owner[b] == null) || owner[a] == owner[b])
						continue;
					Vector3 n;
					if (Overlap(boxes[i], boxes[j], boxes[i].c, out n) <= 0f)
						continue;
					if (a.GetInstanceID() > b.GetInstanceID())
					{
						Collider t = a;
						a = b;
						b = t;
					}
					nowTriggering.Add((a, b));
					if (triggering.Contains((a, b)))
						continue;
					Collider ca = a, cb = b;
					events.Add(() => Send(ca, owner[ca], "OnTriggerEnter", cb));
					events.Add(() => Send(cb, owner[cb], "OnTriggerEnter", ca));
				}
			}
			triggering = nowTriggering;

			// Only Enter messages are sent; this stub never sends the Stay or Exit messages that
			// Unity sends for contacts and overlaps that continue or end.
			foreach (System.Action e in events)
				e();
		}

		static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			bool found = false;
			float bestT = distance;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				Box b = BoxOf(c);
				float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
				Vector3 n = Vector3.zero;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float p = Vector3.Dot(origin - b.c, b.u[i]), d = Vector3.Dot(dir, b.u[i]);
					if (Mathf.Abs(d) < 1e-8f)
					{
						miss = p < -b.e[i] || p > b.e[i];
						continue;
					}
					float t1 = (-b.e[i] - p) / d, t2 = (b.e[i] - p) / d;
					Vector3 n1 = -b.u[i];
					if (t1 > t2)
					{
						float t = t1;
						t1 = t2;
						t2 = t;
						n1 = b.u[i];
					}
					if (t1 > tMin)
					{
						tMin = t1;
						n = n1;
					}
					tMax = Mathf.Min(tMax, t2);
					miss = tMin > tMax;
				}
				// A ray starting inside a box does not hit it.
				if (miss || tMin < 0f || tMin > bestT)
					continue;
				found = true;
				bestT = tMin;
				hit.point = origin + dir * tMin;
				hit.normal = n;
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}
	}
}
