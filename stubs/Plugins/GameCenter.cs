// Stand-in for Prime31's Game Center plug-in: Game Center is not available and no player is authenticated.
using System;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today }

public class GameCenterPlayer
{
	public string playerId;
	public string alias;
	public string displayName;
	public bool isFriend;
}

public class GameCenterScore
{
	public string category;
	public long value;
	public string formattedValue;
}

public class GameCenterChallenge
{
	public GameCenterScore score;
}

public static class GameCenterManager
{
	public static Action playerAuthenticated;
}

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable()
	{
		return false;
	}

	public static bool isPlayerAuthenticated()
	{
		return false;
	}

	public static string playerAlias()
	{
		return string.Empty;
	}

	public static string playerIdentifier()
	{
		return string.Empty;
	}

	public static void authenticateLocalPlayer()
	{
		// Only logs: playerAuthenticated is never raised, so no player is ever signed in, where
		// the plug-in shows the Game Center sign-in.
		Debug.Log("GameCenterBinding.authenticateLocalPlayer");
	}

	public static void issueScoreChallenge(long score, long context, string leaderboardId, string[] playerIds, string message)
	{
		Debug.Log("GameCenterBinding.issueScoreChallenge " + score + " " + leaderboardId + " " + string.Join(",", playerIds) + " " + message);
	}

	public static void retrieveFriends(bool loadProfileImages)
	{
		Debug.Log("GameCenterBinding.retrieveFriends " + loadProfileImages);
	}

	public static void showAchievements()
	{
		Debug.Log("GameCenterBinding.showAchievements");
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope timeScope, string leaderboardId)
	{
		Debug.Log("GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard " + timeScope + " " + leaderboardId);
	}
}
