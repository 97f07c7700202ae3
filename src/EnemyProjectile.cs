using System.Collections;
using UnityEngine;

/// <summary>
/// An enemy shot: flies straight from its fire point, hurts the player it hits and is gone on its
/// first contact or at the end of its lifetime. The shooter sets damage from its EnemyControl.
/// </summary>
public class EnemyProjectile : MonoBehaviour
{
    [Header("Projectile Attributes")]
    public float damage = 10f;
    public float speed = 1f;
    public float lifetime = 5f;

    [Header("Unity Setup")]
    public Rigidbody2D rb;
    public GameObject hitEffect;

    private Vector3 impactPosition;
    private bool alreadyDestroyed;

    private void Start()
    {
        // The impulse goes along the fire point's up, which the shooter aims at the player.
        rb.AddRelativeForce(Vector2.up * speed, ForceMode2D.Impulse);

        //Destroys itself once its lifetime is over.
        StartCoroutine(StartLifetime());
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        impactPosition = collision.contacts[0].point;

        if (collision.collider.CompareTag("Player"))
            collision.collider.GetComponentInParent<PlayerController>().TakeDamage(damage);

        // Enemies, their shields and other enemy shots are kept apart by the layers; whatever it
        // meets stops the shot.
        Hit();
    }

    public void Hit()
    {
        alreadyDestroyed = true;
        Instantiate(hitEffect, impactPosition, Quaternion.identity);
        Destroy(gameObject);
    }

    IEnumerator StartLifetime()
    {
        yield return new WaitForSeconds(lifetime);

        if (!alreadyDestroyed)
        {
            Instantiate(hitEffect, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}
