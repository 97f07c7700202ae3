using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the tutorial as one long coroutine; each target stage waits until every spawned target has
/// been destroyed.
/// </summary>
public class TutorialManager : MonoBehaviour {

    [Header("Tutorial Setup")]
    public CanvasGroup hintHudCG;
    public Text hintText;
    public GameObject target;
    public GameObject targetSpawnEffect;
    public Transform[] firstTargetPositions;
    public Transform[] secondTargetPositions;
    public Transform[] thirdTargetPositions;
    public Transform[] fourthTargetPositions;
    public GameObject specialAbilityButtonBlocker; //An invisible panel that blocks the abilitiy button at first
    [Header("Control Indicators")]
    public GameObject leftJoystickHint;
    public GameObject rightJoystickHint;
    public GameObject weaponSwitchHint;
    public GameObject specialAbilityHint;
    public GameObject levelAndXpHint;
    public GameObject killStreakHint;
    public GameObject xpMultiplierHint;
    public GameObject powerBarHint;
    public GameObject goldHint;
    public GameObject towerCrateHint;
    public int turretCount;

    List<GameObject> currentTargets = new List<GameObject>(); //A list to track what enemies are still alive to see if the stage is complete
    bool allTargetsDestroyed;
    bool checkingForTargets;

    void Start ()
    {
        StartCoroutine(RunTutorial()); //Starts the tutorial bassically as soon as the scene starts up
    }

	void Update ()
    {
        // Destroyed objects compare equal to null in Unity, so this removes targets the player has
        // killed.
        currentTargets.RemoveAll(item => item == null); //Removes all null items from the list if the player destroyed it
        // checkingForTargets gates this check so an empty list before or during spawning does not
        // end the stage early.
        if (currentTargets.Count == 0 && checkingForTargets == true)
        {
            allTargetsDestroyed = true;
            checkingForTargets = false; //This tells the coroutine to move to the next text when the player destroys all the targets
        }
	}

