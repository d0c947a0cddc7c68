/*
 * Starts the game on the engine stand-in, as Unity would: registers the scenes, loads level 0 and
 * runs frames, taking one command a line from standard input:
 *   wait S            run S seconds of frames
 *   click X Y         press and release the mouse at GUI coordinates (y down)
 *   key NAME [S]      hold a key (a KeyCode name) for one frame or S seconds
 *   type TEXT         type the text
 *   send OBJECT METHOD [ARG]   call a method by name, as an NGUI button does
 *   screen            print what the GUI drew in the last frame and the NGUI labels shown
 *   quit              stop
 * Where input ends it runs on until Application.Quit. --platform NAME sets Application.platform.
 */
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		for(int i = 0; i + 1 < args.Length; i++)
		{
			if(args[i] == "--platform")
				Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1], true);
		}
		Scenes.Register();
		Application.LoadLevel(0);
		Engine.Step();
		
		string line;
		while((line = Console.ReadLine()) != null && !Engine.quit)
		{
			string[] words = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if(words.Length == 0)
				continue;
			if(words[0] == "quit")
				return;
			Command(words, line.Trim());
		}
		// Left alone, the game runs on at its own pace until it quits.
		while(!Engine.quit)
		{
			Engine.Step();
			Thread.Sleep(16);
		}
	}
	
	static void Command(string[] words, string line)
	{
		switch(words[0])
		{
		case "wait":
			Engine.Run(float.Parse(words[1]));
			break;
		case "click":
			Input.SetMousePosition(new Vector3(float.Parse(words[1]), Screen.height - float.Parse(words[2]), 0));
			Input.SetMouseButton(0, true);
			Engine.Step();
			Input.SetMouseButton(0, false);
			Engine.Step();
			break;
		case "key":
			KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
			Input.SetKey(key, true);
			if(words.Length > 2)
				Engine.Run(float.Parse(words[2]));
			else
				Engine.Step();
			Input.SetKey(key, false);
			Engine.Step();
			break;
		case "type":
			Input.AddInputString(line.Substring(5));
			Engine.Step();
			break;
		case "send":
			GameObject target = GameObject.Find(words[1]);
			if(target == null)
				Console.WriteLine("No object " + words[1]);
			else if(words.Length > 3)
				target.SendMessage(words[2], Argument(words[3]));
			else
				target.SendMessage(words[2]);
			Engine.Step();
			break;
		case "screen":
			foreach(GUI.Drawn d in GUI.drawn)
				Console.WriteLine(d);
			foreach(UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
			{
				if(label.enabled && label.text != string.Empty)
					Console.WriteLine("ngui " + label.name + ": " + label.text);
			}
			break;
		default:
			Console.WriteLine("Unknown command: " + line);
			break;
		}
	}
	
	static object Argument(string word)
	{
		bool b;
		float f;
		if(bool.TryParse(word, out b))
			return b;
		if(float.TryParse(word, out f))
			return f;
		return word;
	}
}
