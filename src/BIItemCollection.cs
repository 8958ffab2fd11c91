/*
 * Holds the game's item catalog as five arrays (pickable, weapons, structures, recipes, quest
 * items) and answers lookups by id. On Awake it can replace the arrays set in the inspector with
 * items built from a JSON resource parsed into JItemsData. It then fills each recipe's name and
 * texts from the item that recipe crafts. GetItemById returns the stored item itself, while
 * FillItemParameters copies it into an item the caller supplies; both search the arrays in the
 * same fixed order.
 */
using UnityEngine;

/// <summary>
/// Cодержит коллекции перемещаемых итемов для размещения в контейнерах инвентаря
/// </summary>
public class BIItemCollection : MonoBehaviour 
{
    /// <summary>
    /// When true, Awake calls LoadFromJSON and, on success, rebuilds all five arrays from the file;
    /// on failure the arrays set in the inspector are kept.
    /// </summary>
    public bool loadFromJsonFile;
    /// <summary>
    /// Resources path of the JSON file read by LoadFromJSON.
    /// </summary>
    public string gameDataFileName;

	[Header("Коллекции итемов:")]
	public string jsonFileForUpdate;
    public BIItem [] pickableCollection ;
	public BIItem [] weaponsCollection ;
	//////////////////////////////
	// Строительные элементы 
	//////////////////////////////
    public BIItem [] structuresCollection ;
	//////////////////////////////
	// Информация о рецептах крафтинга
	//////////////////////////////
    public BIItem [] recipesCollection ;
    //////////////////////////////
    //Массив объектов квестовых итемов
    //////////////////////////////
    public BIItem[] questItemsCollection ;


    /// <summary>
    /// Result of the last JSON parse, written by LoadFromJSON and UpdateDataFromJSON and read by
    /// Awake.
    /// </summary>
    private JItemsData loadedData;

    public void Awake()
    {
        if(loadFromJsonFile)
        {
            if(LoadFromJSON())
            {
                // Each entry becomes a new BIItem filled through CopyValuesFrom, so the arrays
                // hold BIItem objects rather than the parsed JItemData entries; the same pattern
                // repeats for the other four arrays.
                pickableCollection = new BIItem[loadedData.pickableCollection.Length];
                for (int index = 0; index < loadedData.pickableCollection.Length; index++)
                {
                    pickableCollection[index] = new BIItem();
                    pickableCollection[index].CopyValuesFrom(loadedData.pickableCollection[index]);
                }
                weaponsCollection = new BIItem[loadedData.weaponsCollection.Length];
                for (int index = 0; index < loadedData.weaponsCollection.Length; index++)
                {
                    weaponsCollection[index] = new BIItem();
                    weaponsCollection[index].CopyValuesFrom(loadedData.weaponsCollection[index]);
                }
                structuresCollection = new BIItem[loadedData.structuresCollection.Length];
                for (int index = 0; index < loadedData.structuresCollection.Length; index++)
                {
                    structuresCollection[index] = new BIItem();
                    structuresCollection[index].CopyValuesFrom(loadedData.structuresCollection[index]);
                }
                recipesCollection = new BIItem[loadedData.recipesCollection.Length];
                for (int index = 0; index < loadedData.recipesCollection.Length; index++)
                {
                    recipesCollection[index] = new BIItem();
                    recipesCollection[index].CopyValuesFrom(loadedData.recipesCollection[index]);
                }
                questItemsCollection = new BIItem[loadedData.questItemsCollection.Length];
                for (int index = 0; index < loadedData.questItemsCollection.Length; index++)
                {
                    questItemsCollection[index] = new BIItem();
                    questItemsCollection[index].CopyValuesFrom(loadedData.questItemsCollection[index]);
                }
            }
        }

        // Runs whether or not JSON was loaded. Each recipe takes its name, localized name and
        // description from the item whose id equals its idCraft, so the crafted item must be
        // findable by GetItemById. The recipe's stack limit is set to 1000 whatever the data says.
        foreach(BIItem recipe in recipesCollection)
        {
            BIItem item = GetItemById(recipe.idCraft);
            recipe.name = item.name;
            recipe.localizedName = item.localizedName;
            recipe.localizedDescription = item.localizedDescription;
            recipe.stackMaxSize = 1000;
        }
    }

    //поиск параметров предмета по id 
    public bool FillItemParameters(int id, BIItem item)
	{
        int length = pickableCollection.Length;
        for(int i = 0; i < length; i++)
        {
            if(pickableCollection[i].id == id)
            {
                item.CopyValuesFrom(pickableCollection[i]);
                return true;
            }
        }

        length = weaponsCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (weaponsCollection[i].id == id)
            {
                item.CopyValuesFrom(weaponsCollection[i]);
                // A weapon filled from the catalog starts at full durability, because
                // durabilityCurrent is set to durability after the copy.
                item.durabilityCurrent = item.durability;
                return true;
            }
        }

        length = structuresCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (structuresCollection[i].id == id)
            {
                item.CopyValuesFrom(structuresCollection[i]);
                return true;
            }
        }

        length = recipesCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (recipesCollection[i].id == id)
            {
                item.CopyValuesFrom(recipesCollection[i]);
                return true;
            }
        }

        length = questItemsCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (questItemsCollection[i].id == id)
            {
                item.CopyValuesFrom(questItemsCollection[i]);
                return true;
            }
        }

        return false;
	}

    /// <summary>
    /// Reads the text asset and parses it with JsonUtility into loadedData. It reports success only
    /// when parsing gave an object whose pickable array has at least one entry; an empty pickable
    /// list counts as failure and is logged.
    /// </summary>
    public bool LoadFromJSON()
    {
        // The name is a path under a Resources folder, without extension. If the asset is missing,
        // file is null and the next line throws.
        TextAsset file = Resources.Load(gameDataFileName) as TextAsset;
        string loaded = file.ToString();

        loadedData = JsonUtility.FromJson<JItemsData>(loaded);

        if (loadedData != null && loadedData.pickableCollection.Length > 0)
        {
            return true;
        }
        else
        {
            Debug.LogError("Cannot load game data!");
            return false;
        }
    }

    /// <summary>
    /// Uses the same search order and first-match rule as FillItemParameters, but returns the
    /// stored instance rather than a copy. Changes made through the result therefore change the
    /// catalog for every later lookup. Returns null when the id is absent.
    /// </summary>
    public BIItem GetItemById(int id)
    {
        int length = pickableCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (pickableCollection[i].id == id)
            {
                return pickableCollection[i];
            }
        }

        length = weaponsCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (weaponsCollection[i].id == id)
            {
                return weaponsCollection[i];
            }
        }

        length = structuresCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (structuresCollection[i].id == id)
            {
                return structuresCollection[i];
            }
        }

        length = recipesCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (recipesCollection[i].id == id)
            {
                return recipesCollection[i];
            }
        }

        length = questItemsCollection.Length;
        for (int i = 0; i < length; i++)
        {
            if (questItemsCollection[i].id == id)
            {
                return questItemsCollection[i];
            }
        }


        return null;
    }

	public void UpdateDataFromJSON()
	{
       // Names of at most two characters skip the load.
       if (jsonFileForUpdate.Length > 2)
       {
           TextAsset file = Resources.Load(jsonFileForUpdate) as TextAsset;
           string loaded = file.ToString();
  
           loadedData = JsonUtility.FromJson<JItemsData>(loaded);

  
           if (loadedData != null && loadedData.pickableCollection.Length > 0)
           {
           }
       }
	}   
}
