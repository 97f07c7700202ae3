/*
 * Acts as an XP pickup. Touching an object tagged Player adds amount to saved experience, flashes
 * the HUD XP bar, spawns the effect and destroys itself.
 */
using UnityEngine;

public class XPOrb : MonoBehaviour
{
	[Header("Unity Setup")]
	public GameObject pickupEffect;

	[Header("Orb Settings")]
	public int amount = 2;

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.collider.CompareTag("Player"))
		{
			SaveManager.Instance.state.experience += amount;
			FindObjectOfType<PlayerHud>().xpAnimator.Play("XP Bar Glow", -1, 0f);
			Instantiate(pickupEffect, transform.position, Quaternion.identity);
			Destroy(this.gameObject);
		}
	}
}
