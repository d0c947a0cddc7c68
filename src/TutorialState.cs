/*
 * Tutorial stages numbered 0 to 6, with None as the zero default.
 */
using UnityEngine;
using LitJson;

public enum TutorialState
{
    None   = 0,
    MainMenu = 1,
    CarMain = 2,
    CarSpeedUpgrade = 3,
    CarSelect = 4,
    TrackWindow = 5,
    InGameAwaitFinish = 6
}
