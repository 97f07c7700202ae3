/*
 * Makes a crystal a pickup. On touching an object tagged Player it adds one to the saved crystal
 * count, flashes the HUD counter, spawns a pickup effect tinted with the sprite colour cached in
 * Start, and destroys itself.
 */
using UnityEngine;

public class Crystal : MonoBehaviour
{
	[Header("Effects")]
	public GameObject pickupEffect;

	SpriteRenderer thisSprite;

	// Start is called before the first frame update
	public void Start()
	{
		thisSprite = GetComponent<SpriteRenderer>();
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		if (collision.collider.CompareTag("Player"))
		{
			SaveManager.Instance.state.crystals += 1;
			FindObjectOfType<PlayerHud>().crystalAmountAnimator.Play("Crystal Amount Pickup Glow", -1, 0f);
			var effect = Instantiate(pickupEffect, transform.position, Quaternion.identity);
			effect.GetComponent<CrystalPickupController>().UpdateColor(thisSprite.color);
			Destroy(this.gameObject);
		}
	}
}
