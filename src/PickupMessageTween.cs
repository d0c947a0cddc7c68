/*
 * Shows the pickup message with tweens. SetText replaces the text, adds to the static chain
 * counter and starts the intro tweens if idle. Update then measures time since the latest SetText:
 * it ends the intro after 0.5 s, and after 1.5 s it flashes and calls Stop, which resets the
 * counter and plays the outro. Each new SetText restarts that timer, so a chain of pickups keeps
 * the message up.
 */
using System;
using UnityEngine;

public class PickupMessageTween : MonoBehaviour
{
	private float lastTime;
	private float currentTime;
	public UILabel label;
	public static int pickupCounter;
	private bool counting;
	private TweenScale beginScale;
	private TweenScale endScale;
	private TweenColor beginColor;
	private TweenColor flashColor;

	private void Start()
	{
		this.label = base.GetComponent<UILabel>();
		this.label.text = string.Empty;
		// Tweens are chosen by index among components of the same type, so the object needs at
		// least two TweenScale and three TweenColor components in that order.
		this.beginScale = base.GetComponents<TweenScale>()[0];
		this.beginColor = base.GetComponents<TweenColor>()[0];
		this.endScale = base.GetComponents<TweenScale>()[1];
		this.flashColor = base.GetComponents<TweenColor>()[2];
	}

	private void Update()
	{
		if (!this.counting)
		{
			return;
		}
		this.currentTime = Time.time - this.lastTime;
		if (this.currentTime < 0.5f)
		{
			return;
		}
		this.Middle();
	}

	public void SetText(string text, int count)
	{
		PickupMessageTween.pickupCounter += count;
		this.lastTime = Time.time;
		this.label.text = text;
		if (!this.counting)
		{
			this.Begin();
		}
	}

	public void Begin()
	{
		this.counting = true;
		this.beginScale.Reset();
		this.beginScale.enabled = true;
		this.beginColor.Reset();
		this.beginColor.enabled = true;
	}

	private void Middle()
	{
		if (this.beginScale.enabled)
		{
			this.beginScale.enabled = false;
			this.beginColor.enabled = false;
		}
		if (this.currentTime > 1.5f && !this.flashColor.enabled)
		{
			this.flashColor.enabled = true;
			this.Stop(true);
		}
	}

	public void Stop(bool flushToilets)
	{
		// Without flush, a message containing Toilet keeps running, as when a car respawns.
		if (!flushToilets && this.label.text.Contains("Toilet"))
		{
			return;
		}
		if (!this.counting)
		{
			return;
		}
		PickupMessageTween.pickupCounter = 0;
		this.flashColor.Reset();
		this.endScale.Reset();
		// The outro starts from the current scale, wherever the intro left it.
		this.endScale.from = base.transform.localScale;
		this.beginColor.Reset();
		this.flashColor.enabled = false;
		this.endScale.enabled = true;
		this.beginColor.enabled = true;
		this.label.color = Color.white;
		this.counting = false;
	}
}
