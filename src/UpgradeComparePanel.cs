/*
 * Fills one row of the upgrade panel from a CompareValue: label, the two value texts, two fill
 * bars and an icon showing the direction of the change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeComparePanel : MonoBehaviour {

    public Text compareValueText;
    public Text value1Text;
    public Text value2Text;
    public Image value1Progressbar;
    public Image value2Progressbar;
    public Image compareIcon;

    public Sprite largerSprite;
    public Sprite smallerSprite;
    public Sprite equalSprite;
   
    public void CompareUpgradeValues(UpgradePanel.CompareValue value) {
        compareValueText.text = value.name;
        value1Text.text = value.v1;
        value2Text.text = value.v2;
        // When the value does not drop, each bar is its value's share of the final level's value;
        // for example, damage 10→15 with a maximum of 30 fills 0.33 and 0.5.
        if (value.value1 <= value.value2)
        {
            value1Progressbar.fillAmount = value.value1 / value.maxValue;
            value2Progressbar.fillAmount = value.value2 / value.maxValue;
        }
        else
        {
            value1Progressbar.fillAmount = value.maxValue / value.value1;
            value2Progressbar.fillAmount = value.maxValue / value.value2;
        }

        // The icon compares the next level's value against the current one and uses exact float
        // equality, so equal stats show equalSprite.
        if (value.value1 == value.value2)
        {
            compareIcon.sprite = equalSprite;

        }
        else if (value.value2 > value.value1)
        {
            compareIcon.sprite = largerSprite;
        }
        else
        {
            compareIcon.sprite = smallerSprite;
        }
    }
}
