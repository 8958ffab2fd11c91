/*
 * Keeps the player's health, food and water, applies incoming damage gradually, and drives UI
 * bars, floating text and FMOD sound parameters. Awake resets the values and starts a
 * once-per-second loop that drains food and water, adjusts health and shows hunger or thirst
 * lines. Hits are reduced by armor and queued, and Update drains the queue at 10 health per second
 * while redrawing the bars. Health reaching zero through either path runs Death once, which
 * removes the save and after 2.5 s shows the death screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using FMODUnity;
using System.Collections.Generic;

public class CPlayerStats : MonoBehaviour
{
    public Renderer playerModelRenderer;
    public RectTransform uiHealthBarDamaged;
    public RectTransform uiHealthBar;
    public RectTransform uiFoodBar;
    public RectTransform uiWaterBar;
    public CPlayerStatsParameters parameters;
    public Transform StatsTransform;
    public Text StatsText;
    public Text StatsNameText;
    public GameObject deathObject;

    private Vector3 statsPos;
    private Transform MainCamera;
    private Vector2 sizer;
    private Vector3 floatingTextShift = new Vector3(0, 3.0f, 0);

    public float noiseLevel = 0;
    public bool stopRecalc = false;

    public Color floatingTextColorHealth;
    public Color floatingTextColorHeal;

    private Texture playerTexture;

    // Sound

    [FMODUnity.EventRef]
    public string FMODEvent_player_damage;
    FMOD.Studio.EventInstance FMODEventInstance_player_damagee;

    [FMODUnity.EventRef]
    public string FMODEvent_playerState;
    FMOD.Studio.EventInstance FMODEventInstance_playerState;

    [FMODUnity.EventRef]
    public string FMODEvent_gameover;
    FMOD.Studio.EventInstance FMODEventInstance_gameover;

    private float incomingDamage = 0;
    private float dmgTimer = 0;

    [HideInInspector]
    public CGameManager gameManager;

    private float saySomethingDelayTimer = 0;
    private float saySomethingDelay = 10;

    private float step = 1.0f;
    private bool death=false;

    public void Awake()
    {
        // The original texture is cached so DamageColorBlink can restore it after blanking it.
        playerTexture = playerModelRenderer.material.mainTexture;

        MainCamera = Camera.main.transform;

        if (StatsTransform != null)
        {
            statsPos = StatsTransform.localPosition;
        }

        if (uiHealthBar == null || uiFoodBar == null || uiWaterBar == null)
        {
            Debug.LogError("CPlayerStats has no ui connection");
        }
        // Init copies the maxima into the current values, replacing any serialized current values.
        parameters.Init();
        UpdateUIStats();

        StartDynamicStatsUpdate();

        FMODEventInstance_playerState = RuntimeManager.CreateInstance(FMODEvent_playerState);
        FMODEventInstance_player_damagee = RuntimeManager.CreateInstance(FMODEvent_player_damage);

        FMODEventInstance_playerState.setParameterValue("pl_Health", parameters.healthCurrent);
        FMODEventInstance_playerState.start();

        // The game-over instance is created only when an event is assigned, and Death checks
        // isValid before starting it.
        if (FMODEvent_gameover.Length > 0)
        {
            FMODEventInstance_gameover = RuntimeManager.CreateInstance(FMODEvent_gameover);
        }

        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();
    }

    /// <summary>
    /// Adds the amount and clamps it to the maximum: 90 plus 30 with a maximum of 100 gives 100.
    /// There is no lower bound.
    /// </summary>
    public void Heal(float amount)
    {
        parameters.healthCurrent += amount;
        if (parameters.healthCurrent > parameters.health)
        {
            parameters.healthCurrent = parameters.health;
        }
    }

    public void Eat(float amount)
    {
        parameters.foodCurrent += amount;
        if (parameters.foodCurrent > parameters.food)
        {
            parameters.foodCurrent = parameters.food;
        }
    }

    public void Water(float amount)
    {
        parameters.waterCurrent += amount;
        if (parameters.waterCurrent > parameters.water)
        {
            parameters.waterCurrent = parameters.water;
        }
    }

    /// <summary>
    /// The floating text shows the raw amount, but only the armor-reduced part is queued. 20 damage
    /// with armorCurrent 25 queues 15, and Update subtracts it over 1.5 s.
    /// </summary>
    public void TakeDamage(CDamage damage)
    {
        if (damage.sender && damage.sender == gameManager.playerObject)
        {
            return;
        }

        StartCoroutine(DamageColorBlink());

        FloatingTextController.CreateFloatingText("- " + damage.damage + " hp", transform, floatingTextShift, floatingTextColorHealth);

        StatsText.text = "- " + damage.damage + " HP";
        StartCoroutine(ClearStats());

        incomingDamage += damage.damage * ((100.0f - parameters.armorCurrent) / 100.0f);
        FMODEventInstance_player_damagee.start();

        // Being hit switches the player to run speed.
        gameManager.playerInteraction.movementType = CPlayerMovementType.run;
    }

    IEnumerator DamageColorBlink()
    {
        // Removing the texture for 0.1 s makes the model flash as a hit indicator.
        playerModelRenderer.material.mainTexture = null;
        yield return new WaitForSeconds(0.1f);
        playerModelRenderer.material.mainTexture = playerTexture;
    }

    public void StartDynamicStatsUpdate()
    {
        StartCoroutine(RecalcStats());
    }

    public void UpdateStats()
    {
        FMODEventInstance_playerState.setParameterValue("pl_Health", parameters.healthCurrent);

        UpdateUIStats();
    }

    /// <summary>
    /// Bar widths equal the raw values in UI units. With health 80 and 15 pending, the damaged bar
    /// is 80 wide and the main bar 65, which shows the pending loss.
    /// </summary>
    public void UpdateUIStats()
    {
        sizer.x = parameters.healthCurrent;
        sizer.y = uiHealthBar.sizeDelta.y;
        uiHealthBarDamaged.sizeDelta = sizer;

        sizer.x = parameters.healthCurrent - incomingDamage;
        sizer.y = uiHealthBar.sizeDelta.y;
        uiHealthBar.sizeDelta = sizer;

        sizer.x = parameters.foodCurrent;
        sizer.y = uiFoodBar.sizeDelta.y;
        uiFoodBar.sizeDelta = sizer;

        sizer.x = parameters.waterCurrent;
        sizer.y = uiWaterBar.sizeDelta.y;
        uiWaterBar.sizeDelta = sizer;

        if (StatsTransform != null)
        {
            // Keeps the stats label facing the camera, then restores its original local position.
            StatsTransform.LookAt(MainCamera);
            StatsTransform.localPosition = statsPos;
        }
    }

    private IEnumerator RecalcStats()
    {
        while (!stopRecalc)
        {
            // Rates are per minute and the loop ticks once per second. The defaults of 60 and 30
            // drain 1 food and 0.5 water per second, so food runs out 100 s from full.
            parameters.foodCurrent -= parameters.starvingSpeedPerMin / 60;
            parameters.waterCurrent -= parameters.dehydrationSpeedPerMin / 60;

            // Slow regeneration of 2 per second happens only when well fed and below 25 health.
            if (parameters.foodCurrent > 40.0f && parameters.healthCurrent < 25)
            {
                parameters.healthCurrent += 2.0f;
            }

            if (parameters.foodCurrent <= 0 || parameters.waterCurrent <= 0)
            {
                parameters.healthCurrent -= 2.0f;
            }

            // The death flag is set synchronously inside Death before its first yield, so later
            // ticks and Update calls do not start it again.
            if (parameters.healthCurrent <= 0 && !death)
            {
                StartCoroutine(Death());
            }

            // At most one hunger or thirst line is shown per saySomethingDelay, which is 10 s. The
            // first matching condition in this order wins.
            if (Time.time > saySomethingDelayTimer)
            {
                saySomethingDelayTimer = Time.time + saySomethingDelay;

                if ((parameters.foodCurrent <= 0) || (parameters.waterCurrent < 0))
                {
                    gameManager.speechPlayer.ShowText("Я ТАК И УМЕРЕТЬ МОГУ...");
                }
                else if (parameters.foodCurrent < 20 && parameters.waterCurrent < 20)
                {
                    gameManager.speechPlayer.ShowText("МНЕ БЫ ПОЕСТЬ И ПОПИТЬ...");
                }
                else if (parameters.foodCurrent < 20)
                {
                    gameManager.speechPlayer.ShowText("МНЕ БЫ ПОЕСТЬ...");
                }
                else if (parameters.waterCurrent < 20)
                {
                    gameManager.speechPlayer.ShowText("МНЕ БЫ ПОПИТЬ...");
                }
            }



            // Pushes health to the FMOD state parameter and redraws the bars. The loop rechecks
            // stopRecalc only once per second.
            UpdateStats();
            yield return new WaitForSeconds(1);
        }
    }

    private IEnumerator ClearStats()
    {
        yield return new WaitForSeconds(1.5f);
        StatsText.text = string.Empty;
    }

    public void Update()
    {
        if (!death)
        {
            if (incomingDamage > 0)
            {
                // Drains pending damage at 10 per second. If a hit lands while health is near
                // zero, Death starts and the queue is cleared.
                incomingDamage -= 10.0f * Time.deltaTime;
                parameters.healthCurrent -= 10.0f * Time.deltaTime;

                if (parameters.healthCurrent <= 0)
                {
                    parameters.healthCurrent = 0;
                    incomingDamage = 0;
                    StartCoroutine(Death());
                }

            }


            UpdateUIStats();
        }
    }

    private IEnumerator Death()
    {
        // Reports the day, rounded food and water, and whether it is night, before marking the
        // player dead.
        AppMetricaReporter.Instance.ReportDeath(gameManager.dayNightCycle.currentDay,
            Mathf.RoundToInt(parameters.foodCurrent), Mathf.RoundToInt(parameters.waterCurrent),
            gameManager.dayNightCycle.IsNight());
        
        death = true;
        gameManager.world.RemoveGameSave();
        gameManager.playerInteraction.Death();
        if (FMODEventInstance_gameover.isValid())
        {
            FMODEventInstance_gameover.start();
        }
        yield return new WaitForSeconds(2.5f);

        gameManager.uiDeathScreen.SetActive(true);
        gameManager.playerObject.SetActive(false);
    }
}

/// <summary>
/// Serializable stat block. Armor is a percentage subtracted from each hit, and the constructor
/// runs Init so current values match the maxima even before Awake.
/// </summary>
[System.Serializable]
public class CPlayerStatsParameters
{
    public float armorBasePercent = 0.0f;
    public float health = 100.0f;
    public float food = 100.0f;
    public float water = 100.0f;

    public float attackCritChancePercent = 10.0f;
    public float attackCritMultiplier = 2.0f;
    public float attackMultiplier = 1.0f;
    public float attackSpeed = 100.0f;
    public float walkSpeed = 100.0f;

    public float starvingSpeedPerMin = 60.0f;
    public float dehydrationSpeedPerMin = 30.0f;

    [HideInInspector]
    public float armorCurrent = 100.0f;
    [HideInInspector]
    public float healthCurrent = 100.0f;
    [HideInInspector]
    public float foodCurrent = 100.0f;
    [HideInInspector]
    public float waterCurrent = 100.0f;

    public CPlayerStatsParameters()
    {
        Init();
    }

    public void Init()
    {
        // armorCurrent takes armorBasePercent, 0 by default, so its field initializer of 100 is
        // always overwritten.
        armorCurrent = armorBasePercent;
        healthCurrent = health;
        foodCurrent = food;
        waterCurrent = water;
    }
}
