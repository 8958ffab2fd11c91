using UnityEngine;

/// <summary>
/// A button in the world: a tap on it sends ClickReporter with this object's name to reportTo.
/// It needs a collider on the Clickable layer, as the other world objects that react to taps.
/// </summary>
public class CClickReporter : MonoBehaviour
{
    public GameObject reportTo;

    // ZPlayerInteraction sends this on a world tap (with the hit point) and from the pick button
    // (without one); the point is not needed.
    void MouseClick()
    {
        reportTo.SendMessage("ClickReporter", name);
    }
}
