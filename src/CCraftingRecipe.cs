/*
 * Serializable crafting recipe data: tech level, names, sprite, description and a list of
 * ingredients given by item name and count. The copy constructors copy the ingredient list entry
 * by entry, so a copied recipe's counts can change without touching the source, while the sprite
 * reference is shared.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CCraftingRecipeIngredient
{
	public string itemName;
	public int count;

	public CCraftingRecipeIngredient()
	{
	}

	public CCraftingRecipeIngredient(CCraftingRecipeIngredient ingredient)
	{
		itemName = ingredient.itemName;
		count = ingredient.count;
	}
}

[System.Serializable]
public class CCraftingRecipe 
{
	public int recipeTechLevel;
	public string recipeName;
	public Sprite sprite;
	public string textDescription;
	public string textName;

	public List<CCraftingRecipeIngredient> ingredients; 

	public CCraftingRecipe() {}

	public CCraftingRecipe(CCraftingRecipe recipe)
	{
		recipeTechLevel = recipe.recipeTechLevel;
		recipeName = recipe.recipeName;
		sprite = recipe.sprite;
		textDescription = recipe.textDescription;
		textName = recipe.textName;
		ingredients = new List<CCraftingRecipeIngredient>();
		foreach(CCraftingRecipeIngredient i in recipe.ingredients)
		{
			ingredients.Add(new CCraftingRecipeIngredient(i));
		}
	}
}
