/*
 * A turret shot that pushes itself forward on spawn and damages what it hits. Objects tagged Enemy
 * take damage through their parent EnemyControl, and objects tagged Explosive Barrel through
 * ExplosiveBarrel. Hit, Blast or the lifetime timer removes it with an effect. A blast shot
 * damages everything tagged Enemy within blastRadius at once in Start. Each collision counts down
 * numberOfBounces, and once the count goes below zero, Update calls Hit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TurretProjectile : MonoBehaviour 
{
	[Header("Projectile Attributes")]
	public float damage = 20f;
	public float speed = 1f;
	public float lifetime = 5f;
	public float blastRadius = 1f;
	/// <summary>
	/// Collisions allowed before removal. With 2, collisions take it to 1, 0 and then −1, showing
	/// bounce effects on the first two, and the next Update calls Hit.
	/// </summary>
	public float numberOfBounces;

	[Header("Special Attributes")]

	public bool blast;
	public GameObject bigBlastEffect;
    public GameObject bigestBlastEffect;

	[Header("Unity Setup")]
	public Rigidbody2D rb;
	public GameObject hitEffect, bounceEffect;

	[Header("Old Cosmetic Arrays")]
	public GameObject[] hitEffects;
	public GameObject[] bounceEffects;

	Vector3 impactPosition;

	bool alreadyDestroyed;

	void Start () 
	{
		StartCoroutine (StartLifetime ());
        // With skill 11 the impulse is scaled by 15 × 2 while mass becomes 15, so the speed gained
        // is twice what the base impulse gives a body of mass 1.
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(11) == true)
        {
            rb.mass = 15f;
            rb.AddRelativeForce(Vector2.up * speed * 15f * 2f, ForceMode2D.Impulse);
        }
        else
        {
            rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse);
        }
        // Runs after the push, so a blast shot deals its damage and is destroyed in its first
        // frame.
        if (blast == true) 
		{
			Blast ();
		}
	}

	void Blast()
	{
		alreadyDestroyed = true;
		Collider2D[] enemies = Physics2D.OverlapCircleAll(transform.position, blastRadius);
		foreach (Collider2D enemy in enemies) 
		{
			if (enemy.CompareTag ("Enemy")) 
			{
				enemy.GetComponentInParent<EnemyControl> ().TakeDamage (damage, false);
			}
		}
        // The effect size follows the same skill precedence as turret range: skill 5 first, then
        // skill 2.
        if (SaveManager.Instance.IsDefensiveSkillUnlocked(5) == true)
        {
            Instantiate(bigestBlastEffect, transform.position, Quaternion.identity);
        }
        else
        {
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(2) == true)
            {
                Instantiate(bigBlastEffect, transform.position, Quaternion.identity);
            }
            else
            {
                Instantiate(hitEffect, transform.position, Quaternion.identity);
            }
        }
		Destroy (gameObject);
	}

	void Update()
	{
		if (numberOfBounces < 0) 
		{
			Hit ();
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		// Stored so that Hit places its effect at the first contact point.
		impactPosition = collision.contacts [0].point;
		if (collision.collider.CompareTag ("Enemy")) 
		{
			collision.collider.GetComponentInParent<EnemyControl>().TakeDamage(damage, false);
			// Destroy takes effect at the end of the frame, so the bounce check and countdown
			// below still run after a hit.
			Hit ();
		} 
		else 
		{
            if (collision.collider.CompareTag("Explosive Barrel"))
            {
                collision.collider.GetComponent<ExplosiveBarrel>().TakeDamage(damage);
                Hit();
            }
        }
		if (numberOfBounces != 0) 
		{
			Instantiate (bounceEffect, impactPosition, Quaternion.identity);
		}
		numberOfBounces -= 1;
	}

	public void Hit()
	{
		alreadyDestroyed = true;
		Instantiate (hitEffect, impactPosition, Quaternion.identity);
		Destroy (gameObject);
	}

	IEnumerator StartLifetime()
	{
		yield return new WaitForSeconds (lifetime);
		// Skips the effect if Hit or Blast has already flagged this shot.
		if (alreadyDestroyed == false) 
		{
			Instantiate (hitEffect, transform.position, Quaternion.identity);
			Destroy (gameObject);
		}
	}

	public void OnDrawGizmosSelected()
	{
		//Seen in editor only, represents max blast radius
		Gizmos.color = Color.red;
		// Draws blastRadius around the shot when it is selected in the editor.
		Gizmos.DrawWireSphere(transform.position, blastRadius);
	}
}
