/*
 * Acts as a gold pickup. Touching an object tagged Player adds amount to the player's gold,
 * flashes the HUD gold counter, spawns the effect and destroys itself.
 */
using UnityEngine;

public class Gold : MonoBehaviour
{
	[Header("Unity Setup")]
	public GameObject pickupEffect;
	[Header("Gold Settings")]
	public int amount = 1;

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.collider.CompareTag("Player"))
		{
			FindObjectOfType<PlayerController>().gold += amount;
			FindObjectOfType<PlayerHud>().goldAnimator.Play("Gold Pickup Glow", -1, 0f);
			Instantiate(pickupEffect, transform.position, Quaternion.identity);
			Destroy(this.gameObject);
		}
	}
}
