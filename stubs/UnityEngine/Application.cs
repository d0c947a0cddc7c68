// Stand-in for Unity's engine: Application (platform, level loading, quit, URLs).
namespace UnityEngine
{
	public static class Application
	{
		// a host setting: LinuxPlayer by default, Android or IPhonePlayer for the phone paths
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }

		public static void LoadLevel(int index)
		{
			Engine.RequestLoad(index, null, false);
		}

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(-1, name, false);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Engine.RequestLoad(index, null, true);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return Engine.RequestLoad(-1, name, true);
		}

		public static bool CanStreamedLevelBeLoaded(int index)
		{
			return Engine.HasLevel(index);
		}

		public static bool CanStreamedLevelBeLoaded(string name)
		{
			return Engine.HasLevel(name);
		}

		public static float GetStreamProgressForLevel(int index)
		{
			return 1f;
		}

		public static float GetStreamProgressForLevel(string name)
		{
			return 1f;
		}

		public static void Quit()
		{
			// Only sets Engine.quit, ending Engine.Run's frame loop; Unity closes the player.
			Engine.quit = true;
		}

		public static void OpenURL(string url)
		{
			// Only logs; Unity opens the url in a browser.
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void ExternalEval(string script)
		{
			Debug.Log("Application.ExternalEval: " + script);
		}
	}
}
