/*
 * Shows a scene-wide Tooltip while the pointer is over this UI element: entering sends the text,
 * the position mode and this element's RectTransform, and exiting hides it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TextTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	[TextArea(5,5)]
	public string text;
	public TooltipPosition position;
	public float width;
	
	private Tooltip tooltip;




	
	public enum TooltipPosition
	{
		Free,
		Top,
		Right,
		Left,
		Down
	}


	void Start ()
	{
		// Looked up once; both pointer handlers use this reference.
		tooltip = FindObjectOfType<Tooltip>();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		tooltip.setText(text);
		tooltip.setTooltipPosition(position, gameObject.GetComponent<RectTransform>());
		// A width of zero means no custom width is sent.
		if (width != 0)
		{
			tooltip.setCustomWidth(width);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		tooltip.hideTooltip();
	}
	
}
