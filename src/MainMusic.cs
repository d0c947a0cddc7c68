/*
 * Picks a random song on Awake and plays it only when music is enabled.
 */
using UnityEngine;

public class MainMusic : MonoBehaviour
{
	public AudioClip[] songs;
	
	void Awake()
	{
		AudioSource source = GetComponent<AudioSource>();
		source.clip = songs[Random.Range(0,songs.Length)];
		
		if(GameSettings.musicSetting)
		{
			source.Play ();
		}
		
		
	}
	
}
