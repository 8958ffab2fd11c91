/*
 * One grid cell in an inventory view: it shows an item's sprite, stack count, durability bar and
 * selection state, and drives drag-and-drop through a shared drag cell. BeginDrag takes the cell's
 * item out of the container into the drag cell. Drop, called on the target cell, merges, swaps or
 * places the dragged item and sends leftovers back to the source container. EndDrag, called on the
 * source cell, returns whatever the drag cell still holds into the source container. Each path
 * then refreshes the container's views and selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class BIUICell : MonoBehaviour
{
    public Image selectionImage;
    public Image contentsImage;
    public Image healthBarImage;
    public Text counterText;
    public Sprite defaultContentSprite;
    public Sprite selectionOnSprite;
    public Sprite selectionOffSprite;
    public BIUIDrag dragCell;
    public BIItem cellItem;
    public int cellId;
    public int cellIdAlt;
    public BIUIItemContainer container;
    public bool isDragAllowed = true;
    public bool isSelectionAllowed = true;
    public bool isQuestMoveAllowed;

    public Color normalColor;
    public Color highlightColor;

    // Use this for initialization
    void Start()
    {
        selectionImage.sprite = selectionOffSprite;
    }

    public void Highlight(bool highlighted)
    {
        if (highlighted)
        {
           contentsImage.color = highlightColor;
        }
        else
        {
            contentsImage.color = normalColor;
        }
    }

    public void UpdateCounterText()
    {
        // The number is shown only for stackable items with a stack limit from 2 to 999; single
        // items and very large stacks show no text.
        if (cellItem.count > 0 && cellItem.stackMaxSize > 1 && cellItem.stackMaxSize < 1000)
        {
            counterText.text = cellItem.count.ToString();
        }
        else
        {
            counterText.text = string.Empty;
        }
        UpdateHealthBar();
    }

    public void SetContentSprite(Sprite content)
    {
        // A null sprite shows the default image and returns before the health bar is updated.
        if (content == null)
        {
            contentsImage.sprite = defaultContentSprite;
            return;
        }
        UpdateHealthBar();
        contentsImage.sprite = content;
    }

    void UpdateHealthBar()
    {
        if (healthBarImage != null)
        {
            // The bar is hidden for empty cells, items without durability and items at zero
            // durability; otherwise its x scale is the share of durability left.
            if (cellItem == null || cellItem.id == 0 || cellItem.durability == 0 || cellItem.durabilityCurrent == 0)
            {
                healthBarImage.gameObject.SetActive(false);
            }
            else
            {
                healthBarImage.gameObject.SetActive(true);
                healthBarImage.rectTransform.localScale = new Vector3(cellItem.durabilityCurrent / cellItem.durability, 1, 1);
            }
        }
    }

    public void BeginDrag()
    {
        if (!isDragAllowed) return;
        // An active drag cell means a drag is already running, so a second one is not started.
        if (dragCell.isActiveAndEnabled) return;
        dragCell.gameObject.SetActive(true);
        dragCell.MoveToMouse();

        // The drag cell is shown and placed first; if the copy is empty it is hidden again and the
        // container is left as it was.
        BIItem tempItem = new BIItem(cellItem);
        if(tempItem.count == 0)
        {
            dragCell.gameObject.SetActive(false);
            return;
        }
        // The copy is taken out of the container before the drag cell stores it; if the container
        // held less, TakeItem lowers the copy's count to what was removed.
        container.itemContainer.TakeItem(tempItem, cellId);

        dragCell.StoreItem(tempItem, container);
    }

    public void EndDrag()
    {
        if (!isDragAllowed) return;
        BIItem tempItem = dragCell.GetItem();
        // Anything still in the drag cell when the drag ends goes back into this container, into
        // slot cellIdAlt if it is free.
        if (tempItem != null && tempItem.count > 0)
        {
            container.itemContainer.PutItem(tempItem, cellIdAlt);
            Select();
        }

        dragCell.gameObject.SetActive(false);
        UpdateHealthBar();
        container.itemContainer.UpdateUI();

        container.itemContainer.UpdateSelection();
    }

    public void Drop()
    {
        if (!isDragAllowed) return;
        if (!dragCell.isActiveAndEnabled) return;


        BIItem item = dragCell.GetItem();

        // A quest item is sent back to its source container when this cell allows quest moves; the
        // branches below still run afterwards.
        if(item.itemType == EBIItemType.Quest && isQuestMoveAllowed == true)
        {
            dragCell.MoveItemBack();
        }
        // Example: the cell has 6 of max 10 and 3 are dragged; 9 fits, so it is a merge. PutItem
        // with no slot merges into the first stack of this id that is not full, which may be
        // another slot.
        if (cellItem.count > 0 && cellItem.id == item.id && (cellItem.count + item.count) <= cellItem.stackMaxSize)
        {
            //Same item - merge!
            container.itemContainer.PutItem(item);

            if (item.count == 0)
            {
                dragCell.Clear();
            }
            else
            {
                dragCell.MoveItemBack();
            }
        }
        else if (cellItem.count > 0)
        {
            //Swapping things

            BIItem toswap = new BIItem();

            // Swap case: the dragged item goes into slot cellIdAlt, and toswap receives the slot's
            // old contents, which are stored in the drag cell under the source container and then
            // moved back there.
            toswap.CopyValuesFrom(item);

            container.itemContainer.SwapItem(toswap, cellIdAlt);

            BIUIItemContainer toStore = dragCell.containerFrom;

            dragCell.StoreItem(toswap, toStore);

  
            dragCell.MoveItemBack();

            container.LoadContainerContents();
        }
        else
        {
            //Just put there an item :)

            container.itemContainer.PutItem(item, cellIdAlt);
            if (item.count == 0)
            {
                dragCell.Clear();
            }
            else
            {
                //Put what could not be placed back to origin
                dragCell.MoveItemBack();

            }
        }

        // Every path hides the drag cell and refreshes the views, and the target cell ends
        // selected.
        dragCell.gameObject.SetActive(false);
        UpdateHealthBar();
        container.itemContainer.UpdateUI();

        container.itemContainer.UpdateSelection();

        Select();
    }

    public void Select()
    {
        if (!isSelectionAllowed) return;
        selectionImage.sprite = selectionOnSprite;
        // The container deselects the other cells by cellId so that one cell stays selected.
        container.DeselectOther(cellId);
    }

    /// <summary>
    /// Turns on the highlight without deselecting other cells.
    /// </summary>
    public void SelectVisual()
    {
        if (!isSelectionAllowed) return;
        selectionImage.sprite = selectionOnSprite;
    }

    public void Deselect()
    {
        selectionImage.sprite = selectionOffSprite;
    }
}
