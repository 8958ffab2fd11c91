/*
 * Creates cellsCount recipe cells at Awake and fills them from a recipe list. Selection comes from
 * a cell, which calls DeselectExcept to clear the other cells, show the recipe in the info panel
 * and remember the index.
 */
using System.Collections.Generic;
using UnityEngine;

public class CUIRecipeList : MonoBehaviour
{
    public GameObject uiPanel;
    public GameObject uiScrollView;
    public GameObject uiRecipeCellPrefab;
    public int cellsCount = 4;

    public CPlayerInventory playerInventory;
    public CUIInventoryInformation inventoryInformation;

    private int selectedCell;

    private List<CUIRecipeItem> uiCells = new List<CUIRecipeItem>();

    void Awake()
    {
        for (int i = 0; i < cellsCount; i++)
        {
            GameObject newCell = Instantiate(uiRecipeCellPrefab, uiPanel.transform);
            uiCells.Add(newCell.GetComponent<CUIRecipeItem>());
            // The back reference lets each cell's Select call DeselectExcept on this list.
            newCell.GetComponent<CUIRecipeItem>().recipeList = this;
        }
    }


    /// <summary>
    /// Resets and hides every cell, then fills and shows the first recipes.Count cells.
    /// recipes.Count must not exceed cellsCount.
    /// </summary>
    public void UpdateCUI(List<CCraftingRecipe> recipes)
    {
        for (int i = 0; i < cellsCount; i++)
        {
            uiCells[i].gameObject.SetActive(false);
            uiCells[i].recipeName = string.Empty;
            uiCells[i].SetMainImage(uiCells[i].spriteMainDefault);
        }

        for (int i = 0; i < recipes.Count; i++)
        {
            uiCells[i].gameObject.SetActive(true);
            uiCells[i].SetMainImage(recipes[i].sprite);
            uiCells[i].recipeName = recipes[i].recipeName;
            uiCells[i].itemPosition = i;
            uiCells[i].recipe = recipes[i];
        }
    }

    /// <summary>
    /// id must be a valid cell index because that cell's recipe is read. Example: id 2 with
    /// cellsCount 4 deselects cells 0, 1 and 3.
    /// </summary>
    public void DeselectExcept(int id)
    {
        for (int i = 0; i < cellsCount; i++)
        {
            if (i != id) uiCells[i].Deselect();
        }

        if (inventoryInformation != null)
        {
            inventoryInformation.gameObject.SetActive(true);
            inventoryInformation.LoadInfo(uiCells[id].recipe);
        }

        selectedCell = id;
    }

    public void CraftSelected()
    {
    }
}
