/*
 * Gives every scene test the same starting point. The static constructor sends PlayerPrefs to one
 * temp file. Each instance constructor then clears the host and the prefs, seeds the random
 * generator and registers the scenes. The helpers load a scene, find objects, read mixer levels
 * and reach the live save. The assembly attribute runs tests one at a time, because they all share
 * this global state.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the program afresh: no objects, the scenes registered in build order, an empty save.
/// </summary>
public abstract class SceneTest
{
    static SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.txt"));
    }

    protected SceneTest()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        // A fixed seed makes random picks repeat from one run to the next.
        UnityEngine.Random.InitState(1);
        Scenes.Register();
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Host.Frame();
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    protected static float Volume(UnityEngine.Audio.AudioMixer mixer, string name)
    {
        mixer.GetFloat(name, out float value);
        return value;
    }

    protected static SaveState Save
    {
        get { return SaveManager.Instance.state; }
    }
}
