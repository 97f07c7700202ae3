/*
 * Hands the chosen scene name to the assigned SceneFader's FadeTo.
 */
using UnityEngine;

public class LevelSelector : MonoBehaviour
{
	public SceneFader fader;

	public void Select(string levelName)
	{
        Debug.Log("LevelSelector Select");
        fader.FadeTo(levelName);
	}
}
