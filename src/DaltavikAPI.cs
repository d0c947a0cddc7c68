/*
 * Loads game tuning (prices, car and track tables, ad timing) from JSON into the static Unlocks
 * data, then reorders the car and track tables for the main menu. Awake keeps one instance
 * reachable through SP, parses and sanitizes the bundled default settings, and applies them
 * straight away. Start then configures the service component and passes this object as settings
 * and ads listener, so AppSettingsDidLoad is also the entry point for settings it later delivers.
 * Each load pass writes the scalar values, rebuilds carSpecs and trackData, moves web-locked cars
 * and unavailable tracks to the end, and refreshes menu textures when a menu exists.
 */
using UnityEngine;
using System.Collections;
using Daltavik;
using LitJson;
using System;

public class DaltavikAPI : MonoBehaviour, DaltavikAppSettingsListener, DaltavikAdsListener {
    /// <summary>
    /// The DaltavikAPI.
    /// </summary>
    public static DaltavikAPI SP;
	/// <summary>
	/// Fetched from the same GameObject in Awake; Start calls it unconditionally, so the component
	/// must be present.
	/// </summary>
	public DaltavikUnity instance;

    /// <summary>
    /// The default settings.
    /// </summary>
    public TextAsset defaultSettings;

    /// <summary>
    /// Whether we are loaded yet.
    /// </summary>
    private bool loadedSettings;

    void Awake() {
        // A second copy destroys only itself, leaving the first instance and its settings in
        // place.
        if (SP != null && SP != this) {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this);
        SP = this;
        instance = this.GetComponent<DaltavikUnity>();
		// Defaults are applied synchronously here, so Unlocks holds usable values before Start
		// asks the service for anything.
		this.AppSettingsDidLoad(sanitize(JsonMapper.ToObject(defaultSettings.text)));
    }

    // Use this for initialization
    void Start () {
		// The settings type is a struct used without a constructor, so every field must be
		// assigned before it can be passed to Initialize.
		DaltavikSettings settings;
		settings.SG_ENVIRONMENT_KEY = enviroment.SG_ENVIRONMENT_LIVE_VALUE;
	    settings.SG_APP_SETTINGS_POLL_TIME_KEY = 10f;
	    settings.SG_ENVIRONMENT_SETTINGS_URL_GET = "http://config.example/tmp/HWR/defaultsettings.json";
	    settings.SG_ENVIRONMENT_SETTINGS_URL_PUT = "http://localhost/putsettings.php";
	    settings.SG_BRAND_KEY = "A10";
	    settings.SG_APP_ADS_ID_KEY = "YOUR_APP_ADS_ID";
	    settings.SG_APNS_KEY = "http://p3ads.spilgames.com/apns/";
	    settings.SG_ADS_GATEWAY_KEY = "http://p3ads.spilgames.com/gateway/";
	    settings.SG_ADS_SHARED_TOKEN_KEY = "YOUR_ADS_SHARED_TOKEN";
	    settings.SG_ADS_SIGNATURE_KEY = "YOUR_ADS_SIGNATURE";
	    settings.SG_TRACKING_ID_KEY = "YOUR_TRACKING_IDS";
	    settings.SG_APNS_SANDBOX_MODE_KEY = true;
	    settings.SG_ABTEST_APIKEY_KEY = null;
	    settings.SG_ABTEST_GAME_ID_KEY = null;
		
		
		instance.Initialize("highwayrally","YOUR_APP_SECRET",settings);
		
		MINEVELAnalyticsLayer.TrackEvent("Track App settings Load");
		
		// Hands this object over as listener; the ads calls that follow start ads but leave them
		// disabled.
		instance.GetSettings(this);
		instance.StartAds(this);
		instance.EnableAds(false);
		
		P3AdsBinding.start();
		
	   
    }
    /// <summary>
    /// Determines whether this instance has loaded settings.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance has loaded settings; otherwise, <c>false</c>.
    /// </returns>
    public bool HasLoadedSettings() {
        return this.loadedSettings;
    }

    private bool HasKey(string key, JsonData data) {
        try {
            // A missing key makes the JsonData indexer throw, which is caught and logged. An
            // explicit null value also counts as absent. Either way the caller keeps its current
            // value.
            if (data[key] != null) {
                return true;
            }
        }
        catch (Exception e) {
            Debug.LogError("SPILAPI settings file missing key "+key+": "+e);
        }

        return false;
    }

