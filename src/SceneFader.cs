/*
 * Fades a full-screen black image out when the scene starts and back in when FadeTo is called,
 * lowering the mixer's exposed MASTERVOLUME parameter alongside, then loads the named scene
 * asynchronously behind a loading bar. Start runs FadeIn, and FadeTo runs FadeOut, which then
 * starts either LoadMenu or LoadStage depending on loadingMainMenu. Both fades pass a 0–1 timer
 * through curve to get the overlay alpha, so each takes about one second of scaled time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

/// <summary>
/// Fades a black overlay out on scene start and in before loading, dropping master volume with it,
/// then shows a loading bar while the next scene loads.
/// </summary>
public class SceneFader : MonoBehaviour
{
    [Header("Fade Image Setup")]
    public Image image;
    public AnimationCurve curve;
    public GraphicRaycaster blockRaycast;
    public AudioMixer masterMixerGroup;

    [Header("Loading Setup")]
    public bool loadingMainMenu;
    public GameObject loadingGraphics;
    public Image loadingBar;
    public Text loadingPercentage;
    public Text loadingInstanceNumber;

    private void Start()
    {
        StartCoroutine(FadeIn());

        // Puts the volume back at 0, the level FadeOut lowers from, so a scene entered after a
        // fade-out does not stay near -80.
        masterMixerGroup.SetFloat("MASTERVOLUME", 0);
    }

    public void FadeTo(string scene)
    {
        StartCoroutine(FadeOut(scene));
    }

    IEnumerator FadeIn()
    {
        float t = 1f;

        while (t > 0f)
        {
            t -= Time.deltaTime;
            // t counts down from 1 to just below 0, so the curve is read backwards and the last
            // frame may sample a slightly negative t.
            float a = curve.Evaluate(t);
            image.color = new Color(0f, 0f, 0f, a);
            yield return 0;
        }
    }

    IEnumerator FadeOut(string newScene)
    {
        // Enabling the overlay's raycaster lets the black image catch clicks, so nothing
        // underneath can be pressed during the fade.
        blockRaycast.enabled = true;

        float t = 0f;

        while (t < 1f)
        {
            // Volume is written before t advances and follows it linearly: t = 0.5 gives -40, and
            // the last value written is -80 times the final t below 1.
            masterMixerGroup.SetFloat("MASTERVOLUME", -80 * t);

            t += Time.deltaTime;
            float a = curve.Evaluate(t);
            image.color = new Color(0f, 0f, 0f, a);
            yield return 0;
        }

        if (loadingMainMenu)
        {
            StartCoroutine(LoadMenu(newScene));
        }
        else
        {
            StartCoroutine(LoadStage(newScene));
        }
    }

    IEnumerator LoadStage(string newScene)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(newScene);
        loadingGraphics.SetActive(true);
        // The stage label shows one past the saved playerInstance, while LoadMenu shows the saved
        // value itself.
        int stageInstance = SaveManager.Instance.state.playerInstance + 1;

        if (newScene != "Tutorial Stage")
        {
            loadingInstanceNumber.text = "加载中 #" + stageInstance;
        }
        else
        {
            loadingInstanceNumber.text = "加载教程";
        }

        while(!operation.isDone)
        {
            // Unity's load progress stops at 0.9 until the scene activates, so dividing by 0.9
            // stretches that to full: 0.45 becomes 0.5 and shows "50%...".
            float progress = Mathf.Clamp01(operation.progress / .9f);
            loadingBar.fillAmount = progress;
            loadingPercentage.text = Mathf.RoundToInt(progress * 100f) + "%...";
            yield return null;
        }
    }

    IEnumerator LoadMenu(string newScene)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(newScene);
        loadingGraphics.SetActive(true);
        loadingInstanceNumber.text = "正在退出 #" + SaveManager.Instance.state.playerInstance;

        while (!operation.isDone)
        {
            float progress = Mathf.Clamp01(operation.progress / .9f);
            loadingBar.fillAmount = progress;
            loadingPercentage.text = Mathf.RoundToInt(progress * 100f) + "%...";
            yield return null;
        }
    }
}
