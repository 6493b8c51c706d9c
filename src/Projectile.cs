/*
 * Homing projectile that does nothing while deactivated. Once active it chases its target's
 * current position and, on arrival, damages the target and sets any AI's deactivatedTimer to
 * freezeTime. It is destroyed on arrival, immediately if it starts without a target, or after 15
 * seconds.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
	public Transform target;
	public float speed;
	public float damage;
	public float freezeTime;
	/// <summary>
	/// Starts true, so the projectile stays idle until other code clears it.
	/// </summary>
	public bool deactivated = true;
	
	private Vector3 lastPos;

	void Start(){
		Destroy (gameObject, 15);

		if (target == null) {
			Destroy (this.gameObject);
		}
	}

	// Update is called once per frame
	void Update () {
		if (!deactivated) {

			if (target != null) {
				lastPos = target.position;
			}

			// Still zero when no target position was ever recorded.
			if(lastPos == Vector3.zero){
				Destroy(gameObject);
			}

			Vector3 _lastPos = lastPos;
			_lastPos.y += 0.25f;

			transform.position = Vector3.MoveTowards (transform.position, _lastPos, Time.deltaTime * speed);

			if (Vector3.Distance (transform.position, _lastPos) < 0.1f) {
				if (target != null) {
					target.GetComponent<HealthComponent> ().addDamage (damage, false);
					if (target.GetComponent<AI> () != null) {
						target.GetComponent<AI> ().deactivatedTimer = freezeTime;
					}
				}
				Destroy (gameObject);
			}
		}
	}
}
