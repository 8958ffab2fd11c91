using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Shows the muzzle effect and light for a fixed time, then alerts nearby CAIBase objects on the
/// "Attackable" layer.
/// </summary>
public class CGun : MonoBehaviour {
    public ParticleSystem shootEffect;
    public GameObject shootLight;
    public Transform bulletPosition;

    public bool isSilent;
    public float alarmRange = 25;
    CGameManager gameManager;
    int alarmMask;
    // The vignette as it was before the flashes near the player; one vignette for every gun.
    static float vigBefore;

    void Awake () {
        GameObject go = GameObject.Find("GAMEMANAGER");
        if (go)
        {
            gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
        }

        alarmMask = LayerMask.GetMask("Attackable");
    }

    public void Shoot()
    {
        StartCoroutine(ShootC(0.3f));
    }

    IEnumerator ShootC(float time)
    {
        bool needVig = false;
        float vig = 0;
        // Shots within 10 units of the player cut the vignette to a third for the flash.
        if (Vector3.Distance(transform.position, gameManager.playerObjectTransform.position) < 10)
        {
            needVig = true;
            // A flash still on keeps the value saved before it.
            if (gameManager.dayNightCycle.vignetteEffect.intensity != vigBefore / 3)
            {
                vigBefore = gameManager.dayNightCycle.vignetteEffect.intensity;
            }
            vig = vigBefore / 3;
            gameManager.dayNightCycle.vignetteEffect.intensity = vig;
        }

        shootEffect.Play();
        shootLight.SetActive(true);

        // Both the flash and the vignette change last 0.3 s when started from Shoot.
        yield return new WaitForSeconds(time);

        shootEffect.Stop();
        shootLight.SetActive(false);

        if (needVig)
        {
            // The saved value comes back unless the day cycle has set the vignette meanwhile. For
            // example, 0.6 becomes 0.2, then 0.6 again.
            if (gameManager.dayNightCycle.vignetteEffect.intensity == vig)
            {
                gameManager.dayNightCycle.vignetteEffect.intensity = vigBefore;
            }
            gameManager.dayNightCycle.lightChanged = true;
        }

        // The alarm is raised only after the flash ends.
        AlarmEveryone();
    }

    public void AlarmEveryone()
    {
        Collider[] cs = Physics.OverlapSphere(transform.position, alarmRange, alarmMask);
        for (int i=0;i<cs.Length;++i)
        {
            // Only colliders with CAIBase on the same object are alarmed.
            CAIBase ai = cs[i].GetComponent<CAIBase>();
            if (ai)
            {
                ai.isAlarmed = true;
            }
        }
    }
}
