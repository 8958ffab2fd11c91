/*
 * On Start, when randomizePositionOnSpawn is set, adds one random amount in [-1, 1] to every scale
 * axis, shifts the object up to 1 unit in x and z, and gives it a random yaw.
 */
using UnityEngine;

public class CSpawnableObject : MonoBehaviour {

    public bool randomizePositionOnSpawn;
    public float cellSpawnType = 0.25f;
    public int spawnChance = 10;

    void Start () {
        if (randomizePositionOnSpawn)
        {
            float pSc = Random.Range(-1f,1);
            transform.localScale += new Vector3(pSc, pSc, pSc);
            transform.position += new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f));
            transform.Rotate(0, Random.Range(0f, 360f), 0, Space.Self);
        }
    }
	
}
