// Stand-in for Prime31's Flurry analytics plug-in (FlurryAndroid).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every call only logs; nothing reaches Flurry.
/// </summary>
public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeAppCircle, bool enableTestAds)
	{
		Debug.Log("FlurryAndroid.onStartSession " + apiKey);
	}

	public static void logEvent(string eventName)
	{
		Debug.Log("FlurryAndroid.logEvent " + eventName);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("FlurryAndroid.logEvent " + eventName + " timed " + isTimed);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		Debug.Log("FlurryAndroid.logEvent " + eventName + " " + string.Join(",", pairs));
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("FlurryAndroid.endTimedEvent " + eventName);
	}
}
