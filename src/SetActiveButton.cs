/*
 * Each click toggles this button's panel and hides the panels of every other SetActiveButton in
 * the scene, so only this one can stay open. Disabling the button also hides its panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class SetActiveButton : MonoBehaviour {
	public GameObject panel;
	// Use this for initialization
	void Awake () {
		gameObject.GetComponent<Button> ().onClick.AddListener (delegate {
			if(panel != null){
				panel.SetActive(!panel.activeInHierarchy);
				foreach(SetActiveButton setActiveButton in GameObject.FindObjectsOfType<SetActiveButton>()){
					if(setActiveButton.gameObject != this.gameObject){
						if(setActiveButton.panel != null){
							setActiveButton.panel.SetActive(false);
						}
					}
				}
			}
		});
	}

	void OnDisable(){
		if(panel != null){
			panel.SetActive(false);
		}
	}
}
