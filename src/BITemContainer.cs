/*
 * Holds a fixed array of item slots built from serialized default ids and catalogue data, and
 * supports stacking, taking, swapping and counting items. Awake sizes Content from
 * DefaultContentIDs, finds the catalogue and game manager if they are not assigned, fills the
 * slots, and then calls the AfterAWake hook. Every PutItem overload ends in the ref-placement
 * version, which merges into partial stacks of the same id and then fills empty slots. PutItem,
 * TakeItem and UpdateUI refresh uiContainer and every view in uiContainerAlts. TakeItem and
 * UpdateUI first clear any slot whose durability has run out.
 */
using UnityEngine;

/// <summary>
/// Inspector-editable default slot: a catalogue id and a stack count, where id 0 leaves the slot
/// empty.
/// </summary>
[System.Serializable]
public class BIITemShort
{
    public int id;
    public int count;
}



public class BITemContainer : MonoBehaviour
{

    [Header("UI представление контейнера:")]
    public BIUIItemContainer uiContainer;
    /// <summary>
    /// Secondary views of the same Content; each entry gets LoadContainerContents whenever the
    /// primary view does.
    /// </summary>
    public BIUIItemContainer[] uiContainerAlts;
    [Header("База итемов:")]
    public BIItemCollection Collection;
    public string nameContainer = "Контейнер";
    [Header("Содержимое контейнера, заданное по ID:")]
    public BIITemShort[] DefaultContentIDs;
    /// <summary>
    /// One BIItem per slot, rebuilt in Awake, so no entry is null after it; free slots are
    /// recognised by id 0 or count 0.
    /// </summary>
    public BIItem[] Content;

    [FMODUnity.EventRef]
    public string FMODEvent_durability_lost;
    FMOD.Studio.EventInstance FMODEventInstance_durability_lost;

    [HideInInspector]
    public CGameManager gameManager;

    /// <summary>
    /// When set, Quest-type items given to the ref-placement PutItem are forwarded here instead of
    /// being stored in this container.
    /// </summary>
    public BITemContainer questItemsContainer;

    public void Awake()
    {
        //Firstly create the array of storage.
        Content = new BIItem[DefaultContentIDs.Length];

        if (Collection == null)
        {
            //Try to autofind Collection
            Collection = GameObject.Find("OBJECTS_COLLECTION").GetComponent<BIItemCollection>();
        }

        //And load items by ID to Content
        reloadItemsDefaultFromCollection();

        // Creates the durability-lost sound instance only if it does not exist yet; OnDestroy
        // releases it.
        if (!FMODEventInstance_durability_lost.isValid())
        {
            FMODEventInstance_durability_lost = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_durability_lost);
        }

        var _gamemanager = GameObject.Find("GAMEMANAGER");

