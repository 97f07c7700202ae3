using UnityEngine;

/// <summary>
/// A boss's shield, tagged Enemy Shield; the boss shows it through the shield animator's SHIELDED
/// bool. It stops player shots; only with offensive skill 11 do shots wear it down, and at no
/// health it breaks and stays off.
/// </summary>
public class EnemyShield : MonoBehaviour
{
    [Header("Shield Attributes")]
    public float health = 500f;

    [Header("Unity Setup")]
    public GameObject breakEffect;

    private void Update()
    {
        // The collider follows the shield animator's SHIELDED bool.
        GetComponent<Collider2D>().enabled = GetComponent<Animator>().GetBool("SHIELDED");
    }

    public void TakeDamage(float damage)
    {
        health -= damage;

        if (health < 0 || health == 0)
        {
            Instantiate(breakEffect, transform.position + new Vector3(0, 0, -0.25f), Quaternion.identity);
            // Switched off rather than destroyed, so the boss can still set its shield animator.
            gameObject.SetActive(false);
        }
    }
}
