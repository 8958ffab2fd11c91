/*
 * Builds a random square level at Start from a cellCount by cellCount grid of empty or filled
 * cells. It places one ground prefab per filled cell and builds a single mesh of vertical wall
 * quads wherever a filled cell faces an empty cell or the grid border. The same mesh feeds both
 * the MeshFilter and the MeshCollider.
 */
using UnityEngine;
using System.Collections.Generic;

public class CLevelMeshGenerator : MonoBehaviour
{
	public GameObject prefabGround;
	public float cellSize;
	public float cellSizeGap;
	public float cellHeight;
	public int cellCount = 10;

	private void Start()
	{
		// A constant seed gives the same layout on every run for a given cellCount, and it also
		// resets UnityEngine.Random's shared state for other scripts.
		Random.seed = 1;
		List<List<MapCell>> cellMap = new List<List<MapCell>>();
		for(int i = 0; i < cellCount; i++)
		{
			List<MapCell> column = new List<MapCell>();
			for(int j = 0; j < cellCount; j++)
			{
				// The integer Range excludes its max, so each cell type is 0 (empty) or 1
				// (filled).
				column.Add(new MapCell(Random.Range(0, 2)));
			}
			cellMap.Add(column);
		}

		for(int i = 0; i < cellCount; i++)
		{
			for(int j = 0; j < cellCount; j++)
			{
				if(cellMap[i][j].cellType == 0)
				 	continue;

				GameObject obj = Instantiate(prefabGround);
				// The wall mesh treats (i*cellSize, 0, j*cellSize) as the centre of cell (i, j).
				obj.transform.position = new Vector3(i * cellSize, 0, j * cellSize);
			}
		}

		Mesh mesh = GenerateBorderMesh(cellMap);
		GetComponent<MeshFilter>().mesh = mesh;
		GetComponent<MeshCollider>().sharedMesh = mesh;
	}

