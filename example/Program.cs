/*
 * Starts the game on the engine stand-in, as Unity would: registers the scenes, loads level 0 and
 * runs frames, taking one command a line from standard input:
 *   wait S            run S seconds of frames
 *   click X Y         press and release the mouse at GUI coordinates (y down)
 *   key NAME [S]      hold a key (a KeyCode name) for one frame or S seconds
 *   touch X Y [X Y ...] [S]   hold a finger at each point for one frame or S seconds
 *   drag X1 Y1 X2 Y2  drag the mouse (a finger on a phone) from the first point to the second
 *   tilt X            tilt the device sideways (-1 to 1) until changed
 *   type TEXT         type the text
 *   send OBJECT METHOD [ARG]   call a method by name, as an NGUI button does
 *   screen            print what the GUI drew in the last frame and the NGUI labels, sprites and
 *                     textures shown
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
		string[] numbers = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch(words[0])
		{
		case "wait":
			Engine.Run(float.Parse(words[1]));
			break;
		case "click":
			Input.SetMousePosition(Point(words[1], words[2]));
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
		case "touch":
			Vector2[] points = new Vector2[(numbers.Length - 1) / 2];
			for(int i = 0; i < points.Length; i++)
				points[i] = Point(numbers[1 + 2 * i], numbers[2 + 2 * i]);
			Touches(points, TouchPhase.Began, Vector2.zero);
			if(numbers.Length % 2 == 0)
			{
				Touches(points, TouchPhase.Stationary, Vector2.zero);
				Engine.Run(float.Parse(numbers[numbers.Length - 1]) - 2f / 60);
			}
			Touches(points, TouchPhase.Ended, Vector2.zero);
			Input.SetTouches(null);
			break;
		case "drag":
			// Over ten frames of moves between the press and the release.
			Vector2 from = Point(numbers[1], numbers[2]), step = (Point(numbers[3], numbers[4]) - from) / 10;
			for(int i = 0; i <= 11; i++)
			{
				Vector2 at = from + step * Mathf.Min(i, 10);
				if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
					Touches(new Vector2[] { at }, i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved, i == 0 || i == 11 ? Vector2.zero : step);
				else
				{
					Input.SetMousePosition(at);
					Input.SetMouseButton(0, i < 11);
					Engine.Step();
				}
			}
			Input.SetTouches(null);
			break;
		case "tilt":
			Input.acceleration.x = float.Parse(words[1]);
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
			foreach(UIWidget widget in (UIWidget[])UnityEngine.Object.FindObjectsOfType(typeof(UIWidget)))
			{
				UITexture texture = widget as UITexture;
				string shown = widget is UISprite ? ((UISprite)widget).spriteName : texture != null && texture.mainTexture != null ? texture.mainTexture.name : null;
				if(widget.enabled && widget is UIFilledSprite)
					shown += " fill " + ((UIFilledSprite)widget).fillAmount.ToString("0.00");
				if(widget.enabled && shown != null)
					Console.WriteLine("ngui " + widget.name + ": " + shown + " at " + widget.transform.localPosition);
			}
			break;
		default:
			Console.WriteLine("Unknown command: " + line);
			break;
		}
	}
	
	// A point in GUI coordinates (y down) on the screen, y up.
	static Vector2 Point(string x, string y)
	{
		return new Vector2(float.Parse(x), Screen.height - float.Parse(y));
	}
	
	// One frame with a finger at each point, in the phase given.
	static void Touches(Vector2[] points, TouchPhase phase, Vector2 delta)
	{
		Touch[] touches = new Touch[points.Length];
		for(int i = 0; i < points.Length; i++)
			touches[i] = new Touch { position = points[i], deltaPosition = delta, deltaTime = 1f / 60, phase = phase };
		Input.SetTouches(touches);
		Engine.Step();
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
