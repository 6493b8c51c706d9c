/*
 * Destroys its own GameObject destroyTime seconds after it wakes.
 */
using UnityEngine;

public class ParticleSystemDestroyer : MonoBehaviour {
	public float destroyTime;

	void Awake () {
		Destroy (gameObject, destroyTime);
	}
}
