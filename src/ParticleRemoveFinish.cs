/*
 * Destroys its object on the first frame it updates while the ParticleSystem is not playing, so it
 * must be enabled only after the system plays.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class ParticleRemoveFinish : MonoBehaviour
{
	void Update ()
	{
		if (!GetComponent<ParticleSystem> ().isPlaying)
		{
			Destroy (gameObject);
		}
	}
}
