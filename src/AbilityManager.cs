/*
 * Runs the player's abilities. Ability(index, active) sets abilityActive, which EnemyDrop reads,
 * and hands off to a handler. The handler swaps the weapon, changes player speed, plays a shield
 * animation, repeats pulse spawns, or slows global time and the mixer's MASTERPITCH. Slowdown acts
 * only when switched on; once abilityActive clears, Update eases time, pitch and speed back each
 * frame unless gamePaused is set. ForceStopAbility resets time, pitch, speed and pulse spawning at
 * once.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AbilityManager : MonoBehaviour
{
	public AudioMixer masterMixer;

    [Header("Other References")]
    public GameObject pulseBlast;
	public GameObject pulseBlastEffect;
    public GameObject abilityShield;
	public Animator abilityShieldA;

    PlayerController player;

    [HideInInspector]
	public bool abilityActive;

	bool gameSlowedDown;

	float ogMoveVelocity;

	float newPitch;

	//slowdown ability

	[HideInInspector]
	public bool gamePaused = false;

	[HideInInspector]
	public bool timeAltered = false;

	[HideInInspector]
	float OGspeed;

	[Header("Slow Motion Ability Settings")]
	public float slowdownFactor = 0.5f;

	// script inits
	private void Start()
	{
		player = FindObjectOfType<PlayerController>();
		// Baseline for slowdown recovery and ForceStopAbility: a speedMult of 1.5 gives 6.
		ogMoveVelocity = 4f * SaveManager.Instance.state.speedMult;
		// SpeedAbility doubles this Start-time reading and later restores it.
		OGspeed = player.moveVelocity;
    }

	private void Update()
	{
		if(!abilityActive && gameSlowedDown && !gamePaused)
		{
			// Uses unscaled time because timeScale is below 1 here. Speed drops by twice the
			// baseline per real second: with a baseline of 4, a boosted 16 is back to 4 in 1.5
			// seconds.
			player.moveVelocity -= ogMoveVelocity * 2f * Time.unscaledDeltaTime;
			player.moveVelocity = Mathf.Clamp(player.moveVelocity, ogMoveVelocity, Mathf.Infinity);

			// Time gains 0.5 per real second, so a scale of 0.5 returns to 1 in about a second;
			// the clamp lands it on exactly 1 for the check below.
			Time.timeScale += 0.5f * Time.unscaledDeltaTime;
			Time.timeScale = Mathf.Clamp(Time.timeScale, 0f, 1f);

			masterMixer.GetFloat("MASTERPITCH", out float pitch);
			newPitch = pitch = pitch + 0.5f * Time.unscaledDeltaTime;


			// Pitch climbs about 0.5 per real second from the 0.25 that SlowdownAbility sets.
			newPitch = Mathf.Clamp(newPitch, 0.25f, 100f);
			masterMixer.SetFloat("MASTERPITCH", Mathf.Lerp(pitch, newPitch, 1f * Time.unscaledDeltaTime));


			if (Time.timeScale == 1f)
			{
				Time.fixedDeltaTime = 0.02f;
				gameSlowedDown = false;
				timeAltered = false;
				masterMixer.SetFloat("MASTERPITCH", 1);
			}
		}
	}

	public void ForceStopAbility()
	{
		//force end ability
		abilityActive = false;
		Time.timeScale = 1f;
		Time.fixedDeltaTime = 0.02f;
		gameSlowedDown = false;
		timeAltered = false;
		player.moveVelocity = ogMoveVelocity;
		masterMixer.SetFloat("MASTERPITCH", 1);
		FindObjectOfType<PlayerHud>().abilityUseEffect.Stop();
		PulseAbility(false);
	}

	public void Ability(int index, bool active)
	{
		if(active)
        {
			abilityActive = true;
        } else if(!active)
        {
			abilityActive = false;
        }
		switch (index)
		{
            case 0:
				RushAbility(active);
				break;
			case 1:
				PulseAbility(active);
				break;
			case 2:
				SlowdownAbility(active);
				break;
			case 3:
				SpeedAbility(active);
				break;
			case 4:
				VexAbility(active);
				break;
			case 5:
				ShieldAbility(active);
				break;
			case 6:
				PilferAbility(active);
				break;
		}
	}

	void RushAbility(bool on)
    {
		if (on)
		{
			player.UpdateWeapon(player.localWeaponIndex);
		}
		else
		{
			player.UpdateWeapon(player.localWeaponIndex);
		}
	}

	void PulseAbility(bool on)
    {
		if (on)
		{
			// Calls PulseAbilityBlast by name at once and then every 0.5 seconds until it is
			// cancelled.
			InvokeRepeating("PulseAbilityBlast", 0f, 0.5f);
		} else
        {
			CancelInvoke("PulseAbilityBlast");
		}
	}

	void SlowdownAbility(bool on)
	{
		if (on)
		{
			timeAltered = true;
			gameSlowedDown = true;
            Time.timeScale = slowdownFactor;
			// Keeps physics steps per real second constant: a factor of 0.5 gives 0.01.
			Time.fixedDeltaTime = Time.timeScale * 0.02f;
			player.moveVelocity = player.moveVelocity * 4;

			masterMixer.SetFloat("MASTERPITCH", 0.25f);
		}
	}

	void SpeedAbility(bool on)
	{
		if (on)
		{
			player.moveVelocity = OGspeed * 2;
		}
		else
		{
			player.moveVelocity = OGspeed;
		}
	}

	void VexAbility(bool on)
	{
		if (on)
		{

		}
	}

	void ShieldAbility(bool on)
	{
		if (on)
		{
			abilityShieldA.Play("Player Shield Ability", -1, 0f);
		}
		else
		{
			abilityShieldA.Play("Player Shield Ability Off", -1, 0f);
		}
	}

	void PilferAbility(bool on)
	{
		if (on)
		{
			
		}
	}

	void PulseAbilityBlast()
	{
		if (player != null)
		{
			Instantiate(pulseBlast, player.transform.position, Quaternion.identity);
			Instantiate(pulseBlastEffect, player.transform.position, Quaternion.identity);
		}
	}
}