	/// <summary>
	/// For each filled cell, checks the -X, -Z, +X and +Z sides in that order. Each side that faces
	/// an empty cell or the border gets a quad of four vertices, two at y 0 and two at cellHeight.
	/// counter is the index of the next vertex and must advance by exactly the number of vertices
	/// added, because triangles refer to vertices by that index.
	/// </summary>
	public Mesh GenerateBorderMesh(List<List<MapCell>> cellMap)
	{
		Mesh mesh = new Mesh();

		List<Vector3> verts = new List<Vector3>();
		List<int> tris = new List<int>();

		int counter 	= 0;
		int counterAdd 	= 0;

		float offsetLeft;
		float offsetRight;



		for(int i = 0; i < cellCount; i++)
		{
			for(int j = 0; j < cellCount; j++)
		 	{
		 		// offsetLeft and offsetRight shorten a wall by cellSizeGap at an end whose
		 		// diagonal neighbour is filled.
		 		offsetLeft 	= 0;
		 		offsetRight = 0;
		 		if( (i-1 >= 0) && (j-1 >= 0) && (cellMap[i-1][j-1].cellType != 0) )
		 		{
		 			offsetLeft 	= cellSizeGap;
		 		}


		 		if( (i-1 >= 0) && (j + 1 < cellCount) && (cellMap[i-1][j+1].cellType != 0) )
		 		{
		 			offsetRight = cellSizeGap;
		 		}
		 		// Example with cellSize 2, gap 0.5, cell (1,1) filled, (0,1) empty and (0,2)
		 		// filled: offsetRight is 0.5, so the wall at x 1 runs from z 1 to 2.5. The extra
		 		// pair at (0.5, z 3) then closes that corner with a diagonal strip.
		 		if( ((i-1 >= 0) && (cellMap[i-1][j].cellType == 0) && (cellMap[i][j].cellType != 0)) || 
		 			( (i-1 < 0) && (cellMap[i][j].cellType != 0) )  )
		 		{
		 			// left outer face calculation. need to see if there is a free path to go around
		 			verts.Add(new Vector3(i*cellSize - cellSize/2,		0, 			j*cellSize - cellSize/2 + offsetLeft));
		 			verts.Add(new Vector3(i*cellSize - cellSize/2,		0,			j*cellSize + cellSize/2 - offsetRight));
		 			verts.Add(new Vector3(i*cellSize - cellSize/2, 		cellHeight, j*cellSize + cellSize/2 - offsetRight));
		 			verts.Add(new Vector3(i*cellSize - cellSize/2,		cellHeight,	j*cellSize - cellSize/2 + offsetLeft));

		 			// Index order sets the front face, and the -X and +Z walls list their vertices
		 			// in the reverse order of the -Z and +X walls.
		 			tris.Add(3 + counter);
		 			tris.Add(1 + counter);
		 			tris.Add(		counter);

		 			tris.Add(3 + counter);
		 			tris.Add(2 + counter);
		 			tris.Add(1 + counter);

		 			// counterAdd shifts the offsetLeft pair past the offsetRight pair: indices 4–5
		 			// alone, 6–7 when both pairs exist.
		 			counterAdd = 0;

		 			if(offsetRight != 0)
		 			{
		 				verts.Add(new Vector3(i*cellSize - cellSize/2 - offsetRight,		0,			j*cellSize + cellSize/2));
		 				verts.Add(new Vector3(i*cellSize - cellSize/2 - offsetRight, 	cellHeight, j*cellSize + cellSize/2));

						tris.Add(5 + counter);
		 				tris.Add(4 + counter);
		 				tris.Add(1 + counter);

		 				tris.Add(5 + counter);
		 				tris.Add(1 + counter);
		 				tris.Add(2 + counter);

		 				counterAdd += 2;
		 			}

		 			if(offsetLeft != 0)
		 			{
		 				verts.Add(new Vector3(i*cellSize - cellSize/2 - offsetLeft,		0,			j*cellSize - cellSize/2));
		 				verts.Add(new Vector3(i*cellSize - cellSize/2 - offsetLeft, 	cellHeight, j*cellSize - cellSize/2));

						tris.Add(4 + counter 	+ counterAdd);
		 				tris.Add(5 + counter 	+ counterAdd);
		 				tris.Add(3 + counter);

		 				tris.Add(4 + counter 	+ counterAdd);
		 				tris.Add(3 + counter);
		 				tris.Add(		counter);

		 				// The offsetLeft pair is counted here and the offsetRight pair through
		 				// counterAdd below.
		 				counter += 2;
		 			}

		 			counter += 4 + counterAdd;
		 			
		 		}

		 		// The -Z wall keeps offsetLeft from the (i-1, j-1) check and takes offsetRight
		 		// from (i+1, j-1), and it adds no diagonal strip.
		 		offsetRight = 0;
		 		if( (i+1 < cellCount) && (j-1 >= 0) && (cellMap[i+1][j-1].cellType != 0) )
		 		{
		 			offsetRight = cellSizeGap;
		 		}

		 		if( ((j-1 >= 0) && (cellMap[i][j-1].cellType == 0) && (cellMap[i][j].cellType != 0)) || 
		 			( (j-1 < 0) && (cellMap[i][j].cellType != 0) )  )
		 		{
		 			verts.Add(new Vector3(i*cellSize - cellSize/2 + offsetLeft,		0,			j*cellSize - cellSize/2));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2 - offsetRight,	0,			j*cellSize - cellSize/2));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2 - offsetRight, 	cellHeight, j*cellSize - cellSize/2));
		 			verts.Add(new Vector3(i*cellSize - cellSize/2 + offsetLeft,		cellHeight, j*cellSize - cellSize/2));

		 			tris.Add(		counter);
		 			tris.Add(1 + counter);
		 			tris.Add(3 + counter);

		 			tris.Add(1 + counter);
		 			tris.Add(2 + counter);
		 			tris.Add(3 + counter);

