// Stand-in for Prime31's Etcetera plug-in (EtceteraAndroid): alerts, web view and review prompt.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("EtceteraAndroid.showAlert " + title + ": " + message + " [" + positiveButton + "]");
	}

	public static void showCustomWebView(string url, bool disableTitle, bool disableBackButton)
	{
		Debug.Log("EtceteraAndroid.showCustomWebView " + url);
		// Uses Application.OpenURL instead of an in-app web view; flags ignored.
		Application.OpenURL(url);
	}

	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("EtceteraAndroid.askForReview " + title + ": " + message);
	}
}
