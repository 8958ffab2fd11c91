/*
 * Holds the crafting recipes and looks one up by exact recipeName, returning the first match in
 * list order, or null.
 */
using System.Collections.Generic;
using UnityEngine;

public class CRecipeBase : MonoBehaviour {

    public List<CCraftingRecipe> recipes;

    public CCraftingRecipe GetItemByName(string name)
    {
        foreach (CCraftingRecipe recipe in recipes)
        {
            if (recipe.recipeName.Equals(name))
            {
                return recipe;
            }
        }
        return null;
    }
}
