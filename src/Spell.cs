/*
 * Spell that acts on its first collision. It spawns its particle effect, plays a sound and runs a
 * coroutine chosen by type. The coroutine freezes, burns or poisons units in range, or speeds up
 * every tower, then destroys the spell 3 seconds after the effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spell : MonoBehaviour {
	public int price;

	public float range;
	public SpellType type;

	public enum SpellType{
		Ice,
		Fire,
		Poison,
		Speed,
		Lightning
	}

	public GameObject particlePrefab;

	/// <summary>
	/// Set on the first collision so that later contacts do nothing.
	/// </summary>
	private bool deactivated = false;

	void OnCollisionEnter (Collision col) {
		if (deactivated) {
			return;
		}
		deactivated = true;

		Instantiate (particlePrefab, this.gameObject.transform.position, Quaternion.identity);

		StartCoroutine (attack ());
	}

	IEnumerator attack () {
		SoundManager.Play ("Spell", this.gameObject.transform.position, 1.0f, 15.0f);

		// Ice sets deactivatedTimer to 5 on every AI in range after half a second.
		if (type == SpellType.Ice) {
			yield return new WaitForSeconds (0.5f);

			Collider[] unitsInRange = Physics.OverlapSphere (this.gameObject.transform.position, range);
			for (int i = 0; i < unitsInRange.Length; i++) {
				if (unitsInRange [i].GetComponent<AI> () != null) {
					unitsInRange [i].GetComponent<AI> ().deactivatedTimer = 5.0f;
				}
			}
		} else if (type == SpellType.Fire) {
			yield return new WaitForSeconds (0.3f);

			Collider[] unitsInRange = Physics.OverlapSphere (this.gameObject.transform.position, range);
			for (int i = 0; i < unitsInRange.Length; i++) {
				if (unitsInRange [i].GetComponent<HealthComponent> () != null) {
					unitsInRange [i].GetComponent<HealthComponent> ().addDamage (100.0f, true);
				}
			}
		} else if (type == SpellType.Poison) {
			// Poison runs 100 ticks, 0.05 s apart, of 0.5 damage each: up to 50 damage over about
			// 5 seconds.
			for (int j = 0; j < 100; j++) {
				Collider[] unitsInRange = Physics.OverlapSphere (this.gameObject.transform.position, range);
				for (int i = 0; i < unitsInRange.Length; i++) {
					if (unitsInRange [i].GetComponent<HealthComponent> () != null) {
						unitsInRange [i].GetComponent<HealthComponent> ().addDamage (0.5f, true);
					}
				}
				yield return new WaitForSeconds (0.05f);
			}
		} else if (type == SpellType.Speed) {

			// Speed sets every tower's speedMultiplier to 2 and passes SuperInvoke a reset-to-1
			// delegate with 10. The per-iteration copy _tower is needed because a lambda capturing
			// the loop variable i would see its final value. The null check skips towers destroyed
			// before the delegate runs.
			List<Tower> towers = UnitManager.instance.Towers;

			for (int i = 0; i < towers.Count; i++) {
				towers [i].speedMultiplier = 2.0f;

				Tower _tower = towers [i];

				towers [i].SuperInvoke (delegate {

					if(_tower != null){
						_tower.speedMultiplier = 1.0f;
					}

				}, 10);
			}
			yield return new WaitForSeconds (7.0f);
		} else if (type == SpellType.Lightning) {
			// Same as Fire: 100 damage to each HealthComponent in range after 0.3 s.
			yield return new WaitForSeconds (0.3f);
			Collider[] unitsInRange = Physics.OverlapSphere (this.gameObject.transform.position, range);
			for (int i = 0; i < unitsInRange.Length; i++) {
				if (unitsInRange [i].GetComponent<HealthComponent> () != null) {
					unitsInRange [i].GetComponent<HealthComponent> ().addDamage (100.0f, true);
				}
			}
		}

		// Counted from the end of the effect, so Speed lasts 7 s and then 3 s more.
		Destroy (this.gameObject, 3);

		yield return null;
	}
}
