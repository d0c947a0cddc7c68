/*
 * Device checks shared by the game's scripts.
 */
using UnityEngine;

public class MINEVELGameAPI
{
	public static bool IsIPad()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer && SystemInfo.deviceModel.Contains("iPad");
	}
}
