// Stand-in for Amazon's GameCircle plug-in (leaderboards and achievements).
using UnityEngine;

/// <summary>
/// Only logs here: no overlay opens, nothing reaches GameCircle.
/// </summary>
public static class GameCircle
{
	public static void showLeaderboardsOverlay()
	{
		Debug.Log("GameCircle.showLeaderboardsOverlay");
	}

	public static void showAchievementsOverlay()
	{
		Debug.Log("GameCircle.showAchievementsOverlay");
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("GameCircle.submitScore " + leaderboardId + " " + score);
	}

	public static void updateAchievementProgress(string achievementId, float progress)
	{
		Debug.Log("GameCircle.updateAchievementProgress " + achievementId + " " + progress);
	}
}
