using UnityEngine;

public class HWRUtils : MonoBehaviour {

	/// <summary>
	/// find a child transform by name
	/// </summary>
	/// <param name="parent">parent of search</param>
	/// <param name="name">name of thing to find.</param>
	public static Transform FindTransform(Transform parent, string name) {
		if(parent.name == name) return parent; // e.g. "Suspension"
		
		Transform[] children = parent.GetComponentsInChildren<Transform>();
		foreach(Transform child in children) {
			if(child.name == name) { // e.g. "Suspension"
				return child;
			}
		}
		return null;
	}
	
	public static Transform FindTransform_Contains(Transform parent, string name) {
		if(parent.name == name) return parent; // e.g. "Suspension"
		
		Transform[] children = parent.GetComponentsInChildren<Transform>();
		foreach(Transform child in children) {
			if(child.name.Contains(name)) { // e.g. "Suspension"
				return child;
			}
		}
		return null;
	}
	
	// returns if the player can look something up very fast without webview
	public static bool HasKeyboard() {
		return (Application.platform == RuntimePlatform.OSXPlayer ||
				Application.platform == RuntimePlatform.LinuxPlayer ||
				Application.platform == RuntimePlatform.FlashPlayer ||
				Application.platform == RuntimePlatform.WindowsPlayer ||
				Application.platform == RuntimePlatform.WindowsWebPlayer ||
				Application.platform == RuntimePlatform.OSXEditor ||
				Application.platform == RuntimePlatform.WindowsEditor);
	}
	
	public static bool IsMobile() {
		return (Application.platform == RuntimePlatform.Android ||
				Application.platform == RuntimePlatform.IPhonePlayer);
	}
	
	// STORE CREDIT MTHOD
	
	public static int GetCredits() {
		return PlayerPrefs.GetInt("PlayerCredits", 0);
	}
	
	// returns if we received the credits
	public static bool ReceiveCredits(int amount) {
		if(amount <= 0) Debug.LogError("ReceiveCredits = " + amount);
		PlayerPrefs.SetInt("PlayerCredits", GetCredits() + amount);
		return true;
	}
	
	// removes the credits from our pool, but only if we have enough. Returns if we could pay.
	public static bool PayCredits(int amount) {
		if(amount <= 0) Debug.LogError("PayCredits = " + amount);
		if(GetCredits() < amount) return false;
		
		PlayerPrefs.SetInt("PlayerCredits", GetCredits() - amount);
		return true;
	}
	
	// forcefully set a credit amount
	public static void SetCredits(int amount) {
		PlayerPrefs.SetInt("PlayerCredits", amount);
	}
	
	public static void FriendlyOpenURL(string url)
	{
		
		if(Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.WindowsPlayer
		   || Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXWebPlayer)
		{
			Screen.fullScreen = false;
		}
			
		if(Application.platform == RuntimePlatform.OSXWebPlayer ||
			Application.platform == RuntimePlatform.WindowsWebPlayer)
		{
			string safeUrl = url == null ? string.Empty : url.Replace("\\", "\\\\").Replace("'", "\\'");
			Application.ExternalEval("window.open('" + safeUrl +"','"+safeUrl+"')");
		}
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			EtceteraAndroid.showCustomWebView(url,true, false);
		}
		else
			Application.OpenURL(url);
	}
} // HWRU
