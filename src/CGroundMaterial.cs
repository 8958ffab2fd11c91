/*
 * On Awake, gives this object's renderer one of the listed materials, chosen at random, when at
 * least one material is set.
 */
using UnityEngine;

public class CGroundMaterial : MonoBehaviour {

    public Material[] materials;

	void Awake ()
    {
        Renderer ren = GetComponent<Renderer>();
        if (materials != null && materials.Length > 0 && ren.material)
        {
            ren.material = materials[Random.Range(0, materials.Length)];
        }
    }
}
