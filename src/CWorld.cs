using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The island: builds it with MapGenerator or reads it from quick.json, keeps the objects near the
/// player active and parks the others, writes the quick save, and answers surface questions.
/// Cell (x, y) lies at world (x * cellSize, z = y * cellSize).
/// </summary>
public class CWorld : MonoBehaviour
{
    [Header("Генерация:")]
    public MapGenerator mapGenerator;
    public float cellSize = 2f;
    public List<CWorldGameObject> worldObjectsTemplates;

    [Header("Игрок:")]
    public GameObject player;

    [Header("Активная зона и карта (в клетках):")]
    public int activeRadius = 10;
    public float activeCheckPeriod = 0.5f;
    public int discoverRadius = 10;

    [Header("Типы маркеров карты:")]
    public int playerMarkerId = 1;
    public int monumentMarkerId = 2;

    [HideInInspector] public int worldSize;
    [HideInInspector] public List<List<CWorldCell>> cells;
    [HideInInspector] public List<List<MapCell>> cellColorsMap;
    [HideInInspector] public List<CQuestDialogueDataBase> questDialogues = new List<CQuestDialogueDataBase>();

    private List<CWorldGameObject> monumentsObjects;
    private List<CWorldObjectBaseParameters> monumentDetaches;
    private List<CWorldCell> activeCells = new List<CWorldCell>();
    // Instances of far objects wait under this inactive object.
    private GameObject poolObject;
    private int playerCellX;
    private int playerCellY;

    private CGameManager gameManager;

    private string SavePath
    {
        get { return Application.persistentDataPath + "/quick.json"; }
    }

