/*
 * Inspector-set viewport and image widths, a scroll image and hours per day, with a SetTime method
 * taking a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDayTimeImageScroller : MonoBehaviour
{
    public float widthViewPort;
    public float widthScrollImage;
    public RectTransform scrollImage;
    public float hoursInDay = 24.0f;

    public void SetTime(float time)
    {
    }
}
