using UnityEngine;

/// <summary>
/// Inspector-editable settings for a boss with two sets of fire points.
/// </summary>
[System.Serializable]
public class BurstBossState {

	[Header("Graphics")]
	public Sprite newSprite;
	[Header("Special Settings")]
	public bool shielded;
	public bool burstFire;
	public GameObject projectile;
	/// <summary>
	/// The two arrays are separate groups of muzzles that fire the same projectile.
	/// </summary>
	public Transform[] firstFirePoints;
	public Transform[] secondFirePoints;
	public int numberOfRounds = 3;
	public float burstRate = 6f;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float patrolDistance = 4f;
	public float fireRate = 1f;
	public float lookSpeed = 8f;

}
