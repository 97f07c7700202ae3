/*
 * Moves a shooting enemy by physics forces toward a random point inside a fixed box, re-picked at
 * a 1–3 second interval fixed in Start. Each physics step it turns toward that point. It thrusts
 * forward when farther than patrolDistance and otherwise backs off at a third of the force. Within
 * fireDistance, and while not reloading, it fires from every fire point. A short forward raycast
 * that meets anything but the player pushes it sideways, toward the side with more open space.
 */
using System.Collections;
using UnityEngine;

public class MMEnemy1 : MonoBehaviour
{
	// Script that control the basic enemy behaivor

	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float fireDistance = 4f;
	public float patrolDistance = 4f;
	public float fireRate = 1f;
	public float lookSpeed = 8f;

	public GameObject projectile;
	public Transform[] firePoints;

	[Header("Sound Setup")]
	public AudioSource shootSound;

	[Header("Unity Setup")]
	public Rigidbody2D rb;
	public EnemyControl enemyControl;
	public Transform rayPos;
	private bool reloading = false;
	private int avoidDir; //0 == right, 1 == left
	private bool dirChosen;
	private int layerMask;


	Vector3 target;
	float targetUpdateRate;

	void Start()
	{
		// Covers every layer except 14, so the rays ignore that layer.
		layerMask = 1 << 14;
		layerMask = ~layerMask;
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
		// The 90 degree offset turns the transform's up axis, which serves as forward for thrust
		// and rays, toward the target.
		var desiredPartRotation = Quaternion.Euler(0, 0, angle - 90f);
		transform.rotation = Quaternion.Lerp(transform.rotation, desiredPartRotation, lookSpeed * Time.deltaTime);
		if (diff.magnitude < fireDistance || diff.magnitude == fireDistance)
		{
			if (!reloading)
				ShootPlayer();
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
		if (rb.velocity.magnitude > maxVelocity)
		{
			rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
		}
	}

	void ShootPlayer()
	{
		// Reloading is set before the shot, so later steps skip firing for 1/fireRate seconds: a
		// rate of 2 gives 0.5.
		StartCoroutine(Reload());

		shootSound.Play();
		for (int i = 0; i < (firePoints.Length); i++)
		{
			GameObject proj = Instantiate(projectile, firePoints[i].position, transform.rotation);

			var damageScript = proj.GetComponent<EnemyProjectile>();

			// Each projectile prefab needs an EnemyProjectile component; its damage comes from
			// EnemyControl.
			damageScript.damage = enemyControl.bulletDamage;
		}
	}

	IEnumerator Reload()
	{
		reloading = true;
		yield return new WaitForSeconds(1 / fireRate);
		reloading = false;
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
