/*
 * Keeps this object on the Player object's position every frame and plays a shake animation when
 * CamShake is called.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

	private GameObject player;

	public Animator camAnim;

	void Start () {
		player = GameObject.Find("Player");
	}

	public void CamShake() {
		camAnim.SetTrigger("shake");
	}
	
	void Update () {
		
		// Until a Player is found, the position is left unchanged.
		if(player != null) {
			transform.position = player.transform.position;
		}

	}
}
