// Stand-in for Prime31's Facebook plug-in (FacebookAndroid, Facebook, FacebookManager): sign-in is always refused.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	public static void init(string appId)
	{
		Debug.Log("FacebookAndroid.init " + appId);
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void loginWithRequestedPermissions(string[] permissions)
	{
		Debug.Log("FacebookAndroid.loginWithRequestedPermissions " + string.Join(",", permissions));
		// Fails at once, raising loginFailedEvent before returning; the plug-in shows a Facebook
		// login and reports later.
		if (FacebookManager.loginFailedEvent != null)
			FacebookManager.loginFailedEvent("Facebook is not available here");
	}
}

public class Facebook
{
	public static Facebook instance = new Facebook();

	public void postImage(byte[] image, string message, Action<string, object> completionHandler)
	{
		Debug.Log("Facebook.postImage " + message);
		// Each call answers its handler at once with an error and a null result.
		completionHandler("Facebook is not available here", null);
	}

	public void post(string graphPath, Dictionary<string, object> parameters, Action<string, object> completionHandler)
	{
		Debug.Log("Facebook.post " + graphPath);
		completionHandler("Facebook is not available here", null);
	}

	public void graphRequest(string graphPath, Prime31.HTTPVerb verb, Action<string, object> completionHandler)
	{
		Debug.Log("Facebook.graphRequest " + verb + " " + graphPath);
		completionHandler("Facebook is not available here", null);
	}
}

public static class FacebookManager
{
	public static Action loginSucceededEvent;
	public static Action<string> loginFailedEvent;
	public static Action loggedOutEvent;
	public static Action<DateTime> accessTokenExtendedEvent;
	public static Action sessionInvalidatedEvent;
	public static Action dialogCompletedEvent;
	public static Action<string> dialogCompletedWithUrlEvent;
	public static Action dialogDidNotCompleteEvent;
	public static Action<string> dialogFailedEvent;
	public static Action<object> customRequestReceivedEvent;
	public static Action<string> customRequestFailedEvent;
	public static Action<bool> facebookComposerCompletedEvent;
}
