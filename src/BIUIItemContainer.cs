using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Сетка ячеек, показывающая содержимое одного BITemContainer.
/// Each shown slot gets a BIUICell made from cellPrefab under this object. cellId is the cell's index
/// in the grid and cellIdAlt the slot's index in itemContainer.Content; they differ only when
/// itemTypeFilter leaves slots out.
/// </summary>
public class BIUIItemContainer : MonoBehaviour
{
    [Header("Контейнер:")]
    public BITemContainer itemContainer;
    // ForcedAny shows every slot, empty ones too. Any shows every filled slot, ExceptAutoRecipe
    // every filled slot but auto recipes, and any other type only the slots holding that type.
    public EBIItemType itemTypeFilter = EBIItemType.ForcedAny;
    public bool isDragAllowed = true;

    [Header("Ячейки:")]
    public GameObject cellPrefab;
    // A prefab cannot point at the scene's drag image, so every cell gets it from here.
    public BIUIDrag dragCell;

    [Header("Выделение:")]
    // Cell index and Content index of the selected cell, -1 when nothing is selected.
    public int currentSelection = -1;
    public int currentSelectionAlt = -1;
    // Get "SelectionChanged" (this grid) and "SelectedCellWithItem" (the selected item).
    public GameObject[] SelectionReportObjects;

    List<BIUICell> cells = new List<BIUICell>();

    void Start()
    {
        // Grids that no code rebuilds (quickbar, recipe lists) make their cells here.
        LoadContainerContents();
    }

    bool IsShown(BIItem item)
    {
        switch (itemTypeFilter)
        {
            case EBIItemType.ForcedAny:
                return true;
            case EBIItemType.Any:
                return item.id != 0;
            case EBIItemType.ExceptAutoRecipe:
                return item.id != 0 && item.itemType != EBIItemType.AutoRecipe;
            default:
                return item.itemType == itemTypeFilter;
        }
    }

    public void RecreateCells()
    {
        foreach (BIUICell cell in cells)
        {
            Destroy(cell.gameObject);
        }
        cells.Clear();

        // The selected slot stays selected if it still has a cell, under that cell's new index.
        int selectedSlot = currentSelectionAlt;
        currentSelection = -1;
        currentSelectionAlt = -1;

        for (int i = 0; i < itemContainer.Content.Length; i++)
        {
            if (!IsShown(itemContainer.Content[i])) continue;

            GameObject cellObject = Instantiate(cellPrefab, transform);
            BIUICell cell = cellObject.GetComponent<BIUICell>();
            cell.container = this;
            cell.cellId = cells.Count;
            cell.cellIdAlt = i;
            cell.cellItem = itemContainer.Content[i];
            cell.isDragAllowed = isDragAllowed;
            cell.dragCell = dragCell;
            cellObject.SetActive(true);

            if (i == selectedSlot)
            {
                currentSelection = cells.Count;
                currentSelectionAlt = i;
            }
            cells.Add(cell);
        }
    }

    // True while the cells stand for exactly the slots the filter shows now.
    bool CellsMatchContent()
    {
        int shown = 0;
        for (int i = 0; i < itemContainer.Content.Length; i++)
        {
            if (!IsShown(itemContainer.Content[i])) continue;

            if (shown >= cells.Count || cells[shown].cellIdAlt != i) return false;
            shown++;
        }
        return shown == cells.Count;
    }

    public void LoadContainerContents()
    {
        // The chest grid has no container until a chest is opened, yet OpenInventory refreshes it.
        if (itemContainer == null) return;

        // A filtered grid follows its container: a slot that fills or empties can add or drop a cell.
        if (!CellsMatchContent())
        {
            RecreateCells();
        }

        foreach (BIUICell cell in cells)
        {
            cell.cellItem = itemContainer.Content[cell.cellIdAlt];
            cell.SetContentSprite(cell.cellItem.cellSprite);
            cell.UpdateCounterText();
        }
    }

    public void DeselectOther(int cellId)
    {
        BIItem selectedItem;
        // A grid can have fewer cells than asked for, e.g. DeselectOther(0) on an empty list.
        if (cellId >= 0 && cellId < cells.Count)
        {
            currentSelection = cellId;
            currentSelectionAlt = cells[cellId].cellIdAlt;
            selectedItem = itemContainer.Content[currentSelectionAlt];
        }
        else
        {
            currentSelection = -1;
            currentSelectionAlt = -1;
            selectedItem = new BIItem();
        }

        for (int i = 0; i < cells.Count; i++)
        {
            if (i == currentSelection)
            {
                cells[i].SelectVisual();
            }
            else
            {
                cells[i].Deselect();
            }
        }

        // Content changes are reported by BITemContainer (TakeItem, UpdateSelection); this reports
        // the selection. Each receiver handles only one of the two messages.
        for (int i = 0; i < SelectionReportObjects.Length; i++)
        {
            SelectionReportObjects[i].SendMessage("SelectionChanged", this, SendMessageOptions.DontRequireReceiver);
            SelectionReportObjects[i].SendMessage("SelectedCellWithItem", selectedItem, SendMessageOptions.DontRequireReceiver);
        }
    }
}
