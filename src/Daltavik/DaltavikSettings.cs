/*
 * Holds the chosen environment, a poll time, a flag and a set of string keys for one configuration
 * struct.
 */
using UnityEngine;

namespace Daltavik {
  /// <summary>
  /// Dev is 0, so a new or default struct starts in the dev environment.
  /// </summary>
  public enum enviroment {
    SG_ENVIRONMENT_DEV_VALUE = 0,
    SG_ENVIRONMENT_LIVE_VALUE =1
  }

  public struct DaltavikSettings
  {
    //SG_xxx_KEYs are to keep compatability with existing titles that use dash case
    //Ads Dash Case
    public enviroment SG_ENVIRONMENT_KEY ;
    /// <summary>
    /// Kept public but hidden from the Unity inspector, unlike the other fields shown there.
    /// </summary>
    [HideInInspector]
    public string SG_ENVIRONMENT_SETTINGS_URL_GET;
    [HideInInspector]
    public string SG_ENVIRONMENT_SETTINGS_URL_PUT; 
    public float SG_APP_SETTINGS_POLL_TIME_KEY;
    public string SG_BRAND_KEY;
    public string SG_APP_ADS_ID_KEY;
    public string SG_ADS_GATEWAY_KEY;
    public string SG_ADS_SHARED_TOKEN_KEY;
    public string SG_ADS_SIGNATURE_KEY;
    public string SG_APNS_KEY;
    public string SG_TRACKING_ID_KEY;
    public bool SG_APNS_SANDBOX_MODE_KEY;
    public string SG_ABTEST_GAME_ID_KEY;
    public string SG_ABTEST_APIKEY_KEY;
  }
}
