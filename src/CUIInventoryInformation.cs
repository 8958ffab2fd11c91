/*
 * Writes a description of a crafting recipe or an inventory item into one UI Text, and can hide
 * its own GameObject; each LoadInfo call replaces the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUIInventoryInformation : MonoBehaviour {

    private CInventoryItem itemForInfo;
    public Text uiItemDescriptionText;

    public void LoadInfo(CCraftingRecipe item)
    {
        uiItemDescriptionText.text = " \" " + item.textName + " \" \n" + item.textDescription + " \" \n";
        // With null ingredients only the name and description lines are shown.
        if (item.ingredients != null)
        {
            foreach (CCraftingRecipeIngredient Ingredient in item.ingredients)
            {
                uiItemDescriptionText.text += Ingredient.itemName + " x " + Ingredient.count + " \n";
            }
        }
    }

    public void LoadInfo(CInventoryItem item)
    {
        // Only this overload sets the stored item; loading a recipe leaves it unchanged.
        itemForInfo = item;

        uiItemDescriptionText.text = " \" " + itemForInfo.itemName + " \" \n" +
                                     itemForInfo.itemDescription +
                                     " \n\n fight damage : " + itemForInfo.damageFight +
                                     " \n gathering damage : " + itemForInfo.damageGathering;
    }

    public void Hide()
    {
        // LoadInfo does not reactivate the object.
        this.gameObject.SetActive(false);
    }
}
