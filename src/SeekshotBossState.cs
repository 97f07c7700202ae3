/*
 * Serializable settings for a seeking-shot boss state: a sprite, projectile and shoot effect, fire
 * points, burst options, and movement and firing tuning values.
 */
using UnityEngine;

[System.Serializable]
public class SeekshotBossState {

	[Header("Graphics")]
	public Sprite newSprite;
	[Header("Type & Type Settings")]
	public bool burstFire;
	public GameObject projectile;
	public GameObject shootEffect;
	public Transform[] firePoints;
	public int numberOfRounds = 3;
	public float burstRate = 6f;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float fireDistance = 4f;
	public float patrolDistance = 4f;
	public float fireRate = 1f;
	public float lookSpeed = 8f;

}
