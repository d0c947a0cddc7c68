/*
 * Animates the drift score label. SetText starts a run that plays the intro scale and color
 * tweens. Update turns those tweens off after 0.5 s and switches on the flash after 1.5 s. Stop
 * ends the run with an exit scale in white, and Failed ends it in red.
 */
using UnityEngine;

public class DriftMessageTween : MonoBehaviour
{
	float startTime;
	float currentTime;
	UILabel label;
	bool counting;
	
	TweenScale beginScale;
	TweenScale endScale;
	TweenColor beginColor;
	TweenColor flashColor;
	
	void Start()
	{
		label = GetComponent<UILabel>();
		label.text = string.Empty;
		// Tweens are taken by component order, so the object needs at least two TweenScale and
		// three TweenColor components.
		beginScale = GetComponents<TweenScale>()[0];
		beginColor = GetComponents<TweenColor>()[0];
		endScale = GetComponents<TweenScale>()[1];
		flashColor = GetComponents<TweenColor>()[2];
	}
	
	void Update()
	{
		if (!counting) return;
		
		currentTime = Time.time - startTime;
		
		if (currentTime >= 0.5f)
		{
			Middle();
		}
	}
	
	public void SetText(string text)
	{
		label.text = text;
		
		if (!counting)
		Begin();
	}
	
	public void Begin()
	{
		counting = true;
		startTime = Time.time;
		
		beginScale.Reset();
		beginScale.enabled = true;
		
		beginColor.Reset();
		beginColor.enabled = true;
	}
	
	void Middle()
	{
		if (beginScale.enabled)
		{
			beginScale.enabled = false;
			beginColor.enabled = false;
		}
		
		if (currentTime > 1.5f && !flashColor.enabled)
		{
			flashColor.enabled = true;
		}
	}
	
	public void Stop()
	{
		if (!counting) return;
		
		flashColor.Reset();
		endScale.Reset();
		endScale.from = transform.localScale;
		beginColor.Reset();
		
		flashColor.enabled = false;
		endScale.enabled = true;
		beginColor.enabled = true;
		
		label.color = Color.white;
		
		counting = false;
	}
	
	public void Failed()
	{
		if (!counting) return;
		
		flashColor.Reset();
		endScale.Reset();
		endScale.from = transform.localScale;
		flashColor.enabled = false;
		endScale.enabled = true;
		
		label.color = Color.red;
		
		counting = false;
	}
}
