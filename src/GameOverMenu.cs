/*
 * Runs the end-of-run screen. Start caches scene objects and the player's level, and Update keeps
 * waveReached at the spawner's nextWave plus one. GameOver saves the best wave, fills the level-up
 * and medal labels, shows the canvas and starts UpdateText. UpdateText staggers three timed steps:
 * counting up waves, revealing medals tier by tier, and counting up kills. Once gameIsOver is set,
 * Update fades the player HUD out. QuitToMenu and Retry block input and fade to another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameOverMenu : MonoBehaviour
{
    /// <summary>
    /// Serializable so each element of medals exposes these fields in the Inspector; UpdateMedals
    /// treats elements 0 to 3 as successive tiers.
    /// </summary>
    [System.Serializable]
    public class Medal
    {
        public Text waveRequirement;
        public Color mainColor;
        public Color shadowColor;
        public CanvasGroup canvasGroup;

        public Animator animator;
        public AudioSource sound;
    }

    [Header("Unity Setup")]
    public Text wavesReachedText;
    public Text enemiesKilledText;
    public Text xpEarnedText;
    public Text levelUpText;
    public Text instanceNumberText;

    public Canvas canvas;
    public GraphicRaycaster canvasGR;
    public Animator canvasAnimator;
    public CanvasGroup playerHudCanvasGroup;
    public AudioSource waveCountSound;
    public AudioSource enemyCountSound;

    public GameObject newBestText;
    public GameObject newBestGlow;

    public GameObject levelUp;
    public GameObject levelUpGlow;

    [Header("Medal Setup")]
    public Medal[] medals;
    public Text highestRanking;
    public Image highestRankingGlow;

    [HideInInspector]
    public int enemiesKilled = 0;

    private StageInfo stageInfo;
    private SceneFader sceneFader;
    private WaveSpawner waveSpawner;

    private bool gameIsOver;
    private int waveReached;
    /// <summary>
    /// Values currently on screen; each count-up call raises one of them by 1 until it reaches its
    /// target.
    /// </summary>
    private int displayedWavesReached, displayedEnemiesKilled, displayedXPEarned;


    /// <summary>
    /// Captured at Start, before the run, so GameOver can tell how many levels were gained: start 4
    /// and saved level 6 gives +2.
    /// </summary>
    private int startPlayerLevel;

    private GameOverMenu menuInstance;
    public bool aaa;


    // Use this for initialization
    public void Start()
    {
        stageInfo = FindObjectOfType<StageInfo>();
        startPlayerLevel = SaveManager.Instance.state.level;
        sceneFader = FindObjectOfType<SceneFader>();
        waveSpawner = FindObjectOfType<WaveSpawner>();
    }

    // Update is called once per frame
    public void Update()
    {
        // Recomputed every frame, so GameOver and SaveScore use the value from the latest Update:
        // nextWave 9 gives waveReached 10.
        waveReached = waveSpawner.nextWave + 1;
        if (gameIsOver && playerHudCanvasGroup.alpha > 0)
        {
            // Fades at 1 alpha per second, so a fully visible HUD takes about one second; the last
            // step can dip below 0, which ends the check.
            playerHudCanvasGroup.alpha -= 1 * Time.deltaTime;
        }

    }

    public void UpdateWaveReachedText()
    {
        // Called repeatedly by InvokeRepeating. Each call adds at most 1, and once the target is
        // reached it keeps rewriting the same text without sound.
        if (displayedWavesReached < waveReached)
        {
            displayedWavesReached++;
            waveCountSound.Play();
        }
        wavesReachedText.text = "达到波数 : " + displayedWavesReached.ToString();
    }

    public void UpdateEnemiesKilledText()
    {
        if (displayedEnemiesKilled < enemiesKilled)
        {
            displayedEnemiesKilled++;
            enemyCountSound.Play();
        }
        enemiesKilledText.text = "击杀敌人 : " + displayedEnemiesKilled.ToString();
    }

    public void UpdateXPEarnedText()
    {
        if (displayedXPEarned < SaveManager.Instance.state.xpEarned)
        {
            displayedXPEarned++;
        }
        xpEarnedText.text = "获得 XP : " + displayedXPEarned.ToString();
    }

    public void GameOver()
    {
        // Gets the current Android activity and posts a static Java call onto its UI thread
        // through runOnUiThread.
        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() => { new AndroidJavaClass("com.garrara.wpfxyj.mz.MyUtils").CallStatic("yuansheng5"); }));
        Debug.Log("GameOverMenu,GameOver");
        FindObjectOfType<MusicManager>().StopMusic();
        SaveScore();
        // Level Up
        if (SaveManager.Instance.state.level > startPlayerLevel)
        {
            // Shown only when the saved level rose during the run; the label shows the gain, e.g.
            // +2 for levels 4 to 6.
            levelUp.SetActive(true);
            levelUpGlow.SetActive(true);
            if (SaveManager.Instance.state.level - startPlayerLevel == 1)
            {
                levelUpText.text = "升级! \n  +" + (SaveManager.Instance.state.level - startPlayerLevel).ToString() + " 升级点";
            }
            else
            {
                levelUpText.text = "升级! \n  +" + (SaveManager.Instance.state.level - startPlayerLevel).ToString() + " 升级点";
            }
        }
        // Medal Set TextMesh (in the colored boxes)
        for (int j = 0; j < medals.Length; j++)
        {
            // Indexes medalWaveRequirement by medal position, so that array needs at least as many
            // entries as medals.
            medals[j].waveRequirement.text = stageInfo.medalWaveRequirement[j].ToString();
        }
        instanceNumberText.text = "死亡次数" + SaveManager.Instance.state.playerInstance.ToString();
        gameIsOver = true;
        // Restarts the load animation from time 0 before the canvas and its raycaster are switched
        // on.
        canvasAnimator.Play("Game Over Menu Load", -1, 0);
        canvas.enabled = true;
        canvasGR.enabled = true;
        StartCoroutine(UpdateText());
        // Disabling each Turret component stops its per-frame Update after game over.
        foreach (Turret turret in FindObjectsOfType<Turret>())
        {
            turret.enabled = false;
        }
    }


    /// <summary>
    /// Awards tiers in order, each only if the one before was awarded, with 0.25 s between them;
    /// highestRanking ends with the last tier's colours and text. With requirements 5, 10, 15 and
    /// 20 and waveReached 12, tiers 0 and 1 light up and it stops. Needs at least four medals and
    /// four requirements.
    /// </summary>
    private IEnumerator UpdateMedals()
    {
        if (waveReached >= stageInfo.medalWaveRequirement[0])
        {
            highestRankingGlow.color = medals[0].mainColor;
            highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
            highestRanking.color = medals[0].mainColor;
            highestRanking.GetComponent<Shadow>().effectColor = medals[0].shadowColor;
            highestRanking.text = "青铜";
            medals[0].canvasGroup.alpha = 1;
            medals[0].animator.Play("Medal Glow", -1, 0);
            medals[0].sound.Play();
            if (waveReached >= stageInfo.medalWaveRequirement[1])
            {
                yield return new WaitForSeconds(0.25f);
                highestRankingGlow.color = medals[1].mainColor;
                highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                highestRanking.color = medals[1].mainColor;
                highestRanking.GetComponent<Shadow>().effectColor = medals[1].shadowColor;
                highestRanking.text = "白银";
                medals[1].canvasGroup.alpha = 1;
                medals[1].animator.Play("Medal Glow", -1, 0);
                medals[1].sound.Play();
                if (waveReached >= stageInfo.medalWaveRequirement[2])
                {
                    yield return new WaitForSeconds(0.25f);
                    highestRankingGlow.color = medals[2].mainColor;
                    highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                    highestRanking.color = medals[2].mainColor;
                    highestRanking.GetComponent<Shadow>().effectColor = medals[2].shadowColor;
                    highestRanking.text = "黄金";
                    medals[2].canvasGroup.alpha = 1;
                    medals[2].animator.Play("Medal Glow", -1, 0);
                    medals[2].sound.Play();
                    if (waveReached >= stageInfo.medalWaveRequirement[3])
                    {
                        yield return new WaitForSeconds(0.25f);
                        highestRankingGlow.color = medals[3].mainColor;
                        highestRanking.GetComponent<Animator>().Play("Glow", -1, 0);
                        highestRanking.color = medals[3].mainColor;
                        highestRanking.GetComponent<Shadow>().effectColor = medals[3].shadowColor;
                        highestRanking.text = "铂金";
                        medals[3].canvasGroup.alpha = 1;
                        medals[3].animator.Play("Medal Glow", -1, 0);
                        medals[3].sound.Play();
                    }
                }
            }
        }
    }

    private IEnumerator UpdateText()
    {
        // Spreads each count over a fixed span, 1 s for waves and 3 s for kills: 20 waves ticks
        // every 0.05 s and 150 kills every 0.02 s.
        float wavesReachedUpdateTime = 1f / waveReached;
        float enemiesKilledUpdateTime = 3f / enemiesKilled;
        // Waits two seconds, then starts the wave count; medals follow 0.25 s later and the kill
        // count 0.25 s after that.
        yield return new WaitForSeconds(2f);
        // A 0 delay makes the first call immediate. The repeats keep going, and the count methods
        // stop growing at their target.
        InvokeRepeating("UpdateWaveReachedText", 0, wavesReachedUpdateTime);
        yield return new WaitForSeconds(0.25f);
        StartCoroutine(UpdateMedals());
        yield return new WaitForSeconds(0.25f);
        InvokeRepeating("UpdateEnemiesKilledText", 0, enemiesKilledUpdateTime);
        xpEarnedText.text = "获得 XP : " + SaveManager.Instance.state.xpEarned.ToString();
    }

    public void QuitToMenu()
    {
        Debug.Log("GameOverMenu,QuitToMenu");
        // Turning off interactable blocks further button presses while the fade runs.
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo("Main Menu");
    }

    public void Retry()
    {
        Debug.Log("GameOverMenu,Retry");
        // Posts the static Java call to the activity's UI thread, where it is queued, so the fade
        // below starts without waiting for it.
        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() => {
            new AndroidJavaClass("com.garrara.wpfxyj.mz.MyUtils").CallStatic("shiping1");
        }));
        // Engine calls stay on the game's thread; only the ad call runs on the platform UI thread.
        Debug.Log("GameOverMenu,Retry1");
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }

    public void SaveScore()
    {
        Debug.Log("GameOverMenu,SaveScore");
        StageInfo stageInfo = FindObjectOfType<StageInfo>();
        // stageNumber is 1-based, so stage 1 reads bestWaves[0]. The best only ever rises, and the
        // save is written whether or not it changed.
        if (SaveManager.Instance.state.bestWaves[stageInfo.stageNumber - 1] < waveReached)
        {
            newBestText.SetActive(true);
            newBestGlow.SetActive(true);
            SaveManager.Instance.state.bestWaves[stageInfo.stageNumber - 1] = waveReached;
        }
        SaveManager.Instance.Save("save");
    }
    public void Retry1()
    {
        Debug.Log("GameOverMenu,Retry1");
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }

    void ShowVideoAndRetry()
    {
        new AndroidJavaClass("com.garrara.wpfxyj.nearme.gamecenter.MyUtils").CallStatic("shiping1");
        Debug.Log("GameOverMenu,Retry1");
        canvas.GetComponent<CanvasGroup>().interactable = false;
        sceneFader.FadeTo(SceneManager.GetActiveScene().name);
    }
}
