// Stand-in for Prime31's Twitter plug-in (TwitterAndroid, TwitterAndroidManager): sign-in is always refused.
using System;
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid.init " + consumerKey);
	}

	public static bool isLoggedIn()
	{
		return false;
	}

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid.showLoginDialog");
		// Fails at once through loginDidFailEvent; no Twitter login dialog appears.
		if (TwitterAndroidManager.loginDidFailEvent != null)
			TwitterAndroidManager.loginDidFailEvent("Twitter is not available here");
	}

	public static void postUpdateWithImage(string update, byte[] image)
	{
		// Only logs; nothing is posted.
		Debug.Log("TwitterAndroid.postUpdateWithImage " + update);
	}
}

public static class TwitterAndroidManager
{
	public static Action twitterInitializedEvent;
	public static Action<string> loginDidSucceedEvent;
	public static Action<string> loginDidFailEvent;
	public static Action<object> requestSucceededEvent;
	public static Action<string> requestFailedEvent;
}
