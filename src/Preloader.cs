/*
 * On mobile it makes the black overlay opaque and loads level 1 straight away. Elsewhere it fades
 * in two logos and then the black overlay while level 1 streams, and OnGUI shows the load
 * percentage. Once the 3.3 s delay from Start and the streaming have both finished, it calls
 * KillScene.PrepareLoadLevel(1) a single time. It also records whether this is the player's first
 * session.
 */
using UnityEngine;
using System.Collections;

public class Preloader : MonoBehaviour
{
    bool startingLevel;
	
	public GUIStyle centerStyle;
    public GUIStyle loadedStyle;
	
    public  static bool firstSession = true;
	
	float progress = 0;
	bool loadedSettings = false;
	
	bool mobilePlatform;
	
	public GUITexture logo1;
	public GUITexture logo2;
	
	public GUITexture black;
	
	void Awake () 
	{
        // Any stored value other than 1 marks a returning player. The key is set to 0 straight
        // away, so only the first launch keeps firstSession true.
        if (PlayerPrefs.GetInt("firstSession", 1) != 1)
        {
            firstSession = false;
        }
            

        PlayerPrefs.SetInt("firstSession", 0);

		Debug.Log("Preloader");

		Time.timeScale = 1;

		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			mobilePlatform = true;
		}
		
		if(!mobilePlatform)
		{
			logo1.color = new Color(logo1.color.r, logo1.color.g, logo1.color.b, 0);
			logo2.color = new Color(logo2.color.r, logo2.color.g, logo2.color.b, 0);
			
			StartCoroutine(SolvovexLogo());
			
			StartCoroutine(MINEVELLogo());
		}
		else
		{
			black.color = new Color(1,1,1,1);
			Application.LoadLevel(1);
		}
		
		
	}
	
	IEnumerator Start()
	{
		if(!mobilePlatform)
		{
			yield return new WaitForSeconds(3.3f);
			
			loadedSettings = true;
		}
	}
	
	IEnumerator SolvovexLogo()
	{
		yield return new WaitForSeconds(0.5f);

		while(!Application.CanStreamedLevelBeLoaded(1)) 
		{
			yield return 0;		
		}
		
		// Raises logo1's alpha by about 1 per second. The loop stops when logo2, raised by the
		// other coroutine, becomes opaque.
		while (logo2.color.a < 1)
		{
			logo1.color = new Color(logo1.color.r, logo1.color.g, logo1.color.b, logo1.color.a + Time.deltaTime);
			yield return 0;	
		}
	}
	
	IEnumerator MINEVELLogo() 
	{
		yield return new WaitForSeconds(1.75f);
		
		while (logo2.color.a < 1)
		{
			logo2.color = new Color(logo2.color.r, logo2.color.g, logo2.color.b, logo2.color.a + Time.deltaTime);
			yield return 0;	
		}
		
		while(!Application.CanStreamedLevelBeLoaded(1)) 
		{
			yield return 0;		
		}
		
		while (black.color.a < 1)
		{
			black.color = new Color(black.color.r, black.color.g, black.color.b, black.color.a + Time.deltaTime);
			yield return 0;	
		}
	}
	
	void Update()
	{
		progress = Application.GetStreamProgressForLevel(1);
		
		// The startingLevel flag makes the level load request happen only once.
		if(!startingLevel && loadedSettings && Application.CanStreamedLevelBeLoaded(1))
		{
			startingLevel = true;
			
			KillScene.PrepareLoadLevel(1);
		}
	}

	void OnGUI()
	{
		// Hides the label once the floored percentage reaches 100.
		if(Mathf.Floor(progress*100) < 100)
		{
			GUI.color = Color.white;

			string loadingText = "Loading: " + Mathf.Floor(progress * 100) + "%";
			GUI.Label(new Rect(Screen.width/2 - 100, Screen.height - 20 - 10, 200, 20), loadingText, centerStyle);
		}
	}
}
