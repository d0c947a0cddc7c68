/*
 * Runs one race from load to results. Awake freezes time and records an FPS baseline, Start waits
 * for input setup and loads music and minimap anchors, and StartRace unfreezes time and chains
 * CountdownStart and RaceStart through delayed Invoke calls. During the race, Update derives the
 * clock from raceStart minus the accumulated timeBonus, and UpdateMap moves the minimap sprites
 * ten times a second. Finished runs once per race: it fixes the submitted time, compares medals
 * with the previous ones, and starts FinishedRoutine, which saves credits before replaying them
 * step by step on the results screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameGUI : MonoBehaviour {
	
	public static GameGUI SP;
	
	public float boostMax = 48.0f;
	
	CarCamera carCam;
	
	public float raceTime;
	public bool raceStarted;
	bool raceFinished;
	/// <summary>
	/// Time.time when RaceStart ran; both raceTime and submittedTime are measured from it.
	/// </summary>
	float raceStart;
	/// <summary>
	/// Seconds added by AddTimeBonus and subtracted from elapsed time, so a 60 s run with a 2 s
	/// bonus counts as 58 s.
	/// </summary>
	float timeBonus;
	int bonusCredits;
	
	public float boostLeft;
	
	public AudioClip checkpointSound;
	public AudioClip cheerSound;
	public AudioSource introSource;
	
	public float timeBeforeCountdown = 1.0f;
	
	/// <summary>
	/// Written by Finished before FinishedRoutine starts; previousMedal is the medal held before
	/// this run was submitted.
	/// </summary>
	Unlocks.Medals unlockedMedal;
	Unlocks.Medals previousMedal;
	
	float submittedTime;
	float lastBestTime;
	
	string timeString = string.Empty;
	
	/// <summary>
	/// Two UI anchors and the two world points they stand for, which together define the linear
	/// world-to-minimap mapping in SetMapLocator.
	/// </summary>
	private Vector3 Locator1ScreenPos;
	private Vector3 Locator2ScreenPos;
	private Vector3 Locator1WorldPos;
	private Vector3 Locator2WorldPos;
	
	void Awake(){
		// Baseline for the frame-rate averages taken in RaceStart and ReportFPS;
		// realtimeSinceStartup keeps counting while timeScale is zero.
		FPSCounter_frame1 = Time.frameCount;
		FPSCounter_time1 = Time.realtimeSinceStartup;
		
		SP = this;
		AudioListener.volume = (PlayerPrefs.GetString("gameVolume","true") == "true" ? GameSettings.MUSIC_VOLUME : 0);
		
		carCam = GetComponent("CarCamera") as CarCamera;
		// Freezes scaled time, so nothing moves and no Invoke fires until StartRace sets timeScale
		// back to 1.
		Time.timeScale = 0;
		
		timeString = FormatedTimeString(0);
		
		MINEVELChartboost.PollChartBoost(MINEVELChartboost.ChartBoostLocation.BeginGame);
	} // Awake
	
	// Setup camera from script for beginning of the race
	public void SetCameraStart() {
		// if it's reverse mode we'll have to do some transforms in order to actually get reversed!
		if (GameSettings.reverseMode) 
		{
			Transform camT = transform.parent;
			
			camT.localEulerAngles += new Vector3(0, 180, 0);
			// this fixes the position so we can use the same local positions as normal mode.
			camT.position -=  camT.forward * 10;
		}
		
		// set the follow cam in position
		transform.parent.position = PlayerCar.SP.transform.TransformPoint(new Vector3(-0.001f, 2.52f, -4.595f));
		transform.parent.localEulerAngles = new Vector3(7.55f, PlayerCar.SP.transform.localEulerAngles.y, 0);
	}
	
	IEnumerator Start(){
		PerformanceSettings.Init();
		
		while(!CarInput.SP.didSetup) yield return 0;
		
		Google.analytics.logPageView( 
			(Unlocks.GetCurrentTrack().legacyHighscoreID + 1) + "_" + Unlocks.GetCurrentSceneIdentifier()
		);
		
		// In a tutorial the race stays frozen here until StartRace is called.
		if(!Tutorial.DoingTutorial())
			StartRace();
		
		
		
		UISprite Locator1 = NGUIhooks.SP.Locator1;
		UISprite Locator2 = NGUIhooks.SP.Locator2;
		Locator1ScreenPos = Locator1.transform.localPosition;
		Locator2ScreenPos = Locator2.transform.localPosition;
		// If the anchors are missing, a 300 by 300 square from the world origin is used so the
		// minimap can still place markers.
		if(GameObject.Find("WorldPosForLocator1") && GameObject.Find("WorldPosForLocator2")){
			Locator1WorldPos = GameObject.Find("WorldPosForLocator1").transform.position;
			Locator2WorldPos = GameObject.Find("WorldPosForLocator2").transform.position;
		}else{
			Debug.LogWarning("No minimap locators found!");
			Locator1WorldPos = new Vector3(0,0,0);
			Locator2WorldPos = new Vector3(300,0,300);
		}
		
		// Must be assigned before UpdateMap starts repeating below, because SetMapLocator reads it
		// on every call.
		PlayerVehicle = GameObject.FindGameObjectWithTag("Player").transform;
		
		//background audioStart
		int ra = UnityEngine.Random.Range(1, 8);
		// Integer Random.Range excludes the upper bound, so ra is 1 to 7 and the loop and intro
		// clips share the same number.
		string loop = "Loop 0" + ra;
		
		//intro audio
		string intro = "Intro 0" + ra;
		
		transform.parent.audio.clip = (AudioClip)Resources.Load(loop, typeof(AudioClip));
		introSource.clip = (AudioClip)Resources.Load(intro, typeof(AudioClip));
		
		transform.parent.audio.volume = 1.0f;

		// report that we should store this as the "last played scene"
		GameSettings.LoadedLevel();
		// The loop stays silent until StopIntroSource plays it after the intro.
		transform.parent.audio.Stop();
		
		Resources.UnloadUnusedAssets();
		LockRotation(true);
		
		// Repeats every 0.1 s of scaled time, so the markers do not move while timeScale is zero.
		InvokeRepeating("UpdateMap",0.0f,0.1f);
	} // Start
	
	private Transform PlayerVehicle;
	private Transform GhostVehicle;
	
	public void SetGhostCar(Transform target){
		GhostVehicle = target;
	}
	public bool HaveFinished(){
		return raceFinished;
	}
	
	
	// call this if you want to lock screen orientation from script
	public void LockRotation(bool lockScreen)
	{
		if(lockScreen)
		{
			if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
			{
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight){
				Screen.orientation = ScreenOrientation.LandscapeRight;
			}
		} else {
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}
	
	/// <summary>
	/// Runs timeBeforeCountdown seconds after StartRace, and RaceStart follows 3 s later, so with
	/// the default of 1 s the race begins 4 s after StartRace.
	/// </summary>
	void CountdownStart() {
		CountdownHUD.SP.CountdownAnimation();
		Invoke("RaceStart", 3.0f);
	}
	
	private int FPSCounter_frame1;
	private float FPSCounter_time1;
	void ReportFPS(){
		
		float myfps = (Time.frameCount - FPSCounter_frame1) / (Time.realtimeSinceStartup - FPSCounter_time1);
		Dictionary<string, string> reportParams = new Dictionary<string, string>();
		reportParams["Track" + (Application.loadedLevel -1) + "AverageOverFirst30Sec"] = ((int)myfps).ToString();
		
		reportParams["deviceModel"] = SystemInfo.deviceModel.ToString();
		reportParams["deviceType"] = SystemInfo.deviceType.ToString();
		reportParams["systemMemorySize"] = SystemInfo.systemMemorySize.ToString();
		reportParams["graphicsMemorySize"] = SystemInfo.graphicsMemorySize.ToString();
		MINEVELAnalyticsLayer.TrackEvent("Performance", reportParams);
	}
	
	
	void RaceStart() {
		// this is called so we know if/when framerate drops
		Invoke("ReportFPS",30.0f);
		
		float myfps = (Time.frameCount - FPSCounter_frame1) / (Time.realtimeSinceStartup - FPSCounter_time1);
		// Tunes physics with the since-Awake average, truncated to an int, before the car can
		// move.
		PerformanceSettings.AdjustPhysicsBasedOnFPS((int)myfps);
		
		Debug.Log(Time.time + " RaceStart myFPS=" + myfps + " frame=" + Time.frameCount + " avgsmooth=" + 1.0f / Time.smoothDeltaTime + " avg" + 1.0f / Time.deltaTime);
		
		if(GameSettings.musicSetting){
			introSource.Play();
		}
		// Scheduled regardless of the music setting, so StopIntroSource still removes the intro
		// source and starts the loop.
		Invoke("StopIntroSource" , introSource.clip.length);
		
		GetComponent<CarCamera>().enabled = true;
		raceStart = Time.time;
		
		timeBonus = 0;
		bonusCredits = 0;
		
		raceStarted = true;
		
		PlayerCar.SP.RaceStarted();
		RecordCar.SP.SetupGhostCar();
		
		NGUIhooks.SP.SetCredits(bonusCredits);
	}
	
	void StopIntroSource(){
		if(introSource.isPlaying) introSource.Stop();
		Destroy(introSource);
		if(GameSettings.musicSetting){
			transform.parent.audio.Play();
		}
	}
	
	// called when finished
	public void Finished() {
		// Repeated finish triggers return here, so medals, credits and analytics are recorded once
		// per race.
		if (raceFinished) {
			return;
		}
		
		Screen.showCursor = true;
		
		// reset to player car.
		if (CarCamera.SP.enabled == false) {
			// Switches back if the car camera was turned off, so the finish is seen from the
			// player car.
			NGUIhooks.SP.ChangeCamera();
		}
		
		audio.PlayOneShot(cheerSound);
		
		if(NGUIhooks.SP.buttonsPanel != null){
			NGUIhooks.SP.buttonsPanel.enabled = false;
		}
		NGUIhooks.SP.hudPanel.enabled = false;
		
		NGUIhooks.SP.SetCenterText(string.Empty);
		NGUIhooks.SP.SetMedalTimes();
		
		Car.SP.DidFinish();
		
		raceFinished = true;
		// Save stats
		submittedTime = Time.time - raceStart - timeBonus;
		
		TrackData trackData = Unlocks.GetCurrentTrack();
		
		// Best time and medal are read before SubmitNewTime, so they describe the record this run
		// is compared against rather than including it.
		lastBestTime = Unlocks.GetBestTimeForLevel(trackData);
		
		previousMedal = Unlocks.GetMedalForLevel(trackData.ID);
		unlockedMedal = Unlocks.SubmitNewTime(trackData.ID, submittedTime);
		
		// if we got a new medal, show the view next track popup.
		if(previousMedal == Unlocks.Medals.None && unlockedMedal >= Unlocks.Medals.Bronze){
			// True only when the track had no medal before and now has Bronze or better.
			MainMenu.viewNextTrack = true;
		}else MainMenu.viewNextTrack = false;
		
		
		// A best time of -1 counts as no earlier time; the inner check reads the medal stored
		// after submission, so a new record on a gold track sets the flag.
		if(lastBestTime == -1.0f || lastBestTime > submittedTime)
		if(Unlocks.GetMedalForLevel(trackData.ID) == Unlocks.Medals.Gold) {
			NGUIhooks.hadBestTimeAndGold = true;
		}
		
		// Runs until its first wait right away, reading submittedTime, lastBestTime and both
		// medals set above.
		StartCoroutine(FinishedRoutine());
		
		// Analytics
		Dictionary<string, string> reportParams = new Dictionary<string, string>();
		reportParams["track"] = Unlocks.GetCurrentSceneIdentifier();
		reportParams["time"] = submittedTime.ToString();
		reportParams["car"] = MainMenuCarSpawner.selectedCarStat.title;
		reportParams["medal"] = unlockedMedal.ToString();
		reportParams["car_nitro"] = MainMenuCarSpawner.selectedCarStat.minNitro.ToString();
		reportParams["car_speed"] = MainMenuCarSpawner.selectedCarStat.minTopspeed.ToString();
		reportParams["car_acceleration"] = MainMenuCarSpawner.selectedCarStat.minAccel.ToString();
		reportParams["car_handling"] = MainMenuCarSpawner.selectedCarStat.minHandling.ToString();
		reportParams["credits_AirDriftPickup"] = bonusCredits.ToString();
		
		MINEVELAnalyticsLayer.TrackEvent("Game_Track_finish",reportParams);
		
		EndGameStats();
	}
	
	public int coinsCollected;
	public int nitroCollected;
	public int nitroUsedTouches;
	public float nitroTimeUsed;
	
	
	IEnumerator FinishedRoutine() {
		TrackData track = Unlocks.GetCurrentTrack();
		bool canDoNextLevel = false;
		// Next level is offered only when this track has a medal and its ID is below the last
		// available index, so the final track never offers it.
		if(Unlocks.GetMedalForLevel(track.ID) != Unlocks.Medals.None && track.ID < Unlocks.GetTotalAvailableTracks() -1)
			canDoNextLevel = true;
		
		transform.parent.audio.Stop();
		
		// store the earned credits right away, before the finish animation
		int newCredits = bonusCredits;
		newCredits += (int)Speedlight.flashedSpeed;
		int earnedMedalCredits = 0;
		if(unlockedMedal != Unlocks.Medals.None)
			earnedMedalCredits += Unlocks.GetTotalCreditsForMEdalAndLevel(track.ID, unlockedMedal, previousMedal);
		newCredits += earnedMedalCredits;
		
		int playerCredits = PlayerPrefs.GetInt("PlayerCredits", 0);
		playerCredits += newCredits;
		PlayerPrefs.SetInt("PlayerCredits", playerCredits);
		
		NGUIhooks.SP.Finished_ShowFinishBG();
		yield return new WaitForSeconds(0.2f);
	
		NGUIhooks.SP.Finished_ShowFinish();
		yield return new WaitForSeconds(0.7f);
		
		NGUIhooks.SP.Finished_ShowFinishFlags();
		yield return new WaitForSeconds(1.5f);
		
		NGUIhooks.SP.StopFireWorks();
		NGUIhooks.SP.finishScreen.gameObject.SetActive(true);
		NGUIhooks.SP.finishScreen.enabled = true;
		NGUIhooks.SP.SetFinishButtons(canDoNextLevel);
		
		yield return 0;
		NGUIhooks.SP.JustFinished.enabled = false;
		
		AudioSource source = transform.parent.audio;
		if(source.isPlaying) source.Stop();
		if(GameSettings.musicSetting) {
			source.clip = finishMusic;
			source.Play();
		}
		
		yield return new WaitForSeconds(0.2f);
		
		NGUIhooks.SP.Finished_SetTime(FormatedTimeString(submittedTime));
		yield return new WaitForSeconds(0.8f);
		
		// The on-screen counter then builds up in steps that end at the saved amount: with the
		// numbers above it shows 120, then 370 after speed, then 870 after medals.
		yield return StartCoroutine(NGUIhooks.SP.Finished_SetCredits(bonusCredits));
		yield return new WaitForSeconds(0.8f);
		
		bonusCredits += (int)Speedlight.flashedSpeed;
		StartCoroutine(NGUIhooks.SP.Finished_SetSpeedScore((int)Speedlight.flashedSpeed));
		
		yield return StartCoroutine(NGUIhooks.SP.Finished_SetCredits(bonusCredits));
		yield return new WaitForSeconds(0.8f);
		
		// Same new-record test as in Finished, with -1 meaning no earlier time.
		if (lastBestTime > submittedTime || lastBestTime == -1.0f) {
			yield return new WaitForSeconds(0.8f);
			NGUIhooks.SP.Finished_ShowBestTime();
		}
		
		// Medals are shown cumulatively from Bronze up to the one earned, using the enum order
		// Bronze below Silver below Gold; the final-medal sound plays only on the earned tier.
		if(unlockedMedal != Unlocks.Medals.None) {
		
			if(unlockedMedal >= Unlocks.Medals.Bronze) {
				NGUIhooks.SP.Finished_ShowMedal(Unlocks.Medals.Bronze, previousMedal);
				yield return new WaitForSeconds(0.7f);
				if(unlockedMedal == Unlocks.Medals.Bronze) {
					audio.pitch = 1.0f;
					audio.PlayOneShot(finalMedalSound);
				}
			}		
			if(unlockedMedal >= Unlocks.Medals.Silver) {
				NGUIhooks.SP.Finished_ShowMedal(Unlocks.Medals.Silver, previousMedal);
				yield return new WaitForSeconds(0.7f);
				if(unlockedMedal == Unlocks.Medals.Silver) {
					audio.pitch = 1.0f;
					audio.PlayOneShot(finalMedalSound);
				}
			}		
			if(unlockedMedal >= Unlocks.Medals.Gold) {
				NGUIhooks.SP.Finished_ShowMedal(Unlocks.Medals.Gold, previousMedal);
				yield return new WaitForSeconds(0.7f);
				if(unlockedMedal == Unlocks.Medals.Gold) {
					audio.pitch = 1.0f;
					audio.PlayOneShot(finalMedalSound);
				}
			}
			bonusCredits += earnedMedalCredits;
			yield return StartCoroutine(NGUIhooks.SP.Finished_SetCredits(bonusCredits));
			yield return new WaitForSeconds(0.8f);
		}
		
		// Shows the saved balance computed at the top, which already includes this race's credits.
		NGUIhooks.SP.Finished_SetTotalCredits(playerCredits);
		yield return new WaitForSeconds(0.8f);
		// chartboost here
		yield return new WaitForSeconds(5.0f);
		
		MINEVELChartboost.PollChartBoost(MINEVELChartboost.ChartBoostLocation.FinishScreen);
	} // FinishedRoutine
	
	
	public void StartRace() {
		if(!Application.isWebPlayer) {
			Screen.showCursor = false;
		}
		
		Tutorial.HasFinishedTutorial();
		
		AudioListener.volume = (PlayerPrefs.GetString("gameVolume","true") == "true" ? GameSettings.MUSIC_VOLUME : 0);
		// Unfreezes scaled time; the Invoke below would not fire while timeScale is zero.
		Time.timeScale = 1;
		Invoke("CountdownStart", timeBeforeCountdown);
	}
	
	void StartReplay() {
		carCam.enabled = true;
		PlayerCar.SP.PlayRecord();
	}

	void Update() {
		// DEBUG for terrain
		if(!raceStarted) {
			if(Input.GetKeyDown(KeyCode.M)) {
				CrashController.SP.disableTerrainReset = true;
			}
		} else if(raceStarted && !raceFinished) {
			// Skipped after finishing, so timeString keeps the last value shown.
			raceTime = Time.time - raceStart - timeBonus;
			timeString = FormatedTimeString(raceTime);
		}
		
		NGUIhooks.SP.SetTime(timeString);
		// boostLeft is scaled by 0.01, so a value of 48 fills the bar to 0.48.
		NGUIhooks.SP.SetNitroBar(boostLeft * 0.01f);
		if (Input.GetKeyDown(KeyCode.Escape)) {
			NGUIhooks.SP.MenuButtonClicked();
		}
		
	} // Update
	private void UpdateMap(){
		SetMapLocator(PlayerVehicle, NGUIhooks.SP.Locator1);
		if(GhostVehicle != null)
			SetMapLocator(GhostVehicle, NGUIhooks.SP.LocatorGhost);
	}
	private void SetMapLocator(Transform targetVehicle, UISprite sprite){
		
		// Maps world X/Z linearly to minimap X/Y and ignores height. With world anchors (0,0,0)
		// and (300,0,300) and screen anchors (-100,-100) and (100,100), a car at (150,y,75) gives
		// a = 0.5, b = 0.25 and a sprite at (0,-50).
		Vector3 fromLocator1 = (targetVehicle.position - Locator1WorldPos);
		Vector3 worldSpan = (Locator2WorldPos - Locator1WorldPos);
		Vector3 screenSpan = (Locator2ScreenPos - Locator1ScreenPos);
		
		float a = fromLocator1.x / worldSpan.x;
		float b = fromLocator1.z / worldSpan.z;
		
		
		
		sprite.transform.localPosition = new Vector3(Locator1ScreenPos.x + a * screenSpan.x, Locator1ScreenPos.y + b * screenSpan.y, Locator1ScreenPos.z);
		
	}
	
	// called when a checkpoint is passed
	public void PassedCheckpoint(bool aheadOfGhost, float timeDiff) {
		// Colors use NGUI bracket markup. A positive timeDiff prints with a minus sign and a
		// negative one with a plus, so 1.234 shows -1.23, -0.5 shows +0.50, and zero shows
		// nothing.
		string color = aheadOfGhost ? "[00FF00]" : "[FF0000]";
		string timeStr = timeDiff > 0 ? "-" + timeDiff.ToString("N2") : "+" + Mathf.Abs(timeDiff).ToString("N2");
		if(timeDiff == 0) {
			timeStr = string.Empty;
		}
		NGUIhooks.SP.SetCenterText(timeString + "\n" + color + timeStr);
		audio.PlayOneShot(checkpointSound);
	} // PassedCheckpoint
	
	
	// returns the formated time string (between race start to now (or end))
	public static string FormatedTimeString(float time) {
		
		 // 75.456 s gives decs 45, secs 75, leftSecs 15, leftMins 1 and the string 01:15.45;
		 // hundredths are truncated, not rounded.
		 int decs = (int)(time % 1 * 100);
		 int secs = (int)time;
		 int leftSecs = secs % 60;
		 int leftMins = secs / 60;
		
		return NumberLength(leftMins) + ":" + NumberLength(leftSecs) + "." + NumberLength(decs);
	} // FormatedTimeString
	
	public static string NumberLength(int num) {
		// Zero and negatives become 00, one digit gets a leading zero, and 100 or more is returned
		// in full, so 125 minutes prints as 125.
		if(num <= 0) return "00";
		if(num < 10) return "0" + num;
		
		return num.ToString();
	}
	
	/* ======== PowerUps ======== */
	
	public void AddTimeBonus(float seconds) {
		timeBonus += seconds;
	} // AddTimeBonus
	
	/// <summary>
	/// Ignored after Finished, so the credits saved by FinishedRoutine match what was collected.
	/// </summary>
	public void AddCreditsBonus(int credits){
		
		// dont add more credits if we have finished!
		if(HaveFinished()) return;
		
		bonusCredits += credits;
		NGUIhooks.SP.SetCredits(bonusCredits);
	}
	
	/* ======== Cleanup ======== */
	
	void OnDestroy() {
		if(transform.parent != null && transform.parent.audio != null)
			transform.parent.audio.Stop();
	}
	
	// Flurry end game stats
	private void EndGameStats() {
		// Coins, nitros
		Dictionary<string, string> reportParams = new Dictionary<string, string>();
		reportParams["track"] = Unlocks.GetCurrentSceneIdentifier();
		reportParams["totalCoinsCollected"] = coinsCollected.ToString();
		MINEVELAnalyticsLayer.TrackEvent("Game_Coins_Collect",reportParams);
		
		reportParams = new Dictionary<string, string>();
		reportParams["track"] = Unlocks.GetCurrentSceneIdentifier();
		reportParams["nitroTimeUsed"] = nitroTimeUsed.ToString();
		reportParams["nitroCollected"] = nitroCollected.ToString();
		MINEVELAnalyticsLayer.TrackEvent("Game_Nitro",reportParams);
	}
	
	public AudioClip finishMusic;
	
	public AudioClip finalMedalSound;

} // GameGUI