    /// <summary>
    /// Raises the app settings did load event.
    /// </summary>
    /// <param name='data'>
    /// The JSON settings.
    /// </param>
    public void AppSettingsDidLoad(JsonData data) {

        Debug.Log("DaltavikAPI->AppSettingsDidLoad.");

        // If the key is absent, the version stored from an earlier load stays and decides the
        // check below.
        if (HasKey("settingsVersion", data)) {
            Unlocks.settingsVersion = (int)data["settingsVersion"];
        }

        // Below version 2 nothing else is applied and loadedSettings is left unchanged.
        if (Unlocks.settingsVersion < 2) {
            Debug.LogError("Error: too old settingsfile, ignoring: " + Unlocks.settingsVersion);
            return;
        }

        if (HasKey("upgradeCost_carNrMultiplayer", data)) {
            Unlocks.upgradeCost_carNrMultiplayer = (int)data["upgradeCost_carNrMultiplayer"];
        }

        if (HasKey("upgradeCost_baseMultiplayer", data)) {
            Unlocks.upgradeCost_baseMultiplayer = (int)data["upgradeCost_baseMultiplayer"];
        }

        if (HasKey("topSpeedBaseModified", data)) {
            Unlocks.topSpeedBaseModified = (int)data["topSpeedBaseModified"];
        }

        if (HasKey("topSpeedBaseMultiplier", data)) {
            Unlocks.topSpeedBaseMultiplier = (int)data["topSpeedBaseMultiplier"];
        }

        if (HasKey("skidGraceTime", data)) {

            // The JSON holds milliseconds. For example, 1500 becomes 1.5 seconds.
            Unlocks.skidGraceTime = (int)data["skidGraceTime"] / 1000.0f;
        }

        // The keys IAPcredits1 to IAPcredits4 fill indices 0 to 3.
        if (HasKey("IAPcredits1", data))
            Unlocks.IAPcredits[0] = (int)data["IAPcredits1"];

        if (HasKey("IAPcredits2", data))
            Unlocks.IAPcredits[1] = (int)data["IAPcredits2"];

        if (HasKey("IAPcredits3", data))
            Unlocks.IAPcredits[2] = (int)data["IAPcredits3"];

        if (HasKey("IAPcredits4", data))
            Unlocks.IAPcredits[3] = (int)data["IAPcredits4"];

        if (HasKey("IAPSpecialOfferPercentage", data))
            Unlocks.IAPSpecialOfferPercentage = (int)data["IAPSpecialOfferPercentage"];

        if (HasKey("minutesInBetweenCB", data))
            MINEVELChartboost.minutesInBetweenCB = (int)data["minutesInBetweenCB"];

        if (HasKey("minutesForFirstCB", data))
            MINEVELChartboost.minutesForFirstCB = (int)data["minutesForFirstCB"];

        // The menu exists only once its scene is loaded, so the prices are refreshed only then.
        if (MainMenu.SP != null) {
            MainMenu.SP.SetupIAPPrices();
        }

        Unlocks.permanentLockedCars = 0;

        //car loaders..
        for (int i = 0; i < data["carData"].Count; i++) {
            // Car entries are keyed by index strings "0", "1", … up to Count-1, so a gap in the
            // numbering throws. Only minNitro, maxNitro and lockedForWeb are optional. Any other
            // missing field throws out of this method, leaving loadedSettings false.
            string carTitle = (string)data["carData"][i.ToString()]["title"];
            string carPrefab = (string)data["carData"][i.ToString()]["prefab"];

            int minNitro = 3;
            int maxNitro = 8;

            bool lockedForWeb = false;

            if (HasKey("minNitro", data["carData"][i.ToString()])) {
                minNitro = (int)data["carData"][i.ToString()]["minNitro"];
            }

            if (HasKey("maxNitro", data["carData"][i.ToString()])) {
                maxNitro = (int)data["carData"][i.ToString()]["maxNitro"];
            }

            if (HasKey("lockedForWeb", data["carData"][i.ToString()])) {
                // Only a value whose text is exactly "1" locks the car.
                lockedForWeb = (data["carData"][i.ToString()]["lockedForWeb"].ToString() == "1");
            }

            // Dictionary.Add throws on a duplicate key. Settings can be applied more than once
            // (defaults, then the service), so an existing entry is removed first.
            if (Unlocks.carSpecs.ContainsKey(i))
                Unlocks.carSpecs.Remove(i);

            Unlocks.carSpecs.Add(i, new CarStats(i, (int)data["carData"][i.ToString()]["legacyCarID"], carTitle, carPrefab, (int)data["carData"][i.ToString()]["minSpeed"], (int)data["carData"][i.ToString()]["maxSpeed"], (int)data["carData"][i.ToString()]["minAccel"], (int)data["carData"][i.ToString()]["maxAccel"], (int)data["carData"][i.ToString()]["minHandling"], (int)data["carData"][i.ToString()]["maxHandling"], minNitro, maxNitro, (int)data["carData"][i.ToString()]["unlockCost"], (int)data["carData"][i.ToString()]["requiredSpecials"], lockedForWeb));


        }

        // Car IDs and dictionary keys change here, so anything that indexes carSpecs must run
        // afterwards.
        this.PrepareCarsMainMenu();

        //tracks...
        for (int i = 1; i <= Unlocks.GetTotalLevels(); i++) {
            if (Unlocks.trackData.ContainsKey(i - 1))
                Unlocks.trackData.Remove(i - 1);

            // Level keys in the JSON start at "1" but are stored zero-based: level "1" becomes
            // trackData[0]. Unlike cars, the track lockedForWeb must be numeric, because it is
            // cast to int.
            Unlocks.trackData.Add(i - 1, new TrackData(i - 1, (int)data["levelData"][i.ToString()]["legacyHighscoreID"], (string)data["levelData"][i.ToString()]["title"], (string)data["levelData"][i.ToString()]["sceneName"], ((int)data["levelData"][i.ToString()]["lockedForWeb"] == 1), (int)data["levelData"][i.ToString()]["unlockCosts"], (int)data["levelData"][i.ToString()]["bronzeTime"], (int)data["levelData"][i.ToString()]["silverTime"], (int)data["levelData"][i.ToString()]["goldTime"], (string)data["levelData"][i.ToString()]["trackInfo_KM"], (string)data["levelData"][i.ToString()]["trackInfo_jumps"], (string)data["levelData"][i.ToString()]["trackInfo_corners"], (string)data["levelData"][i.ToString()]["trackInfo_time"], (string)data["levelData"][i.ToString()]["trackInfo_suggestedCar"]));
        }

        this.PrepareTracksMainMenu();

        if (MainMenuCarSpawner.SP != null) {
            MainMenuCarSpawner.SP.SetupCars();
        }

        Unlocks.LoadMedalData();

        // Set only after a full pass without exceptions.
        this.loadedSettings = true;

        MINEVELAnalyticsLayer.TrackEvent("Track App settings loaded");
    }

