/*
 * Declares the serializable save data. CWorldJSON gathers the grid of CWorldCell entries, each
 * holding its placed CWorldGameObject records, along with time of day, player state, inventories,
 * quests and weather. CWorldGameObject also carries spawn and pool settings, but its copy
 * constructor keeps only type, prefab, name, position and rotation.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class CWorldJSON
{
    public int worldSize;
    public List<CWorldCell> cells = new List<CWorldCell>();
    /// <summary>
    /// A new world starts on day 1 with time value 5.
    /// </summary>
    public float currentDayTime = 5;
    public int currentDay = 1;

    public Vector3 playerPosition;

    public List<CWorldGameObject> monumentsObjects;

    public CPlayerStatsParameters playerStats;

    public BIItem[] inventoryBackpack;
    public BIItem[] inventoryQuickbar;
    public BIItem[] inventoryRecepies;
    public BIItem[] inventoryQuest;

    public List<CQuest> questsActive;
    public List<CQuest> questsDone;

    public List<CWorldObjectBaseParameters> monumentDetaches;

    public List<string> questDialoguesStartStory;

    public EWeatherStates weatherCurrent;
}

[Serializable]
public class CWorldCell
{
    public bool isActive;
    public bool monumentOccupied;
    public bool discovered;
    public int x;
    public int y;
    public float cellType;

    public List<CWorldGameObject> objects;

    public CWorldCell()
    {
        objects = new List<CWorldGameObject>();
    }

    public void AddObject(CWorldGameObject obj)
    {
        objects.Add(obj);
    }

    /// <summary>
    /// AddObject stores the caller's instance, while this stores a copy, so later changes to obj do
    /// not reach the cell. The copy holds only the fields the copy constructor sets.
    /// </summary>
    public void AddObjectAsNew(CWorldGameObject obj)
    {
        objects.Add(new CWorldGameObject(obj));
    }
}

[Serializable]
public class CWorldGameObject
{
    public EWorldGameObjectType type;
    public GameObject prefab;

    [HideInInspector] public String prefabName;
    [HideInInspector] public CWorldObjectBase worldObject;
    [HideInInspector] public CWorldObjectBaseParameters parameters;

    [HideInInspector] public Vector3 position;
    [HideInInspector] public Quaternion rotation;

    [Tooltip("Кратно 0.25")]
    public float cellTypeIndex = 0.25f;
    [Range(1, 2200)]
    public int poolSize = 1;
    public int poolResizedSize = 1;
    [Range(0, 100)]
    public float spawnChance = 1;
    [HideInInspector] public GameObject[] pool;
    [HideInInspector] public CWorldGameObject poolLocation;

    public bool recolorNeeded = true;
    public int monumentsMaxCount = 1;

    public CWorldGameObject()
    {

    }

    /// <summary>
    /// obj.prefab must be set, since its name is read into prefabName. Pool, spawn, parameters and
    /// worldObject fields fall back to their declared defaults.
    /// </summary>
    public CWorldGameObject(CWorldGameObject obj)
    {
        type = obj.type;
        prefab = obj.prefab;
        prefabName = prefab.name;

        position = obj.position;
        rotation = obj.rotation;
    }
}

[Serializable]
public class CSurfaceMaterial
{
    public Color[] colors;
    public float materialWorldLevel;
    public float materialColor = 0.25f;
}
