/*
 * Builds a square grid of biome values from a Voronoi generator whose cell values come from a
 * random table through Pseudo. GenerateMap runs two passes. The first pass allows more biome
 * values and is used to flood chosen zones to water (0). The second pass redraws the table with
 * the original count and rewrites only non-water cells. Corner rules then recolour whole zones,
 * and a texture is drawn from the noise. cellMap is indexed [x][y] and is what MapObjectsPlacer
 * reads afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using CoherentNoise;
using CoherentNoise.Generation.Voronoi;
using CoherentNoise.Texturing;
using System;

/// <summary>
/// Generation of procedural map. Algoritm - voranoi cells.
/// </summary>
public class MapGenerator : MonoBehaviour {

    public Texture2D Ramp;

    public int seedGlobal = 123;
    public float mapSize = 100;
    public int biomesMax = 3; //5 - Следить за тем, чтоб biomesMax не был слишком мал, не смог забрать количество слишком больших биомов.
    public int islandBorder = 1;
    public int islandFrequency = 25;
    public int id;
    public bool isIsland;

    private int counter;

    Generator currentGen;

    List<List<float>> biomes;

    public List<List<MapCell>> cellMap;

    public List<float> colorsAllowedAtLT;
    public List<float> colorsAllowedAtRT;
    public List<float> colorsAllowedAtLB;
    public List<float> colorsAllowedAtRB;

    /// <summary>
    /// Looks up the value for the Voronoi cell at integer coordinates (a, b) in the biome table,
    /// shifted by one. In island mode, cells within islandBorder of either edge of an
    /// islandFrequency-wide grid return 0. Any index outside the table returns 1. Example with
    /// islandFrequency 25 and islandBorder 1: an a of 0 or 24 gives 0, and an a of 5 reads
    /// biomes[6].
    /// </summary>
    float Pseudo(int a, int b)
    {
        try
        {
            if (isIsland)
            {
                if (a < islandBorder) return 0;
                if (a > islandFrequency - islandBorder - 1) return 0;
                if (b < islandBorder) return 0;
                if (b > islandFrequency - islandBorder - 1) return 0;
            }
            return biomes[(a + 1)][(b + 1)];
        }
        catch(ArgumentOutOfRangeException)
        {
            return 1f;
        }
    }

    /// <summary>
    /// Fills a biomesCount by biomesCount table with multiples of 0.25. The integer Random.Range
    /// excludes its upper bound, so a biomesMax of 3 yields 0.25 or 0.5, and a biomesMax of 4 can
    /// also yield 0.75. A roll of 0.75 is redrawn once, which makes that value rarer but still
    /// possible.
    /// </summary>
    void BiomesCreation(int biomesCount)
    {
        biomes = new List<List<float>>();
        for (int j = 0; j < biomesCount; j++)
        {
            List<float> tmpPointList = new List<float>();

            for (int i = 0; i < biomesCount; i++)
            {
                float index = 0.25f * UnityEngine.Random.Range(1, biomesMax);
                if (index == 0.75f) index = 0.25f * UnityEngine.Random.Range(1, biomesMax);
                tmpPointList.Add(index);
            }

            biomes.Add(tmpPointList);
        }
    }
    void MapGeneration()
    {
        cellMap = new List<List<MapCell>>();
        for (int x = 0; x < mapSize; x++)
        {
            List<MapCell> tmpRow = new List<MapCell>();
            for (int y = 0; y < mapSize; y++)
            {
                float color = GetColorOfCoords(x / mapSize, y / mapSize);
                tmpRow.Add(new MapCell(color));
            }
            cellMap.Add(tmpRow);
        }
    }

    /// <summary>
    /// This must follow MapGeneration, since it only rewrites cells that already exist. Water cells
    /// stay 0, so the zones flooded in the first pass survive.
    /// </summary>
    void MapGenerationExceptWater()
    {
        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                float color = GetColorOfCoords(x / mapSize, y / mapSize);
                if (cellMap[x][y].cellType != 0)
                    cellMap[x][y].cellType = color;
            }
        }
    }
    /// <summary>
    /// Get biome color 0 until 1.
    /// </summary>
    /// <param name="x">X coords</param>
    /// <param name="y">Y coords</param>
    /// <returns></returns>
    public float GetColorOfCoords(float x, float y)
    {
        return currentGen.GetValue(new Vector3(x, y, 0));
    }

    public void GenerateMap()
    {
        counter = 0;
        // Pseudo is passed as a delegate and reads the biomes field on every query, so rebuilding
        // biomes later changes what this same generator returns.
        VoronoiCells2D voroGen = new VoronoiCells2D(seedGlobal, Pseudo);
        voroGen.Period = 0;
        voroGen.Frequency = islandFrequency;
        int savedBiomesMax = biomesMax;
        // Mathf.RoundToInt rounds halves to the even number, so the default 3 becomes 4 here, and
        // this pass can produce 0.75.
        biomesMax = Mathf.RoundToInt(biomesMax*1.5f); //Уменьшение количества различных биомов при расчете воды
        BiomesCreation(25);
        currentGen = voroGen.Translate(0, 0, 0);

        MapGeneration();

        // Flood-fills to water the zone under each of five sample points. With mapSize 100,
        // waterOtstup is 33 and newSize is 99, so the points are (16,16), (33,33), (33,66),
        // (66,33) and (66,66). A zone already at 0 is skipped by RecolorAt. Any exception in this
        // block is swallowed and generation continues.
        int waterOtstup = Mathf.RoundToInt(mapSize / 3f);
        int newSize = Mathf.RoundToInt(mapSize);
        newSize = newSize - 1;
        try
        {
            RecolorAt(waterOtstup / 2, waterOtstup / 2, cellMap[waterOtstup / 2][waterOtstup / 2].cellType, 0);
            RecolorAt(waterOtstup, waterOtstup, cellMap[waterOtstup][waterOtstup].cellType, 0);
            RecolorAt(waterOtstup, newSize - waterOtstup, cellMap[waterOtstup][newSize - waterOtstup].cellType, 0);
            RecolorAt(newSize - waterOtstup, waterOtstup, cellMap[newSize - waterOtstup][waterOtstup].cellType, 0);
            RecolorAt(newSize - waterOtstup, newSize - waterOtstup, cellMap[newSize - waterOtstup][newSize - waterOtstup].cellType, 0);
        }
        catch (Exception)
        {

        }

        biomesMax = savedBiomesMax;

        // In the second pass, the original biomesMax draws a fresh table, and only land cells take
        // its values, so the water layout stays while the land colours change.
        BiomesCreation(25);
        currentGen = voroGen.Translate(0, 0, 0);

        MapGenerationExceptWater();

        RecolorByCorner();

        // The texture is sampled from currentGen, not from cellMap, so it shows the second-pass
        // noise without the flooding or corner recolouring.
        GetComponent<Renderer>().material.mainTexture = TextureMaker.RampTexture(800, 800, currentGen, Ramp);
    }

    /// <summary>
    /// Recolor near cells of 1 type in to 2 type by (x, y) recolor cell.
    /// </summary>
    /// <param name="x">Recolor cell X coord.</param>
    /// <param name="y">Recolor cell Y coord.</param>
    /// <param name="oldCellType">Recolor from.</param>
    /// <param name="newCellType">Recolor to.</param>
    public void RecolorAt(int x, int y, float oldCellType, float newCellType)
    {
        // This is a recursive four-way flood fill: every cell joined to (x, y) through equal
        // cellType values becomes newCellType. Returning early when both types are equal keeps the
        // fill from revisiting cells endlessly. Recursion depth grows with the size of the zone.
        if (oldCellType == newCellType)
            return;

        if (cellMap[x][y].cellType == oldCellType)
        {
            if (cellMap[x][y].cellType != newCellType)
            {
                cellMap[x][y].cellType = newCellType;

                if (x + 1 < mapSize && cellMap[x + 1][y].cellType == oldCellType)
                    RecolorAt(x + 1, y, oldCellType, newCellType);
                if (x - 1 >= 0 && cellMap[x - 1][y].cellType == oldCellType)
                    RecolorAt(x - 1, y, oldCellType, newCellType);
                if (y + 1 < mapSize && cellMap[x][y + 1].cellType == oldCellType)
                    RecolorAt(x, y + 1, oldCellType, newCellType);
                if (y - 1 >= 0 && cellMap[x][y - 1].cellType == oldCellType)
                    RecolorAt(x, y - 1, oldCellType, newCellType);
            }
        }
    }

    /// <summary>
    /// Sets index 0 of every row, the y = 0 edge, to water.
    /// </summary>
    public void MakeIsland()
    {
        for (int i = 0; i < mapSize; i++)
            cellMap[i][0].cellType = 0;
    }

	/// <summary>
	/// Scans row y along x. Each land cell records its colour. At the first water cell after land,
	/// it checks once whether land appears later in the row; if so, it paints that water run and
	/// rows y - 1 and y + 1 with the last land colour. y must lie between 1 and mapSize - 2.
	/// Example: the row 0.5, 0, 0, 0.25 turns both zeros into 0.5 in all three rows. Leading water
	/// before any land is left alone.
	/// </summary>
	public void MakeBridgesAtY(int y)
	{
		float currentColor = 0;
		bool canMake  = false;
		bool isChecked = false;

		for (int i = 0; i < mapSize; i++)
		{
			if(cellMap[i][y].cellType != 0)
			{
				currentColor = cellMap[i][y].cellType;
				isChecked = false;
				canMake = false;
				continue;
			}
			else
			{
				if (currentColor == 0)
					continue;

				if (isChecked == false)
				{
					canMake = CheckIfCanBridgeY(i, y);
					isChecked = true;
					
				}

				if (canMake)
				{
					cellMap[i][y].cellType = currentColor;
					cellMap[i][y + 1].cellType  = currentColor;
					cellMap[i][y - 1].cellType  = currentColor;
				}

				continue;
			}
		}
	}

	public bool CheckIfCanBridgeY(int x, int y)
	{
		for (int i = x; i < mapSize; i++)
		{
			if (cellMap[i][y].cellType != 0)
			{
				return true;
			}
		}

		return false;
	}

	void Start () {
		
	}

    /// <summary>
    /// Samples every 15th cell in the top-left (x and y below 150 and below mapSize) and from x 300
    /// on, and recolours whole zones whose colour is not allowed at that corner. Water and zero
    /// results are left alone.
    /// </summary>
    void RecolorByCorner()
    {
        float allowedColor = 0f;
        for (int x = 0; x < 150 && x < mapSize; x += 15)
        {
            for (int y = 0; y < 150 && y < mapSize; y += 15)
            {
                allowedColor = GetAllowedColor(cellMap[x][y].cellType, colorsAllowedAtLT);

                // The recolour is skipped when the chosen colour is 0 or the cell is water, so
                // corner rules never create or remove water.
                if ((cellMap[x][y].cellType != allowedColor) && (allowedColor != 0f) && (cellMap[x][y].cellType != 0f))
                    RecolorAt(x, y, cellMap[x][y].cellType, allowedColor);
            }
        }

        for (int x = 300; x < mapSize; x += 15)
        {
            for (int y = 0; y < 150; y += 15)
            {
                allowedColor = GetAllowedColor(cellMap[x][y].cellType, colorsAllowedAtRT);

                if ((cellMap[x][y].cellType != allowedColor) && (allowedColor != 0f) && (cellMap[x][y].cellType != 0f))
                    RecolorAt(x, y, cellMap[x][y].cellType, allowedColor);
            }
        }
    }

    /// <summary>
    /// Returns colorAlready when it is in colorsList, and otherwise a random entry, so the list
    /// must then be non-empty. Example: with {0.25, 0.5}, 0.5 is kept and 0.75 becomes 0.25 or 0.5.
    /// </summary>
    float GetAllowedColor(float colorAlready, List<float> colorsList)
    {
        bool isAllowed = false;
        foreach(float c in colorsList)
        {
            if (c == colorAlready)
                isAllowed = true;
        }

        if (!isAllowed)
            return colorsList[UnityEngine.Random.Range(0, colorsList.Count)];
        
        return colorAlready;
    }
}
