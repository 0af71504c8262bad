/*
 * Records an object's starting world position and rotation in Awake so ResetPosition can put it
 * back there.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
    public Vector3 orgPos = Vector3.zero;
    public Quaternion orgRot = Quaternion.identity;

    private void Awake()
    {
        this.orgPos = this.transform.position;
        this.orgRot = this.transform.rotation;
    }

    public void ResetPosition()
    {
        this.transform.position = this.orgPos;
        this.transform.rotation = this.orgRot;
    }
}
