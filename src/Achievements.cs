/*
 * Tracks achievements as PlayerPrefs flags keyed by enum name, through a static SP instance that
 * gameplay and menu code report events to. Awake counts the flags already set. Start waits until
 * DaltavikAPI settings load and then fills the title and description tables, so lookups before that
 * return "error". Each report goes through CheckAchievement, which unlocks a flag only if it is
 * not yet set and its condition holds. GetAchievement then posts it, saves the flag, shows a
 * notice in the level or the main menu, and recounts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Achievements : MonoBehaviour {
	public static Achievements SP;
	GameObject player;
	/// <summary>
	/// Filled once by FillAchieveTexts, and its count is the reported total, so gold medal entries
	/// for unavailable tracks are left out of the total.
	/// </summary>
	public Dictionary<Achievement, string> achieveTitles = new Dictionary<Achievement, string>();
	Dictionary<Achievement, string> achieveDescr = new Dictionary<Achievement, string>();
	int totalAchievements { get { return achieveTitles.Count; }}

	int gotAchievements = 0;

	/// <summary>
	/// Best bonuses seen this session, kept only in memory; -1 lets the first report, even 0, pass
	/// the record check.
	/// </summary>
	int bestAir = -1;
	int bestDrift = -1;


	public enum Achievement {
		Achievement_Airtime_50, Achievement_Airtime_100, Achievement_Airtime_150, Achievement_Airtime_250,
		Achievement_Drift_50, Achievement_Drift_100, Achievement_Drift_250, Achievement_Drift_400, Achievement_Drift_500,
		Achievement_BoughtCars_2, Achievement_BoughtCars_5, Achievement_BoughtCars_ALL,
		Achievement_VehicleFullyUpgraded, Achievement_Credits, Achievement_GoldMedal_0,
		Achievement_GoldMedal_1, Achievement_GoldMedal_2, Achievement_GoldMedal_3, Achievement_GoldMedal_4,
		Achievement_GoldMedal_5, Achievement_GoldMedal_6, Achievement_GoldMedal_7, Achievement_GoldMedal_8,
		Achievement_GoldMedal_9, Achievement_GoldMedal_10, Achievement_GoldMedal_11, Achievement_GoldMedal_12,
		Achievement_GoldMedal_13, Achievement_GoldMedal_14, Achievement_GoldMedal_15, Achievement_GoldMedal_16,
		Achievement_GoldMedal_17, Achievement_GoldMedal_18, Achievement_GoldMedal_19,
		Achievement_AllLevelsBronze, Achievement_AllLevelsSilver, Achievement_AllLevelsGold,
		Achievement_5SpecialPickups, Achievement_AllSpecialPickups,
		Achievement_SpeedCamera250
	}
	void Awake () {
		SP = this;
		RecalculateAchievementTotals();

	}

	IEnumerator Start () {
		// Scene indices 0 and 1 skip the player lookup; GetAchievement uses the same index split
		// to choose between the level notice and the menu notice.
		if(Application.loadedLevel > 1) {
			player = GameObject.FindGameObjectWithTag("Player");
			if(player == null) Debug.LogError("No playerobj found!");
		}

		// Polls once per frame until settings have loaded; only then are the text tables filled.
		while(!DaltavikAPI.SP.HasLoadedSettings())
			yield return 0;
		FillAchieveTexts();

	}
	/// <summary>
	/// Counts set flags across every enum value, including gold medals for tracks that have no
	/// title. On Amazon builds it also re-reports each set flag as 100 percent progress.
	/// </summary>
	void RecalculateAchievementTotals() {
		gotAchievements = 0;
		
		foreach(Achievement a in System.Enum.GetValues(typeof(Achievement))) {
			if(GotAchievement(a)) {
				gotAchievements++;


				if(GameSettings.HWRBuildSettings.IsAmazon()) {
					// on amazon you need notice if you had any achievement, after you reinstalled the game.
					GameCircle.updateAchievementProgress(a.ToString(), 100);
				}
			}
		}
	}
	void FillAchieveTexts() {
		FillAchText(Achievement.Achievement_Airtime_50, "50 Airtime", "Gain over 50 points in airtime");
		FillAchText(Achievement.Achievement_Airtime_100, "100 Airtime", "Gain over 100 points in airtime");
		FillAchText(Achievement.Achievement_Airtime_150, "150 Airtime", "Gain over 150 points in airtime");
		FillAchText(Achievement.Achievement_Airtime_250, "250 Airtime", "Gain over 250 points in airtime");
		FillAchText(Achievement.Achievement_Drift_50, "50 Drift", "Gain over 50 points drifting");
		FillAchText(Achievement.Achievement_Drift_100, "100 Drift", "Gain over 100 points drifting");
		FillAchText(Achievement.Achievement_Drift_250, "250 Drift", "Gain over 250 points drifting");
		FillAchText(Achievement.Achievement_Drift_400, "400 Drift", "Gain over 400 points drifting");
		FillAchText(Achievement.Achievement_Drift_500, "500 Drift", "Gain over 500 points drifting");
		FillAchText(Achievement.Achievement_BoughtCars_2, "First purchase", "Buy your first car");
		FillAchText(Achievement.Achievement_BoughtCars_5, "Need a new garage?", "Buy 5 cars");
		FillAchText(Achievement.Achievement_BoughtCars_ALL, "Out of stock", "Buy all cars");
		FillAchText(Achievement.Achievement_VehicleFullyUpgraded, "Pimped out", "Fully upgrade a car");
		FillAchText(Achievement.Achievement_Credits, "Credits shown", "Open the credits screen");
		// Legacy track IDs 0 to 19 map by name onto Achievement_GoldMedal_0 to
		// Achievement_GoldMedal_19; unavailable tracks get no text.
		for(int i = 0; i <= 19; i++) {
			if(Unlocks.GetTrackDataByLegacyID(i).available) {
				Achievement a = (Achievement)System.Enum.Parse(typeof(Achievement), "Achievement_GoldMedal_" + i, true);
				FillAchText(a, "Gold medal at " + Unlocks.GetTrackDataByLegacyID(i).title, "Beat the target time for the gold medal");
			}
		}
		FillAchText(Achievement.Achievement_AllLevelsBronze, "Completed bronze", "Beat the bronze target times for all levels");
		FillAchText(Achievement.Achievement_AllLevelsSilver, "Completed silver", "Beat the silver target times for all levels");
		FillAchText(Achievement.Achievement_AllLevelsGold, "Completed gold", "Beat the gold target times for all levels");
		FillAchText(Achievement.Achievement_5SpecialPickups, "5 Special pickups", "Find the special pickup in 5 levels");
		FillAchText(Achievement.Achievement_AllSpecialPickups, "All Special pickups", "Find all special pickups");
		FillAchText(Achievement.Achievement_SpeedCamera250, "Speed camera", "Pass the speed camera with 250km/h");
		
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so FillAchieveTexts must run only once per
	/// instance.
	/// </summary>
	void FillAchText(Achievement a, string title, string desc) {
		achieveTitles.Add(a, title);
		achieveDescr.Add(a, desc);
	}
	public string GetAchievTitle(Achievement a) {
		if(!achieveTitles.ContainsKey(a)) {
			Debug.Log("No title for achiev" + a);
			return "error";
		}
		return achieveTitles[a];
	}
	public string GetAchievDescr(Achievement a) {
		if(!achieveDescr.ContainsKey(a)) {
			Debug.Log("No desc for achiev" + a);
			return "error";
		}
		return achieveDescr[a];
	}

	public int GetGotAchievements() {
		return gotAchievements;
	}
	public int GetTotalAchievements() {
		return totalAchievements;
	}

	/// <summary>
	/// A bonus equal to or above the best so far is recorded and checked. Example: with bestAir
	/// 120, a bonus of 160 sets bestAir to 160, and because the thresholds are strict it unlocks
	/// 50, 100 and 150 but not 250.
	/// </summary>
	public void CheckAirTime(int bonus) {
		if(bestAir > bonus) // doesn't beat own record, no reward for achievements.
			return;
		bestAir = bonus;
		
		CheckAchievement(Achievement.Achievement_Airtime_50, (bonus > 50));
		CheckAchievement(Achievement.Achievement_Airtime_100, (bonus > 100));
		CheckAchievement(Achievement.Achievement_Airtime_150, (bonus > 150));
		CheckAchievement(Achievement.Achievement_Airtime_250, (bonus > 250));
	}

	/// <summary>
	/// Same record rule as CheckAirTime; the thresholds are strict, so a drift of exactly 500
	/// misses Drift_500.
	/// </summary>
	public void CheckDrift(int driftbonus) {
		if(bestDrift > driftbonus) // doesn't beat own record, no reward for achievements.
			return;
		bestDrift = driftbonus;
		
		CheckAchievement(Achievement.Achievement_Drift_50, (driftbonus > 50));
		CheckAchievement(Achievement.Achievement_Drift_100, (driftbonus > 100));
		CheckAchievement(Achievement.Achievement_Drift_250, (driftbonus > 250));
		CheckAchievement(Achievement.Achievement_Drift_400, (driftbonus > 400));
		CheckAchievement(Achievement.Achievement_Drift_500, (driftbonus > 500));
	}
	/// <summary>
	/// The ALL case needs the unlocked count to exactly equal the available total.
	/// </summary>
	public void AchieveBoughtCar() {
		CheckAchievement(Achievement.Achievement_BoughtCars_2, (Unlocks.GetUnlockedCars() >= 2));
		CheckAchievement(Achievement.Achievement_BoughtCars_5, (Unlocks.GetUnlockedCars() >= 5));
		CheckAchievement(Achievement.Achievement_BoughtCars_ALL, (Unlocks.GetUnlockedCars() == Unlocks.GetTotalAvailableCars()));
	}
	public void AchieveFullyUpgradedVehicle() {
		CheckAchievement(Achievement.Achievement_VehicleFullyUpgraded, true);
	}
	public void AchieveGetOpenedCreditsScreen() {
		CheckAchievement(Achievement.Achievement_Credits, true);
	}
	public void AchieveGetSpeedcam(float speed) {
		CheckAchievement(Achievement.Achievement_SpeedCamera250, (speed >= 250f));
	}
	/// <summary>
	/// AllSpecialPickups compares the special count with the available track count.
	/// </summary>
	public void AchieveGetSpecials() {
		CheckAchievement(Achievement.Achievement_5SpecialPickups, (Unlocks.GetTotalSpecials() >= 5));
		CheckAchievement(Achievement.Achievement_AllSpecialPickups, (Unlocks.GetTotalSpecials() >= Unlocks.GetTotalAvailableTracks()));
	}

	/// <summary>
	/// A gold medal on this level maps to the achievement named after its legacyHighscoreID, and
	/// Enum.Parse throws if no such name exists. Then every track index from 0 below the available
	/// count is tallied per tier, counting tracks whose medal is at least that tier in Medals enum
	/// order, and each all-levels achievement needs every track counted.
	/// </summary>
	public void AchieveMedalForLevel(TrackData level) {
		if(Unlocks.GetMedalForLevel(level.ID) == Unlocks.Medals.Gold) {
			Achievement a = (Achievement)System.Enum.Parse(typeof(Achievement), "Achievement_GoldMedal_" + level.legacyHighscoreID, true);
			CheckAchievement(a, true);
		}
		int bronze = 0;
		for(int i = 0; i < Unlocks.GetTotalAvailableTracks(); i++) {
			if(Unlocks.GetMedalForLevel(i) >= Unlocks.Medals.Bronze)
				bronze++;
		}
		int silver = 0;
		for(int i = 0; i < Unlocks.GetTotalAvailableTracks(); i++) {
			if(Unlocks.GetMedalForLevel(i) >= Unlocks.Medals.Silver)
				silver++;
		}
		int gold = 0;
		for(int i = 0; i < Unlocks.GetTotalAvailableTracks(); i++) {
			if(Unlocks.GetMedalForLevel(i) >= Unlocks.Medals.Gold)
				gold++;
		}

		CheckAchievement(Achievement.Achievement_AllLevelsBronze, (bronze >= Unlocks.GetTotalAvailableTracks()));
		CheckAchievement(Achievement.Achievement_AllLevelsSilver, (silver >= Unlocks.GetTotalAvailableTracks()));
		CheckAchievement(Achievement.Achievement_AllLevelsGold, (gold >= Unlocks.GetTotalAvailableTracks()));

	}

	/// <summary>
	/// Skips flags that are already set, so each achievement is posted and shown at most once per
	/// saved profile.
	/// </summary>
	void CheckAchievement(Achievement achievement, bool condition) {
		if(!GotAchievement(achievement) && condition)
			GetAchievement(achievement);
	}
	/// <summary>
	/// Static, so flags can be queried without an instance; 1 means unlocked, and a missing key
	/// reads as 0.
	/// </summary>
	public static bool GotAchievement(Achievement achievement) {
		return PlayerPrefs.GetInt(achievement.ToString(), 0) == 1;
	}

	/// <summary>
	/// Posts first, then saves the flag. The notice title comes from the text table, which yields
	/// "error" if the texts are not filled yet. The recount runs last so that GetGotAchievements
	/// includes this one.
	/// </summary>
	void GetAchievement(Achievement achievement) {
		MINEVELSocialPlugins.SP.PostAchievement(achievement.ToString());

		PlayerPrefs.SetInt(achievement.ToString(), 1);
		string title = GetAchievTitle(achievement);

		if(Application.loadedLevel > 1)
			NGUIhooks.SP.ShowAchievment(title);
		else {
			StartCoroutine(MainMenu.SP.ShowNewAchievement(title));
		}

		if(GameSettings.HWRBuildSettings.IsAmazon()) {
			GameCircle.updateAchievementProgress(achievement.ToString(), 100);
		}
		RecalculateAchievementTotals();
	}

}
