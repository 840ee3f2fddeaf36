using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour {
    void Awake()
    {
        InitDelegate ad = null;
        if (FB.IsInitialized)
        {
           FB.ActivateApp();
        }
        else
        {
            if (ad == null)
            {
                ad = delegate
                {
                    FB.ActivateApp();
                    return;
                };
            }
            FB.Init(ad, null,null);
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            InitDelegate ad = null;
            if (FB.IsInitialized)
            {
               FB.ActivateApp();
            }
            else
            {
                if (ad == null)
                {
                    ad = delegate
                    {
                        FB.ActivateApp();
                        return;
                    };
                }
                FB.Init(ad, null,null);
            }
        }
    }
}
