/*
 * Drives an ambient pigeon through a timed state machine: it starts airborne and hidden, lands at
 * its spot after a random wait, idles there, and takes off again when the player comes close or is
 * noisy enough, or when it is hit. Update runs one tick every aiTickRate seconds, and each Action
 * method returns the state for the next tick. Takeoff and landing move the graphic model between
 * its local origin and flyingPosition with the MoveObject coroutine, while the Action methods
 * watch the model's height to tell when the move is done. One FMOD event instance is played on
 * landing, on takeoff and on damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class CAIPigeon : CWorldObjectBase
{
	public float aiTickRate = 1f;
	
	public GameObject graphicModel;
	public Animator animController;

	private EAIPigeonActions currentAction;
	/// <summary>
	/// Countdown to the next tick; it starts at 0, so the first Update already runs a tick.
	/// </summary>
	protected float _aiTickRate;

	/// <summary>
	/// Reset value for timer, which drops by aiTickRate per tick, so the defaults 5 and 1 give
	/// about five ticks between random rolls.
	/// </summary>
	private float flydownTimer = 5f;
	
	public Vector3 flyingPosition;
	private Vector3 pos;

	private float timer;


    [EventRef]
    public string FMODEvent_fly_away_sound;
    private FMOD.Studio.EventInstance FMODEventInstance_fly_away_sound;

	// Use this for initialization
	private void OnEnable()
	{
		this.transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
    }

    void Awake()
	{
		GameObject gameManagerGameobject = GameObject.Find("GAMEMANAGER");
		if (gameManagerGameobject)
		{
			gameManager = gameManagerGameobject.GetComponent<CGameManager>();
		}

		currentAction = EAIPigeonActions.flying;

		pos = graphicModel.transform.localPosition;
		pos.y = flyingPosition.y;
		pos.x = flyingPosition.x;
		pos.z = flyingPosition.z;
		graphicModel.transform.localPosition = pos;

		animController.SetTrigger("FlyAway");

		graphicModel.SetActive(false);

		this.transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);

		timer = flydownTimer;

		FMODEventInstance_fly_away_sound = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_fly_away_sound);
	}


	// Update is called once per frame
	void Update()
	{
		StateMachine();
	}

	void StateMachine()
	{
		_aiTickRate -= Time.deltaTime;
		if (_aiTickRate < 0)
		{
			_aiTickRate = aiTickRate;

			switch (currentAction)
			{
				case EAIPigeonActions.idle:
					{
						currentAction = ActionIdle();
					}
					break;
				case EAIPigeonActions.eat:
					{
						currentAction = ActionEat();
					}
					break;
				case EAIPigeonActions.flyaway:
					{
						currentAction = ActionFlyAway();
					}
					break;
				case EAIPigeonActions.death:
					{
						currentAction = ActionDeath();
					}
					break;
				case EAIPigeonActions.flydown:
					{
						currentAction = ActionFlyDown();
					}
					break;
				case EAIPigeonActions.flying:
					{
						currentAction = ActionFlying();
					}
					break;

				default:
					break;
			}
		}
	}

	EAIPigeonActions ActionIdle()
	{
		//следит за игроком
		timer -= aiTickRate;
		if (timer < 0) 
		{
			// Integer Random.Range excludes its upper bound, so only 6 to 9 pass, a 4 in 10 chance
			// of the eat animation; the timer is reset either way.
			if (Random.Range(0, 10) > 5) 
			{
				animController.SetTrigger("Eat");
				timer = flydownTimer;
			} 
			else 
			{
				timer = flydownTimer;
			}
		}

		if(CheckIfPlayerNear())
		{
			graphicModel.transform.localRotation = Quaternion.Euler(0, 0, 50);

			pos = graphicModel.transform.localPosition;
			pos.y = flyingPosition.y;
			pos.x = -flyingPosition.x;
			pos.z = -flyingPosition.z;
			// The takeoff target mirrors x and z: with flyingPosition (2, 5, 3) the model rises
			// from the ground to (-2, 5, -3) over one second.
			StartCoroutine(MoveObject(graphicModel.transform, graphicModel.transform.localPosition, pos, 1f));
			graphicModel.SetActive(true);

			animController.SetTrigger("FlyAway");
			return EAIPigeonActions.flyaway;
		}

        return EAIPigeonActions.idle;
	}

	EAIPigeonActions ActionEat()
	{

		return EAIPigeonActions.eat;
	}

	EAIPigeonActions ActionFlyAway()
	{
		// Vector3.Lerp in MoveObject ends exactly on its target, so this height is reached once
		// the takeoff finishes; the model is then hidden and the pigeon faces a new random
		// direction for its next landing.
		if (graphicModel.transform.localPosition.y >= flyingPosition.y) 
		{
			graphicModel.transform.localRotation = Quaternion.Euler(0, 0, 80);

			this.transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);

			graphicModel.SetActive(false);

			return EAIPigeonActions.flying;
		}

		return EAIPigeonActions.flyaway;
	}

	EAIPigeonActions ActionDeath()
	{

		return EAIPigeonActions.death;
	}

	EAIPigeonActions ActionFlyDown()
	{
		if (graphicModel.transform.localPosition.y < 0.1) {
			graphicModel.transform.localRotation = Quaternion.Euler (0, 0, -0);
			animController.SetTrigger ("ToIdle");
            FMODEventInstance_fly_away_sound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            FMODEventInstance_fly_away_sound.start();
            return EAIPigeonActions.idle;
		}
		return EAIPigeonActions.flydown;
	}

	EAIPigeonActions ActionFlying()
	{
		timer -= aiTickRate;
		if (timer < 0) 
		{
			// Same 4 in 10 roll as in ActionIdle; on success the model is tilted nose-down and
			// moved from its current offset to the local origin over one second.
			if (Random.Range (0, 10) > 5) 
			{
				transform.rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
				graphicModel.transform.localRotation = Quaternion.Euler (0, 0, -60);
				pos = graphicModel.transform.localPosition;
				pos.y = 0;
				// The landing x and z end at 0, wherever the bird took off to.
				pos.x = 0;
				pos.z = 0;
				StartCoroutine (MoveObject (graphicModel.transform, graphicModel.transform.localPosition, pos, 1f));
				graphicModel.SetActive (true);
                
				return EAIPigeonActions.flydown;
			}
			else 
			{
				timer = flydownTimer;
			}
		}

		return EAIPigeonActions.flying;
	}


	/// <summary>
	/// Moves a transform in local space over time seconds: i grows by deltaTime / time each frame,
	/// so time 1 at 50 frames per second takes about 50 frames. Vector3.Lerp clamps i at 1, so the
	/// last step lands on endPos.
	/// </summary>
	IEnumerator MoveObject(Transform thisTransform, Vector3 startPos, Vector3 endPos, float time)
	{
		var i = 0.0f;
		var rate = 1.0f/time;
		while (i < 1.0f) 
		{
			i += Time.deltaTime * rate;
			thisTransform.localPosition = Vector3.Lerp(startPos, endPos, i);
			yield return null;
		}
	}


	bool CheckIfPlayerNear()
    {
        // Three bands: within 4 units always, within 8 if noiseLevel is over 10, within 14 if over
        // 25. With noise 15, a player 6 units away scares the bird and one 10 units away does not.
        // A true result also plays the takeoff sound.
        if (Vector3.Distance(graphicModel.transform.position, gameManager.playerObject.transform.position) < 4f
            ||
            (gameManager.playerInteraction.noiseLevel > 10 &&
            Vector3.Distance(graphicModel.transform.position, gameManager.playerObject.transform.position) < 8f)
            ||
            (gameManager.playerInteraction.noiseLevel > 25 &&
            Vector3.Distance(graphicModel.transform.position, gameManager.playerObject.transform.position) < 14f)
            )
        {
            FMODEventInstance_fly_away_sound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
            FMODEventInstance_fly_away_sound.start();
            return true;
        }

		return false;
	}



	/// <summary>
	/// Forces a takeoff from any state with the same mirrored target as ActionIdle; setting
	/// currentAction directly makes the next tick run ActionFlyAway.
	/// </summary>
	public void TakeDamage(CDamage damage)
	{
		graphicModel.transform.localRotation = Quaternion.Euler(0, 0, 50);
		pos = graphicModel.transform.localPosition;
		pos.y = flyingPosition.y;
		pos.x = -flyingPosition.x;
		pos.z = -flyingPosition.z;
		StartCoroutine(MoveObject(graphicModel.transform, graphicModel.transform.localPosition, pos, 1f));
		graphicModel.SetActive(true);

		animController.SetTrigger("FlyAway");

        FMODEventInstance_fly_away_sound.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(gameObject));
        FMODEventInstance_fly_away_sound.start();

        currentAction = EAIPigeonActions.flyaway;
    }
}
