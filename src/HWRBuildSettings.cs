/*
 * The build's flags, kept as an asset in Resources (HWRBuildSettings) and read through
 * GameSettings.HWRBuildSettings.
 */
using UnityEngine;

public class HWRBuildSettings : ScriptableObject
{
	public bool amazon;
	public bool a10WithSPILAPI;
	
	public bool IsAmazon()
	{
		return amazon;
	}
	
	public bool IsA10WithSPILAPI()
	{
		return a10WithSPILAPI;
	}
}
