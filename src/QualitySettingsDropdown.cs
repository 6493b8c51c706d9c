/*
 * Fills the attached Dropdown with the quality level names in level order and selects the current
 * level. The listener then uses the dropdown value directly as the level to apply.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Dropdown))]
public class QualitySettingsDropdown : MonoBehaviour {
	private Dropdown dropdown;

	void Awake () {
		dropdown = gameObject.GetComponent<Dropdown> ();
		List<global::UnityEngine.UI.Dropdown.OptionData> tmpDropdownRes = new List<Dropdown.OptionData> ();

		for (int i = 0; i < QualitySettings.names.Length; i++) {
			tmpDropdownRes.Add (new Dropdown.OptionData(QualitySettings.names [i]));
		}

		dropdown.options = (tmpDropdownRes);
		// Set before the listener is added, so this initial selection does not reapply the level.
		dropdown.value = QualitySettings.GetQualityLevel ();
		dropdown.onValueChanged.AddListener (delegate(int a){
			QualitySettings.SetQualityLevel (dropdown.value);
		});
	}
}
