/*
 * Turns a click on the minimap into a point local to this RectTransform, then uses SendMessage to
 * pass it by name to reportFunction on reportObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Processing user input on minimap.
/// </summary>
public class MapClick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public GameObject reportObject;
    public string reportFunction;

    /// <summary>
    /// This stays empty but is needed, because Unity's event system sends pointer-up events only to
    /// objects that also handle pointer-down.
    /// </summary>
    public void OnPointerDown(PointerEventData ped) { }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.dragging)
            return;

        Vector2 localCursor;
        if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localCursor))
            return;
        reportObject.SendMessage(reportFunction, localCursor);
    }
}
