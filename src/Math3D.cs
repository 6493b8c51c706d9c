/*
 * Gives the launch velocity that carries a body from start to target in the given time under
 * Physics.gravity. Vertically y = vy·t − ½·g·t², so vy = y/t + ½·g·t. Example: a target 10 units
 * away at the same height, reached in 1 second with g = 9.81, gives a horizontal speed of 10 and
 * vy ≈ 4.9. The time must be positive.
 */
using UnityEngine;

public static class Math3D
{

    public static Vector3 trajectoryVelocity(Vector3 start, Vector3 target, float time)
    {

        Vector3 direction = target - start;

        Vector3 distanceXZ = new Vector3(direction.x, 0, direction.z);

        float distanceY = direction.y;
        float distanceXZMagnitude = distanceXZ.magnitude;

        float velocityY = distanceY / time + 0.5f * Physics.gravity.magnitude * time;
        float velocityXZ = distanceXZMagnitude / time;

        Vector3 velocity = distanceXZ.normalized;
        velocity *= velocityXZ;
        velocity.y = velocityY;

        return velocity;

    }



}