    public void PrepareCarsMainMenu() {

        System.Collections.Generic.Dictionary<int, CarStats> newCarSpecs = new System.Collections.Generic.Dictionary<int, CarStats>();

        System.Collections.Generic.List<CarStats> lockedForWebCars = new System.Collections.Generic.List<CarStats>();

        //put them in order, and skip webLocked
        int newCarID = 0;

        // This assumes carSpecs keys run from 0 to Count-1, as AppSettingsDidLoad builds them. For
        // example, with cars 0, 1 and 2 where car 1 is web-locked, the new order is 0, 2, 1 with
        // IDs 0, 1, 2.
        for (int i = 0; i < Unlocks.carSpecs.Count; i++) {
            CarStats car = Unlocks.carSpecs[i];

            if (car.lockedInWeb) {
                lockedForWebCars.Add(car);
            }
            else {
                newCarSpecs[newCarID] = car;
                // CarStats is a class, so this rewrites the ID on the shared object itself, and
                // the old dictionary's entries see the same change.
                newCarSpecs[newCarID].ID = newCarID;
                newCarID++;
            }

        }

        foreach (CarStats car in lockedForWebCars) {
            newCarSpecs[newCarID] = car;
            newCarSpecs[newCarID].ID = newCarID;
            newCarID++;
        }

        Unlocks.carSpecs = newCarSpecs;

        if (MainMenu.SP) {
            //load carstuff...
            MainMenu.SP.carSelect_CarNames = new Texture2D[Unlocks.carSpecs.Count];
            foreach (CarStats c in Unlocks.carSpecs.Values) {
                // Indexed by the new ID. If no texture exists at that path, Resources.Load leaves
                // a null entry.
                MainMenu.SP.carSelect_CarNames[c.ID] = (Texture2D)Resources.Load("carTitles/" + c.title, typeof(Texture2D));
            }
        }
    }

