/*
 * Sets up save state when a stage starts. Non-tutorial stages advance the ad counter and save;
 * tutorial stages load the "tutorial" slot instead. Both kinds first reset per-run values.
 */
using UnityEngine;

public class StageInfo : MonoBehaviour
{
    [Header("Tutorial Settings")]
    public bool isTutorialStage;

    [Header("Info")]
    public int stageNumber;

    public int[] medalWaveRequirement;

    public void Start()
    {
        if(!isTutorialStage)
        {
            // A counter of -1 starts at 0, and values of 1 or more wrap to 0. Otherwise the
            // counter is incremented, so successive non-tutorial starts run 0, 1, 0, 1.
            if(SaveManager.Instance.state.gamesBeforeAd == -1)
                SaveManager.Instance.state.gamesBeforeAd = 0;
            else
            {
            if(SaveManager.Instance.state.gamesBeforeAd >= 1)
                SaveManager.Instance.state.gamesBeforeAd = 0;
            else
                SaveManager.Instance.state.gamesBeforeAd += 1;

            }
        }


        // These resets happen before the save below, so the saved state holds fresh per-run
        // values.
        SaveManager.Instance.state.xpEarned = 0;
        SaveManager.Instance.state.currentKillStreak = 0;
        SaveManager.Instance.state.xpMultiplier = 1;
        SaveManager.Instance.state.enemyDifficultyMult = 1;
        SaveManager.Instance.state.playerInstance += 1;

        if(!isTutorialStage)
            SaveManager.Instance.Save("save");
        else
            SaveManager.Instance.Load("tutorial");
    }
}
