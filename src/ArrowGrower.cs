using UnityEngine;

/// <summary>
/// The charge arrow shown while aiming. growCurrent grows from growScaleFrom to growScaleTo and
/// scales the arrow; ZPlayerInteraction reads it as the attack's charge.
/// </summary>
public class ArrowGrower : MonoBehaviour
{
    public float growScaleFrom = 0f;
    public float growScaleTo = 1f;
    // Scale gained per second.
    public float growSpeed = 1f;

    [HideInInspector]
    public float growCurrent;
    [HideInInspector]
    public bool growImmidiate;

    Vector3 baseScale;

    void Awake()
    {
        baseScale = transform.localScale;
    }

    // The charge starts over when the arrow is shown. It is kept when the arrow is hidden, since
    // a swing reads it 0.5 s after the release that hides the arrow.
    void OnEnable()
    {
        growCurrent = growScaleFrom;
        transform.localScale = baseScale * growCurrent;
    }

    void Update()
    {
        if (growImmidiate)
        {
            growCurrent = growScaleTo;
        }
        else
        {
            growCurrent = Mathf.MoveTowards(growCurrent, growScaleTo, growSpeed * Time.deltaTime);
        }
        transform.localScale = baseScale * growCurrent;
    }
}
