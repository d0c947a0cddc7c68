/*
 * Holds static game settings and player progression, with progress stored in PlayerPrefs: bought
 * tracks, unlocked cars, special pickups, best times and a local top-ten per track. Most keys use
 * a track's legacyHighscoreID or a car's legacyCarID. LoadMedalData builds the in-memory medal and
 * best-time lists that CanPlayTrack and SubmitNewTime read, so it has to run before them. Track
 * lookups index trackData with integers counting up from 0, so loops over GetTotalLevels expect
 * entries 0 to 19. Medal ranks compare and add as integers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Unlocks : MonoBehaviour
{
	public static int permanentLockedCars;
	public static int permanentLockedTracks;
	public static int settingsVersion;
	public static int[] IAPcredits;
	public static float[] IAPprices;
	public static string IAPCurrency;
	public static int IAPSpecialOfferPercentage;
	public static int upgradeCost_baseMultiplayer;
	public static int upgradeCost_carNrMultiplayer;
	public static int topSpeedBaseModified;
	public static int topSpeedBaseMultiplier;
	public static float skidGraceTime;
	/// <summary>
	/// Holds one medal per level in load order, rebuilt by LoadMedalData.
	/// </summary>
	private static List<Unlocks.Medals> medals;
	private static List<float> bestTimes;
	public static Dictionary<int, CarStats> carSpecs;
	public static Dictionary<int, TrackData> trackData;
	/// <summary>
	/// Sum of medal values over all levels: Bronze 1, Silver 2, Gold 3.
	/// </summary>
	public static int getMedalCount;
	public static int getUnlockedLevels;

	static Unlocks()
	{
		Unlocks.permanentLockedCars = 0;
		Unlocks.permanentLockedTracks = 0;
		Unlocks.settingsVersion = 0;
		Unlocks.IAPcredits = new int[]
		{
			7500,
			25000,
			50000,
			150000
		};
		Unlocks.IAPprices = new float[]
		{
			0.99f,
			2.99f,
			4.99f,
			9.99f
		};
		Unlocks.IAPCurrency = "USD";
		Unlocks.IAPSpecialOfferPercentage = 120;
		Unlocks.upgradeCost_baseMultiplayer = 100;
		Unlocks.upgradeCost_carNrMultiplayer = 20;
		Unlocks.topSpeedBaseModified = 0;
		Unlocks.topSpeedBaseMultiplier = 0;
		Unlocks.skidGraceTime = 0.5f;
		Unlocks.medals = new List<Unlocks.Medals>();
		Unlocks.bestTimes = new List<float>();
		Unlocks.carSpecs = new Dictionary<int, CarStats>();
		Unlocks.trackData = new Dictionary<int, TrackData>();
		Unlocks.getMedalCount = 0;
		Unlocks.getUnlockedLevels = 0;
		// Car key 0 is marked unlocked at type initialisation, so the car whose legacyCarID is 0
		// starts out available.
		PlayerPrefs.SetInt("UnlockedCar_" + 0, 1);
	}

	public static bool CanPlayTrack(int page)
	{
		// Track 0 is always open; any other track needs a purchase, an available track whose
		// previous level has at least Bronze, or the unlock-all switch. Page 0 short-circuits
		// before trackData is read.
		return page == 0 || (PlayerPrefs.GetInt("BoughtTrack" + page, 0) == 1 || (Unlocks.trackData[page].available && Unlocks.GetMedalForLevel(page - 1) >= Unlocks.Medals.Bronze) || MainMenu.UNLOCK_ALL);
	}

	public static bool BuyTrack(int trackNR)
	{
		int levelUnlockCosts = Unlocks.GetLevelUnlockCosts(trackNR);
		// The purchase is saved only when the credit transaction succeeds.
		if (MainMenu.SP.CreditsTransaction(levelUnlockCosts))
		{
			PlayerPrefs.SetInt("BoughtTrack" + trackNR, 1);
			return true;
		}
		return false;
	}

	public static int GetLevelUnlockCosts(int nr)
	{
		return Unlocks.trackData[nr].unlockCosts;
	}

	public static string GetLevelName(int nr)
	{
		return Unlocks.trackData[nr].title;
	}

	public static string GetLevelKM(int nr)
	{
		return Unlocks.trackData[nr].trackInfo_KM;
	}

	public static string GetRequiredCar(int nr)
	{
		return Unlocks.trackData[nr].trackInfo_suggestedCar;
	}

	public static string GetLevelCorners(int nr)
	{
		return Unlocks.trackData[nr].trackInfo_corners;
	}

	public static string GetLevelJumps(int nr)
	{
		return Unlocks.trackData[nr].trackInfo_jumps;
	}

	public static string GetLevelSetting(int nr)
	{
		return Unlocks.trackData[nr].trackInfo_time;
	}

	public static CarStats GetCarStats(int car)
	{
		// Unknown ids are logged and fall back to car 0.
		if (Unlocks.carSpecs.ContainsKey(car))
		{
			return Unlocks.carSpecs[car];
		}
		Debug.Log("CarStats not found!");
		return Unlocks.carSpecs[0];
	}

	public static int GetTotalCars()
	{
		return Unlocks.carSpecs.Count;
	}

	public static int GetTotalAvailableCars()
	{
		// Permanently locked cars and tracks are left out of the available totals.
		return Unlocks.carSpecs.Count - Unlocks.permanentLockedCars;
	}

	public static int GetTotalAvailableTracks()
	{
		return Unlocks.GetTotalLevels() - Unlocks.permanentLockedTracks;
	}

	public static bool UnlockedAllCars()
	{
		return Unlocks.GetUnlockedCars() >= Unlocks.GetTotalAvailableCars();
	}

	public static int GetTotalLevels()
	{
		return 20;
	}

	public static bool HasSpecialPickupForLevel(TrackData lvl)
	{
		// Specials are saved per legacyHighscoreID, with 1 meaning found.
		return PlayerPrefs.GetInt("special" + lvl.legacyHighscoreID, 0) == 1;
	}

	public static void GetSpecialPickupForLevel(TrackData lvl)
	{
		PlayerPrefs.SetInt("special" + lvl.legacyHighscoreID, 1);
		Achievements.SP.AchieveGetSpecials();
	}

	public static int GetTotalSpecials()
	{
		int count = 0;
		for (int i = 0; i < Unlocks.GetTotalLevels(); i++)
		{
			if (Unlocks.HasSpecialPickupForLevel(Unlocks.trackData[i]))
			{
				count++;
			}
		}
		return count;
	}

	public static TrackData GetCurrentTrack()
	{
		// Matches the scene identifier against track titles, so a reverse run needs an entry whose
		// title carries the (R) suffix; logs and returns null when nothing matches.
		for (int i = 0; i < Unlocks.trackData.Count; i++)
		{
			if (Unlocks.GetCurrentSceneIdentifier() == Unlocks.trackData[i].title)
			{
				return Unlocks.trackData[i];
			}
		}
		Debug.LogError("ERROR!!");
		return null;
	}

	public static TrackData GetTrackDataByLegacyID(int legacyID)
	{
		for (int i = 0; i < Unlocks.trackData.Count; i++)
		{
			if (legacyID == Unlocks.trackData[i].legacyHighscoreID)
			{
				return Unlocks.trackData[i];
			}
		}
		Debug.LogError("ERROR!!");
		return null;
	}

	public static string GetCurrentSceneIdentifier()
	{
		string text = Application.loadedLevelName;
		if (GameSettings.reverseMode)
		{
			// Example: scene Alpine in reverse mode gives Alpine(R).
			text += "(R)";
		}
		return text;
	}

	public static void LoadMedalData()
	{
		Unlocks.bestTimes.Clear();
		Unlocks.medals.Clear();
		Unlocks.getMedalCount = 0;
		Unlocks.getUnlockedLevels = 0;
		for (int i = 0; i < Unlocks.GetTotalLevels(); i++)
		{
			// A missing best time reads as -1 and earns neither a medal nor an unlocked level.
			float bestTime = PlayerPrefs.GetFloat("BestTimeLevel_" + Unlocks.trackData[i].legacyHighscoreID, -1f);
			Unlocks.bestTimes.Add(bestTime);
			Unlocks.Medals medal = Unlocks.Medals.None;
			if (bestTime > 0f)
			{
				if (bestTime <= Unlocks.trackData[i].goldTime)
				{
					medal = Unlocks.Medals.Gold;
				}
				else if (bestTime <= Unlocks.trackData[i].silverTime)
				{
					medal = Unlocks.Medals.Silver;
				}
				else if (bestTime <= Unlocks.trackData[i].bronzeTime)
				{
					medal = Unlocks.Medals.Bronze;
				}
				// A time slower than bronze still counts the level as unlocked but adds 0 points.
				// Example: one gold, one silver and one level with no time give 5 points and 2
				// levels.
				Unlocks.getMedalCount += (int)medal;
				Unlocks.getUnlockedLevels++;
			}
			Unlocks.medals.Add(medal);
		}
		// At least one level counts as unlocked even with no saved times.
		Unlocks.getUnlockedLevels = Mathf.Max(1, Unlocks.getUnlockedLevels);
	}

	public static Unlocks.Medals GetMedalForLevel(int level)
	{
		// Looks the medal up by the track's ID rather than by the level index.
		return Unlocks.medals[Unlocks.trackData[level].ID];
	}

	public static float GetBestTimeForLevel(TrackData level)
	{
		return PlayerPrefs.GetFloat("BestTimeLevel_" + level.legacyHighscoreID, -1f);
	}

	public static Unlocks.Medals SubmitNewTime(int level, float time)
	{
		TrackData trackData = Unlocks.trackData[level];
		Leaderboards.forceScoreRefresh = true;
		if (GameSettings.HWRBuildSettings.IsAmazon())
		{
			// Scores are sent in hundredths: 61.234 s becomes 6123.
			GameCircle.submitScore("track" + (level + 1), (long)(time * 100f));
		}
		// The time is ranked, and saved if it is a best, before the medal is compared.
		Unlocks.AddToRankedList(level, time);
		Unlocks.Medals medalForLevelAndTime = Unlocks.GetMedalForLevelAndTime(level, time);
		// Only an improvement over the stored medal is returned; an equal or worse medal returns
		// None. Going from Bronze to Gold adds 2 to getMedalCount.
		if (medalForLevelAndTime > Unlocks.medals[level])
		{
			Unlocks.getMedalCount += medalForLevelAndTime - Unlocks.medals[level];
			Unlocks.medals[level] = medalForLevelAndTime;
			Achievements.SP.AchieveMedalForLevel(trackData);
			return medalForLevelAndTime;
		}
		return Unlocks.Medals.None;
	}

	public static Unlocks.Medals GetMedalForLevelAndTime(int level, float time)
	{
		Unlocks.Medals result = Unlocks.Medals.None;
		if (time <= Unlocks.trackData[level].goldTime)
		{
			result = Unlocks.Medals.Gold;
		}
		else if (time <= Unlocks.trackData[level].silverTime)
		{
			result = Unlocks.Medals.Silver;
		}
		else if (time <= Unlocks.trackData[level].bronzeTime)
		{
			result = Unlocks.Medals.Bronze;
		}
		return result;
	}

	public static int GetCreditsForMEdalAndLevel(int level, Unlocks.Medals med)
	{
		// Level n is worth (n+1)*1000, and half of that is the default share, which Gold keeps;
		// Silver gets 30% and Bronze 20%. Level 2 gives 1500, 900 and 600.
		int levelCredits = (level + 1) * 1000;
		int result = (int)(levelCredits * 0.5f);
		if (med == Unlocks.Medals.Silver)
		{
			result = (int)(levelCredits * 0.3f);
		}
		else if (med == Unlocks.Medals.Bronze)
		{
			result = (int)(levelCredits * 0.2f);
		}
		return result;
	}

	public static int GetTotalCreditsForMEdalAndLevel(int level, Unlocks.Medals unlockedMedal, Unlocks.Medals currentMedal)
	{
		int credits = 0;
		// Pays the new medal plus each lower tier not held before. Level 2, None to Gold: 1500 +
		// 900 + 600 = 3000; Bronze to Gold: 1500 + 900 = 2400; no change pays 0.
		if (unlockedMedal != currentMedal)
		{
			credits += Unlocks.GetCreditsForMEdalAndLevel(level, unlockedMedal);
		}
		if (unlockedMedal > Unlocks.Medals.Silver && currentMedal < Unlocks.Medals.Silver)
		{
			credits += Unlocks.GetCreditsForMEdalAndLevel(level, Unlocks.Medals.Silver);
		}
		if (unlockedMedal > Unlocks.Medals.Bronze && currentMedal < Unlocks.Medals.Bronze)
		{
			credits += Unlocks.GetCreditsForMEdalAndLevel(level, Unlocks.Medals.Bronze);
		}
		return credits;
	}

	public static float GetTimeFor(TrackData level, Unlocks.Medals medal)
	{
		if (medal == Unlocks.Medals.Bronze)
		{
			return level.bronzeTime;
		}
		if (medal == Unlocks.Medals.Silver)
		{
			return level.silverTime;
		}
		if (medal == Unlocks.Medals.Gold)
		{
			return level.goldTime;
		}
		// None has no target time and yields -1.
		return -1f;
	}

	public static void UnlockCar(CarStats car)
	{
		PlayerPrefs.SetInt("UnlockedCar_" + car.legacyCarID, 1);
		Achievements.SP.AchieveBoughtCar();
	}

	public static bool HasUnlockedCar(CarStats car)
	{
		return PlayerPrefs.GetInt("UnlockedCar_" + car.legacyCarID, 0) == 1;
	}

	public static int GetUnlockedCars()
	{
		int count = 0;
		for (int i = 0; i < Unlocks.GetTotalCars(); i++)
		{
			if (Unlocks.HasUnlockedCar(Unlocks.GetCarStats(i)))
			{
				count++;
			}
		}
		return count;
	}

	public static void AddToRankedList(int levelNR, float time)
	{
		TrackData trackData = Unlocks.trackData[levelNR];
		List<Unlocks.ScoreEntry> localTop = Unlocks.GetLocalTop10(trackData);
		int i;
		// Finds the first stored time slower than the new one, so an equal time ranks after
		// existing ones; with ten faster times the index ends at 10.
		for (i = 0; i < 10; i++)
		{
			if (localTop.Count <= i)
			{
				break;
			}
			if (localTop[i].time > time)
			{
				break;
			}
		}
		Unlocks.ScoreEntry scoreEntry = new Unlocks.ScoreEntry();
		scoreEntry.rank = i + 1;
		scoreEntry.time = time;
		scoreEntry.name = PlayerPrefs.GetString("playerName", "You");
		scoreEntry.isMine = true;
		// Example: stored 50, 55, 60 and a new 57 give index 2 and rank 3. SaveTop10 then keeps
		// only the first ten, dropping the slowest.
		localTop.Insert(i, scoreEntry);
		Unlocks.SaveTop10(trackData, localTop);
		// Index 0 means a new personal best, which also updates the best-time key that
		// LoadMedalData reads.
		if (i == 0)
		{
			PlayerPrefs.SetFloat("BestTimeLevel_" + trackData.legacyHighscoreID, time);
		}
	}

	public static List<Unlocks.ScoreEntry> GetLocalTop10(TrackData level)
	{
		List<Unlocks.ScoreEntry> list = new List<Unlocks.ScoreEntry>();
		for (int i = 0; i < 10; i++)
		{
			float time = PlayerPrefs.GetFloat("LocalScores_" + level.legacyHighscoreID + "_" + i, 0f);
			// Missing keys read as 0, so the list stops at the first gap; entries carry the
			// current player name and are not marked as the player's own.
			if (time == 0f)
			{
				break;
			}
			Unlocks.ScoreEntry scoreEntry = new Unlocks.ScoreEntry();
			scoreEntry.rank = i + 1;
			scoreEntry.time = time;
			scoreEntry.name = PlayerPrefs.GetString("playerName", "Player");
			list.Add(scoreEntry);
		}
		return list;
	}

	public static void SaveTop10(TrackData level, List<Unlocks.ScoreEntry> newtop)
	{
		for (int i = 0; i < 10; i++)
		{
			if (i < newtop.Count)
			{
				Unlocks.ScoreEntry scoreEntry = newtop[i];
				PlayerPrefs.SetFloat("LocalScores_" + level.legacyHighscoreID + "_" + i, scoreEntry.time);
			}
			else
			{
				// Slots beyond the list are deleted so old times don't reappear.
				PlayerPrefs.DeleteKey("LocalScores_" + level.legacyHighscoreID + "_" + i);
			}
		}
	}

	public static bool WeHaveFriendsOrWorldHighscore()
	{
		return GameSettings.HWRBuildSettings.IsAmazon() || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	/// <summary>
	/// Order matters: medals compare and subtract as their integer values 0 to 3.
	/// </summary>
	public enum Medals
	{
		None,
		Bronze,
		Silver,
		Gold
	}

	public class ScoreEntry : IComparable<Unlocks.ScoreEntry>
	{
		public int rank;
		public float time;
		public string name;
		public string displayName;
		public string playerID;
		public bool isMine;
		public bool isFriend;
		public Texture texture;

		public int CompareTo(Unlocks.ScoreEntry other)
		{
			// Sorts by time ascending, fastest first.
			return this.time.CompareTo(other.time);
		}
	}
}
