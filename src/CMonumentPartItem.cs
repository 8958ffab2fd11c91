/*
 * Component that only carries a prefab reference for other code to read.
 */
using UnityEngine;

public class CMonumentPartItem : MonoBehaviour {

    public GameObject prefab;
}