    public void StartNewGame()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        StartCoroutine(NewWorld());
    }

    /// <summary>
    /// Loads quick.json; without it a new world is made.
    /// </summary>
    public void StartGame()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        if (!File.Exists(SavePath))
        {
            StartNewGame();
            return;
        }
        StartCoroutine(LoadWorld());
    }

    IEnumerator NewWorld()
    {
        // CGameLevelBase calls in from its Awake: one frame lets every other script wake and start
        // first (inventories, dialogues, the day-night cycle).
        yield return null;

        mapGenerator.GenerateMap();
        cellColorsMap = mapGenerator.cellMap;
        worldSize = cellColorsMap.Count;

        cells = new List<List<CWorldCell>>();
        for (int x = 0; x < worldSize; x++)
        {
            List<CWorldCell> column = new List<CWorldCell>();
            for (int y = 0; y < worldSize; y++)
            {
                CWorldCell cell = new CWorldCell();
                cell.x = x;
                cell.y = y;
                cell.cellType = cellColorsMap[x][y].cellType;
                column.Add(cell);
            }
            cells.Add(column);
        }

        monumentsObjects = new List<CWorldGameObject>();
        monumentDetaches = new List<CWorldObjectBaseParameters>();
        PlaceMonuments();
        PlaceObjects();

        // The player starts on the land nearest to the map's centre.
        bool found;
        Vector3 centre = new Vector3(worldSize / 2 * cellSize, player.transform.position.y, worldSize / 2 * cellSize);
        player.transform.position = FindColorCellAround(centre, 0, true, worldSize, out found);

        StartWorld();
    }

    IEnumerator LoadWorld()
    {
        // As in NewWorld: the inventories, dialogues and the day-night cycle must be up first.
        yield return null;

        CWorldJSON save = JsonUtility.FromJson<CWorldJSON>(File.ReadAllText(SavePath));

        worldSize = save.worldSize;
        cells = new List<List<CWorldCell>>();
        cellColorsMap = new List<List<MapCell>>();
        for (int x = 0; x < worldSize; x++)
        {
            cells.Add(new List<CWorldCell>(new CWorldCell[worldSize]));
            cellColorsMap.Add(new List<MapCell>(new MapCell[worldSize]));
        }
        foreach (CWorldCell cell in save.cells)
        {
            cell.isActive = false;
            foreach (CWorldGameObject obj in cell.objects)
            {
                obj.prefab = FindPrefab(obj.prefabName);
            }
            cells[cell.x][cell.y] = cell;
            cellColorsMap[cell.x][cell.y] = new MapCell(cell.cellType);
        }

        monumentsObjects = save.monumentsObjects;
        foreach (CWorldGameObject monument in monumentsObjects)
        {
            monument.prefab = FindPrefab(monument.prefabName);
        }
        monumentDetaches = save.monumentDetaches;

        player.transform.position = save.playerPosition;
        gameManager.playerStats.parameters = save.playerStats;

        // The saved items carry no sprites or prefabs; FixContentDataProblems takes them from the
        // collection.
        CPlayerInventory inventory = gameManager.playerInventory;
        inventory.inventoryBackpack.Content = save.inventoryBackpack;
        inventory.inventoryQuickbar.Content = save.inventoryQuickbar;
        inventory.inventoryRecepies.Content = save.inventoryRecepies;
        inventory.inventoryQuest.Content = save.inventoryQuest;
        foreach (BITemContainer container in new BITemContainer[] { inventory.inventoryBackpack, inventory.inventoryQuickbar, inventory.inventoryRecepies, inventory.inventoryQuest })
        {
            container.FixContentDataProblems();
            container.UpdateUI();
        }

        gameManager.questDataBase.questsActive = save.questsActive;
        gameManager.questDataBase.questsDone = save.questsDone;

        // Dialogues are matched by the order they registered in; an empty story means none was
        // loaded.
        for (int i = 0; i < save.questDialoguesStartStory.Count && i < questDialogues.Count; i++)
        {
            if (save.questDialoguesStartStory[i].Length > 0)
            {
                questDialogues[i].LoadQuestDialogue(save.questDialoguesStartStory[i]);
            }
        }

        CDayNightCycle dayNightCycle = gameManager.dayNightCycle;
        dayNightCycle.currentDay = save.currentDay;
        dayNightCycle.currentDayTime = save.currentDayTime;
        dayNightCycle.weatherCurrent = save.weatherCurrent;
        dayNightCycle.WeatherChanged();

        StartWorld();
    }

    /// <summary>
    /// Shared end of a new and a loaded world: monuments, map markers, the active area, and the
    /// loading screen goes.
    /// </summary>
    void StartWorld()
    {
        poolObject = new GameObject("WORLD_POOL");
        poolObject.SetActive(false);

        // The player's marker must come right after the waypoint (markers[1]); 666 is what the
        // map button focuses.
        gameManager.mapDrawer.AddMarker(playerMarkerId, player, true, 666);

        // Monuments are made at once and parked; their parts take the saved states in order.
        int detachIndex = 0;
        foreach (CWorldGameObject monument in monumentsObjects)
        {
            MakeInstance(monument);
            foreach (CWorldObjectBase part in monument.pool[0].GetComponentsInChildren<CWorldObjectBase>(true))
            {
                if (part != monument.worldObject && detachIndex < monumentDetaches.Count)
                {
                    part.parameters.CopyFrom(monumentDetaches[detachIndex]);
                    detachIndex++;
                }
            }
            gameManager.mapDrawer.AddMarker(monumentMarkerId, monument.pool[0]);
        }

        playerCellX = -1;
        UpdateActiveCells();
        StartCoroutine(ActiveCellsCheck());

        gameManager.uiLoadingScreen.SetActive(false);
    }

    /// <summary>
    /// Each monument template puts up to monumentsMaxCount copies on random free cells of its cell
    /// type. The footprint (surfaceBlockX by surfaceBlockY cells around it) is marked occupied when
    /// surfaceBlock is set, and recoloured to recolorColor when both recolorNeeded and recoloring
    /// are set. With searchForSurface every footprint cell must be land.
    /// </summary>
    void PlaceMonuments()
    {
        foreach (CWorldGameObject template in worldObjectsTemplates)
        {
            if (template.type != EWorldGameObjectType.monument)
                continue;

            CWorldObjectBase block = template.prefab.GetComponent<CWorldObjectBase>();
            for (int n = 0; n < template.monumentsMaxCount; n++)
            {
                List<CWorldCell> places = new List<CWorldCell>();
                for (int x = 0; x < worldSize; x++)
                {
                    for (int y = 0; y < worldSize; y++)
                    {
                        if (cells[x][y].cellType == template.cellTypeIndex && FootprintFree(x, y, block))
                            places.Add(cells[x][y]);
                    }
                }
                if (places.Count == 0)
                    break;

                CWorldCell place = places[Random.Range(0, places.Count)];
                for (int x = place.x - block.surfaceBlockX / 2; x < place.x - block.surfaceBlockX / 2 + block.surfaceBlockX; x++)
                {
                    for (int y = place.y - block.surfaceBlockY / 2; y < place.y - block.surfaceBlockY / 2 + block.surfaceBlockY; y++)
                    {
                        if (x < 0 || y < 0 || x >= worldSize || y >= worldSize)
                            continue;
                        if (block.surfaceBlock)
                            cells[x][y].monumentOccupied = true;
                        if (template.recolorNeeded && block.recoloring)
                        {
                            cells[x][y].cellType = block.recolorColor;
                            cellColorsMap[x][y].cellType = block.recolorColor;
                        }
                    }
                }

                monumentsObjects.Add(NewWorldObject(template, place.x, place.y));
            }
        }
    }

    bool FootprintFree(int cellX, int cellY, CWorldObjectBase block)
    {
        for (int x = cellX - block.surfaceBlockX / 2; x < cellX - block.surfaceBlockX / 2 + block.surfaceBlockX; x++)
        {
            for (int y = cellY - block.surfaceBlockY / 2; y < cellY - block.surfaceBlockY / 2 + block.surfaceBlockY; y++)
            {
                if (x < 0 || y < 0 || x >= worldSize || y >= worldSize)
                {
                    if (block.searchForSurface)
                        return false;
                    continue;
                }
                if (cells[x][y].monumentOccupied)
                    return false;
                if (block.searchForSurface && cells[x][y].cellType == 0)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Every cell gets each matching "cell" template (ground) that passes its spawnChance (percent),
    /// and at most one other object: the first matching template in list order that passes.
    /// Monument footprints take ground only.
    /// </summary>
    void PlaceObjects()
    {
        for (int x = 0; x < worldSize; x++)
        {
            for (int y = 0; y < worldSize; y++)
            {
                CWorldCell cell = cells[x][y];
                bool objectPlaced = false;
                foreach (CWorldGameObject template in worldObjectsTemplates)
                {
                    if (template.type == EWorldGameObjectType.monument || template.cellTypeIndex != cell.cellType)
                        continue;
                    if (template.type != EWorldGameObjectType.cell && (objectPlaced || cell.monumentOccupied))
                        continue;
                    if (Random.Range(0f, 100f) >= template.spawnChance)
                        continue;

                    cell.AddObject(NewWorldObject(template, x, y));
                    if (template.type != EWorldGameObjectType.cell)
                        objectPlaced = true;
                }
            }
        }
    }

    /// <summary>
    /// A placed copy of a template at a cell; it starts with the prefab's parameters.
    /// </summary>
    CWorldGameObject NewWorldObject(CWorldGameObject template, int x, int y)
    {
        CWorldGameObject obj = new CWorldGameObject(template);
        obj.position = new Vector3(x * cellSize, template.prefab.transform.position.y, y * cellSize);
        obj.rotation = template.prefab.transform.rotation;
        obj.parameters = PrefabParameters(template.prefab);
        return obj;
    }

    CWorldObjectBaseParameters PrefabParameters(GameObject prefab)
    {
        CWorldObjectBase prefabBase = prefab.GetComponent<CWorldObjectBase>();
        if (!prefabBase)
            return null;
        CWorldObjectBaseParameters parameters = new CWorldObjectBaseParameters();
        parameters.CopyFrom(prefabBase.parameters);
        return parameters;
    }

    /// <summary>
    /// A saved object knows its prefab by name: the templates are looked at first, then Resources.
    /// </summary>
    GameObject FindPrefab(string prefabName)
    {
        foreach (CWorldGameObject template in worldObjectsTemplates)
        {
            if (template.prefab.name == prefabName)
                return template.prefab;
        }
        return Resources.Load<GameObject>(prefabName);
    }

    /// <summary>
    /// Places a player-built object; with save set it is registered with its cell, so it is parked,
    /// shown and saved like the generated ones.
    /// </summary>
    public void CreateObject(GameObject prefab, Transform at, bool save)
    {
        GameObject instance = Instantiate(prefab, at.position, at.rotation);
        if (!save)
            return;

        CWorldGameObject obj = new CWorldGameObject();
        obj.type = EWorldGameObjectType.interactive;
        obj.prefab = prefab;
        obj.prefabName = prefab.name;
        obj.position = at.position;
        obj.rotation = at.rotation;
        obj.parameters = PrefabParameters(prefab);
        obj.pool = new GameObject[] { instance };
        obj.worldObject = instance.GetComponent<CWorldObjectBase>();

        cells[CellIndex(at.position.x)][CellIndex(at.position.z)].AddObject(obj);
    }

    IEnumerator ActiveCellsCheck()
    {
        yield return new WaitForSeconds(activeCheckPeriod);
        UpdateActiveCells();
        // Restarts itself, as the other timed loops in the project do.
        StartCoroutine(ActiveCellsCheck());
    }

    /// <summary>
    /// When the player has moved to another cell: cells farther than activeRadius (on either axis)
    /// are parked, the nearer ones shown. A monument counts as near while its footprint is.
    /// </summary>
    void UpdateActiveCells()
    {
        int px = CellIndex(player.transform.position.x);
        int py = CellIndex(player.transform.position.z);
        if (px == playerCellX && py == playerCellY)
            return;
        playerCellX = px;
        playerCellY = py;

        for (int i = activeCells.Count - 1; i >= 0; i--)
        {
            if (Mathf.Abs(activeCells[i].x - px) > activeRadius || Mathf.Abs(activeCells[i].y - py) > activeRadius)
            {
                HideCell(activeCells[i]);
                activeCells.RemoveAt(i);
            }
        }

        for (int x = Mathf.Max(0, px - activeRadius); x <= Mathf.Min(worldSize - 1, px + activeRadius); x++)
        {
            for (int y = Mathf.Max(0, py - activeRadius); y <= Mathf.Min(worldSize - 1, py + activeRadius); y++)
            {
                if (!cells[x][y].isActive)
                {
                    ShowCell(cells[x][y]);
                    activeCells.Add(cells[x][y]);
                }
            }
        }

        foreach (CWorldGameObject monument in monumentsObjects)
        {
            bool near = Mathf.Abs(CellIndex(monument.position.x) - px) <= activeRadius + monument.worldObject.surfaceBlockX / 2
                && Mathf.Abs(CellIndex(monument.position.z) - py) <= activeRadius + monument.worldObject.surfaceBlockY / 2;
            bool shown = monument.pool[0].activeInHierarchy;
            if (near && !shown)
                ShowObject(monument);
            else if (!near && shown)
                HideObject(monument);
        }
    }

    void ShowCell(CWorldCell cell)
    {
        cell.isActive = true;
        foreach (CWorldGameObject obj in cell.objects)
        {
            ShowObject(obj);
        }
    }

    void HideCell(CWorldCell cell)
    {
        cell.isActive = false;
        for (int i = cell.objects.Count - 1; i >= 0; i--)
        {
            if (!HideObject(cell.objects[i]))
                cell.objects.RemoveAt(i);
        }
    }

    /// <summary>
    /// Each placed object has one instance of its own (a pool of one), made the first time it is
    /// needed and parked under the inactive pool object.
    /// </summary>
    void MakeInstance(CWorldGameObject obj)
    {
        obj.pool = new GameObject[] { Instantiate(obj.prefab, poolObject.transform) };
        obj.pool[0].transform.position = obj.position;
        obj.pool[0].transform.rotation = obj.rotation;
        obj.worldObject = obj.pool[0].GetComponent<CWorldObjectBase>();
    }

    /// <summary>
    /// The instance gets the stored parameters before it wakes, so its OnEnable restores them.
    /// Taken pickups and broken world items (destroyNeeded) stay hidden.
    /// </summary>
    void ShowObject(CWorldGameObject obj)
    {
        if (obj.parameters != null && obj.parameters.destroyNeeded)
            return;
        if (obj.pool == null)
            MakeInstance(obj);
        // Destroyed in play: the entry goes when its cell is parked.
        if (!obj.pool[0])
            return;

        if (obj.worldObject)
            obj.worldObject.parameters.CopyFrom(obj.parameters);
        obj.pool[0].transform.SetParent(null);
    }

    /// <summary>
    /// Parking runs the object's OnDisable, which writes its state; that state is kept in the
    /// entry. Returns false when the instance was destroyed in play.
    /// </summary>
    bool HideObject(CWorldGameObject obj)
    {
        if (obj.pool == null)
            return true;
        if (!obj.pool[0])
            return false;

        obj.pool[0].transform.SetParent(poolObject.transform);
        if (obj.worldObject)
        {
            obj.parameters.CopyFrom(obj.worldObject.parameters);
            if (obj.parameters.replaceNeeded)
            {
                obj.position = obj.pool[0].transform.position;
                obj.rotation = obj.pool[0].transform.rotation;
            }
        }
        return true;
    }

    int CellIndex(float coordinate)
    {
        return Mathf.Clamp(Mathf.RoundToInt(coordinate / cellSize), 0, worldSize - 1);
    }

    /// <summary>
    /// The cell type under a position; off the map counts as water (0).
    /// </summary>
    public float GetSurfaceColorAt(Vector3 position)
    {
        int x = Mathf.RoundToInt(position.x / cellSize);
        int y = Mathf.RoundToInt(position.z / cellSize);
        if (x < 0 || y < 0 || x >= worldSize || y >= worldSize)
            return 0f;
        return cellColorsMap[x][y].cellType;
    }

    /// <summary>
    /// The centre of the nearest cell within radius cells whose type is color (or, with
    /// exceptColor, is not color), at the given position's height. Rings are searched outward, so
    /// the first hit is the nearest. found is false and position comes back when there is none.
    /// </summary>
    public Vector3 FindColorCellAround(Vector3 position, float color, bool exceptColor, int radius, out bool found)
    {
        int cx = Mathf.RoundToInt(position.x / cellSize);
        int cy = Mathf.RoundToInt(position.z / cellSize);
        for (int r = 0; r <= radius; r++)
        {
            for (int x = cx - r; x <= cx + r; x++)
            {
                for (int y = cy - r; y <= cy + r; y++)
                {
                    // Only the ring at distance r; the nearer ones were searched before.
                    if (Mathf.Abs(x - cx) != r && Mathf.Abs(y - cy) != r)
                        continue;
                    if (x < 0 || y < 0 || x >= worldSize || y >= worldSize)
                        continue;
                    if ((cellColorsMap[x][y].cellType == color) != exceptColor)
                    {
                        found = true;
                        return new Vector3(x * cellSize, position.y, y * cellSize);
                    }
                }
            }
        }
        found = false;
        return position;
    }

    /// <summary>
    /// Puts the player on the nearest land cell.
    /// </summary>
    public void MovePlayerBackToSurface()
    {
        bool found;
        Vector3 land = FindColorCellAround(player.transform.position, 0, true, worldSize, out found);
        if (found)
            player.transform.position = land;
    }

    /// <summary>
    /// Refreshes what the AI agents walk on. The engine's navigation here has no baked mesh
    /// (agents walk straight, every point samples as walkable), so there is nothing to rebuild,
    /// now or after the delay.
    /// </summary>
    public void UpdateNavigation(float delay = 0f)
    {
    }

    /// <summary>
    /// Marks the cells within discoverRadius of the player discovered and redraws the map.
    /// </summary>
    public void UpdateMap()
    {
        int px = CellIndex(player.transform.position.x);
        int py = CellIndex(player.transform.position.z);
        for (int x = Mathf.Max(0, px - discoverRadius); x <= Mathf.Min(worldSize - 1, px + discoverRadius); x++)
        {
            for (int y = Mathf.Max(0, py - discoverRadius); y <= Mathf.Min(worldSize - 1, py + discoverRadius); y++)
            {
                cells[x][y].discovered = true;
            }
        }
        gameManager.mapDrawer.DrawMap();
    }

    /// <summary>
    /// Writes the whole world, the player, quests, dialogues and the clock to quick.json. The
    /// saving message the day-night cycle showed hides itself (CAutoDeactivate).
    /// </summary>
    public void QuickSave()
    {
        // Live objects write their state in OnDisable: the shown ones are parked and shown again.
        foreach (CWorldCell cell in activeCells)
        {
            HideCell(cell);
            ShowCell(cell);
        }
        List<CWorldObjectBaseParameters> detaches = new List<CWorldObjectBaseParameters>();
        foreach (CWorldGameObject monument in monumentsObjects)
        {
            if (monument.pool[0].activeInHierarchy)
            {
                HideObject(monument);
                ShowObject(monument);
            }
            foreach (CWorldObjectBase part in monument.pool[0].GetComponentsInChildren<CWorldObjectBase>(true))
            {
                if (part != monument.worldObject)
                    detaches.Add(part.parameters);
            }
        }
        monumentDetaches = detaches;

        CWorldJSON save = new CWorldJSON();
        save.worldSize = worldSize;
        foreach (List<CWorldCell> column in cells)
        {
            save.cells.AddRange(column);
        }
        save.currentDayTime = gameManager.dayNightCycle.currentDayTime;
        save.currentDay = gameManager.dayNightCycle.currentDay;
        save.playerPosition = player.transform.position;
        save.monumentsObjects = monumentsObjects;
        save.playerStats = gameManager.playerStats.parameters;
        save.inventoryBackpack = gameManager.playerInventory.inventoryBackpack.Content;
        save.inventoryQuickbar = gameManager.playerInventory.inventoryQuickbar.Content;
        save.inventoryRecepies = gameManager.playerInventory.inventoryRecepies.Content;
        save.inventoryQuest = gameManager.playerInventory.inventoryQuest.Content;
        save.questsActive = gameManager.questDataBase.questsActive;
        save.questsDone = gameManager.questDataBase.questsDone;
        save.monumentDetaches = monumentDetaches;
        save.questDialoguesStartStory = new List<string>();
        foreach (CQuestDialogueDataBase dialogue in questDialogues)
        {
            save.questDialoguesStartStory.Add(dialogue.currentQuestJson);
        }
        save.weatherCurrent = gameManager.dayNightCycle.weatherCurrent;

        File.WriteAllText(SavePath, JsonUtility.ToJson(save));
    }

    /// <summary>
    /// Permadeath: the save file goes, so the menu's load button is off next time.
    /// </summary>
    public void RemoveGameSave()
    {
        File.Delete(SavePath);
    }
}
