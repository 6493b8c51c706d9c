/*
 * Pressing F4 starts a coroutine that saves a PNG screenshot named from the current date and time.
 * The cursor is hidden during capture and restored afterwards only if it was visible.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotController : MonoBehaviour
{
    private void Update ()
    {
		if (Input.GetKeyDown (KeyCode.F4)) {
			StartCoroutine (captureScreenshot ());
		}
    }

    IEnumerator captureScreenshot() {
        string fileName = System.DateTime.Now.ToShortDateString() + System.DateTime.Now.ToLongTimeString();
		// Colons and slashes are removed so the date-time text forms a usable file name.
		fileName = fileName.Replace(":", string.Empty).Replace("/", string.Empty);
		fileName += ".png";

        {
            yield return null;
        }

		bool cursorWasVisible = Cursor.visible;

		Cursor.visible = false;

		// The cursor was hidden a frame earlier and the capture waits for frame end.
		yield return new WaitForEndOfFrame ();

		string finalPath = "Screenshot_" + fileName;

		Application.CaptureScreenshot (finalPath);

		if (cursorWasVisible) {
			Cursor.visible = true;
		}
    }

}
