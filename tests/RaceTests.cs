// The race's jobs, played on the example's course: countdown, driving, checkpoints, pickups,
// crashes, drift and airtime, the speed camera, the finish, pause, minimap, sharing, challenges.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Race tests reach the track through the menu and drive by setting keys or touches frame by frame,
/// reading the HUD, prefs and achievements afterwards. They assume 60 frames per second, as the
/// loop bounds do.
/// </summary>
public class RaceTests
{
	/// <summary>
	/// Boots to the main menu, picks the first car and loads the track as MainMenu does, then runs
	/// until the track is up (the countdown begins 1 s after it loads).
	/// </summary>
	static void ToTrack(string scene = "Coast", RuntimePlatform platform = RuntimePlatform.LinuxPlayer, bool tutorialDone = true)
	{
		Play.Boot(platform, tutorialDone);
		// The car is selected before the load so that the track spawns it with the menu's stats
		// and look.
		MainMenuCarSpawner.SP.SelectCar(0);
		KillScene.PrepareLoadLevel(scene);
		// The final step after the scene name changes gives the new scene one frame to run its
		// scripts.
		Play.Until(() => Application.loadedLevelName == scene);
		Engine.Step();
	}
	
	static void Hold(KeyCode key, bool down)
	{
		Input.SetKey(key, down);
	}
	
	/// <summary>
	/// Drives as a player would: throttle held, steering toward the lane x, frame by frame until
	/// the car passes z or the time runs out.
	/// </summary>
	static void DriveTo(float x, float z, float seconds = 60)
	{
		// The throttle stays held on return, so callers that need to stop must release it
		// themselves.
		Input.SetKey(KeyCode.UpArrow, true);
		// seconds * 60 frames bounds the drive when the car never reaches z.
		for(int i = 0; i < seconds * 60 && PlayerCar.SP.transform.position.z < z; i++)
		{
			Transform car = PlayerCar.SP.transform;
			// The wanted heading turns 0.04 per metre off the lane, clamped to ±0.3. For example,
			// a car 5 m left of the lane wants 0.2, while 10 m off is clamped to 0.3.
			float want = Mathf.Clamp((x - car.position.x) * 0.04f, -0.3f, 0.3f);
			// The 0.02 dead band releases both arrows near the wanted heading, so steering does
			// not flip every frame.
			Input.SetKey(KeyCode.RightArrow, car.forward.x < want - 0.02f);
			Input.SetKey(KeyCode.LeftArrow, car.forward.x > want + 0.02f);
			Engine.Step();
		}
		// Steering is released, but the throttle is left held.
		Input.SetKey(KeyCode.RightArrow, false);
		Input.SetKey(KeyCode.LeftArrow, false);
	}
	
