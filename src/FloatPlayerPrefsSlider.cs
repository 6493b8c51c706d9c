/*
 * Keeps a Slider, a PlayerPrefs float and a static Settings field, found by name through
 * reflection, in step. At start a stored value is loaded into the slider and the field, and
 * otherwise the slider's current value is stored. Each later change writes both.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;
using UnityEngine.Events;

[RequireComponent(typeof(Slider))]
public class FloatPlayerPrefsSlider : MonoBehaviour
{

    public string playerPrefsValue;
    public string settingsVariableName;

    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<Slider>().onValueChanged.AddListener(sliderValueChanged);

        if (!PlayerPrefs.HasKey(playerPrefsValue))
        {
            PlayerPrefs.SetFloat(playerPrefsValue, gameObject.GetComponent<Slider>().value);
        }
        else
        {
            gameObject.GetComponent<Slider>().value = PlayerPrefs.GetFloat(playerPrefsValue);
            // GetField with a name only finds public fields, and a null target means the field
            // must be static.
            typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Slider>().value);
        }

    }

    void sliderValueChanged(float value)
    {
        PlayerPrefs.SetFloat(playerPrefsValue, value);
        typeof(Settings).GetField(settingsVariableName).SetValue(null, gameObject.GetComponent<Slider>().value);
    }

}
