/*
 * Pickup that the player collects by clicking within 5 units. In Awake it builds its inventory
 * item from the game manager's object collection by itemId, and GetItem hands that item out with
 * count, durability and note refreshed. The base class's parameters.destroyNeeded flag is the
 * taken state: Awake, OnEnable and ReloadContent hide or deactivate the pickup when it is set.
 * Collected either destroys a non-world item after notifying any quest item, or hides a world item
 * and sets that flag so it stays hidden.
 */
using UnityEngine;

public class CPickableItem : CWorldObjectBase {

    public bool isWorldItem;
    public int itemId;
    [HideInInspector]
    public BIItem item;
    BIItemCollection collection;
    public bool collected;
    public int itemCount = 1;
    public GameObject graphicObject;
    BoxCollider colliderBox;
    public bool isDisabled;

    void Awake()
    {
        colliderBox = gameObject.GetComponent<BoxCollider>();
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        if (gameManager)
        {
            collection = gameManager.objectsCollection;
            if(collection != null)
            {
                // The count is then overwritten with itemCount, which is 1 by default.
                item = new BIItem(collection.GetItemById(itemId));
                item.count = itemCount;
            }
        }

        if (parameters.destroyNeeded && graphicObject != null)
        {
            graphicObject.SetActive(false);
        }
    }

    public void ReloadContent()
    {
        if (parameters.destroyNeeded)
        {
            gameObject.SetActive(false);
        }
    }

    void MouseClick()
    {
        if (isDisabled)
            return;
        // Clicks on pickups more than 5 world units from the player are ignored.
        if (Vector3.Distance(gameManager.playerObject.transform.position, transform.position) <= 5)
        {
            collected = true;
            StartCoroutine(gameManager.playerInteraction.CollectItem(this, transform.position, 1));
        }
    }

    public void OnMouseDown1()
    {
        if (isDisabled)
            return;
        if (Vector3.Distance(gameManager.playerObject.transform.position, transform.position) <= 5) {
            collected = true;
            StartCoroutine(gameManager.playerInteraction.CollectItem(this, transform.position, 1));
        }
    }

    public BIItem GetItem()
    {
        if (isDisabled)
            return null;
        // Durability is reset to its maximum on every call, so the returned item is always at full
        // durability.
        item.durabilityCurrent = item.durability;
        item.count = itemCount;
        item.textNote = parameters.textNote;
        return item;
    }

    /// <summary>
    /// Re-enabling shows the pickup again unless its parameters mark it taken (destroyNeeded), as
    /// Collected and a loaded save do.
    /// </summary>
    public void OnEnable()
    {
        if (graphicObject != null)
        {
            graphicObject.SetActive(!parameters.destroyNeeded);
        }

        if (colliderBox != null)
        {
            colliderBox.enabled = !parameters.destroyNeeded;
        }
        isDisabled = parameters.destroyNeeded;
    }

    public void Collected(GameObject col)
    {
        if (isDisabled)
            return;
        // Non-world items are removed for good; world items stay in the scene but disabled, so
        // their taken state is kept in parameters.
        if (!isWorldItem)
        {
            CQuestItem qi = GetComponent<CQuestItem>();
            if (qi)
            {
                qi.ItemCollected();
            }
            Destroy(gameObject);
        }
        else
        {
            if(parameters != null)
            parameters.destroyNeeded = true;
            if (graphicObject != null)
            graphicObject.SetActive(false);
            if (colliderBox != null)
            {
                colliderBox.enabled = false;
            }
            isDisabled = true;
        }
    }
}
