/*
 * Shares a speed photo to Facebook or Twitter, pays a one-time cash reward for the first share,
 * and sends or accepts Game Center best-time challenges. A share call stores the photo and text,
 * then posts at once if a session exists or starts a login. The login-success handler finishes the
 * post, and the success path logs analytics, pays the reward through a PlayerPrefs flag and shows
 * an alert. Start must run before the static challenge helpers, because it sets SP and creates
 * challengedList. Friend data and photos arrive through callbacks that fill gcFriendlist and
 * attach each loaded photo to friends by player ID.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using LitJson;

#pragma warning disable 219, 168 // Disabled unused warnings

public class MINEVELSocialPlugins : MonoBehaviour  {

	/// <summary>
	/// Cash granted by DoSocialReward, and only while the rewardedSocial flag in PlayerPrefs is
	/// still unset.
	/// </summary>
	const int CREDITSREWARD_SOCIAL = 2500;
	/// <summary>
	/// Set by Start to the instance that ran it; other scripts and the static helpers reach this
	/// object through it.
	/// </summary>
	public static MINEVELSocialPlugins SP;
	
	
	// Facebook Related
	
	
	private static int spinning;
	/// <summary>
	/// Photo and text kept between TryPostPictureToFacebook and the login event. A non-empty
	/// facebookPostText is what tells facebookLogin that a post is waiting.
	/// </summary>
	private byte[] facebookPhoto;
	private string facebookPostText = string.Empty;
	
	/// <summary>
	/// Twitter share state, set by TryPostPictureToTwitterAndroid and consumed by
	/// DoTwitterAndroidPost, which nulls the bytes after use.
	/// </summary>
	private string socialShareText;
	private byte[] socialShareBytes;
	
	/// <summary>
	/// Cached user id, loaded from PlayerPrefs or fetched by the graph "me" request.
	/// PostAchievement builds its request path from it.
	/// </summary>
	private static string FB_userId = string.Empty;
	
	
	// Challenge
	public static Hashtable challengedList;
	/// <summary>
	/// Zero-based track index of an accepted challenge, or -1 when none is active or the track
	/// cannot be played.
	/// </summary>
	public static int challengeTrack0Format = -1;
	/// <summary>
	/// Target time in seconds for the accepted challenge, set by
	/// localPlayerDidSelectChallengeEvent.
	/// </summary>
	public static float challengeTime;
	
	
	/// <summary>
	/// Sets SP and creates challengedList first, so HasChallenged and SendGCChallenge have a table
	/// to use. It then initializes both plugins, loads or fetches the user id and asks for the
	/// friend list.
	/// </summary>
	void Start()
	{
		SP = this;
		challengedList = new Hashtable();
		
		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
		FacebookAndroid.init("YOUR_FACEBOOK_APP_ID");
		GetFBUserID();
		
		GetFriends();
	}
	
	/// <summary>
	/// Pays the reward and sets the flag only on the first call. It returns whether this call paid,
	/// and the share handlers use that to choose the alert text.
	/// </summary>
	bool DoSocialReward()
	{
		if (GotSocialReward() == false)
		{
			if (NGUIhooks.SP != null)
			{
				NGUIhooks.SP.DisableSocialShareText();
			}
			PlayerPrefs.SetInt("rewardedSocial", 1);
			HWRUtils.ReceiveCredits(CREDITSREWARD_SOCIAL);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True once rewardedSocial is 1; the default of 0 means no reward has been paid yet.
	/// </summary>
	public static bool GotSocialReward()
	{
		return (PlayerPrefs.GetInt("rewardedSocial", 0) == 1);
	}
	
	/// <summary>
	/// Every += here has a matching -= in OnDisable. Keep the two lists in step, or a handler stays
	/// attached to the static plugin events after this object is disabled.
	/// </summary>
	void OnEnable()
    {
		StopSpin();
		
		Debug.Log("M2HSOCIAL ENABLE");
		//FACEBOOK
		// Listen to all impression-related events
        FacebookManager.loginSucceededEvent += facebookLogin;
        FacebookManager.loginFailedEvent += facebookLoginFailed;
        FacebookManager.loggedOutEvent += facebookDidLogoutEvent; // no events when it automatically logs out due to session expiration
        FacebookManager.accessTokenExtendedEvent += facebookDidExtendTokenEvent;
		FacebookManager.sessionInvalidatedEvent += facebookSessionInvalidatedEvent;

		// Dialogs.. these only work for Native Dialogs
        FacebookManager.dialogCompletedEvent += facebokDialogCompleted;
        FacebookManager.dialogCompletedWithUrlEvent += facebookDialogCompletedWithUrl;
        FacebookManager.dialogDidNotCompleteEvent += facebookDialogDidntComplete;
		FacebookManager.dialogFailedEvent += facebookDialogFailed;

		// custom requests
		FacebookManager.customRequestReceivedEvent += facebookReceivedCustomRequest;
		FacebookManager.customRequestFailedEvent += facebookCustomRequestFailed;
		
		// posting
		FacebookManager.facebookComposerCompletedEvent += facebookComposerCompletedEvent;
		
		// TWITTER
		TwitterAndroidManager.loginDidSucceedEvent += loginDidSucceedEvent;
		TwitterAndroidManager.loginDidFailEvent += loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent += requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent += requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent += twitterInitializedEvent;
		
		
		
    }
	// Unsubscribe from all events when this script is disabled
    void OnDisable()
    {
		StopSpin();
		Debug.Log("M2HSOCIAL DISABLE");
        FacebookManager.loginSucceededEvent -= facebookLogin;
        FacebookManager.loginFailedEvent -= facebookLoginFailed;
        FacebookManager.loggedOutEvent -= facebookDidLogoutEvent; // no events when it automatically logs out due to session expiration
        FacebookManager.accessTokenExtendedEvent -= facebookDidExtendTokenEvent;
        FacebookManager.sessionInvalidatedEvent -= facebookSessionInvalidatedEvent;
		
		// Dialogs.. these only work for Native Dialogs
        FacebookManager.dialogCompletedEvent -= facebokDialogCompleted;
        FacebookManager.dialogCompletedWithUrlEvent -= facebookDialogCompletedWithUrl;
        FacebookManager.dialogDidNotCompleteEvent -= facebookDialogDidntComplete;
		FacebookManager.dialogFailedEvent -= facebookDialogFailed;
		
		// custom requests
		FacebookManager.customRequestReceivedEvent -= facebookReceivedCustomRequest;
		FacebookManager.customRequestFailedEvent -= facebookCustomRequestFailed;
		
		// posting
		FacebookManager.facebookComposerCompletedEvent -= facebookComposerCompletedEvent;
		
		
		// TWITTER
		TwitterAndroidManager.loginDidSucceedEvent -= loginDidSucceedEvent;
		TwitterAndroidManager.loginDidFailEvent -= loginDidFailEvent;
		TwitterAndroidManager.requestSucceededEvent -= requestSucceededEvent;
		TwitterAndroidManager.requestFailedEvent -= requestFailedEvent;
		TwitterAndroidManager.twitterInitializedEvent -= twitterInitializedEvent;

    }
	
	/// <summary>
	/// Marks a request as busy and schedules StopSpin after six seconds, so the flag clears even if
	/// no callback ever arrives. Each call schedules its own StopSpin.
	/// </summary>
	private void Spin()
	{
		if(spinning==0)
			spinning = 1;
		
		// Take a break. we cannot wait forever on facebook
		// Invokes StopSpin in 6 seconds. Failsafe
		Invoke("StopSpin",6);
	}
	
	/// <summary>
	/// Has no effect unless the flag is 1.
	/// </summary>
	private void StopSpin()
	{
		if(spinning ==1)
			spinning = 0;
	}
	
    /// <summary>
    /// Completion callback for postImage. It clears the busy flag, logs the result and, when no
    /// error came back, runs the share-success path.
    /// </summary>
    void completionHandler( string error, object result )  {
        StopSpin();
        Debug.Log( "FB completionhandler error=" + error + "  res=" + result );
        if( error == null )
            FacebookShareSucceeded();
    }
	
	void completionHandlerAchievements( string error, object result )  {
        Debug.Log( "FB completionHandlerAchievements (optional error=" + error + ")  (res=" + result + ")" );
    }
	
	/// <summary>
	/// Logs the share to both analytics layers, pays the one-time reward and shows an alert. The
	/// alert text depends on whether this post earned the reward.
	/// </summary>
	void FacebookShareSucceeded()
	{
		var tempDict = new Dictionary<string,string>();
        tempDict["track"] = Unlocks.GetCurrentSceneIdentifier().ToString();
		tempDict["car"] = MainMenuCarSpawner.selectedCarStat.title;
		tempDict["photoSpeed"] = ((int)Speedlight.flashedSpeed).ToString();
    	MINEVELAnalyticsLayer.TrackEvent("Game_Finish_FB_Posted", "track", Unlocks.GetCurrentSceneIdentifier());
		Google.analytics.logEvent("Other", "Social", "FacebookShared", "FacebookShared");
		
		Google.analytics.logPageView("Social/FacebookPosted");
		
		bool gotReward = DoSocialReward();
		string donestring = "Posted to Facebook";
		string descr = "Your speed picture was posted to Facebook.";
		// N0 adds group separators, so 2500 shows as 2,500 in an en-US culture.
		if (gotReward)
			descr = "You posted your photo to Facebook and received "+CREDITSREWARD_SOCIAL.ToString("N0")+" cash!";
		
		EtceteraAndroid.showAlert( donestring, descr, "OK" );
		
		
	}
	
	/// <summary>
	/// Stores the photo and text before anything else, so the login handler can use them. With a
	/// valid session it posts at once; otherwise it requests login and facebookLogin completes the
	/// post.
	/// </summary>
	public void TryPostPictureToFacebook(byte[] texture, string text)
	{	
		Spin();
		facebookPostText = text;
		facebookPhoto = texture;
		
		if(FacebookAndroid.isSessionValid()==true)
		{
			Debug.Log("TryPostPictureToFacebook PostPictureToFacebook");
			PostPictureToFacebook();
		}
		else
		{
			Debug.Log("TryPostPictureToFacebook login");
			// Wait for a completed login event!
			string[] facebookPermissions = new string[] { "user_games_activity" };
			FacebookAndroid.loginWithRequestedPermissions( facebookPermissions );
			
			// Shorter failsafe while waiting for login; the six-second StopSpin scheduled by
			// Spin is still pending as well.
			Invoke("StopSpin",4);
		}
		
		

	}
	/// <summary>
	/// Posts the stored photo and text, and the result comes back through completionHandler. The
	/// text is cleared, so a later login posts nothing again.
	/// </summary>
	private void PostPictureToFacebook()
	{
		Debug.Log("PostPictureToFacebook post");
		Spin();
        Facebook.instance.postImage( facebookPhoto, facebookPostText, completionHandler  );	
		facebookPostText = string.Empty;
	}
	
	/*
	* Called once login completes successfully
    */
    void facebookLogin() {
        // On login, a post started by TryPostPictureToFacebook that was waiting on this login is
        // continued, and the cached user id is refreshed.
        StopSpin();
        Debug.Log( "Successfully logged in to Facebook" );
        
        if( facebookPostText != string.Empty )
            PostPictureToFacebook();
		
		GetFBUserID();
    }

	/// <summary>
	/// Does nothing without a valid session. Otherwise it posts the achievement to the user's
	/// achievements path; for example, id 123 gives the path 123/achievements.
	/// </summary>
	public void PostAchievement(string achievID)
	{
		if(FacebookAndroid.isSessionValid()==true)
		{
			string path = FB_userId+"/achievements";

			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("achievement", "http://www.game.example/app/achievements/"+achievID+".php");
			
			Debug.Log("PostAchievement path="+path+"   FB_userId="+FB_userId+" URL=http://www.game.example/app/achievements/"+achievID+".php");
			Facebook.instance.post( path, dict, completionHandlerAchievements  );
 
		}
	}
	
	/// <summary>
	/// Reads the stored id first and asks the graph for "me" only when nothing is stored. On
	/// success it saves the returned id, so later runs skip the request; errors and null results
	/// leave FB_userId as it was.
	/// </summary>
	void GetFBUserID()
	{
		FB_userId = PlayerPrefs.GetString("fbUserID",string.Empty);
		if (FB_userId == string.Empty)
			Facebook.instance.graphRequest("me", Prime31.HTTPVerb.GET, (string error, object obj)=> {
        	if( error != null ) {
	        	return;
		    }
    
    	    if( obj == null )  {
				return;
			}
   
			// The response is read as a Hashtable with an "id" key.
			var dict = obj as Hashtable;

			FB_userId = dict["id"].ToString();
			PlayerPrefs.SetString("fbUserID",FB_userId);
			Debug.Log("MINEVELSocial me Graph Request finished: ");
        	Prime31.Utils.logObject( dict );
	    });
	}

	
	
	/*
	* Called when an error occurs in the login process
	 * @param error the error received from the login process
    */
    void facebookLoginFailed( string error )  {
        Debug.LogError( "Facebook login failed: " + error );
        // Clears the busy flag at once instead of waiting for the failsafe timer.
        StopSpin();
    }


	/*
	* Called when the user logs out
    */
    void facebookDidLogoutEvent() {
        Debug.Log( "facebookDidLogoutEvent" );
    }


	/*
	* Called when the accessToken is extended
    */
    void facebookDidExtendTokenEvent( DateTime newExpiry ) {
        Debug.Log( "facebookDidExtendTokenEvent: " + newExpiry );
    }


	/*
	* Called when a session is invalidated
    */
    void facebookSessionInvalidatedEvent() {
        Debug.Log( "facebookSessionInvalidatedEvent" );
    }


	/*
	* Called when the user comletes the full dialog
    */
    void facebokDialogCompleted() {
        Debug.Log( "facebokDialogCompleted" );
    }


	/*
	* Called when the user comletes a native dialog. url contains all the query params sent back by the dialog.
	* IMPORTANT: if the url does not have any parameters be sure to check if it contains # instead of the ? for query params
	* You can easily swap the # for ? and reparse the query params.
	* @param url the url with the query params on it
	*/
	void facebookDialogCompletedWithUrl( string url ) {
		Debug.Log( "facebookDialogCompletedWithUrl: " + url );
	}


	/*
	* Called when a dialog is canceled by the user.
    */
    void facebookDialogDidntComplete() {
       Debug.Log( "facebookDialogDidntComplete" );
    }


	/*
	* Called when a dialog completes with an error
	* @param error the error received from the dialog
    */
    void facebookDialogFailed( string error )  {
        Debug.Log( "facebookDialogFailed: " + error );
    }


	/*
	* Called when a request is received by the app
	* @param request the request as an IDictionary
    */
    void facebookReceivedCustomRequest( object obj ) {
        Debug.Log( "facebookReceivedCustomRequest" );
    }


	/*
	* Called when a send request fails
	* @param error the error received from the send request
    */
    void facebookCustomRequestFailed( string error ) {
        Debug.Log( "facebookCustomRequestFailed failed: " + error );
    }
	
	
	/*
	* Called when the native composer posting completes
    */
    void facebookComposerCompletedEvent( bool didSucceed ) {
        // On the native composer path, only a successful post counts as a share and can earn the
        // reward.
        Debug.Log( "facebookComposerCompletedEvent did succeed: " + didSucceed );
        StopSpin();
        
        if(didSucceed)
			FacebookShareSucceeded();
    }
	
	/// <summary>
	/// Returns true if a session is already valid. Otherwise it starts a login with the same
	/// permission as the photo post and returns false, so the caller has to try again after login.
	/// </summary>
	public bool GetFBPostPermission()
	{
		if (FacebookAndroid.isSessionValid() == false)
		{
			string[] facebookPermissions = new string[] { "user_games_activity" };
			FacebookAndroid.loginWithRequestedPermissions( facebookPermissions );
			return false;
		}
		
		return true;
	}
		
	
	
	////////// TWITTER
	
	public void TryPostPictureToTwitter(byte[] texture, string text)
	{
		// Twitter shares always go through the Android flow.
		TryPostPictureToTwitterAndroid(texture, text);
	}
	
	/// <summary>
	/// Always returns false.
	/// </summary>
	public bool CanDoDirectTwitterImagePost(byte[] texture, string text)
	{
		return false;
		
	}
	private IEnumerator DelayedComposer()
	{
		Spin();
		Debug.Log("DelayedComposer running.");
		yield return new WaitForSeconds(0.4f);
		
	}
	
	private void PostPictureToTwitter()
	{
	}
	
	/// <summary>
	/// Hands off to DelayedContinuePosting through a coroutine.
	/// </summary>
	void loginSucceeded()
    {
        StartCoroutine(DelayedContinuePosting());
    }
	
	/// <summary>
	/// Waits 0.4 s, clears the busy flag, then calls PostPictureToTwitter.
	/// </summary>
	private IEnumerator DelayedContinuePosting()
	{
		yield return new WaitForSeconds(0.4f);
		StopSpin();
		Debug.Log("Successfully logged in to Twitter");       
		PostPictureToTwitter();
	}
	
	
	/*
	* Called once login fails or when the user cancels
	* @param error the error received from the login process
    */
    void loginFailed( string error )  {
        StopSpin();
        
        Debug.Log( "Twitter login failed: " + error );
    }


	/*
	* Called when the post is successful
    */
	void postSucceeded()  {
		TwitterShareSucceeded();
    }
	
	/// <summary>
	/// Twitter counterpart of FacebookShareSucceeded. It clears the busy state, pays the reward
	/// once, shows the matching alert and logs analytics.
	/// </summary>
	void TwitterShareSucceeded()
	{
		Google.analytics.logPageView("Social/TwitterPosted");
		Debug.Log("Successfully posted to Twitter");
        StopSpin();
		
		bool gotReward = DoSocialReward();
		if (gotReward)
			EtceteraAndroid.showAlert("Posted to Twitter", "You posted your photo to Twitter and received "+CREDITSREWARD_SOCIAL.ToString("N0")+" cash!", "OK");
		else
			EtceteraAndroid.showAlert("Posted to Twitter", "Your speed picture was posted to Twitter.", "OK");
        
		var tempDict = new Dictionary<string,string>();
        tempDict["track"] = Unlocks.GetCurrentSceneIdentifier();
		tempDict["car"] = MainMenuCarSpawner.selectedCarStat.title;
		tempDict["photoSpeed"] = ((int)Speedlight.flashedSpeed).ToString();
		
    	MINEVELAnalyticsLayer.TrackEvent("Game_Finish_Twitter_Posted", "track", Unlocks.GetCurrentSceneIdentifier());
		
		Google.analytics.logEvent("Other", "Social", "TwitterShared", "TwitterShared");
	}
	
	
    
	 /*
	* Called when the post fails for some reason other than the user canceling
	* @param error the error received from the post
    */
    void postFailed( string error )  {
        StopSpin();
        Debug.Log( "Twitter post failed: " + error );
    }

    
	/*
	* Called when the HomeTimeline fails
	* @param error the error message
    */
    void homeTimelineFailed( string error ) {
        Debug.Log( "Twitter HomeTimeline failed: " + error );
    }


	/*
	* Called when the home timeline is received
    */
    void homeTimelineReceived( ArrayList result ) {
		Debug.Log( "received home timeline with tweet count: " + result.Count );
    }

    /*
	* Called when twitter is initialized
    */
    void twitterInitializedEvent()
	{
		Debug.Log("twitterInitializedEvent");
    }


	/*
	* Called when the request fails for some reason other than the user canceling
	* @param error the error received from the tryAuthenticating request
    */
    void requestDidFailEvent( string error )  {
        Debug.Log( "requestDidFailEvent: " + error );
    }


	/*
	* Called when the request finishes. NOTE: the object can be null for some reason.
	* @param result object that could be string or IDictionary<string,object> containing the response
    */
    void requestDidFinishEvent( object result ) {
        if( result != null )  {
            Debug.Log( "requestDidFinishEvent: " + result.GetType().ToString() );
        }
        else
            Debug.Log( "twitterRequestDidFinishEvent with no data" );
    }


	/*
	* Called when the tweet sheet has been shown
	* IMPORTANT - iOS 5 can only tell you if the tweet sheet was displayed but not if the user posted or canceled
    */
    void tweetSheetCompletedEvent( bool didSucceed ) {
		Debug.Log( "tweetSheetCompletedEvent TSCE didSucceed: " + didSucceed );
		StopSpin();
		
		if(didSucceed)
			TwitterShareSucceeded();
	}

	/// <summary>
	/// Keeps the text and bytes so loginDidSucceedEvent can post after the login dialog. When
	/// already logged in it posts at once.
	/// </summary>
	public void TryPostPictureToTwitterAndroid(byte[] texture, string text)
	{ 	
		socialShareText = text;
		socialShareBytes = texture;
		
		if( !TwitterAndroid.isLoggedIn() )
			TwitterAndroid.showLoginDialog(); // Take posting action after login
		else
			DoTwitterAndroidPost();
		
		
	}
	/// <summary>
	/// Posts only when bytes are pending, then nulls them, so a second login or call does not post
	/// the same image again.
	/// </summary>
	void DoTwitterAndroidPost()
	{
		if (socialShareBytes != null)
		{
			TwitterAndroid.postUpdateWithImage(socialShareText, socialShareBytes);
		}
		socialShareBytes = null;
	}
	/*
	 * 
	 * TWITTER
	 * 
	 */
	
	/*
	* Called when a user is successfully authenticated with Twitter
    */
    void loginDidSucceedEvent( string username ) {
        Debug.Log( "loginDidSucceedEvent.  username: " + username );
        // Completes a post queued by TryPostPictureToTwitterAndroid; with no pending bytes,
        // DoTwitterAndroidPost does nothing.
        DoTwitterAndroidPost();
    } 


	/*
	* Called when an error occurs in the login process.  Parameter is the error.
    */
    void loginDidFailEvent( string error ) {
        Debug.Log( "loginDidFailEvent. error: " + error );
    }

    /*
	* Called when a Twitter request successfully returns. Always check Twitter backend response
	* to see if there are errors too!
    */
    void requestSucceededEvent( object response ) {
        Debug.Log( "requestSucceededEvent" );
        Prime31.Utils.logObject( response );

        // Any successful Twitter request runs the share-success path, which can pay the reward;
        // the pending bytes are cleared as well.
        TwitterShareSucceeded();
        socialShareBytes = null;
    }


	/*
	* Called when an error occurs with the request.  Parameter is the error.
    */
    void requestFailedEvent( string error ) {
        Debug.Log( "requestFailedEvent. error: " + error );
    }

	/// <summary>
	/// The key is the level number followed directly by the player id; for example, level 3 with id
	/// G:42 gives 3G:42. Needs challengedList, which Start creates.
	/// </summary>
	public static bool HasChallenged(int level, string playerID)
	{
		string key = level + string.Empty + playerID;
		return challengedList.ContainsKey(key);
	}
	
	/// <summary>
	/// Needs an authenticated local player; if there is none, it starts authentication and returns,
	/// so the caller must send again. The pair is recorded before the self check and the time
	/// check, so HasChallenged becomes true even when those checks stop the send.
	/// </summary>
	public static void SendGCChallenge(int level, string playerID)
	{		
		TrackData t = Unlocks.trackData[level];
		
		if (!GameCenterBinding.isPlayerAuthenticated())
		{
			GameCenterBinding.authenticateLocalPlayer ();
			return;
		}
		string key = level + string.Empty + playerID;
		
		if (!challengedList.ContainsKey(key))
			challengedList.Add(key, null);
		
		if (playerID == GameCenterBinding.playerIdentifier())
			return;
		// Best time for the track in seconds. A value under one second sends no challenge.
		float challengeTime = Unlocks.GetBestTimeForLevel(t);
		
		if (challengeTime < 1)
			return;
		
		// Analytics uses t.ID + 1, while the leaderboard category uses legacyHighscoreID + 1.
		MINEVELAnalyticsLayer.TrackEvent("GameCenter_ChallengeSent", "track", (t.ID + 1).ToString());
		Google.analytics.logEvent("Other", "GameCenter", "ChallengeSent", "track"+(t.legacyHighscoreID + 1));

		Debug.Log("Send challenge to "+playerID+"  for level "+level);

		string[] p = new string[1];
		p[0] = playerID;

		string challengeMessage = "I challenge you to beat my best time on the track " + Unlocks.trackData[level].title;
		
	
		// The score is in hundredths of a second, truncated; for example, 65.437 s becomes 6543.
		// localPlayerDidSelectChallengeEvent divides by 100 to reverse this.
		long time = (long)(Unlocks.GetBestTimeForLevel (t) * 100.0f);
		
		Debug.Log (time+" my fault? ");

		// The category is "track" plus legacyHighscoreID + 1, which is the format parsed back when
		// a challenge is accepted.
		GameCenterBinding.issueScoreChallenge(time, 0, "track"+(t.legacyHighscoreID + 1), p, challengeMessage );
	}
	
	/// <summary>
	/// Friends as score entries, filled by playerDataLoaded and given photos by textureLoaded.
	/// </summary>
	public List<Unlocks.ScoreEntry> gcFriendlist = new List<Unlocks.ScoreEntry>();
	
	/// <summary>
	/// Asks for friends only while the list is empty, so calls after a load do nothing.
	/// </summary>
	public void GetFriends()
	{
		if (gcFriendlist.Count <= 0)
			GameCenterBinding.retrieveFriends(true);
	}
	
	/// <summary>
	/// Replaces the whole list with one new entry per player, which drops any textures set on
	/// earlier entries.
	/// </summary>
	void playerDataLoaded(List<GameCenterPlayer> players)
	{
		gcFriendlist = new List<Unlocks.ScoreEntry>();
		foreach (GameCenterPlayer player in players)
		{			
			Unlocks.ScoreEntry entry = new Unlocks.ScoreEntry();
			entry.name = player.alias;
			entry.isFriend = player.isFriend;
			entry.playerID = player.playerId;
			entry.displayName = player.displayName;
			gcFriendlist.Add(entry);
		}
	}
	
	/// <summary>
	/// Turns the local path into a file URL and queues it behind any photo that is still
	/// converting.
	/// </summary>
	void profilePhotoLoaded(string path)
	{
		path = "file://" + path;
		StartCoroutine(ConvertPhotoQue(path));
	}
	
	/// <summary>
	/// URL of the photo being converted; empty means the slot is free. ConvertPhotoQue claims the
	/// slot and loads the photo, and textureLoaded or textureLoadFailed releases it, so only one
	/// photo is handled at a time.
	/// </summary>
	string covertingPhoto = string.Empty;
	IEnumerator ConvertPhotoQue(string path)
	{
		// Checks again each frame until the slot is free.
		while(covertingPhoto != string.Empty)
			yield return 0;
		
		covertingPhoto = path;
		WWW www = new WWW(path);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
			textureLoaded(www.texture);
		else
			textureLoadFailed(www.error);
	}
	/// <summary>
	/// Gives the texture to every friend whose player id appears in the current URL, then frees the
	/// slot for the next queued photo.
	/// </summary>
	public void textureLoaded(Texture2D texture)
	{
		Debug.Log("TExtureLoaded MINEVEL "+covertingPhoto);
		foreach (Unlocks.ScoreEntry f in gcFriendlist)
		{
			Debug.Log(covertingPhoto+" VS "+f.playerID);
			if (covertingPhoto.Contains(f.playerID))
			{
				f.texture = texture;
			}
		}
		
		covertingPhoto = string.Empty;
	}
	
	public void textureLoadFailed(string error)
	{		
		Debug.Log("MINEVEL textureloadfailed "+error);
		
		// Frees the slot on failure too, so queued photos do not wait forever.
		covertingPhoto = string.Empty;
	}
	
	/// <summary>
	/// Turns an accepted challenge into a track index and a target time, logs it, and moves the
	/// menu to car selection when the track is playable.
	/// </summary>
	public void localPlayerDidSelectChallengeEvent( GameCenterChallenge challenge )
	{
		Debug.Log("M2HSOcial localPlayerDidSelectChallengeEvent : "+challenge);
		
		// Category "track5" gives 5 - 1 = 4. A category without a number after "track" makes
		// int.Parse throw.
		challengeTrack0Format = int.Parse(challenge.score.category.Replace("track",string.Empty)) - 1;
		Debug.Log("challengeTrack0Format = "+challengeTrack0Format);
		
		// The value is in hundredths of a second: 6543 gives 65.43 s.
		challengeTime = challenge.score.value / 100f;
		
		// When the value is zero or less, the time is read from formattedValue instead, parsed as
		// a TimeSpan.
		if (challengeTime <= 0)
		{
			TimeSpan ts = TimeSpan.Parse( challenge.score.formattedValue );
			challengeTime = (float) ts.TotalSeconds;
		}
		
		Debug.Log("M2HSOcial Challenge: value="+challenge.score.value+"  chaltime="+challengeTime);
		var tempDict = new Dictionary<string,string>();
        tempDict["track"] = challenge.score.category;
		tempDict["time"] = challengeTime.ToString();
		
		MINEVELAnalyticsLayer.TrackEvent("GameCenter_ChallengeAccepted", tempDict);
		Google.analytics.logEvent("Other", "GameCenter", "ChallengeAccepted", challenge.score.category);

		
		// For a track that cannot be played, the index is reset to -1 so no challenge counts as
		// active.
		if (Unlocks.CanPlayTrack(challengeTrack0Format) == false)
		{
			challengeTrack0Format = -1;
			return;
		}
		
		// Without a main menu instance, only the static challenge values are set.
		if (MainMenu.SP != null)
		{
			MainMenu.skipToState = MainMenu.MainMenuState.selectCar;
			MainMenu.SP.SwitchState(MainMenu.MainMenuState.selectCar);
		}
		
	}

}
