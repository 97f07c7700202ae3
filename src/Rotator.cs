/*
 * Spins this object around its z axis at speed degrees per second. If chosen, it randomly reverses
 * direction once at start.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

	[Header("Rotation Settings")]
	public float speed = 1f;
	public bool randomiseDirection;

	private void Start() {
		if(randomiseDirection) {
			// Integer Random.Range excludes its maximum, so this gives 0 or 1, an even chance of
			// reversing.
			int directionRoll = Random.Range(0, 2);
			if(directionRoll == 0) {
				speed *= -1f;
			} else {
				speed *= 1f;
			}
		}
	}

	private void Update() {
		transform.Rotate(Vector3.forward * speed * Time.deltaTime);
	}

}
