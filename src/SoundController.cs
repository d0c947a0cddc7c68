/*
 * The car's sounds, on its root. The engine source (the root's AudioSource) plays from the start
 * and raises its pitch with the car's speed; Crash plays the crash clip at the volume of the
 * impact; SetPause stops the engine while the game is paused.
 */
using UnityEngine;
using System.Collections;

public class SoundController : MonoBehaviour
{
	public static SoundController SP;
	public AudioClip crashSound;
	AudioSource engineSource;
	
	void Awake()
	{
		SP = this;
		engineSource = audio;
		engineSource.Play();
	}
	
	void Update()
	{
		// 0.6 at rest, 1.6 at 200 km/h
		if(engineSource && Car.SP)
			engineSource.pitch = 0.6f + Car.SP.GetCarSpeed() / 200f;
	}
	
	public IEnumerator Crash(float force)
	{
		engineSource.PlayOneShot(crashSound, force);
		yield break;
	}
	
	public void SetPause(bool pause)
	{
		if(pause)
			engineSource.Pause();
		else
			engineSource.Play();
	}
}