    public void PrepareTracksMainMenu() {

        System.Collections.Generic.Dictionary<int, TrackData> newTrackData = new System.Collections.Generic.Dictionary<int, TrackData>();

        System.Collections.Generic.List<TrackData> unavailableTracks = new System.Collections.Generic.List<TrackData>();

        int newTrackID = 0;

        // Same reordering as for cars: available tracks keep their relative order first, and
        // unavailable ones follow with the next IDs.
        for (int i = 0; i < Unlocks.trackData.Count; i++) {
            TrackData td = Unlocks.trackData[i];

            if (!td.available) {
                unavailableTracks.Add(td);
            }
            else {
                newTrackData[newTrackID] = td;
                newTrackData[newTrackID].ID = newTrackID;
                newTrackID++;
            }
        }

        foreach (TrackData td in unavailableTracks) {
            newTrackData[newTrackID] = td;
            newTrackData[newTrackID].ID = newTrackID;
            newTrackID++;
        }

        Unlocks.trackData = newTrackData;

        if (MainMenu.SP) {
            //and level textures..

            MainMenu.SP.trackSelect_HighwayNames = new Texture2D[Unlocks.trackData.Count];
            MainMenu.SP.iconLevelSelect = new Texture2D[Unlocks.trackData.Count];
            MainMenu.SP.levelScreenshot = new Texture2D[Unlocks.trackData.Count];

            foreach (TrackData td in Unlocks.trackData.Values) {

                // All three textures are looked up by scene name, so renaming a scene needs
                // matching resource files.
                MainMenu.SP.trackSelect_HighwayNames[td.ID] = (Texture2D)Resources.Load("levelTitles/" + td.sceneName, typeof(Texture2D));
                MainMenu.SP.iconLevelSelect[td.ID] = (Texture2D)Resources.Load("trackmaps/map_" + td.sceneName, typeof(Texture2D));
                MainMenu.SP.levelScreenshot[td.ID] = (Texture2D)Resources.Load("levelScreenshots/screen_" + td.sceneName, typeof(Texture2D));
            }
        }
    }

    /// <summary>
    /// Only logs and tracks the error; the values already applied stay in force.
    /// </summary>
    public void AppSettingsDidFailWithError(string error) {
        MINEVELAnalyticsLayer.TrackEvent("Track App settings fail", "errorMessage", error);
        Debug.LogError(error);
    }

    #region implemented abstract members of Daltavik.DaltavikAdsListener

    public void AdDidStart() {
        Debug.Log("started");
    }

    public void AdDidFailToStart(string error) {
        Debug.LogError(error);
    }

    public void AdWillAppear() {
    }

    public void AdDidAppear() {
    }

    public void AdDidFailToAppear(string error) {
        Debug.LogError(error);
    }

    public void AdMoreGamesWillAppear() {
    }

    public void AdMoreGamesDidAppear() {
    }

    public void AdMoreGamesDidFailToAppear(string error) {
        Debug.LogError(error);
    }
    #endregion

    #region DaltavikAppSettingsListener implementation


    public void AppSettingsDidStartDownload() {
    }

    #endregion

    #region DaltavikAdsListener implementation


    public void AdPopupDidDismiss() {
    }

    #endregion

    #region DaltavikAdsListener implementation


    public void AdMoreGamesDidDismiss() {
    }

    #endregion

    /**
	 * Sanitize settingsData for usage with Mono .NET
	 * Removes nasty lowercase system types from jsondata
	 * 
	 * @param data (JsonData containing _default_settings_ content)
	 * @return data converted jsondata 
	 */

	private JsonData sanitize (JsonData data)
	{
		 
		JsonData newData = new JsonData();

		try {
			// Typed nodes look like {"type":…, "value":…}. A node with no "type" key throws
			// KeyNotFoundException and falls to the catch below.
			string type = (string) data["type"];
			
			if (type.Equals("bool")) {
				// Any text other than exactly "true" gives false.
				return ((string) data["value"]).Equals("true");
			 
			} else if (type.Equals("number")) {
				 
				try {
					  
					return Convert.ToInt32((string) data["value"]);
					
				} catch (FormatException number) {
					 
					Debug.Log(number);
					// Falls back to hexadecimal when decimal parsing fails. For example, "ff"
					// gives 255.
					return Convert.ToInt32((string) data["value"],16);
				}
				
			} else if (type.Equals("string")){
				 
				return (string) data["value"];
				
			} else if (type.Equals("array")) {
				
				// Only object-valued children are converted and kept; scalar children of the value
				// are dropped.
				foreach(System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)data["value"]){
					
					if(((JsonData)entry.Value).IsObject){
 
						newData[(string)entry.Key] = sanitize((JsonData)entry.Value);
					} 
				}
 
			}


		} catch (System.Collections.Generic.KeyNotFoundException e) {
           
            // Experience structure, not settings structure
            if (data != null && !data.IsArray && data.IsObject && data.Count >= 10) {
           
            } else {
                // An object with ten or more entries is treated as a plain container and is not
                // logged; smaller or non-object data is logged as an error.
                Debug.LogError ("SPILAPI error:" + e);
            }
           
				// Treats the node itself as a container and recursively converts each
				// object-valued entry under its original key.
				foreach(System.Collections.DictionaryEntry entry in (System.Collections.IDictionary)data){
					
					if(((JsonData)entry.Value).IsObject){
						
						 newData[(string)entry.Key] = sanitize((JsonData)entry.Value);
					} 
				}
			
		}
		// An unrecognized type returns this still-empty JsonData.
		return newData;
	}

	
}
