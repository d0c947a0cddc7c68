// Stand-in for the Chartboost interstitial ads plug-in (MINEVELChartboost): no ad is ever shown.
using UnityEngine;

public static class MINEVELChartboost
{
	public enum ChartBoostLocation { BeginGame, FinishScreen, MainMenu }

	public static int minutesInBetweenCB;
	public static int minutesForFirstCB;

	public static bool PollChartBoost(ChartBoostLocation location)
	{
		Debug.Log("MINEVELChartboost.PollChartBoost " + location + ": no ad");
		return false;
	}
}
