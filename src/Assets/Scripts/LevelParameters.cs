/*
 * Keeps level progress and the tutorial flag in PlayerPrefs and supplies the random values
 * LevelManager uses to shape a level: its length, the lengths of road and empty runs, and each
 * road lane's car count, spacing and speed. Most of these draws scale with UserLevel, and while
 * the tutorial flag is set several switch to fixed tutorial ranges.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelParameters : MonoBehaviour {

    public static int UserLevel
    {
        set
        {
            // The level is saved in PlayerPrefs, and reads default to 1 when nothing is saved.
            PlayerPrefs.SetInt("UserLevel",value);
        }
        get
        {
            return PlayerPrefs.GetInt("UserLevel",1);        }
    }
    public static bool OnTutorial
    {
        set
        {
            // The tutorial counts as done once the stored value is anything but 0. Setting false
            // writes a nonzero marker, setting true writes 0, and with no saved key the getter
            // reports true.
            if (value==false)
            {
                PlayerPrefs.SetInt("totoiscomplete", 1231);
            }
            else
            {
                PlayerPrefs.SetInt("totoiscomplete", 0);
            }
        }
        get
        {
            if(PlayerPrefs.GetInt("totoiscomplete",0)==0)
            return true;
            return false;
        }
    }
   
    void Start()
    {
	}

    public static int GetLevelDistance()
    {
        if (OnTutorial)
        {
            return 80;
        }

        // Level 1 gives 70, and level L from 2 up gives 85 + 20L (125 at level 2). From level 6
        // on, the clamp holds the length at 200.
        int counter = 60;
        if(UserLevel==1)
        {
            counter += 10;
        }
        else if (UserLevel == 1)
        {
            counter += 25;
        }
        else
        {
            counter += 25;
            counter += UserLevel * 20;
        }
        counter = Mathf.Clamp(counter,70,200);
        return counter;
    }
    public static int GetVerticleRoadSequence()
    {
        if (OnTutorial)
        {
            // Integer Range excludes its top, so tutorial runs are 1 to 3 road lanes.
            return UnityEngine.Random.Range(1,4);
        }

        // Bands of 35, 25, 20, 10 and 10 percent set a run's lower bound from 1 to 5. The float
        // top grows by 0.85 per level and the cast truncates it, so level 4's third band gives 3
        // to 6, while level 1 always gives each band's lower bound.
        int random = UnityEngine.Random.Range(0,100);
        int ret = 1;
        if(random<35)
        {
            ret = (int)UnityEngine.Random.Range(1, 1 + UserLevel * .85f);
        }
        else if(random<60)
        {
            ret = (int)UnityEngine.Random.Range(2, 2 + UserLevel * .85f);
        }
        else if(random<80)
        {
            ret = (int)UnityEngine.Random.Range(3, 3 + UserLevel * .85f);
        }
        else if(random<90)
        {
            ret = (int)UnityEngine.Random.Range(4, 4 + UserLevel * .85f);
        }
        else
        {
            ret = (int)UnityEngine.Random.Range(5, 5 + UserLevel * .85f);
        }

        ret = Mathf.Clamp(ret,1,10);

        return ret;
    }
    public static int GetVerticleEmptySequence()
    {
        if (OnTutorial)
        {
            // Tutorial gaps are 1, 2 or 3 empty lanes, at 50, 40 and 10 percent.
            int random = UnityEngine.Random.Range(0, 100);
            if (random < 50)
            {
                return 1;
            } 
            else if (random < 90)
            {
                return 2;
            }
            else
            {
                return 3;
            }
        }

        // Levels 1 to 3 draw gaps of 4 to 6, 3, or 1 to 2 empty lanes, and long gaps get rarer:
        // 50/30/20 percent at level 1, 30/30/40 at level 2, 20/30/50 at level 3.
        if(UserLevel==1)
        {
            //more empty track
            int random = UnityEngine.Random.Range(0, 100);
            if (random < 50)
            {
                //4 to 6 count for empty
                return UnityEngine.Random.Range(4, 7);
            }
            else if (random < 80)
            {
                return UnityEngine.Random.Range(3, 4);
            }
            else
            {
                return UnityEngine.Random.Range(1, 3);
            }
        }
        else if(UserLevel == 2)
        {
            //less empty track
            int random = UnityEngine.Random.Range(0, 100);
            if (random < 30)
            {
                //4 to 6 count for empty
                return UnityEngine.Random.Range(4, 7);
            }
            else if (random < 60)
            {
                return UnityEngine.Random.Range(3, 4);
            }
            else
            {
                return UnityEngine.Random.Range(1, 3);
            }
        }
        if (UserLevel == 3)
        {
            //less empty track
            int random = UnityEngine.Random.Range(0, 100);
            if (random < 20)
            {
                //4 to 6 count for empty
                return UnityEngine.Random.Range(4, 7);
            }
            else if (random < 50)
            {
                return UnityEngine.Random.Range(3, 4);
            }
            else
            {
                return UnityEngine.Random.Range(1, 3);
            }
        }
        else
        {
            //less empty track
            int random = UnityEngine.Random.Range(0, 100);
            // Any other level gets gaps of 1 or 2 lanes at 40 percent each, and 3 or 4 lanes at 10
            // percent each.
            if (random < 40)
            {
                //1 to 4 count for emty
                return 1;
            }
            else if (random < 80)
            {
                return 2;
            }
            else if (random < 90)
            {
                return 3;
            }
            else
                return 4;
            
        }
   
    }

    public static int GetHowManyCarOnLine()
    {
        // One car in 60 percent of lanes, two in 30, three in 10.
        int random = UnityEngine.Random.Range(0, 100);
        if (random < 60)
        {
            return 1;
        }
        else if (random < 90)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }
    public static float GetMinDistanceBetweenCars()
    {
        // Spacing is 7, 6 or 5 units, at 50, 40 and 10 percent.
        int random = UnityEngine.Random.Range(0, 100);
        if (random < 50)
        {
            return 7;
        }
        else if(random<90)
        {
            return 6;
        }
        else
        {
            return 5;
        }
    }
    public static float GetMinCarSpeed() 
    {
        // Base speed is 2, 2.35 or 2.7, at 50, 40 and 10 percent, before Car applies its per-type
        // multiplier.
        int random = UnityEngine.Random.Range(0, 100);
        if (random < 50)
        {
            return 2;
        }
        else if (random < 90)
        {
            return 2.35f;
        }
        else
        {
            return 2.7f;
        }
    }
}
