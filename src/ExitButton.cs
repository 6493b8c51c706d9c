/*
 * Quits the application when this object's Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExitButton : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(()=> 
        {
            Application.Quit();
        });
    }

}
