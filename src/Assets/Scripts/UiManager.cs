/*
 * Switches the menu, game, level-passed, game-over and tutorial panels, fills the level and turbo
 * bars, and keeps scores in PlayerPrefs. StartGame and NextLevel start play by calling MyCar and
 * LevelManager, and MyCar calls back through the static instance with LevelCompleted, GameOver,
 * TutorialCompleted, AddScore and bar updates. Each of these sets MyCar.gameState, so they also
 * decide when the car moves. The score setters write PlayerPrefs and the texts together, and crash
 * bonus texts are reused in turn, each adding 50 when its animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiManager : MonoBehaviour
{
  public GameObject menuPanel;
  public GameObject gamePanel;
  public GameObject levelPassPanel;
  public GameObject gameOverPanel;

  public GameObject tutorialCompletedPanel;

  public Text levelPassTxt;
  public Text currentLevelBarTxt;
  public Text nextLevelBarTxt;
  public Image fillBar;
  public Image turboBar;

  public Text scoreInGameTxt;
  public Text lastSocreTxt;
  public Text bestScoreTxt;
  public Text lastScoreOnOver;

  /// <summary>
  /// Stored in PlayerPrefs, so the setter writes the value and refreshes the in-game text; Start,
  /// GameOver and TutorialCompleted set it to 0.
  /// </summary>
  public int Score
  {
    get
    {
      return PlayerPrefs.GetInt("scoress", 0);
    }
    set
    {
      PlayerPrefs.SetInt("scoress", value);
      scoreInGameTxt.text = value.ToString();
    }
  }
  public  int LastScore
  {
    get
    {
      return PlayerPrefs.GetInt("lastScoree", 0);
    }
    set
    {
      PlayerPrefs.SetInt("lastScoree", value);
      lastSocreTxt.text = value.ToString();
      lastScoreOnOver.text = value.ToString();
    }
  }

  public int BestScore
  {
    get
    {
      return PlayerPrefs.GetInt("BestScoree", 0);
    }
    set
    {
      PlayerPrefs.SetInt("BestScoree", value);
      bestScoreTxt.text = value.ToString();
    }
  }

  int crashBonusScoreTextsIndex;
  public List<Transform> crashBonusScoreTexts;
  public Transform bonusAnimTargetPos;

  public GameObject tutorialHold;
  public GameObject tutorialRelease;

  public static UiManager instance;

  private void Start()
  {
    // Assigning each value to itself reads the saved score and runs its setter, so the texts show
    // saved values at launch.
    LastScore = LastScore;
    BestScore = BestScore;
    instance = this;
    menuPanel.SetActive(true);
    gamePanel.SetActive(false);
    levelPassPanel.SetActive(false);
    gameOverPanel.SetActive(false);

    Score = 0;

    SetLevelBar();

    if (LevelParameters.OnTutorial)
    {
      // Hides the level bar group (the fill bar's grandparent) during the tutorial;
      // TutorialCompleted shows it again.
      fillBar.transform.parent.parent.gameObject.SetActive(false);
    }
  }

  public void StartGame()
  {
    menuPanel.SetActive(false);
    gamePanel.SetActive(true);
    levelPassPanel.SetActive(false);
    MyCar.instance.StartEngine();
    MyCar.gameState = GameState.onGame;
    SetLevelBar();
  }

  public void SetLevelBar()
  {
    currentLevelBarTxt.text = LevelParameters.UserLevel.ToString();
    nextLevelBarTxt.text = (LevelParameters.UserLevel + 1).ToString();
    fillBar.fillAmount = 0;
    // Gives the next-level badge the bar's background colour; LevelCompleted later gives it the
    // fill colour.
    nextLevelBarTxt.transform.parent.GetComponent<Image>().color = fillBar.transform.parent.GetComponent<Image>().color;
  }


  public void UpdateLevelUI(float completedRatio)
  {



    fillBar.fillAmount = completedRatio;
  }

  public void UpdateTurboBar(float fillAmount)
  {
    turboBar.fillAmount = fillAmount;
  }

  public void LevelCompleted()
  {
    nextLevelBarTxt.transform.parent.GetComponent<Image>().color = fillBar.color;

    MyCar.gameState = GameState.onPause;

    // Shows the level just finished, then raises it: at level 3 the text reads LEVEL 3 and the
    // level sent to MyGa is 4.
    levelPassTxt.text = "LEVEL " + LevelParameters.UserLevel;

    levelPassPanel.SetActive(true);
    LevelParameters.UserLevel++;
    MyGa.instance.ReachedLevel(LevelParameters.UserLevel);

  }

  public void NextLevel()
  {
    // The car is reset to the menu state before the level is rebuilt; StartGame then sets onGame
    // again.
    MyCar.instance.Reset();
    LevelManager.instance.ClearLevel();
    LevelManager.instance.CreateLevel();
    ThemeManager.instance.SetLevelTheme();
    StartGame();
  }

  public void GameOver()
  {
    gameOverPanel.SetActive(true);
    MyCar.gameState = GameState.onGameOver;

    // Example: Score 120 with best 100 saves last 120 and best 120, then clears Score.
    LastScore = Score;

    if (LastScore > BestScore)
    {
      BestScore = LastScore;
    }

    Score = 0;

    MyGa.instance.GameOverLevel();

  }

  public void AddScore(int addingScore)
  {
    Score += addingScore;
  }

  public void PlayCrashBonusScoreAnim(Vector3 pos)
  {
    // Cycles through the pool by index modulo Count, so with three texts the fourth call reuses
    // the first; the list must not be empty.
    var trans = crashBonusScoreTexts[crashBonusScoreTextsIndex % crashBonusScoreTexts.Count];
    crashBonusScoreTextsIndex++;
    trans.position = pos + new Vector3(0, 1, 0);
    trans.gameObject.SetActive(true);
    StartCoroutine(StartBonusAnim(trans));
  }

  /// <summary>
  /// The text grows in 0.35 s, flies to the target for 1 s starting at 0.4 s, and is hidden with 50
  /// points added 1.4 s after the start.
  /// </summary>
  IEnumerator StartBonusAnim(Transform animTr)
  {
    animTr.localScale = Vector3.zero;
    animTr.DOScale(Vector3.one, .35f);
    yield return new WaitForSeconds(.4f);
    animTr.DOMove(bonusAnimTargetPos.position, 1);

    yield return new WaitForSeconds(1);
    animTr.gameObject.SetActive(false);
    AddScore(50);
  }

  public void TutorialCompleted()
  {
    fillBar.transform.parent.parent.gameObject.SetActive(true);
    MyCar.gameState = GameState.onMenu;
    tutorialCompletedPanel.SetActive(true);
    gamePanel.SetActive(false);
    Score = 0;
    // Clearing OnTutorial turns off the tutorial handling in MyCar and UiManager from now on.
    LevelParameters.OnTutorial = false;
  }
}
