/*
 * Sends GameAnalytics design events for reached levels, round and level durations sorted into
 * fixed ranges, and game overs at the current level. The one scene instance registers itself as
 * the static instance in Start, so calls made through MyGa.instance before that find it null.
 * Level-based events read LevelParameters.UserLevel at call time, and a PlayerPrefs flag limits
 * the first-game-over event to one send.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class MyGa : MonoBehaviour
{
    public static MyGa instance;

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// The event id ends with the level number, so level 7 gives ReachedLevels:7.
    /// </summary>
    public void ReachedLevel(int level)
    {
        GameAnalytics.NewDesignEvent("MyMetaData:ReachedLevels:" + level);

    }

    /// <summary>
    /// Picks the first upper bound the duration does not exceed, with bounds inclusive: 35 goes to
    /// 50, exactly 10 to 10, 10.5 to 20, and anything above 500 to the last bucket.
    /// </summary>
    public void RoundDuration(float duration)
    {
        if (duration <= 10)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:10");
        }
        else if (duration <= 20)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:20");
        }
        else if (duration <= 50)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:50");
        }
        else if (duration <= 75)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:75");
        }
        else if (duration <= 100)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:100");
        }
        else if (duration <= 150)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:150");
        }
        else if (duration <= 250)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:250");
        }
        else if (duration <= 500)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:500");
        }
        else
        {
            GameAnalytics.NewDesignEvent("MyMetaData:RoundDuration:>500++");
        }

    }
    public void LevelDuration(float duration)
    {
        Debug.Log("MyMetaData:LevelDuration:Level" + LevelParameters.UserLevel + ":10     *****  " + duration);


        // Uses the same inclusive bucketing in 10-unit steps up to 80; only the first bucket also
        // carries the current level number.
        if (duration <= 10)
        {

            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:Level" + LevelParameters.UserLevel + ":10");
        }
        else if (duration <= 20)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:20");
        }
        else if (duration <= 30)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:30");
        }
        else if (duration <= 40)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:40");
        }
        else if (duration <= 50)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:50");
        }
        else if (duration <= 60)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:60");
        }
        else if (duration <= 70)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:70");
        }
        else if (duration <= 80)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:80");
        }
        else
        {
            GameAnalytics.NewDesignEvent("MyMetaData:LevelDuration:>80++");
        }

    }


    public void GameOverLevel()
    {
        GameAnalytics.NewDesignEvent("MyMetaData:GameOverrLevel:" + LevelParameters.UserLevel);
        // A stored 0, the default when unset, means the first game over has not been sent yet;
        // writing any nonzero value skips this branch on later calls.
        if (PlayerPrefs.GetInt("FirstGameOverrLevel", 0) == 0)
        {
            GameAnalytics.NewDesignEvent("MyMetaData:FirstGameOverrLevel:" + LevelParameters.UserLevel);
            PlayerPrefs.SetInt("FirstGameOverrLevel", 23213);
        }




    }
}
