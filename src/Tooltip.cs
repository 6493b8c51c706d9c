/*
 * UI tooltip that either follows the mouse or docks beside a target rect. setText,
 * setTooltipPosition and setCustomWidth each call Update directly, so the layout is current in the
 * same frame. hideTooltip makes the background transparent, hides the text and resets to free
 * placement with width 200. Each Update maps the mouse into canvas units, then sizes and places
 * the tooltip for the current mode, clamping it to the canvas only in free mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour {
	
	public Text childText;

	private TextTooltip.TooltipPosition position = TextTooltip.TooltipPosition.Free;

	private RectTransform targetObject;
	private Transform originalParent;

	private GameObject canvas;

	private RectTransform rt;

	/// <summary>
	/// Restored by setText; hideTooltip sets the background alpha to 0 instead.
	/// </summary>
	private Color32 defaultColor = new Color32(60, 60, 60, 100);

	/// <summary>
	/// Width limit for free-mode text; setCustomWidth and hideTooltip keep it at 200 or more.
	/// </summary>
	private float customWidth = 200;

	void Start(){
		originalParent = gameObject.transform.parent;

		hideTooltip ();
		// The Canvas must be on the root of this object's hierarchy.
		canvas = gameObject.transform.root.GetComponent<Canvas> ().gameObject;

		rt = gameObject.GetComponent<RectTransform> ();
	}

	void Update () {

		Vector3 mp = new Vector3 ();

		// Offsets by the canvas position, then divides by its x scale; at scale 0.5 a 100-pixel
		// offset becomes 200 canvas units.
		mp = Input.mousePosition - canvas.GetComponent<RectTransform> ().localPosition;
		mp = new Vector3(mp.x, mp.y, mp.z) / canvas.GetComponent<RectTransform> ().localScale.x;

		switch (position) {
		case TextTooltip.TooltipPosition.Free:

			// Returning to the original parent undoes any re-parenting done by a docked mode.
			gameObject.transform.SetParent (originalParent);

			rt.sizeDelta = preferedSize ();

			float h = rt.sizeDelta.y;

			// With a centred pivot and height 100, the centre sits 55 below the cursor, so the top
			// edge is 5 below it.
			rt.localPosition = new Vector3 (mp.x, mp.y - h / 2 * 1.1f, -1);

			break;

		case TextTooltip.TooltipPosition.Top:

			// Docked modes join the target's parent so that both local positions share a space.
			// For a target 40 high at y 0 and a tooltip 30 high, the centre goes to 0 + 15 + 20 =
			// 35, so the edges touch.
			gameObject.transform.SetParent (targetObject.parent);

			// set proper size
			rt.sizeDelta = new Vector2 (targetObject.sizeDelta.x, childText.preferredHeight);
			// set proper position
			rt.localPosition = new Vector2 (targetObject.localPosition.x, targetObject.localPosition.y + rt.sizeDelta.y * 0.5f + targetObject.sizeDelta.y * 0.5f);

			break;

		// Right and Left take the text's preferred width and the target's height, offset by half
		// of each width.
		case TextTooltip.TooltipPosition.Right:

			gameObject.transform.SetParent (targetObject.parent);

			// set proper size
			rt.sizeDelta = new Vector2 (childText.preferredWidth, targetObject.sizeDelta.y);
			// set proper position
			rt.localPosition = new Vector2 (targetObject.localPosition.x + rt.sizeDelta.x * 0.5f + targetObject.sizeDelta.x * 0.5f, targetObject.localPosition.y);

			break;

		case TextTooltip.TooltipPosition.Left:

			gameObject.transform.SetParent (targetObject.parent);

			// set proper size
			rt.sizeDelta = new Vector2 (childText.preferredWidth, targetObject.sizeDelta.y);
			// set proper position
			rt.localPosition = new Vector2 (targetObject.localPosition.x - rt.sizeDelta.x * 0.5f - targetObject.sizeDelta.x * 0.5f, targetObject.localPosition.y);

			break;

		case TextTooltip.TooltipPosition.Down:

			gameObject.transform.SetParent (targetObject.parent);

			// set proper size
			rt.sizeDelta = new Vector2 (targetObject.sizeDelta.x, childText.preferredHeight);
			// set proper position
			rt.localPosition = new Vector2 (targetObject.localPosition.x, targetObject.localPosition.y - rt.sizeDelta.y * 0.5f - targetObject.sizeDelta.y * 0.5f);

			break;
		}

		// clamp tooltip to canvas edges
		if (position == TextTooltip.TooltipPosition.Free) {
			// rect.min and rect.max are relative to the pivot, so subtracting them turns the
			// canvas edges into limits on the tooltip's pivot position.
			Vector3 _pos = rt.localPosition;
			_pos.x = Mathf.Clamp (rt.localPosition.x, canvas.GetComponent<RectTransform> ().rect.min.x - rt.rect.min.x, canvas.GetComponent<RectTransform> ().rect.max.x - rt.rect.max.x);
			_pos.y = Mathf.Clamp (rt.localPosition.y, canvas.GetComponent<RectTransform> ().rect.min.y - rt.rect.min.y, canvas.GetComponent<RectTransform> ().rect.max.y - rt.rect.max.y);

			rt.localPosition = _pos;
		}
	}

	/// <summary>
	/// Width starts at 250, or at customWidth when that exceeds 200, and drops to the text's
	/// preferred width when that is under customWidth. Height always follows the text. With
	/// customWidth 200, text 300 wide gives 250 and text 150 wide gives 150.
	/// </summary>
	Vector2 preferedSize(){
		Vector2 size = new Vector2(250, 200);
		if(customWidth > 200){
			size = new Vector2(customWidth, 200);
		}
			
		if(childText.preferredWidth < customWidth){
			size.x = childText.preferredWidth;
		}

		size.y = childText.preferredHeight;

		return size;
	}

	public void setText(string text){

		gameObject.GetComponent<Image>().color = defaultColor;

		childText.gameObject.SetActive (true);
		childText.text = text;
		Update ();
	}

	public void setTooltipPosition(TextTooltip.TooltipPosition position, RectTransform targetObject){

		this.position = position;
		this.targetObject = targetObject;
		Update ();
	}

	public void setCustomWidth(float width){
		customWidth = width;
		// Requested widths under 200 are raised to 200.
		if(width < 200){
			customWidth = 200;
		}
		Update ();
	}
		
	public void hideTooltip(){
		gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);

		position = TextTooltip.TooltipPosition.Free;

		childText.gameObject.SetActive (false);
		customWidth = 200;
	}
}
