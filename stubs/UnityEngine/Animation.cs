// Stand-in for Unity's engine: legacy Animation with named states, AnimationClip, AnimationCurve and Keyframe.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		public float speed = 1f;
		public bool enabled;
		internal float startTime;

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float time
		{
			get { return enabled ? (Time.time - startTime) * speed : 0f; }
			set { startTime = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		internal bool Playing
		{
			get
			{
				if (!enabled)
					return false;
				if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
					return true;
				return time < length;
			}
		}
	}

	public class Animation : Behaviour
	{
		public bool playAutomatically = true;
		public WrapMode wrapMode = WrapMode.Default;
		List<AnimationState> states;
		int statesOf;

		// Instantiate copies fields as they are, so a copy makes its own list of states on first use.
		List<AnimationState> States()
		{
			if (states == null || statesOf != GetInstanceID())
			{
				List<AnimationState> mine = new List<AnimationState>();
				if (states != null)
					foreach (AnimationState s in states)
						mine.Add(new AnimationState { name = s.name, clip = s.clip, wrapMode = s.wrapMode, speed = s.speed });
				states = mine;
				statesOf = GetInstanceID();
			}
			return states;
		}

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.name == name)
						return s;
				AnimationState st = new AnimationState { name = name, wrapMode = wrapMode };
				States().Add(st);
				return st;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			this[newName].clip = clip;
		}

		public bool Play()
		{
			return States().Count > 0 && Play(States()[0].name);
		}

		public bool Play(string animation)
		{
			foreach (AnimationState s in States())
				s.enabled = false;
			AnimationState st = this[animation];
			st.enabled = true;
			st.startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in States())
				s.enabled = false;
		}

		public void Stop(string name)
		{
			this[name].enabled = false;
		}

		public bool IsPlaying(string name)
		{
			return this[name].Playing;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States())
					if (s.Playing)
						return true;
				return false;
			}
		}
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve
	{
		List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys)
		{
			foreach (Keyframe k in keys)
				AddKey(k);
		}

		public Keyframe[] keys
		{
			get { return list.ToArray(); }
			set
			{
				list = new List<Keyframe>();
				foreach (Keyframe k in value)
					AddKey(k);
			}
		}

		public int length { get { return list.Count; } }

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		// Keys stay sorted by time; a key at a time already taken is refused with -1.
		public int AddKey(Keyframe key)
		{
			int i = Find(key.time);
			if (i < list.Count && list[i].time == key.time)
				return -1;
			list.Insert(i, key);
			return i;
		}

		// Index of the first key at or after time.
		int Find(float time)
		{
			int lo = 0, hi = list.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (list[mid].time < time)
					lo = mid + 1;
				else
					hi = mid;
			}
			return lo;
		}

		public float Evaluate(float time)
		{
			if (list.Count == 0)
				return 0f;
			if (time <= list[0].time)
				return list[0].value;
			if (time >= list[list.Count - 1].time)
				return list[list.Count - 1].value;
			int i = Find(time);
			Keyframe a = list[i - 1], b = list[i];
			return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
		}
	}
}
