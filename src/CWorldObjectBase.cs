/*
 * Base component for objects placed in the world. On Awake it finds the game manager and then
 * hands over to the overridable AfterAwake, and it decides whether the object may be built on a
 * given surface value. CWorldObjectBaseParameters is the serializable block of per-object values
 * that CopyFrom moves between instances, including item contents kept as id and count pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CWorldObjectBase : MonoBehaviour
{
    [HideInInspector]
    public CGameManager gameManager;

    [Header("Синхронизируемые параметры:")]
    public CWorldObjectBaseParameters parameters;

    [Header("Параметры влияния на поверхность (для монументов):")]
    public int surfaceBlockX;
    public int surfaceBlockY;
    public bool surfaceBlock = true;

    public bool searchForSurface;
    public bool recoloring = true;
    public float recolorColor;

    public bool noNeedToSaveOnMap;

    public List<float> allowedSurfacesToBuild;

    /// <summary>
    /// Awake is not virtual, so subclasses put their start-up work in AfterAwake, which runs after
    /// the lookup. gameManager stays null when no object named GAMEMANAGER is in the scene.
    /// </summary>
    public void Awake()
    {
        GameObject manager = GameObject.Find("GAMEMANAGER");
        if (manager)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }

        AfterAwake();
    }
    public virtual void AfterAwake()
    {

    }

    /// <summary>
    /// A null or empty list allows every surface. Otherwise the surface must equal one entry
    /// exactly; for example, the list {0.25, 0.5} accepts 0.5 and rejects 0.75.
    /// </summary>
    public bool CheckIfCanBuildOnThisSurface(float surface)
    {
        if (allowedSurfacesToBuild == null || allowedSurfacesToBuild.Count == 0)
            return true;

        foreach (float surf in allowedSurfacesToBuild)
        {
            if (surf == surface)
                return true;
        }

        return false;
    }

}

[Serializable]
public class CWorldObjectBaseParameters
{
    public bool destroyNeeded;

    [Header("Нужно ли пересохранять координаты:")]
    public bool replaceNeeded;


    public string stringVarible01 = string.Empty;
    public string stringVarible02 = string.Empty;
    [Header("Именя параметров ниже могут не соответствовать применению в коде:")]
    public float health;
    public int type;
    public BIITemShort[] ItemsContentById;
    public float floatVarible02;
    public float floatVarible03;
    public int intVarible01;
    public int intVarible02;
    public int intVarible03;
    public float time;
    public bool boolVarible01;
    public bool boolVarible02;
    public bool armed;
    public string textNote = string.Empty;

    /// <summary>
    /// A null source leaves this instance unchanged. Otherwise every scalar and string field is
    /// overwritten.
    /// </summary>
    public void CopyFrom(CWorldObjectBaseParameters from)
    {
        if (from == null) return;

        type = from.type;
        replaceNeeded = from.replaceNeeded;
        destroyNeeded = from.destroyNeeded;
        health = from.health;
        floatVarible02 = from.floatVarible02;
        floatVarible03 = from.floatVarible03;
        intVarible01 = from.intVarible01;
        intVarible02 = from.intVarible02;
        intVarible03 = from.intVarible03;
        stringVarible01 = from.stringVarible01;
        stringVarible02 = from.stringVarible02;
        boolVarible01 = from.boolVarible01;
        boolVarible02 = from.boolVarible02;
        time = from.time;
        armed = from.armed;
        textNote = from.textNote;

        // Item contents are copied only when the source has some, so an empty or null source array
        // leaves the current contents as they are. The destination array is reallocated only when
        // it is shorter. Id and count are copied into its own entries rather than sharing the
        // source's objects. Example: with a destination of 5 entries and a source of 3, entries 0
        // to 2 are overwritten and entries 3 and 4 keep their old values.
        if (from.ItemsContentById != null && from.ItemsContentById.Length > 0)
        {
            if (ItemsContentById == null || ItemsContentById.Length < from.ItemsContentById.Length)
            {
                ItemsContentById = new BIITemShort[from.ItemsContentById.Length];
                for (int i = 0; i < ItemsContentById.Length; i++)
                {
                    ItemsContentById[i] = new BIITemShort();
                }
            }

            for (int i = 0; i < ItemsContentById.Length; i++)
            {
                if (from.ItemsContentById != null && from.ItemsContentById.Length > i)
                {
                    ItemsContentById[i].id = from.ItemsContentById[i].id;
                    ItemsContentById[i].count = from.ItemsContentById[i].count;
                }
            }
        }
    }
}
