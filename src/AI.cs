/*
 * Moves a unit along its waypoint list by setting its rigidbody velocity on the horizontal plane
 * each frame, and turns it toward the current waypoint. While deactivatedTimer is positive,
 * movement and the animator are paused until the timer runs out.
 */
using UnityEngine;

public class AI : MonoBehaviour
{
    public float speed = 50;
    public int damage = 1;
    public int coins = 1;

    public float rotationSpeed = 5;

    /// <summary>
    /// The unit heads for wayPoints[wayPointIndex]; the array must contain at least one point
    /// before Update runs.
    /// </summary>
    [HideInInspector] public Vector3[] wayPoints;

    int wayPointIndex;

    Rigidbody rb;

    [HideInInspector] public float deactivatedTimer;
    [HideInInspector] public float movementMultiplier = 1f;

    Animator an;

    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        an = gameObject.GetComponent<Animator>();
    }

    void Update()
    {
        if (deactivatedTimer > 0)
        {
            deactivatedTimer -= Time.deltaTime;

            if (an.isActiveAndEnabled)
                an.enabled = false;
            if (deactivatedTimer <= 0)
                an.enabled = true;

            // The unit skips steering and waypoint checks while the timer runs.
            return;
        }

        Vector3 currentPos = gameObject.transform.position;
        Vector3 movementVector = Mathp.NormalizeVector3(wayPoints[wayPointIndex] - currentPos) * Time.deltaTime * speed * movementMultiplier;
        // Zeroing y keeps the unit moving flat even when a waypoint sits higher or lower.
        movementVector.y = 0;
        rb.velocity = movementVector;

        // Turning is skipped when the unit is already on the waypoint, because a zero look
        // direction gives no usable rotation.
        if (!Mathp.CompareVector3(wayPoints[wayPointIndex] - currentPos, zero))
            gameObject.transform.rotation =
                Quaternion.Euler(0, Mathp.LerpAngleUnclamped(gameObject.transform.rotation.eulerAngles.y,
                    Quaternion.LookRotation(wayPoints[wayPointIndex] - currentPos).eulerAngles.y,
                    Time.deltaTime * rotationSpeed), 0);

        // The unit moves on once it is within 0.1 units of a waypoint. It never moves past the
        // last one, so it keeps steering toward that final point.
        if (Vector3.Distance(currentPos, wayPoints[wayPointIndex]) < 0.1f && wayPointIndex < wayPoints.Length - 1)
        {
            wayPointIndex++;
        }
    }

    static Vector3 zero = Vector3.zero;
}