    IEnumerator RunTutorial()
    {
        yield return new WaitForSeconds(2f); //Waits some seconds at the start
        hintText.text = "欢迎来到炫彩飞机!"; //Starts the intro
        yield return new WaitForSeconds(2f);
        hintText.text = "这个简单的教程将教你基础操作.";
        yield return new WaitForSeconds(5f);


        hintText.text = "首先让我们进入基本控制.";
        yield return new WaitForSeconds(2f);
        hintText.text = "用你的左操纵杆移动飞机.";
        leftJoystickHint.SetActive(true);
        yield return new WaitForSeconds(8f); //Tries teach the player the joysticks for movement
        leftJoystickHint.SetActive(false);
        hintText.text ="用你的右操纵杆瞄准射击.";
        rightJoystickHint.SetActive(true);
        yield return new WaitForSeconds(8f); //Tries teach the player the joysticks for shooting
        rightJoystickHint.SetActive(false);
        #region Target Test 1
        allTargetsDestroyed = false;
        hintText.text = "现在你知道如何控制你的飞机，那试着消灭一些目标吧!"; //Tells player to kill the targets
        StartCoroutine(SpawnTargets(firstTargetPositions)); //Spawns the targets and starts Checking if all the targets were destroyed before everything continues
        yield return new WaitUntil(() => allTargetsDestroyed == true);
        hintText.text = "干得好!";
        yield return new WaitForSeconds(2f); //Checks complete if all enemies were destroyed
        #endregion
        hintText.text = "炫彩飞机可以让你自定义你的武器.";
        yield return new WaitForSeconds(5f);
        hintText.text = "要在武器之间切换，请使用武器切换按钮.";
        weaponSwitchHint.SetActive(true);
        yield return new WaitForSeconds(10f);
        weaponSwitchHint.SetActive(false);
        #region Target Test 2
        allTargetsDestroyed = false;
        hintText.text = "试着用你的新武器消灭更多的目标!"; //Tells player to kill the targets
        StartCoroutine(SpawnTargets(secondTargetPositions)); //Spawns the targets and starts Checking if all the targets were destroyed before everything continues
        yield return new WaitUntil(() => allTargetsDestroyed == true);
        hintText.text = "真棒!";
        yield return new WaitForSeconds(2f); //Checks complete if all enemies were destroyed
        #endregion
        powerBarHint.SetActive(true);
        hintText.text = "击杀敌人会给你的能量槽充能.";
        yield return new WaitForSeconds(4f);
        hintText.text = "当能量槽满了，你就可以使用你的特殊能力!";
        yield return new WaitForSeconds(5f);
        powerBarHint.SetActive(false);
        specialAbilityHint.SetActive(true);
        specialAbilityButtonBlocker.SetActive(false);
        hintText.text = "点击特殊能力按钮，试着消灭更多的目标!";
        // This only waits for the ability to be used; the targets for this stage spawn afterwards.
        yield return new WaitUntil(() => FindObjectOfType<AbilityManager>().abilityActive == true);
        #region Target Test 3
        specialAbilityHint.SetActive(false);
        allTargetsDestroyed = false;
        StartCoroutine(SpawnTargets(thirdTargetPositions));
        yield return new WaitUntil(() => allTargetsDestroyed == true);
        #endregion
        hintText.text = "干得好!";
        yield return new WaitForSeconds(2f);
        goldHint.SetActive(true);
        hintText.text = "击杀敌人可以得到金币，可以用来购买和升级塔!";
        yield return new WaitForSeconds(7f);
        towerCrateHint.SetActive(true);
        goldHint.SetActive(false);
        hintText.text = "现在，靠近武器箱并点击它.";
        // turretCount is raised by TurretBox.BuildTurret on tutorial crates, so any buy or upgrade
        // completes this step.
        yield return new WaitUntil(() => turretCount > 0);//Teachs player to buy in order to buy it and check task is complete
        towerCrateHint.SetActive(false);
        hintText.text = "现在你的炮塔开始自动攻击了!";
        yield return new WaitForSeconds(1f); //After buying, we have a nice little text explanation
        #region Target Test 4
        allTargetsDestroyed = false;
        StartCoroutine(SpawnTargets(fourthTargetPositions));
        yield return new WaitUntil(() => allTargetsDestroyed == true);
        #endregion
        hintText.text = "很酷，对吧?";
        yield return new WaitForSeconds(2f);
        hintText.text = "在游戏过程中，炮塔可以随时进行购买和升级.";
        yield return new WaitForSeconds(5f);
        levelAndXpHint.SetActive(true);
        hintText.text = "击杀敌人也可以获得XP点数.";
        yield return new WaitForSeconds(4f);
        hintText.text = "获得足够的xp可以提升你的等级.";
        yield return new WaitForSeconds(4f);
        hintText.text = "升级可获得升级点，可用于升级飞机!";
        yield return new WaitForSeconds(7f);
        levelAndXpHint.SetActive(false);
        killStreakHint.SetActive(true);
        hintText.text = "在不受伤害的情况下击杀敌人会增加你的连击数.";
        yield return new WaitForSeconds(7f);
        xpMultiplierHint.SetActive(true);
        hintText.text = "连击数越高，你获得的xp就越多!";
        yield return new WaitForSeconds(6f);
        xpMultiplierHint.SetActive(false);
        killStreakHint.SetActive(false);
        hintText.text = "基本教程到此结束!";
        yield return new WaitForSeconds(3f);
        hintText.text = "您可以随时在“选项”菜单中重播教程.";
        yield return new WaitForSeconds(4f);
        hintText.text = "祝你好运.";
        yield return new WaitForSeconds(1f);
        // Ending the tutorial goes through the player's death path.
        FindObjectOfType<PlayerController>().Die(); //If the tutorial is finished, the player plane is destroyed and the scene exits
    }

    IEnumerator SpawnTargets(Transform[] spawnpoints)
    {
        yield return new WaitForSeconds(1f);
        for (int i = 0; i < spawnpoints.Length; i++) //Spawns all the targets at their array position
        {
            GameObject newTarget;
            newTarget = Instantiate(target, spawnpoints[i].position, Quaternion.identity);
            Instantiate(targetSpawnEffect, spawnpoints[i].position, Quaternion.identity);
            currentTargets.Add(newTarget);
            yield return new WaitForSeconds(0.1f);//Slight delay before the next target is spawned
        }
        // Set only after the last target is spawned, so killing early targets while later ones are
        // still spawning cannot finish the stage.
        checkingForTargets = true;//Starts checking if all the targets were destroyed before the next line of text is shown
    }
}
