/*
 * Persistent singleton that manages time scale, target frame rate and screen resolution, and
 * stores the related preferences in SaveManager's state. Awake sets up the single instance and
 * records the screen sizes. Start then applies the saved frame-rate choice, and a coroutine may
 * lower quality if the game runs slowly.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour {

	public float avgFrameRate;

	public static GameManager gameManagerInstance { get; set; }

	public bool isFullRes = true;

	private PauseMenu pauseMenu;
	private float previousTimeScale;

	private int fullScreenWidth;
	private int fullScreenHeight;

	private int newScreenWidth;
	private int newScreenHeight;

	/// <summary>
	/// The first instance persists across scene loads, and any later copy destroys itself. Because
	/// of this, the screen sizes are recorded only once.
	/// </summary>
	private void Awake() {
		if(gameManagerInstance == null) {
			gameManagerInstance = this;
			DontDestroyOnLoad(gameObject);
			StartCoroutine(CheckPerformance());
			fullScreenWidth = Screen.currentResolution.width;
			fullScreenHeight = Screen.currentResolution.height;
			// The reduced resolution is half of each dimension, so 1920x1080 becomes 960x540 with
			// integer division.
			newScreenWidth = Screen.currentResolution.width / 2;
			newScreenHeight = Screen.currentResolution.height / 2;
		} else {
			Destroy(gameObject);
		}
	}

	private void Start() {

		if(SaveManager.Instance.state.highFps) {

			print("GameManager,SaveManager.Instance.state.highFps");

			Application.targetFrameRate = 60;

		} else {

			print("GameManager,Application.targetFrameRate = 30");

			Application.targetFrameRate = 30;

		}

	}

	private void Update() {

		// The pause menu is searched for every frame until one exists in the scene.
		if(pauseMenu == null) {
			pauseMenu = FindObjectOfType<PauseMenu>();
		}

		// This is the average since startup, not a recent rate. For example, 300 frames over 10
		// seconds gives 30.
		avgFrameRate = Time.frameCount / Time.time;
	}

	public void ToggleTime() {

		print("GameManager,ToggleTime");

		// While time is altered, the current scale is remembered before pausing and restored on
		// resume. Otherwise the scale simply flips between 1 and 0, so a scale of 0.5 would go to
		// 1.
		if(FindObjectOfType<AbilityManager>().timeAltered) {

			if(Time.timeScale > 0f) {

				previousTimeScale = Time.timeScale;

				Time.timeScale = 0f;

			} else {

				Time.timeScale = previousTimeScale;

			}

		} else {

			if(Time.timeScale == 1f) {

				Time.timeScale = 0f;

			} else {

				Time.timeScale = 1f;

			}

		}

	}

	public void ToggleFramerate() {

		print("GameManager,ToggleFramerate");

		if(SaveManager.Instance.state.highFps) {

			Application.targetFrameRate = 30;

			SaveManager.Instance.state.highFps = false;

		} else {

			Application.targetFrameRate = 60;

			SaveManager.Instance.state.highFps = true;
		}

	}

	public void PauseGame() {

		print("GameManager,PauseGame");

		// Time is toggled before the menu opens, so the menu appears with the clock already
		// stopped.
		ToggleTime();
		pauseMenu.Pause();

	}

	IEnumerator CheckPerformance() {

		print("GameManager,CheckPerformance");

		// This waits in scaled time. It runs once, 2.5 seconds after Awake.
		yield return new WaitForSeconds(2.5f);

		// If the average is below 25 fps while high fps is on, quality is switched off through the
		// QualityToggle.
		if(avgFrameRate < 25 && SaveManager.Instance.state.highFps) {
			FindObjectOfType<QualityToggle>().Off();
		}
	}

	public void ToggleQuality(bool highQuality) {

		print("GameManager,ToggleQuality");

		if(highQuality) {

			print("GameManager,ToggleQuality11");

			isFullRes = true;
			// Both branches save under the key "save" and re-run JoystickSetup on every
			// FixedJoystick after the resolution change. They differ only in the size used and the
			// stored flag.
			Screen.SetResolution(fullScreenWidth, fullScreenHeight, true, 60);

			FixedJoystick[] joysticks = FindObjectsOfType<FixedJoystick>();
			SaveManager.Instance.state.highQuality = true;
			SaveManager.Instance.Save("save");

			for(int i = 0; i < joysticks.Length; i++) {
				joysticks[i].JoystickSetup();
			}
		} else if(!highQuality) {

			print("GameManager,ToggleQuality22");

			isFullRes = false;
			Screen.SetResolution(newScreenWidth, newScreenHeight, true, 60);

			FixedJoystick[] joysticks = FindObjectsOfType<FixedJoystick>();
			SaveManager.Instance.state.highQuality = false;
			SaveManager.Instance.Save("save");

			for(int i = 0; i < joysticks.Length; i++) {
				joysticks[i].JoystickSetup();
			}
		}
	}


}
