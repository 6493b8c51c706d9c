/*
 * Opens the url field through Application.OpenURL whenever the Button on this object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class URLButton : MonoBehaviour {

    public string url;
    
	void Start () {
        GetComponent<Button>().onClick.AddListener(buttonClicked);
	}

    void buttonClicked() {
        Application.OpenURL(url);
    }
}
