/*
 * Builds and refreshes a grid of inventory cells inside a scroll view, and routes selection and
 * drag-and-drop to the bound CInventoryContainer. Awake creates cellsCount hidden pairs of item
 * cell and background, laid out row by row. LoadItems replaces the item list, and UpdateCUI then
 * re-shows the backgrounds, fills one cell per item, resizes the panel and repositions every cell.
 * Drop and Select use the container given to SetInventoryContainer, so that call must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CUIInventoryList : MonoBehaviour
{
    public int scrollBarWidth = 4;

    public int cellsCount = 4;
    /// <summary>
    /// Number of background slots, copied from cellsCount at Awake; LoadItems changes cellsCount
    /// but not this, so the slot count stays as created.
    /// </summary>
    private int cellsCountForBG = 4;
    public int cellsSize = 64;

    public GameObject uiPanel;
    public GameObject uiScrollView;
    public GameObject uiItemBack;
    public GameObject uiItemBackground;
    public Sprite cellBackgroundSprite;

    private List<GameObject> uiCells = new List<GameObject>();
    private List<GameObject> uiCellsBG = new List<GameObject>();

    private int currentSelection;

    public CUIDraggableItem dragItem;
    public List<CUIInventoryList> inventoryListsForDeselection;
    public CUIInventoryInformation inventoryInformation;

    /// <summary>
    /// List given to LoadItems; UpdateCUI reads it, so LoadItems must run before it.
    /// </summary>
    private List<CInventoryItem> items;
    private CInventoryContainer inventoryContainer;

    void Start()
    {

    }

    void Awake()
    {
        cellsCountForBG = cellsCount;
        CreateCUI();
    }

    public void SetInventoryContainer(CInventoryContainer ic)
    {
        inventoryContainer = ic;
        foreach (var c in uiCells)
        {
            CUIInventoryItem i = c.GetComponent<CUIInventoryItem>();
            i.SetInventoryContainer(ic);
        }
    }

    private void CreateCUI()
    {
        //Creating grid in recttransform
        RectTransform scrollRect = uiScrollView.GetComponent<Image>().rectTransform;
        // The grid starts 8 px in from the left edge and 8 px down from the top.
        float x = scrollRect.rect.xMin + 8;
        float y = -8;

        RectTransform parentRect = uiPanel.GetComponent<Image>().rectTransform;
        // How many cells fit across one line. Example: 264 of usable
        // width, scrollBarWidth 4 and cellsSize 64 give (264 - 4) / 64 = 4.
        int cellsPerLine = (int)((scrollRect.rect.xMax - x - scrollBarWidth) / cellsSize);

        if (cellsPerLine == 0)
        {
            cellsPerLine = 1;
        }
        int linesCount = Mathf.RoundToInt(cellsCountForBG / cellsPerLine);

        // Width is the whole cells that fit times cellsSize. Height is one line more than
        // linesCount, plus 16 for the 8 px margins. Example: 10 cells at 4 per line with size 64
        // gives 64 * 3 + 16 = 208.
        parentRect.sizeDelta = new Vector2(((int)((scrollRect.rect.xMax - x - scrollBarWidth) / cellsSize)) * cellsSize, cellsSize * (linesCount + 1) + 16);
        // Each slot gets a background copy, created first so it sits under the item cell, at the
        // same position; both stay hidden until UpdateCUI.
        for (int i = 0; i < cellsCount; i++)
        {
            //CREATION AND HIERARCHY
            GameObject bgItem = Instantiate(uiItemBackground, uiPanel.transform);
            GameObject gameItem = Instantiate(uiItemBack, uiPanel.transform);
            // Each cell gets the shared drag item and a back reference to this list.
            gameItem.GetComponent<CUIInventoryItem>().dragItem = dragItem;
            gameItem.GetComponent<CUIInventoryItem>().uiInventoryList = this;

            uiCellsBG.Add(bgItem);
            uiCells.Add(gameItem);

            //POSITION
            Image cellimage = gameItem.GetComponent<Image>();
            Image cellBackImage = bgItem.GetComponent<Image>();

            if (cellBackgroundSprite != null)
            {
                cellBackImage.sprite = cellBackgroundSprite;
            }

            RectTransform cellTransform = cellimage.rectTransform;
            RectTransform cellBackTransform = cellBackImage.rectTransform;

            cellTransform.localPosition = new Vector3(x, y, 0);
            cellBackTransform.localPosition = new Vector3(x, y, 0);

            // Wrap to the next line once another cell would cross the right edge less the scroll
            // bar. Example: xMin 0, xMax 272, cellsSize 64, scrollBarWidth 4: x goes 8, 72, 136,
            // 200, then 264 exceeds 204 and wraps.
            x += cellsSize;
            if (x > scrollRect.rect.xMax - cellsSize - scrollBarWidth)
            {
                x = scrollRect.rect.xMin + 8;
                y -= cellsSize;
            }

            gameItem.SetActive(false);
            bgItem.SetActive(false);
        }
    }

    private void UpdateCUI()
    {
        // All item cells are hidden first, so slots past items.Count stay empty after a reload.
        foreach (var c in uiCells)
            c.SetActive(false);

        for (int i = 0; i < cellsCountForBG; i++)
        {
            if (uiCellsBG == null || uiCellsBG.Count <= i) continue;
            uiCellsBG[i].SetActive(true);
        }

        // Items past the number of created cells are skipped, so only the first uiCells.Count
        // items are shown.
        for (int i = 0; i < items.Count; i++)
        {
            if (items == null || uiCells == null || uiCells.Count <= i) continue;
            uiCells[i].SetActive(true);
            CUIInventoryItem cell = uiCells[i].GetComponent<CUIInventoryItem>();
            cell.SetMainImage(items[i].sprite);
            cell.item = items[i];
            cell.itemPosition = i;
            cell.counterText.text = items[i].itemCount.ToString();
        }

        //UPDATING SIZES
        //Creating grid in recttransform
        RectTransform scrollRect = uiScrollView.GetComponent<Image>().rectTransform;
        float x = scrollRect.rect.xMin + 8;
        float y = -8;

        RectTransform parentRect = uiPanel.GetComponent<Image>().rectTransform;
        int cellsPerLine = (int)((scrollRect.rect.xMax - x - scrollBarWidth) / cellsSize);

        if (cellsPerLine == 0)
        {
            cellsPerLine = 1;
        }
        // A part-filled last line counts as a line: 10 cells at 4 per line take 3.
        int linesCount = Mathf.CeilToInt((float)cellsCountForBG / cellsPerLine);

        // Height is linesCount lines plus the 16 px of margins, without the extra line CreateCUI
        // adds; 3 lines of 64 give 208.
        parentRect.sizeDelta = new Vector2(((int)((scrollRect.rect.xMax - x - scrollBarWidth) / cellsSize)) * cellsSize, cellsSize * linesCount + 16);


        // Every created cell is repositioned with the same wrap rule as CreateCUI; uiCellsBG has
        // the same count because both lists are filled together.
        for (int i = 0; i < uiCells.Count; i++)
        {
            GameObject gameItem = uiCells[i];
            GameObject gameItemBG = uiCellsBG[i];

            //POSITION
            Image cellimage = gameItem.GetComponent<Image>();
            Image cellBackImage = gameItemBG.GetComponent<Image>();

            RectTransform cellTransform = cellimage.rectTransform;
            RectTransform cellBackTransform = cellBackImage.rectTransform;

            cellTransform.localPosition = new Vector3(x, y, 0);
            cellBackTransform.localPosition = new Vector3(x, y, 0);

            x += cellsSize;
            if (x > scrollRect.rect.xMax - cellsSize - scrollBarWidth)
            {
                x = scrollRect.rect.xMin + 8;
                y -= cellsSize;
            }
        }
    }

    /// <summary>
    /// cellsCount follows the item count, but no cells are created here; only those built at Awake
    /// exist.
    /// </summary>
    public void LoadItems(List<CInventoryItem> items_loc)
    {
        cellsCount = items_loc.Count;
        items = items_loc;
        UpdateCUI();
    }

    /// <summary>
    /// Adds the dragged item to this list's container, and any rest returned with a count above
    /// zero goes back to the source list's container. Both containers are then redrawn and the drag
    /// item hidden. Example: if AddItem returns a rest of 10, those 10 are added back at the
    /// source.
    /// </summary>
    public void Drop()
    {
        Debug.Log("DROP");
        CInventoryItem rest = inventoryContainer.AddItem(dragItem.draggedItem);
        Debug.Log("Put " + dragItem.draggedItem.itemName + " : " + dragItem.draggedItem.itemCount);

        if (rest != null && rest.itemCount > 0)
        {
            dragItem.from.inventoryContainer.AddItem(rest);
            Debug.Log("Put rest back " + rest.itemName + " : " + rest.itemCount);
        }

        dragItem.from.inventoryContainer.UpdateUI();
        inventoryContainer.UpdateUI();


        dragItem.underDrag = false;
        dragItem.gameObject.SetActive(false);
    }

    public void Deselect()
    {
        // cellsCountForBG equals the number of cells made at Awake, so this covers every cell.
        for (int i = 0; i < cellsCountForBG; i++)
        {
            CUIInventoryItem cell = uiCells[i].GetComponent<CUIInventoryItem>();
            cell.Deselect();
        }
    }

    /// <summary>
    /// Deselects the other cells here and all cells in the linked lists, and shows the item's
    /// details when an info panel is set. It then stores the index here and in the container and
    /// notifies the container's subscribers.
    /// </summary>
    public void Select(int id)
    {
        for (int i = 0; i < cellsCountForBG; i++)
        {
            if (i == id) continue;
            CUIInventoryItem cell = uiCells[i].GetComponent<CUIInventoryItem>();
            cell.Deselect();
        }
        foreach (var c in inventoryListsForDeselection)
        {
            if (c != null) c.Deselect();
        }

        if (inventoryInformation != null && uiCells != null && uiCells.Count > id)
        {
            inventoryInformation.gameObject.SetActive(true);
            inventoryInformation.LoadInfo(uiCells[id].GetComponent<CUIInventoryItem>().item);
        }

        currentSelection = id;
        inventoryContainer.currentSelection = id;
        inventoryContainer.InformSubscribers();
    }

    public int GetCurrentSelection()
    {
        return currentSelection;
    }
}
