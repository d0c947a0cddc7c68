// Stand-in for Unity's engine: legacy Animation (plays nothing), AnimationCurve and Keyframe.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationState
	{
		public WrapMode wrapMode = WrapMode.Default;
	}

	// Nothing is animated here: a state takes what the game sets, and playing shows nothing.
	public class Animation : Behaviour
	{
		public bool playAutomatically = true;

		public AnimationState this[string name] { get { return new AnimationState(); } }

		public bool Play(string animation)
		{
			return true;
		}

		public void Stop()
		{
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
