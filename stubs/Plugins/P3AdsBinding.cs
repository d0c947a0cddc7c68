// Stand-in for the P3Ads plug-in (P3AdsBinding).
using UnityEngine;

public static class P3AdsBinding
{
	public static void start()
	{
		Debug.Log("P3AdsBinding.start");
	}

	public static void showMoreGames()
	{
		Debug.Log("P3AdsBinding.showMoreGames");
	}
}
