// Stand-in for A* Pathfinding's AIFollow: turns toward its target and drives straight at it.
using UnityEngine;

public class AIFollow : MonoBehaviour
{
    public Transform target;
    public bool canMove = true;
    public bool canSearch = true;
    public float speed = 10f;
    public float turningSpeed = 5f;

    /// <summary>Within this distance of the target the follower stops.</summary>
    const float StopDistance = 3f;

    void FixedUpdate()
    {
        if (!canMove || target == null) return;

        Vector3 dir = target.position - transform.position;
        dir.y = 0f;
        float distance = dir.magnitude;
        if (distance <= StopDistance) return;
        dir /= distance;

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir),
            Mathf.Clamp01(turningSpeed * Time.deltaTime));

        float step = Mathf.Min(speed * Time.deltaTime, distance - StopDistance);
        Vector3 next = transform.position + dir * step;
        Rigidbody body = GetComponent<Rigidbody>();
        if (body != null) body.MovePosition(next);
        else transform.position = next;
    }
}
