/*
 * Holds the fixed description of each car and track, taken from constructor arguments. Cars also
 * read their current upgrade levels from PlayerPrefs. Both constructors bump shared Unlocks
 * counters.
 */
using UnityEngine;

public class CarStats
{
	public int ID;
	public int legacyCarID;
	public string title;
	public string prefabName;
	
	public int minTopspeed;
	public int maxTopspeed;
	
	public int minAccel;
	public int maxAccel;
	
	public int minHandling;
	public int maxHandling;
	
	public int minNitro;
	public int maxNitro;
	
	public int unlockCosts;
	public int requiredSpecials;
	
	public bool lockedInWeb;
	
	public CarStats(int carID, int legacyCarID, string carTitle, string prefabName, int minS, int maxS, int minA, int maxA, int minH, int maxH, int minN, int maxN, int unlockCosts, int requiredSpecials, bool lockedInWeb)
	{
		ID = carID;
		this.legacyCarID = legacyCarID;
		title = carTitle;
		this.prefabName = prefabName;
		// Each min value is the saved current level, read from keys such as carS3 for car 3 and
		// falling back to the argument. The max fields are caps.
		minTopspeed = PlayerPrefs.GetInt("carS" + ID, minS);
		maxTopspeed = maxS;
		minAccel = PlayerPrefs.GetInt("carA" + ID, minA);
		maxAccel = maxA;
		minHandling = PlayerPrefs.GetInt("carH" + ID, minH);
		maxHandling = maxH;
		minNitro = PlayerPrefs.GetInt("carN" + ID, minN);
		maxNitro = maxN;
		this.unlockCosts = unlockCosts;
		this.requiredSpecials = requiredSpecials;
		// Outside the web player, the lockedInWeb argument is ignored.
		if(Application.isWebPlayer == false)
		{
			lockedInWeb = false;
		}
		this.lockedInWeb = lockedInWeb;
		
		// Every construction of a car titled with LOCKED, or locked in web, adds one.
		if(title.Contains("LOCKED") || lockedInWeb)
			Unlocks.permanentLockedCars += 1;
	}
}


public class TrackData
{
	public int ID;
	public int legacyHighscoreID;
	
	
	public string title;
	public string sceneName;	
	public bool available;
	
	public int unlockCosts;
	
	public float bronzeTime;
	public float silverTime;
	public float goldTime;
	
	public string trackInfo_KM;
	public string trackInfo_jumps;
	public string trackInfo_corners;
	public string trackInfo_time;
	public string trackInfo_suggestedCar;
	
	public TrackData(int ID, int legacyHighscoreID, string title, string sceneName, bool lockedForWeb,
	int unlockCosts,
	float bronzeTime,float silverTime,float goldTime,
	string trackInfo_KM, string trackInfo_jumps, string trackInfo_corners, string trackInfo_time, string trackInfo_suggestedCar)
	{
		this.ID = ID;
		this.legacyHighscoreID = legacyHighscoreID;
		this.title = title;
		this.sceneName = sceneName;		
		// A track is unavailable only when it is web-locked and running in the web player; each
		// such construction adds one to permanentLockedTracks.
		this.available = !lockedForWeb || !Application.isWebPlayer;
		
		this.unlockCosts = unlockCosts;
		
		this.bronzeTime = bronzeTime;
		this.silverTime = silverTime;
		this.goldTime = goldTime;

		this.trackInfo_KM = trackInfo_KM;
		this.trackInfo_jumps = trackInfo_jumps;
		this.trackInfo_corners = trackInfo_corners;
		this.trackInfo_time = trackInfo_time;
		this.trackInfo_suggestedCar = trackInfo_suggestedCar;
		
		if(!available)
			Unlocks.permanentLockedTracks += 1;
	}
}