		 			counter += 4;
		 		}

		 		// For the +X wall, offsetLeft from (i+1, j+1) shortens its +Z end and offsetRight
		 		// from (i+1, j-1) shortens its -Z end.
		 		offsetLeft 	= 0;
		 		offsetRight = 0;
		 		if( (i+1 < cellCount) && (j+1 < cellCount) && (cellMap[i+1][j+1].cellType != 0) )
		 		{
		 			offsetLeft 	= cellSizeGap;
		 		}
		 		if( (i+1 < cellCount) && (j-1 >= 0) && (cellMap[i+1][j-1].cellType != 0))
		 		{
		 			offsetRight = cellSizeGap;
		 		}

		 		if( ((i+1 < cellCount) && (cellMap[i+1][j].cellType == 0) && (cellMap[i][j].cellType != 0)) || 
		 			( (i+1 >= cellCount) && (cellMap[i][j].cellType != 0) )  )
		 		{
		 			verts.Add(new Vector3(i*cellSize + cellSize/2,	0, 			j*cellSize - cellSize/2 + offsetRight));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2,	0,			j*cellSize + cellSize/2 - offsetLeft));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2, 	cellHeight, j*cellSize + cellSize/2 - offsetLeft));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2,	cellHeight,	j*cellSize - cellSize/2 + offsetRight));

		 			tris.Add(		counter);
		 			tris.Add(1 + counter);
		 			tris.Add(3 + counter);

		 			tris.Add(1 + counter);
		 			tris.Add(2 + counter);
		 			tris.Add(3 + counter);

		 			counterAdd = 0;

		 			if(offsetRight != 0)
		 			{
		 				verts.Add(new Vector3(i*cellSize + cellSize/2 + offsetRight,		0,			j*cellSize - cellSize/2));
		 				verts.Add(new Vector3(i*cellSize + cellSize/2 + offsetRight, 	cellHeight, j*cellSize - cellSize/2));

						tris.Add(5 + counter);
		 				tris.Add(4 + counter);
		 				tris.Add(		counter);

		 				tris.Add(5 + counter);
		 				tris.Add(		counter);
		 				tris.Add(3 + counter);

		 				counterAdd += 2;
		 			}

		 			if(offsetLeft != 0)
		 			{
		 				verts.Add(new Vector3(i*cellSize + cellSize/2 + offsetLeft,		0,			j*cellSize + cellSize/2));
		 				verts.Add(new Vector3(i*cellSize + cellSize/2 + offsetLeft, 	cellHeight, j*cellSize + cellSize/2));

						tris.Add(4 + counter 	+ counterAdd);
		 				tris.Add(5 + counter 	+ counterAdd);
		 				tris.Add(2 + counter);

		 				tris.Add(4 + counter 	+ counterAdd);
		 				tris.Add(2 + counter);
		 				tris.Add(1 + counter);

		 				counter += 2;
		 			}

		 			counter += 4 + counterAdd;
		 		}


		 		// The +Z wall keeps offsetLeft from (i+1, j+1) for its +X end and takes
		 		// offsetRight from (i-1, j+1) for its -X end, with no diagonal strip.
		 		offsetRight = 0;
		 		if( (i-1 >= 0) && (j+1 < cellCount) && (cellMap[i-1][j+1].cellType != 0))
		 		{
		 			offsetRight = cellSizeGap;
		 		}

		 		if( (j+1 < cellCount) && (cellMap[i][j+1].cellType == 0) && (cellMap[i][j].cellType != 0)  
		 			|| (j+1 >= cellCount) && (cellMap[i][j].cellType != 0) )
		 		{
		 			verts.Add(new Vector3(i*cellSize - cellSize/2 + offsetRight,	0, 			j*cellSize + cellSize/2));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2 - offsetLeft,	0,			j*cellSize + cellSize/2));
		 			verts.Add(new Vector3(i*cellSize + cellSize/2 - offsetLeft, 	cellHeight, j*cellSize + cellSize/2));
		 			verts.Add(new Vector3(i*cellSize - cellSize/2 + offsetRight,	cellHeight, j*cellSize + cellSize/2));

		 			tris.Add(3 + counter);
		 			tris.Add(1 + counter);
		 			tris.Add(		counter);

		 			tris.Add(3 + counter);
		 			tris.Add(2 + counter);
		 			tris.Add(1 + counter);

		 			counter += 4;
		 		}
		 	}
			
		}

		// Vertices are set first because SetTriangles checks each index against the current vertex
		// count.
		mesh.SetVertices(verts);
		mesh.SetTriangles(tris, 0);
		
		return mesh;
	}
}
