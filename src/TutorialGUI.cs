/*
 * Draws the last tutorial page. When continue is pressed, it advances the tutorial, starts the
 * race through GameGUI on the same object and removes itself.
 */
using UnityEngine;

public class TutorialGUI : MonoBehaviour
{
	public GUISkin skin;
	public GUIStyle nullstyle;
	public Texture2D continueButton;
	
	public Texture2D bg;
	public Texture2D tutbg;
	public Texture2D img;
	
	GameGUI gameGUI;
	void Awake()
	{
		gameGUI = GetComponent<GameGUI>();
		// Outside the tutorial the component removes itself, so OnGUI never draws.
		if(!Tutorial.DoingTutorial())Destroy(this);
	}
	
	
	void OnGUI()
	{
		// Layout uses a 1024x768 virtual screen scaled to the real one; on 2048x1536 every rect
		// doubles.
		Matrix4x4 renderMatrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, new Vector3 (1.0f * Screen.width / 1024f, 1.0f * Screen.height / 768f, 1.0f));
		GUI.matrix = renderMatrix;
		useGUILayout = false;
		
		
		
		GUI.DrawTexture(new Rect(0, 0, 1024, 768), bg);
		
		Rect r = new Rect(320,120,190,400);
		
		
		
		// With r.xMax at 510, this draws a panel 510 wide starting at x 257, centred on 512.
		GUI.DrawTexture(new Rect(512-r.xMax/2,r.y,r.xMax,r.yMax),tutbg);
		
		
		
		
		
		
		// Each text is drawn twice, one pixel apart and in two colours, to give a shadow.
		GUI.Label(new Rect(433,r.y-205+1,r.xMax-50, r.yMax-38),("Tutorial " + (int) Tutorial.state + "/6"),skin.FindStyle("PopupText"));	
		
		GUI.color = new Color(0.23f,0.23f,0.23f);
		GUI.Label(new Rect(432,r.y-205,r.xMax-50, r.yMax-38),("Tutorial " + (int) Tutorial.state + "/6"),skin.FindStyle("PopupText"));
		GUI.color = Color.white;
		
		
		
		
		
		
		
		string msg = "Last things before you start racing:";
		GUI.color = Color.black;
		GUI.Label(new Rect(346,185+1, 400, 30), msg, skin.FindStyle("TuturialText")); 
		GUI.color = Color.white;
		GUI.Label(new Rect(345,185, 400, 30), msg, skin.FindStyle("TuturialText")); 
		
		
		GUI.DrawTexture(new Rect(512-img.width/2,208, img.width, img.height),img); 
		
		
		
		 
		
		
		
		
		msg = "Good luck and have fun!";
		GUI.color = Color.black;
		GUI.Label(new Rect(403,514+1, 300, 30), msg, skin.FindStyle("TuturialText")); 
		GUI.color = Color.white;
		GUI.Label(new Rect(402,514, 300, 30), msg, skin.FindStyle("TuturialText")); 
		
		if(GUI.Button(new Rect(512-continueButton.width/2,533,continueButton.width,continueButton.height),continueButton,nullstyle))
		
		{
			Tutorial.NextTut();
			gameGUI.StartRace();
			Destroy(this);
		}
	}
	
	
	
	
}
