/*
 * Runs the game's front-end menu scene with Unity's immediate-mode GUI. OnGUI stretches a fixed
 * 1024x768 layout to the real screen, draws one screen picked by menuState (main, options, track
 * select, car select, loading), then a popup picked by popupState on top. Update does the input
 * IMGUI cannot: horizontal paging that snaps to pages, dragging to rotate the shown car, camera
 * tilt and the crossfading background. Buttons record a short pressed state through ClickedTexture
 * and TextureFeedback, and screen or popup changes run as coroutines that wait that same 0.1 s so
 * the pressed look shows first. Picking a car leads to track select, and picking a track starts
 * StartGame, which waits for the scene to stream and hands over to KillScene; progress, names and
 * settings persist in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MainMenu : MonoBehaviour {
	/// <summary>
	/// Static test switch: when true, Awake raises the credit balance to 900000 and MayBuyCar no
	/// longer requires the special pick-ups for bonus cars.
	/// </summary>
	public static bool CHEATCREDITS_AND_SPECIAL_CAR = false;
	/// <summary>
	/// Static switch for unlocking all tracks; Awake ORs it with the persisted "Cheat_AllTracks"
	/// pref, and the editor-only key combo in the credits popup sets both.
	/// </summary>
	public static bool UNLOCK_ALL = false;
	/// <summary>
	/// Singleton reference set in Awake with no check for an existing instance, so the most
	/// recently awakened menu is the one other code reaches.
	/// </summary>
	public static MainMenu SP;

	/// <summary>
	/// Shared 0.1 s delay: it is the wait before a screen or popup switch, the lifetime of a
	/// pressed-texture entry, and the window in which HasJustScrolled reports recent scrolling, so
	/// changing it changes all three together.
	/// </summary>
	private const float newScreenDelayFeedbackTime = 0.1f;
	/// <summary>
	/// Cap on the "promo_all" counter; once DelayPromoReward has paid out this many promo rewards,
	/// MenuMain hides the free-cash button.
	/// </summary>
	private const int amountOfPromos = 6;
	public Texture2D continueButton, continueButtonPressed;
	public Texture2D tiltControl, buttonControl;
	public Texture2D tutorialPopUp;
	public Texture2D tutorialGlow;
	public Texture2D starGlow;

	//main menu
	public Texture2D iconPlay, iconPlayPressed, iconQuit, iconQuitPressed, iconSettings, iconMoreGames, iconLeaderboards, iconAchievements, iconCredits, iconCreditsPressed, iconFree, iconFreePressed, facebookIcon, twitterIcon, youtubeIcon, googleIcon, freePortrait, freePortraitPressed, freePortraitDone;
	public Texture2D progressBarFilled, progressBarEmpty;
	public Texture2D none;
	public Texture2D bottom1Clicked, bottom2Clicked, bottom3Clicked, bottom4Clicked, main_TopBar, main_BotBar;

	
	public  Camera carCamera;
	/// <summary>
	/// Overall completion from 0 to 1, the mean of four ratios computed in RecalculateGameProgress;
	/// it sizes the main-menu progress bar.
	/// </summary>
	public float gameProgress = 0.01f;
	public float cap = 16f;
	
	/// <summary>
	/// Phase for TutorialFade, running from -1 up to 1 and wrapping, so its absolute value falls
	/// and rises between 1 and 0.
	/// </summary>
	private float fading = -1;
	/// <summary>
	/// Seconds between background image swaps on the main screen, checked against checkTime in
	/// ChangeBackground.
	/// </summary>
	public int fadeTime = 5;
	/// <summary>
	/// True while the front background plane is fading out to reveal the newly loaded back plane;
	/// ChangeBackground will not pick another image until Update clears it.
	/// </summary>
	bool bgFadeOut = false;
	/// <summary>
	/// Index of the current background image, kept in 1..7 and used as the Resources path
	/// "MainMenuScreens/&lt;n&gt;".
	/// </summary>
	int currentBG = 0;
    float checkTime = 0f;
	public Renderer blackPixPlane, blackPixPlane2, carSelectCircle;
	public Texture2D blackPixel;
	public Transform bgImagePlane, bgImagePlane2, bgDotted;
	public Texture2D logo;
	public Texture2D iconBack, iconNext, dotBlack, dotWhite, dotGold, dotSilver, dotBronze, dotNoCar;
	/// <summary>
	/// Alpha of the black full-screen overlay drawn at the end of OnGUI; it starts at 1 and drops
	/// by 4 per second, so the scene fades in over about a quarter second.
	/// </summary>
	float fadeInAlpha = 1;
	public Texture2D[] iconLevelSelect;
	public Texture2D[] medals;
	public AudioClip clickSound, paintSound, nitroFillSound, switchSound, wooshSound, buySound;

	public Texture2D a10Button;

	/// <summary>
	/// Screen currently drawn by OnGUI; it only changes inside delayedSwitchState.
	/// </summary>
	private MainMenuState menuState;
	private TrackData selectedTrack;
	/// <summary>
	/// Static so it keeps its value across scene loads; Awake switches to it and then resets it to
	/// main, so a requested start screen applies once.
	/// </summary>
	public static MainMenuState skipToState;
	/// <summary>
	/// When set, ResetScroller opens track select one page past the last selected track, then the
	/// flag is cleared in the other branches there.
	/// </summary>
	public static bool viewNextTrack = false;
	private HighscoreOptions scoreOption = HighscoreOptions.Local;
	private string playerName;

	private bool showTrack = true;
	/// <summary>
	/// Popup drawn over the current screen; while it is not none, Update does nothing and the
	/// screen buttons ignore clicks because each checks for none.
	/// </summary>
	private PopupState popupState = PopupState.none;
	/// <summary>
	/// Gates the challenge-friend buttons on the highscore tab and the clickable friend rows in
	/// ShowHighscore; it is computed once in Awake.
	/// </summary>
	private bool isChallengesEnabled = false;
	/// <summary>
	/// True while a finger or mouse drag that began inside a highscore list is held; Update clears
	/// it on mouse release and ResetScroller clears it on a screen switch.
	/// </summary>
	private bool isScrollingHighscore = false;
	/// <summary>
	/// Set on the frame the mouse goes down inside a highscore list, so a later held frame inside
	/// the list only counts as scrolling if the press began there.
	/// </summary>
	private bool startedScrollignHighscore = false;
	/// <summary>
	/// Which of the three highscore lists the current drag belongs to; only that list adds
	/// GUITouchScroll's delta to its scroll position.
	/// </summary>
	private HighscoreOptions scrollingHighscore;
	/// <summary>
	/// Horizontal paging offset in virtual pixels, one page per 1024; the page shown is round(x /
	/// 1024), so x = 1600 gives 1.5625 and page 2.
	/// </summary>
	private Vector2 horScrollPos;
	/// <summary>
	/// Vertical drag amount for highscore scrolling, set while dragging and decayed toward 0 in
	/// Update.
	/// </summary>
	private float verticalScroll;
	/// <summary>
	/// Page index where the current drag started; the snap logic only lets a small overshoot move
	/// to a neighbour while the drag is still on this page.
	/// </summary>
	private int lastPageVisit;
	/// <summary>
	/// Number of pages on the current paging screen: track count in track select, car count
	/// otherwise, set by ResetScroller.
	/// </summary>
	private int maxItems;
	/// <summary>
	/// Page the snap logic targeted last frame; a change plays the whoosh sound, and the
	/// challenge-friends popup uses it as the track index.
	/// </summary>
	private int lastPage;
	/// <summary>
	/// Integer scroll x from the previous Update, compared each frame to stamp lastScrollTime
	/// whenever the page position moves.
	/// </summary>
	private int lastX;

	/// <summary>
	/// Virtual layout size; every GUI rect in this class is in these units and OnGUI scales them to
	/// the real screen.
	/// </summary>
	private int guiScaleWidth = 1024;
	private int guiScaleHeight = 768;

	public Texture2D trackSelect_BG, trackSelect_line, trackSelect_score1,trackSelect_score2,trackSelect_score3;
	public Texture2D trackSelect_scoreButton, trackSelect_scoreScroll;
	public Texture2D unlockTrackButton;
	public Texture2D BTN_Change_Car_left, BTN_Change_Car_leftPressed, trackSelect_MainMenu, trackSelect_MainMenuPressed, trackSelect_SelectCar, trackSelect_SelectCarPressed, trackSelect_Topbar;
	public Texture2D[] trackSelect_HighwayNames;
	public Texture2D trackselect_Content, trackselect_Lock, trackselect_Medals;
	public Texture2D trackselect_ArrowLeft, trackselect_ArrowLeftPressed, trackselect_ArrowRight, trackselect_ArrowRightPressed;
	public Texture2D trackselect_Mirror;
	public Texture2D trackselect_SpecialPickupON;
	public Texture2D trackselect_QuitChallenge, trackselect_QuitChallengePressed;
	public Texture2D trackselect_Background;

	public Texture2D friends, world, local;
	public Texture2D hackEdge;
	public Texture2D highscoreLine;
	public Texture2D gamecenterIcon, gamecenterIcon_pressed;
	public Texture2D trackselect_highscores;
	public Texture2D challengeButton, challengeButtonPressed;
	public Texture2D[] levelScreenshot;
	public Texture2D lockedMedal;
	public Texture2D screenShotOverlay;

	//Car Select
	public Texture2D carSelect_SelectTrack, carSelect_StartGame, carSelect_StartGamePressed, carSelect_Credits, carSelect_CreditsPressed, carSelect_CreditsNoBuy;
	public Texture2D carSelect_ColorbarLeft, carSelect_ColorbarLeftPressed, carSelect_ColorbarRight, carSelect_ColorbarRightPressed, carSelect_ColorBox;
	public Texture2D carSelect_UnlockCar, carSelect_UnlockCarPressed;
	public Texture2D carSelect_NitroEmpty, emptyhack,  carSelect_NitroEmptyPressed, carSelect_NitroCap, carSelect_ButtonOnly;
    public Texture2D[] carSelect_CarNames;

	bool FillNitro = false;
	public Texture2D carSelect_NitroFilled, carSelect_NitroFilledMaxxed;
	
	public Texture2D upgradeBar_BG, upgradeBar_BGPressed, upgradeBar_BG_noArrow, upgradeBar_Fill,upgradeBar_FillMaxxed, upgradeBar_Fill_NOTAvailable, upgradeBar_Overlay;

	//Options
	public Texture2D popup_AlphaBG; 
	public Texture2D popup_BG, popup_Cross, popup_CrossPressed;
	public Texture2D popup_Separator, popup_Achievement_Icon_Off, popup_Achievement_Icon_On, popup_Input_BG;
	public Texture2D popup_Toggle_Off, popup_Toggle_On;

	//Buy credits
	public Texture2D buyCredits_bg, buyCredits_bg_pressed;
	public Texture2D[] buyCredits_ribbon;
	public Texture2D buyCredits_stack, buyCredits_pile, buyCredits_briefcase, buyCredits_alot;

	//Challenge friends
	public Texture2D friendChallengeButton, friendChallengeButton_Pressed, friendChallengeButton_Challenged;
	public Texture2D friendChallenge_NoPhoto;
	public Texture2D buyCredits, buyCreditsPressed;
	public Texture2D credits_Rife, credits_MINEVEL;
	public Texture2D achievementBG;
	public GUIStyle nullStyle;
	public GUISkin skin;
	/// <summary>
	/// Scroll offsets of the local, friends and world highscore lists, shared by every track page
	/// and cleared by ResetScroller and SelectScoreView.
	/// </summary>
	private Vector2 highscoreScrollPos1 = Vector2.zero, highscoreScrollPos2 = Vector2.zero, highscoreScrollPos3 = Vector2.zero;
	private Vector2 achievementsScrollPos = Vector2.zero, friendsScrollPos = Vector2.zero;

	public AudioClip unlockedCarSound;
	public AudioClip achievementSound;
	public AudioClip notEnoughCredits;

	public Texture2D available_google, available_amazon, available_ios;


	public Transform camCalculate_Target, camCalculate_RotateRoot, carRotateTarget;
	public RenderTexture render;
	public static float timeGameStarted = 0;

	/// <summary>
	/// Mouse position from the previous frame of a drag, in screen pixels, used to get per-frame
	/// movement for paging and car rotation.
	/// </summary>
	private Vector3 lastTouchPos = Vector3.zero;
	/// <summary>
	/// Mouse position where the current press started; drags only count once the pointer is more
	/// than 30 pixels away from it.
	/// </summary>
	private Vector3 beganTouchPos = Vector3.zero;
	/// <summary>
	/// Target pitch for the car-select camera root; -1 means not yet read, and Update then copies
	/// the root's current angle into it.
	/// </summary>
	private float desiredRotX = -1;
	
	/// <summary>
	/// Active pressed-button entries; TextureFeedback removes expired ones and looks up live ones
	/// by name.
	/// </summary>
	private List<ClickedTextures> clickedTexturesList = new List<ClickedTextures>();

	/// <summary>
	/// One pressed-button record: the name the button is keyed by and the Time.time at which its
	/// pressed look ends.
	/// </summary>
	private class ClickedTextures{
		public string textureName;
		public float untillTime;
	}

	/// <summary>
	/// Page the pager should glide to; -1 means none, and while it is set a new drag cannot start.
	/// </summary>
	private int overrideGoToPage = -1;
	/// <summary>
	/// Time.time of the last frame the scroll x changed; starting at -10 makes HasJustScrolled
	/// false when the scene opens.
	/// </summary>
	private float lastScrollTime = -10;

	/// <summary>
	/// Subscribes to the Game Center authentication event while enabled; OnDisable removes the same
	/// handler so a disabled menu is not called back.
	/// </summary>
	private void OnEnable() {
		GameCenterManager.playerAuthenticated += gcPlayerLoaded;
	}

	private void OnDisable(){
		GameCenterManager.playerAuthenticated -= gcPlayerLoaded;
	}

	/// <summary>
	/// Sets up the menu before the first frame: singleton, platform login, cheat credits,
	/// background, audio, first screen, tutorial start and IAP ribbon textures.
	/// </summary>
	void Awake () {
		SP = this;

		// Only asks for a Game Center login when the service exists and no player is signed in
		// yet.
		if (GameCenterBinding.isGameCenterAvailable()) {
			if (!GameCenterBinding.isPlayerAuthenticated()) {
				GameCenterBinding.authenticateLocalPlayer();
			}
		}

		UNLOCK_ALL = UNLOCK_ALL || PlayerPrefs.GetInt("Cheat_AllTracks",0) == 1;

		// Tops the balance up rather than adding a fixed sum: with 12000 credits, different is
		// 888000 and the balance becomes 900000; with more than 900000 nothing is added.
		if(CHEATCREDITS_AND_SPECIAL_CAR){
			int different = 900000 - HWRUtils.GetCredits();
			if (different > 0) {
				HWRUtils.ReceiveCredits(different);
			}
		}

		Screen.orientation = ScreenOrientation.AutoRotation;
		
		// The integer overload of Random.Range excludes its maximum, so this picks an image from 1
		// to 7.
		currentBG = UnityEngine.Random.Range(1,8);
		bgImagePlane2.renderer.material.mainTexture = (Texture2D)Resources.Load("MainMenuScreens/" + currentBG, typeof(Texture2D));
		// Both planes start with the same image, so the first crossfade in Update begins from a
		// matching picture.
		bgImagePlane.renderer.material.mainTexture = bgImagePlane2.renderer.material.mainTexture;
		
		Time.timeScale = 1;
		// Sound is off only when the "gameVolume" pref holds a value other than "true"; otherwise
		// the listener plays at the music volume.
		AudioListener.volume = PlayerPrefs.GetString("gameVolume", "true") == "true" ? GameSettings.MUSIC_VOLUME : 0;
		GameSettings.Clear();
		
		// IMGUI layout is turned off for speed while no popup is open; OnGUI turns it back on
		// whenever a popup is drawn.
		useGUILayout = false;
		// SwitchState runs through a coroutine, so for any state except the loading screen
		// menuState only changes after the 0.1 s delay; skipToState is reset right away so it is
		// not reused on the next load.
		SwitchState(skipToState);
		skipToState = MainMenuState.main;
		
		int i = 0;
		isChallengesEnabled = Application.platform == RuntimePlatform.IPhonePlayer && GameCenterBinding.isGameCenterAvailable() && i >= 6;
		GameSettings.LoadedLevel();
		// The default "Player" marks a name that was never entered; gcPlayerLoaded only replaces
		// the name while it still equals that default.
		playerName = PlayerPrefs.GetString("playerName", "Player");



		// First launch without a finished or running tutorial starts it and opens the welcome
		// popup, which asks for a name and controls.
		if(!Tutorial.HasFinishedTutorial() && !Tutorial.DoingTutorial()){
			Tutorial.StartTut();
			SwitchPopupState(PopupState.welcome);
		}


		SetupIAPPrices();
	}


	/// <summary>
	/// Builds the discount ribbon textures for packs 1 to 3; pack 0 is the baseline they are
	/// compared to and gets no ribbon.
	/// </summary>
	public void SetupIAPPrices(){
		CalculateIAPRibbons(1);
		CalculateIAPRibbons(2);
		CalculateIAPRibbons(3);
	}

	/// <summary>
	/// Compares pack compareNR with pack 0 by credits per unit price and loads a ribbon texture
	/// named after the rounded saving percentage.
	/// </summary>
	private void CalculateIAPRibbons(int compareNR){
		float creditsToBeat = (float)Unlocks.IAPcredits[compareNR] / Unlocks.IAPcredits[0];
		// The price ratio is cast to int before being stored, so a ratio such as 4.03 becomes 4
		// and any fraction is dropped.
		float moneyToSpend = (int)(Unlocks.IAPprices[compareNR]/Unlocks.IAPprices[0]);
		// Worked example: pack 0 gives 1000 credits for 0.99, pack 1 gives 5000 for 3.99, so
		// creditsToBeat is 5, moneyToSpend is 4, 1 - 4/5 = 0.2, times 20 rounds to 4, times 5
		// gives 20.
		int percentage = (int)Mathf.Round((1 - moneyToSpend / creditsToBeat) * 20) * 5;
		// Result is a multiple of 5 kept between 5 and 95, so the texture name is always one of
		// those steps.
		percentage = Mathf.Clamp(percentage,5,95);
		// Loads "<percentage>ribbon" from Resources, for example "20ribbon"; the popup draws
		// buyCredits_ribbon[1..3] from these.
		buyCredits_ribbon[compareNR] = Resources.Load(percentage + "ribbon", typeof(Texture2D)) as Texture2D;
	}

	public void PlayBuySound(){
		audio.PlayOneShot(buySound);
	}
	/// <summary>
	/// Game Center callback after login; it adopts the player's alias only when no name was entered
	/// and the alias has at least three characters.
	/// </summary>
	private void gcPlayerLoaded()
	{
		if(playerName == "Player" && GameCenterBinding.playerAlias() != string.Empty && GameCenterBinding.playerAlias().Length >= 3){
			playerName = GameCenterBinding.playerAlias();
			SetPlayerName(playerName);
		}
	}

	/// <summary>
	/// Saves the name and, if the car spawner exists, puts it on the cars' number plates; without a
	/// spawner only the pref is written.
	/// </summary>
	public static void SetPlayerName(string pname){
		PlayerPrefs.SetString("playerName", pname);
		if(MainMenuCarSpawner.SP != null){
			MainMenuCarSpawner.SP.SetNumberPlates(pname);
		}
	}

	/// <summary>
	/// Coroutine Start: computes progress, sets performance options, then polls once per frame
	/// until the remote settings are loaded before preparing cars and tracks.
	/// </summary>
	IEnumerator Start() {
		RecalculateGameProgress();
		PerformanceSettings.Init();

		MINEVELChartboost.PollChartBoost(MINEVELChartboost.ChartBoostLocation.MainMenu);
		EtceteraAndroid.askForReview(2, 6, 6, "Do you like this game?", "Please review the game if you do! Good reviews will make updates possible!", GameSettings.HWRBuildSettings.IsAmazon());

		// MenuMain shows a "Loading settings" label and hides Play, Quit and the bottom buttons
		// for as long as this loop waits.
		while(!DaltavikAPI.SP.HasLoadedSettings()){
			yield return 0;
		}
		
		DaltavikAPI.SP.PrepareCarsMainMenu();
		DaltavikAPI.SP.PrepareTracksMainMenu();
		
	}

	/// <summary>
	/// Waits the feedback delay so the pressed arrow texture shows, then hands the page to Update's
	/// glide logic through overrideGoToPage.
	/// </summary>
	private IEnumerator DelayedOverridePage(int page){
		yield return new WaitForSeconds(newScreenDelayFeedbackTime);
		overrideGoToPage = page;
	}

	/// <summary>
	/// Public entry for changing screens; the change happens in the coroutine, not during this
	/// call.
	/// </summary>
	public void SwitchState (MainMenuState news){
		StartCoroutine(delayedSwitchState(news));
	}

	/// <summary>
	/// Ends the timing event of the old screen, waits 0.1 s (skipped for the loading screen, so
	/// that switch completes inside the StartCoroutine call), then applies the new screen and
	/// resets paging.
	/// </summary>
	private IEnumerator delayedSwitchState (MainMenuState news){
		MINEVELAnalyticsLayer.EndTimedEvent("Time_Main_Screen_" + menuState);
		if(news != MainMenuState.loadingScreen){
			yield return new WaitForSeconds(newScreenDelayFeedbackTime);
			MINEVELAnalyticsLayer.TrackTimedEvent ("Time_Main_Screen_" + news);
		}


		
		menuState = news;
		if(menuState == MainMenuState.main){
			RecalculateGameProgress();
		}
		// Car select looks at the cars from yaw 0; every other screen turns the car camera to yaw
		// 180.
		if(news == MainMenuState.selectCar){
			carCamera.transform.localEulerAngles = new Vector3(carCamera.transform.localEulerAngles.x,0,carCamera.transform.localEulerAngles.z);
		}else{
			carCamera.transform.localEulerAngles = new Vector3(carCamera.transform.localEulerAngles.x,180,carCamera.transform.localEulerAngles.z);
		}
		carSelectCircle.enabled = false;
		// The background planes are hidden only in car select, where the 3D cars are shown
		// instead.
		bool showBackground = news != MainMenuState.selectCar;
		if(bgDotted != null && bgDotted.renderer != null){
			bgDotted.renderer.enabled = showBackground;
			bgImagePlane2.renderer.enabled = showBackground;
			bgImagePlane.renderer.enabled = showBackground;
		}


		// Must run after menuState is assigned, because ResetScroller reads menuState to choose
		// the page count and starting page.
		ResetScroller();

		if(news == MainMenuState.selectCar){
			MINEVELAnalyticsLayer.TrackEvent("Scene_Cars_menu"); 
		}else if(news == MainMenuState.selectTrack){
			MINEVELAnalyticsLayer.TrackEvent("Scene_Track_menu"); 
		}else if(news == MainMenuState.main){
			MINEVELAnalyticsLayer.TrackEvent("Scene_Main_menu"); 
		}


		Google.analytics.logPageView(news.ToString());

		// A screen switch always closes any open popup, set directly without the popup delay.
		popupState = PopupState.none;
	}

	/// <summary>
	/// Public entry for popups; like SwitchState, the change waits 0.1 s inside a coroutine.
	/// </summary>
	public void SwitchPopupState(PopupState news){
		StartCoroutine(delayedSwitchPopupState(news));
	}

	/// <summary>
	/// After the delay, closes the timing event of the old popup, assigns the new one and logs a
	/// page view path of "screen" or "screen/popup".
	/// </summary>
	private IEnumerator delayedSwitchPopupState (PopupState news){
		yield return new WaitForSeconds(newScreenDelayFeedbackTime);
		if(popupState != PopupState.none){
			MINEVELAnalyticsLayer.EndTimedEvent ("Time_Main_Popup_" + popupState +  "_" + popupState);
		}

		
		popupState = news;

		if(popupState == PopupState.none){
			Google.analytics.logPageView(menuState.ToString());
		}else{
			Google.analytics.logPageView(menuState.ToString() + "/" + popupState.ToString());
			MINEVELAnalyticsLayer.TrackTimedEvent ("Time_Main_Popup_" + news +  "_" + popupState);
		}
	}

	/// <summary>
	/// Called each Update on the main screen; every fadeTime seconds, if no fade is running, it
	/// loads the next image into the back plane and starts a fade, and it resets the timer either
	/// way.
	/// </summary>
	void ChangeBackground(){
		if(Time.time - checkTime > fadeTime){
			if (!bgFadeOut) {
				// Guards a currentBG below 1 by picking a random start before the increment.
				if (currentBG < 1) {
					currentBG = 1 + UnityEngine.Random.Range (0, 7);
				}
				// Steps the image index and wraps 7 back to 1, so the main screen cycles through
				// the seven images in order.
				currentBG++;
				if (currentBG > 7) {
					currentBG = 1;
				}
				bgImagePlane2.renderer.material.mainTexture = (Texture2D)Resources.Load ("MainMenuScreens/" + currentBG, typeof(Texture2D));
				// Frees the previous background texture, which is no longer referenced once the
				// front plane picks up the new one.
				Resources.UnloadUnusedAssets();
				bgFadeOut = true;
			}
			checkTime = Time.time;
		}
	}
	
	/// <summary>
	/// Mean of four ratios: medals over three per track, owned cars, achievements and found
	/// specials. Example: 6/30 + 3/12 + 5/20 + 2/10 = 0.9, divided by 4 gives 0.225, or 22 percent.
	/// </summary>
	private void RecalculateGameProgress(){
		gameProgress = 0;
		gameProgress += (float)Unlocks.getMedalCount/(Unlocks.GetTotalAvailableTracks() * 3);
		gameProgress += (float)Unlocks.GetUnlockedCars()/Unlocks.GetTotalAvailableCars();
		gameProgress += (float)Achievements.SP.GetGotAchievements() / Achievements.SP.GetTotalAchievements();
		gameProgress += (float)Unlocks.GetTotalSpecials()/Unlocks.GetTotalAvailableTracks();
		gameProgress /= 4;

		// The last reported whole percent is clamped to 0..100 so a damaged pref cannot start the
		// loop outside that range.
		int lastReportProgress = Mathf.Clamp(PlayerPrefs.GetInt("lastReportGameProgress", 0),0,100);
		// Sends one analytics event per whole percent not yet reported: going from 18 to 0.225
		// sends 19, 20, 21 and 22.
		for(int reportNR = lastReportProgress + 1; reportNR <= gameProgress * 100 && reportNR <= 100; reportNR++){
			Dictionary <string, string> data = new Dictionary<string, string> ();
			data["progress"] = reportNR.ToString();
			data["totalCars"] = Unlocks.GetUnlockedCars().ToString();
			data["totalMedals"] = Unlocks.getMedalCount.ToString();
			data["totalAchievements"] = Achievements.SP.GetGotAchievements().ToString();
			data["totalSpecials"] = Unlocks.GetTotalSpecials().ToString();

			MINEVELAnalyticsLayer.TrackEvent ("OverallGameProgress", data);
			Google.analytics.logEvent("Other", "GameProgress", "TotalProgress", reportNR.ToString());
		}
		// Stores the truncated percent even when it is lower than before, so steps lost this way
		// are reported again when regained.
		PlayerPrefs.SetInt("lastReportGameProgress", (int)(gameProgress * 100));
	}

	
	/// <summary>
	/// Draws the main screen each OnGUI call: credits and free-cash buttons, store badges on
	/// desktop, then (once settings load) Play, Quit, options, progress bar, leaderboards,
	/// achievements and more games.
	/// </summary>
	void MenuMain() {

		// Each button is a drawn texture plus an invisible button; TextureFeedback swaps in the
		// pressed texture for 0.1 s after ClickedTexture records the click.
		GUI.DrawTexture(new Rect(guiScaleWidth - iconCredits.width, 100, iconCredits.width, iconCredits.height),TextureFeedback(iconCredits, iconCreditsPressed));
		// Every screen button also requires popupState to be none, so clicks on an open popup do
		// not reach the screen behind it.
		if(popupState == PopupState.none && GUI.Button(new Rect(guiScaleWidth - 104, 75, iconCredits.width, iconCredits.height),string.Empty,nullStyle)){
			
			MINEVELAnalyticsLayer.TrackEvent ("Main_GameCredits_Button_Press");

			ClickedTexture(iconCredits);
			ClickSound();
			Achievements.SP.AchieveGetOpenedCreditsScreen();
			SwitchPopupState(PopupState.gamecredits);
		}

		// The free-cash button hides during the tutorial and once promo_all reaches
		// amountOfPromos.
		if(!Tutorial.DoingTutorial() && PlayerPrefs.GetInt ("promo_all",0) < amountOfPromos){
			GUI.DrawTexture(new Rect(guiScaleWidth - iconCredits.width, 95+iconCredits.height, iconFree.width, iconFree.height),TextureFeedback(iconFree, iconFreePressed));
			if(popupState == PopupState.none && GUI.Button(new Rect(guiScaleWidth - 104, 75+iconCredits.height, iconFree.width, iconFree.height),string.Empty,nullStyle)){
				MINEVELAnalyticsLayer.TrackEvent ("Main_EarnFreeCredits_Button_Press");
				ClickedTexture(iconFree);
				ClickSound();
				SwitchPopupState(PopupState.freecredits);
			}
		}

		// Store badges are only drawn off mobile; the web player also gets the link-opened hint
		// popup.
		if(!HWRUtils.IsMobile()){
			int adFix = 0;
			if(GameSettings.HWRBuildSettings.IsA10WithSPILAPI() && GUI.Button(new Rect(10, guiScaleHeight - a10Button.height - 110, a10Button.width, a10Button.height),a10Button,nullStyle) && popupState == PopupState.none){
				ClickSound();
				// Remembers the popup to return to (here none) so closing the link hint restores
				// it.
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("http://www.EVTENIX.example/");
			}
			if(GUI.Button(new Rect(guiScaleWidth - available_ios.width - 10, guiScaleHeight - available_ios.height - 210 - adFix, available_ios.width, available_ios.height),available_ios, nullStyle)&& popupState == PopupState.none){
				ClickSound();
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("https://itunes.apple.com/us/app/highway-rally/id572534263?ls=1&mt=8");
			}
			if(GUI.Button(new Rect(guiScaleWidth - available_google.width - 10, guiScaleHeight - available_google.height - 160 - adFix, available_google.width, available_google.height),available_google, nullStyle) && popupState == PopupState.none){
				ClickSound();
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("http://play.google.com/store/apps/details?id=com.spilgames.highwayrally");
			}
			
			if(GUI.Button(new Rect(guiScaleWidth - available_amazon.width - 10, guiScaleHeight - available_amazon.height - 110 - adFix, available_amazon.width, available_amazon.height),available_amazon, nullStyle)&& popupState == PopupState.none){
				ClickSound();
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.spilgames.highwayrally");
			}
		}


		PlainTexture(0,0, main_TopBar);
		PlainTexture(0,671, main_BotBar);

		// Without loaded settings the screen stops here, leaving only the bars, credits and
		// free-cash buttons and the badges already drawn.
		if(!DaltavikAPI.SP.HasLoadedSettings()){
			GUI.Label(new Rect(462, 369, 100, 30), "Loading settings.. " + (int)Time.timeSinceLevelLoad, skin.FindStyle("SmallMainCenter"));
			return;
		}

		GUI.DrawTexture(new Rect(0, 420, iconPlay.width, iconPlay.height),TextureFeedback(iconPlay, iconPlayPressed));
		if(popupState == PopupState.none && GUI.Button(new Rect(0, 420, iconPlay.width, iconPlay.height),string.Empty,nullStyle)){
			
			MINEVELAnalyticsLayer.TrackEvent ("Main_Play_Button_Press");

			ClickedTexture(iconPlay);
			ClickSound();
			SwitchState(MainMenuState.selectCar);
			if(Tutorial.state == TutorialState.MainMenu){
				Tutorial.NextTut();
			}
		}
		GUI.DrawTexture(new Rect(0, 560, iconQuit.width, iconQuit.height),TextureFeedback(iconQuit, iconQuitPressed));
		if(popupState == PopupState.none && GUI.Button(new Rect(0, 560, iconQuit.width, iconQuit.height),string.Empty,nullStyle)){
			MINEVELAnalyticsLayer.TrackEvent ("Main_Quit_Button_Press");
			ClickedTexture(iconQuit);
			ClickSound();
			// The Quit icon is swapped for its pressed texture for good, then the quit runs 0.2 s
			// later so that look is visible.
			iconQuit = iconQuitPressed;
			StartCoroutine(DelayedQuitApplication());
		}


		//options
		GUI.DrawTexture(new Rect(0, 686, bottom1Clicked.width, bottom1Clicked.height),TextureFeedback("optionsbut",none,bottom1Clicked));
		GUI.DrawTexture(new Rect(53, 716, 131, 24), iconSettings, ScaleMode.StretchToFill);
		if(popupState == PopupState.none && GUI.Button(new Rect(0, 686+4, 215, 80),string.Empty,nullStyle)) {
			MINEVELAnalyticsLayer.TrackEvent ("Option_Button_Press");
			ClickedTexture("optionsbut");
			ClickSound();
			SwitchPopupState(PopupState.options);
		}

		//progress
		if(gameProgress < 1){
			GUI.DrawTexture(new Rect(357, 24, 640, 22), progressBarEmpty);
		}
		// Fill width and UV width both scale by progress, so the texture is cropped, not squashed:
		// at 0.225 it is 144 pixels wide showing the left 22.5 percent.
		if(gameProgress > 0){
			GUI.DrawTextureWithTexCoords(new Rect(357, 24, 640 * gameProgress, 22), progressBarFilled, new Rect(0, 0, gameProgress, 1),true);
		}
		// Extra spaces are added when a count is a single digit so the four stats keep their
		// columns as counts grow.
		string statTexts = "Cars " + Unlocks.GetUnlockedCars() + "/" + Unlocks.GetTotalAvailableCars() 
			+ "\t\t\t " 
			+ ((Unlocks.GetUnlockedCars() <= 9)?" ":"")
			+ ((Unlocks.getMedalCount <= 9)?" ":"")
			+ "Medals " + Unlocks.getMedalCount + "/" + (Unlocks.GetTotalAvailableTracks() * 3)
			+ "\t\t\t"
			+ ((Achievements.SP.GetGotAchievements()<= 9)?" ":"")
			+ "Achievements " + Achievements.SP.GetGotAchievements() + "/" + Achievements.SP.GetTotalAchievements()
			+ "\t\t " 
			+  ((Unlocks.GetTotalSpecials() <= 9)?" ":"")
			+ "Special pick ups " + Unlocks.GetTotalSpecials() + "/" + Unlocks.GetTotalAvailableTracks()
			+ "";
		
		GUI.Label(new Rect(356,3,150,20),"Game progress:",skin.FindStyle("SmallMain"));
		// The x offset depends on the digit count to keep the number centred: 607 for one digit,
		// 602 for two, 598 for 100.
		int perc = (int)Mathf.Round(gameProgress * 100);
		if(perc < 100 && perc > 9){
			GUI.Label(new Rect(602,26,150,20),perc + "",skin.FindStyle("SmallMainCenter"));
		}else if(perc < 10){
			GUI.Label(new Rect(607,26,150,20),perc + "",skin.FindStyle("SmallMainCenter"));
		}else{
			GUI.Label(new Rect(598,26,150,20),perc + "",skin.FindStyle("SmallMainCenter"));
		}
		// Dark copy two pixels down-right, then the light copy on top, gives the stat line a
		// shadow.
		GUI.color = new Color(0.2f,0.2f,0.2f);
		GUI.Label(new Rect(358,40,300,40),statTexts,skin.FindStyle("SmallMain"));
		
		GUI.color = new Color(0.65f,0.65f,0.65f);
		GUI.Label(new Rect(356,38,300,40),statTexts,skin.FindStyle("SmallMain"));
		
		GUI.color = Color.white;
		//leaderboards
		if(Application.platform == RuntimePlatform.IPhonePlayer || GameSettings.HWRBuildSettings.IsAmazon()) {
			GUI.DrawTexture(new Rect(216, 701, bottom2Clicked.width, bottom2Clicked.height),TextureFeedback("leaderBut",none,bottom2Clicked));
			GUI.DrawTexture(new Rect(259, 720, 185, 24), iconLeaderboards);
			if(popupState == PopupState.none && GUI.Button(new Rect(216, 705-4, 265-8+8, 66-2+2),string.Empty,nullStyle)) {
				MINEVELAnalyticsLayer.TrackEvent ("Leaderboards_Button_Press");

				ClickedTexture("leaderBut");
				ClickSound();
				GameCircle.showLeaderboardsOverlay();
			}
		}
		//achievements
		GUI.DrawTexture(new Rect(481, 704, bottom3Clicked.width, bottom3Clicked.height),TextureFeedback("acvhiefBut",none,bottom3Clicked));
		GUI.DrawTexture(new Rect(530, 716, 176, 26), iconAchievements, ScaleMode.StretchToFill);
		if(popupState == PopupState.none && GUI.Button(new Rect(480, 705, 265-8+8, 66-2+2),string.Empty,nullStyle)) {
			MINEVELAnalyticsLayer.TrackEvent ("Achievements_Button_Press");

			ClickedTexture("acvhiefBut");
			ClickSound();
			 // Amazon uses its overlay; an iPhone player who is signed in gets Game Center's view;
			 // everyone else, including an iPhone player not yet signed in, gets the in-game
			 // achievements popup.
			 if (GameSettings.HWRBuildSettings.IsAmazon()) {
                GameCircle.showAchievementsOverlay();
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
				// Asks for a login and opens the in-game list meanwhile, since the Game Center
				// view needs a signed-in player.
				if (GameCenterBinding.isPlayerAuthenticated() == false) {
					GameCenterBinding.authenticateLocalPlayer();
					SwitchPopupState(PopupState.achievements);
				} else {
					GameCenterBinding.showAchievements();
				}
			} else {
				SwitchPopupState(PopupState.achievements);	
			}			
		}
		//more games
		GUI.DrawTexture(new Rect(753, 686, bottom4Clicked.width, bottom4Clicked.height),TextureFeedback("moregamesBut",none,bottom4Clicked));
		GUI.DrawTexture(new Rect(805, 714, 173, 23), iconMoreGames, ScaleMode.StretchToFill);
		if(popupState == PopupState.none && GUI.Button(new Rect(750, 700, 2672, 66),string.Empty,nullStyle)) {
			MINEVELAnalyticsLayer.TrackEvent ("MoreGames_Button_Press");

			ClickedTexture("moregamesBut");
			ClickSound();
			// Leaves full screen before opening the more-games page, on every platform branch
			// below.
			Screen.fullScreen = false;
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				DaltavikAPI.SP.instance.ShowMoreGames();
			} else if(Application.platform == RuntimePlatform.Android) {
				P3AdsBinding.showMoreGames();
			}else if(GameSettings.HWRBuildSettings.IsA10WithSPILAPI()){
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("http://www.EVTENIX.example/");
			} else {
				HWRUtils.FriendlyOpenURL("http://www.Solvovex.example/");
			}		
		}
		if(Tutorial.state == TutorialState.MainMenu){
			Tutorial_DisplayMainMenuText();
		}
	}
	/// <summary>
	/// Quits after 0.2 s so the click sound and pressed icon are seen first.
	/// </summary>
	IEnumerator DelayedQuitApplication(){
		yield return new WaitForSeconds(0.2f);
		Application.Quit();
	}

	void ClickSound(){
		audio.PlayOneShot(clickSound);
	}

	/// <summary>
	/// Minimal options screen with a back button and title; the options the main menu actually
	/// opens are in the options popup of DrawPopup.
	/// </summary>
	void MenuOptions() {
		if(GUI.Button(new Rect(20, guiScaleHeight - 10 - 144, 140, 144), iconBack, nullStyle)) {
			ClickSound();
			SwitchState(MainMenuState.main);
		}
		GUI.Label(new Rect(guiScaleWidth / 2 - 400, 0, 800, 90), "Options");

		
	}

	/// <summary>
	/// True while a challenge track is set (index above -1); it blocks paging on track select so
	/// the challenged track stays shown.
	/// </summary>
	public bool tempLockTrackSelect{
		get{
				return MINEVELSocialPlugins.challengeTrack0Format > -1;
		}
	}

	/// <summary>
	/// Draws track select: credits, top bar, back and start buttons, track name, arrows, then a
	/// scroll view with one 1024-wide page per track, the challenge banner and the page dots.
	/// </summary>
	void MenuTrack() {

		// Paging is locked during a challenge or while the tutorial has not passed the track
		// window step.
		bool locked = false;
		if(tempLockTrackSelect && menuState == MainMenuState.selectTrack)
			locked = true;
		if(Tutorial.DoingTutorial() && Tutorial.state <= TutorialState.TrackWindow){
			locked = true;
		}


		int maxLevel = Unlocks.GetTotalLevels();
		// Page from scroll position, clamped to 0..maxLevel, also indexes trackData for the name
		// and start button.
		int level = (int)Mathf.Clamp( Mathf.Round(horScrollPos.x / guiScaleWidth), 0,maxLevel);
		TrackData track = Unlocks.trackData[level];
		// Reversed tracks are recognised only by "(R)" in the title, which drives the mirror badge
		// and GameSettings.reverseMode.
		bool reversedTrack = track.title.Contains("(R)");
		// Credits can be bought only when IAP is available and no tutorial runs; otherwise a plain
		// credits box shows the balance.
		if(M2HIAP.canBuyCredits && !Tutorial.DoingTutorial()){
			GUI.DrawTexture(new Rect(332, 83, carSelect_Credits.width,carSelect_Credits.height),TextureFeedback(carSelect_Credits, carSelect_CreditsPressed), ScaleMode.ScaleAndCrop);
			if(popupState == PopupState.none && GUI.Button(new Rect(332, 83, carSelect_Credits.width,carSelect_Credits.height),string.Empty,nullStyle)){
				ClickedTexture(carSelect_Credits);
				SwitchPopupState(PopupState.buycredits);
				ClickSound();
			}
			MediumTextLeft(493, 143, HWRUtils.GetCredits ().ToString("N0"));
		}else{
			GUI.Label(new Rect(325, 83,carSelect_CreditsNoBuy.width, carSelect_CreditsNoBuy.height),carSelect_CreditsNoBuy);
			MediumText(550, 143, HWRUtils.GetCredits ().ToString("N0"));
		}

		PlainTexture(0, 0, trackSelect_Topbar);

		GUI.DrawTexture(new Rect(0,12, BTN_Change_Car_left.width, BTN_Change_Car_left.height),TextureFeedback(BTN_Change_Car_left,BTN_Change_Car_leftPressed), ScaleMode.ScaleAndCrop);
		if(popupState == PopupState.none && GUI.Button(new Rect(0,12, BTN_Change_Car_left.width, BTN_Change_Car_left.height),string.Empty,nullStyle)){
			ClickedTexture(BTN_Change_Car_left);
			ClickSound();
			SwitchState(MainMenuState.selectCar);
		}

		// Start button only for playable tracks; SelectTrack waits 0.2 s before starting so the
		// pressed look shows.
		bool canPlayTrack = Unlocks.CanPlayTrack(level);
		if(canPlayTrack){
			GUI.DrawTexture(new Rect(750,12, carSelect_StartGame.width, carSelect_StartGame.height),TextureFeedback(carSelect_StartGame,carSelect_StartGamePressed), ScaleMode.ScaleAndCrop);
			if(popupState == PopupState.none && GUI.Button(new Rect(750,12, carSelect_StartGame.width, carSelect_StartGame.height),string.Empty,nullStyle)){
				ClickedTexture(carSelect_StartGame);
				ClickSound();
				StartCoroutine(SelectTrack(Unlocks.trackData[level],reversedTrack));
			}
		}
		
		// Track IDs beyond the name textures fall back to the first name texture.
		if(track.ID < trackSelect_HighwayNames.Length){
			CenterTexture(guiScaleWidth / 2, 55, trackSelect_HighwayNames[track.ID]);
		}else{
			CenterTexture(guiScaleWidth / 2, 55, trackSelect_HighwayNames[0]);
		}

		if(reversedTrack){
			GUI.DrawTexture(new Rect(guiScaleWidth / 2  -53, 72, trackselect_Mirror.width, trackselect_Mirror.height), trackselect_Mirror);
		}

		// Arrows are hidden when paging is locked and at the first or last page.
		if(!locked){
			if(level != 0){
				GUI.DrawTexture(new Rect(0f, 390f, trackselect_ArrowLeft.width, trackselect_ArrowLeft.height),TextureFeedback(trackselect_ArrowLeft,trackselect_ArrowLeftPressed),ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(0f,390f,trackselect_ArrowLeft.width,trackselect_ArrowLeft.height),string.Empty,nullStyle)){
					
					MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_Left_Button_Press","track", (level+1) +  "");
					ClickedTexture(trackselect_ArrowLeft);

					// The track screen delays the page change through DelayedOverridePage, while
					// the car screen sets overrideGoToPage at once.
					StartCoroutine(DelayedOverridePage(level-1));
				}
			}
			if(level != maxLevel - 1){
				GUI.DrawTexture(new Rect(912f, 390f, trackselect_ArrowRight.width,trackselect_ArrowRight.height),TextureFeedback(trackselect_ArrowRight,trackselect_ArrowRightPressed),ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(912f, 390f,trackselect_ArrowRight.width,trackselect_ArrowRight.height),string.Empty,nullStyle)){
					
					MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_Right_Button_Press","track", (level+1) +  "");
					ClickedTexture(trackselect_ArrowRight);
					StartCoroutine(DelayedOverridePage(level+1));
				}
			}
		}


		// The returned scroll position is discarded, so only Update moves horScrollPos; the
		// content width covers every page plus 50 pixels.
		GUI.BeginScrollView(
			new Rect(-5, 0f, guiScaleWidth+50, guiScaleHeight + 50), horScrollPos, 
			new Rect(0f, 0, (guiScaleWidth * maxLevel)+50, 400)
			, false, false);

		// Only pages near the current one are drawn; every element below is offset by pageX to sit
		// on its own page.
		for(int i = 0; i < maxLevel; i++){
			int pageX = guiScaleWidth * i;
			int extraSpace = 25;
			track = Unlocks.trackData[i];
			reversedTrack = track.title.Contains("(R)");

			
			// onScreen means the scroll is within 50 pixels of a page edge. Example: x = 1030
			// leaves 6, so only page 1 is drawn; x = 1500 leaves 476, so pages 0 to 2 around level
			// 1 are drawn while sliding.
			bool onScreen = (horScrollPos.x % guiScaleWidth) < 50 || (horScrollPos.x % guiScaleWidth) > 974;
			if((onScreen && i == level) || (!onScreen && i >= level - 1 && i <= level + 1)){
				int cost = Unlocks.GetLevelUnlockCosts(i);
				// Track and highscore tabs only respond after the tutorial is finished.
				if(popupState == PopupState.none && Tutorial.HasFinishedTutorial()){//track/highscore tab
					if(GUI.Button(new Rect(704 + pageX,138+extraSpace,95,50),string.Empty, nullStyle)) {
						MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_Track_Tab","track", (i+1) +  "");

						ClickSound();
						showTrack = true;
					}
					if(GUI.Button(new Rect(797 + pageX, 136+extraSpace, 138, 50),string.Empty, nullStyle)) {					
						MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_Highscores_Tab","track", (i+1) +  "");

						ClickSound();
						showTrack = false;
					}
				}
				if(GameCenterBinding.isGameCenterAvailable() && !Tutorial.DoingTutorial()){//go to leaderboards

					GUI.DrawTexture(new Rect(pageX + 970, 158, gamecenterIcon.width, gamecenterIcon.height),	TextureFeedback(gamecenterIcon,gamecenterIcon_pressed), ScaleMode.ScaleAndCrop);
					if(popupState == PopupState.none && GUI.Button(new Rect(pageX + 970, 158, gamecenterIcon.width, gamecenterIcon.height),string.Empty, nullStyle)) {

						ClickSound();
						ClickedTexture(gamecenterIcon);
						if(GameCenterBinding.isPlayerAuthenticated()){
							// Opens today's Game Center leaderboard with ID "track" plus the
							// one-based page number, or asks for login first.
							GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.Today, "track" + (i+1));
						}else{
							GameCenterBinding.authenticateLocalPlayer();
						}
						
					}
				}


				// Track tab: artwork, special pickup badge, medals, best time, medal target times
				// and rewards, stats and the screenshot with lock or start behaviour.
				if(showTrack){
					bool trackLocked = !Unlocks.CanPlayTrack(i);
					CenterTexture(pageX + 512, 415 + extraSpace, trackselect_Background);
					
					CenterTexture(pageX + 295, 319 + extraSpace, iconLevelSelect[track.ID]);
					if(Unlocks.HasSpecialPickupForLevel(track)){
						GUI.DrawTexture(new Rect(pageX + 27, 266+extraSpace, 95, 95), trackselect_SpecialPickupON);
					}
					
					
					// medals is indexed by the medal enum value, and entry 0 is treated as no
					// medal and not drawn.
					Texture2D medal = medals[(int)Unlocks.GetMedalForLevel(i)];
					if(medal != medals[0]){
						PlainTexture(pageX + 24, 156 + extraSpace, medal);
					}
					//Time Goals
					if((int)Unlocks.GetMedalForLevel(i) >= 1){
						GUI.DrawTexture(new Rect(pageX + 294 + 98, 540, 50, 50), medals[1]);
					}
					if((int)Unlocks.GetMedalForLevel(i) >= 2){
						GUI.DrawTexture(new Rect(pageX + 145, 521, 50, 50), medals[2]);
					}
					if((int)Unlocks.GetMedalForLevel(i) >= 3){
						GUI.DrawTexture(new Rect(pageX + 294 - 26, 472, 50, 50), medals[3]);
					}
					
					string bestTime = "--:--.--";
					// A best time of 0 or less means no time set, shown as dashes.
					if(Unlocks.GetBestTimeForLevel(track) > 0){
						bestTime = GameGUI.FormatedTimeString(Unlocks.GetBestTimeForLevel(track));
					}

					

					if(!trackLocked){
						SmallText(pageX + 300, 650 + extraSpace,"Your best time: " + bestTime);
					}else{
						SmallText(pageX + 300, 650 + extraSpace,"TRACK LOCKED");
					}

					SmallText(pageX + 285+17-140, 563 + extraSpace, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Silver)));
					SmallText(pageX + 291, 513 + extraSpace, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Gold)));
					SmallText(pageX + 285-11+140, 583 + extraSpace, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Bronze)));

					Color mainTxt = new Color(1,1,1,0.5f);
					Color shadow = new Color(0,0,0,0.5f);
					SmallestText(pageX + 291, 533 + extraSpace, Unlocks.GetCreditsForMEdalAndLevel(i, Unlocks.Medals.Gold).ToString("N0") + " Cash", mainTxt, shadow);
					SmallestText(pageX + 285+17-140, 588 + extraSpace, Unlocks.GetCreditsForMEdalAndLevel(i, Unlocks.Medals.Silver).ToString("N0") + " Cash", mainTxt, shadow);
					SmallestText(pageX + 285-11+140, 603 + extraSpace, Unlocks.GetCreditsForMEdalAndLevel(i, Unlocks.Medals.Bronze).ToString("N0") + " Cash", mainTxt, shadow);
					
					
					GUI.color = Color.white;
					SmallerMidText(pageX + 542, 482 + extraSpace -8, "LENGTH: ",mainTxt,shadow);
					SmallerMidText(pageX + 542, 531 + extraSpace -8, "CORNERS: ",mainTxt,shadow);
					SmallerMidText(pageX + 542, 580 + extraSpace -8, "SUGGESTED CAR: ",mainTxt,shadow);
					SmallerMidText(pageX + 542, 629 + extraSpace -8, "CASH TO BE EARNED: ",mainTxt,shadow);
					
					SmallerMidText(pageX + 542+205, 482 + extraSpace -8, "TIME: ",mainTxt,shadow);
					SmallerMidText(pageX + 542+205, 531 + extraSpace -8, "JUMPS: ",mainTxt,shadow);
					mainTxt = Color.white;
					shadow = Color.black;
					SmallerMidText(pageX + 542+110, 482 + extraSpace -8, Unlocks.GetLevelKM(i) + " KM ",mainTxt,shadow);
					SmallerMidText(pageX + 542+120, 531 + extraSpace -8, Unlocks.GetLevelCorners(i),mainTxt,shadow);
					SmallerMidText(pageX + 542+200, 580 + extraSpace -8, Unlocks.GetRequiredCar(i).ToUpper(),mainTxt,shadow);
					// Cash still to earn up to gold given the medal held; 0 shows COMPLETED, which
					// is checked before the "-" for unavailable tracks.
					int extraCash =  Unlocks.GetTotalCreditsForMEdalAndLevel(i, Unlocks.Medals.Gold, Unlocks.GetMedalForLevel(i));
					string extraCashString = extraCash.ToString("N0");
					if(!track.available){
						extraCashString = "-";
					}
					SmallerMidText(pageX + 542+240, 629 + extraSpace -8, ((extraCash == 0)?"COMPLETED":extraCashString) + " ",mainTxt,shadow);
					SmallerMidText(pageX + 542+205+60, 482 + extraSpace -8, Unlocks.GetLevelSetting(i).ToUpper(),mainTxt,shadow);
					SmallerMidText(pageX + 542+205+110, 531 + extraSpace -8, Unlocks.GetLevelJumps(i),mainTxt,shadow);
					
					// Locked page: screenshot, overlay, then blackPixel drawn twice to darken it
					// under the lock medal.
					if(trackLocked){
						PlainTexture(pageX + 24, 156 + extraSpace, lockedMedal);
						GUI.DrawTexture(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width -3,levelScreenshot[track.ID].height),levelScreenshot[track.ID]);
						GUI.DrawTexture(new Rect(pageX + 543,234f,screenShotOverlay.width -3,screenShotOverlay.height),screenShotOverlay);
						GUI.DrawTexture(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width - 3,levelScreenshot[track.ID].height),blackPixel);
						GUI.DrawTexture(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width - 3,levelScreenshot[track.ID].height),blackPixel);
						if(reversedTrack){//(R)
							GUI.color = new Color(1,1,1, 0.2f);
							SmallestText(pageX  + 739, 470f, "(R) = Reversed", Color.white, Color.black);
							GUI.color = Color.white;
						}
						if(!track.available){//not available in webplayer
							SmallestText(pageX  + 747, 360f, "This track is only available in the\n    mobile version of the game.", Color.white, Color.black);
						}else{
							GUI.DrawTexture(new Rect(pageX + 570, 303, unlockTrackButton.width, unlockTrackButton.height), unlockTrackButton);
							SmallestText(pageX  + 738, 410f, "Bronze medal in " + Unlocks.GetLevelName(i-1) + " required\n       or unlock now for " + (cost).ToString("N0") + " Cash.", Color.white, Color.black);
							// The buy click is ignored within 0.1 s of scrolling, so releasing a
							// swipe over the screenshot does not buy the track.
							if(popupState == PopupState.none && GUI.Button(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width -3,levelScreenshot[track.ID].height), string.Empty, nullStyle) && !HasJustScrolled()){
								
								MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_Buy_Button_Press","track", (i+1) +  "");

								// A failed purchase plays the not-enough sound here and again
								// inside the transaction call, which may also open a popup.
								bool succesfullyBought = Unlocks.BuyTrack(i);
								if(succesfullyBought){
									PlayBuySound();
								}else{
									audio.PlayOneShot(notEnoughCredits);
								}
							}
						}
					}else{

						GUI.DrawTexture(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width -3,levelScreenshot[track.ID].height),levelScreenshot[track.ID]);
						GUI.DrawTexture(new Rect(pageX + 543,234f,screenShotOverlay.width -3,screenShotOverlay.height),screenShotOverlay);
						if(canPlayTrack){

							// With a null org, TextureFeedback returns null unless the image was
							// just pressed, so the dark flash is drawn only during the 0.1 s after
							// a click.
							if(TextureFeedback("trackImage",null, blackPixel) != null){
								GUI.DrawTexture(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width -3,levelScreenshot[track.ID].height), TextureFeedback("trackImage",null, blackPixel), ScaleMode.StretchToFill);
							}
							if(popupState == PopupState.none && GUI.Button(new Rect(pageX + 543,234f,levelScreenshot[track.ID].width -3,levelScreenshot[track.ID].height), string.Empty, nullStyle)  && !HasJustScrolled()){
								ClickSound();
								ClickedTexture("trackImage");
								StartCoroutine(SelectTrack(track,reversedTrack));
							}
						}

					}
				}else{//highscores
					// Highscore tab: local list always, friends and world lists only when that
					// data exists, else dark panels marked NOT AVAILABLE.
					CenterTexture(pageX + 512, 415 + extraSpace, trackselect_highscores);
					GUI.DrawTexture(new Rect(pageX  + 364, 267, highscoreLine.width, highscoreLine.height), highscoreLine);
					GUI.DrawTexture(new Rect(pageX  + 661, 267, highscoreLine.width, highscoreLine.height), highscoreLine);
					
					
					GUI.DrawTexture(new Rect(pageX  + 178, 230, local.width, local.height), local);
					GUI.DrawTexture(new Rect(pageX  + 468, 230, friends.width, friends.height), friends);
					GUI.DrawTexture(new Rect(pageX  + 765, 230, world.width, world.height), world);

					// The score arrays are indexed by page number, and the three lists share their
					// scroll positions across pages.
					highscoreScrollPos1 = ShowHighscore(new Rect(pageX  + 77, 270, 289, 426), i, HighscoreOptions.Local, Leaderboards.localScoreArray[i], highscoreScrollPos1);
					if(isChallengesEnabled){
						GUI.DrawTexture(new Rect(pageX  + 370, 631, challengeButton.width, challengeButton.height),TextureFeedback(challengeButton,challengeButtonPressed), ScaleMode.ScaleAndCrop);
						if(popupState == PopupState.none && GUI.Button(new Rect(pageX  + 370, 631, challengeButton.width, challengeButton.height),string.Empty,nullStyle)){
							MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_ChallengeFriend_Button_Press","track", (i+1) +  "");

							ClickedTexture(challengeButton);
							ClickSound();
							SwitchPopupState(PopupState.challengeFriends);
							MINEVELSocialPlugins.SP.GetFriends();
						}
					}

					if(Unlocks.WeHaveFriendsOrWorldHighscore()){
						highscoreScrollPos2 = ShowHighscore(new Rect(pageX  + 370, 270, 293, 370), i, HighscoreOptions.Friends, Leaderboards.friendsScoreArray[i], highscoreScrollPos2);
						highscoreScrollPos3 = ShowHighscore(new Rect(pageX  + 667, 270, 291, 430), i, HighscoreOptions.World, Leaderboards.worldScoreArray[i], highscoreScrollPos3);
					}else{
						GUI.DrawTexture(new Rect(pageX  + 370,268, 291, 429), blackPixel);
						GUI.DrawTexture(new Rect(pageX  + 667,268, 289, 429), blackPixel);

						GUI.DrawTexture(new Rect(pageX  + 944, 687, hackEdge.width, hackEdge.height),hackEdge);
						string description = "NOT AVAILABLE";
						GUI.color = new Color(1,1,1,0.9f);
						StyledText(512 + pageX,318,description,skin.FindStyle("HighscoreText"),2, new Color(0.6f,0.6f,0.6f,0.6f), new Color(0,0,0,0.6f));
						StyledText(806 + pageX,318,description,skin.FindStyle("HighscoreText"),2, new Color(0.6f,0.6f,0.6f,0.6f), new Color(0,0,0,0.6f));
						GUI.color = Color.white;
					}
				}
			}
		}
		GUI.EndScrollView();

		// Shows the friend's challenge time; Quit Challenge sets the index to -1, which unlocks
		// paging from the next frame.
		if(MINEVELSocialPlugins.challengeTrack0Format != -1){
			GUI.color = new Color(1f, 0.95f,0.4f);
			SmallText(215, 190, "Challenge time: " + GameGUI.FormatedTimeString(MINEVELSocialPlugins.challengeTime));
			GUI.color = Color.white;
			GUI.DrawTexture(new Rect(107, 118, trackselect_QuitChallenge.width,trackselect_QuitChallenge.height),TextureFeedback(trackselect_QuitChallenge,trackselect_QuitChallengePressed));
			if(GUI.Button(new Rect(107,118, trackselect_QuitChallenge.width, trackselect_QuitChallenge.height),string.Empty,nullStyle)){
				ClickedTexture(trackselect_QuitChallenge);
				ClickSound();
				MINEVELSocialPlugins.challengeTrack0Format = -1;
			}
		}

		if(!locked){
			// Dots are 40 apart and centred: with 10 tracks the first dot is at 512 - 200 = 312.
			int dotStart = guiScaleWidth / 2 - 40 * maxLevel / 2;
			for(int i = 0; i < maxLevel; i++){
				// The current page's dot is white; others take their medal colour from
				// pagerTrackButton.
				if(popupState == PopupState.none && PlainButton(dotStart, 713, (level == i)?dotWhite:pagerTrackButton(i))) {
					ClickSound();
					MINEVELAnalyticsLayer.TrackEvent ("Scene_Track_PageDot_Button_Press","DotNR", (i+1) +  "");
					
					// A dot jumps straight to its page and cancels any pending glide.
					horScrollPos = new Vector2(i * guiScaleWidth,0);
					overrideGoToPage = -1;
				}
				dotStart += 40;
			}
			// Once no highscore drag is held, the press flag resets so the next drag must begin
			// with a fresh press.
			if(!isScrollingHighscore){
				startedScrollignHighscore = false;
			}
		}

		if(Tutorial.state == TutorialState.TrackWindow){
			Tutorial_TrackWindow();
		}
	}


	/// <summary>
	/// Draws one scrollable highscore list of 60-pixel rows and returns its new scroll offset,
	/// which the caller stores; it also starts a drag when a press begins inside it.
	/// </summary>
	Vector2 ShowHighscore(Rect position, int i, HighscoreOptions thisHighscore, List<Unlocks.ScoreEntry> scores, Vector2 highscoreScrollPos){
		int spacer = 60;
		// The content holds one row more than there are scores.
		float scrollableSpace = spacer * (scores.Count+1);
		
		Rect viewArea = new Rect(0, 0, 260, scrollableSpace);
		
		Rect scrollposition = position;
		
		// Only the list being dragged takes the touch scroller's per-frame delta.
		if(thisHighscore == scrollingHighscore){
			highscoreScrollPos.y += GUITouchScroll.SP.currentDiff;
		}
		
		highscoreScrollPos = GUI.BeginScrollView(scrollposition, highscoreScrollPos, viewArea, false, false );
		// rank starts at -1 and extraY is taken before the increment, so the culling test uses the
		// previous row's offset: score 0 tests -60 but draws at 0.
		int rank = -1;
		for(int nr = 0; nr < scores.Count; nr++){
			float extraY = rank*spacer;
			rank++;

			// Skips rows more than two rows above the view top or 600 pixels below it, so long
			// lists only draw what can be seen.
			if(extraY < highscoreScrollPos.y - spacer*2) continue;
			if(extraY > highscoreScrollPos.y + 600) continue;

			int extra = 5;
			Unlocks.ScoreEntry score = scores[nr];
			string usrName = score.name;
			// The player's own row shows the current name from prefs, so a renamed player sees the
			// new name.
			if(score.isMine){
				usrName = PlayerPrefs.GetString("playerName", score.name);
			}
			Color addColor = Color.white;

			StyledText(4,rank*spacer + 22,(rank + 1) + "",skin.FindStyle("HighscoreText"),0,new Color(1,1,1,0.8f), new Color(0,0,0,0.8f));
			// Own rows are yellow; a friend's row in the local or world list is pale yellow, and
			// that colour wins when both apply.
			if(score.isMine){
				addColor = new Color(1f,0.95f,0.4f);
			}
			if(score.isFriend && thisHighscore != HighscoreOptions.Friends){
				addColor = new Color(1f,1f,0.8f);
			}

			// Names are cut shorter as rank numbers widen: ranks 1 to 9 keep 13 characters or 12
			// plus "..", 10 to 99 keep 12 or 11 plus "..", above that 8 or 7 plus "..". Rank 5
			// with "SuperLongRacerName" shows "SuperLongRac..".
			if(rank+1 < 10){
				if(usrName.Length > 13){
					usrName = usrName.Substring(0,12) + "..";
				}
				StyledText(42+extra-24,rank*spacer + 22,usrName,skin.FindStyle("HighscoreText"),0,addColor, Color.black);
			}else if(rank+1 < 100 && rank+1 >= 10){
				if(usrName.Length > 12){
					usrName = usrName.Substring(0,11) + "..";
				}
				StyledText(42+extra-10,rank*spacer + 22,usrName,skin.FindStyle("HighscoreText"),0,addColor, Color.black);
			}else{
				if(usrName.Length > 8){
					usrName = usrName.Substring(0,7) + "..";
				}
				StyledText(42+extra,rank*spacer + 22,usrName,skin.FindStyle("HighscoreText"),0,addColor, Color.black);
			}

			StyledText(186,rank*spacer + 22,GameGUI.FormatedTimeString(score.time),skin.FindStyle("HighscoreText"),0,addColor, Color.black);
			GUI.DrawTexture(new Rect(0, rank*spacer + spacer - 2, trackSelect_line.width+100, trackSelect_line.height), trackSelect_line);
			GUI.color = Color.white;
			// In the friends list, when challenges are on, a whole row is a button that challenges
			// that friend on this track.
			if(isChallengesEnabled && thisHighscore == HighscoreOptions.Friends){
				if(popupState == PopupState.none && GUI.Button(new Rect(0, rank*spacer -2, trackSelect_line.width+100, 60),string.Empty,nullStyle)) {
					MINEVELSocialPlugins.SendGCChallenge(i, score.playerID);
				}
			}
		}
		// rank still -1 means no rows were seen, so the list is empty.
		if(rank == -1){
			StyledText(145,50,"NO TIMES YET",skin.FindStyle("HighscoreText"),2);
		}
		GUI.EndScrollView();
		
		// The list rect is in scroll-view content space, so horScrollPos.x is subtracted to
		// compare it with the screen-space mouse.
		if(Input.GetMouseButton(0)){
			if(!isScrollingHighscore){
				Rect checkScrollpos = new Rect(
					position.x - horScrollPos.x,
					position.y,
					position.width,
					position.height
					);
				// Maps screen pixels into the 1024x768 layout; y stays bottom-up, and
				// IsInputInsideRect flips it.
				Vector3 mousePos = new Vector3(Input.mousePosition.x * ((float)guiScaleWidth/Screen.width), Input.mousePosition.y * ((float)guiScaleHeight/Screen.height), 0);
				if(IsInputInsideRect(mousePos,checkScrollpos)){
					// Only a press that begins inside the list claims it; holding then sets
					// isScrollingHighscore until Update sees the release.
					if(Input.GetMouseButtonDown(0)){
						startedScrollignHighscore = true;
						scrollingHighscore = thisHighscore;
					}
					if(startedScrollignHighscore)
						isScrollingHighscore = true;
				}
			}
		}
		return highscoreScrollPos;
	}
	
	
	/// <summary>
	/// Flips input y from bottom-up to GUI top-down; the strict comparisons exclude points exactly
	/// on the edge.
	/// </summary>
	bool IsInputInsideRect(Vector2 input, Rect rec){
		return input.x > rec.xMin && input.x < rec.xMax && guiScaleHeight - input.y > rec.yMin && guiScaleHeight - input.y < rec.yMax;
	}
	
	/// <summary>
	/// Resets all three list scrolls even when the selection is unchanged, but plays the click only
	/// on a real change.
	/// </summary>
	void SelectScoreView(HighscoreOptions newSel){
		highscoreScrollPos1 = Vector2.zero;
		highscoreScrollPos2 = Vector2.zero;
		highscoreScrollPos3 = Vector2.zero;
		if(scoreOption == newSel){
			return;
		}
		scoreOption = newSel;
		ClickSound();
	}
	
	enum HighscoreOptions { Local, Friends, World, None }
	
	/// <summary>
	/// Draws the label three times: black at 0.3 alpha two pixels down-right, black at 0.7 one
	/// pixel off, then the caller's text in the colour it had on entry.
	/// </summary>
	void ShadowLabel(Rect normalRect, string text, GUIStyle style){
		Color color = GUI.color;
		normalRect = new Rect(normalRect.x+2, normalRect.y+2, normalRect.width, normalRect.height);
		GUI.color = new Color(0,0,0,0.3f);	
		GUI.Label(normalRect, text, style);
		normalRect = new Rect(normalRect.x - 1, normalRect.y - 1, normalRect.width, normalRect.height);
		GUI.color = new Color(0,0,0,0.7f);	
		GUI.Label(normalRect, text, style);
		normalRect = new Rect(normalRect.x - 1, normalRect.y - 1, normalRect.width, normalRect.height);
		GUI.color = color;
		GUI.Label(normalRect, text, style);
	}

	/// <summary>
	/// After 0.2 s, saves the track by legacy ID (ResetScroller maps it back to a page), logs the
	/// chosen car's stats, advances the tutorial, sets reverse mode and starts loading.
	/// </summary>
	IEnumerator SelectTrack(TrackData track, bool reverse){
		yield return new WaitForSeconds(0.2f);
		PlayerPrefs.SetInt("LastSelectedTrack", track.legacyHighscoreID);
		
		Dictionary <string, string> data = new Dictionary<string, string> ();
		data["track"] = track.title;
		data["TimeInMainMenu"] = Time.timeSinceLevelLoad + "";
		data["car"] = MainMenuCarSpawner.selectedCarStat.title;
		data["car_nitro"] = MainMenuCarSpawner.selectedCarStat.minNitro + "";
		data["car_speed"] = MainMenuCarSpawner.selectedCarStat.minTopspeed + "";
		data["car_acceleration"] = MainMenuCarSpawner.selectedCarStat.minAccel + "";
		data["car_handling"] = MainMenuCarSpawner.selectedCarStat.minHandling + "";


		
		MINEVELAnalyticsLayer.TrackEvent ("Game_track_start", data);

		if(Tutorial.state == TutorialState.TrackWindow){
			Tutorial.NextTut();
		}
		
		GameSettings.reverseMode = reverse;
		selectedTrack = track;
		StartCoroutine(StartGame());
	}
	

	/// <summary>
	/// Runs on every screen switch: clears drags and list scrolls, returns paging to x 0, then sets
	/// overrideGoToPage so Update glides to the remembered track or car page.
	/// </summary>
	void ResetScroller(){
		isScrollingHighscore = false;
		highscoreScrollPos1 = Vector2.zero;
		highscoreScrollPos2 = Vector2.zero;
		highscoreScrollPos3 = Vector2.zero;
		horScrollPos = Vector2.zero;
		lastTouchPos = Vector3.zero;
		beganTouchPos = Vector3.zero;
		lastPageVisit = -1;
		overrideGoToPage = -1;
		int newPage = -1;
		if(menuState == MainMenuState.selectTrack){
			maxItems = Unlocks.GetTotalLevels();
			// The legacy ID is first copied into newPage; if it is 0 or more it is replaced by
			// that track's page ID, and -1 stays -1 so no glide is set.
			int legacyHighscoreID = newPage = PlayerPrefs.GetInt("LastSelectedTrack", -1);
			if(legacyHighscoreID >= 0){
				newPage = Unlocks.GetTrackDataByLegacyID(legacyHighscoreID).ID;
			}

			// A running challenge wins and opens its track; a gold with best time opens the
			// highscore tab; otherwise viewNextTrack moves one page on if one exists. With track
			// ID 3 of 10 and viewNextTrack set, the page becomes 4.
			if(MINEVELSocialPlugins.challengeTrack0Format > -1){
				newPage = MINEVELSocialPlugins.challengeTrack0Format;
			}else if(NGUIhooks.hadBestTimeAndGold){
				viewNextTrack = false;
				showTrack = false;
			}else if(viewNextTrack && newPage < maxItems-1){
				newPage ++;
			}else{
				viewNextTrack = false;
			}
		}else{
			maxItems = Unlocks.GetTotalCars();
			// Car select reopens on the last selected car, or stays on page 0 when none was saved.
			newPage = PlayerPrefs.GetInt("LastSelectedCar", -1);
		}

		// The start page is reached by Update's glide from x 0, not by setting horScrollPos
		// directly.
		if(newPage != -1){
			overrideGoToPage = newPage;
		}
	
	}

	/// <summary>
	/// True for 0.1 s after the scroll position last changed, including movement from the snap
	/// glide.
	/// </summary>
	bool HasJustScrolled(){
		return lastScrollTime > Time.time - newScreenDelayFeedbackTime;
	}

	/// <summary>
	/// Per-frame input and animation: background crossfade, page dragging and snapping for track
	/// and car select, car-select camera tilt and car rotation, and taps on cars. Nothing runs
	/// while a popup is open.
	/// </summary>
	void Update () {
		if(popupState != PopupState.none){
			return;
		}
		if(Input.GetMouseButtonUp(0)){
			isScrollingHighscore = false;
		}

		// While the flag is set, adds 100 per second to the saved nitro tank until it passes 100.
		if(FillNitro && PlayerPrefs.GetFloat("nitroTank") <= 100){
			PlayerPrefs.SetFloat("nitroTank",PlayerPrefs.GetFloat("nitroTank") + Time.deltaTime * 100);
		}
		// Without the dotted background object, none of the paging or camera logic below runs.
		if(bgDotted == null)
			return;
		
		// Off the main screen the dotted overlay is shown and the back plane goes black; on it,
		// backgrounds cycle.
		if(menuState != MainMenuState.main){
			bgDotted.gameObject.SetActive(true);
			bgImagePlane2.renderer.material.color = new Color(0,0,0,1);
		}else{
			bgDotted.gameObject.SetActive(false);
			ChangeBackground();	
		}
		
		// Fades the front plane's alpha by 0.5 per second, about 2 s from full; at 0 it takes the
		// back plane's texture, turns opaque again and ends the fade.
		if(bgFadeOut && menuState == MainMenuState.main){
			Material bgMat1 = bgImagePlane.renderer.material;
			bgMat1.color = new Color(bgMat1.color.r,bgMat1.color.g,bgMat1.color.b, bgMat1.color.a -0.5f * Time.deltaTime);
			if(bgImagePlane.renderer.material.color.a <= 0){
				bgImagePlane.renderer.material.mainTexture = bgImagePlane2.renderer.material.mainTexture;
				bgImagePlane.renderer.material.color = new Color(0,0,0,1);
				bgFadeOut = false;
			}		
			
		}
		

		// Any change in whole-pixel scroll, by drag or glide, stamps lastScrollTime for
		// HasJustScrolled.
		if(lastX != (int)horScrollPos.x){
			lastScrollTime = Time.time;
		}
		lastX = (int)horScrollPos.x;

		int level = (int)Mathf.Round(horScrollPos.x / guiScaleWidth);
		// wantedPage is false only while a glide to another page is pending; drags are refused
		// until it arrives.
		bool wantedPage = overrideGoToPage == -1 || overrideGoToPage == level;

		// Eases the vertical drag toward 0 at a rate of about 3 per second and snaps it to 0 below
		// 0.01.
		verticalScroll = Mathf.Lerp(verticalScroll, 0, Time.deltaTime *3);
		if(Mathf.Abs(verticalScroll) < 0.01f){
			verticalScroll = 0;
		}

		bool physicsBlock = false;
		if(menuState == MainMenuState.selectCar){
			// Reads the root's pitch the first time car select runs so the first drag starts from
			// where the camera is.
			if(desiredRotX == -1){
				desiredRotX = camCalculate_RotateRoot.eulerAngles.x;
			}
			Transform cam = Camera.main.transform;
			if(carRotateTarget != null){
				//Check if touched
				float difference = Vector3.Distance(beganTouchPos, Input.mousePosition);
				if(difference > 30){//hold
					Vector3 delta = Input.mousePosition - lastTouchPos;
					//Horizontal rotate
					carRotateTarget.GetComponent<Rotator>().AddForce(delta.x);
					//Vertical rotate and move camera
					float dpi = Screen.dpi > 0 ? Screen.dpi : 96f;
					// Vertical drag speed falls as screen DPI rises: at 96 DPI the factor is
					// 73.424 - 23.424 = 50; screens reporting no DPI use 96.
					float scaleDPIminus = 73.424f - dpi * 0.244f;
					desiredRotX -= (delta.y) * Time.deltaTime * scaleDPIminus;
					// Camera pitch stays between 10 and 60 degrees.
					desiredRotX = Mathf.Clamp(desiredRotX, 10, 60);
				}
				lastTouchPos = Input.mousePosition;
			}else{
				// With no car held, the target pitch eases back toward 26.3 degrees.
				desiredRotX = Mathf.Lerp(desiredRotX, 26.3f, Time.deltaTime);
			}
			// The actual pitch follows the target at a fraction of 10 times deltaTime per frame,
			// smoothing the drag.
			camCalculate_RotateRoot.eulerAngles = new Vector3(Mathf.Lerp(camCalculate_RotateRoot.eulerAngles.x, desiredRotX, Time.deltaTime*10), 0, 0); 
			
			// The main camera copies the helper's rotation and its y and z, keeping its own x,
			// which the paging code sets.
			cam.rotation = camCalculate_Target.rotation;
			cam.position = new Vector3(cam.position.x, camCalculate_Target.position.y, camCalculate_Target.position.z);
		}
		

		bool movingBlockTemp = tempLockTrackSelect && menuState == MainMenuState.selectTrack;
		// A pending page glide, like a challenge lock, blocks new drags until it finishes.
		bool movingBlockTempPageDotClick = overrideGoToPage != -1;

		// During the first tutorial steps up to the track window, all paging is off.
		if(Tutorial.DoingTutorial() && Tutorial.state <= TutorialState.TrackWindow){
			physicsBlock = true;
		}

		if(!physicsBlock){
			if(menuState == MainMenuState.selectTrack || menuState == MainMenuState.selectCar) {
				// Press: cancels any glide and records the page and pointer where the drag began.
				if(!movingBlockTemp && !movingBlockTempPageDotClick && wantedPage && Input.GetMouseButtonDown(0)){
					overrideGoToPage = -1;
					lastPageVisit = (int)Mathf.Round(horScrollPos.x / guiScaleWidth); 
					lastTouchPos = beganTouchPos = Input.mousePosition;
				}
				// Drag: after 30 pixels, the axis of total movement decides; horizontal moves the
				// pages by the last frame's mouse movement, clamped to the first and last page.
				if(!movingBlockTemp && !movingBlockTempPageDotClick && wantedPage && Input.GetMouseButton(0)){//drag	
					float difference = Vector3.Distance(beganTouchPos, Input.mousePosition);
					if(difference > 30){
						Vector3 horDelta = lastTouchPos - Input.mousePosition;
						Vector3 totalDelta = beganTouchPos - Input.mousePosition;
						if(Mathf.Abs(totalDelta.x) > Mathf.Abs(totalDelta.y)){
							horScrollPos += new Vector2(horDelta.x, 0);
							float horMax = Mathf.Clamp(horScrollPos.x, 0, (maxItems -1) * guiScaleWidth);
							horScrollPos = new Vector2(horMax, horScrollPos.y);
							verticalScroll = 0;
						}else if(!movingBlockTemp){
							if(isScrollingHighscore){
								verticalScroll = horDelta.y * 0.5f;
							}
						}
						lastTouchPos = Input.mousePosition;
					}
				}else{//elastic distribution

					int curLerpPos = (int)horScrollPos.x;
					int curMaxPos = level * guiScaleWidth;

					int pageTarget = level;
					
					
					
					// Keyboard or gamepad horizontal input asks for the next or previous page,
					// clamped to the valid range.
					if(!movingBlockTemp && Input.GetButtonDown("Horizontal")) {
						overrideGoToPage = level + ((Input.GetAxis("Horizontal") > 0)?1:-1);
						overrideGoToPage = Mathf.Clamp(overrideGoToPage,0,maxItems -1);
					}					

					// A short swipe still changes page: on the page where the drag began, ending
					// more than 50 pixels past its start moves to the neighbour. Example: page 2
					// starts at 2048, release at 2110 rounds to 2, 62 beyond, so the target is
					// page 3.
					if(level == lastPageVisit){
						if(curLerpPos - curMaxPos > 50){
							pageTarget = Mathf.Clamp(level + 1, 0, maxItems -1);
						}else if(curLerpPos - curMaxPos < -50){
							pageTarget = Mathf.Clamp(level - 1, 0, maxItems -1);
						}
					}

					int lerpTarget = pageTarget;


					// A pending override page wins over the swipe target.
					if(overrideGoToPage != -1){
						lerpTarget = overrideGoToPage;
					}


					int lerpVal = lerpTarget * guiScaleWidth;



					// Moves 10 times deltaTime of the remaining distance per frame, about 16
					// percent at 60 fps; the int cast can freeze near the end, so a stuck frame
					// steps one pixel.
					int newVal = (int)Mathf.Lerp(curLerpPos,lerpVal,Time.deltaTime*10);
					if(curLerpPos == newVal && newVal != lerpVal){
						newVal += lerpVal > curLerpPos?1:-1;
					}
					// Within 5 pixels counts as arrived: the current page becomes the drag origin
					// and the override is cleared, which allows drags again.
					if(Mathf.Abs(newVal - lerpVal) < 5){
						if(lastPageVisit != level){
							lastPageVisit = level;
						}
						overrideGoToPage = -1;
					}

					// A whoosh plays when the target page changes, unless a glide toward some
					// other page is still running.
					if(lastPage != pageTarget){
						if(overrideGoToPage == -1 || overrideGoToPage == pageTarget){
							audio.PlayOneShot(wooshSound);
						}
					}
					horScrollPos = new Vector2(newVal,0);
					
					lastPage = pageTarget;
				}
				
				
			}
			// The car camera's x follows the fractional page times the spawner's car spacing, so
			// cars slide with the pager.
			if(menuState == MainMenuState.selectCar){
				float carLevel = (horScrollPos.x / guiScaleWidth)*MainMenuCarSpawner.SP.carSpacing;
				carCamera.transform.position = new Vector3(carLevel,carCamera.transform.position.y,carCamera.transform.position.z);
			}
		}
		if(menuState == MainMenuState.selectCar){
			CarStats selectedCar = Unlocks.GetCarStats(level);
			if(Input.GetMouseButtonDown(0)){		
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// A press that hits anything within 100 units grabs the current page's car as the
				// rotation target.
				if(Physics.Raycast(ray, out hit, 100)) {
					carRotateTarget = MainMenuCarSpawner.SP.GetCarInstantiatedTrans(level);
					lastTouchPos = beganTouchPos = Input.mousePosition;
				}				
			}	
			// On release a tap (under 40 pixels, not just scrolled, away from the outer 10 percent
			// edges) paints an owned car; on a locked car it runs a transaction that cannot
			// succeed, which plays the not-enough sound and opens the cash popup.
			if(Input.GetMouseButtonUp(0)){
				if(carRotateTarget != null){
					if(!HasJustScrolled()){
						//normal touch
						if(Vector3.Distance(beganTouchPos, Input.mousePosition) < 40){
							if(Input.mousePosition.x > Screen.width * 0.1f){
								//for paint
								if(Input.mousePosition.x < Screen.width * 0.9f){
									if(Unlocks.HasUnlockedCar(selectedCar)){
										MainMenuCarSpawner.SP.NextCarColor(level);
										audio.PlayOneShot(paintSound);
										if(Tutorial.DoingTutorial() && Tutorial.state == TutorialState.CarMain){
											Tutorial.NextTut();
										}
									}else if(!CanAffordCar(selectedCar) && MayBuyCar(selectedCar) == string.Empty){
										CreditsTransaction(selectedCar.unlockCosts);
									}
								}
							}
						}
					}
				}
				// Every release drops the rotation target, whether or not it was a tap.
				carRotateTarget = null;
			}
		}
	}

	/// <summary>
	/// Draws car select: credits, back and select buttons, car name, arrows, colour strip, three
	/// upgrade bars, nitro tank, unlock button or locked message, page dots and tutorial hints.
	/// </summary>
	void MenuCar() {
		int maxLevel = Unlocks.GetTotalCars();
		int level = (int)Mathf.Round(horScrollPos.x / guiScaleWidth);
		CarStats selectedCar = Unlocks.GetCarStats(level);
		
		if(M2HIAP.canBuyCredits && !Tutorial.DoingTutorial()){
			if(popupState == PopupState.none && PlainButton(332, 83, carSelect_Credits)){
				SwitchPopupState(PopupState.buycredits);
				ClickSound();
			}
			MediumTextLeft(493, 143, HWRUtils.GetCredits ().ToString("N0"));
		}else{
			GUI.Label(new Rect(325, 83,carSelect_CreditsNoBuy.width, carSelect_CreditsNoBuy.height),carSelect_CreditsNoBuy);
			MediumText(550, 143, HWRUtils.GetCredits ().ToString("N0"));
		}
		
		PlainTexture(0, 0, trackSelect_Topbar);

		GUI.DrawTexture(new Rect(0,12, trackSelect_MainMenu.width, trackSelect_MainMenu.height),TextureFeedback(trackSelect_MainMenu,trackSelect_MainMenuPressed), ScaleMode.ScaleAndCrop);
		if(popupState == PopupState.none && GUI.Button(new Rect(0,12, trackSelect_MainMenu.width, trackSelect_MainMenu.height),string.Empty,nullStyle)){
			ClickedTexture(trackSelect_MainMenu);
			ClickSound();
			SwitchState(MainMenuState.main);//back
		}
		// Select appears only for owned cars, and during the tutorial only from the CarSelect step
		// on.
		if(Unlocks.HasUnlockedCar(selectedCar)){
			if(Tutorial.state >= TutorialState.CarSelect  || !Tutorial.DoingTutorial()){
				GUI.DrawTexture(new Rect(750,12, trackSelect_SelectCar.width, trackSelect_SelectCar.height),TextureFeedback(trackSelect_SelectCar, trackSelect_SelectCarPressed), ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(750,12, trackSelect_SelectCar.width, trackSelect_SelectCar.height),string.Empty,nullStyle)){
					ClickedTexture(trackSelect_SelectCar);
					ClickSound();
					StartCoroutine(SelectCar(level));//track select
					if(Tutorial.state == TutorialState.CarSelect){
						Tutorial.NextTut();
					}
				}
			}
		}

		

		
		if(level < carSelect_CarNames.Length){
			CenterTexture(guiScaleWidth / 2, 55, carSelect_CarNames[level]);
		}else{
			CenterTexture(guiScaleWidth / 2, 55, carSelect_CarNames[0]);
		}


		if(!Tutorial.DoingTutorial() || Tutorial.state > TutorialState.TrackWindow){
			if(level != 0){
				GUI.DrawTexture(new Rect(0f, 390f, trackselect_ArrowLeft.width, trackselect_ArrowLeft.height),TextureFeedback(trackselect_ArrowLeft,trackselect_ArrowLeftPressed),ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(0f,390f,trackselect_ArrowLeft.width,trackselect_ArrowLeft.height),string.Empty,nullStyle)){
					
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Left_Button_Press","CarName",  selectedCar.title);
					
					ClickedTexture(trackselect_ArrowLeft);
					// Arrows here set the page target at once, without the delay the track screen
					// uses.
					overrideGoToPage = level-1;
				}
			}
			if(level != maxLevel - 1){
				GUI.DrawTexture(new Rect(912f, 390f, trackselect_ArrowRight.width,trackselect_ArrowRight.height),TextureFeedback(trackselect_ArrowRight,trackselect_ArrowRightPressed),ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(912f, 390f,trackselect_ArrowRight.width,trackselect_ArrowRight.height),string.Empty,nullStyle)){
					
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Right_Button_Press","CarName",  selectedCar.title);
					
					
					ClickedTexture(trackselect_ArrowRight);
					overrideGoToPage = level+1;
				}
			}
		}
		
		
		if(Unlocks.HasUnlockedCar(selectedCar)){
			// Five swatches show colours n-2 to n+2 around the current one; ReturnColor wraps the
			// indexes into the palette.
			int carColorNR = MainMenuCarSpawner.SP.GetCarColorNR(selectedCar);
			int pos = 163;
			
			GUI.color = MainMenuCarSpawner.GetColorByNumber(ReturnColor(carColorNR - 2));
			GUI.DrawTexture(new Rect(pos - 92 + 9, 165, carSelect_ColorBox.width, carSelect_ColorBox.height), carSelect_ColorBox);
			
			GUI.color = MainMenuCarSpawner.GetColorByNumber(ReturnColor(carColorNR - 1));
			GUI.DrawTexture(new Rect(pos - 37, 165, 40,carSelect_ColorBox.height), carSelect_ColorBox);
			
			
			
			GUI.color = MainMenuCarSpawner.GetColorByNumber(ReturnColor(carColorNR));
			GUI.DrawTexture(new Rect(pos, 165, carSelect_ColorBox.width, carSelect_ColorBox.height), carSelect_ColorBox);
			
			
			
			GUI.color = MainMenuCarSpawner.GetColorByNumber(ReturnColor(carColorNR + 1));
			GUI.DrawTexture(new Rect(pos + 46, 165, carSelect_ColorBox.width - 10, carSelect_ColorBox.height), carSelect_ColorBox);
			
			GUI.color = MainMenuCarSpawner.GetColorByNumber(ReturnColor(carColorNR + 2));
			GUI.DrawTexture(new Rect(pos  - 10 + 92, 165, carSelect_ColorBox.width, carSelect_ColorBox.height), carSelect_ColorBox);
			
			GUI.color = Color.white;
			Vector2 pos2 = new Vector2( 48,  155);
			
			StyledText(pos2.x, pos2.y-20, "COLOR",skin.FindStyle("LeftSmall"), 0);
			GUI.DrawTexture(new Rect(pos2.x, pos2.y, carSelect_ColorbarLeft.width, carSelect_ColorbarLeft.height),TextureFeedback(carSelect_ColorbarLeft,carSelect_ColorbarLeftPressed), ScaleMode.ScaleAndCrop);
			if(popupState == PopupState.none && GUI.Button(new Rect(pos2.x, pos2.y, carSelect_ColorbarLeft.width,  carSelect_ColorbarLeft.width),string.Empty,nullStyle)){
				ClickedTexture(carSelect_ColorbarLeft);
				audio.PlayOneShot(paintSound);
				MainMenuCarSpawner.SP.PrevCarColor(level);
				if(Tutorial.DoingTutorial() && Tutorial.state == TutorialState.CarMain){
					Tutorial.NextTut();
				}
			}
			GUI.DrawTexture(new Rect(pos2.x + carSelect_ColorbarLeft.width, pos2.y, carSelect_ColorbarRight.width, carSelect_ColorbarRight.height),TextureFeedback(carSelect_ColorbarRight,carSelect_ColorbarRightPressed), ScaleMode.ScaleAndCrop);
			if(popupState == PopupState.none && GUI.Button(new Rect(pos2.x + carSelect_ColorbarLeft.width, pos2.y, carSelect_ColorbarRight.width,  carSelect_ColorbarRight.width),string.Empty,nullStyle)){
				ClickedTexture(carSelect_ColorbarRight);
				audio.PlayOneShot(paintSound);
				MainMenuCarSpawner.SP.NextCarColor(level);
				if(Tutorial.DoingTutorial() && Tutorial.state == TutorialState.CarMain){
					Tutorial.NextTut();
				}
			}
		}
		
		// Upgrade bars are hidden during the tutorial until the top-speed step.
		if(!Tutorial.DoingTutorial() || Tutorial.state >= TutorialState.CarSpeedUpgrade){
			DrawUpgrade(43, 620, "TOP SPEED", selectedCar, selectedCar.minTopspeed, selectedCar.maxTopspeed);
			
			
			DrawUpgrade(369, 620, "ACCELERATION", selectedCar, selectedCar.minAccel, selectedCar.maxAccel);
			
			DrawUpgrade(695, 620, "HANDLING", selectedCar, selectedCar.minHandling, selectedCar.maxHandling);
		}

		// When an owned car has every stat at its max, the achievement is sent; this runs every
		// frame the car is shown.
		if(Unlocks.HasUnlockedCar(selectedCar) && selectedCar.minTopspeed >= selectedCar.maxTopspeed && selectedCar.minAccel >= selectedCar.maxAccel && selectedCar.minHandling >= selectedCar.maxHandling && selectedCar.minNitro >= selectedCar.maxNitro){
			
			Achievements.SP.AchieveFullyUpgradedVehicle();
		}

		// Nitro tank: empty frame, fill shifted 13 pixels per step, a cap covering steps above the
		// car's max, the level text and, if upgradable, a tap target.
		if(popupState == PopupState.none && (!Tutorial.DoingTutorial() || Tutorial.state >= TutorialState.CarSpeedUpgrade)){//show nitro tank	
			
				GUI.DrawTexture(new Rect(693, 100, carSelect_NitroEmpty.width, carSelect_NitroEmpty.height), carSelect_NitroEmpty);
				
				// Each nitro step is 13 pixels: the fill moves right 13 pixels per missing step
				// from 9, and its UV start moves with it so the right end of the texture shows.
				float uvOffset = (float)((selectedCar.minNitro * 13) + 163) / carSelect_NitroFilled.width;
				GUI.DrawTextureWithTexCoords(new Rect(744 + (9 - selectedCar.minNitro) * 13, 100, carSelect_NitroFilled.width, carSelect_NitroFilled.height), carSelect_NitroFilled, new Rect(1-uvOffset,0,1,1));
				
				// The cap covers 51 pixels plus 13 per step the car can never reach, so a car with
				// max 9 gets 51 pixels.
				float percentage = (float)(51 + (9 - selectedCar.maxNitro) * 13) / carSelect_NitroCap.width;
				GUI.DrawTextureWithTexCoords(new Rect(693, 100, carSelect_NitroCap.width * percentage, carSelect_NitroCap.height), carSelect_NitroCap, new Rect(0,0,percentage,1));

				StyledText(734, 136, "NITRO " + selectedCar.minNitro + "/" + selectedCar.maxNitro, skin.FindStyle("LeftSmall"), 0);
				
				
				if(Unlocks.HasUnlockedCar(selectedCar) && selectedCar.minNitro < selectedCar.maxNitro) {
					// Nitro step cost is (current level + car ID) times 25: level 2 on car 3 costs
					// 125.
					int cost = (selectedCar.minNitro + selectedCar.ID) * 25;
					if(!Tutorial.DoingTutorial()){
						GUI.DrawTexture(new Rect(909, 164, carSelect_ButtonOnly.width, carSelect_ButtonOnly.height), carSelect_ButtonOnly, ScaleMode.ScaleAndCrop);
						SmallText(811, 235, "Upgrade: $" + cost);
					}

					if(popupState == PopupState.none && !Tutorial.DoingTutorial() && GUI.Button(new Rect(693, 100, carSelect_NitroEmpty.width, carSelect_NitroEmpty.height), TextureFeedback(emptyhack,carSelect_NitroEmptyPressed), nullStyle)){
						
						MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Nitro_Button_Press","CarName",  selectedCar.title);
						
						ClickedTexture(emptyhack);
						
						// A paid step raises the level in the car stats and in the "carN<ID>"
						// pref.
						if(CreditsTransaction(cost)){
							audio.PlayOneShot(nitroFillSound);
							selectedCar.minNitro ++;
							PlayerPrefs.SetInt("carN" + selectedCar.ID, selectedCar.minNitro);
						}
					}
				}
			}
		
		
		
		// A locked car shows MayBuyCar's reason when there is one; otherwise an unlock button with
		// its price.
		if(!Unlocks.HasUnlockedCar(selectedCar)){
			if(MayBuyCar(selectedCar) != string.Empty){
				SmallText(guiScaleWidth/2, 486, MayBuyCar(selectedCar));
			}else{
				GUI.DrawTexture(new Rect(353, 495, carSelect_UnlockCar.width, carSelect_UnlockCar.height),TextureFeedback(carSelect_UnlockCar,carSelect_UnlockCarPressed), ScaleMode.ScaleAndCrop);
				if(popupState == PopupState.none && GUI.Button(new Rect(353, 495, carSelect_UnlockCar.width, carSelect_UnlockCar.height),string.Empty,nullStyle)  && !HasJustScrolled()){
					
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Buy_Button_Press","CarName",  selectedCar.title);
					
					BuyCar(selectedCar);
				}
				
				SmallText(514, 486, "$" + selectedCar.unlockCosts.ToString("N0") + " TO UNLOCK");
			}
		}
		
		if(!Tutorial.DoingTutorial() || Tutorial.state > TutorialState.TrackWindow){	
			
			// Dots are spaced one dot width plus 10 and centred on 512, with integer division for
			// the half width.
			int dotStart = guiScaleWidth /2 - ((dotWhite.width + 10 ) * maxLevel/2);
			for(int i = 0; i < maxLevel; i++){
				if(popupState == PopupState.none && GUI.Button(new Rect(dotStart, 713, 32, 32),(level == i)?dotWhite:pagerCarButton(Unlocks.GetCarStats(i)), nullStyle)){
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_PageDot_Button_Press","DotNR", (i+1) +  "");
					
					horScrollPos = new Vector2(i * guiScaleWidth,0);
					overrideGoToPage = -1;
				}
				dotStart += dotWhite.width + 10;
			}
		}
		if(Tutorial.state == TutorialState.CarMain){
			Tutorial_CarMain();
		}else if(Tutorial.state == TutorialState.CarSpeedUpgrade){
			Tutorial_CarSpeedUpgrade();
		}else if(Tutorial.state == TutorialState.CarSelect){
			Tutorial_CarSelect();
		}
	}

	/// <summary>
	/// Returns the first reason a car cannot be bought: title containing "LOCKED", too few specials
	/// (unless the cheat flag is on), or web-only lock. An empty string means it can be bought.
	/// </summary>
	string MayBuyCar(CarStats thisCar){
		if(thisCar.title.Contains("LOCKED")){
			return "This car is locked.\nMore tracks & cars will be added to this game in updates!";
		}else if(thisCar.requiredSpecials > Unlocks.GetTotalSpecials() && !CHEATCREDITS_AND_SPECIAL_CAR){
			return "Find the special pick up in every track to unlock this bonus car\n Special pick-ups found: " + Unlocks.GetTotalSpecials() + "/" + thisCar.requiredSpecials + "";
		}else if(thisCar.lockedInWeb){
			return "This car is available in the mobile version of the game.\nDownload this game for your Android or iOS device for free!\nSee the main menu screen for the download links.";
		}
		return string.Empty;
	}

	/// <summary>
	/// Wraps a colour index into the palette: with 8 colours, -1 gives 7, -2 gives 6 and 9 gives 1.
	/// Negatives are wrapped once, which covers the -2 to +2 offsets used here.
	/// </summary>
	int ReturnColor(int color){
		if(color < 0){
			return MainMenuCarSpawner.CAR_COLORS+color;
		}
		return color%MainMenuCarSpawner.CAR_COLORS;
	}
	
	bool CanAffordCar(CarStats thisCar){
		return HWRUtils.GetCredits() >= thisCar.unlockCosts;
	}
	
	/// <summary>
	/// The car is unlocked and its model reloaded only if the payment succeeds.
	/// </summary>
	void BuyCar(CarStats thisCar){
		if(CreditsTransaction(thisCar.unlockCosts)){
			audio.PlayOneShot(unlockedCarSound);
			Unlocks.UnlockCar(thisCar);
			MainMenuCarSpawner.SP.ReloadCar(thisCar.ID);
		}
	}
	
	/// <summary>
	/// Owned cars get a black dot, locked ones the no-car dot.
	/// </summary>
	Texture2D pagerCarButton(CarStats car){
		if(Unlocks.HasUnlockedCar(car)){
			return dotBlack;
		}else{
			return dotNoCar;
		}
	}
	/// <summary>
	/// Playable tracks show their best medal's colour or black without one; locked tracks show the
	/// no-car dot.
	/// </summary>
	Texture2D pagerTrackButton(int level){
		if(Unlocks.CanPlayTrack(level)){
			Unlocks.Medals medal = Unlocks.GetMedalForLevel(level);
			if(medal == Unlocks.Medals.Bronze){
				return dotBronze;
			}
			else if(medal == Unlocks.Medals.Silver){
				return dotSilver;
			}
			else if(medal == Unlocks.Medals.Gold){
				return dotGold;
			}
			return dotBlack;
		}else{
			return dotNoCar;
		}
	}
	
	/// <summary>
	/// Draws one upgrade bar out of 9 steps: title with level, background (with the plus arrow only
	/// if it can be upgraded), fill, overlay, greyed steps above the car's max, and the cost and
	/// buy button.
	/// </summary>
	void DrawUpgrade(float x, float y, string title, CarStats carStats, int level, int maxLevel){
		bool unlocked = Unlocks.HasUnlockedCar(carStats);
		
		StyledText(x + 5, y -20, title + " " + level + "/" + maxLevel , skin.FindStyle("LeftSmall"), 0);
		if(!unlocked || level >= maxLevel){
			GUI.DrawTexture(new Rect(x, y, upgradeBar_BG_noArrow.width, upgradeBar_BG_noArrow.height), upgradeBar_BG_noArrow, ScaleMode.ScaleAndCrop);
		}else{
			GUI.DrawTexture(new Rect(x, y, upgradeBar_BG_noArrow.width, upgradeBar_BG_noArrow.height),TextureFeedback(title, upgradeBar_BG,upgradeBar_BGPressed), ScaleMode.ScaleAndCrop);
		}
		
		
		float percentage = level/9.0f;
		// Fill width is 11 pixels plus the inner width times level over 9: level 3 with a
		// 250-pixel texture gives 11 + 228 / 3 = 87.
		float textureWidth = 11 + ((upgradeBar_Fill.width-22)) * percentage;
		Rect positionRect = new Rect(x,y,textureWidth,upgradeBar_Fill.height);
		
		GUI.DrawTextureWithTexCoords(positionRect, (level >= maxLevel)? upgradeBar_FillMaxxed: upgradeBar_Fill, new Rect(0,0,textureWidth/upgradeBar_Fill.width,1));
		
		PlainTexture(x + 30, y+8, upgradeBar_Overlay);
		
		if(maxLevel < 9){
			percentage = maxLevel/9.0f;
			// The blocked part starts 9 + 25 per allowed step in and is 25 per blocked step minus
			// 5: max 7 starts at x + 184 with width 45.
			positionRect = new Rect(x + 9 + (25 * maxLevel) ,y,(9-maxLevel) * 25 - 5, upgradeBar_Fill.height);
			GUI.DrawTextureWithTexCoords(positionRect, upgradeBar_Fill_NOTAvailable, new Rect(0,0,(9-maxLevel)/9.0f,1));
		}
		
		// Cost grows with level and car ID: with base 100, car multiplier 50 and car 2 at level 3,
		// it is 3 times 200 = 600.
		int cost = level * (Unlocks.upgradeCost_baseMultiplayer + (carStats.ID * Unlocks.upgradeCost_carNrMultiplayer));
		
		if(unlocked && level < maxLevel){
			StyledText(x + 5, y + 70, "Upgrade: $" + cost.ToString("N0"), skin.FindStyle("LeftSmall"), 0);
			if(popupState == PopupState.none && GUI.Button(new Rect(x + 210, y + 4 - 15, 90, 90), string.Empty, nullStyle)){

				// The stat is chosen by the title's first letter: H handling, A acceleration,
				// anything else top speed.
				if(title[0] == 'H'){
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Handling_Button_Press","CarName",  carStats.title);
				}else if(title[0] == 'T'){
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_TopSpeed_Button_Press","CarName",  carStats.title);
				}else if(title[0] == 'A'){
					MINEVELAnalyticsLayer.TrackEvent ("Scene_cars_Acceleration_Button_Press","CarName",  carStats.title);
				}					
				
				ClickedTexture(title);
				
				if(CreditsTransaction(cost)){
					if(Tutorial.state == TutorialState.CarSpeedUpgrade){
						Tutorial.NextTut();
					}
					string partType = "S";
					if(title[0] == 'H'){
						partType = "H";
						carStats.minHandling ++;
					}else if(title[0] == 'A'){
						partType = "A";
						carStats.minAccel ++;
					}else{
						carStats.minTopspeed ++;
					}
					// The local level is raised so the saved value and the maxed check below see
					// the new level.
					level ++;
					// Saved under "car" plus S, H or A plus the car ID.
					PlayerPrefs.SetInt("car" + partType + carStats.ID, level);
					MainMenuCarSpawner.SP.RefreshCarUpgrades(carStats);
					if(level >= maxLevel){
						MainMenuCarSpawner.SP.FullyUpgradedPart(carStats, partType);
					}else{
						MainMenuCarSpawner.SP.UpgradedOnePart();
					}
				}
			}
		}
	}
	
	
	/// <summary>
	/// Saves the car, tells the spawner, stamps the start time and moves to track select; it yields
	/// nothing and only needs to be a coroutine for StartCoroutine.
	/// </summary>
	IEnumerator SelectCar(int i){
		PlayerPrefs.SetInt("LastSelectedCar",   i);
		MainMenuCarSpawner.SP.SelectCar(i);
		timeGameStarted = Time.realtimeSinceStartup;
		SwitchState(MainMenuState.selectTrack);
		yield break;
	}
	
	
	/// <summary>
	/// Chooses a loading tip, shows the loading screen (which switches at once), unloads other
	/// cars, waits for the track scene to stream, adjusts quality and resolution, frees memory,
	/// then hands the scene name to KillScene.
	/// </summary>
	IEnumerator StartGame() {
		List<string> loadingTips = new List<string>();
		loadingTips.Add("If you fully upgrade a car, its visuals will change");
		loadingTips.Add("Get a bronze medal to unlock the next track");
		loadingTips.Add("Even if you won't get a medal you can still\nfinish a race to collect the cash.");
		loadingTips.Add("Avoid obstacles to keep up speed");
		// The specials tip only joins the list while some specials are still missing.
		if(Unlocks.GetTotalSpecials() < Unlocks.GetTotalAvailableTracks()){
			loadingTips.Add("If you find all special pickups, you can buy the Crashdriver car.");
		}		
		loadingTips.Add("For a perfect start, accelerate just before '1' appears.");
		loadingTips.Add("Use nitro in corners for more control over your vehicle.");
		if(!M2HIAP.hasBoughtAdRemove && M2HIAP.canBuyCredits){
			loadingTips.Add("After your first cash purchase all in-game advertisements\n will be removed.");
		}
		if(Application.platform == RuntimePlatform.IPhonePlayer){
			loadingTips.Add("If you accept and start a challenge from GameCenter, the\n ghost car will drive at your friends time.");
			loadingTips.Add("Challenge your friends to beat your best time!\n See the highscore tab of the track selection screen.");
		}
		if(HWRUtils.HasKeyboard() && Unlocks.UnlockedAllCars()){
			loadingTips.Add("Secret: Press 'M' before a race to enable off track racing!");

		}
		if(HWRUtils.HasKeyboard()){
			loadingTips.Add("Steer by using either arrow keys or WASD.\nPress SPACE or SHIFT to use Nitro.");
		}
		// The integer Random.Range excludes its top, so any tip in the list can be chosen.
		loadingTip = loadingTips[UnityEngine.Random.Range(0, loadingTips.Count)];
		// A tutorial run with a keyboard always shows the controls tip.
		if(Tutorial.DoingTutorial() && HWRUtils.HasKeyboard()){
			loadingTip = "Steer by using either arrow keys or WASD.\nPress SPACE or SHIFT to use Nitro.";
		}

		SwitchState(MainMenuState.loadingScreen);

		MainMenuCarSpawner.SP.UnloadOtherCars();

		yield return 0;

		
		// Polls each frame until the streamed scene can be loaded.
		while(!Application.CanStreamedLevelBeLoaded(selectedTrack.sceneName)){
			yield return 0;
		}
		
		// Anti-aliasing is turned off unless the device counts as super high end.
		if(!PerformanceSettings.IsSuperHighEndDevice()){
			QualitySettings.antiAliasing = 0;
		}
		PerformanceSettings.SetGameResolution();
		yield return 0;
		// Collection and asset unloading run after a frame, once the loading screen is up and the
		// other cars are gone.
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		
		yield return 0;
		
		KillScene.PrepareLoadLevel(selectedTrack.sceneName);
	}
	
	string loadingTip = string.Empty;
	/// <summary>
	/// Loading screen: track art, loading text with percent from scene streaming and then
	/// KillScene's own progress, the chosen tip, and the three medal times.
	/// </summary>
	void LoadingScreen() {
		TrackData track = selectedTrack;
		CenterTexture(guiScaleWidth / 2, guiScaleHeight / 2 - 50, iconLevelSelect[selectedTrack.ID]);
		GUI.color = Color.black;
		string loadingText = "Loading " + selectedTrack.title;
		float loadingSceneProgress = Application.GetStreamProgressForLevel(selectedTrack.sceneName);
		// Streaming below 1 shows its percent; after that KillScene's progress is shown once it is
		// above 0.
		if(loadingSceneProgress < 1){
			loadingText += ": " + (int)(loadingSceneProgress*100) + "%";
		}else if(KillScene.loadingProgress > 0){
			loadingText += ": " + (int)(KillScene.loadingProgress*100) + "%";
		}
		GUI.Label(new Rect(guiScaleWidth / 2 - 50 + 1, guiScaleHeight / 2 + 125 + 1, 100, 30), loadingText, skin.FindStyle("Loading"));
		GUI.color = Color.white;
		GUI.Label(new Rect(guiScaleWidth / 2 - 50, guiScaleHeight / 2 + 125,  100, 30), loadingText, skin.FindStyle("Loading"));
		
		GUI.color = Color.black;
		GUI.Label(new Rect(guiScaleWidth / 2 - 50 + 1, guiScaleHeight / 2  + 300 + 1, 100, 30), loadingTip, skin.FindStyle("MediumText"));
		GUI.color = new Color(1f,0.8f,0.3f);
		GUI.Label(new Rect(guiScaleWidth / 2 - 50, guiScaleHeight / 2 + 300, 100, 30), loadingTip, skin.FindStyle("MediumText"));
		
		GUI.color = Color.white;
		int placement = 223;//145+78
		CenterTexture(placement + 288+6, 595, trackselect_Medals);
		
		SmallText(placement + 285-140, 642, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Bronze)));
		SmallText(placement + 285, 642, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Silver)));
		SmallText(placement + 285+140, 642, GameGUI.FormatedTimeString(Unlocks.GetTimeFor(track, Unlocks.Medals.Gold)));






		if(GameSettings.HWRBuildSettings.IsA10WithSPILAPI() && GUI.Button(new Rect(guiScaleWidth - a10Button.width - 20, 10, a10Button.width, a10Button.height),a10Button,nullStyle) && popupState == PopupState.none){
		}
	}
	
	/// <summary>
	/// Draws a texture at its own pixel size with its top-left corner at (x, y).
	/// </summary>
	void PlainTexture(float x, float y, Texture2D tex){
		GUI.DrawTexture(new Rect(x,y, tex.width, tex.height), tex);
	}
	
	/// <summary>
	/// Centres a texture on (x, y) using integer halves of its size.
	/// </summary>
	void CenterTexture(float x, float y, Texture2D tex){
		GUI.DrawTexture(new Rect(x - tex.width / 2,y - tex.height / 2, tex.width, tex.height), tex);
	}

	/// <summary>
	/// Texture button at its own size with no frame style, top-left at (x, y).
	/// </summary>
	bool PlainButton(float x, float y, Texture2D tex){
		return GUI.Button(new Rect(x,y, tex.width, tex.height), tex, nullStyle);
	}

	bool CenterButton(float x, float y, Texture2D tex){
		return GUI.Button(new Rect(x - tex.width / 2,y - tex.height / 2, tex.width, tex.height), tex, nullStyle);
	}

	void SmallText(float x, float y, string text){
		GUIStyle style = skin.FindStyle("SmallText");
		StyledText(x,y,text,style,2);
	}

	void SmallestText(float x, float y, string text, Color main, Color shadow){
		GUIStyle style = skin.FindStyle("SmallestText");
		StyledText(x,y,text,style,2, main, shadow);
	}
	
	void SmallerText(float x, float y, string text){
		GUIStyle style = skin.FindStyle("SmallerText");
		StyledText(x,y,text,style,2);
	}

	void SmallerMidText(float x, float y, string text, Color main, Color shadow){
		GUIStyle style = skin.FindStyle("SmallerText");
		StyledText(x,y,text,style,0, main, shadow);
	}
	
	
	void MediumText(float x, float y, string text){
		GUIStyle style = skin.FindStyle("MediumText");
		StyledText(x,y,text,style,2);
	}
	
	void MediumTextLeft(float x, float y, string text){
		GUIStyle style = skin.FindStyle("LeftMedium");
		StyledText(x,y,text,style,2);
	}
	
	/// <summary>
	/// Alignment 0 puts the top-left at (x, y), 1 puts the right edge at x with top at y, anything
	/// else centres on (x, y). Draws a black shadow one pixel down-right, then white text, and
	/// leaves GUI.color white.
	/// </summary>
	void StyledText(float x, float y, string text, GUIStyle style, int alignment){
		Vector2 textDimensions = style.CalcSize(new GUIContent(text));
		Rect centerRect = new Rect(x - textDimensions.x * 0.5f, y - textDimensions.y * 0.5f, textDimensions.x, textDimensions.y);
		if(alignment == 0){
			centerRect = new Rect(x, y, textDimensions.x, textDimensions.y);
		}else if(alignment == 1){
			centerRect = new Rect(x - textDimensions.x, y, textDimensions.x, textDimensions.y);
		}
		GUI.color = Color.black;
		GUI.Label(new Rect(centerRect.x + 1,centerRect.y + 1,centerRect.width, centerRect.height),text, style);
		GUI.color = Color.white;
		GUI.Label(centerRect,text, style);
	}
	
	/// <summary>
	/// Same placement; with shadow false GUI.color is untouched, so the caller's colour tints the
	/// text.
	/// </summary>
	void StyledText(float x, float y, string text, GUIStyle style, int alignment, bool shadow){
		Vector2 textDimensions = style.CalcSize(new GUIContent(text));
		Rect centerRect = new Rect(x - textDimensions.x * 0.5f, y - textDimensions.y * 0.5f, textDimensions.x, textDimensions.y);
		if(alignment == 0){
			centerRect = new Rect(x, y, textDimensions.x, textDimensions.y);
		}else if(alignment == 1){
			centerRect = new Rect(x - textDimensions.x, y, textDimensions.x, textDimensions.y);
		}
		if(shadow){
			GUI.color = Color.black;
			GUI.Label(new Rect(centerRect.x + 1,centerRect.y + 1,centerRect.width, centerRect.height),text, style);
			GUI.color = Color.white;
		}
		GUI.Label(centerRect,text, style);
	}
	
	/// <summary>
	/// Same placement with caller colours for shadow and text; GUI.color is left at main
	/// afterwards.
	/// </summary>
	void StyledText(float x, float y, string text, GUIStyle style, int alignment, Color main, Color shadow){
		Vector2 textDimensions = style.CalcSize(new GUIContent(text));
		Rect centerRect = new Rect(x - textDimensions.x * 0.5f, y - textDimensions.y * 0.5f, textDimensions.x, textDimensions.y);
		if(alignment == 0){
			centerRect = new Rect(x, y, textDimensions.x, textDimensions.y);
		}else if(alignment == 1){
			centerRect = new Rect(x - textDimensions.x, y, textDimensions.x, textDimensions.y);
		}
		GUI.color = shadow;
		GUI.Label(new Rect(centerRect.x + 1,centerRect.y + 1,centerRect.width, centerRect.height),text, style);
		GUI.color = main;
		GUI.Label(centerRect,text, style);
	}
	
	/// <summary>
	/// Pays only if the balance covers the cost: 150 credits against 200 gives -50, so nothing is
	/// paid. A failure plays the sound and, outside the tutorial, opens the buy-cash or not-enough
	/// popup.
	/// </summary>
	public bool CreditsTransaction(int creditsAmount){
		int changeAmmount = HWRUtils.GetCredits() - creditsAmount;
		if(changeAmmount >= 0){
			HWRUtils.PayCredits(creditsAmount);
			return true;
		}else{
			audio.PlayOneShot(notEnoughCredits);
			if(!Tutorial.DoingTutorial()){
				if(M2HIAP.canBuyCredits){
					SwitchPopupState(PopupState.buycredits);
				}else{
					SwitchPopupState(PopupState.notEnoughCredits);
				}
			}
			return false;
		}
	}
	/// <summary>
	/// Draws the achievement banner at 768 minus achieveHeight, so raising that value slides it up
	/// from the bottom edge.
	/// </summary>
	void ShowMainMenuAchievements(){
		GUI.color = Color.white;
		if(guiScaleHeight > 0){
			GUI.DrawTexture(new Rect(guiScaleWidth / 2 - achievementBG.width / 2, guiScaleHeight - achieveHeight,  achievementBG.width, achievementBG.height), achievementBG);
			GUI.Label(new Rect(guiScaleWidth / 2 - achievementBG.width / 2, 55 + guiScaleHeight - achieveHeight,  achievementBG.width, 20), "Achievement unlocked!"
			          +"\n\n" + achieveText, skin.FindStyle("MediumText"));
		}
	}

	
	float achieveHeight = 0;
	string achieveText = string.Empty;
	/// <summary>
	/// Slides the banner up at 130 per second to 125 (about 1 s), holds 2 s and slides down; a new
	/// call resets the height to 0 and replaces the text.
	/// </summary>
	public IEnumerator ShowNewAchievement(string newText){
		audio.PlayOneShot(achievementSound);
		achieveHeight = 0;
		achieveText = newText;
		while(achieveHeight < 125){
			achieveHeight += Time.deltaTime * 130;
			yield return 0;
		}
		achieveHeight = 125;
		yield return new WaitForSeconds(2);
		while(achieveHeight > 0){
			achieveHeight -= Time.deltaTime * 130;
			yield return 0;
		}
	}
	
	public enum MainMenuState { main, options, selectTrack, selectCar, loadingScreen }
	public enum PopupState { none, options, gamecredits, achievements, buycredits, welcome, notEnoughCredits, challengeFriends, freecredits, urlPopupHint }

	/// <summary>
	/// Popup to return to when the link-opened hint is closed, set just before any link is opened.
	/// </summary>
	private PopupState urlOpenHintWillGoBacKTo;
	
	/// <summary>
	/// Draws the active popup: dim layer and panel, a close cross (not on welcome), the content for
	/// the popup type, and the title last so it lies on top.
	/// </summary>
	private void DrawPopup(){
		GUI.DrawTexture (new Rect (-15, -15, guiScaleWidth + 15, guiScaleHeight + 15), popup_AlphaBG, ScaleMode.StretchToFill, true);
		CenterTexture(512,384,popup_BG);

		if(popupState != PopupState.welcome){
			GUI.DrawTexture(new Rect(761+9, 30, popup_Cross.width*1.2f, popup_Cross.height*1.2f),TextureFeedback(popup_Cross,popup_CrossPressed), ScaleMode.ScaleAndCrop);
			if(GUI.Button(new Rect(760, 20, 100, 100),string.Empty,nullStyle)){
				ClickedTexture(popup_Cross);
				ClickSound();
				bool CloseWindow = true;
				// Closing buy-cash can be held back when CheckSpecialOffer returns true, so the
				// popup stays.
				if(popupState == PopupState.buycredits){
					CloseWindow = !M2HIAP.CheckSpecialOffer();
				}
				// Closing the link hint returns to the popup that opened the link instead of
				// closing.
				if(popupState == PopupState.urlPopupHint){
					CloseWindow = false;
					SwitchPopupState(urlOpenHintWillGoBacKTo);
				}

				if(CloseWindow){
					SwitchPopupState(PopupState.none);
				}
			}
		}

		string header = string.Empty;
		

		if(popupState == PopupState.options){
			header = "OPTIONS";
			// Sound is on when the listener volume is above 0; the whole row and the toggle both
			// switch it and save the pref.
			bool soundOn = AudioListener.volume > 0;

			if(soundOn){
				StyledText(240, 158, "SOUND ON",skin.FindStyle("PopupText"),0);
				if(GUI.Button(new Rect(219, 125, 583, 80),string.Empty,nullStyle) || 
				   CenterButton(518 - 20 + 234, 125+40, popup_Toggle_On)){
					audio.PlayOneShot(switchSound);
					AudioListener.volume = 0;
					PlayerPrefs.SetString("gameVolume", "false");
				}
			}else{
				StyledText(240, 158, "SOUND OFF",skin.FindStyle("PopupText"),0);
				if(GUI.Button(new Rect(219, 125, 583, 80),string.Empty,nullStyle) || 
				   CenterButton(518 - 20 + 234, 125+40, popup_Toggle_Off)){
					audio.PlayOneShot(switchSound);
					AudioListener.volume = GameSettings.MUSIC_VOLUME;
					PlayerPrefs.SetString("gameVolume", "true");	
					audio.PlayOneShot(switchSound);
				}
			}

			PlainTexture(220, 125+80, popup_Separator);
			// Music can only be toggled while sound is on.
			if(AudioListener.volume <= 0){
				StyledText(240, 158+80, "MUSIC DISABLED",skin.FindStyle("PopupText"),0);
			}else{
				StyledText(240, 158+80, "MUSIC " + ((GameSettings.musicSetting)?"ON":"OFF"),skin.FindStyle("PopupText"),0);
				if(GUI.Button(new Rect(219, 208, 583, 80),string.Empty,nullStyle) || 
				   CenterButton(518 - 20 + 234, 125+40+80, (GameSettings.musicSetting)?popup_Toggle_On:popup_Toggle_Off)){
					audio.PlayOneShot(switchSound);
					GameSettings.musicSetting = !GameSettings.musicSetting;
				}
			}

			PlainTexture(220, 284, popup_Separator);
			// Desktop puts the name field 100 pixels down; mobile adds a controls row and moves it
			// to 196.
			int extraShift = 125-25;
			if(HWRUtils.IsMobile()){
				extraShift = 125+71;
				int showSeundShift = 72;
				// The controls choice is stored as the text "true" or "false".
				bool tiltControlsOn = PlayerPrefs.GetString("tiltControls", "false") == "true";
				if(tiltControlsOn){
					StyledText(240, 244+showSeundShift, "TILT CONTROLS",skin.FindStyle("PopupText"),0);
					if(GUI.Button(new Rect(221, 204+showSeundShift+2, 583, 80),string.Empty,nullStyle) || 
					   CenterButton(518 - 20 + 234, 251+showSeundShift+2, popup_Toggle_Off)){
						MINEVELAnalyticsLayer.TrackEvent ("SetTiltControls","SetTilt", tiltControlsOn+"");
						audio.PlayOneShot(switchSound);
						PlayerPrefs.SetString("tiltControls", "false");	
					}
				}else{
					StyledText(240, 244+showSeundShift, "BUTTON CONTROLS",skin.FindStyle("PopupText"),0);
					if(GUI.Button(new Rect(221, 204+showSeundShift+2, 583, 80),string.Empty,nullStyle) || 
					   CenterButton(518 - 20 + 234, 251+showSeundShift+2, popup_Toggle_On)){
						MINEVELAnalyticsLayer.TrackEvent ("SetTiltControls","SetTilt", tiltControlsOn+"");
						audio.PlayOneShot(switchSound);
						PlayerPrefs.SetString("tiltControls", "true");	
					}
				}
				PlainTexture(220, 297+showSeundShift-7, popup_Separator);
			}

			StyledText(240, 204 + extraShift, "PLAYER NAME",skin.FindStyle("PopupText"),0);
			CenterTexture(512, 274 + extraShift, popup_Input_BG);
			string pastName = playerName;
			// The field accepts 20 characters but changes are cut to 8 before saving: typing 10
			// keeps the first 8.
			playerName = GUI.TextField(new Rect(260, 264+extraShift, 490, 34),playerName, 20);
			if(pastName != playerName){
				if(playerName.Length > 8){
					playerName = playerName.Substring(0,8);
				}
				PlayerPrefs.SetString("playerName", playerName);
				MainMenuCarSpawner.SP.SetNumberPlates(playerName);
			}
			
			PlainTexture(220, 324+extraShift, popup_Separator);
			
		}else if(popupState == PopupState.achievements){
			// Lists every achievement at 125 pixels per row in the order of achieveTitles' keys,
			// scrolled by the touch scroller.
			header = "ACHIEVEMENTS " + Achievements.SP.GetGotAchievements() + "/" + Achievements.SP.GetTotalAchievements();
			
			float ySpacing = 125;
			
			float scrollHeight = ySpacing * Achievements.SP.GetTotalAchievements();
			achievementsScrollPos.y += GUITouchScroll.SP.currentDiff;
			
			Rect pos0 = new Rect(220, 140, 585, 550);
			
			achievementsScrollPos = GUI.BeginScrollView(pos0, achievementsScrollPos, new Rect(0, 0, 415, scrollHeight), false, false );
			int rank = -1;
			foreach(Achievements.Achievement i in Achievements.SP.achieveTitles.Keys){
				rank ++;
				float extraY = rank*ySpacing;
				
				// Skips rows more than one row above or 550 pixels below the scroll top.
				if(extraY < achievementsScrollPos.y - ySpacing) continue;
				if(extraY > achievementsScrollPos.y + 550) continue;
				PlainTexture(0, 125+extraY, popup_Separator);	
				
				
				string title = Achievements.SP.GetAchievTitle(i);
				string description = Achievements.SP.GetAchievDescr(i);
				
				// Grey copy one pixel down-right as a shadow, then green for locked or white for
				// earned, for both title and description.
				GUI.color = new Color(0.2f,0.2f,0.2f,0.5f);
				StyledText(106,40+extraY + 1,title,skin.FindStyle("PopupText"),0, false);
				if(!Achievements.GotAchievement(i)){
					GUI.color = new Color(0f, 0.45f,0.25f, 1);
				}else{
					GUI.color = Color.white;
				}
				StyledText(105,40+extraY,title,skin.FindStyle("PopupText"),0, false);
				
				GUI.color = new Color(0.2f,0.2f,0.2f,0.5f);
				StyledText(106,75+extraY + 1,description,skin.FindStyle("LeftSmall"),0, false);
				if(!Achievements.GotAchievement(i)){
					GUI.color = new Color(0f, 0.45f,0.25f, 1);
				}else{
					GUI.color = Color.white;
				}
				StyledText(105,75+extraY,description,skin.FindStyle("LeftSmall"),0, false);
				
				GUI.color = Color.white;
				if(Achievements.GotAchievement(i)){
					CenterTexture(51,63+extraY,popup_Achievement_Icon_On);				
				}else{
					CenterTexture(51,63+extraY,popup_Achievement_Icon_Off);				
				}
			}			
			
			GUI.EndScrollView();
			
		}else if(popupState == PopupState.buycredits){
			// Four packs in a two by two grid, indexes 0 to 3 passed to BuyPack; packs 1 to 3 show
			// the ribbons built in CalculateIAPRibbons.
			header = "BUY CASH";
			StyledText(512,118, "CURRENT CASH: " + HWRUtils.GetCredits ().ToString("N0"), skin.FindStyle("TuturialText"), 2, new Color(0.2f,0.2f,0.2f,0.6f), new Color(1,1,1,0.6f));
			GUI.color = Color.white;

			Vector2 origin = new Vector2(237, 134);

			GUI.DrawTexture (new Rect (origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),TextureFeedback("buy1",buyCredits_bg, buyCredits_bg_pressed));
			if(GUI.Button(new Rect(origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),string.Empty,nullStyle)){
				ClickedTexture("buy1");	
				ClickSound();		
				M2HIAP.BuyPack(0);			
			}	
			GUI.DrawTexture (new Rect (origin.x + 67, origin.y + 35, buyCredits_stack.width, buyCredits_stack.height), buyCredits_stack);	
			StyledText(origin.x + 135, origin.y + 188, "STACK OF CASH", skin.FindStyle("TuturialText"), 2);		
			StyledText(origin.x + 135, origin.y + 210, Unlocks.IAPcredits[0].ToString("n0") + " CASH", skin.FindStyle("TuturialText"), 2, new Color(1,1,1,0.5f), new Color(0,0,0,0.5f));		

			StyledText(origin.x + 132, origin.y + 244, Unlocks.IAPprices[0] + " " + Unlocks.IAPCurrency, skin.FindStyle("PopupText"), 2, new Color(0.2f,0.2f,0.2f,1), new Color(1,1,1,1));		
			GUI.color = Color.white;
			origin = new Vector2(337 + 180,134);

			GUI.DrawTexture (new Rect (origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),TextureFeedback("buy2",buyCredits_bg, buyCredits_bg_pressed));
			if(GUI.Button(new Rect(origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),string.Empty,nullStyle)){
				ClickedTexture("buy2");	
				ClickSound();	
				M2HIAP.BuyPack(1);						
			}	
			GUI.DrawTexture (new Rect (origin.x + 25, origin.y + 35, buyCredits_pile.width, buyCredits_pile.height), buyCredits_pile);	
			GUI.DrawTexture (new Rect (origin.x + 159, origin.y, buyCredits_ribbon[1].width, buyCredits_ribbon[1].height), buyCredits_ribbon[1]);
			StyledText(origin.x + 135, origin.y + 188, "PILE OF CASH", skin.FindStyle("TuturialText"), 2);		
			StyledText(origin.x + 135, origin.y + 210, Unlocks.IAPcredits[1].ToString("N0") + " CASH", skin.FindStyle("TuturialText"), 2, new Color(1,1,1,0.5f), new Color(0,0,0,0.5f));
			StyledText(origin.x + 132, origin.y + 244, Unlocks.IAPprices[1] + " " + Unlocks.IAPCurrency, skin.FindStyle("PopupText"), 2, new Color(0.2f,0.2f,0.2f,1), new Color(1,1,1,1));	

			GUI.color = Color.white;


			origin = new Vector2(237, 410);
			GUI.DrawTexture (new Rect (origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),TextureFeedback("buy3",buyCredits_bg, buyCredits_bg_pressed));
			if(GUI.Button(new Rect(origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),string.Empty,nullStyle)){
				ClickedTexture("buy3");	
				ClickSound();	
				M2HIAP.BuyPack(2);						
			}	
			GUI.DrawTexture (new Rect (origin.x + 46, origin.y + 15, buyCredits_briefcase.width, buyCredits_briefcase.height), buyCredits_briefcase);	
			GUI.DrawTexture (new Rect (origin.x + 159, origin.y, buyCredits_ribbon[2].width, buyCredits_ribbon[2].height), buyCredits_ribbon[2]);
			StyledText(origin.x + 135, origin.y + 188, "BRIEFCASE OF CASH", skin.FindStyle("TuturialText"), 2);
			StyledText(origin.x + 135, origin.y + 210, Unlocks.IAPcredits[2].ToString("N0") + " CASH", skin.FindStyle("TuturialText"), 2, new Color(1,1,1,0.5f), new Color(0,0,0,0.5f));
			StyledText(origin.x + 132, origin.y + 244, Unlocks.IAPprices[2] + " " + Unlocks.IAPCurrency, skin.FindStyle("PopupText"), 2, new Color(0.2f,0.2f,0.2f,1), new Color(1,1,1,1));	


			GUI.color = Color.white;
			origin = new Vector2(337 + 180,410);

			GUI.DrawTexture (new Rect (origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),TextureFeedback("buy4",buyCredits_bg, buyCredits_bg_pressed));
			if(GUI.Button(new Rect(origin.x, origin.y, buyCredits_bg.width, buyCredits_bg.height),string.Empty,nullStyle)){
				ClickedTexture("buy4");	
				ClickSound();	
				M2HIAP.BuyPack(3);						
			}	
			GUI.DrawTexture (new Rect (origin.x + 25, origin.y + 25, buyCredits_alot.width, buyCredits_alot.height), buyCredits_alot);	
			GUI.DrawTexture (new Rect (origin.x + 159, origin.y, buyCredits_ribbon[3].width, buyCredits_ribbon[3].height), buyCredits_ribbon[3]);
			StyledText(origin.x + 135, origin.y + 188, "A LOT OF CASH", skin.FindStyle("TuturialText"), 2);
			StyledText(origin.x + 135, origin.y + 210, Unlocks.IAPcredits[3].ToString("N0") + " CASH", skin.FindStyle("TuturialText"), 2, new Color(1,1,1,0.5f), new Color(0,0,0,0.5f));
			StyledText(origin.x + 132, origin.y + 244, Unlocks.IAPprices[3] + " " + Unlocks.IAPCurrency, skin.FindStyle("PopupText"), 2, new Color(0.2f,0.2f,0.2f,1), new Color(1,1,1,1));	
			
			if(!M2HIAP.hasBoughtAdRemove){
				StyledText(512, 731, "BY PURCHASING ANY AMOUNT OF CASH, ADS WILL NEVER BE SHOWN AGAIN!", skin.FindStyle("TuturialText"), 2, new Color(1,1,1,0.8f), new Color(0,0,0,0.8f));	
			}

			
			GUI.color = Color.white;
		}else if(popupState == PopupState.gamecredits){
			header = "CREDITS";
			
			StyledText(509, 150,"A game made by:",skin.FindStyle("PopupText"),2);
			CenterTexture(509, 230,credits_MINEVEL);
			if(!GameSettings.HWRBuildSettings.IsA10WithSPILAPI() && GUI.Button(new Rect(250, 100, 500, 190),string.Empty,nullStyle)){
				urlOpenHintWillGoBacKTo = popupState;
				if(Application.isWebPlayer){
					SwitchPopupState(PopupState.urlPopupHint);
				}
				HWRUtils.FriendlyOpenURL("http://www.facebook.com/MINEVELGames");
			}


			StyledText(509, 360,"With help from:",skin.FindStyle("PopupText"),2);
			CenterTexture(509, 425,credits_Rife);
			
			StyledText(509, 510,"Car models:",skin.FindStyle("PopupText"),2);
			StyledText(509, 540,"Sam Driver",skin.FindStyle("PopupText"),2);
			
			StyledText(509, 600,"Music and Soundeffects:",skin.FindStyle("PopupText"),2);
			StyledText(509, 630,"Bright Tone Audio",skin.FindStyle("PopupText"),2);
			
			GUI.color = Color.white;			
			GUI.Label(new Rect(0,3,100,20), "Version: " + Unlocks.settingsVersion);
			// Editor-only keys: R plus P deletes every pref, R plus C adds 10000 credits, C plus T
			// unlocks all tracks and saves that.
			if(Application.isEditor){

				if(Input.GetKey (UnityEngine.KeyCode.R) && Input.GetKeyDown(UnityEngine.KeyCode.P)){
					PlayerPrefs.DeleteAll();
					Debug.Log("CHEAT Reset playerprefs");
				}
				if(Input.GetKey (UnityEngine.KeyCode.R) && Input.GetKeyDown(UnityEngine.KeyCode.C)){
					HWRUtils.ReceiveCredits(10000);
					Debug.Log("CHEAT credits");
				}
				if(Input.GetKey (UnityEngine.KeyCode.C) && Input.GetKeyDown(UnityEngine.KeyCode.T)){
					UNLOCK_ALL = true;
					PlayerPrefs.SetInt("Cheat_AllTracks", 1);
					Debug.Log("CHEAT tracks");
				}

			}
		}else if(popupState == PopupState.welcome){
			// Welcome draws its own background and a second dim layer over the normal popup frame.
			GUI.DrawTexture(new Rect(0,0, trackSelect_BG.width, trackSelect_BG.height), trackSelect_BG);
			GUI.DrawTexture (new Rect (-15, -15, guiScaleWidth + 15, guiScaleHeight + 15), popup_AlphaBG, ScaleMode.StretchToFill, true);
			CenterTexture(512,384,popup_BG);
			
			header = "WELCOME TO HIGHWAY RALLY!";
			
			string text = "Enter your racer name:";
			
			

			GUI.color = Color.black;
			StyledText(244, 144,text,skin.FindStyle("PopupText"),0);
			GUI.color = Color.white;
			StyledText(244, 143,text,skin.FindStyle("PopupText"),0);
			
			int extraShift = -77;
			
			CenterTexture(512, 294+extraShift, popup_Input_BG);
			
			// The trimmed name is saved every frame; number plates are only updated when the GUI
			// reports a change.
			playerName = GUI.TextField(new Rect(260, 170+114+extraShift, 490, 34),playerName , 20);	
			if(playerName.Length > 8){
				playerName = playerName.Substring(0,8);
			}			
			PlayerPrefs.SetString("playerName", playerName);
			if(GUI.changed){
				MainMenuCarSpawner.SP.SetNumberPlates(playerName);
			}
			
			PlainTexture(220, 345+extraShift, popup_Separator);

			if(HWRUtils.IsMobile()){
				text = "Select your controls preference:";
				GUI.color = Color.black;
				StyledText(244, 284, text,skin.FindStyle("PopupText"),0);
				GUI.color = Color.white;
				StyledText(244, 283, text,skin.FindStyle("PopupText"),0);

				int firstShift = 235;
				int mainShift = 145;
	
				bool tiltControlsOn = PlayerPrefs.GetString("tiltControls", "false") == "true";
				if(tiltControlsOn){
					StyledText(244, 244+firstShift-mainShift, "TILT CONTROLS",skin.FindStyle("PopupText"),0);
					if(GUI.Button(new Rect(221, 204+firstShift+2-mainShift, 583, 80),string.Empty,nullStyle) || 
						CenterButton(518 - 20 + 234, 251+firstShift+2-mainShift, popup_Toggle_Off)){
						audio.PlayOneShot(switchSound);
						PlayerPrefs.SetString("tiltControls", "false");	
					}
					
					GUI.DrawTexture(new Rect(580,459-mainShift, tiltControl.width, tiltControl.height), buttonControl);
				}else{
					StyledText(244, 244+firstShift-mainShift, "BUTTON CONTROLS",skin.FindStyle("PopupText"),0);
					if(GUI.Button(new Rect(221, 204+firstShift+2-mainShift, 583, 80),string.Empty,nullStyle) || 
						CenterButton(518 - 20 + 234, 251+firstShift+2-mainShift, popup_Toggle_On)){
						audio.PlayOneShot(switchSound);
						PlayerPrefs.SetString("tiltControls", "true");	
					}
					GUI.DrawTexture(new Rect(580,459-mainShift, tiltControl.width, tiltControl.height), tiltControl);
				}
				
				PlainTexture(220, 295+firstShift-mainShift, popup_Separator);
				
	
				text = "This can be changed in the options.";
				GUI.color = new Color(0f,0.2f,0.1f);
				StyledText(244, 404, text,skin.FindStyle("PopupText"),0);
				GUI.color = new Color(0f,0.4f,0.2f);
				StyledText(244, 403, text,skin.FindStyle("PopupText"),0);
				GUI.color = Color.white;
			}else{
				text = "This can be changed in the options.";
				GUI.color = new Color(0f,0.2f,0.1f);
				StyledText(244, 284, text,skin.FindStyle("PopupText"),0);
				GUI.color = new Color(0f,0.4f,0.2f);
				StyledText(244, 283, text,skin.FindStyle("PopupText"),0);
				GUI.color = Color.white;
			}

			GUI.DrawTexture (new Rect (366, 580, continueButton.width, continueButton.height), TextureFeedback(continueButton, continueButtonPressed),ScaleMode.StretchToFill);	
			if(GUI.Button(new Rect(366, 580, continueButton.width, continueButton.height),string.Empty,nullStyle)) {	
				ClickedTexture(continueButton);
				
				
				ClickSound();
				SwitchPopupState(PopupState.none);
			}
		}else if(popupState == PopupState.notEnoughCredits){
			header = "NOT ENOUGH CASH";			
			string text = "";
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				text = "You do not have enough cash!" 
					+ "\n\n" + "Get more cash by earning medals and "
						+ "\nscoring points or buy more cash.";
			}else{
				text = "You do not have enough cash!" 
					+ "\n\n" + "Get more cash by earning medals and "
						+ "\nscoring points while racing.";
			}
			GUI.color = Color.black;
			StyledText(230, 136,text,skin.FindStyle("PopupText"),0);
			GUI.color = Color.white;
			StyledText(230, 135,text,skin.FindStyle("PopupText"),0);

			int yShift = 90;
			if(Application.platform == RuntimePlatform.IPhonePlayer){
				GUI.DrawTexture (new Rect (55 + popup_BG.width/2, yShift + 360, buyCredits.width, buyCredits.height), TextureFeedback(buyCredits, buyCreditsPressed),ScaleMode.StretchToFill);	
				if(GUI.Button(new Rect(55 + popup_BG.width/2, yShift + 360, buyCredits.width, buyCredits.height),string.Empty,nullStyle)) {	
					ClickedTexture(buyCredits);
				
					ClickSound();
					// Assigned directly instead of through SwitchPopupState, so it changes at once
					// with no delay or analytics.
					popupState = PopupState.buycredits;
				}
			}
			
			if(GUI.Button(new Rect(55 + popup_BG.width/2, yShift + 495, continueButton.width, continueButton.height), continueButton, nullStyle)) {				
				ClickSound();
				popupState = PopupState.none;
			}
		}else if(popupState == PopupState.challengeFriends){
			header = "CHALLENGE A FRIEND";
			float ySpacing = 75;
			float scrollHeight = ySpacing * MINEVELSocialPlugins.SP.gcFriendlist.Count;
			friendsScrollPos.y += GUITouchScroll.SP.currentDiff;
			
			// Challenging needs a best time on the track at index lastPage; without one only a
			// message shows.
			if (Unlocks.GetBestTimeForLevel(Unlocks.trackData[lastPage]) <= 0) {
				StyledText(260, 150 + 7 + 4, "You need to set a time before you can\nchallenge your friends.",skin.FindStyle("LeftSmall"),0, false);

			}else{
				Rect pos0 = new Rect(220, 140, 585, 550);
				
				friendsScrollPos = GUI.BeginScrollView(pos0, friendsScrollPos, new Rect(0, 0, 415, scrollHeight), false, false );
				if(MINEVELSocialPlugins.SP.gcFriendlist.Count <= 0){
					StyledText(40, 14+7, "You do not have any friends on GameCenter",skin.FindStyle("LeftSmall"),0, false);
				}
				for(int i = 0; i < MINEVELSocialPlugins.SP.gcFriendlist.Count; i++){
					Unlocks.ScoreEntry score = MINEVELSocialPlugins.SP.gcFriendlist[i];
					float extraY = i*ySpacing;
					GUI.DrawTexture(new Rect(13, 6+extraY, friendChallenge_NoPhoto.width, friendChallenge_NoPhoto.height), (score.texture != null) ? score.texture : friendChallenge_NoPhoto);
					// Already challenged friends show the challenged texture and their button
					// ignores clicks.
					bool challenged = MINEVELSocialPlugins.HasChallenged(lastPage, score.playerID);
					GUI.DrawTexture(new Rect(10, 0+extraY, friendChallengeButton.width, friendChallengeButton.height), TextureFeedback(challenged?friendChallengeButton_Challenged:friendChallengeButton, friendChallengeButton_Pressed), ScaleMode.ScaleAndCrop);			    
					if(GUI.Button(new Rect(10, 0+extraY, friendChallengeButton.width, friendChallengeButton.height),string.Empty,nullStyle) && !challenged){
						ClickedTexture(friendChallengeButton);
						ClickSound();
						Debug.Log(lastPage  + " <-- challende for that level " + score.playerID);
						MINEVELSocialPlugins.SendGCChallenge(lastPage, score.playerID);		
					}
					StyledText(80, 14+extraY + 7, score.displayName,skin.FindStyle("LeftSmall"),0, false);
				}			
				GUI.EndScrollView();	
			}	

			
		}else if(popupState == PopupState.freecredits){
			header = "EARN FREE CASH";

			// Each portrait takes the next row; the extra increment leaves one empty row between
			// the two groups.
			int vertical = 0;
			if(!GameSettings.HWRBuildSettings.IsA10WithSPILAPI()){
				DrawFreeCreditsPortrait(facebookIcon, "Like MINEVEL ", "http://www.facebook.com/m2hgames", 500, "promo_minevel_facebook", vertical);
				vertical ++;
				DrawFreeCreditsPortrait(twitterIcon, "Follow MINEVEL ", "http://www.twitter.com/m2hgames", 400, "promo_minevel_twitter", vertical);
				vertical ++;
				DrawFreeCreditsPortrait(googleIcon, "+1 MINEVEL ", "https://plus.google.com/000000000000000000000/", 300, "promo_minevel_google", vertical);
				vertical ++;
				DrawFreeCreditsPortrait(youtubeIcon, "Subscribe to MINEVEL ", "http://www.youtube.com/m2hgames", 300, "promo_minevel_youtube", vertical);
				vertical ++;
				vertical ++;
			}
			DrawFreeCreditsPortrait(facebookIcon, "Like EVTENIX ", "http://www.facebook.com/A10com", 500, "promo_EVTENIX_facebook", vertical);
			vertical ++;
			DrawFreeCreditsPortrait(youtubeIcon, "Subscribe to EVTENIX ", "http://www.youtube.com/A10Games", 300, "promo_EVTENIX_youtube", vertical);
			vertical ++;
		}else if(popupState == PopupState.urlPopupHint){
			header = "OPENED LINK";
			string text = "\nThe link has opened in a pop-up." +
					"\n\nIf nothing appears, your browser has" + 
					"\nblocked this pop-up and you'll need to" +
					"\nopen it manually." +
					"\n\nYou can close this window after" +
					"\nopening the pop-up.";
			GUI.color = Color.black;
			StyledText(230, 136, text,skin.FindStyle("PopupText"),0);
			GUI.color = Color.white;
			StyledText(230, 135, text,skin.FindStyle("PopupText"),0);

			GUI.DrawTexture (new Rect (366, 580, continueButton.width, continueButton.height), TextureFeedback(continueButton, continueButtonPressed),ScaleMode.StretchToFill);	
			if(GUI.Button(new Rect(366, 580, continueButton.width, continueButton.height),string.Empty,nullStyle)) {	
				ClickedTexture(continueButton);
				
				ClickSound();
				SwitchPopupState(urlOpenHintWillGoBacKTo);
			}
		}


		
		// The title is drawn last, centred at the top of the panel, above the popup content.
		StyledText(512,+98,header,skin.FindStyle("PopupTitle"),2, new Color(0.235f,0.235f,0.235f), Color.white);
	}

	/// <summary>
	/// Waits 1 s; on the web player also waits until the free-cash popup is back. The key check
	/// makes repeated clicks pay once, then the promo counter rises, the portrait flashes and the
	/// reward is paid.
	/// </summary>
	IEnumerator DelayPromoReward(string url, int number, string key, int reward){
		yield return new WaitForSeconds(1);
		while(Application.isWebPlayer && popupState != PopupState.freecredits){
					yield return 0;
		}
		if(PlayerPrefs.GetInt(key,0) == 1)
			yield break;
		MINEVELAnalyticsLayer.TrackEvent ("EarnFreeCredits_OpenedUrl","PromoURL", url);

		PlayerPrefs.SetInt("promo_all", PlayerPrefs.GetInt("promo_all",0) + 1);
		ClickedTexture("portrait" + number);
		ClickSound();
		PlayerPrefs.SetInt(key, 1);
		HWRUtils.ReceiveCredits(reward);
	}

	/// <summary>
	/// One promo row: icon, portrait (done or pressable), title and reward. Each click opens the
	/// link; the reward coroutine starts only while the key is unset.
	/// </summary>
	void DrawFreeCreditsPortrait(Texture2D icon, string text, string url, int reward, string key, int number){
		int extraY = number * (freePortrait.height + 10);
		bool done = PlayerPrefs.GetInt(key,0) == 1;
		GUI.DrawTexture(new Rect(240 - 2,144 + extraY, icon.width,icon.height), icon);
		CenterTexture(512,170 + extraY,done? freePortraitDone : TextureFeedback("portrait" + number, freePortrait, freePortraitPressed));
		if(GUI.Button(new Rect(512 - freePortrait.width / 2, 138 + extraY, freePortraitPressed.width, freePortraitPressed.height),string.Empty,nullStyle)) {	
			HWRUtils.FriendlyOpenURL(url);
			urlOpenHintWillGoBacKTo = popupState;
			if(Application.isWebPlayer){
				SwitchPopupState(PopupState.urlPopupHint);
			}
			if(!done){
				StartCoroutine(DelayPromoReward(url, number, key, reward));
			}
		}
		StyledText(298, 142 + 3 + extraY, text, skin.FindStyle("PopupTitle"), 0,Color.white, Color.black);
		
		GUI.color = Color.white;
		StyledText(300, 172 + 3 + extraY, reward + " Cash", skin.FindStyle("TuturialText"), 0, new Color(1f, 0.88f, 0.39f, 1), Color.black);
		
		GUI.color = Color.white;
	}
	
	
	/// <summary>
	/// Draws the menu each GUI event: scales the layout to the screen, draws the screen for
	/// menuState, any popup, the achievement banner except while loading, and the start fade.
	/// </summary>
	void OnGUI () {
		if(trackSelect_BG.width < 10) //load editor optimalisation
			return;
		// Layout is on only while a popup is shown.
		if(popupState != PopupState.none){
			useGUILayout = true;
		}else{
			useGUILayout = false;
		}
		// Scales 1024x768 to the screen: a 2048x1536 screen gives a factor of 2 on both axes, so
		// all rects work in layout units.
		Matrix4x4 guiStretch = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3 (1.0f * Screen.width/guiScaleWidth, 1.0f * Screen.height/guiScaleHeight,1)); //stretch gui
		GUI.matrix = guiStretch;
		GUI.skin = skin;
		//Main menu
		if(menuState == MainMenuState.main) {
			MenuMain();
		}
		//options
		else if(menuState == MainMenuState.options) {
			MenuOptions();
		}
		//select track
		else if(menuState == MainMenuState.selectTrack) {
			MenuTrack();
		}		
		//select car
		else if(menuState == MainMenuState.selectCar) {
			MenuCar();
		}
		//loading screen
		else if(menuState == MainMenuState.loadingScreen) {
			 LoadingScreen();
		}



		if(popupState != PopupState.none){
			DrawPopup();
		}

		if(menuState != MainMenuState.loadingScreen){
			ShowMainMenuAchievements();
		}
		// Fade-in: black over the whole screen, alpha falling 4 per second until 0.01.
		if(fadeInAlpha > 0.01){
			fadeInAlpha -= Time.deltaTime * 4;
			GUI.color = new Color(0,0,0,fadeInAlpha);
			GUI.DrawTexture(new Rect(-10, -10, 4000, 4000), trackSelect_BG, ScaleMode.StretchToFill);
			GUI.color = Color.white;
		}
	}
	
	/// <summary>
	/// Triangle wave for glows: fading rises from -1 to 1 at Speed per second and wraps, so its
	/// absolute value goes 1 to 0 to 1; at 1.5 one cycle takes about 1.33 s. All glows share the
	/// same phase.
	/// </summary>
	float TutorialFade(float Speed){
		fading += Time.deltaTime * Speed;
		if(fading >= 1){
			fading = -1;
		}
		return (Mathf.Abs(fading));
	}

	#region TutorialMessage
	void Tutorial_DisplayMainMenuText(){
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(735, 345, tutorialPopUp.width, tutorialPopUp.height), 
				"Become the best Highway Rally racer by setting the fastest times on all highways!",
				"Tap Play to start your Highway Rally career!");
		}else{
			TutorialPopup(new Rect(735, 345, tutorialPopUp.width, tutorialPopUp.height), 
			              "Become the best Highway Rally racer by setting the fastest times on all highways!",
			              "Click Play to start your Highway Rally career!");
		}
		
		TutorialGlow(new Rect(-50, 425, 400, 150));
	}

	void Tutorial_CarMain(){
		// Holds the balance at 0 every frame this step shows.
		HWRUtils.SetCredits(0);
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
				"In Highway Rally there are more than " + Unlocks.GetTotalAvailableCars() + " cars to unlock with cash earned by racing. Once bought, you can upgrade its performance and change its color.",
				"Change the color of this Courser by tapping it.");
		}else{
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
			              "In Highway Rally there are more than " + Unlocks.GetTotalAvailableCars() + " cars to unlock with cash earned by racing. Once bought, you can upgrade its performance and change its color.",
			              "Change the color of this Courser by clicking on it.");
		}
		
		
		TutorialGlow(new Rect(200, 140, 600, 400));
	}
	
	void Tutorial_CarSpeedUpgrade(){		
		// Holds the balance at 200 every frame while the top-speed upgrade step shows.
		HWRUtils.SetCredits(200);
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
				"Each car has 4 different properties which you can upgrade. Performance depends on Top Speed, Acceleration, Handling and Nitro. Upgrades enable you to get better track times.",
				"Upgrade Top Speed by tapping the +.");
		}else{
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
			              "Each car has 4 different properties which you can upgrade. Performance depends on Top Speed, Acceleration, Handling and Nitro. Upgrades enable you to get better track times.",
			              "Upgrade Top Speed by by clicking the +.");
		}

		
		TutorialGlow(new Rect(260, 615, 80, 80));
	}

	void Tutorial_CarNitro(){
		// Holds the balance at 100 every frame while this nitro hint shows.
		HWRUtils.SetCredits(100);
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
				"And last but not least, your car is equipped with a nitro tank. If your tank is filled you can use it in a race for extra speed.",
				"Fill up your nitro tank by tapping on the +.");
		}else{
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
			              "And last but not least, your car is equipped with a nitro tank. If your tank is filled you can use it in a race for extra speed.",
			              "Fill up your nitro tank by clicking on the +.");
		}
		
		
		TutorialGlow(new Rect(868 + 2, 129, 110, 110));
		TutorialGlow(new Rect(868 + 2, 129, 110, 110));
	}

	void Tutorial_CarSelect(){
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
				"Well done!\n\nDid you notice that the visual appearance of cars changed when the Top Speed reached the maximum level?", 
				"\nGo to the track selection.");
		}else{
			TutorialPopup(new Rect(40, 240, tutorialPopUp.width, tutorialPopUp.height), 
			              "Well done!\n\nDid you notice that the visual appearance of cars changed when the Top Speed reached the maximum level?", 
			              "\nGo to the track selection.");
		}
		
		TutorialGlow(new Rect(745, 5, 277, 105));
	}

	void Tutorial_TrackWindow(){		
		GUI.color = new Color(1,1,1,1);
		if(HWRUtils.IsMobile()){
			TutorialPopup(new Rect(598, 280, tutorialPopUp.width, tutorialPopUp.height), 
				"Each Track has its own highscore, setting, length and challenges.\n\n" +
				"The Bronze medal unlocks the next Track for free. Silver and Gold are rewarded with cash.", 
				"Start the race by tapping the button.");
		}else{
			TutorialPopup(new Rect(598, 280, tutorialPopUp.width, tutorialPopUp.height), 
			              "Each Track has its own setting, length and challenges.\n\n" +
			              "The Bronze medal unlocks the next Track for free. Silver and Gold are rewarded with cash.", 
			              "Start the race by clicking the button.");
		}
		GUI.color = Color.white;
		TutorialGlow(new Rect(745, 5, 277, 105));
	}

	/// <summary>
	/// Tutorial panel: step counter "Tutorial n/6" from the state's enum value, the main text and
	/// the yellow goal text, each with a one-pixel black shadow.
	/// </summary>
	void TutorialPopup(Rect pos, string mainText, string objectiveText){
		GUI.DrawTexture(pos, tutorialPopUp);
		StyledText(pos.x + 265 - 190, pos.y + 23, "Tutorial " + (int)Tutorial.state + "/6", skin.FindStyle("TuturialText"), 0);
		GUI.color = new Color(0.23f,0.23f,0.23f);
		StyledText(pos.x + 265 - 190, pos.y + 22, "Tutorial " + (int)Tutorial.state + "/6", skin.FindStyle("TuturialText"), 0);
		GUI.color = Color.white;
		

		int shadowShift = 5;
		GUI.color = Color.black;
		GUI.Label(new Rect(pos.x + 15 + shadowShift, pos.y + 53 + shadowShift, pos.width - shadowShift - 36, pos.height - shadowShift - 23),mainText, skin.FindStyle("TuturialText"));
		GUI.color = Color.white;
		GUI.Label(new Rect(pos.x + 14 + shadowShift, pos.y + 52 + shadowShift, pos.width - shadowShift - 36, pos.height - shadowShift - 23),mainText, skin.FindStyle("TuturialText"));
		GUI.color = Color.black;
		GUI.Label(new Rect(pos.x + 15 + shadowShift, pos.y + 241 + shadowShift, pos.width - shadowShift - 36, pos.height - shadowShift - 23),objectiveText, skin.FindStyle("TuturialText"));
		GUI.color = new Color(0.95f, 0.9f, 0.2f);
		GUI.Label(new Rect(pos.x + 14 + shadowShift, pos.y + 240 + shadowShift, pos.width - shadowShift - 36, pos.height - shadowShift - 23),objectiveText, skin.FindStyle("TuturialText"));
		GUI.color = Color.white;
	}
	void TutorialGlow(Rect pos){
		GUI.color = new Color(1, 1, 1, TutorialFade(1.5f));
		GUI.DrawTexture(pos, tutorialGlow);
		GUI.color = Color.white;
	}
	
	/// <summary>
	/// Gold star glow using the same shared phase as TutorialGlow, at a slower speed.
	/// </summary>
	void MoneyGlow(Rect pos){
		GUI.color = new Color(1, 0.95f, 0.75f, TutorialFade(0.4f));
		GUI.DrawTexture(pos, starGlow);
		GUI.color = Color.white;
	}
	#endregion
	
	

	/// <summary>
	/// Keys the feedback by the texture's name, as ClickedTexture(Texture2D) does.
	/// </summary>
	Texture2D TextureFeedback(Texture2D org, Texture2D replace){
		return TextureFeedback(org.name, org, replace);
	}
	
	/// <summary>
	/// Walks backwards so removing expired entries does not skip any; returns replace if a live
	/// entry has this title, otherwise org. A click at t = 5.00 shows the pressed texture until
	/// 5.10.
	/// </summary>
	Texture2D TextureFeedback(string title, Texture2D org, Texture2D replace){
		
		for(int i = clickedTexturesList.Count-1; i >= 0; i--){
			if(Time.time > clickedTexturesList[i].untillTime){
				clickedTexturesList.Remove(clickedTexturesList[i]);
			}else if(clickedTexturesList[i].textureName == title){
				return replace;
			}
		}
		return org;
	}

	void ClickedTexture(Texture2D tex){
		ClickedTexture(tex.name);
	}

	/// <summary>
	/// Adds a pressed entry that lasts 0.1 s; the same name can be added more than once, and any
	/// live match triggers the pressed look.
	/// </summary>
	void ClickedTexture(string textureName){
		ClickedTextures newClick = new ClickedTextures();
		newClick.textureName = textureName;
		newClick.untillTime = Time.time + newScreenDelayFeedbackTime;
		clickedTexturesList.Add(newClick);
	}

}
