// Unity's OnMouseDown: a click that is not over the UI goes to the collider under the mouse.
using UnityEngine;
using UnityEngine.EventSystems;

namespace Start
{
    public static class Pointer
    {
        public static void SendMouseDown()
        {
            if (!Input.GetMouseButtonDown(0) || !Camera.main)
            {
                return;
            }
            if (EventSystem.current && EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out RaycastHit hit, 1000f, ~(1 << LayerMask.NameToLayer("Ignore Raycast"))))
            {
                hit.collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
