/*
 * Moves the projectile in a straight line each frame and destroys it after a timer. A trigger hit
 * on layer 19 destroys it, layer 12 takes damage and destroys it, and layer 11 takes damage and
 * then holds the projectile in place until a one-second timer ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CProjectile : MonoBehaviour {
    public Vector3 direction;
    public float speed;
    public float damage;
    public GameObject damageSender;
    public float autoDestroyTimer = 5;

    int attackLayerMask;

    public ParticleSystem particles;

    bool stop;

	// Use this for initialization
	void Awake () {
        attackLayerMask = LayerMask.GetMask("Attackable", "Obstacle");
        // This reads autoDestroyTimer during Awake, which runs inside Instantiate, so a value set
        // after spawning does not change this timer.
        StartCoroutine(AutoDestroy(autoDestroyTimer));
    }

    // Update is called once per frame
    void Update () {

        if (stop)
        {
            return;
        }

        // Because direction is not normalized, its length scales the speed: direction (0,0,2) at
        // speed 5 moves 10 units per second.
        transform.position += direction * Time.deltaTime * speed;
	}

    private void OnTriggerEnter(Collider other)
    {
        // A projectile stuck in a target hits nothing more.
        if (stop)
        {
            return;
        }
        if (other.gameObject.layer == 19)
        {
            Destroy(gameObject);
        } else if (other.gameObject.layer == 12)
        {
            other.gameObject.SendMessage("TakeDamage", new CDamage(damage, damageSender));
            Destroy(gameObject);
        } else if (other.gameObject.layer == 11)
        {
            other.gameObject.SendMessage("TakeDamage", new CDamage(damage, damageSender));
            particles.Play();
            transform.LookAt(other.transform);

            stop = true;
            // The Awake timer keeps running, so whichever of the two timers ends first destroys
            // the object.
            StartCoroutine(AutoDestroy(1));
        }
    }

    IEnumerator AutoDestroy(float timer)
    {
        yield return new WaitForSeconds(timer);
        Destroy(gameObject);
    }
}
