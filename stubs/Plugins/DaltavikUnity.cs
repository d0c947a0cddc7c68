// Stand-in for the Daltavik publisher SDK's component (DaltavikUnity): no settings server and no ads here.
using Daltavik;
using UnityEngine;

/// <summary>
/// Logs each call; settings downloads start and then fail, and ads fail to start.
/// </summary>
public class DaltavikUnity : MonoBehaviour
{
	public void Initialize(string appName, string appSecret, DaltavikSettings settings)
	{
		Debug.Log("DaltavikUnity.Initialize " + appName);
	}

	public void GetSettings(DaltavikAppSettingsListener listener)
	{
		Debug.Log("DaltavikUnity.GetSettings");
		listener.AppSettingsDidStartDownload();
		listener.AppSettingsDidFailWithError("DaltavikUnity: no settings server is available");
	}

	public void StartAds(DaltavikAdsListener listener)
	{
		Debug.Log("DaltavikUnity.StartAds");
		listener.AdDidFailToStart("DaltavikUnity: no ad server is available");
	}

	public void EnableAds(bool enable)
	{
		Debug.Log("DaltavikUnity.EnableAds " + enable);
	}

	public void ShowMoreGames()
	{
		Debug.Log("DaltavikUnity.ShowMoreGames");
	}
}
