// Stand-in for the Google Analytics plug-in (Google.analytics).
using UnityEngine;

/// <summary>
/// Only logs; nothing reaches Google Analytics.
/// </summary>
public class Google
{
	public static Google analytics = new Google();

	public void logPageView(string page)
	{
		Debug.Log("Google.analytics.logPageView " + page);
	}

	public void logEvent(string category, string action, string label, string value)
	{
		Debug.Log("Google.analytics.logEvent " + category + " " + action + " " + label + " " + value);
	}
}
