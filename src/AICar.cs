using UnityEngine;

/// <summary>
/// Traffic car that drives the points of its path in order at its speed, looping to the first; a
/// blast wrecks it for the rest of the run.
/// </summary>
public class AICar : Vehicle
{
    public SWS.PathManager path;
    public int StartWaypoint;

    private Vector3[] points;
    private int nextWaypoint;
    private bool damaged;

    /// <summary>
    /// Puts the car on its path at StartWaypoint, facing the next point.
    /// </summary>
    public void SetPath()
    {
        this.points = this.path.GetPathPoints(false);
        this.nextWaypoint = (this.StartWaypoint + 1) % this.points.Length;
        this.transform.position = this.points[this.StartWaypoint];
        this.transform.LookAt(this.points[this.nextWaypoint]);
    }

    public override void OnStart()
    {
        base.OnStart();
        this.realSpeed = this.speed;
    }

    private void FixedUpdate()
    {
        if (!this.isStarted || this.damaged) return;

        Vector3 toTarget = this.points[this.nextWaypoint] - this.transform.position;
        float step = this.realSpeed * Time.fixedDeltaTime;
        if (toTarget.magnitude <= step)
        {
            this.transform.position = this.points[this.nextWaypoint];
            this.nextWaypoint = (this.nextWaypoint + 1) % this.points.Length;
        }
        else
        {
            this.transform.position += toTarget.normalized * step;
        }

        Vector3 lookDir = this.points[this.nextWaypoint] - this.transform.position;
        if (lookDir != Vector3.zero)
        {
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, Quaternion.LookRotation(lookDir), this.rotationSpeed * Time.fixedDeltaTime);
        }
    }

    public void Damaged()
    {
        if (this.damaged) return;

        this.damaged = true;
        OnGameOver();

        GameObject prefab = Resources.Load("Prefab/Effect/FX_Smoke") as GameObject;
        prefab = Instantiate(prefab) as GameObject;
        prefab.transform.parent = this.transform;
        prefab.transform.localPosition = Vector3.zero + Vector3.up * 2f;
        prefab.transform.localRotation = Quaternion.identity;
    }
}
