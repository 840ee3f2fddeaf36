/*
 * Moves the player car forward along z each frame while the shared gameState is onGame, with base
 * speed ramped by the SpeedUp and SpeedDown coroutines as the mouse button is released or pressed.
 * Time spent not pressing fills a meter that adds up to 9 to the speed and, when full, turns on
 * turbo for four seconds, during which hitting a car knocks it and nearby cars away instead of
 * ending the game. An optional tutorial state machine filters input and sends the car back to the
 * start until two long enough holds are done. Progress, turbo fill and score go to UiManager every
 * frame, while finishing and crashing hand control to UiManager and report durations to MyGa.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameAnalyticsSDK;
using UnityEngine;

public enum GameState
{
    onMenu,
    onGame,
    onPause,
    onGameOver
}

public enum TutorialState
{
    speedup1,
    waitingBreak,
    breaking,
    speedup2
}

public class MyCar : MonoBehaviour
{
    /// <summary>
    /// Static and shared with UiManager, which sets it to onGame, onPause, onGameOver or onMenu;
    /// Update does nothing unless it is onGame.
    /// </summary>
    public static GameState gameState = GameState.onMenu;
    public TutorialState tutorialState;
    private bool isPressed;
    private float pressedTime;
    /// <summary>
    /// pressedTime divided by timeForturbo, clamped to 0..1; it drives the turbo bar and the extra
    /// speed of up to 9.
    /// </summary>
    private float pressedFillAmount;
    private bool isTurboOn;
    private bool waiting;
    public GameObject normalParticle;
    public GameObject turboParticle;
    /// <summary>
    /// Seconds of not pressing needed to fill the meter from empty; in the tutorial pressedTime
    /// moves three times per frame, so it fills in about 0.83 s.
    /// </summary>
    private float timeForturbo = 2.5f;
    private float maxSpeed = 8f;
    public float currentSpeed;
    public float finishLine;
    public ParticleSystem crashParticle;
    private int lastScoredDistance = 0;
    private float turboActiveTime = 0;
    /// <summary>
    /// Turbo lasts 4 s; the fade phase starts at 4 - 1.05 = 2.95 s.
    /// </summary>
    private float turboMaxActiveTime = 4;

    private bool transAnimPlaying;

    public static MyCar instance;

    /// <summary>
    /// Time spent in onGame since the last Reset; roundDuration adds up finished levels until a
    /// crash reports and clears it.
    /// </summary>
    float levelDuration;

    float roundDuration;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (LevelParameters.OnTutorial)
        {
            tutorialState = TutorialState.speedup1;
        }

        GameAnalytics.Initialize();


        gameState = GameState.onMenu;
        MakeTurboOff();
    }

    public void StartEngine()
    {
        waiting = false;
        StartCoroutine("SpeedUp");
        lastScoredDistance = 0;
    }

    public float lastSpeed;

    public float tutorialTimer;
    int tutorialCounter;

    void Update()
    {
        if (gameState != GameState.onGame)
            return;


        if (LevelParameters.OnTutorial)
        {
            switch (tutorialState)
            {
                case TutorialState.speedup1:
                    // Shows the hold prompt after 1.25 s; setting the timer to 555 on a failed
                    // hold makes this fire on the next frame.
                    tutorialTimer += Time.deltaTime;
                    if (tutorialTimer > 1.25f)
                    {
                        UiManager.instance.tutorialHold.SetActive(true);
                        tutorialState = TutorialState.waitingBreak;
                    }
                    break;
                case TutorialState.waitingBreak:
                    break;
                case TutorialState.breaking:
                    // Once the hold has lasted over 0.5 s, the release prompt appears.
                    tutorialTimer += Time.deltaTime;
                    if (tutorialTimer > .5f)
                    {
                        UiManager.instance.tutorialRelease.SetActive(true);
                    }
                    break;
                case TutorialState.speedup2:

                    break;

            }
        }


        levelDuration += Time.deltaTime;


        if (isTurboOn)
        {
            // Example: currentSpeed 8 and fill 0.5 give 8 + 4.5 = 12.5; without turbo the bonus is
            // dropped while the button is held.
            lastSpeed = currentSpeed + pressedFillAmount * 9;
        }
        else
        {
            lastSpeed = currentSpeed + (isPressed == false ? pressedFillAmount * 9 : 0);
        }

        // A fully stopped base speed also drops the bonus, so braking can bring the car to a real
        // halt.
        if (currentSpeed == 0)
        {
            lastSpeed = 0;
        }



        // slow is 0.4 during the last second of turbo and 1 otherwise.
        transform.position += new Vector3(0, 0, lastSpeed * slow * Time.deltaTime);


        UiManager.instance.UpdateLevelUI(transform.position.z / finishLine);

        if (transform.position.z > finishLine + 0.5f)
        {

            // In the tutorial, crossing the line before reaching speedup2 sends the car back to z
            // = 0 to repeat the run.
            if (LevelParameters.OnTutorial)
            {
                if (tutorialState == TutorialState.speedup2)
                {
                    UiManager.instance.TutorialCompleted();

                }
                else
                {
                    transform.position = Vector3.zero;
                    roundDuration = 0;

                }
                return;

            }

            // LevelCompleted sets onPause, so Update stops from the next frame; the rest of this
            // frame still runs, and levelDuration is only cleared by Reset.
            MyGa.instance.LevelDuration(levelDuration);
            roundDuration += levelDuration;
            
            UiManager.instance.LevelCompleted();
            

        }

        if (isTurboOn)
        {
            turboActiveTime += Time.deltaTime;
            // At 2.95 s the fade animation plays once (transAnimPlaying is cleared only by
            // MakeTurboOn), speed is scaled by 0.4, and DelayAndGoOn restores it 1 s later.
            if (turboActiveTime >= turboMaxActiveTime - 1.05f)
            {
                if (transAnimPlaying == false)
                {
                    PlayTransparentAnim();
                    slow = 0.4f;
                    Invoke("DelayAndGoOn", 1);

                    if (isPressed)
                    {
                        currentSpeed = 0;

                    }

                }
            }

            if (turboActiveTime >= turboMaxActiveTime)
            {
                MakeTurboOff();
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            if (LevelParameters.OnTutorial)
            {
                // During speedup1 a press is ignored and the return skips the rest of the frame,
                // including the turbo bar and score.
                if (tutorialState == TutorialState.speedup1)
                    return;
                else if (tutorialState == TutorialState.waitingBreak)
                {
                    UiManager.instance.tutorialHold.SetActive(false);
                    tutorialTimer = 0;
                    tutorialState = TutorialState.breaking;
                }
            }

            isPressed = true;
            // While slowed near the end of turbo, braking stops the car at once instead of ramping
            // down.
            if (slow != 1)
            {
                currentSpeed = 0;
            }

            // During turbo a press starts no slowdown; MakeTurboOff starts it if the button is
            // still held.
            if (isTurboOn == false)
            {
                // Both ramps are stopped by name before one is started, so only one ever changes
                // currentSpeed at a time.
                StopCoroutine("SpeedUp");
                StopCoroutine("SpeedDown");
                StartCoroutine("SpeedDown");
            }

        }
        else if (isPressed && Input.GetMouseButtonUp(0))
        {

            if (LevelParameters.OnTutorial)
            {
                if (tutorialState == TutorialState.breaking)
                {
                    // A hold shorter than 0.5 s restarts the step; a long enough hold counts, and
                    // the second one moves on to speedup2.
                    if (tutorialTimer < 0.5f)
                    {
                        tutorialState = TutorialState.speedup1;
                        tutorialTimer = 555;

                    }
                    else
                    {
                        tutorialCounter++;
                        if (tutorialCounter >= 2)
                        {
                            UiManager.instance.tutorialRelease.SetActive(false);
                            tutorialState = TutorialState.speedup2;
                        }
                        else
                        {
                            tutorialTimer = 0;
                            tutorialState = TutorialState.speedup1;
                            UiManager.instance.tutorialRelease.SetActive(false);
                        }
                    }
                }
            }


            isPressed = false;
            if (slow != 1)
            {
                currentSpeed = maxSpeed;
            }
            if (isTurboOn == false)
            {
                StopCoroutine("SpeedUp");
                StopCoroutine("SpeedDown");
                StartCoroutine("SpeedUp");
            }
        }
        else if (isPressed && isTurboOn == false)
        {
            // Holding drains the meter at 2.5 units per second, so a full meter empties in 1 s, or
            // about 0.33 s in the tutorial.
            pressedTime = Mathf.Clamp(pressedTime - Time.deltaTime * timeForturbo, 0, timeForturbo);
            if (LevelParameters.OnTutorial)
            {
                pressedTime = Mathf.Clamp(pressedTime - Time.deltaTime * timeForturbo, 0, timeForturbo);
                pressedTime = Mathf.Clamp(pressedTime - Time.deltaTime * timeForturbo, 0, timeForturbo);

            }

            pressedFillAmount = Mathf.Clamp(pressedTime / timeForturbo, 0, 1);
            // In the tutorial the turbo particles are only a visual cue, so holding switches back
            // to the normal ones.
            if (LevelParameters.OnTutorial && turboParticle.activeSelf)
            {
                turboParticle.SetActive(false);
                normalParticle.SetActive(true);
            }
        }
        else if (isTurboOn == false)
        {
            pressedTime = Mathf.Clamp(pressedTime + Time.deltaTime, 0, timeForturbo);
            if (LevelParameters.OnTutorial)
            {
                pressedTime = Mathf.Clamp(pressedTime + Time.deltaTime, 0, timeForturbo);
                pressedTime = Mathf.Clamp(pressedTime + Time.deltaTime, 0, timeForturbo);

            }
            pressedFillAmount = Mathf.Clamp(pressedTime / timeForturbo, 0, 1);
            if (pressedFillAmount >= 1 && isTurboOn == false)
            {

                // In the tutorial MakeTurboOn returns at once, so only the particle swap and
                // camera shake happen and the meter stays full.
                if (LevelParameters.OnTutorial && turboParticle.activeSelf == false)
                {
                    turboParticle.SetActive(true);
                    normalParticle.SetActive(false);
                    Camera.main.transform.DOShakePosition(1, 0.3f, 4, 90,false,true);
                }
                MakeTurboOn();
            }
        }
        UiManager.instance.UpdateTurboBar(pressedFillAmount);



        // One point for each whole unit of z passed; for example z from 2.9 to 3.1 adds one point,
        // and lastScoredDistance is cleared by StartEngine.
        int score = (int)transform.position.z;
        if (score > lastScoredDistance)
        {
            lastScoredDistance = score;
            UiManager.instance.AddScore(1);
        }


    }

    /// <summary>
    /// Ramps at maxSpeed * 6 per second, so 0 to 8 takes about 1/6 s, then clamps to exactly
    /// maxSpeed.
    /// </summary>
    IEnumerator SpeedUp()
    {
        while (currentSpeed < maxSpeed)
        {
            currentSpeed += Time.deltaTime * maxSpeed * 6;
            yield return new WaitForEndOfFrame();

        }
        currentSpeed = maxSpeed;
    }

    /// <summary>
    /// Mirror of SpeedUp, reaching zero in about 1/6 s and clamping to exactly 0.
    /// </summary>
    IEnumerator SpeedDown()
    {
        while (currentSpeed > 0)
        {
            currentSpeed -= Time.deltaTime * maxSpeed * 6;
            yield return new WaitForEndOfFrame();

        }
        currentSpeed = 0;
    }

    /// <summary>
    /// Called by UiManager.NextLevel before StartGame; roundDuration is left as is, so it keeps
    /// adding up across levels.
    /// </summary>
    public void Reset()
    {
        levelDuration = 0;
        waiting = false;
        pressedTime = 0;
        pressedFillAmount = 0;
        currentSpeed = 0;
        isPressed = false;
        transform.position = Vector3.zero;
        gameState = GameState.onMenu;
        MakeTurboOff();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "CarVert")
        {
            var car = other.GetComponent<Car>();


            // Cars already knocked away have running false and are skipped, so each car triggers
            // at most once.
            if (car.running == false)
                return;


            // With turbo on, the hit car and each running nearby car are knocked away (nearby ones
            // with a 0.5 delay), and each shows a bonus text worth 50.
            if (isTurboOn)
            {
                car.running = false;

                UiManager.instance.PlayCrashBonusScoreAnim(car.transform.position);
                StartCoroutine(car.GiveCrashForce(transform.position, 0));

                var cars = LevelManager.instance.GetNearCars(transform.position);
                for (int i = 0; i < cars.Count; i++)
                {
                    if (cars[i].running == true)
                    {
                        StartCoroutine(cars[i].GiveCrashForce(transform.position, .5f));

                        UiManager.instance.PlayCrashBonusScoreAnim(cars[i].transform.position);
                    }

                }


                waiting = true;
                crashParticle.transform.position = transform.position;
                // Stop before Play restarts the effect at the new spot even if it is still
                // playing.
                crashParticle.Stop();
                crashParticle.Play();

            }
            else
            {
                UiManager.instance.GameOver();
                // roundDuration is only reported when at least one level was finished in this
                // round.
                if (roundDuration > 0)
                {
                    MyGa.instance.RoundDuration(roundDuration);
                }
                roundDuration = 0;
            }
        }
    }

    void PlayTransparentAnim()
    {
        transAnimPlaying = true;
        GetComponent<Animation>().Play();
    }

    private void MakeTurboOn()
    {
        if (LevelParameters.OnTutorial)
            return;

        transAnimPlaying = false;
        turboActiveTime = 0;
        isTurboOn = true;

        turboParticle.SetActive(true);
        normalParticle.SetActive(false);
        Camera.main.transform.DOShakePosition(1, 0.3f, 4, 90,false,true);
    }

    /// <summary>
    /// Clears the meter and bar; if the button is still held, SpeedDown starts because pressing
    /// during turbo did not start it.
    /// </summary>
    void MakeTurboOff()
    {
        isTurboOn = false;
        turboParticle.SetActive(false);
        normalParticle.SetActive(true);
        pressedTime = 0;
        pressedFillAmount = 0;
        UiManager.instance.UpdateTurboBar(pressedFillAmount);
        waiting = false;
        if (isPressed)
        {
            StopCoroutine("SpeedUp");
            StopCoroutine("SpeedDown");
            StartCoroutine("SpeedDown");
        }
    }

    float slow = 1;

    void DelayAndGoOn()
    {
        waiting = false;
        slow = 1;
    }

}
