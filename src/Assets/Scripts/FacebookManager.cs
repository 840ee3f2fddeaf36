/*
 * Reports app activation to the Facebook SDK at launch and each time the app resumes from pause,
 * initialising the SDK first when it is not ready.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour {
    void Awake()
    {
        if (FB.IsInitialized)
        {
           FB.ActivateApp();
        }
        else
        {
            FB.Init(delegate { FB.ActivateApp(); }, null,null);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
               FB.ActivateApp();
            }
            else
            {
                FB.Init(delegate { FB.ActivateApp(); }, null,null);
            }
        }
    }
}
