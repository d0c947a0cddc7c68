// Stand-in for the NGUI plug-in: tweens of scale, widget color and position.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

	public Method method = Method.Linear;
	public float duration = 1f;
	float factor;

	public void Reset()
	{
		factor = 0f;
	}

	protected void Update()
	{
		// Advances by scaled Time.deltaTime, so a tween halts while timeScale is 0; NGUI tweens
		// ignore time scale by default.
		factor = duration > 0f ? Mathf.Clamp01(factor + Time.deltaTime / duration) : 1f;
		float t = factor;
		if (method == Method.EaseIn)
			t = t * t;
		else if (method == Method.EaseOut)
			t = 1f - (1f - t) * (1f - t);
		else if (method == Method.EaseInOut)
			t = t * t * (3f - 2f * t);
		Sample(t);
		if (factor >= 1f)
			enabled = false;
	}

	protected abstract void Sample(float t);

	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null)
			tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.Reset();
		tween.enabled = true;
		return tween;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float t)
	{
		transform.localScale = Vector3.Lerp(from, to, t);
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tween = Prepare<TweenScale>(go, duration);
		tween.from = go.transform.localScale;
		tween.to = scale;
		return tween;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Sample(float t)
	{
		transform.localPosition = Vector3.Lerp(from, to, t);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Prepare<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void Sample(float t)
	{
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.color = new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Prepare<TweenColor>(go, duration);
		UIWidget widget = go.GetComponent<UIWidget>();
		tween.from = widget != null ? widget.color : Color.white;
		tween.to = color;
		return tween;
	}
}
