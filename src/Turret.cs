/*
 * Aims and fires at enemies. Update keeps the nearest Enemy-tagged collider within range in
 * enemyCollider. It allows a shot only if the latest ray hit an Enemy; CastRays casts that ray
 * toward enemyCollider every 0.05 seconds. A shot spawns one projectile per fire point, and Reload
 * holds off the next shot for 1/fireRate seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour
{
    [Header("Turret Settings")]
    public int damage;
    public int lookSpeed;
    public float fireRate;
    public float range;

    [Header("Special Settings")]
    public bool isStatic;

    [Header("Unity Setup")]
    public Transform[] firePoints;
    public GameObject projectile;
    public AudioSource shootSound;
    /// <summary>
    /// Keeps its last value when no shot is allowed, so a turning turret keeps facing the last
    /// confirmed position.
    /// </summary>
    Vector3 target;
    bool reloading = false;
    RaycastHit2D targetCheck;
    Collider2D enemyCollider;
    int layerMask;

	private void Start()
	{
        layerMask = 11508992;
        // Inverting the mask makes the ray test every layer except those set in the constant.
        layerMask = ~layerMask;
        InvokeRepeating("CastRays", 0f, 0.05f);
	}

    void CastRays()
    {
        if (enemyCollider != null)
        {
            // The ray checks the nearest enemy stored in Update, so the result can lag one poll
            // behind.
            targetCheck = Physics2D.Raycast(transform.position, enemyCollider.transform.position - transform.position, Mathf.Infinity, layerMask);
        }
    }

	private void Update()
	{
        bool canAttack = false;
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, range);

        if(cols.Length > 0)
        {
            float minDist = Mathf.Infinity;
            foreach (Collider2D col in cols)
            {
                float dist = Vector3.Distance(col.transform.position, transform.position);

                if (col.CompareTag("Enemy") && dist < minDist)
                {
                    // The ray is cast toward the nearest enemy, which is attacked only while that
                    // ray hit an enemy.
                    enemyCollider = col;
                    minDist = dist;
                    canAttack = targetCheck.collider != null && targetCheck.collider.CompareTag("Enemy");

                    if (canAttack)
                    {
                        target = col.transform.position;
                    }
                }
            }

            if (!isStatic)
            {
                Vector3 to_target = (target - transform.position);
                float angle = Mathf.Atan2(to_target.y, to_target.x) * Mathf.Rad2Deg;
                // Subtracting 90 degrees turns the local up axis toward the target: a target
                // straight above gives atan2 of 90, so z is 0.
                Quaternion qDir = Quaternion.Euler(0.0f, 0.0f, angle - 90f);
                // Eases the turn: a lookSpeed of 5 at 60 frames per second covers about 8 percent
                // of the remaining angle each frame.
                transform.rotation = Quaternion.Lerp(transform.rotation, qDir, lookSpeed * Time.deltaTime);
            }
        }

        if (reloading == false)
        {
            if (canAttack)
            {
                ShootEnemy();
            }
        }
    }

    void ShootEnemy()
    {
        // Reload runs up to its first yield at once, so reloading is already true before the
        // projectiles spawn.
        StartCoroutine(Reload());
        shootSound.Play();

        for (int i = 0; i < firePoints.Length; i++)
        {
            GameObject tempClone = Instantiate(projectile, firePoints[i].position, firePoints[i].transform.rotation);
            tempClone.GetComponent<TurretProjectile>().damage = damage;

            // Skill 5 takes precedence: with both skills unlocked, the radius grows by 1.5, not
            // 1.8.
            if (SaveManager.Instance.IsDefensiveSkillUnlocked(5))
            {
                tempClone.GetComponent<TurretProjectile>().blastRadius *= 1.5f;
            }

            else if(SaveManager.Instance.IsDefensiveSkillUnlocked(2))
            {
                tempClone.GetComponent<TurretProjectile>().blastRadius *= 1.2f;
            }
        }
    }

    IEnumerator Reload()
    {
        reloading = true;
        // A fireRate of 2 gives 0.5 seconds between volleys.
        yield return new WaitForSeconds(1f / fireRate);
        reloading = false;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
