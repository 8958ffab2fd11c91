/*
 * Turns this object to face the lookAt transform every frame.
 */
using UnityEngine;

public class SimpleLookAt : MonoBehaviour
{
    public Transform lookAt;
    void Update()
    {
        transform.LookAt(lookAt);
    }
}
