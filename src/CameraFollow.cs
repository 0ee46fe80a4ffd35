/*
 * Camera that eases toward its target plus offset on each physics step, and can restore the
 * target, rotation and offset it had at start.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public Vector3 originOffset;
    public Quaternion originRotation;
    public float smoothSpeed = 0.125f;
    public Transform originTarget;

    void Start()
    {
        originOffset = offset;
        originRotation = transform.rotation;
    }


    void FixedUpdate()
    {
        Vector3 desiredPosition = target.position + offset;
        // At 0.125, each step covers an eighth of the remaining gap.
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);
        transform.position = smoothedPosition;
    }

    public void ResetPos() {
        target = originTarget;
        transform.rotation = originRotation;
        offset = originOffset;
    }
}
