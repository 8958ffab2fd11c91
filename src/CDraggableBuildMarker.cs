using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The building ghost: contentTransform holds the preview, and buildings are placed where it
/// stands. It is dragged over the ground or moved by a tap on the CGridPlane, snapping to the
/// grid, and is blocked while a building or an obstacle is under the preview.
/// </summary>
public class CDraggableBuildMarker : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform contentTransform;
    public float gridSize = 1f;
    // Radius around the preview that must be free of buildings and obstacles.
    public float blockRadius = 0.4f;

    [HideInInspector]
    public bool isBlocked;
    [HideInInspector]
    public bool started;

    int groundLayerMask;
    int blockLayerMask;
    Vector3 dragOffset;

    void Awake()
    {
        // The ground under the marker is the CGridPlane, which is on the Clickable layer.
        groundLayerMask = LayerMask.GetMask("Clickable");
        blockLayerMask = LayerMask.GetMask("Building", "Obstacle");
    }

    void Update()
    {
        isBlocked = Physics.OverlapSphere(contentTransform.position, blockRadius, blockLayerMask).Length > 0;
    }

    void OnDisable()
    {
        // A marker hidden during a drag gets no end of it.
        started = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        started = true;
        Vector3 point;
        if (PointOnGround(eventData.position, out point))
        {
            // The marker keeps its offset from the point where it was taken.
            dragOffset = transform.position - point;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 point;
        if (PointOnGround(eventData.position, out point))
        {
            Vector3 pos = point + dragOffset;
            pos.y = transform.position.y;
            transform.position = pos;
            SnapToGrid();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        started = false;
    }

    public void SnapToGrid()
    {
        Vector3 pos = transform.position;
        pos.x = Mathf.Round(pos.x / gridSize) * gridSize;
        pos.z = Mathf.Round(pos.z / gridSize) * gridSize;
        transform.position = pos;
    }

    bool PointOnGround(Vector2 screenPoint, out Vector3 point)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        if (Physics.Raycast(ray, out hit, 250, groundLayerMask))
        {
            point = hit.point;
            return true;
        }
        point = Vector3.zero;
        return false;
    }
}
