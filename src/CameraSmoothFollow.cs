/*
 * Each physics step, moves the camera toward the target plus one of two offsets, chosen by isHigh.
 */
using UnityEngine;

public class CameraSmoothFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 shiftNormal;
    public Vector3 shiftHigh;
    public bool isHigh;
    public float lerpTimer = 0.1f;

    void FixedUpdate()
    {
        if (target)
        {
            if (isHigh)
            {
                // lerpTimer is a fixed fraction, not a time: SmoothStep of 0.1 is 0.028, so each
                // step covers about 2.8% of the remaining gap.
                transform.position = Vector3.Lerp(transform.position, target.position + shiftHigh, Mathf.SmoothStep(0f, 1f, lerpTimer));
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, target.position + shiftNormal, Mathf.SmoothStep(0f, 1f, lerpTimer));
            }
        }
    }

}
