// The main menu's jobs, played through the scenes the example builds: preloader, welcome,
// tutorial, menu, popups, car and track select, links.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Queues the string as typed characters and runs two frames, so the game has handled the text
	/// before the caller reads prefs or labels. The six leading backspaces that callers send clear
	/// a six-letter name such as "Player" before the new one is typed.
	/// </summary>
	static void Type(string text)
	{
		Input.AddInputString(text);
		Engine.Step();
		Engine.Step();
	}
	
	/// <summary>
	/// Coordinates are given from the top of the screen and flipped with Screen.height, because
	/// Unity's mouse origin is at the bottom left. The pointer moves in ten equal steps with the
	/// button held. For example, from 600 to 200, step 5 sits at 600 + (200 - 600) * 5 / 10 = 400.
	/// </summary>
	static void Drag(float x, float fromY, float toY)
	{
		Input.SetMousePosition(new Vector3(x, Screen.height - fromY, 0));
		Input.SetMouseButton(0, true);
		Engine.Step();
		for(int i = 1; i <= 10; i++)
		{
			Input.SetMousePosition(new Vector3(x, Screen.height - (fromY + (toY - fromY) * i / 10), 0));
			Engine.Step();
		}
		// Two frames after the release let the scroll view settle before the caller collects what
		// is drawn.
		Input.SetMouseButton(0, false);
		Engine.Step();
		Engine.Step();
	}
	
	/// <summary>
	/// The plate is the first TextMesh under the spawned menu car, so it reads the name as the car
	/// displays it.
	/// </summary>
	static string Plate(int car)
	{
		return MainMenuCarSpawner.SP.GetCarInstantiatedTrans(car).GetComponentInChildren<TextMesh>().text;
	}
	
	/// <summary>
	/// A part counts as shown only when its renderer is enabled; the object itself can exist while
	/// hidden.
	/// </summary>
	static bool Shown(string part, int car)
	{
		return HWRUtils.FindTransform(MainMenuCarSpawner.SP.GetCarInstantiatedTrans(car), part).renderer.enabled;
	}
	
	[Fact]
	public void PreloaderMarksTheFirstSessionAndHandsOverThroughKillScene()
	{
		// Boot ends on level 1, and with fresh prefs the preloader flags this as the first
		// session.
		Play.Boot();
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(Preloader.firstSession);
		
		// The next start of the game, with the prefs the first one saved and none of its objects.
		UnityEngine.Object.Destroy(DaltavikAPI.SP.gameObject);
		Engine.Step();
		float start = Time.time;
		Application.LoadLevel(0);
		Engine.Step();
		// One frame into level 0, the prefs saved by the first boot already mark this as a later
		// session.
		Assert.False(Preloader.firstSession);
		bool sawKillScene = false;
		// Bounded at 10 seconds so a stalled handover fails the asserts instead of looping
		// forever.
		while(Application.loadedLevel == 0 && Time.time - start < 10)
		{
			// The |= keeps the result from any frame, because the KillScene object only exists
			// during part of the handover.
			sawKillScene |= UnityEngine.Object.FindObjectOfType(typeof(KillScene)) != null;
			Engine.Step();
		}
		Assert.True(sawKillScene);
		Assert.Equal(1, Application.loadedLevel);
		// The handover from level 0 to the menu takes between 3.3 and 3.6 seconds of game time.
		Assert.InRange(Time.time - start, 3.3f, 3.6f);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void WelcomeKeepsTheNameCutToEightOnThePlatesAndContinueCloses()
	{
		// Without the finished-tutorial pref, the tutorial starts in its MainMenu state with the
		// name popup open.
		Play.Boot(tutorialDone: false);
		Assert.Equal(TutorialState.MainMenu, Tutorial.state);
		Play.Click(400, 220);
		// Eleven letters are typed, but the saved name keeps only the first eight, "Speedste", and
		// the plate shows them in capitals.
		Type("\b\b\b\b\b\bSpeedster99");
		Assert.Equal("Speedste", PlayerPrefs.GetString("playerName", ""));
		Assert.Equal("SPEEDSTE", Plate(0));
		
		// This click closes the name popup; the same point is the first click of the tutorial
		// walk-through below.
		Play.Click(398, 612);
		Assert.False(Play.Shows("Enter your racer name:"));
		Assert.True(Play.Shows("Click Play to start your Highway Rally career!"));
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void TutorialStepsThroughCarScreenToTheRace()
	{
		Play.Boot(tutorialDone: false);
		Play.Click(398, 612);
		// This click opens the car screen, which moves the tutorial to CarMain.
		Play.Click(32, 452);
		Assert.Equal(TutorialState.CarMain, Tutorial.state);
		Assert.True(Play.Shows("Change the color of this Courser by clicking on it."));
		
		int color = PlayerPrefs.GetInt("SelectedCarColor0", 0);
		Play.Click(512, 400);
		// Colors cycle through 15 values and wrap, so a saved color of 14 becomes 0.
		Assert.Equal((color + 1) % 15, PlayerPrefs.GetInt("SelectedCarColor0", 0));
		Assert.Equal(TutorialState.CarSpeedUpgrade, Tutorial.state);
		// After the color step the player holds 200 credits, and the speed upgrade that follows
		// spends all of them and leaves carS0 at 5.
		Assert.Equal(200, HWRUtils.GetCredits());
		
		Play.Click(298, 654);
		Assert.Equal(TutorialState.CarSelect, Tutorial.state);
		Assert.Equal(5, PlayerPrefs.GetInt("carS0", 0));
		Assert.Equal(0, HWRUtils.GetCredits());
		
		// The same point is clicked twice: first to reach the track window, then to start the
		// race.
		Play.Click(782, 44);
		Assert.Equal(TutorialState.TrackWindow, Tutorial.state);
		Assert.True(Play.Shows("Start the race by clicking the button."));
		Play.Click(782, 44);
		Assert.Equal(TutorialState.InGameAwaitFinish, Tutorial.state);
		// Three seconds cover the handover to the Coast scene.
		Engine.Run(3);
		Assert.Equal("Coast", Application.loadedLevelName);
	}
	
	[Fact]
	public void MainMenuShowsProgressChangesBackgroundAndQuits()
	{
		Play.Boot();
		// The tabs and spaces must match the drawn string exactly, because Shows does a substring
		// match.
		Assert.True(Play.Shows("Cars 1/5\t\t\t   Medals 0/60\t\t\t Achievements 0/40\t\t  Special pick ups 0/20"));
		// The progress label reads 5 on a fresh save with one car and one achievement.
		Assert.Contains(GUI.drawn, d => d.kind == "Label" && d.text == "5");
		Assert.Equal(32f, Play.Find("progressBarFilled").rect.width, 2);
		
		Material bg = MainMenu.SP.bgImagePlane2.renderer.material;
		// Texture names are "MainMenuScreens/" plus a number; the number after the prefix is
		// parsed so the next one can be predicted.
		int shown = int.Parse(bg.mainTexture.name.Substring("MainMenuScreens/".Length));
		Engine.Run(MainMenu.SP.fadeTime);
		// The background moves to the next of seven images and wraps. For example, 3 becomes 4 and
		// 7 becomes 1.
		Assert.Equal("MainMenuScreens/" + (shown % 7 + 1), bg.mainTexture.name);
		
		Play.Click(32, 592);
		Engine.Run(1);
		// The quit click takes effect within a second.
		Assert.True(Engine.quit);
	}
	
	[Fact]
	public void NewMedalCountsInTheStatsAndASlowerTimeKeepsIt()
	{
		Play.Boot();
		// SubmitNewTime returns the medal that a time newly earns. A 20-second time earns gold,
		// and a later 60-second time returns None while the gold is kept.
		Assert.Equal(Unlocks.Medals.Gold, Unlocks.SubmitNewTime(0, 20f));
		Assert.Equal(Unlocks.Medals.None, Unlocks.SubmitNewTime(0, 60f));
		Assert.Equal(Unlocks.Medals.Gold, Unlocks.GetMedalForLevel(0));
		Assert.True(Unlocks.CanPlayTrack(1));
		
		// Reloading the menu scene makes it recount the progress from the saved medals.
		Application.LoadLevel(1);
		Engine.Run(1);
		// A single gold raises the medal count from 0 to 3, and its achievement raises the
		// achievement count to 1.
		Assert.True(Play.Shows("Medals 3/60"));
		Assert.True(Play.Shows("Achievements 1/40"));
	}
	
	[Fact]
	public void OptionsTurnSoundAndMusicOffAndOnAndRenameThePlayer()
	{
		Play.Boot();
		AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		// This click opens the options popup.
		Play.Click(100, 720);
		Assert.True(Play.Shows("SOUND ON"));
		
		Play.Click(500, 165);
		// Turning sound off zeroes the listener volume and saves the string "false", not an int.
		// While sound is off, the music row reads DISABLED.
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("false", PlayerPrefs.GetString("gameVolume", ""));
		Assert.True(Play.Shows("MUSIC DISABLED"));
		Play.Click(500, 165);
		// Sound back on restores the listener to GameSettings.MUSIC_VOLUME, not to 1.
		Assert.Equal(GameSettings.MUSIC_VOLUME, AudioListener.volume);
		Assert.Equal("true", PlayerPrefs.GetString("gameVolume", ""));
		
		Play.Click(500, 248);
		Assert.Equal("false", PlayerPrefs.GetString("enableMusic", ""));
		// The music toggle stops and restarts the "Music" object's AudioSource and saves the
		// setting as a string.
		Assert.False(music.isPlaying);
		Assert.True(Play.Shows("MUSIC OFF"));
		Play.Click(500, 248);
		Assert.True(music.isPlaying);
		Assert.True(Play.Shows("MUSIC ON"));
		
		// This click focuses the name field in options; the new name reaches both the prefs and
		// the menu car's plate.
		Play.Click(400, 380);
		Type("\b\b\b\b\b\bBob");
		Assert.Equal("Bob", PlayerPrefs.GetString("playerName", ""));
		Assert.Equal("BOB", Plate(0));
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void OptionsOnAndroidToggleTiltAndButtonControls()
	{
		Play.Boot(RuntimePlatform.Android);
		Play.Click(100, 720);
		Assert.True(Play.Shows("BUTTON CONTROLS"));
		// On Android the options show a controls row; each click flips the saved tiltControls
		// string.
		Play.Click(500, 318);
		Assert.Equal("true", PlayerPrefs.GetString("tiltControls", ""));
		Assert.True(Play.Shows("TILT CONTROLS"));
		Play.Click(500, 318);
		Assert.Equal("false", PlayerPrefs.GetString("tiltControls", ""));
	}
	
	[Fact]
	public void AchievementsListEveryTitleAndDescriptionWithTheGotOnes()
	{
		Play.Boot();
		// These clicks open the credits, which unlocks their achievement, close them, and open the
		// achievements list. This is why the header reads 1/40.
		Play.Click(952, 107);
		Play.Click(810, 70);
		Play.Click(600, 735);
		Assert.True(Play.Shows("ACHIEVEMENTS 1/40"));
		// The icon for a gained achievement is not among the first rows drawn.
		Assert.False(Play.Shows("popup_Achievement_Icon_On"));
		
		HashSet<string> seen = new HashSet<string>();
		// Fourteen drags of 400 pixels scroll through the whole list. The texts drawn before each
		// drag are collected, so every row is seen at some point.
		for(int i = 0; i < 14; i++)
		{
			seen.UnionWith(GUI.drawn.Select(d => d.text));
			Drag(512, 600, 200);
		}
		// Every achievement in the title table must have both its title and its description drawn
		// somewhere in the list.
		foreach(Achievements.Achievement a in Achievements.SP.achieveTitles.Keys)
		{
			Assert.Contains(Achievements.SP.GetAchievTitle(a), seen);
			Assert.Contains(Achievements.SP.GetAchievDescr(a), seen);
		}
		Assert.Contains("Credits shown", seen);
		Assert.Contains("popup_Achievement_Icon_On", seen);
	}
	
	[Fact]
	public void CreditsUnlockTheirAchievementWithANoticeSlidingInAndOut()
	{
		Play.Boot();
		Play.Click(952, 107);
		Assert.True(Play.Shows("A game made by:"));
		// Showing the credits unlocks the achievement at once, before any notice is drawn.
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Credits));
		
		Engine.Run(1.5f);
		GUI.Drawn notice = Play.Find("Achievement unlocked!");
		Assert.Contains("Credits shown", notice.text);
		// After 1.5 seconds the notice rests at y 768 - 125 + 55 = 698.
		Assert.Equal(768 - 125 + 55, notice.rect.y, 1);
		Engine.Run(3);
		// Three seconds later it has slid down to y 822 or more.
		Assert.True(Play.Find("Achievement unlocked!").rect.y >= 768 + 54);
	}
	
	[Fact]
	public void FreeCashPromosPayOnceAndTheButtonGoesAfterSix()
	{
		Play.Boot();
		Play.Click(952, 171);
		Assert.True(Play.Shows("EARN FREE CASH"));
		// Log captures the console output during the click, where the opened link is printed.
		string log = Play.Log(() => Play.Click(512, 170));
		Assert.Contains("http://www.facebook.com/m2hgames", log);
		Assert.Equal(0, HWRUtils.GetCredits());
		Engine.Run(1);
		// The promo pays 500 credits only after a delay of up to a second, and it records the
		// promo in prefs.
		Assert.Equal(500, HWRUtils.GetCredits());
		Assert.Equal(1, PlayerPrefs.GetInt("promo_minevel_facebook", 0));
		
		Play.Click(512, 170);
		Engine.Run(1.5f);
		// Clicking the same promo again pays nothing, and promo_all still counts 1.
		Assert.Equal(500, HWRUtils.GetCredits());
		Assert.Equal(1, PlayerPrefs.GetInt("promo_all", 0));
		
		foreach(float y in new float[] { 244, 318, 392, 540, 614 })
		{
			Play.Click(512, y);
			Engine.Run(1);
		}
		// The other five promos pay 1,800 together, for 2,300 in total, and promo_all reaches 6.
		Assert.Equal(2300, HWRUtils.GetCredits());
		Assert.Equal(6, PlayerPrefs.GetInt("promo_all", 0));
		Play.Click(810, 70);
		// After the sixth promo, the free-cash icon no longer appears in the menu.
		Assert.False(Play.Shows("iconFree"));
	}
	
	[Fact]
	public void ShortOfCashSaysNotEnoughOnDesktopAndOffersPacksOnAndroid()
	{
		Play.Boot();
		Play.Click(32, 452);
		// With 0 credits the acceleration upgrade fails, shows the popup and leaves minAccel at 1.
		Play.Click(624, 654);
		Assert.True(Play.Shows("NOT ENOUGH CASH"));
		Assert.Equal(1, Unlocks.GetCarStats(0).minAccel);
		Play.Click(119, 617);
		Assert.False(Play.Shows("NOT ENOUGH CASH"));
		
		// Booting again resets the game, this time on Android, where the same upgrade offers cash
		// packs instead.
		Play.Boot(RuntimePlatform.Android);
		Play.Click(32, 452);
		Play.Click(624, 654);
		Assert.True(Play.Shows("BUY CASH"));
		for(int i = 0; i < 4; i++)
		{
			// "N0" formats the credits with group separators under the current culture.
			Assert.True(Play.Shows(Unlocks.IAPcredits[i].ToString("N0") + " CASH"));
			Assert.True(Play.Shows(Unlocks.IAPprices[i] + " " + Unlocks.IAPCurrency));
		}
		string log = Play.Log(() => Play.Click(269, 166));
		Assert.Contains("BuyPack 0", log);
		Engine.Run(1);
		// Requesting a pack prints its index but adds no credits within the second that follows.
		Assert.Equal(0, HWRUtils.GetCredits());
	}
	
	[Fact]
	public void CarSelectPagesPaintsUpgradesAndBuysCars()
	{
		Play.Boot();
		HWRUtils.SetCredits(5000);
		Play.Click(32, 452);
		Play.Click(944, 422);
		Engine.Run(1);
		// The next page moves the camera to x 15 to 16 and shows car 1's unlock price.
		Assert.True(Play.Shows("$2,500 TO UNLOCK"));
		Assert.InRange(Camera.main.transform.position.x, 15f, 16f);
		Play.Key(KeyCode.RightArrow);
		Engine.Run(1);
		Assert.True(Play.Shows("$7,500 TO UNLOCK"));
		Play.Click(306, 729);
		Engine.Run(1);
		// This click returns to the first car, with the camera back near x 0.
		Assert.InRange(Camera.main.transform.position.x, -0.5f, 0.5f);
		
		int color = PlayerPrefs.GetInt("SelectedCarColor0", 0);
		Play.Click(512, 400);
		Play.Click(144, 187);
		// Clicking the car advances the color once and the right arrow advances it again; the left
		// arrow then steps back, with the same wrap at 15.
		Assert.Equal((color + 2) % 15, PlayerPrefs.GetInt("SelectedCarColor0", 0));
		Play.Click(80, 187);
		Assert.Equal((color + 1) % 15, PlayerPrefs.GetInt("SelectedCarColor0", 0));
		
		// Acceleration level 1 of car 0: 1 x (50 + 0 x 20); nitro (2 + 0) x 25.
		Play.Click(624, 654);
		Assert.Equal(4950, HWRUtils.GetCredits());
		Assert.Equal(2, PlayerPrefs.GetInt("carA0", 0));
		Play.Click(725, 132);
		// The nitro step from level 2 costs (2 + 0) x 25 = 50 and raises carN0 from 2 to 3.
		Assert.Equal(4900, HWRUtils.GetCredits());
		Assert.Equal(3, PlayerPrefs.GetInt("carN0", 0));
		
		Play.Click(944, 422);
		Engine.Run(1);
		Play.Click(385, 527);
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockedCar_1", 0));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_BoughtCars_2));
		// Buying car 1 costs 2,500, which leaves 4,900 - 2,500 = 2,400, and owning two cars grants
		// the bought-cars achievement.
		Assert.Equal(2400, HWRUtils.GetCredits());
		
		// Car 1: acceleration level 2 costs 2 x (50 + 1 x 20); nitro (3 + 1) x 25.
		Assert.True(Play.Shows("Upgrade: $140"));
		Play.Click(624, 654);
		Assert.Equal(2260, HWRUtils.GetCredits());
		Assert.Equal(3, PlayerPrefs.GetInt("carA1", 0));
		Play.Click(725, 132);
		// The nitro step costs 100, as the comment above derives, which leaves 2,160.
		Assert.Equal(2160, HWRUtils.GetCredits());
		
		Play.Click(782, 44);
		// Opening the track window keeps the shown car's stats object as the selected one.
		Assert.Same(Unlocks.GetCarStats(1), MainMenuCarSpawner.selectedCarStat);
		Assert.True(Play.Shows("trackmaps/map_Coast"));
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void FullyUpgradedCarShowsItsPartsAndUnlocksPimpedOut()
	{
		Play.Boot();
		HWRUtils.SetCredits(2000);
		Play.Click(32, 452);
		Assert.False(Shown("Spoiler", 0));
		Assert.False(Shown("Hood_Enhancement", 0));
		// Four rounds of the three upgrades raise each of those stats from level 1 to 5. By the
		// cost formula above, each stat costs 50 + 100 + 150 + 200 = 500 for car 0.
		for(int i = 0; i < 4; i++)
		{
			Play.Click(298, 654);
			Play.Click(624, 654);
			Play.Click(950, 654);
		}
		Assert.Equal(5, PlayerPrefs.GetInt("carH0", 0));
		Assert.True(Shown("Spoiler", 0));
		Assert.True(Shown("Hood_Enhancement", 0));
		// At full level the car shows the spoiler and the enhanced hood, hides the plain hood and
		// swaps the wheel texture.
		Assert.False(Shown("Hood", 0));
		Assert.Equal("wheel_upgraded", HWRUtils.FindTransform(MainMenuCarSpawner.SP.GetCarInstantiatedTrans(0), "WheelFL").renderer.material.mainTexture.name);
		// The achievement waits until nitro is maxed as well.
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_VehicleFullyUpgraded));
		
		for(int i = 0; i < 3; i++)
			Play.Click(725, 132);
		// Three nitro steps from level 2 cost 50 + 75 + 100 = 225, after the 1,500 spent on the
		// other stats.
		Assert.Equal(2000 - 3 * 500 - 225, HWRUtils.GetCredits());
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_VehicleFullyUpgraded));
	}
	
	[Fact]
	public void CarsThatCannotBeBoughtSayWhy()
	{
		Play.Boot();
		HWRUtils.SetCredits(100000);
		Play.Click(32, 452);
		// This page shows a bonus car that is unlocked by pickups, so no price is drawn.
		Play.Click(602, 729);
		Engine.Run(1);
		Assert.True(Play.Shows("Find the special pick up in every track to unlock this bonus car"));
		Assert.False(Play.Shows("TO UNLOCK"));
		Play.Click(676, 729);
		Engine.Run(1);
		Assert.True(Play.Shows("This car is locked."));
		Play.Click(512, 400);
		// Clicking a locked car spends nothing and unlocks nothing, even with 100,000 credits.
		Assert.Equal(100000, HWRUtils.GetCredits());
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockedCar_5", 0));
	}
	
	[Fact]
	public void TrackSelectShowsPagesUnlocksHighscoresAndStarts()
	{
		Play.Boot();
		// A 40-second time on track 0 is slower than 28 and 35 but within 45, so the first medal
		// shows along with each threshold and its cash.
		Unlocks.SubmitNewTime(0, 40f);
		HWRUtils.SetCredits(3000);
		Play.Click(32, 452);
		Play.Click(782, 44);
		Assert.True(Play.Shows("trackmaps/map_Coast"));
		Assert.True(Play.Shows("medals1"));
		Assert.True(Play.Shows("Your best time: 00:40.00"));
		foreach(string s in new string[] { "00:28.00", "00:35.00", "00:45.00", "500 Cash", "300 Cash", "200 Cash" })
			Assert.True(Play.Shows(s), s);
		
		Play.Click(944, 422);
		Engine.Run(1);
		Assert.True(Play.Shows("Your best time: --:--.--"));
		Play.Click(944, 422);
		Engine.Run(1);
		// The third track needs a Desert bronze or 3,000 Cash, and the \n and spaces must match
		// the drawn text.
		Assert.True(Play.Shows("Bronze medal in Desert required\n       or unlock now for 3,000 Cash."));
		Play.Click(570, 266);
		Assert.Equal(1, PlayerPrefs.GetInt("BoughtTrack2", 0));
		// Buying the track spends exactly the 3,000 credits that were set.
		Assert.Equal(0, HWRUtils.GetCredits());
		
		Play.Click(860, 186);
		Assert.True(Play.Shows("NO TIMES YET"));
		// Each NOT AVAILABLE entry is drawn twice, so the count halves to two entries.
		Assert.Equal(2, GUI.drawn.Count(d => d.text == "NOT AVAILABLE") / 2);
		Play.Click(144, 729);
		Engine.Run(1);
		// Paging back to the first track lists the submitted 40-second time under the default
		// name.
		Assert.True(Play.Shows("00:40.00"));
		Assert.True(Play.Shows("Player"));
		
		Play.Click(224, 729);
		Engine.Run(1);
		Play.Click(746, 188);
		Play.Click(782, 44);
		Assert.True(Play.Shows("Loading Forest"));
		// While loading, a label longer than 20 characters is drawn at y 684 under the loading
		// title.
		Assert.Contains(GUI.drawn, d => d.kind == "Label" && d.rect.y == 684 && d.text.Length > 20);
		Engine.Run(3);
		Assert.Equal("Forest", Application.loadedLevelName);
	}
	
	[Fact]
	public void HighscoresReadTheLocalTopTenAgainAfterANewTime()
	{
		Play.Boot();
		Play.Click(32, 452);
		Play.Click(782, 44);
		Play.Click(860, 186);
		Assert.True(Play.Shows("NO TIMES YET"));
		Unlocks.SubmitNewTime(0, 40f);
		// A time submitted while the highscores are open shows within 0.2 seconds, so the list is
		// read again after the change.
		Engine.Run(0.2f);
		Assert.True(Play.Shows("00:40.00"));
	}
	
	[Fact]
	public void StoreAndMoreGamesButtonsOpenTheirLinks()
	{
		Play.Boot();
		// The four store and more-games clicks are logged together; each prints an OpenURL line
		// with its link.
		string log = Play.Log(() =>
		{
			Play.Click(982, 526);
			Play.Click(982, 576);
			Play.Click(982, 626);
			Play.Click(800, 735);
		});
		Assert.Contains("OpenURL: https://itunes.apple.com/", log);
		Assert.Contains("OpenURL: http://play.google.com/store/", log);
		Assert.Contains("OpenURL: http://www.amazon.com/", log);
		Assert.Contains("OpenURL: http://www.Solvovex.example/", log);
	}
}
