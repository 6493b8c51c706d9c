using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script should be attached to the content object of the scroll rect
/// </summary>
public class BuildingListView : MonoBehaviour
{
    public GameObject itemPrefab;

    public BuildingData[] buildings;

    ScrollRect scrollRect;

    /// <summary>
    /// Lays the items out top to bottom with a 2-unit gap above each, then sizes the content to
    /// fit. With items 30 high: centres at -17 and -49, final currentY -66, content height 66.
    /// </summary>
    void Start()
    {
        scrollRect = gameObject.GetComponent<ScrollRect>();
        float currentY = -2; // Start 2 from top
        for (int i = 0; i < buildings.Length; i++)
        {
            GameObject build = Instantiate(itemPrefab);
            build.transform.SetParent(scrollRect.content.transform);
            build.GetComponent<RectTransform>().sizeDelta = itemPrefab.GetComponent<RectTransform>().sizeDelta;
            build.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(itemPrefab.GetComponent<RectTransform>().anchoredPosition.x, currentY - itemPrefab.GetComponent<RectTransform>().sizeDelta.y * 0.5f);

            build.GetComponent<BuildingItem>().Init(buildings[i]);

            build.transform.localScale = new Vector3(1, 1, 1); // For some reason when instantiating the scale is set to (0,0,0)

            currentY -= (build.GetComponent<RectTransform>().sizeDelta.y + 2);
        }

        scrollRect.content.sizeDelta = new Vector2(scrollRect.content.sizeDelta.x, Mathf.Abs(currentY));
        // Scrolls to the top so the first item is visible.
        scrollRect.verticalNormalizedPosition = 1;
    }
}