	static string Center()
	{
		// Joins the text of every TextMessage(Clone) label with '|'. The order is whatever
		// FindObjectsOfType returns, so callers match only the end or the whole of a single
		// message.
		return string.Join("|", ((UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel))).Where(l => l.name == "TextMessage(Clone)").Select(l => l.text));
	}
	
	static void Upgrade(int level)
	{
		CarStats car = Unlocks.GetCarStats(0);
		// Sets all four levels on car 0's stats object; callers reload the track afterwards so
		// that the car uses them.
		car.minTopspeed = car.minAccel = car.minHandling = car.minNitro = level;
	}
	
	[Fact]
	public void RaceStartCountsDownThenRunsTimerMusicGhostAndNitro()
	{
		ToTrack();
		// The car wears the look picked in the menu.
		Transform car = PlayerCar.SP.transform;
		// The default name is "Player", which the plate shows in capitals, and with level 1 stats
		// the spoiler stays hidden.
		Assert.Equal("PLAYER", car.GetComponentInChildren<TextMesh>().text);
		Assert.Equal(MainMenuCarSpawner.selectedColor, HWRUtils.FindTransform(car, "Body").renderer.material.color);
		Assert.False(HWRUtils.FindTransform(car, "Spoiler").renderer.enabled);
		UITexture tex = CountdownHUD.SP.GetComponent<UITexture>();
		Assert.False(tex.enabled);
		// The intro plays with the race and the loop after it: no music through the countdown.
		AudioSource music = GameGUI.SP.transform.parent.audio, intro = GameGUI.SP.introSource;
		string[] steps = { "mat_3", "mat_2", "mat_1", "mat_GO" };
		// The countdown starts 1 second after load, so at 1.05 seconds "3" has just appeared and
		// each step lasts 1 second.
		Engine.Run(1.05f);
		// A 1.5-second intro means the loop music should start 1.5 seconds after GO.
		intro.clip.length = 1.5f;
		foreach(string step in steps)
		{
			Assert.Equal(step, tex.material.name);
			Assert.Equal(step == "mat_GO" ? "beepend" : "beep", CountdownHUD.SP.audio.lastOneShot.name);
			Assert.Equal(step == "mat_GO", GameGUI.SP.raceStarted);
			Assert.Equal(step == "mat_GO", intro.isPlaying);
			Assert.False(music.isPlaying);
			Engine.Run(1);
		}
		// After the four steps the race has run for about 1 second, with the intro still playing
		// and the loop not yet started.
		Assert.StartsWith("00:01.0", NGUIhooks.SP.timeLabel.text);
		Assert.False(music.isPlaying);
		// At 1.6 seconds past GO the intro has ended and the loop has begun.
		Engine.Run(0.6f);
		Assert.True(music.isPlaying && music.clip.name.StartsWith("Loop 0"));
		// The ghost left the car's place and follows the recording scaled to bronze (30 s to 45 s).
		Engine.Run(8.4f);
		Assert.InRange(GhostCar.SP.transform.position.z, 120, 140);
		Assert.Equal(0.22222f, NGUIhooks.SP.nitroBar.fillAmount, 3);
		Assert.Equal(100 / 223f, NGUIhooks.SP.nitroBarLocked.fillAmount, 3);
		Assert.Empty(Engine.exceptions);
	}
	
	[Fact]
	public void TutorialRaceWaitsForContinueThatFinishesTheTutorial()
	{
		ToTrack(tutorialDone: false);
		Tutorial.state = TutorialState.InGameAwaitFinish;
		Application.LoadLevel("Coast");
		Engine.Run(6);
		Assert.False(GameGUI.SP.raceStarted);
		Assert.True(Play.Shows("Last things before you start racing:"));
		Play.Click(512, 565);
		Assert.Equal(1, PlayerPrefs.GetInt("finsihedTutorial", 0));
		Engine.Run(4);
		Assert.True(GameGUI.SP.raceStarted);
	}
	
	[Fact]
	public void DrivingFollowsArrowsAndSpaceSpendsNitro()
	{
		ToTrack();
		// GO comes 4 seconds after load, so 4.1 seconds lands just after the start.
		Engine.Run(4.1f);
		Play.Key(KeyCode.UpArrow, 3);
		// The speed label's first word is the number, and 3 seconds of throttle give 50 to 80.
		Assert.InRange(int.Parse(NGUIhooks.SP.speedLabel.text.Split(' ')[0]), 50, 80);
		Assert.True(SoundController.SP.audio.isPlaying);
		Assert.InRange(SoundController.SP.audio.pitch, 0.8f, 0.99f);
		Play.Key(KeyCode.LeftArrow, 0.3f);
		Assert.True(PlayerCar.SP.transform.forward.x < -0.1f);
		Play.Key(KeyCode.RightArrow, 0.6f);
		Assert.True(PlayerCar.SP.transform.forward.x > 0.1f);
		Play.Key(KeyCode.DownArrow, 5);
		// Five seconds of reverse leave the velocity pointing against the car's forward.
		Assert.True(Vector3.Dot(PlayerCar.SP.rigidbody.velocity, PlayerCar.SP.transform.forward) < -1);
		float boost = GameGUI.SP.boostLeft;
		Hold(KeyCode.Space, true);
		Engine.Run(1);
		// Nitro drains 10 per second while Space is held; it is empty after 3 seconds, at which
		// point the flames turn off.
		Assert.Equal(boost - 10, GameGUI.SP.boostLeft, 1);
		Assert.True(NGUIhooks.SP.flamesLeft.enabled);
		Engine.Run(2);
		Assert.Equal(0, GameGUI.SP.boostLeft);
		Assert.False(NGUIhooks.SP.flamesLeft.enabled);
	}
	
	static void Touch(float seconds, params Vector2[] at)
	{
		// Each point becomes a stationary touch for the given time, and the touches are cleared
		// afterwards.
		Input.SetTouches(at.Select(p => new Touch { position = p, phase = TouchPhase.Stationary }).ToArray());
		Engine.Run(seconds);
		Input.SetTouches(null);
	}
	
	[Fact]
	public void PhoneDrivesByTouchingTheHudButtons()
	{
		ToTrack(platform: RuntimePlatform.Android);
		Engine.Run(4.1f);
		Vector2 gas = new Vector2(960, 64), left = new Vector2(64, 64), boost = new Vector2(960, 200);
		Touch(3, gas);
		Assert.InRange(int.Parse(NGUIhooks.SP.speedLabel.text.Split(' ')[0]), 50, 80);
		Touch(0.3f, gas, left);
		Assert.True(PlayerCar.SP.transform.forward.x < -0.1f);
		float nitro = GameGUI.SP.boostLeft;
		Touch(1, boost);
		Assert.Equal(nitro - 10, GameGUI.SP.boostLeft, 1);
	}
	
	[Fact]
	public void TopSpeedGrowsWithTheUpgradeLevel()
	{
		int[] speeds = new int[2];
		for(int i = 0; i < 2; i++)
		{
			// Each run boots afresh, so the level set in the first run does not carry into the
			// second.
			ToTrack();
			Upgrade(i == 0 ? 1 : 9);
			Application.LoadLevel("Coast");
			Engine.Run(4.1f);
			Play.Key(KeyCode.UpArrow, 12);
			speeds[i] = int.Parse(NGUIhooks.SP.speedLabel.text.Split(' ')[0]);
		}
		// After 12 seconds of throttle, level 1 tops out at 130 and level 9 at 210.
		Assert.Equal(130, speeds[0]);
		Assert.Equal(210, speeds[1]);
	}
	
	[Fact]
	public void PerfectStartOnlyForThrottleHeldFromJustBeforeTheOne()
	{
		foreach(float early in new float[] { 1.25f, 2f, 0.5f })
		{
			ToTrack();
			// The throttle goes down early seconds before GO. Only the 1.25-second lead gives a
			// perfect start; the 2-second and 0.5-second leads do not, and the flag clears within
			// 2 seconds.
			Engine.Run(4 - early);
			Hold(KeyCode.UpArrow, true);
			Engine.Run(early + 0.1f);
			Assert.Equal(early == 1.25f, Car.SP.superStart);
			Engine.Run(2);
			Assert.False(Car.SP.superStart);
		}
	}
	
	[Fact]
	public void StuckCarAsksForResetOnDesktopAndRespawnsOnAndroid()
	{
		foreach(RuntimePlatform platform in new RuntimePlatform[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.Android })
		{
			ToTrack(platform: platform);
			Engine.Run(4.1f);
			DriveTo(0, 120);
			Hold(KeyCode.RightArrow, true);
			Engine.Run(3);
			Hold(KeyCode.RightArrow, false);
			// Three seconds of right steer past z 120 put the car beyond x 12, off the road.
			Assert.True(PlayerCar.SP.transform.position.x > 12);
			Engine.Run(1);
			if(platform == RuntimePlatform.Android)
			{
				// On Android the car respawns by itself within a second, on the centre line at z
				// 106 to 107.
				Assert.InRange(PlayerCar.SP.transform.position.z, 106, 107);
				Assert.Equal(0, PlayerCar.SP.transform.position.x, 1);
				continue;
			}
			Assert.Equal("Press R to reset", NGUIhooks.SP.pickupMessageTween.label.text);
			Play.Key(KeyCode.R);
			Assert.Equal(106, PlayerCar.SP.transform.position.z, 1);
			Assert.Equal(0, PlayerCar.SP.transform.position.x, 1);
			// On desktop, R puts the car back at z 106 on the centre line, facing straight down
			// the track.
			Assert.Equal(Vector3.forward, PlayerCar.SP.transform.forward);
		}
	}
	
	[Fact]
	public void CSwitchesToTheMountedCameraAndBackAndASetTargetIsFollowed()
	{
		ToTrack();
		Engine.Run(5);
		Play.Key(KeyCode.C);
		Assert.False(CarCamera.SP.enabled);
		Assert.Equal(0, PlayerPrefs.GetInt("cameraOptionEnableMove", 0));
		// C disables the chase camera, places the main camera at the car's "Camera" child and
		// saves the choice; a second C restores both.
		Assert.Equal(PlayerCar.SP.transform.FindChild("Camera").position, Camera.main.transform.position);
		Play.Key(KeyCode.C);
		Assert.True(CarCamera.SP.enabled);
		Assert.Equal(1, PlayerPrefs.GetInt("cameraOptionEnableMove", 0));
		
		// A chase camera whose target the scene sets reads that car's rigidbody and follows it.
		GameObject chase = new GameObject("Chase");
		// The object stays inactive while its components are added, so the target is set before
		// the camera's Awake runs on activation.
		chase.SetActive(false);
		chase.AddComponent<Camera>();
		chase.AddComponent<CarCamera>().target = PlayerCar.SP.transform;
		chase.SetActive(true);
		Engine.Step();
		Assert.Empty(Engine.exceptions);
		// After one frame the chase camera sits 4 to 6 m behind the car, reading its target
		// without exceptions.
		Assert.InRange(PlayerCar.SP.transform.position.z - chase.transform.position.z, 4, 6);
	}
	
	[Fact]
	public void CheckpointShowsTheGhostGapAndTurningBackShowsWrongWay()
	{
		ToTrack();
		Engine.Run(4.1f);
		DriveTo(0, 360);
		// At the checkpoint near z 360 the message shows the race time and the green gap to the
		// ghost.
		Assert.Matches(@"^00:1\d\.\d\d\n\[00FF00\]-\d\.\d\d$", Center());
		Assert.Equal("checkpointSound", GameGUI.SP.audio.lastOneShot.name);
		Hold(KeyCode.UpArrow, false);
		Hold(KeyCode.DownArrow, true);
		// The car brakes until its forward speed is zero or less, then turns with throttle until
		// it faces back along the track.
		Play.Until(() => Vector3.Dot(PlayerCar.SP.rigidbody.velocity, PlayerCar.SP.transform.forward) <= 0);
		Hold(KeyCode.DownArrow, false);
		Hold(KeyCode.UpArrow, true);
		Hold(KeyCode.LeftArrow, true);
		Play.Until(() => PlayerCar.SP.transform.forward.z <= -0.9f);
		Hold(KeyCode.LeftArrow, false);
		Assert.False(NGUIhooks.SP.wrongWay.enabled);
		Engine.Run(3);
		// Wrong way appears only after driving backwards for a while, not at the moment of
		// turning.
		Assert.True(NGUIhooks.SP.wrongWay.enabled);
	}
	
	[Fact]
	public void PickupsPayCashNitroAndKeepTheSpecial()
	{
		ToTrack();
		Engine.Run(4.1f);
		// Spending nitro at the start leaves room under boostMax, so the +8 from the nitro pickup
		// is visible.
		Hold(KeyCode.Space, true);
		DriveTo(0, 125);
		Assert.Equal("+20 Cash!", NGUIhooks.SP.pickupMessageTween.label.text);
		Hold(KeyCode.Space, false);
		float boost = GameGUI.SP.boostLeft;
		DriveTo(0, 140);
		Assert.Equal("+40 Cash!", NGUIhooks.SP.pickupMessageTween.label.text);
		// After both cash pickups, the race's credits label reads 40.
		Assert.Equal("40", NGUIhooks.SP.creditsLabel.text);
		DriveTo(0, 175);
		Assert.Equal("Extra nitro!", NGUIhooks.SP.pickupMessageTween.label.text);
		// The pickup adds 8 nitro, capped at boostMax.
		Assert.Equal(Mathf.Min(boost + 8, GameGUI.SP.boostMax), GameGUI.SP.boostLeft, 2);
		DriveTo(0, 235);
		Assert.Equal("Found special pick up 1/20", NGUIhooks.SP.pickupMessageTween.label.text);
		NGUIhooks.SP.gameObject.SendMessage("PauseScreenBTN_Restart");
		Engine.Run(1);
		Assert.NotNull(GameObject.Find("PickupCredits"));
		// After a restart the cash pickups return, but the special one found before stays gone.
		Assert.Null(GameObject.Find("PickupSpecial"));
	}
	
	[Fact]
	public void CrashesSoundPushFailDriftCountToiletsAndRespawn()
	{
		ToTrack();
		Engine.Run(4.1f);
		DriveTo(0, 140);
		Hold(KeyCode.RightArrow, true);
		SoundController.SP.audio.lastOneShot = null;
		// Steering right after the cash pickups ends in a crash while a drift is running; the loop
		// waits for both the drift text and a one-shot sound.
		Play.Until(() => NGUIhooks.SP.driftMessageText.text != "" && SoundController.SP.audio.lastOneShot != null);
		Hold(KeyCode.RightArrow, false);
		Engine.Step();
		Assert.Equal("crashSound", SoundController.SP.audio.lastOneShot.name);
		// The crash pushes the car left, and after 2 seconds the credits still read the 40 from
		// pickups, so the ended drift pays nothing.
		Assert.True(PlayerCar.SP.rigidbody.velocity.x < 0);
		Engine.Run(2);
		Assert.StartsWith("Drift ", NGUIhooks.SP.driftMessageText.text);
		Assert.Equal("40", NGUIhooks.SP.creditsLabel.text);
		
		ToTrack();
		Engine.Run(4.1f);
		DriveTo(10, 756.5f, 40);
		Engine.Run(0.2f);
		// Driving along x 10 to z 756.5 knocks a toilet over, which the pickup message counts.
		Assert.Equal("1 Toilet down!", NGUIhooks.SP.pickupMessageTween.label.text);
		Play.Key(KeyCode.R);
		DriveTo(-10, 855.5f, 30);
		Engine.Run(0.2f);
		// After R, the runs along x -10 and x 10 each end between z 806 and 830 rather than at
		// their targets.
		Assert.InRange(PlayerCar.SP.transform.position.z, 806, 820);
		DriveTo(10, 894.5f, 30);
		Engine.Run(0.2f);
		Assert.InRange(PlayerCar.SP.transform.position.z, 806, 830);
	}
	
	[Fact]
	public void DriftAndAirtimePayPointsAndAchievements()
	{
		ToTrack();
		Engine.Run(4.1f);
		// Turning below 30 km/h is no drift.
		Play.Key(KeyCode.UpArrow, 1);
		Play.Key(KeyCode.LeftArrow, 0.5f);
		// One second of throttle stays under 30 km/h, so turning then starts no drift text.
		Assert.Equal("", NGUIhooks.SP.driftMessageText.text);
		DriveTo(8, 160);
		Play.Key(KeyCode.LeftArrow, 0.8f);
		Play.Key(KeyCode.RightArrow, 0.8f);
		Engine.Run(2.5f);
		// The cash pickups give 40; the drift adds between 51 and 200 on top, which earns the
		// 50-point drift achievement.
		Assert.InRange(int.Parse(NGUIhooks.SP.creditsLabel.text) - 40, 51, 200);
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Drift_50));
		DriveTo(-8.5f, 285);
		int credits = int.Parse(NGUIhooks.SP.creditsLabel.text);
		DriveTo(-8.5f, 310);
		Assert.StartsWith("Airtime ", NGUIhooks.SP.driftMessageText.text);
		Engine.Run(2);
		// Substring(8) skips "Airtime " to the points, which are added to the credits in full and
		// earn the 100-point achievement.
		int air = int.Parse(NGUIhooks.SP.driftMessageText.text.Substring(8));
		Assert.InRange(air, 101, 250);
		Assert.Equal((credits + air).ToString(), NGUIhooks.SP.creditsLabel.text);
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_Airtime_100));
		// A drift held over the finish line ends there and is paid.
		DriveTo(0, 960);
		credits = int.Parse(NGUIhooks.SP.creditsLabel.text);
		Hold(KeyCode.LeftArrow, true);
		Play.Until(() => GameGUI.SP.HaveFinished());
		Hold(KeyCode.LeftArrow, false);
		// Substring(6) skips "Drift "; the drift held over the line is paid when the race
		// finishes.
		int drift = int.Parse(NGUIhooks.SP.driftMessageText.text.Substring(6));
		Assert.True(drift > 0);
		Assert.Equal((credits + drift).ToString(), NGUIhooks.SP.creditsLabel.text);
	}
	
	[Fact]
	public void SpeedCameraReportsSpeedingOrTooSlowAndAchievesAt250()
	{
		ToTrack();
		Engine.Run(4.1f);
		DriveTo(0, 510);
		// At level 1 the car passes the camera near z 505 at its 130 km/h top speed and is caught
		// speeding, with the photo shown.
		Assert.EndsWith("|You got caught speeding at 130 km/h!", Center());
		Assert.True(NGUIhooks.SP.photoTexture.enabled);
		Assert.False(Achievements.GotAchievement(Achievements.Achievement.Achievement_SpeedCamera250));
		
		Hold(KeyCode.UpArrow, false);
		Application.LoadLevel("Coast");
		Engine.Run(4.1f);
		Play.Key(KeyCode.UpArrow, 4);
		Play.Until(() => PlayerCar.SP.transform.position.z >= 505);
		Engine.Run(0.3f);
		// With only 4 seconds of throttle and then coasting, the car reaches the camera slowly and
		// is caught at a two-digit speed.
		Assert.Matches(@"\|You got caught driving too slow at \d\d km/h!$", Center());
		
		Upgrade(9);
		Application.LoadLevel("Coast");
		Engine.Run(4.1f);
		Hold(KeyCode.Space, true);
		DriveTo(0, 510);
		Engine.Run(0.3f);
		// Level 9 plus nitro reaches at least 250 at the camera, which earns its achievement.
		Assert.True(Speedlight.flashedSpeed >= 250);
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_SpeedCamera250));
	}
	
	[Fact]
	public void FinishPaysCreditsShowsMedalAndOpensNextTrack()
	{
		ToTrack();
		Assert.False(NGUIhooks.SP.FinishScreen_BestTime.enabled || NGUIhooks.SP.FinishScreen_BestTimeIcon.enabled);
		Engine.Run(4.1f);
		DriveTo(0, 1010);
		// Twenty seconds after the line are enough for the car to roll to a stop.
		Engine.Run(20);
		Assert.True(Car.SP.GetCarSpeed() < 1);
		TrackData track = Unlocks.GetCurrentTrack();
		float best = Unlocks.GetBestTimeForLevel(track);
		// The run's best time falls between 28 and 35, which is a silver, and the same time heads
		// the local top ten.
		Assert.InRange(best, 28, 35);
		Assert.Equal(Unlocks.Medals.Silver, Unlocks.GetMedalForLevel(track.ID));
		Assert.Equal(best, Unlocks.GetLocalTop10(track)[0].time, 2);
		Assert.Equal("medal_silver", NGUIhooks.SP.FinishScreen_MedalSprite.spriteName);
		Assert.True(NGUIhooks.SP.FinishScreen_BestTime.enabled && NGUIhooks.SP.FinishScreen_BestTimeIcon.enabled);
		// The 40 and 130 earned during the run are added to the payout that Unlocks computes for a
		// first silver, with no earlier medal on this track.
		int credits = 40 + 130 + Unlocks.GetTotalCreditsForMEdalAndLevel(track.ID, Unlocks.Medals.Silver, Unlocks.Medals.None);
		Assert.Equal(credits, PlayerPrefs.GetInt("PlayerCredits", 0));
		Assert.Equal(credits.ToString("N0"), NGUIhooks.SP.FinishScreen_TotalCredits.text);
		// Finishing sets viewNextTrack, and the next-track button returns to the menu.
		Assert.True(MainMenu.viewNextTrack);
		NGUIhooks.SP.gameObject.SendMessage("FinishScreenBTN_TrackSelectNext");
		Engine.Run(3);
		Assert.Equal(1, Application.loadedLevel);
		Engine.Step();
		Assert.True(Play.Shows("TOP SPEED"));
		
		// After a better time, a slower one shows no best time.
		Unlocks.SubmitNewTime(track.ID, 25);
		KillScene.PrepareLoadLevel("Coast");
		Play.Until(() => Application.loadedLevelName == "Coast");
		Engine.Run(4.1f);
		DriveTo(0, 1010);
		Engine.Run(20);
		Assert.False(NGUIhooks.SP.FinishScreen_BestTime.enabled || NGUIhooks.SP.FinishScreen_BestTimeIcon.enabled);
	}
	
	[Fact]
	public void LastMissingGoldGivesTheGoldAndAllLevelsGoldAchievements()
	{
		ToTrack();
		for(int i = 1; i < Unlocks.GetTotalAvailableTracks(); i++)
			Unlocks.SubmitNewTime(i, 1);
		Upgrade(9);
		Application.LoadLevel("Coast");
		Engine.Run(4.1f);
		DriveTo(0, 1010);
		Engine.Run(1);
		Assert.Equal(Unlocks.Medals.Gold, Unlocks.GetMedalForLevel(0));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_GoldMedal_0));
		Assert.True(Achievements.GotAchievement(Achievements.Achievement.Achievement_AllLevelsGold));
		// Back in the menu, the progress is counted over the filled achievements table: each percent
		// since the 5 the first menu reported, up to (60/60 + 1/5 + 23/40 + 1/20) / 4, with the earned counts.
		string log = Play.Log(() =>
		{
			NGUIhooks.SP.gameObject.SendMessage("FinishScreenBTN_Garage");
			Engine.Run(3);
		});
		// (60/60 + 1/5 + 23/40 + 1/20) / 4 = 1.825 / 4 = 0.45625, which is reported as 45;
		// counting starts at 6, one above the earlier 5, and never reaches 46.
		Assert.Contains("TotalProgress 6\n", log);
		Assert.Contains("progress=45,totalCars=1,totalMedals=60,totalAchievements=23,totalSpecials=1", log);
		Assert.DoesNotContain("TotalProgress 46", log);
	}
	
	[Fact]
	public void PauseStopsTimeAndItsButtonsToggleSoundMusicAndTiltContinueRestartAndQuit()
	{
		ToTrack(platform: RuntimePlatform.Android);
		Engine.Run(5);
		Play.Key(KeyCode.Escape);
		// Pausing sets timeScale to 0, lowers the listener to 0.25 and stops the engine sound.
		Assert.Equal(0, Time.timeScale);
		Assert.True(NGUIhooks.SP.pauseScreen.gameObject.activeInHierarchy);
		Assert.Equal(0.25f, AudioListener.volume);
		Assert.False(SoundController.SP.audio.isPlaying);
		NGUIhooks.SP.gameObject.SendMessage("SoundToggle", false);
		Assert.Equal(0, AudioListener.volume);
		NGUIhooks.SP.gameObject.SendMessage("SoundToggle", true);
		AudioSource music = GameGUI.SP.transform.parent.audio;
		NGUIhooks.SP.gameObject.SendMessage("MusicToggle", false);
		Assert.False(music.isPlaying);
		Assert.False(GameSettings.musicSetting);
		NGUIhooks.SP.gameObject.SendMessage("MusicToggle", true);
		Assert.True(music.isPlaying);
		NGUIhooks.SP.gameObject.SendMessage("ControlsToggleSetTilt", true);
		Assert.False(CarInput.SP.useButtonControls);
		Assert.Equal("true", PlayerPrefs.GetString("tiltControls", ""));
		NGUIhooks.SP.gameObject.SendMessage("PauseScreenBTN_Continue");
		// Continue restores timeScale, the engine sound and the music volume.
		Assert.Equal(1, Time.timeScale);
		Assert.True(SoundController.SP.audio.isPlaying);
		Assert.Equal(GameSettings.MUSIC_VOLUME, AudioListener.volume);
		GameGUI old = GameGUI.SP;
		NGUIhooks.SP.gameObject.SendMessage("PauseScreenBTN_Restart");
		Engine.Run(1);
		// Restart reloads Coast with a new GameGUI, and Quit returns to level 1.
		Assert.NotSame(old, GameGUI.SP);
		Assert.Equal("Coast", Application.loadedLevelName);
		NGUIhooks.SP.gameObject.SendMessage("PauseScreenBTN_Quit");
		Engine.Run(1);
		Assert.Equal(1, Application.loadedLevel);
	}
	
	[Fact]
	public void MinimapLocatorsFollowCarAndGhost()
	{
		ToTrack();
		Engine.Run(4.1f);
		DriveTo(0, 300);
		Engine.Run(0.1f);
		Vector3 car = PlayerCar.SP.transform.position, ghost = GhostCar.SP.transform.position;
		// The markers are 200 by 2600 m apart in the world, 200 by 200 on the map.
		Assert.Equal(-100 + (car.z + 1300) / 13, NGUIhooks.SP.Locator1.transform.localPosition.y, 0);
		// The car at z 300 maps to -100 + (300 + 1300) / 13 ≈ 23.1 on the map. The ghost stays on
		// x 0.
		Assert.Equal(-100 + (ghost.z + 1300) / 13, NGUIhooks.SP.LocatorGhost.transform.localPosition.y, 0);
		Assert.Equal(0, NGUIhooks.SP.LocatorGhost.transform.localPosition.x, 1);
	}
	
	[Fact]
	public void AndroidSharingTriesToPostAndAPostPaysOnce()
	{
		ToTrack(platform: RuntimePlatform.Android);
		Engine.Run(5);
		string log = Play.Log(() =>
		{
			NGUIhooks.SP.gameObject.SendMessage("Facebook");
			NGUIhooks.SP.gameObject.SendMessage("Twitter");
		});
		// With no sign-in available, both services log a login attempt and its failure.
		Assert.Contains("FacebookAndroid.loginWithRequestedPermissions", log);
		Assert.Contains("Facebook login failed", log);
		Assert.Contains("TwitterAndroid.showLoginDialog", log);
		Assert.Contains("loginDidFailEvent", log);
		int credits = PlayerPrefs.GetInt("PlayerCredits", 0);
		// A later sign-in posts the waiting photo once; the post's error pays nothing.
		log = Play.Log(() =>
		{
			FacebookManager.loginSucceededEvent();
			FacebookManager.loginSucceededEvent();
		});
		// Two sign-in events post the waiting photo only once, and the post's error pays nothing.
		Assert.Single(Regex.Matches(log, "Facebook.postImage"));
		Assert.DoesNotContain("Posted to Facebook", log);
		Assert.Equal(credits, PlayerPrefs.GetInt("PlayerCredits", 0));
		MINEVELSocialPlugins.SP.gameObject.SendMessage("postSucceeded");
		MINEVELSocialPlugins.SP.gameObject.SendMessage("facebookComposerCompletedEvent", true);
		// A successful post together with a completed composer pays 2,500 and clears the reward
		// label.
		Assert.Equal(credits + 2500, PlayerPrefs.GetInt("PlayerCredits", 0));
		Assert.Equal("", NGUIhooks.SP.rewardLabel.text);
	}
	
	[Fact]
	public void AcceptedChallengeSetsTrackAndGhostTimeSendingAsksSignInAndFriendsGetPhotos()
	{
		Play.Boot();
		GameCenterChallenge challenge = new GameCenterChallenge { score = new GameCenterScore { category = "track1", value = 3000 } };
		// The challenge score's category "track1" selects the zero-based track 0, and its value
		// 3000 is read as 30 seconds.
		MINEVELSocialPlugins.SP.gameObject.SendMessage("localPlayerDidSelectChallengeEvent", challenge);
		Assert.Equal(0, MINEVELSocialPlugins.challengeTrack0Format);
		Engine.Run(1);
		Assert.True(Play.Shows("TOP SPEED"));
		MainMenuCarSpawner.SP.SelectCar(0);
		KillScene.PrepareLoadLevel("Coast");
		Play.Until(() => Application.loadedLevelName == "Coast");
		// 12.1 seconds after load the race has run about 8 seconds.
		Engine.Run(12.1f);
		// 30 s, the recording's own length: the ghost is where the recording is at 8 s.
		Assert.InRange(GhostCar.SP.transform.position.z, 180, 190);
		string log = Play.Log(() => MINEVELSocialPlugins.SendGCChallenge(0, "G:1"));
		Assert.Contains("GameCenterBinding.authenticateLocalPlayer", log);
		// Without a signed-in player, sending a challenge asks for authentication and issues
		// nothing.
		Assert.DoesNotContain("issueScoreChallenge", log);
		
		// The friends to challenge get their photos one after another from the files saved for them.
		string dir = Directory.CreateTempSubdirectory().FullName;
		MINEVELSocialPlugins social = MINEVELSocialPlugins.SP;
		social.gameObject.SendMessage("playerDataLoaded", new List<GameCenterPlayer> { new GameCenterPlayer { playerId = "G1" }, new GameCenterPlayer { playerId = "G2" } });
		foreach(string id in new string[] { "G1", "G2" })
		{
			// Empty files are enough, since only their paths are turned into texture names.
			File.WriteAllBytes(Path.Combine(dir, id + ".png"), new byte[0]);
			social.gameObject.SendMessage("profilePhotoLoaded", Path.Combine(dir, id + ".png"));
		}
		Engine.Run(0.1f);
		Assert.Equal("file://" + Path.Combine(dir, "G2.png"), social.gcFriendlist[1].texture.name);
		Assert.NotNull(social.gcFriendlist[0].texture);
	}
	
	[Fact]
	public void EveryTrackHasAGhostAndTheReversedOnesRunBackwards()
	{
		ToTrack("Desert");
		foreach(TrackData t in Unlocks.trackData.Values)
			Assert.NotNull(Resources.Load("ghost_" + t.title, typeof(TextAsset)));
		GameSettings.reverseMode = true;
		Application.LoadLevel("Desert");
		Hold(KeyCode.UpArrow, true);
		string log = Play.Log(() => Play.Until(() => PlayerCar.SP.transform.position.z < -360));
		Assert.DoesNotContain("No ghost file", log);
		// In reverse mode the car drives toward negative z, the ghost follows between z -300 and
		// -100, and the checkpoint gap is green or red with its sign.
		Assert.InRange(GhostCar.SP.transform.position.z, -300, -100);
		Assert.Matches(@"\n\[(00FF00|FF0000)\][-+]\d\.\d\d$", Center());
	}
	
	[Fact]
	public void GhostRacesAtTheNextMedalOrTheBetterBestTime()
	{
		float[] bests = { 40, 20 };
		// A 40-second best races the ghost at the next medal, 35 seconds, while a 20-second best
		// is better than any medal, so the ghost races at 20.
		float[] expected = { 35, 20 };
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		for(int i = 0; i < 2; i++)
		{
			// The second run on a device whose locale writes decimals with a comma.
			CultureInfo.CurrentCulture = i == 0 ? CultureInfo.InvariantCulture : comma;
			ToTrack();
			Unlocks.SubmitNewTime(0, bests[i]);
			Application.LoadLevel("Coast");
			Engine.Run(12.1f);
			// Race time 8 s read at 8 * 30 / goal in the recording (x 38.4 m/s past 7 s).
			float at = 8 * 30 / expected[i];
			// For a 35-second goal, at = 240 / 35 ≈ 6.86, so z ≈ 147.84 - 5.5 = 142.4. For a
			// 20-second goal, at = 12 and z = 147.84 + 5 * 38.4 = 339.84.
			Assert.InRange(GhostCar.SP.transform.position.z, 147.84f + (at - 7) * 38.4f - 10, 147.84f + (at - 7) * 38.4f + 3);
		}
		// The culture is reset so that later tests parse and format numbers without the comma.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}
}
