/*
 * Serializable group of inspector-editable settings for one charging boss state: a sprite,
 * behavior flags, optional shooting muzzles, and tuning values for movement and charging. It holds
 * data only.
 */
using UnityEngine;

[System.Serializable]
public class ChargeBossState {

	[Header("Graphics")]
	public Sprite newSprite;
	[Header("Special Properties")]
	public bool disableCharge;
	public bool ghostEnemy;
	public bool shooting;
	/// <summary>
	/// The header states that these two fields apply only when shooting is true. Nothing in this
	/// class enforces that.
	/// </summary>
	[Header("Shooting Settings (If shooting is true)")]
	public Transform[] firePoints;
	public GameObject projectile;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float maxVelocityWhileCharge = 7f;
	public float chargeRate = 1f;
	public float chargeDistance = 4f;
	public float chargeDuration = 0.5f;
	public float patrolDistance = 4f;
	public float chargeForce = 50f;
	public float lookSpeed = 8f;

}
