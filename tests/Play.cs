// Drives the game as the example does: boots the registered scenes and feeds input between frames.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	/// <summary>
	/// A fresh engine and game: level 0 loads and hands over to the main menu.
	/// </summary>
	public static void Boot(RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool tutorialDone = true)
	{
		Engine.Reset();
		Tutorial.state = TutorialState.None;
		Preloader.firstSession = true;
		GameSettings.reverseMode = false;
		MainMenu.skipToState = MainMenu.MainMenuState.main;
		MINEVELSocialPlugins.challengeTrack0Format = -1;
		Speedlight.flashedSpeed = 0;
		NGUIhooks.hadBestTimeAndGold = false;
		MainMenu.viewNextTrack = false;
		PlayerPrefs.SetInt("UnlockedCar_0", 1); // as Unlocks' static constructor does on a fresh start
		Application.platform = platform;
		if(tutorialDone)
			PlayerPrefs.SetInt("finsihedTutorial", 1);
		Scenes.Register();
		Application.LoadLevel(0);
		Engine.Run(6);
	}
	
	public static void Click(float x, float y)
	{
		Input.SetMousePosition(new Vector3(x, Screen.height - y, 0));
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
		Engine.Run(0.2f);
	}
	
	public static void Key(KeyCode key, float seconds = 0)
	{
		Input.SetKey(key, true);
		if(seconds > 0)
			Engine.Run(seconds);
		else
			Engine.Step();
		Input.SetKey(key, false);
		Engine.Step();
	}
	
	/// <summary>
	/// Runs frames until done, for at most a minute of them.
	/// </summary>
	public static void Until(Func<bool> done)
	{
		for(int i = 0; i < 3600 && !done(); i++)
			Engine.Step();
	}
	
	public static bool Shows(string text)
	{
		return GUI.drawn.Any(d => d.text != null && d.text.Contains(text));
	}
	
	public static GUI.Drawn Find(string text)
	{
		return GUI.drawn.First(d => d.text != null && d.text.Contains(text));
	}
	
	public static string Label(string name)
	{
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}
	
	/// <summary>
	/// What the game printed while play ran.
	/// </summary>
	public static string Log(Action play)
	{
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			play();
		}
		finally
		{
			Console.SetOut(old);
		}
		return log.ToString();
	}
}
