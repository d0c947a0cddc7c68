/*
 * Drives the in-race NGUI interface, wiring HUD labels, pause and finish screens, options toggles
 * and on-screen driving buttons to game state held in other singletons. Awake sets the static SP
 * instance, restores saved options and strips widgets that belong to the other platform. Start
 * then waits two frames, and for settings to load, before applying tilt controls and filling medal
 * times. Button handlers pause through Time.timeScale, duck or restore AudioListener volume
 * through the shared orgVolume, and leave the scene through ShowLoadingScreen followed by a level
 * load. The finish sequence is driven from outside by calling the Finished_ methods and their
 * count-up coroutines in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NGUIhooks : MonoBehaviour
{
	/// <summary>
	/// Static, so it outlives this instance; Awake resets it to false each time a HUD is created.
	/// </summary>
	public static bool hadBestTimeAndGold;

	/// <summary>
	/// Each flag is true between a button's press message and its matching Off message; the OnClick
	/// handlers below are the only code here that sets them.
	/// </summary>
	public bool buttonPressedReverse;
	public bool buttonPressedBoost;
	public bool buttonPressedGas;
	public bool buttonPressedLeft;
	public bool buttonPressedRight;
	
	public UILabel		timeLabel;
	public UILabel		rewardLabel;
	public Transform	centerLabel;
	public Transform	textMessage;
	public UILabel		driftMessageText;
	public DriftMessageTween driftMessageTween;
	public UILabel	pickupMessageText;
	public PickupMessageTween pickupMessageTween;
	public UILabel	speedLabel;
	public UILabel	creditsLabel;
	public UIFilledSprite	nitroBar;
	public UIFilledSprite 	nitroBarLocked;
	public UISprite	flamesLeft;
	public UISprite	flamesRight;
	public UISprite Locator1;
	public UISprite Locator2;
	public UISprite LocatorGhost;	
	public UISprite wrongWay;
	public UIPanel	pauseScreen;
	public UIPanel	finishScreen;
	public UIPanel	JustFinished;
	public UIPanel	hudPanel;
	public UIPanel	buttonsPanel;
	public UITexture photoTexture;
	public UILabel	photoSpeedLabel;
	public UISprite	photoFlash;
	public UITexture loadingscreen;
	public UILabel	loadingLabel;
	public UITexture loadingLogo;
	public UISprite	Finished;
	public UITexture FinishedBG;
	public UISprite FinishedFlags;
	public UILabel FinishScreen_Time;
	public UILabel FinishScreen_CreditsEarned;
	public UILabel Label_CreditsNewEarned;
	public UILabel BronzeTime;
	public UILabel SilverTime;
	public UILabel GoldTime;
	public UILabel BronzeTime2;
	public UILabel SilverTime2;
	public UILabel GoldTime2;
	public UISprite bronzeMedal2;
	public UISprite silverMedal2;
	public UISprite goldMedal2;
	public UISprite bronzeMedal;
	public UISprite silverMedal;
	public UISprite goldMedal;
	public Transform[] fireWorksAnchors;
	public Transform fireWorksPrefab;
	public UILabel	FinishScreen_TotalCredits;
	public UILabel FinishScreen_BestTime;
	public UISprite FinishScreen_BestTimeIcon;
	public UISprite FinishScreen_MedalSprite;	
	public UISprite	OptionsSoundOFF;
	public UISprite OptionsTiltOFF;
	public UISprite OptionsMusicOFF;
	public UILabel AchievementText;
	public Transform AchievementTransform;
	public AudioClip ding;
	public AudioClip done;
	public AudioClip clickSound;
	public AudioClip switchSound;
	public AudioClip achievementSound;
	public AudioClip getMedalSound;
	public GameObject bottomLeftButtons;
	public GameObject finishScreen1Next;
	public GameObject finishScreen1Retry;
	public GameObject finishScreen2Garage;
	public GameObject finishScreen2Retry;
	public RenderTexture speedCamRenderTexture;
	static bool retina = false;

	/// <summary>
	/// Points at the most recently awoken instance, assigned first thing in Awake; Awake itself
	/// goes through it when zeroing the speed readout.
	/// </summary>
	public static NGUIhooks SP = null;
	/// <summary>
	/// The listener volume that PauseScreenBTN_Continue restores; it is captured on pause and
	/// overwritten by SoundToggle.
	/// </summary>
	private float orgVolume = 1.0f;

	void Awake()
	{
		SP = this;
		hadBestTimeAndGold = false;
		UICheckbox _checkBoxTilt = OptionsTiltOFF.transform.parent.GetComponent<UICheckbox>();
		// The saved tilt option is a string compared with "true", so a missing key reads as false.
		// Setting startsChecked as well as isChecked lets the value survive the checkbox's own
		// start-up.
		_checkBoxTilt.isChecked = _checkBoxTilt.startsChecked = PlayerPrefs.GetString("tiltControls", "false") == "true";
		UICheckbox _checkBoxMusic = OptionsMusicOFF.transform.parent.GetComponent<UICheckbox>();
		_checkBoxMusic.isChecked = _checkBoxMusic.startsChecked = GameSettings.musicSetting;
		// With tilt saved, the bottom-left driving button sprites are hidden at once, two frames
		// before Start applies the full tilt setting.
		if (_checkBoxTilt.startsChecked)
			foreach (UISprite sprite in bottomLeftButtons.GetComponentsInChildren<UISprite>())
				sprite.enabled = false;
		
		// Non-mobile players lose the mobile buttons and the tilt option, while mobile players
		// lose the music option instead. Destroy takes effect only at the end of the frame, so
		// these widgets still exist for the rest of Awake.
		if ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) == false)
		{
			Destroy(transform.FindChild("MobileButtons").gameObject);
			Destroy(OptionsTiltOFF.transform.parent.gameObject);
		}
		else
		{
			Destroy(OptionsMusicOFF.transform.parent.gameObject);
		}
		
		// The pause-screen button handled by A10ButtonClicked is kept only when this build check
		// passes.
		if (GameSettings.HWRBuildSettings.IsA10WithSPILAPI() == false)
			Destroy(transform.FindChild("PauseScreen/Button_EVTENIX").gameObject);
		
		Locator2.enabled = false;
		LocatorGhost.transform.localPosition = new Vector3(-5, -5, 0);
		// The pause, finish and just-finished panels start inactive and are switched on later by
		// MenuButtonClicked, ShowLoadingScreen or Finished_ShowFinish.
		pauseScreen.gameObject.SetActive(false);
		finishScreen.gameObject.SetActive(false);
		JustFinished.gameObject.SetActive(false);
		CheckRetina();
		SP.SetSpeed("0 KM/H");
		driftMessageTween = driftMessageText.GetComponent<DriftMessageTween>();
		// The share-reward text is cleared when not on mobile, or once the social reward has
		// already been granted.
		if (HWRUtils.IsMobile() == false || MINEVELSocialPlugins.GotSocialReward())
			DisableSocialShareText();
		
		if (HWRUtils.IsMobile() == false)
		{
			Destroy(finishScreen.transform.Find("Facebook").gameObject);
			Destroy(finishScreen.transform.Find("Twitter").gameObject);
		}
		
		// Opens the per-track timed analytics event. Both restart handlers and DelayedLoadMainMenu
		// close it under the same name.
		MINEVELAnalyticsLayer.TrackTimedEvent("Time_Game_" + Unlocks.GetCurrentSceneIdentifier());
	}
	
	public void DisableSocialShareText()
	{
		rewardLabel.text = string.Empty;
	}
	
	void SpawnFireWorks()
	{
		// Random.Range on ints excludes the upper bound, so only 0 or 1 out of 0–9 passes. That is
		// about one spawn in five calls, or roughly two per second at the 0.1 s repeat. The anchor
		// array must not be empty.
		if (Random.Range(0, 10) < 2)
			Instantiate(fireWorksPrefab, fireWorksAnchors[Random.Range(0, fireWorksAnchors.Length)].position, Quaternion.identity);
	}
	
	IEnumerator Start()
	{
		// The two frame yields let the non-mobile Destroy calls from Awake take effect.
		// OptionsTiltOFF then compares equal to null, and ControlsToggleSetTilt returns early.
		yield return 0;
		yield return 0;
		ControlsToggleSetTilt(PlayerPrefs.GetString("tiltControls", "false") == "true");

		// Polls once per frame until settings report loaded, since the medal times below are read
		// from track data.
		while (DaltavikAPI.SP.HasLoadedSettings() == false)
			yield return 0;
		
		TrackData track = Unlocks.GetCurrentTrack();
		BronzeTime2.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Bronze));
		SilverTime2.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Silver));
		GoldTime2.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Gold));
		// Medal enum values are compared by order, so a level holding gold lights all three
		// medals.
		bronzeMedal2.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Bronze;
		silverMedal2.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Silver;
		goldMedal2.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Gold;
	}
	
	void CheckRetina()
	{
	}
	
	public static bool IsRetina()
	{
		return retina;
	}
	
	void Twitter()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict["track"] = Unlocks.GetCurrentSceneIdentifier().ToString();
		dict["car"] = MainMenuCarSpawner.selectedCarStat.title;
		dict["photoSpeed"] = ((int)Speedlight.flashedSpeed).ToString();
		MINEVELAnalyticsLayer.TrackEvent("Game_Finish_Twitter_Pressed", "track", Unlocks.GetCurrentSceneIdentifier().ToString());
		Google.analytics.logPageView("Social/TwitterTry");
		string prettyString = ((int)Speedlight.flashedSpeed) + " km/h";
		byte[] bytes = GetSharePhotoBytes();
		int intSpeed = (int)Speedlight.flashedSpeed;
		
		string caption = "I got caught speeding at "+prettyString+"! #HWR";
		
		// Speed is truncated to int before this test. A reading of 100.9 becomes 100 and takes the
		// too-slow caption, while 101 takes the speeding one.
		if (intSpeed <= 100)
			caption = "I got caught driving too slow at "+prettyString+"! #HWR";

		MINEVELSocialPlugins.SP.TryPostPictureToTwitter(bytes, caption);
	}
	
	void Facebook()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		dict["track"] = Unlocks.GetCurrentSceneIdentifier().ToString();
		dict["car"] = MainMenuCarSpawner.selectedCarStat.title;
		dict["photoSpeed"] = ((int)Speedlight.flashedSpeed).ToString();
		MINEVELAnalyticsLayer.TrackEvent("Game_Finish_FB_Pressed", "track", Unlocks.GetCurrentSceneIdentifier().ToString());
		Google.analytics.logPageView("Social/FacebookTry");
		string prettyString = ((int)Speedlight.flashedSpeed) + " km/h";
		byte[] bytes = GetSharePhotoBytes();
		int intSpeed = (int)Speedlight.flashedSpeed;
		
		// Same captions as Twitter, without the hashtag.
		string caption = "I got caught speeding at "+prettyString+"!";
		if (intSpeed <= 100)
			caption = "I got caught driving too slow at "+prettyString+"!";

		MINEVELSocialPlugins.SP.TryPostPictureToFacebook(bytes, caption);
	}
	
	/// <summary>
	/// Copies the speed-camera photo from the render texture shown by photoTexture into a new RGB
	/// texture. It then stamps HWRIconSmallPhoto over the bottom-left corner and returns PNG bytes.
	/// The icon must be readable and no larger than the photo for GetPixels and SetPixels to
	/// succeed.
	/// </summary>
	private byte[] GetSharePhotoBytes()
	{
		RenderTexture tex = photoTexture.material.mainTexture as RenderTexture;

		// ReadPixels copies from whichever render texture is active, so the photo is made active
		// first and active is cleared afterward.
		RenderTexture.active = tex;
		Texture2D smallIndicatorTexture = new Texture2D(tex.width, tex.height, TextureFormat.RGB24, false);
		smallIndicatorTexture.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
		
		Color[] smallIcon = HWRIconSmallPhoto.GetPixels(0, 0, HWRIconSmallPhoto.width, HWRIconSmallPhoto.height);
		smallIndicatorTexture.SetPixels(0, 0,  HWRIconSmallPhoto.width, HWRIconSmallPhoto.height, smallIcon);
		
		smallIndicatorTexture.Apply();
		RenderTexture.active = null;
		
		byte[] png = smallIndicatorTexture.EncodeToPNG();
		// The temporary texture is destroyed once encoded, and only the byte array leaves this
		// method.
		Destroy(smallIndicatorTexture);
		return png;
	}
	
	public UnityEngine.Texture2D HWRIconSmallPhoto;
	
	/// <summary>
	/// Pausing is skipped after finishing, and when timeScale is already zero, so a second click
	/// while paused does nothing. The analytics event is still sent in both cases.
	/// </summary>
	public void MenuButtonClicked()
	{
		MINEVELAnalyticsLayer.TrackEvent("Game_Pause_Open", "track", Unlocks.GetCurrentSceneIdentifier());
		if (GameGUI.SP.HaveFinished()) return;
		if (Time.timeScale != 0)
		{
			SoundController.SP.SetPause(true);
			Screen.showCursor = true;
			audio.PlayOneShot(clickSound);
			GameGUI.SP.LockRotation(false);
			pauseScreen.gameObject.SetActive(true);
			pauseScreen.enabled = true;
			// The current volume is saved before ducking to 0.25 so Continue can restore it. A
			// listener already at 0 stays muted.
			orgVolume = AudioListener.volume;
			if(orgVolume > 0)
			{
				AudioListener.volume = 0.25f;
			}
			// A timeScale of zero freezes physics and scaled-time animation until
			// PauseScreenBTN_Continue sets it back to 1.
			Time.timeScale = 0;
		}
	}
	
	void PauseScreenBTN_Continue()
	{
		SoundController.SP.SetPause(false);
		audio.PlayOneShot(clickSound);
		GameGUI.SP.LockRotation(true);
		Time.timeScale = 1;
		pauseScreen.enabled = false;
		pauseScreen.gameObject.SetActive(false);
		// A listener left at 0, as SoundToggle does when sound is switched off while paused, stays
		// silent. Otherwise the saved orgVolume comes back.
		if(AudioListener.volume != 0)
		{
			AudioListener.volume = orgVolume;
		}
		// The cursor stays visible in the web player.
		if (!Application.isWebPlayer)
			Screen.showCursor = false;
	}
	
	void FinishScreenBTN_Restart()
	{
		MINEVELAnalyticsLayer.EndTimedEvent("Time_Game_" + Unlocks.GetCurrentSceneIdentifier());
		MINEVELAnalyticsLayer.TrackEvent("Finish_Pause_RestartButton", "track", Unlocks.GetCurrentSceneIdentifier());
		audio.PlayOneShot(clickSound);
		// The loading overlay is shown first, then the current scene index is reloaded.
		ShowLoadingScreen(true);
		Application.LoadLevel(Application.loadedLevel);
	}
	/// <summary>
	/// Same as FinishScreenBTN_Restart apart from the analytics event name.
	/// </summary>
	void PauseScreenBTN_Restart()
	{
		MINEVELAnalyticsLayer.EndTimedEvent("Time_Game_" + Unlocks.GetCurrentSceneIdentifier());
		MINEVELAnalyticsLayer.TrackEvent("Game_Pause_RestartButton", "track", Unlocks.GetCurrentSceneIdentifier());
		audio.PlayOneShot(clickSound);
		ShowLoadingScreen(true);
		Application.LoadLevel(Application.loadedLevel);
	}
	
	void PauseScreenBTN_Quit()
	{
		audio.PlayOneShot(clickSound);
		// Muting the listener here means no game audio plays while the main menu loads.
		AudioListener.volume = 0;
		ShowLoadingScreen(false);
		StartCoroutine(DelayedLoadMainMenu());
	}
	
	/// <summary>
	/// Ends the timed event, then waits one frame so the overlay set up by ShowLoadingScreen can
	/// draw before scene index 1 loads.
	/// </summary>
	IEnumerator DelayedLoadMainMenu()
	{
		MINEVELAnalyticsLayer.EndTimedEvent("Time_Game_" + Unlocks.GetCurrentSceneIdentifier());
		yield return 0;
		Application.LoadLevel(1);
	}
	
	void FinishScreenBTN_TrackSelectNext()
	{
		MINEVELAnalyticsLayer.TrackEvent("Game_Finish_ContinueButton", "track", Unlocks.GetCurrentSceneIdentifier());
		ShowLoadingScreen(false);
		audio.PlayOneShot(clickSound);
		// Setting the static MainMenu.skipToState before loading carries the target menu state
		// across the scene change. FinishScreenBTN_Garage sets the same state.
		MainMenu.skipToState = MainMenu.MainMenuState.selectCar;
		StartCoroutine(DelayedLoadMainMenu());
	}

	void FinishScreenBTN_Garage()
	{
		MINEVELAnalyticsLayer.TrackEvent("Game_Finish_ContinueButton", "track", Unlocks.GetCurrentSceneIdentifier());
		ShowLoadingScreen(false);
		audio.PlayOneShot(clickSound);
		MainMenu.skipToState = MainMenu.MainMenuState.selectCar;
		StartCoroutine(DelayedLoadMainMenu());
	}
	
	void A10ButtonClicked()
	{
		audio.PlayOneShot(clickSound);
		HWRUtils.FriendlyOpenURL("http://www.games-portal.example/");
	}

	
	public void SetTime(string txt)
	{
		timeLabel.text = txt;
	}
	
	public void SetSpeed(string txt)
	{
		speedLabel.text = txt;
	}
	
	public void SetCredits(int credits)
	{
		creditsLabel.text = credits.ToString();
	}
	
	/// <summary>
	/// Clamps max to 1–9 and inverts it into a locked count. A count of one maps to a width of 9,
	/// and a larger count to 9 plus 13 per unit, divided by 223. Example: max 1 gives 8 locked, so
	/// 9 + 104 = 113 and a fill of about 0.51. Max 8 gives 1 locked and 9/223 ≈ 0.04, while max 9
	/// leaves the locked bar empty.
	/// </summary>
	public void SetMaxNitro(int max)
	{
		max = Mathf.Clamp(max, 1, 9);
		max = 9-max;
		
		int spriteWidth = 0;
		
		if (max == 1)
			spriteWidth = 9;
		else if (max > 1)
		{
			spriteWidth = 9 + (max)*13;
		}
		
		nitroBarLocked.fillAmount = (spriteWidth/223.0f);
	}
	
	public void SetNitroBar(float amount)
	{
		nitroBar.fillAmount = amount;
	}
	
	public void EnableFlames(bool enable)
	{
		if (enable)
		{
			flamesLeft.enabled = true;
			flamesRight.enabled = true;
		}
		else
		{
			flamesLeft.enabled = false;
			flamesRight.enabled = false;
		}
	}

	/// <summary>
	/// Turning sound on sets the listener to the same 0.25 ducked level as the pause screen and
	/// stores the music volume setting as orgVolume for Continue to restore; turning it off zeroes
	/// both. On non-mobile the music checkbox follows: it is forced off when muted, otherwise set
	/// back to the saved music setting.
	/// </summary>
	void SoundToggle(bool val)
	{
		audio.PlayOneShot(switchSound);
		orgVolume = val ? GameSettings.MUSIC_VOLUME : 0;
		AudioListener.volume = val ? 0.25f : 0;
		OptionsSoundOFF.enabled = val == false;
		if((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) == false)
		{
			UICheckbox CB = OptionsMusicOFF.transform.parent.GetComponent<UICheckbox>();
			if(AudioListener.volume <= 0)
			{
				CB.isChecked = false;
			}
			else
			{
				CB.isChecked = GameSettings.musicSetting;
			}
		}
	}
	
	/// <summary>
	/// While the listener is muted, the music checkbox is forced off, the OFF sprite is shown, and
	/// nothing else changes. Otherwise the setting is stored and the root AudioSource started or
	/// stopped only once GameGUI reports the race has started. Before that, only the sprite changes
	/// and the switch sound plays.
	/// </summary>
	void MusicToggle(bool val)
	{
		if(AudioListener.volume <= 0){
			UICheckbox CB = OptionsMusicOFF.transform.parent.GetComponent<UICheckbox>();
			CB.isChecked = false;
			OptionsMusicOFF.enabled = true;
			return;
		}
		OptionsMusicOFF.enabled = val == false;
		audio.PlayOneShot(switchSound);
		if(GameGUI.SP.raceStarted){
			GameSettings.musicSetting = val;
			AudioSource audioSource = transform.root.GetComponent<AudioSource>();
			if(val){
				audioSource.Play();
			}else{
				audioSource.Stop();
			}
		}
	}
	
	/// <summary>
	/// Returns early when the tilt widget is gone, as after the non-mobile Destroy in Awake.
	/// Otherwise it saves the choice, flips CarInput between tilt and button controls, and shows or
	/// hides the bottom-left buttons and their sprites.
	/// </summary>
	void ControlsToggleSetTilt(bool val)
	{
		if (OptionsTiltOFF == null)
			return;
		
		MINEVELAnalyticsLayer.TrackEvent("SetTiltControls", "SetTilt", val.ToString());
		// The switch sound plays only after three seconds of level time, so the automatic call
		// from Start stays silent.
		if (Time.timeSinceLevelLoad > 3) audio.PlayOneShot(switchSound);
		OptionsTiltOFF.enabled = val == false;
		CarInput.SP.useButtonControls = val == false;
		PlayerPrefs.SetString("tiltControls", val ? "true" : "false");
		bottomLeftButtons.SetActive(!val);
		
		foreach (UISprite sprite in bottomLeftButtons.GetComponentsInChildren<UISprite>())
			sprite.enabled = val == false;
	}
	
	public void SetWrongWay(bool enable)
	{	
		wrongWay.enabled = enable;
	}
	
	public void SetCenterText(string txt)
	{
		if (GameGUI.SP.HaveFinished()) return;
		// Each call makes a fresh copy of the textMessage prefab parented to the centre anchor, so
		// several messages can coexist; none are made after finishing.
		Transform t = (Transform)Instantiate(textMessage, centerLabel.position, centerLabel.rotation);
		t.parent = centerLabel;
		t.GetComponent<UILabel>().text = txt;
	}
	
	public void Finished_ShowFinish()
	{
		JustFinished.gameObject.SetActive(true);
		JustFinished.enabled = true;
		// SpawnFireWorks repeats every 0.1 s with no delay until StopFireWorks cancels it.
		InvokeRepeating("SpawnFireWorks", 0, 0.1f);
		
		Finished.enabled = true;
		PopIn(Finished.gameObject);
	}
	

	public void Finished_ShowFinishBG()
	{
		// Alpha is zeroed first so the tween to opaque white fades the background in over 0.3 s.
		FinishedBG.alpha = 0.0f;
		FinishedBG.enabled = true;
		TweenColor.Begin(FinishedBG.gameObject, 0.3f, Color.white);
	}
	
	public void Finished_ShowFinishFlags()
	{
		FinishedFlags.enabled = true;
		PopIn(FinishedFlags.gameObject);
	}
	
	public void Finished_ShowBestTime()
	{
		FinishScreen_BestTime.enabled = true;
		FinishScreen_BestTimeIcon.enabled = true;
	}
	
	public void Finished_SetTime(string time)
	{		
		FinishScreen_Time.text = time;
		audio.PlayOneShot(done);
	}
	public void StopFireWorks()
	{
		CancelInvoke("SpawnFireWorks");
	}
	/// <summary>
	/// Fills the first medal row from saved progress and hides the large medal sprite until
	/// Finished_ShowMedal reveals it.
	/// </summary>
	public void SetMedalTimes()
	{
		TrackData track = Unlocks.GetCurrentTrack();
		bronzeMedal.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Bronze;
		silverMedal.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Silver;
		goldMedal.enabled = Unlocks.GetMedalForLevel(track.ID) >= Unlocks.Medals.Gold;
		BronzeTime.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Bronze));
		SilverTime.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Silver));
		GoldTime.text = GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Gold));
		FinishScreen_MedalSprite.enabled = false;
	}
	
	/// <summary>
	/// Returns the count-up enumerator without starting it, so the caller must run it, for example
	/// by yielding StartCoroutine on it. Finished_SetTotalCredits starts its own instead.
	/// </summary>
	public IEnumerator Finished_SetCredits(int credits)
	{
		return CountUp(FinishScreen_CreditsEarned, credits);
	}
	
	public void Finished_SetTotalCredits(int credits)
	{
		StartCoroutine(CountUp(FinishScreen_TotalCredits, credits));
	}
	
	/// <summary>
	/// Yields until the speed count-up finishes, so a caller yielding on this waits for the whole
	/// animation.
	/// </summary>
	public IEnumerator Finished_SetSpeedScore(float speed)
	{
		yield return StartCoroutine(CountUpSpeedLight(photoSpeedLabel, speed)); 
	}
	
	/// <summary>
	/// Any value other than Bronze or Silver shows gold. Silver and gold raise the AudioSource
	/// pitch to 1.1 and 1.2 before the medal sound plays.
	/// </summary>
	public void Finished_ShowMedal(Unlocks.Medals medal, Unlocks.Medals prevMedal)
	{
		FinishScreen_MedalSprite.enabled = true;
		if (medal == Unlocks.Medals.Bronze)
		{
			FinishScreen_MedalSprite.spriteName = "medal_bronze";
		}
		else if (medal == Unlocks.Medals.Silver)
		{
			FinishScreen_MedalSprite.spriteName = "medal_silver";
			audio.pitch = 1.1f;
		}
		else
		{
			FinishScreen_MedalSprite.spriteName = "medal_gold";
			audio.pitch = 1.2f;
		}
		
		audio.PlayOneShot(getMedalSound);
		PopIn(FinishScreen_MedalSprite.gameObject);
		// A row medal pops in only when it is newer than prevMedal. For example, Silver after a
		// previous Bronze pops silver, while Silver after a previous Gold pops nothing.
		if (medal == Unlocks.Medals.Bronze && prevMedal < Unlocks.Medals.Bronze)
		{
			PopIn(bronzeMedal.gameObject);
			bronzeMedal.enabled = true;
		}
		else if (medal == Unlocks.Medals.Silver && prevMedal < Unlocks.Medals.Silver)
		{
			PopIn(silverMedal.gameObject);
			silverMedal.enabled = true;
		}
		else if (medal == Unlocks.Medals.Gold && prevMedal < Unlocks.Medals.Gold)
		{
			goldMedal.enabled = true;
			PopIn(goldMedal.gameObject);
		}
		FinishScreen_MedalSprite.enabled = true;
	}
	
	public void ShowAchievment(string txt)
	{
		audio.PlayOneShot(achievementSound);
		// Stopping by name works because the routine is also started by name, so a new achievement
		// restarts the slide instead of stacking a second one.
		StopCoroutine("AchievementRoutine");
		StartCoroutine("AchievementRoutine", txt);
	}
	
	/// <summary>
	/// Slides the banner from y -125 to the origin over 0.5 s, holds it for three seconds, then
	/// slides it back down.
	/// </summary>
	IEnumerator AchievementRoutine(string text)
	{
		AchievementText.text = text;
		AchievementTransform.localPosition = new Vector3(0, -125, 0);
		TweenPosition.Begin(AchievementTransform.gameObject, 0.5f, Vector3.zero).method = UITweener.Method.EaseOut;
		yield return new WaitForSeconds(3.0f);
		TweenPosition.Begin(AchievementTransform.gameObject, 0.5f, new Vector3(0, -125, 0)).method = UITweener.Method.EaseIn;
	}
	
	void OnClickLeftButton() {buttonPressedLeft = true;}
	void OnClickLeftButtonOff(){buttonPressedLeft = false;}
	void OnClickRightButton(){buttonPressedRight = true;}
	void OnClickRightButtonOff(){buttonPressedRight = false;}
	void OnClickReverseButton(){buttonPressedReverse = true;}
	void OnClickReverseButtonOff(){buttonPressedReverse = false;}
	void OnClickBoost(){buttonPressedBoost = true;}
	void OnClickBoostOff(){buttonPressedBoost = false;}

	/// <summary>
	/// Reuses the pause panel as the loading overlay, with fog, the HUD and the button panel turned
	/// off. The label reads Restarting... only on restart and otherwise keeps its existing text.
	/// buttonsPanel may be null.
	/// </summary>
	void ShowLoadingScreen(bool restart)
	{
		RenderSettings.fog = false;
		hudPanel.enabled = false;
		if (buttonsPanel != null)
			buttonsPanel.enabled = false;
		pauseScreen.gameObject.SetActive(true);
		pauseScreen.enabled = true;
		if(restart) loadingLabel.text = "Restarting...";
		loadingLabel.enabled = true;
		loadingscreen.enabled = true;
		loadingLogo.enabled = true;
	}

	void OnClickGasButton(){buttonPressedGas = true;}

	void ResetCar()
	{
		// Respawning is ignored while the pause panel is enabled, which includes the loading
		// overlay.
		if(!pauseScreen.enabled)
		{
			MINEVELAnalyticsLayer.TrackEvent("Game_reset_car_button", "track", Unlocks.GetCurrentSceneIdentifier());
			PlayerCar.SP.RespawnCar();
		}
	}
	
	public void ChangeCamera()
	{
		MINEVELAnalyticsLayer.TrackEvent("Game_reset_camera_button", "track", Unlocks.GetCurrentSceneIdentifier());
		// Passes the opposite of CarCamera's current enabled state.
		CarCamera.SP.SwitchCamera(CarCamera.SP.enabled == false);
	}

	void OnClickGasButtonOff(){buttonPressedGas = false;}

	/// <summary>
	/// Uses the object's current scale as the tween target, so the object must be at full scale
	/// when called; a call made mid-tween would take the partial scale as its target.
	/// </summary>
	void PopIn(GameObject go)
	{
		Vector3 realScale = go.transform.localScale;
		go.transform.localScale = Vector3.zero;
		TweenScale.Begin(go, 0.8f, realScale).method = UITweener.Method.EaseOut;
	}	
	
	
	/// <summary>
	/// Counts from the number already in the label, with commas stripped and empty read as 0, up to
	/// amount. Each 0.03 s step adds a thirtieth of the gap plus 0–9, with a ding on about half the
	/// steps. Example: label "1,200" and amount 1500 give a gap of 300, steps of 10 to 19, and
	/// "+300" shown since the start is above 0. If amount is not above the start, the label jumps
	/// straight to it.
	/// </summary>
	IEnumerator CountUp(UILabel label, int amount)
	{
		
		if (label.text == string.Empty)
			label.text = "0";
			
		string value = label.text.Replace(",", string.Empty);
		int curAmount = int.Parse(value, System.Globalization.NumberStyles.AllowThousands);
		int interval = (amount - curAmount)/30;
		if (curAmount > 0)
			Label_CreditsNewEarned.text = "+" + (amount-curAmount).ToString("N0");
		
		while (curAmount < amount)
		{
			curAmount += interval + Random.Range(0, 10);
			// Overshoot is capped so the last step lands exactly on amount.
			if (curAmount > amount) curAmount = amount;
			label.text = curAmount.ToString("N0");
			
			if (Random.Range(0, 2) == 0)
				audio.PlayOneShot(ding);
			
			yield return new WaitForSeconds(0.03f);
		}
		label.text = amount.ToString("N0");
		
		Label_CreditsNewEarned.text = string.Empty;
		audio.PlayOneShot(done);
	}
	
	/// <summary>
	/// Counts from 0 in steps of amount/100, truncated, plus 0–9. For example, 250.7 gives steps of
	/// 2 to 11, capped at 250.7.
	/// </summary>
	IEnumerator CountUpSpeedLight(UILabel label, float amount)
	{
		float curAmount = 0;
		int interval = (int)amount/100;
		
		
		while (curAmount < amount)
		{
			curAmount += interval + Random.Range(0, 10);
			if (curAmount > amount) curAmount = amount;
			label.text = curAmount + " KM/H";
			
			yield return new WaitForSeconds(0.03f);
		}
		label.text = amount +" KM/H";
	}
	
	
	public void SetFinishButtons(bool unlockedNextLevel)
	{
		unlockedNextLevel=true;
		// The Next/Retry pair follows the flag and the Garage/Retry pair its opposite, so only one
		// pair is active at a time.
		finishScreen1Next.SetActive(unlockedNextLevel);
		finishScreen1Retry.SetActive(unlockedNextLevel);
		finishScreen2Garage.SetActive(!unlockedNextLevel);
		finishScreen2Retry.SetActive(!unlockedNextLevel);
	}
}
