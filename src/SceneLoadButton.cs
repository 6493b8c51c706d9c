/*
 * Loads the scene named by sceneName when this object's Button is clicked; the listener is
 * registered in Start.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class SceneLoadButton : MonoBehaviour {
	public string sceneName;

	void Start () {
		gameObject.GetComponent<Button> ().onClick.AddListener (new UnityAction (buttonClicked));
	}

	void buttonClicked(){
		SceneManager.LoadScene (sceneName);
	}
}
