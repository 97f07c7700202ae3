/*
 * Moves a charging enemy by physics forces toward a random point in a fixed box, re-picked at a
 * 1–3 second interval fixed in Start. Each physics step it turns toward that point. It thrusts
 * forward when farther than patrolDistance and otherwise backs off at a third of the force. Within
 * chargeDistance, and while not recharging, it fires a forward impulse and raises its speed cap
 * until the recharge coroutine restores it. A short forward raycast that meets anything but the
 * player pushes it sideways, toward the side with more open space.
 */
using System.Collections;
using UnityEngine;

public class MMEnemy2 : MonoBehaviour
{
	// Script that control the basic enemy behaivor

	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float maxVelocityWhileCharge = 7f;
	public float chargeRate = 1f;
	public float chargeDistance = 4f;
	public float patrolDistance = 4f;
	public float chargeForce = 50f;
	public float lookSpeed = 8f;

	public ParticleSystem[] boosters;

	[Header("Sound Setup")]
	public AudioSource chargeSound;

	[Header("Unity Setup")]
	public Rigidbody2D rb;
	public EnemyControl enemyControl;
	public Transform rayPos;
	private float ogMaxVelocity;
	private bool recharging = false;
	private int avoidDir; //0 == right, 1 == left
	private bool dirChosen;
	private int layerMask;

	Vector3 target;
	float targetUpdateRate;

	void Start()
	{
		layerMask = 1 << 14;
		layerMask = ~layerMask;
		// The cap restored after each charge; maxVelocity itself is swapped during a charge.
		ogMaxVelocity = maxVelocity;
		targetUpdateRate = Random.Range(1f, 3f);
		InvokeRepeating("ChangeTargetPos", 0f, targetUpdateRate);
	}

	public void ChangeTargetPos()
	{
		float randPosX = Random.Range(-22f, 22f);
		float randPosY = Random.Range(-4.5f, 4.5f);
		target = new Vector3(randPosX, randPosY, 0);
		targetUpdateRate = Random.Range(1f, 3f);
	}


	void FixedUpdate()
	{
		//Rotate the Enemy
		Vector3 diff = target - transform.position;
		float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		var desiredPartRotation = Quaternion.Euler(0, 0, angle - 90f);
		transform.rotation = Quaternion.Lerp(transform.rotation, desiredPartRotation, lookSpeed * Time.deltaTime);
		
		if (diff.magnitude < chargeDistance || diff.magnitude == chargeDistance)
		{
			if (!recharging)
				ChargePlayer();
		}

		if (diff.magnitude < patrolDistance || diff.magnitude == patrolDistance)
		{
			rb.AddRelativeForce(Vector2.up * -moveForce / 3, ForceMode2D.Force);
		}
		else
		{
			rb.AddRelativeForce(Vector2.up * moveForce, ForceMode2D.Force);
		}

		//ray shooting
		RaycastHit2D hit = Physics2D.Raycast(rayPos.position, rayPos.up, 1.25f, layerMask);
		Debug.DrawRay(rayPos.position, rayPos.up, Color.blue);
		if (hit)
		{
			if (!hit.collider.CompareTag("Player"))
			{
				ChoseDir();

				if (avoidDir == 0)
					rb.AddRelativeForce(new Vector2(moveForce, -moveForce), ForceMode2D.Force);
				else
					rb.AddRelativeForce(new Vector2(-moveForce, -moveForce), ForceMode2D.Force);
			}
		}

		// makes sure velocity cant go above maxVelocity
		if(rb.velocity.magnitude > maxVelocity)
        {
			// Uses the current cap, so the higher limit applies during a charge.
			rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
		}
		if (rb.velocity.magnitude > maxVelocity)
		{
			rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
		}
	}

	void ChargePlayer()
	{
		// Recharging is set before the impulse, so later steps cannot charge again for
		// 1/chargeRate seconds.
		StartCoroutine(RechargeBoost());
		// With the default values, the cap rises from 5 to 7 for the charge, letting velocity
		// reach 7 until RechargeBoost restores it.
		maxVelocity = maxVelocityWhileCharge;
		rb.AddRelativeForce(Vector2.up * chargeForce, ForceMode2D.Impulse);

		chargeSound.Play();
		for (int i = 0; i < (boosters.Length); i++)
		{
			boosters[i].Play();
		}
	}

	IEnumerator RechargeBoost()
	{
		recharging = true;
		yield return new WaitForSeconds(1 / chargeRate);
		maxVelocity = ogMaxVelocity;
		recharging = false;
	}

	void ChoseDir()
	{
		if (!dirChosen)
		{
			RaycastHit2D hitR = Physics2D.Raycast(rayPos.position, rayPos.right, Mathf.Infinity, layerMask);
			Debug.DrawRay(rayPos.position, rayPos.right, Color.red);
			RaycastHit2D hitL = Physics2D.Raycast(rayPos.position, -rayPos.right, Mathf.Infinity, layerMask);
			Debug.DrawRay(rayPos.position, -rayPos.right, Color.blue);

			// A ray that hits nothing has all the room there is, not distance 0.
			if (!hitR) hitR.distance = Mathf.Infinity;
			if (!hitL) hitL.distance = Mathf.Infinity;

			// Equal distances keep the previous side, which starts as 0 (right).
			if (hitR.distance > hitL.distance)
				avoidDir = 0;
			if (hitL.distance > hitR.distance)
				avoidDir = 1;

			StartCoroutine(CheckIfDirWorks());
		}
	}

	IEnumerator CheckIfDirWorks()
	{
		// Locks the chosen side for four seconds so it is not picked again every step.
		dirChosen = true;
		yield return new WaitForSeconds(4f);
		dirChosen = false;
	}
}
