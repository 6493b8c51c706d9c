/*
 * Free-fly camera: dragging with the middle mouse button turns it, and the movement axes move it
 * along its view. Left Shift makes it five times faster and Left Control half as fast, while Q and
 * Y climb and sink at half the current speed. Every step uses a fixed 1/60 second instead of the
 * frame's real duration, so distance per frame is the same at any frame rate: moving forward at
 * normal speed goes about 0.167 units per frame.
 */
using UnityEngine;

public class FlyCamera : MonoBehaviour
{
    private const float cameraSensitivity = 90.0f;
    private const float climSpeed = 4.0f;
    private const float normalMoveSpeed = 10.0f;
    private const float slowMoveFactor = 0.5f;
    private const float fastMoveFactor = 5.0f;
    private const float targetDeltaTime = 1.0f / 60.0f;
    public float rotX = 0.0f;
    public float rotY = 0.0f;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Mouse2))
        {
            rotX += Input.GetAxis("Mouse X") * cameraSensitivity * FlyCamera.targetDeltaTime;
            rotY += Input.GetAxis("Mouse Y") * cameraSensitivity * FlyCamera.targetDeltaTime;
            // Limiting pitch to plus or minus 90 degrees stops the view from flipping over the
            // top.
            rotY = Mathf.Clamp(rotY, -90, 90);
        }
        // The rotation is rebuilt each frame from the stored angles, with yaw about world up and
        // then pitch in the yawed frame, so no roll builds up.
        transform.localRotation = Quaternion.AngleAxis(rotX, Vector3.up);
        transform.localRotation *= Quaternion.AngleAxis(rotY, Vector3.left);

        float moveSpeed = FlyCamera.normalMoveSpeed;

        if (Input.GetKey(KeyCode.LeftShift))
        {
            moveSpeed *= FlyCamera.fastMoveFactor;
        }
        else if (Input.GetKey(KeyCode.LeftControl))
        {
            moveSpeed *= FlyCamera.slowMoveFactor;
        }

        // GetAxisRaw gives -1, 0 or 1 from keys without smoothing, so movement starts and stops at
        // once.
        transform.position += transform.forward * moveSpeed * Input.GetAxisRaw("Vertical") * FlyCamera.targetDeltaTime;
        transform.position += transform.right * moveSpeed * Input.GetAxisRaw("Horizontal") * FlyCamera.targetDeltaTime;

        if (Input.GetKey(KeyCode.Q))
        {
            transform.position += transform.up * (moveSpeed * FlyCamera.slowMoveFactor) * FlyCamera.targetDeltaTime;
        }
        if (Input.GetKey(KeyCode.Y))
        {
            transform.position -= transform.up * (moveSpeed * FlyCamera.slowMoveFactor) * FlyCamera.targetDeltaTime;
        }
    }
}
