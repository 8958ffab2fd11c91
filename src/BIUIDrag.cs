/*
 * Shared drag cell that holds one copied item during drag-and-drop, follows the mouse, and plays
 * take and put sounds. StoreItem records the item and its source container. MoveItemBack returns
 * the stored item to that container, and Clear or ClearItem empty it. Awake deactivates the
 * object, so Update runs only while a drag shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class BIUIDrag : MonoBehaviour {

    public Image dragImage;

    /// <summary>
    /// Created once in Awake and then reused; it receives copies through CopyValuesFrom.
    /// </summary>
    BIItem itemStored;

    RectTransform rect;

    [HideInInspector]
    public BIUIItemContainer containerFrom;

    [FMODUnity.EventRef]
    public string FMODEvent_pl_take_item;
    [FMODUnity.EventRef]
    public string FMODEvent_pl_put_item;
    FMOD.Studio.EventInstance FMODEventInstance_pl_take_item;
    FMOD.Studio.EventInstance FMODEventInstance_pl_put_item;

    /// <summary>
    /// Offset in screen units; mouse at (100, 200) with shift 32 places the image at (132, 168).
    /// </summary>
    public int shift = 32;

    void Awake()
    {
        itemStored = new BIItem();
        rect = dragImage.GetComponent<RectTransform>();
        FMODEventInstance_pl_put_item = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_pl_put_item);
        FMODEventInstance_pl_take_item = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_pl_take_item);
        gameObject.SetActive(false);
    }

    public void MoveItemBack()
    {
        // Puts the stored item back into the source container; the stored item's count drops to
        // whatever did not fit.
        if (containerFrom)
        {
            containerFrom.itemContainer.PutItem(itemStored);
        }
    }

    public void StoreItem(BIItem item, BIUIItemContainer from)
    {
        // Null items and id 0 are ignored, keeping the previous item and source container.
        if (item == null || item.id == 0) return;
        containerFrom = from;
        itemStored.CopyValuesFrom(item);
        dragImage.sprite = item.cellSprite;
        FMODEventInstance_pl_take_item.start();
    }

    public void Clear()
    {
        // Forgets the source container as well, so a later MoveItemBack does nothing until
        // StoreItem runs again.
        containerFrom = null;
        itemStored.Clear();
        FMODEventInstance_pl_put_item.start();
    }

    public BIItem GetItem()
    {
        return itemStored;
    }

    public void Update()
    {
        MoveToMouse();
    }

    public void MoveToMouse()
    {
        rect.transform.position = new Vector3(Input.mousePosition.x + shift, Input.mousePosition.y - shift, 0);
    }

    public void ClearItem()
    {
        // Unlike Clear, keeps containerFrom.
        itemStored.Clear();
        FMODEventInstance_pl_put_item.start();
    }
}
