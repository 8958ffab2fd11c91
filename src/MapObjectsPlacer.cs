/*
 * Turns the generated grid into scene objects. Start asks the MapGenerator on the same object for
 * a map and places one surface prefab per land cell. It then scatters gatherable and decorative
 * objects and finally builds a wall mesh along the land's edges. MapCell holds one grid value: 0
 * for water, or a multiple of 0.25 for land. mapSize here is the generator's value truncated to an
 * int, and every pass walks that same x and y range. Surfaces and objects are spaced by cellGap,
 * while the border mesh uses its own cell size of 2.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The generator and placer read and write only cellType. size, full and objectList keep their
/// constructor values.
/// </summary>
public class MapCell
{
    public int size = 1;
    public float cellType;

    public bool full;
    public List<GameObject> objectList;

    public MapCell(float ct)
    {
        objectList = new List<GameObject>();
        full = false;
        cellType = ct;
    }
}

/// <summary>
/// Placer of objects on map.
/// </summary>
public class MapObjectsPlacer : MonoBehaviour {

    MapGenerator generator;

    public GameObject borderMeshObject;

    public List<GameObject> surfaces;

    public List<CGatherableObject> gatherableObjects;
    public List<CSpawnableObject> nonInteractiveObjects;

    public float cellGap = 10f;

    int mapSize = 1;

    /// <summary>
    /// GenerateMap must run before cellMap is read, and mapSize must be set before the spawn
    /// passes, which loop over it.
    /// </summary>
    void Start () {
        generator = GetComponent<MapGenerator>();
        generator.GenerateMap();

        List<List<MapCell>> mapArray = generator.cellMap;
        mapSize = (int)generator.mapSize;

        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                if (mapArray[x][y].cellType == 0) continue;

                // Land values map in order to surfaces[0] through [3]: 0.25, 0.5, 0.75 and 1.
                // Exact comparison works because multiples of 0.25 are exactly representable. The
                // prefab keeps its own y, while grid x and y become world x and z; with cellGap
                // 10, cell (3, 5) lands at (30, y, 50). Any other value places nothing.
                if (mapArray[x][y].cellType == 0.25)
                {
                    GameObject surface1 = Instantiate(surfaces[0]);
                    surface1.transform.position = new Vector3(x * (cellGap), surface1.transform.position.y, y * (cellGap));
                    continue;
                }
                if (mapArray[x][y].cellType == 0.5)
                {
                    GameObject surface2 = Instantiate(surfaces[1]);
                    surface2.transform.position = new Vector3(x * (cellGap), surface2.transform.position.y, y * (cellGap));
                    continue;
                }
                if (mapArray[x][y].cellType == 0.75)
                {
                    GameObject surface3 = Instantiate(surfaces[2]);
                    surface3.transform.position = new Vector3(x * (cellGap), surface3.transform.position.y, y * (cellGap));
                    continue;
                }
                if (mapArray[x][y].cellType == 1)
                {
                    GameObject surface4 = Instantiate(surfaces[3]);
                    surface4.transform.position = new Vector3(x * (cellGap), surface4.transform.position.y, y * (cellGap));
                    continue;
                }
            }
        }

        SpawnGatherableObjects();
        SpawnNonInteractiveObjects();

        if (borderMeshObject != null)
        {
            // Uses a cell size of 2, a corner inset of 0.6 and a wall height of 5. The same mesh
            // goes to the MeshFilter and the MeshCollider, so borderMeshObject needs both
            // components.
            Mesh borderMesh = GenerateBorderMesh(mapArray, mapSize, 2f, 0.6f, 5f);
            borderMeshObject.GetComponent<MeshFilter>().mesh = borderMesh;
            borderMeshObject.GetComponent<MeshCollider>().sharedMesh = borderMesh;
        }
    }

    /// <summary>
    /// For each cell, the list is tried in order. The first entry whose cellSpawnType equals the
    /// cell value and whose Random.Range(0, spawnChance) roll is 0 gets spawned. After that,
    /// alreadySpawned stops later entries from being rolled, so a cell gets at most one object and
    /// earlier entries take priority.
    /// </summary>
    void SpawnGatherableObjects()
    {
        List<List<MapCell>> mapArray = generator.cellMap;
        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                bool alreadySpawned = false;
                foreach(CGatherableObject obj in gatherableObjects)
                {
                    if (alreadySpawned == false)
                    {
                        if (mapArray[x][y].cellType == obj.cellSpawnType && Random.Range(0, obj.spawnChance) == 0)
                        {
                            GameObject spawnedObject = Instantiate(obj.gameObject);
                            spawnedObject.transform.position = new Vector3(x * (cellGap), spawnedObject.transform.position.y, y * (cellGap));

                            // Adds the same random amount from 0 to 0.3 to every axis of the
                            // prefab's scale; for example, a scale of 1 ends between 1 and 1.3.
                            float tmpScaleFactor = Random.Range(0f, 0.3f);
                            spawnedObject.transform.localScale += new Vector3(tmpScaleFactor, tmpScaleFactor, tmpScaleFactor);

                            alreadySpawned = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same selection as SpawnGatherableObjects, but over nonInteractiveObjects. The two
    /// passes run independently, so one cell may receive one object from each list.
    /// </summary>
    void SpawnNonInteractiveObjects()
    {
        List<List<MapCell>> mapArray = generator.cellMap;
        for (int x = 0; x < mapSize; x++)
        {
            for (int y = 0; y < mapSize; y++)
            {
                bool alreadySpawned = false;
                foreach (CSpawnableObject obj in nonInteractiveObjects)
                {
                    if (alreadySpawned == false)
                    {
                        if (mapArray[x][y].cellType == obj.cellSpawnType && Random.Range(0, obj.spawnChance) == 0)
                        {
                            GameObject spawnedObject = Instantiate(obj.gameObject);
                            spawnedObject.transform.position = new Vector3(x * (cellGap), spawnedObject.transform.position.y, y * (cellGap));

                            float tmpScaleFactor = Random.Range(0f, 0.3f);
                            spawnedObject.transform.localScale += new Vector3(tmpScaleFactor, tmpScaleFactor, tmpScaleFactor);

                            alreadySpawned = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Create Mesh based on map. Creates border from each cell to empty air and to neighbour land cells.
    /// </summary>
    /// <param name="cellMap">Map data</param>
    /// <param name="cellCount">Map size</param>
    /// <param name="cellSize">Cell size</param>
    /// <param name="cellSizeGap">Vertices delta value</param>
    /// <param name="cellHeight"> Cell height </param>
    /// <returns></returns>
    public Mesh GenerateBorderMesh(List<List<MapCell>> cellMap, int cellCount, float cellSize, float cellSizeGap, float cellHeight)
    {
        // For each land cell, adds a vertical quad of height cellHeight on every side that faces
        // water or the map edge, in this order: the x - 1, z - 1, x + 1 and z + 1 sides. Cell (x,
        // z) spans x*cellSize ± cellSize/2 and z*cellSize ± cellSize/2. When the diagonal cell at
        // one end of a side is land, that end of the quad is pulled in by cellSizeGap. On the x
        // sides, a two-vertex strip then closes the corner to the neighbouring wall.
        Mesh mesh = new Mesh();

        List<Vector3> vertices = new List<Vector3>();
        List<int> triangles = new List<int>();

        // k is the index in vertices of the current quad's first vertex, so triangle indices are
        // absolute. e counts the vertices added by the first corner strip, so the second strip
        // starts at k + 4 + e.
        int k = 0;
        int e = 0;

        float currentCellOffsetNW = 0f; float currentCellOffsetSW = 0f;
        for (int x = 0; x < cellCount; x++)
        {
            for (int z = 0; z < cellCount; z++)
            {
                //NORTH-WEST
                currentCellOffsetNW = 0f; currentCellOffsetSW = 0f;

                // The diagonals (x-1, z-1) and (x-1, z+1) set the insets at the low-z and high-z
                // ends of the x - 1 wall.
                if (x - 1 >= 0 && z - 1 >= 0 && cellMap[x - 1][z - 1].cellType != 0) //NW check
                    currentCellOffsetNW = cellSizeGap;

                if (x - 1 >= 0 && z + 1 < cellCount && cellMap[x - 1][z + 1].cellType != 0) //SW check
                    currentCellOffsetSW = cellSizeGap;

                // Example with cellSize 2 and cellSizeGap 0.6: land cell (3, 5) with water at (2,
                // 5) gets a wall at x 5 running from z 9 to 11. If (2, 4) is land, the wall starts
                // at z 9.6 instead, and the strip adds vertices at x 4.4, z 9, joined to quad
                // vertices 0 and 3.
                if (((x - 1 >= 0 && cellMap[x - 1][z].cellType == 0) && (cellMap[x][z].cellType != 0)) || ((x - 1 < 0) && cellMap[x][z].cellType != 0))
                {
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2, 0f, z * cellSize - cellSize / 2 + currentCellOffsetNW));
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2, 0f, z * cellSize + cellSize / 2 - currentCellOffsetSW));
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2, cellHeight, z * cellSize + cellSize / 2 - currentCellOffsetSW));
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2, cellHeight, z * cellSize - cellSize / 2 + currentCellOffsetNW));
                    
                    triangles.Add(3 + k); triangles.Add(1 + k); triangles.Add(0 + k);
                    triangles.Add(3 + k); triangles.Add(2 + k); triangles.Add(1 + k);
                    e = 0;
                    if (currentCellOffsetSW != 0)
                    {
                        vertices.Add(new Vector3(x * cellSize - cellSize / 2 - currentCellOffsetSW, 0f, z * cellSize + cellSize / 2));
                        vertices.Add(new Vector3(x * cellSize - cellSize / 2 - currentCellOffsetSW, cellHeight, z * cellSize + cellSize / 2));

                        triangles.Add(5 + k); triangles.Add(4 + k); triangles.Add(1 + k);
                        triangles.Add(5 + k); triangles.Add(1 + k); triangles.Add(2 + k);

                        e += 2;
                    }

                    if (currentCellOffsetNW != 0)
                    {

                        vertices.Add(new Vector3(x * cellSize - cellSize / 2 - currentCellOffsetNW, 0f, z * cellSize - cellSize / 2));
                        vertices.Add(new Vector3(x * cellSize - cellSize / 2 - currentCellOffsetNW, cellHeight, z * cellSize - cellSize / 2));

                        triangles.Add(4 + k + e); triangles.Add(5 + k + e); triangles.Add(3 + k);
                        triangles.Add(4 + k + e); triangles.Add(3 + k); triangles.Add(0 + k);

                        k += 2;
                    }

                    // Moves k past the quad and the first strip; the second strip has already
                    // added its own 2.
                    k += (4 + e);
                }

                //NORTH-EAST
                currentCellOffsetSW = 0f;

                // currentCellOffsetNW is not reset here. It still holds the inset for (x-1, z-1),
                // the same corner at the low-x end of the z - 1 wall, so only the high-x end is
                // recomputed, from (x+1, z-1).
                if (x + 1 < cellCount && z - 1 >= 0 && cellMap[x+1][z-1].cellType != 0)
                    currentCellOffsetSW = cellSizeGap;

                if ((z - 1 >= 0 && cellMap[x][z-1].cellType == 0) && (cellMap[x][z].cellType != 0) || ((z - 1 < 0) && cellMap[x][z].cellType != 0))
                {

                    vertices.Add(new Vector3(x * cellSize - cellSize / 2 + currentCellOffsetNW, 0f, z * cellSize - cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2 - currentCellOffsetSW, 0f, z * cellSize - cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2 - currentCellOffsetSW, cellHeight, z * cellSize - cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2 + currentCellOffsetNW, cellHeight, z * cellSize - cellSize / 2));

                    triangles.Add(0 + k); triangles.Add(1 + k); triangles.Add(3 + k);
                    triangles.Add(1 + k); triangles.Add(2 + k); triangles.Add(3 + k);
                    k += 4;
                }

                //SOUTH-WEST
                currentCellOffsetNW = 0f; currentCellOffsetSW = 0f;

                // Both insets are recomputed, from (x+1, z+1) for the high-z end and (x+1, z-1)
                // for the low-z end of the x + 1 wall.
                if (x + 1 < cellCount && z + 1 < cellCount && cellMap[x + 1][z + 1].cellType != 0)
                    currentCellOffsetNW = cellSizeGap;

                if (x + 1 < cellCount && z - 1 >= 0 && cellMap[x + 1][z - 1].cellType != 0)
                    currentCellOffsetSW = cellSizeGap;

                if (((x + 1 < cellCount && cellMap[x + 1][z].cellType == 0) && (cellMap[x][z].cellType != 0)) || ((x + 1 >= cellCount) && cellMap[x][z].cellType != 0))
                {
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2, 0f, z * cellSize - cellSize / 2 + currentCellOffsetSW));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2, 0f, z * cellSize + cellSize / 2 - currentCellOffsetNW));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2, cellHeight, z * cellSize + cellSize / 2 - currentCellOffsetNW));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2, cellHeight, z * cellSize - cellSize / 2 + currentCellOffsetSW));
                    
                    triangles.Add(0 + k); triangles.Add(1 + k); triangles.Add(3 + k);
                    triangles.Add(1 + k); triangles.Add(2 + k); triangles.Add(3 + k);
                 
                    e = 0;
                    if (currentCellOffsetSW != 0)
                    {
                        vertices.Add(new Vector3(x * cellSize + cellSize / 2 + currentCellOffsetSW, 0f, z * cellSize - cellSize / 2));
                        vertices.Add(new Vector3(x * cellSize + cellSize / 2 + currentCellOffsetSW, cellHeight, z * cellSize - cellSize / 2));
                        
                        triangles.Add(5 + k); triangles.Add(4 + k); triangles.Add(0 + k);
                        triangles.Add(5 + k); triangles.Add(0 + k); triangles.Add(3 + k);
                        e += 2;
                    }
                    if (currentCellOffsetNW != 0)
                    {
                        vertices.Add(new Vector3(x * cellSize + cellSize / 2 + currentCellOffsetNW, 0f, z * cellSize + cellSize / 2));
                        vertices.Add(new Vector3(x * cellSize + cellSize / 2 + currentCellOffsetNW, cellHeight, z * cellSize + cellSize / 2));
                        
                        triangles.Add(4 + k + e); triangles.Add(5 + k + e); triangles.Add(2 + k);
                        triangles.Add(4 + k + e); triangles.Add(2 + k); triangles.Add(1 + k);

                        k += 2;
                    }
                    k += 4 + e;
                }

                //SOUTH-EAST
                currentCellOffsetSW = 0f;

                // currentCellOffsetNW carries over again, now from (x+1, z+1), for the high-x end
                // of the z + 1 wall. The low-x end uses (x-1, z+1).
                if (x - 1 >= 0 && z + 1 < cellCount && cellMap[x - 1][z + 1].cellType != 0)
                    currentCellOffsetSW = cellSizeGap;

                if ((z + 1 < cellCount && cellMap[x][z + 1].cellType == 0) && (cellMap[x][z].cellType != 0) || ((z + 1 >= cellCount) && cellMap[x][z].cellType != 0))
                {

                    vertices.Add(new Vector3(x * cellSize - cellSize / 2 + currentCellOffsetSW, 0f, z * cellSize + cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2 - currentCellOffsetNW, 0f, z * cellSize + cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize + cellSize / 2 - currentCellOffsetNW, cellHeight, z * cellSize + cellSize / 2));
                    vertices.Add(new Vector3(x * cellSize - cellSize / 2 + currentCellOffsetSW, cellHeight, z * cellSize + cellSize / 2));
                   

                    triangles.Add(3 + k); triangles.Add(1 + k); triangles.Add(0 + k);
                    triangles.Add(3 + k); triangles.Add(2 + k); triangles.Add(1 + k);
                    
                    k += 4;
                }
            }
        }

        // The mesh keeps Unity's default 16-bit index format, so the whole border must stay within
        // 65535 vertices. Each wall adds 4 vertices and each corner strip adds 2.
        mesh.SetVertices(vertices);
        mesh.SetTriangles(triangles, 0);

        return mesh;
    }
}
