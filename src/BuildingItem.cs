using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is attached to one building item in the list
/// The prefab of this will be instantiated for each building
/// </summary>
public class BuildingItem : MonoBehaviour
{
    public Text nameText;
    public Text priceText;

    public Button placeButton;

    /// <summary>
    /// Call once per item; every call adds another click listener.
    /// </summary>
    public void Init(BuildingData data)
    {
        nameText.text = data.name;
        priceText.text = data.prefab.GetComponent<Tower>().buildingCost.ToString();

        placeButton.onClick.AddListener(() =>
        {
            // Clicking starts the placement preview and closes the building panel; the HUD lookup
            // is wrapped so a missing HUD does not stop the preview.
            FindObjectOfType<CameraController>().prepareBuildingPreview(data.prefab);
            try
            {
                FindObjectOfType<HUD>().buildingPanel.SetActive(false);
            }
            catch { }
        });
    }
}
