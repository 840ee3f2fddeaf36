/*
 * Sets the main camera's vertical field of view once at start from the screen's aspect ratio,
 * giving narrower screens a wider view.
 */
using UnityEngine;

public class CamRatio : MonoBehaviour {

	
	void Start () {

        // Aspect is width over height, so a 9:16 portrait screen gives 0.5625 and gets 19 degrees.
        float aspect = Camera.main.aspect;
        if(aspect < 0.49f)
        {
            Camera.main.fieldOfView = 21;
        }
       else if(aspect < 0.55f)
        {
            Camera.main.fieldOfView = 20;
        }
        else if (aspect < 0.6f)
        {
            Camera.main.fieldOfView = 19;
        }
        else if (aspect < 0.65f)
        {
            Camera.main.fieldOfView = 18;
        }
        else if (aspect < 0.7f)
        {
            Camera.main.fieldOfView = 16;
        }
        else
        {
            Camera.main.fieldOfView = 15;
        }
    }

  
}