        // The game manager is optional here, but FixContentDataProblems dereferences it without
        // checking.
        if (_gamemanager)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }
        
        // Runs last, so an override already sees filled Content, the catalogue and any game
        // manager.
        AfterAWake();
    }

    /// <summary>
    /// Empty hook for subclasses; Awake calls it after all base setup.
    /// </summary>
    virtual public void AfterAWake() { }

    void OnDestroy()
    {
        FMODEventInstance_durability_lost.release();
    }

    //Убдивиться, что данные контейнера загружены верно
    public void reloadItemsDefaultFromCollection()
    {
        // Replaces each slot with a new BIItem and fills it from the catalogue when its default id
        // is nonzero, discarding whatever the slot held before.
        for (int i = 0, count = Content.Length; i < count; i++)
        {
            Content[i] = new BIItem();
            if (DefaultContentIDs[i].id != 0)
            {
                Collection.FillItemParameters(DefaultContentIDs[i].id, Content[i]);
                Content[i].count = DefaultContentIDs[i].count;
            }
        }
    }

    //Just for swap
    public BIItem PutItem(BIItem item, int to)
    {
        // If the target slot is empty the item goes there, up to one stack; e.g. 25 items with
        // stackMaxSize 10 put 10 in slot to, and the other 15 go through normal merging and
        // empty-slot filling.
        if (Content[to].count == 0)
        {
            if (item.count > item.stackMaxSize)
            {
                Content[to].CopyValuesFrom(item);
                Content[to].count = item.stackMaxSize;

                item.count = item.count - item.stackMaxSize;

                return PutItem(item, false);
            }
            else
            {
                Content[to].CopyValuesFrom(item);
                Content[to].count = item.count;
                item.count = 0;

                return item;
            }
        }
        else
        {
            int placement = 0;
            // When the target slot is occupied, the slot index is not used and the item is placed
            // as if no slot had been given.
            return PutItem(item, ref placement, false);
        }
    }

    /// <summary>
    /// Wrapper for callers that do not need the slot where the item ended up.
    /// </summary>
    public BIItem PutItem(BIItem item, bool noMerge = false)
    {
        int placement = 0;
        return PutItem(item, ref placement, noMerge);
    }

    /// <summary>
    /// Returns the same item object with count set to what did not fit; placementid receives the
    /// last slot written and is left unchanged when nothing is placed or the item is forwarded.
    /// </summary>
    public BIItem PutItem(BIItem item, ref int placementid, bool noMerge = false)
    {
        // Null or empty items come back untouched, and no UI refresh happens.
        if (item == null || item.count <= 0) return item;

        if (item.itemType == EBIItemType.Quest && questItemsContainer)
        {
            return questItemsContainer.PutItem(item);
        }

        int slotCount = Content.Length;

        //Try to find same items
        for (int i = 0; i < slotCount; i++)
        {
            if (Content[i].id == item.id && !noMerge)
            {
                // Full stacks are skipped so the overflow can reach later stacks with the same id.
                if (Content[i].stackMaxSize <= Content[i].count)
                    continue;

                placementid = i;

                Content[i].count += item.count;
                // Example: slot holds 8 of max 10, item has 5: the slot becomes 13, item.count
                // becomes 3, and the slot is then clamped to 10; had the item been 1, item.count
                // would be -1 and is raised to 0.
                item.count = Content[i].count - Content[i].stackMaxSize;

                if (Content[i].count > Content[i].stackMaxSize)
                {
                    Content[i].count = Content[i].stackMaxSize;
                }
                if (item.count < 0)
                {
                    item.count = 0;
                }

                if (item.count == 0)
                {
                    break;
                }
            }

        }

        if (item.count > 0)
        {
            //Try to place item in empty slots
            for (int i = 0; i < slotCount; i++)
            {
                // The remainder fills empty slots a stack (stackMaxSize) at a time.
                if (Content[i].id == 0)
                {
                    // Example: 25 left with stackMaxSize 10 fill three empty slots with 10, 10 and
                    // 5 and stop when the remainder reaches 0.
                    placementid = i;
                    Content[i].CopyValuesFrom(item);
                    Content[i].count = Mathf.Min(item.count, item.stackMaxSize);
                    item.count -= Content[i].count;
                    if (item.count == 0)
                        break;
                }
            }
        }

        if (item.count > 0)
        {
            // Nothing is spawned here; the remainder is only reported, and the caller gets it back
            // in item.count.
            Debug.LogError("Container has no space, you shoud spawn item in world space");
        }

        if (uiContainer != null)
        {
            uiContainer.LoadContainerContents();
        }

        if (uiContainerAlts.Length > 0)
        {
            for (int i = 0; i < uiContainerAlts.Length; i++)
            {
                uiContainerAlts[i].LoadContainerContents();
            }
        }

        return item;
    }

    public void ClearItem(int fromId)
    {
        Content[fromId].Clear();
    }

    public bool SwapItem(BIItem itemToSwap, int fromId)
    {
        // Rejects -1 and indexes past the end; other negative values are not filtered here.
        if (fromId == -1 || Content.Length <= fromId) return false;

        // A temporary copy is needed because CopyValuesFrom on the slot overwrites the values that
        // must then go into itemToSwap.
        BIItem temp = new BIItem();

        temp.CopyValuesFrom(Content[fromId]);

        Content[fromId].CopyValuesFrom(itemToSwap);

        itemToSwap.CopyValuesFrom(temp);

        return true;
    }

    public BIItem CloneItem(int fromId)
    {
        // The caller gets a separate BIItem object filled from the slot, so changing the returned
        // object does not change Content.
        BIItem clone = new BIItem();

        clone.CopyValuesFrom(Content[fromId]);

        return clone;
    }

    /// <summary>
    /// Removes item.count units of item.id, trying slot fromId first and then scanning all slots
    /// from index 0; durabilityCurrent of the last slot that covered the rest is copied into item.
    /// </summary>
    public bool TakeItem(BIItem item, int fromId = 0)
    {
        int count = item.count;

        //Find first place when it can be empty
        if (Content[fromId].id == item.id)
        {
            if (Content[fromId].count >= count)
            {
                item.durabilityCurrent = Content[fromId].durabilityCurrent;

                Content[fromId].count -= count;
                count = 0;

                if (Content[fromId].count == 0)
                {
                    Content[fromId].Clear();
                }
            }
            else
            {
                // Example: 7 requested, slot fromId holds 4: the slot is cleared and 3 are still
                // needed from the scan below.
                count -= Content[fromId].count;
                Content[fromId].Clear();
            }
        }

        if (count > 0)
        {
            int slotCount = Content.Length;
            for (int i = 0; i < slotCount; i++)
            {
                if (Content[i].id == item.id)
                {
                    if (Content[i].count >= count)
                    {
                        item.durabilityCurrent = Content[i].durabilityCurrent;

                        Content[i].count -= count;
                        count = 0;
                        if (Content[i].count == 0)
                        {
                            Content[i].Clear();
                        }
                    }
                    else
                    {
                        count -= Content[i].count;
                        Content[i].Clear();
                    }


                    if (count == 0)
                    {
                        break;
                    }
                }
            }
        }

        // On a shortfall item.count is lowered to what was really removed (7 asked, 2 missing
        // gives 5), and count is zeroed, so the method reaches the end with count 0 and returns
        // true.
        if (count > 0)
        {
            item.count = item.count - count;
            count = 0;
        }

        // Runs before the UI refresh so that broken items are not shown.
        RemoveEmpty();

        if(uiContainer != null)
        {
            uiContainer.LoadContainerContents();
        }
        
        if (uiContainerAlts.Length > 0)
        {
            for (int i = 0; i < uiContainerAlts.Length; i++)
            {
                uiContainerAlts[i].LoadContainerContents();
            }
        }

        // Notifies each selection receiver after the contents change; receivers without a
        // SelectionChanged method are skipped.
        if (uiContainer != null && uiContainer.SelectionReportObjects != null && uiContainer.SelectionReportObjects.Length > 0)
        {
            for (int i = 0, receiverCount = uiContainer.SelectionReportObjects.Length; i < receiverCount; i++)
            {
                uiContainer.SelectionReportObjects[i].SendMessage("SelectionChanged", uiContainer, SendMessageOptions.DontRequireReceiver);
            }
        }

        if (count == 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Adds up counts of every slot with the same id, so the amount may be spread over several
    /// stacks; an item count of 0 or less always passes.
    /// </summary>
    public bool CheckIfHasItem(BIItem item)
    {
        int count = item.count;

        int foundOnPlasement = 0;


        int slotCount = Content.Length;
        for (int i = 0; i < slotCount; i++)
        {
            if (Content[i].id == item.id)
            {
                foundOnPlasement += Content[i].count;
            }
        }

        if (count <= foundOnPlasement)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Total of all stacks with the item's id, whatever their durability.
    /// </summary>
    public int CountItems(BIItem item)
    {
        int itemcount = 0;


        int slotCount = Content.Length;
        for (int i = 0; i < slotCount; i++)
        {
            if (Content[i].id == item.id)
            {
                itemcount += Content[i].count;
            }
        }

        return itemcount;
    }

    /// <summary>
    /// Clears every slot whose item has a durability limit (durability above 0) and whose current
    /// durability has reached 0 or less, showing a message through the game manager if there is one
    /// and playing the sound if its instance is valid.
    /// </summary>
    void RemoveEmpty()
    {
        int slotCount = Content.Length;
        for (int i = 0; i < slotCount; i++)
        {
            if (Content[i].durabilityCurrent <= 0 && Content[i].durability > 0)
            {
                if (gameManager)
                    gameManager.speechPlayer.ShowText(" ЧТО ТО СЛОМАЛОСЬ ", false);

                Content[i].Clear();

                if (FMODEventInstance_durability_lost.isValid())
                {
                    FMODEventInstance_durability_lost.start();
                }
            }
        }
    }

    public BIItem GetSelectedItem()
    {
        // currentSelectionAlt is the selected cell's slot in Content (currentSelection is its
        // index in the grid).
        if (uiContainer.currentSelectionAlt >= 0 && uiContainer.currentSelectionAlt < Content.Length)
        {
            return Content[uiContainer.currentSelectionAlt];
        }
        else
        {
            return null;
        }
    }

    public void UpdateUI()
    {
        // Broken items are removed first, so the views are loaded without them.
        RemoveEmpty();

        if (uiContainer != null)
        {
            uiContainer.LoadContainerContents();
        }

        if (uiContainerAlts.Length > 0)
        {
            for (int i = 0; i < uiContainerAlts.Length; i++)
            {
                uiContainerAlts[i].LoadContainerContents();
            }
        }
    }

    /// <summary>
    /// Sends SelectionChanged without changing Content, for callers that changed the selection or
    /// the contents directly.
    /// </summary>
    public void UpdateSelection()
    {
        if (uiContainer != null && uiContainer.SelectionReportObjects != null && uiContainer.SelectionReportObjects.Length > 0)
        {
            for (int i = 0, receiverCount = uiContainer.SelectionReportObjects.Length; i < receiverCount; i++)
            {
                uiContainer.SelectionReportObjects[i].SendMessage("SelectionChanged", uiContainer, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// For each non-empty slot, copies the sprite and the four representation prefabs from the
    /// catalogue item with the same id, leaving id, count and durability as they are.
    /// </summary>
    public void FixContentDataProblems()
    {
        for (int i = 0, count = Content.Length; i < count; i++)
        {
            if (Content[i].count > 0)
            {
                BIItem catalogueItem = gameManager.objectsCollection.GetItemById(Content[i].id);

                Content[i].cellSprite = catalogueItem.cellSprite;
                Content[i].buildingRepresentationPrefab = catalogueItem.buildingRepresentationPrefab;
                Content[i].craftRepresentationPrefab = catalogueItem.craftRepresentationPrefab;
                Content[i].handsRepresentationPrefab = catalogueItem.handsRepresentationPrefab;
                Content[i].worldRepresentationPrefab = catalogueItem.worldRepresentationPrefab;
            }
        }
    }
}
