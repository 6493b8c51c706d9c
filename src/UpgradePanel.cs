/*
 * A floating panel for one tower that shows its name and level, stat comparisons and the upgrade
 * price, and offers delete and upgrade buttons. Init fills the name and wires delete, then calls
 * back through Tower.CompareUpgrade into Compare, which appends the level text and wires the
 * upgrade button. Update keeps the panel next to the tower on screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UpgradePanel : MonoBehaviour {

    public Text objectText;
    public Button deleteButton;

    public UpgradeComparePanel[] panels;
    public Text priceText;
    public Button upgradeButton;

    Tower targetTower;

    public void Init(Tower t) {
        // The name is set here because Compare appends to this text; without this reset, the level
        // suffixes would pile up each time the panel is reused.
        objectText.text = t.displayName;
        // Removing listeners first stops handlers from earlier towers from firing too when this
        // panel is reused.
        deleteButton.onClick.RemoveAllListeners();
        deleteButton.onClick.AddListener(() =>
        {
            UnitManager.instance.removeTower(t);
            Destroy(t.gameObject);
            gameObject.SetActive(false);
        });
        t.CompareUpgrade(this);
    }
	
	void Update () {
	    if (targetTower != null) {

            // The screen point is divided by the root canvas scale to convert pixels to canvas
            // units, then shifted right by half the panel width.
            var pos = Camera.main.WorldToScreenPoint(targetTower.transform.position)/gameObject.transform.root.GetComponent<RectTransform>().localScale.x;
            pos.x += gameObject.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
            gameObject.GetComponent<RectTransform>().anchoredPosition = pos;
        }
	}

    public void Compare(List<CompareValue> values, int price,Tower target,int level, int maxLevel) {
        objectText.text += "(Level " + level + "/" + maxLevel + ")";
        targetTower = target;
        priceText.text = price.ToString();
        upgradeButton.onClick.RemoveAllListeners();
        // The price is captured when the panel is filled, so the click charges the cost shown, not
        // the cost of a later level.
        upgradeButton.onClick.AddListener(() =>
        {
            if (price > Coins.coins)
            {
                HUD.instance.showMessage("You don't have enough money to pay for this", 3);
            }
            else if (!target.UpgradeAvailable())
            {
                HUD.instance.showMessage("This tower can't be upgraded!", 3);
            }
            else
            {
                // Coins are taken before Upgrade, and the panel is then shown again for the tower
                // so it shows the new level.
                Coins.coins -= price;
                target.Upgrade();
                HUD.instance.showUpgradePanel(target);
            }
            
        });
        // Rows without a value stay hidden, and values beyond the number of rows are not shown.
        for (int i = 0; i < panels.Length; i++) {
            panels[i].gameObject.SetActive(false);
            if (i < values.Count) {
                panels[i].gameObject.SetActive(true);
                panels[i].CompareUpgradeValues(values[i]);
            }
        }
    }

    /// <summary>
    /// name and v1/v2 are the display strings; value1, value2 and maxValue are the numbers used for
    /// the bars and the icon.
    /// </summary>
    public class CompareValue {
        public string name;
        public string v1;
        public string v2;
        public float value1;
        public float value2;
        public float maxValue;
        public CompareValue(string name, string v1,string v2,float value1, float value2, float maxValue) {
            this.name = name;
            this.v1 = v1;
            this.v2 = v2;
            this.value1 = value1;
            this.value2 = value2;
            this.maxValue = maxValue;
        }
        public CompareValue() { }
    }
}
