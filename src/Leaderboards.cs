/*
 * The score lists the main menu's highscore pages show, one list per level. The local lists are
 * read again from Unlocks after a new time forced a refresh; friends and world stay empty, as no
 * leaderboard service answers here.
 */
using System.Collections.Generic;

public class Leaderboards
{
	public static bool forceScoreRefresh;
	static List<Unlocks.ScoreEntry>[] localScores;
	public static List<Unlocks.ScoreEntry>[] friendsScoreArray = EmptyLists();
	public static List<Unlocks.ScoreEntry>[] worldScoreArray = EmptyLists();
	
	public static List<Unlocks.ScoreEntry>[] localScoreArray
	{
		get
		{
			if(forceScoreRefresh || localScores == null)
			{
				localScores = new List<Unlocks.ScoreEntry>[Unlocks.trackData.Count];
				for(int i = 0; i < Unlocks.trackData.Count; i++)
					localScores[i] = Unlocks.GetLocalTop10(Unlocks.trackData[i]);
				forceScoreRefresh = false;
			}
			return localScores;
		}
	}
	
	static List<Unlocks.ScoreEntry>[] EmptyLists()
	{
		List<Unlocks.ScoreEntry>[] lists = new List<Unlocks.ScoreEntry>[Unlocks.GetTotalLevels()];
		for(int i = 0; i < lists.Length; i++)
			lists[i] = new List<Unlocks.ScoreEntry>();
		return lists;
	}
}
