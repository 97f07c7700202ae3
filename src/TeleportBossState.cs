/*
 * Serializable settings for a teleporting boss state: a sprite, shield, chase and shooting flags,
 * separate regular and teleport projectiles, an effect, fire points, trail objects, and distance
 * and rate values for charging, firing and teleporting.
 */
using UnityEngine;

[System.Serializable]
public class TeleportBossState {

	[Header("Graphics")]
	public Sprite newSprite;
	[Header("Special Settings")]
	public bool shielded;
	public bool chaseEnemy;
	public bool shootNormally;

	public GameObject regularProjectile;
	public GameObject teleportProjectile;
	public GameObject shootEffect;

	public Transform[] firePoints;
	public GameObject[] trailRenderers;

	public float chargeDistance = 5f;
	public bool shootOnTeleport = true;
	public float fireRate = 0.5f;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float fireDistance = 4f;
	public float patrolDistance = 4f;
	public float teleportRate = 1f;
	public float lookSpeed = 8f;

}
