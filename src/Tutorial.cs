/*
 * Tracks the tutorial as a static TutorialState. StartTut begins at MainMenu. NextTut moves to the
 * next enum value and logs an analytics step. From InGameAwaitFinish, NextTut stores completion in
 * PlayerPrefs, returns to None and logs completion. Stepping relies on the enum values being
 * consecutive in tutorial order.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{
    public static TutorialState state = TutorialState.None;
	
	public static void StartTut()
	{
        state = TutorialState.MainMenu;
	}

    public static bool HasFinishedTutorial()
    {
        return PlayerPrefs.GetInt("finsihedTutorial", 0) == 1;
    }

    public static bool DoingTutorial()
    {
        return state != TutorialState.None;
    }

    public static void NextTut()
    {
        if (state == TutorialState.InGameAwaitFinish)
        {
            PlayerPrefs.SetInt("finsihedTutorial", 1);
            state = TutorialState.None;
            MINEVELAnalyticsLayer.TrackEvent("Game_tutorial_completed", "CompletedTime", Time.time.ToString());
        }
        else
        {
            state = (TutorialState)((int)state + 1);
            if (state == TutorialState.CarSpeedUpgrade)
            {
                // Entering this step sets car 0's minimum top speed to one below its maximum.
                Unlocks.GetCarStats(0).minTopspeed = Unlocks.GetCarStats(0).maxTopspeed - 1;
            }
            MINEVELAnalyticsLayer.TrackEvent("Game_tutorial_step", "BeginTime", Time.time.ToString());
        }
    }
}
