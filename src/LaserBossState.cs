/*
 * Serializable settings for a laser boss: two line renderers with matching charge glows, fire
 * points, and tuning values for movement, laser timing, range and width.
 */
using UnityEngine;

[System.Serializable]
public class LaserBossState {

	public LineRenderer lineRenderer1;
	public LineRenderer lineRenderer2;
	public SpriteRenderer chargeGlow1;
	public SpriteRenderer chargeGlow2;

	public Transform[] firePoints;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float fireDistance = 4f;
	public float patrolDistance = 4f;
	public float laserRange = 1f;

	public float fireRate = 0.1f;
	public float laserTime = 1f;
	public float lookSpeed = 8f;
	public float fireLookSpeed = 0.5f;
	public float laserWidthMultiplier = 1f;
}
