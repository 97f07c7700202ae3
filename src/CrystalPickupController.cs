using UnityEngine;

/// <summary>
/// Controls the particle effects of the CrystalPickupEffect prefab
/// </summary>
public class CrystalPickupController : MonoBehaviour
{
	[Header("Particle Systems")]
	public ParticleSystem sparks;
	public ParticleSystem ring;


	/// <summary>
	/// Updates the color of the crystal pickup effect then plays
	/// </summary>
	/// <param name="color">Color of crystal the player pickedup</param>
	public void UpdateColor(Color color)
	{
		// Module structs write through to the particle systems, so setting startColor on the
		// copies takes effect.
		var mainS = sparks.main;
		var mainR = ring.main;

		mainS.startColor = color;
		mainR.startColor = color;

		// Colour is set before Play so the first particles already use it.
		sparks.Play();
		ring.Play();
	}
}
