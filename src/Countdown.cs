/*
 * Keeps a static instance set in Awake. It plays the Countdown animation once on request, and
 * plays the beep or final beep clip through the object's audio source.
 */
using UnityEngine;

public class Countdown : MonoBehaviour 
{
	public AudioClip beep;
	public AudioClip beepend;

    public static Countdown SP;
    public bool countdown;

    void Awake()
    {
        SP = this;
    }

    public void CountdownAnimation()
    {
        // animation
        animation["Countdown"].wrapMode = WrapMode.Once;
        animation.Play("Countdown");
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
