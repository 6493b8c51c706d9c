/*
 * Arcing projectile. It first flies to a waypoint halfway toward the target, raised to height 5.
 * It then homes on the target and, on arrival, spawns an explosion and damages every
 * HealthComponent within radius 1 before destroying itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class MortarProjectile : Projectile {

	public GameObject explosionPrefab;
	/// <summary>
	/// Arc peak; Vector3.zero marks it as reached or never set.
	/// </summary>
	private Vector3 fp = new Vector3();
	private Vector3 lp = new Vector3();

	void Start(){
		if (target != null) {
			fp = this.gameObject.transform.position + (target.position - this.gameObject.transform.position) * 0.5f;
			fp.y = 5.0f;
			lp = target.position;
		}
	}

	void Update () {

		// A zero waypoint means the peak was reached or there was no target at Start, so flight
		// goes straight for lp.
		if (fp != Vector3.zero) {
			transform.position = Vector3.MoveTowards (transform.position, fp, Time.deltaTime * speed);
			if (Vector3.Distance (transform.position, fp) < 0.1f) {
				fp = Vector3.zero;
			}
			return;
		}

		if (target != null) {
			lp = target.position;
		}

		// Aims 0.25 above the last known target spot, so the shell still lands there if the target
		// is gone.
		Vector3 _lp = lp;
		_lp.y += 0.25f;

		transform.position = Vector3.MoveTowards (transform.position, _lp, Time.deltaTime * speed);

		if (Vector3.Distance (transform.position, _lp) < 0.1f) {
			Instantiate (explosionPrefab, this.transform.position, Quaternion.Euler (-90, 0, 0));

			Collider[] cols = Physics.OverlapSphere(transform.position, 1.0f);

			for (int i = 0; i < cols.Length; i++) {
				if (cols [i].GetComponent<HealthComponent> () != null) {
					cols [i].GetComponent<HealthComponent> ().addDamage(damage, false);
				}
			}

			Destroy (gameObject);
		}
	}
}
