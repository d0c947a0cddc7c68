/*
 * Holds static game settings: music on or off, kept in PlayerPrefs and applied to the scene's
 * music source, a build settings asset loaded from Resources, and a level number derived from the
 * loaded scene.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour {
	public static float MUSIC_VOLUME = 0.65f;
	
	public static HWRBuildSettings HWRBuildSettings 
	{ 
		get
		{
			return (HWRBuildSettings)Resources.Load("HWRBuildSettings", typeof(HWRBuildSettings));
		}
	}
	
	public static void LoadedLevel()
	{
		// Reassigning the value applies the stored setting to the new scene's music. This needs a
		// "Music" object in scenes 0 and 1 and a "GamePrefab" object in later scenes. A muted
		// listener reads as off, so then the stored setting is left as it is.
		if (AudioListener.volume > 0f)
			musicSetting = musicSetting;
	}
	
	public static bool musicSetting
	{
		get
		{
			// A muted listener reports music as off, whatever the stored preference says.
			if (AudioListener.volume <= 0f)
				return false;

			return PlayerPrefs.GetString("enableMusic", "true") == "true";
		}
		
		set
		{
			PlayerPrefs.SetString("enableMusic", (value) ? "true" : "false");
			if (Application.loadedLevel <= 1)
			{
				AudioSource menuMusic = GameObject.Find("Music").GetComponent<AudioSource>();
				
				if (value)
					menuMusic.Play();
				else
					menuMusic.Stop();
			}
			else
			{
				AudioSource gameMusic = GameObject.Find("GamePrefab").GetComponent<AudioSource>();
				
				if (value)
					gameMusic.Play();
				else
					gameMusic.Stop();	
			}
		}
	}
	
	public static bool reverseMode = false;
	public static int levelNr
	{
		get
		{
			// Scene 1 is level 0, and reverse mode adds 10; for example, scene 3 in reverse gives
			// 12.
			return UnityEngine.Application.loadedLevel - 1
				+ ((reverseMode)?10:0);
		}
	}
	
	public static void Clear()
	{
		reverseMode = false;
	}
}
