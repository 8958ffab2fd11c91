/*
 * Animates a showcase object. interp swings between 0 and 1 at speedL per second and drives three
 * things: a slide between two points offset from the object's position, a spin about the up axis,
 * and a scale from 0.8 to 1.3. onlyScale turns off the slide and spin; onlyRotate turns off the
 * scaling.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemShowcaseRotation : MonoBehaviour
{
    public float speedR = 15f;
    public float speedL = 1f;
    public Vector3 pointA;
    public Vector3 pointB;
    private Vector3 pointA_;
    private Vector3 pointB_;
    public bool onlyScale;
    public bool onlyRotate;
    public GameObject objectForRotation;
    private float interp;
    private bool upDown;

    // Use this for initialization
    void Start()
    {
        if (objectForRotation != null)
        {
            // Endpoints are offsets from the object's current position, recomputed at Start and on
            // each enable.
            pointA_ = pointA + objectForRotation.transform.position;
            pointB_ = pointB + objectForRotation.transform.position;
        }
    }

    void OnEnable()
    {
        if (objectForRotation != null)
        {
            pointA_ = pointA + objectForRotation.transform.position;
            pointB_ = pointB + objectForRotation.transform.position;
        }
    }

    void FixedUpdate()
    {
        if (objectForRotation != null)
        {
            if (!upDown)
            {
                interp = interp + speedL * Time.deltaTime;
            }
            else interp = interp - speedL * Time.deltaTime;

            // Direction flips only after interp has crossed a bound, so it can pass 0 or 1 by up
            // to one step.
            if (interp > 1)
            {
                upDown = true;
            }

            if (interp < 0)
            {
                upDown = false;
            }

            if (!onlyScale)
            {
                objectForRotation.transform.Rotate(Vector3.up * (speedR * Time.deltaTime));
                objectForRotation.transform.position = Vector3.Lerp(pointA_, pointB_, interp);
            }

            if (!onlyRotate)
            {
                // Example: interp 0.5 gives a uniform scale of 1.05.
                objectForRotation.transform.localScale = new Vector3(0.8f + interp / 2, 0.8f + interp / 2, 0.8f + interp / 2);
            }
        }
    }
}
