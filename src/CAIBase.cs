/*
 * Base for AI creatures, driven by a timed loop rather than by Update. Awake finds the game
 * manager, builds the tick wait from aiTickRate and records defaultHealth, then calls the
 * InitAwake and AfterAwake hooks. OnEnable resets the auto-destroy counter and starts a coroutine
 * that runs StateMachine once per tick. StateMachine calls the virtual Action method for
 * currentAction, and that method's return value becomes the next action. Subclasses override the
 * Action methods; the base versions all return idle. Disabling the component stops the loop.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class CAIBase : CWorldObjectBase
{
    //AI name (for quests?)
    public string enemyName = "Creature";

    /// <summary>
    /// Read only once, in Awake, to build shortWait, so changing it at runtime does not change the
    /// tick interval.
    /// </summary>
    public float aiTickRate = 1.0f;
    protected WaitForSeconds shortWait;

    protected NavMeshAgent agent;
    protected GameObject player;
    protected ZPlayerInteraction playerInteraction;
    public Animator animController;

    /// <summary>
    /// Set to idle in InitAwake, then replaced on every tick by whatever the matching Action method
    /// returns.
    /// </summary>
    protected EAIActions currentAction;

    public bool isAlarmed;
    public bool isAlarmedAgainstPlayer;

    [HideInInspector]
    public bool isSpeaking;

    /// <summary>
    /// shortWait is created before OnEnable, which comes right after Awake, starts the coroutine,
    /// because its first run yields it at once.
    /// defaultHealth keeps health as it was before InitAwake and AfterAwake run.
    /// </summary>
    protected void Awake()
    {
        gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

        shortWait = new WaitForSeconds(aiTickRate);


        defaultHealth = parameters.health;

        InitAwake();
        AfterAwake();
    }

    public virtual void OnEnable()
    {
        // Each enable restarts the countdown from ticksToAutoDestroy, so a re-enabled creature
        // does not keep an old partial count.
        ticksToAutoDestroyDone = ticksToAutoDestroy;

        StartCoroutine(CoroutinedUpdate());
    }

    public virtual void OnDisable()
    {
        // Ends the self-restarting tick chain together with any other coroutine on this component,
        // so the next OnEnable starts exactly one fresh chain.
        StopAllCoroutines();
    }

    protected virtual void InitAwake()
    {
        player = GameObject.FindGameObjectWithTag("Player");

        // If no object is tagged Player, playerInteraction stays null and subclasses must allow
        // for that.
        if(player !=  null)
            playerInteraction = player.GetComponent<ZPlayerInteraction>();
        agent = GetComponent<NavMeshAgent>();

        currentAction = EAIActions.idle;

        //create FMOD sound instances (for sharp and blunt weapon)
        if(FMODEvent_impact_sharp.Length>0)
            FMODEventInstance_impact_sharp = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_impact_sharp);

        if (FMODEvent_impact_blunt.Length > 0)
            FMODEventInstance_impact_blunt = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_impact_blunt);
    }

    
    [FMODUnity.EventRef]
    public string FMODEvent_impact_sharp;
    FMOD.Studio.EventInstance FMODEventInstance_impact_sharp;

    [FMODUnity.EventRef]
    public string FMODEvent_impact_blunt;
    FMOD.Studio.EventInstance FMODEventInstance_impact_blunt;

    public void PlayImpactSoundSharp()
    {
        FMODEventInstance_impact_sharp.start();
    }

    public void PlayImpactSoundBlunt()
    {
        FMODEventInstance_impact_blunt.start();
    }


    
    /// <summary>
    /// Runs exactly one handler per tick; an enum value that has no case here leaves currentAction
    /// unchanged.
    /// </summary>
    protected virtual void StateMachine()
    {
        switch (currentAction)
        {
            case EAIActions.idle:       currentAction = ActionIdle(); break;
            case EAIActions.walk:       currentAction = ActionWalk(); break;
            case EAIActions.attack:     currentAction = ActionAttack(); break;
            case EAIActions.death:      currentAction = ActionDeath(); break;
            case EAIActions.search:     currentAction = ActionSearch(); break;
            case EAIActions.stagger:    currentAction = ActionStagger(); break;
            case EAIActions.eat:        currentAction = ActionEat(); break;
            case EAIActions.speak:      currentAction = ActionSpeak(); break;
        }
    }

    /// <summary>
    /// Instead of looping, each run waits one tick, runs the state machine and starts a new copy of
    /// itself; the chain continues until StopAllCoroutines in OnDisable.
    /// </summary>
    private IEnumerator CoroutinedUpdate()
    {
        // Don't need to do this every frame
        yield return shortWait;
        StateMachine();
        StartCoroutine(CoroutinedUpdate());
    }

    /// <summary>
    /// Every default handler returns idle, so a subclass that overrides none of them sits in idle
    /// forever.
    /// </summary>
    protected virtual EAIActions ActionIdle()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionWalk()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionAttack()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionStagger()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionDeath()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionSearch()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionEat()
    {
        return EAIActions.idle;
    }

    protected virtual EAIActions ActionSpeak()
    {
        return EAIActions.idle;
    }

    /// <summary>
    /// talk with player - this is not talk ai!!!!
    /// </summary>
    [HideInInspector]
    public CQuestDialogueDataBase questDialogue;
    /// <summary>
    /// CQuestDialogueDataBase calls this with (true, itself) when the dialogue is shown and with
    /// (false, null) when it is closed.
    /// </summary>
    public virtual void InitiateSpeak(bool speak, CQuestDialogueDataBase baseD)
    {
        isSpeaking = speak;
        questDialogue = baseD;
    }
    
    public float defaultHealth;
    public int ticksToAutoDestroy;
    [HideInInspector]
    public int ticksToAutoDestroyDone;

}
