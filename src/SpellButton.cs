/*
 * Spell shop button whose label shows the prefab's Spell price. On a click, if the coins cover
 * that price, it hands the prefab to the main camera's CameraController with a long-lived hint;
 * otherwise it shows a not-enough-coins message.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellButton : MonoBehaviour {

	public GameObject prefab;

	void Start () {
		gameObject.GetComponent<Button> ().onClick.AddListener (delegate {
			if(Coins.coins >= prefab.GetComponent<Spell>().price){
				Camera.main.GetComponent<CameraController>().prepareSpell(prefab);
				HUD.instance.showMessage("Click somewhere on the ground to drop a spell", 1000);
			}else{
				HUD.instance.showMessage("You don't have enough coins to buy this spell", 2.0f);
			}
		});
		gameObject.GetComponentInChildren<Text> ().text = prefab.GetComponent<Spell> ().price.ToString ();
	}
}
