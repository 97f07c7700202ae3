/*
 * Serializable settings for one floating boss state: a sprite, rotator speed, shield and blade
 * flags, and movement tuning values.
 */
using UnityEngine;

[System.Serializable]
public class FloatingBossState {

	[Header("Graphics")]
	public Sprite newSprite;
	[Header("Special Attributes")]
	public float rotatorSpeed = 300f;
	public bool shielded;
	public bool blade;
	[Header("Enemy Settings")]
	public float moveForce = 1f;
	public float maxVelocity = 5f;
	public float lookSpeed = 8f;
	public bool smartMovement = true;

}
