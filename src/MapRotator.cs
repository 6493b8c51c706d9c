using UnityEngine;

public class MapRotator : MonoBehaviour
{
    // Update is called once per frame

    void Update()
    {
        // Turns the object 5 degrees per second around its Y axis.
        gameObject.transform.Rotate(0, Time.deltaTime * 5, 0);
    }
}
