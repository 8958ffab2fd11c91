/*
 * One recipe cell. Awake applies the default sprites. Select swaps in the selection frame and asks
 * the owning CUIRecipeList to deselect the others and show details. Deselect restores the normal
 * frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIRecipeItem : MonoBehaviour
{
    public Sprite spriteForeground;
    public Sprite spriteBackground;
    public Sprite spriteMainDefault;
    public Sprite spriteSelectionForeground;

    public Image foregroundImage;
    public Image backgroundImage;
    public Image mainImage;

    public int itemPosition;
    public string recipeName;
    public CCraftingRecipe recipe;

    /// <summary>
    /// Set by CUIRecipeList when the cell is created; Select needs it.
    /// </summary>
    public CUIRecipeList recipeList;

    void Awake()
    {
        foregroundImage.sprite = spriteForeground;
        backgroundImage.sprite = spriteBackground;
        mainImage.sprite = spriteMainDefault;
    }

    public void SetMainImage(Sprite s)
    {
        mainImage.sprite = s;
    }

    public void Select()
    {
        foregroundImage.sprite = spriteSelectionForeground;
        recipeList.DeselectExcept(itemPosition);
    }

    public void Deselect()
    {
        foregroundImage.sprite = spriteForeground;
    }
}
