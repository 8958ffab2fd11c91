/*
 * Structure with health that damage lowers and shakes; at zero health it rebuilds navigation and
 * is destroyed or, for world items, hidden and flagged destroyNeeded. Awake takes the player,
 * inventory, collection and world from the GAMEMANAGER object and sets up the repair item and FMOD
 * sounds, which OnDestroy releases. In builder mode the material is tinted by remaining health,
 * and a click restores full health for a share of the first content item.
 */
using UnityEngine;
using System.Collections;

public class CBuildableItem : CWorldObjectBase {

	public bool isWorldItem;
	public float health;

	public GameObject grapicObject;

	Color normalColor;
	public Color health100;
	public Color health50;
	public Color health20;
	Renderer grapicObjectRenderer;

	public GameObject objectForShake;
	Vector3 savedPos;
	float shakeTimer;
	int shakesRunning;

	CPlayerInventory inventory;
	GameObject player;

	BIItemCollection collection;
	BIItem itemToRepair;

	bool isInBuilderMode;

	public CWorld world;

	[FMODUnity.EventRef]
	public string FMODEvent_take_Damage;
	FMOD.Studio.EventInstance FMODEventInstance_take_Damage;

	[FMODUnity.EventRef]
	public string FMODEvent_destroyed;
	FMOD.Studio.EventInstance FMODEventInstance_destroyed;

	void Awake()
	{
		GameObject go = GameObject.Find("GAMEMANAGER");
		if (go)
		gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

		// health stays the maximum; parameters.health is the current value that damage lowers,
		// repair restores and the builder tint compares against.
		parameters.health = health;

		if (grapicObject == null) Debug.LogError("No grapicObject for:"+gameObject.name);
		grapicObjectRenderer = grapicObject.GetComponent<Renderer>();
		// normalColor is only read from materials with _Color; otherwise it keeps the default
		// Color value.
		if (grapicObjectRenderer.material.HasProperty("_Color"))
		normalColor = grapicObjectRenderer.material.color;

		savedPos = objectForShake.transform.position;

		player = gameManager.playerObject;
		inventory = gameManager.playerInventory;

		collection = gameManager.objectsCollection;
		world = gameManager.world;

		itemToRepair = new BIItem();
		// Any exception here, such as an empty ItemsContentById, leaves itemToRepair blank.
		try
		{
			if (collection)
			itemToRepair.CopyValuesFrom(collection.GetItemById(parameters.ItemsContentById[0].id));
		} catch (System.Exception)
		{

		}

		// An empty event path leaves the instance unset, and the isValid checks before playing
		// then skip it.
		if (FMODEvent_take_Damage.Length > 0)
		FMODEventInstance_take_Damage = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_take_Damage);

		if (FMODEvent_destroyed.Length > 0)
		FMODEventInstance_destroyed = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_destroyed);

		if (parameters.destroyNeeded) {gameObject.SetActive(false);}
	}

	public virtual void TakeDamage(CDamage damage)
	{
		parameters.health-=damage.damage;
		StartCoroutine(Shake(0.2f));
		if (parameters.health <= 0)
		{
			world.UpdateNavigation();
			// World items are only hidden and flagged, so Awake hides them again later; other
			// items are removed outright.
			if (!isWorldItem)
			{
				Destroy(gameObject);
			} else {
				if (parameters != null)
				parameters.destroyNeeded = true;
				gameObject.SetActive(false);
			}

			if (FMODEventInstance_destroyed.isValid())
			{
				FMODEventInstance_destroyed.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
				FMODEventInstance_destroyed.start();
			}
		}
		// The damage sound plays on every hit, the killing hit included, after the destruction
		// sound.
		if (FMODEventInstance_take_Damage.isValid())
		{
			FMODEventInstance_take_Damage.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
			FMODEventInstance_take_Damage.start();
		}
	}
	
	public void InBuilderMode(bool set)
	{
		if (grapicObjectRenderer == null) return;
		isInBuilderMode = set;
		if (set)
		{
			// With health 100: 100 or more tints health100, 50 to 99 health50, 20 to 49 health20;
			// below 20 the current colour is kept.
			if (parameters.health >= health)
				grapicObjectRenderer.material.color = health100;
			else if (parameters.health >= health/2)
				grapicObjectRenderer.material.color = health50;
			else if (parameters.health >= health/5)
				grapicObjectRenderer.material.color = health20;
		} else {
			grapicObjectRenderer.material.color = normalColor;
		}
	}

	public IEnumerator Shake(float time)
	{
		// Each jitter step returns to the saved position, so the object ends where it started. A
		// shake that starts during another keeps the position that one saved.
		if (shakesRunning++ == 0)
		savedPos = objectForShake.transform.position;
		while(time>0)
		{
			time-=Time.deltaTime;
			objectForShake.transform.position = savedPos + UnityEngine.Random.insideUnitSphere * 0.1f;
			yield return new WaitForSeconds(0.02f);
			objectForShake.transform.position = savedPos;
		}
		shakesRunning--;
	}

	void OnDestroy()
	{
		FMODEventInstance_take_Damage.release();
		FMODEventInstance_destroyed.release();
	}

	void OnMouseDown()
	{
		if (!isInBuilderMode) return;

		// Cost is the missing share of the first content count: count 10, health 100 and current
		// 40 give 10 - RoundToInt(4) = 6; a result of 0, as at full health, becomes 1.
		itemToRepair.count = parameters.ItemsContentById[0].count - Mathf.RoundToInt(parameters.ItemsContentById[0].count/health*parameters.health);
		if (itemToRepair.count <= 0) itemToRepair.count = 1;
		if (inventory.inventoryBackpack.CheckIfHasItem(itemToRepair))
		{
			inventory.inventoryBackpack.TakeItem(itemToRepair, 0);
			parameters.health = health;
			InBuilderMode(true);
		}
	}
}
