/*
 * On Start, this effect can trigger a camera shake and schedule its own destruction after lifetime
 * seconds. Calling Destroy stops the listed particle systems first and then schedules the same
 * delayed removal.
 */
using UnityEngine;

public class FX : MonoBehaviour {

	[Header("Effect Settings")]
	public bool autoDestroy = true;
	public float lifetime = 1f;
	public bool cameraShake;

	[Header("If Destroyed Externaly")]
	public ParticleSystem[] particleSystemsToStop;

	void Start() {

		if(cameraShake) {

			FindObjectOfType<CameraController>().CamShake();

		}

		if(autoDestroy) {
			Destroy(gameObject, lifetime);
		}

	}

	public void Destroy() {

		if(particleSystemsToStop.Length > 0) {
			for(int i = 0; i < particleSystemsToStop.Length; i++) {
				particleSystemsToStop[i].Stop();
			}
		}

		// The delay lets particles that are already emitted finish before the object goes away.
		Destroy(gameObject, lifetime);

	}

}
