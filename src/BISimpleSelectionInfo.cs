/*
 * Builds the rich-text description shown in an info panel for one selected item, with the layout
 * chosen by itemType: full item details, a full recipe, or a short recipe. Awake finds the
 * GAMEMANAGER object to reach the item catalog, the player's backpack and the player's nearby tech
 * level. The recipe layouts use these to colour each requirement yellow when it is met and red
 * when it is not. The last item shown is kept, so re-enabling the panel, for example after Close,
 * redraws it if its count is still above zero.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Окно-информация о выбранном предмете. Например окно с крафтом, или инвентарь.
/// </summary>
public class BISimpleSelectionInfo : MonoBehaviour 
{
    /// <summary>
    /// Optional label for the item's category; every write to it is guarded, so it may be left
    /// unassigned.
    /// </summary>
    public Text typeText;
    public Text infoText;

    /// <summary>
    /// Selects which layout SelectedCellWithItem builds; any other value, or an item name shorter
    /// than two characters, gives the empty state.
    /// </summary>
    public ESelectionInfoType itemType;

    /// <summary>
    /// Both are set in Awake; collection is assigned only when the game manager is found.
    /// </summary>
    BIItemCollection collection;
    CGameManager gameManager;

    BIItem itemLast; // последний предмет выделенный в инвентаре (сохраняем, чтобы при открытии заново не было проблем)

    void OnEnable()
    {
        if (itemLast != null && itemLast.count > 0)
        {
            SelectedCellWithItem(itemLast);
        }
    }

    void SelectedCellWithItem(BIItem item)
    {
        // The item is remembered even when it falls through to the empty state, so OnEnable can
        // redraw it later if its count is above zero.
        itemLast = item;

        if (itemType == ESelectionInfoType.selectionBox && item.name.Length > 1)
        {

            // Header with name, description and stack size, e.g. a count of 4 with a limit of 20
            // shows x4 ( макс. 20).
            infoText.text = " "  + item.name + " \n " + " <size=23><color=yellow>" + item.localizedDescription + " </color>\n" + "  x<color=yellow>" + (item.count ) + "</color>" + " ( макс. " + item.stackMaxSize + ")</size>" + " \n\n";

            // Food stats are listed only when non-zero, positive in yellow and negative in red; a
            // heal amount of 0 adds no line.
            if (item.itemType == EBIItemType.Food)
            {
                if (item.healAmount>0)
                {
                    infoText.text +="лечение: <color=yellow>" + (item.healAmount) + "</color>\n";
                }
                else
                if (item.healAmount<0)
                {
                    infoText.text +=  "лечение: <color=red>" + (item.healAmount) + "</color>\n";
                }

                if (item.foodAmount>0)
                {
                    infoText.text += "еда: <color=yellow>" + (item.foodAmount) + "</color> \n";
                }
                else
                if (item.foodAmount<0)
                {
                    infoText.text += "еда: <color=red>" + (item.foodAmount) + "</color> \n";
                }

                if (item.waterAmount>0)
                {
                    infoText.text += "вода: <color=yellow>" + (item.waterAmount) + "</color>";
                }
                else
                if (item.waterAmount<0)
                {
                    infoText.text += "вода: <color=red>" + (item.waterAmount) + "</color>";
                }

                if (typeText)
                {
                    typeText.text = "Пища";
                }

            }

            //выводим дополнительную информацию если оружие
            if (item.itemType == EBIItemType.Weapon || item.damageFight > 0 )
            {
                // This block runs for any item with positive fight damage, not only weapons, and
                // comes after the food block, so food with damage is labelled as a weapon. Types
                // that match none of these branches leave typeText holding the previous label.
                infoText.text +="\n боевой урон: <color=yellow>" + item.damageFight + "\n</color> эффективность добычи: <color=yellow>" +item.damageGathering+"</color>"; 


                if (typeText)
                {
                    typeText.text = "Оружие";
                }
            }
            else
            if (item.itemType == EBIItemType.Building)
            {
				if (typeText)
				{
					typeText.text = "Строение";
				}
            }
            else
            if (item.itemType == EBIItemType.Quest)
            {
				if (typeText)
				{
					typeText.text = "Квест";
				}
            }
            else
            if (item.itemType == EBIItemType.Resource)
            {
				if (typeText)
				{
					typeText.text = "Ресурс";
				}
            }

        }
        else
        // выводим информацию о рецепте для крафтинга
        if (itemType == ESelectionInfoType.recipe && item.name.Length > 1)
        {
            // Recipe layout: name and description, then one line per ingredient and the workbench
            // note.
            infoText.text =  " " + item.name + " \n " + " <size=23><color=yellow>" + item.localizedDescription + "</color></size>\n";


            if (item.craftingIngridients != null )
            {
                int length = item.craftingIngridients.Length;
                for (int i = 0; i < length; i++)
                {
                    // Ingredients whose id is not in the catalog are skipped without a line. For
                    // the rest, the backpack count decides the colour: needing 3 with 5 held shows
                    // x 3 in yellow followed by (5), while holding 2 shows it in red.
                    BIItem needItem = collection.GetItemById(item.craftingIngridients[i].id);
                    if (needItem != null)
                    {
                        int countItem = gameManager.playerInventory.inventoryBackpack.CountItems(needItem);
                        if ( countItem >= item.craftingIngridients[i].count)
                        {
                            infoText.text += "\n" + needItem.name + " x " + "<color=yellow>" + item.craftingIngridients[i].count + "</color>" + " (" + countItem + ") "; 
                        }
                        else
                        {
                            infoText.text += "\n" + needItem.name + " x " + "<color=red>" + item.craftingIngridients[i].count + "</color>" + " (" + countItem + ") "; 
                        }

                    }
                }
            }


            //добавляем информацию о том, чтобы итем щделался только рядом с верстаком
            if (item.techType == EBIItemTechType.workbench)
            {
                // The workbench line is yellow only when the player's techLevelAround equals the
                // recipe's techType, and red otherwise.
                if (gameManager.playerInteraction.techLevelAround == item.techType)
                {
                    infoText.text += "\n\n\n Нужен " + "<color=yellow>" + "верстак" + "</color>"; 
                }
                else
                {
                    infoText.text += "\n\n\n Нужен " + "<color=red>" + "верстак" + "</color>"; 
                }
            }

            if (typeText)
            {
                typeText.text = "Рецепт";
            }
        }
        else
        // выводим краткую информацию о рецепте для крафтинга
        if (itemType == ESelectionInfoType.shortrecipe && item.name.Length > 1)
        {
            // Short layout: the same ingredient and workbench lines as the recipe layout, without
            // the description or size markup.
            infoText.text = item.name + " \n ";


            if (item.craftingIngridients != null )
            {
                int length = item.craftingIngridients.Length;
                for (int i = 0; i < length; i++)
                {
                    BIItem needItem = collection.GetItemById(item.craftingIngridients[i].id);
                    if (needItem != null)
                    {
                        int countItem = gameManager.playerInventory.inventoryBackpack.CountItems(needItem);
                        if ( countItem >= item.craftingIngridients[i].count)
                        {
                            infoText.text += "\n" + needItem.name + " x " + "<color=yellow>" + item.craftingIngridients[i].count + "</color>" + " (" + countItem + ") "; 
                        }
                        else
                        {
                            infoText.text += "\n" + needItem.name + " x " + "<color=red>" + item.craftingIngridients[i].count + "</color>" + " (" + countItem + ") "; 
                        }

                    }
                }
            }


            //добавляем информацию о том, чтобы итем щделался только рядом с верстаком
            if (item.techType == EBIItemTechType.workbench)
            {
                if (gameManager.playerInteraction.techLevelAround == item.techType)
                {
                    infoText.text += "\n\n\n Нужен " + "<color=yellow>" + "верстак" + "</color>"; 
                }
                else
                {
                    infoText.text += "\n\n\n Нужен " + "<color=red>" + "верстак" + "</color>"; 
                }
            }

            if (typeText)
            {
                typeText.text = "Рецепт";
            }
        }
        else
        {
            // Reached for an unknown layout or a name of at most one character: the panel shows
            // the empty label and no text.
            if (typeText)
            {
                typeText.text = "Пусто";
            }

            if (infoText)
            {
                infoText.text = string.Empty;
            }
        }
    }



    /// <summary>
    /// Replaces the panel text directly; the next selection overwrites it.
    /// </summary>
    public void ShowText(string s)
    {
        infoText.text = s;
    }

    /// <summary>
    /// Hiding the panel keeps itemLast, so OnEnable can redraw it when the panel is shown again.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
    }


    void Awake()
    {
        // Looks the manager up by object name; the catalog, backpack and tech level are all read
        // through it, so that object must exist in the scene at Awake.
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        if (gameManager)
        {
            collection = gameManager.objectsCollection;
        }
    }
}
