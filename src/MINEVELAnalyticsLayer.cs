/*
 * Wraps FlurryAndroid analytics calls in static helpers that do nothing unless DaltavikAPI.SP and
 * its instance are present. Awake opens the session, choosing the key by build store, and logs a
 * launch event. Pause and resume are logged as background and foreground events.
 */
using UnityEngine;
using System.Collections.Generic;

public class MINEVELAnalyticsLayer : MonoBehaviour {
	
	public static void TrackEvent(string eventName){
		if(DaltavikAPI.SP == null || DaltavikAPI.SP.instance == null){
			return;
		}
		
		FlurryAndroid.logEvent(eventName);
	}
	
	public static void TrackTimedEvent(string eventName){
		if(DaltavikAPI.SP == null || DaltavikAPI.SP.instance == null){
			return;
		}
		
		FlurryAndroid.logEvent(eventName, true);
	}
	
	public static void EndTimedEvent(string eventName){
		if(DaltavikAPI.SP == null || DaltavikAPI.SP.instance == null){
			return;
		}
		
		FlurryAndroid.endTimedEvent(eventName);
	}
	
	public static void TrackEvent(string eventName, Dictionary<string,string> param){
		if(DaltavikAPI.SP == null || DaltavikAPI.SP.instance == null){
			return;
		}
		
		FlurryAndroid.logEvent(eventName, param);
	}
	
	public static void TrackEvent(string eventName, string action, string value){
		if(DaltavikAPI.SP == null || DaltavikAPI.SP.instance == null){
			return;
		}
		
		// Packs the single action/value pair into a one-entry map, so the same FlurryAndroid
		// overload as the dictionary variant is used.
		Dictionary<string, string> reportParams = new Dictionary<string, string>();
		reportParams.Add(action, value);
		FlurryAndroid.logEvent(eventName, reportParams);
	}
	
	void Awake(){
		if(GameSettings.HWRBuildSettings.IsAmazon()){
			FlurryAndroid.onStartSession("FLURRY_AMAZON_API_KEY",false,false);
		}else{
			FlurryAndroid.onStartSession("FLURRY_API_KEY",false,false);
		}
		TrackEvent("App_lauched");
	}
	
	void OnApplicationPause(bool paused) {
		// paused is true when entering the background and false on return.
		if(paused){
			TrackEvent("App_willEnterBackground");
		}else{
			TrackEvent("App_willEnterForground");	
		}
	}
}
