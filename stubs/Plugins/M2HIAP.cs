// Stand-in for the M2HIAP in-app purchase (billing) plug-in: nothing can be bought here.
using UnityEngine;

public static class M2HIAP
{
	public static bool canBuyCredits
	{
		get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	public static bool hasBoughtAdRemove
	{
		get { return false; }
	}

	public static void BuyPack(int pack)
	{
		Debug.Log("M2HIAP.BuyPack " + pack + ": unpaid, nothing granted");
	}

	public static bool CheckSpecialOffer()
	{
		Debug.Log("M2HIAP.CheckSpecialOffer: none");
		return false;
	}
}
