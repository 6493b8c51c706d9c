/*
 * Mirrors the attached Slider's value into a Text, either as a whole percent (0.456 shows 46%) or
 * rounded to two decimals. Start shows the initial value at once, then each change updates it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
public class SliderValueToText : MonoBehaviour {
	
	public Text displayText;

	public bool modifyToPercent;
	
	// Use this for initialization
	void Start () {
		gameObject.GetComponent<Slider> ().onValueChanged.AddListener (new UnityAction<float> (ValueChanged));
		ValueChanged (gameObject.GetComponent<Slider>().value) ;
	}
	
	void ValueChanged(float value){
		if (displayText != null) {
			if (modifyToPercent) {
				displayText.text = (System.Math.Round (value * 100.0f, 0)).ToString () + "%";
			} else {
				displayText.text = (System.Math.Round (value, 2)).ToString ();
			}
		}
	}
}
