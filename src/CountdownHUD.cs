/*
 * Shows a 3-2-1-GO start countdown on an NGUI texture. CountdownAnimation starts a coroutine that
 * switches the material once a second, runs FadeIn for a pop-in tween and plays a beep at each
 * step, then hides the texture. The static SP lets other code start it.
 */
using UnityEngine;
using System.Collections;

public class CountdownHUD : MonoBehaviour
{
	
	public AudioClip beep;
	public AudioClip beepend;
	public static CountdownHUD SP;
	
	public bool countdown;
	public Material mat_3;
	public Material mat_2;
	public Material mat_1;
	public Material mat_GO;
	
	UITexture tex;
	
	void Awake()
	{
		SP = this;
		tex = GetComponent<UITexture>();
	}
	
	public void CountdownAnimation()
	{
		StartCoroutine(CountdownRoutine());
	}
	
	IEnumerator CountdownRoutine()
	{
		
		tex.enabled = true;
		tex.material = mat_3;
		FadeIn();
		Beep();
		yield return new WaitForSeconds(1);
		
		tex.material = mat_2;
		FadeIn();
		Beep();
		yield return new WaitForSeconds(1);
		
		tex.material = mat_1;
		FadeIn();
		Beep();
		yield return new WaitForSeconds(1);

		tex.material = mat_GO;
		FadeIn();
		Beepend();
		yield return new WaitForSeconds(1);
		
		tex.enabled = false;
		Destroy(audio);
	}
	
	void FadeIn()
	{
		StartCoroutine(FadeInRoutine());
	}
	
	IEnumerator FadeInRoutine()
	{
		// Full opacity is restored because the previous step's fade left alpha at 0.
		tex.alpha = 1;
		transform.localScale = Vector3.zero;
		
		TweenScale.Begin(gameObject, 0.35f, new Vector3(tex.mainTexture.width, tex.mainTexture.height, 1)).method = UITweener.Method.EaseOut;
		
		// Each step grows over 0.35 s, holds until 0.5 s, then doubles in size and fades out
		// within 0.1 s, ending at 0.6 s, before the next 1 s step.
		yield return new WaitForSeconds(0.5f);
		
		TweenScale.Begin(gameObject, 0.1f, new Vector3(tex.mainTexture.width * 2, tex.mainTexture.height * 2, 1));
		TweenColor.Begin(gameObject, 0.1f, new Color(1,1,1,0));
	}
	
	void Beep()
	{
		audio.PlayOneShot(beep);
	}

	
	void Beepend()
	{
		audio.PlayOneShot(beepend);
	}
}
