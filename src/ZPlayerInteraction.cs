/*
 * Drives a Unity player character: it reads cross-platform axes and buttons, moves a Rigidbody
 * relative to a fixed yaw, turns a separate model, and feeds an Animator. Attacks start from an
 * aim stick. Pushing it past 0.6 starts aiming, and releasing it below 0.2 starts a melee,
 * backstab or projectile coroutine that holds attackLock while the animation plays, then damages
 * colliders found with overlap spheres on named layers. An attack requested while locked or
 * mid-animation is queued and run by Update once the animator leaves an "attack"-tagged state.
 * Item pickups, clicks and containers are handled with overlap spheres or a mouse ray, gated by
 * actionsLock, raftLock and mouseLockRaycast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using FMODUnity;
using UnityEngine.UI;

public class ZPlayerInteraction : MonoBehaviour
{
	[Header("[Movement Settings]")]

	public CPlayerMovementType movementType;
	/// <summary>
	/// FixedUpdate copies one of these three speeds into moveSpeed according to movementType.
	/// PlayerMove multiplies it by Time.deltaTime, so each is a distance per second.
	/// </summary>
	public float croachSpeed = 2f;
	public float walkSpeed = 4f;
	public float runSpeed = 8f;
	[HideInInspector]
	public float moveSpeed = 2f;

	/// <summary>
	/// The visible model is turned to face movement, aim and clicks while the root transform keeps
	/// yaw rotY; attack spheres are placed along the model's forward.
	/// </summary>
	public GameObject graphicModel;
	public Animator animationController;

	private bool attackStarted;
	private Vector3 playerMovement;
	private Rigidbody playerRigidBody;
	/// <summary>
	/// Read once in Awake. Movement input is rotated by this yaw, so stick directions stay fixed in
	/// the world instead of following the model's facing.
	/// </summary>
	private float rotY;

	private bool mouseLock;
	/// <summary>
	/// While true, both Update and FixedUpdate return early. timedActionsLock records whether the
	/// lock came from the timed coroutine, so a manual lock is not lifted by a pending timer.
	/// </summary>
	private bool actionsLock = false;
	private bool timedActionsLock;
	/// <summary>
	/// Blocks RaycastMouseClick; it is set at once by LockMouseRaycast(true) and cleared 0.2 s
	/// after LockMouseRaycast(false).
	/// </summary>
	private bool mouseLockRaycast;

	[HideInInspector]
	public bool raftLock;

	[HideInInspector]
	public Vector2 moveSpeedVec;

	/// <summary>
	/// Shared axis values: h/v are movement, hR/vR view, hA/vA aim. PlayerAttack's dead-zone test
	/// reads h and v as last written by FixedUpdate or by a mouse-up in Update.
	/// </summary>
	private float h;
	private float hR;
	private float hA;
	private float v;
	private float vR;
	private float vA;

	[HideInInspector]
	public float moveSpeedCurrent;
	/// <summary>
	/// Set while the aim stick is held, so PlayerTurn does not turn the model away from the aim; it
	/// is cleared only when aim and move axes are all under 0.2.
	/// </summary>
	private bool leftJoyRotationLock;
	/// <summary>
	/// A queued attack. The flag marks it pending, the vector keeps the aim direction, and the
	/// directional flag tells Update to re-face the model when the attack runs.
	/// </summary>
	bool delayedAttackState = false;
	Vector2 delayedAttackVector;
	bool delayedAttackDirectional;
	
	[Space(10)]
	[Header("[Animation Settings]")]
	public ParticleSystem particleSystemSlash01;
	public ParticleSystem particleSystemSlash02;
	public ParticleSystem particleSystemSlash03;

	[Space(10)]
	[Header("[Attack Settings]")]
	public ArrowGrower AttackArrowObject;
	public ZPlayerWeaponType currentWeaponType;
	/// <summary>
	/// Holds the vertical aim axis in x and the horizontal one in y. The model looks toward (-x, 0,
	/// y) and is then turned 135 degrees about up.
	/// </summary>
	private Vector2 attackDir2D;
	public Vector3 attackHeight;
	private int attackLayerMask;
	private int gatherLayerMask;
	private int buildingLayerMask;
	private int pickableLayerMask;
	public GameObject defaultProjectile;
	[HideInInspector]
	public bool attackLock;

	private CPlayerInventory c_inventory;
	private CPlayerStats c_stats;

	/// <summary>
	/// Added to moveSpeedCurrent each FixedUpdate to give noiseLevel. Attacks and pickups raise it
	/// (10, 12, 15 or 100), and DelayedNoise returns it to 0. noiseResets counts scheduled resets.
	/// </summary>
	private float attackNoiseLevel = 0;
	private int noiseResets;

	private CQuestDataBase questDataBase;

	private Vector3 collectItemsPoint;

	[EventRef]
	public string FMODEvent_env_pick_item;
	FMOD.Studio.EventInstance FMODEventInstance_env_pick_item;

	public Vector3 shiftCollectedItemMessage;
	public Color colorCollectedItemMessage;

	private CGameManager gameManager;
	private Vector3 lookAtBuffer;
	public Image croachButtonImage;

	public Sprite spriteCroach;
	public Sprite spriteWalk;
	public Sprite spriteRun;
	private int clickableLayerMask;
	private int interactiveContainersMask;
	public EBIItemTechType techLevelAround;

	private float attackRadius;

	public float noiseLevel = 10f;

	/// <summary>
	/// Radius of the pickup sphere. Clickables nearby are searched at 1.3 times this, and mouse
	/// clicks are accepted within 2 times it (6 units at the default 3).
	/// </summary>
	public float itemPickRadius = 3f;

	/// <summary>
	/// Masks and the FMOD pickup instance are set before the try. If a GameObject.Find inside it
	/// returns null, GetComponent throws and the remaining assignments are skipped without any
	/// message.
	/// </summary>
	void Awake ()
	{
		pickableLayerMask = LayerMask.GetMask("PickableItems");
		clickableLayerMask = LayerMask.GetMask("Clickable");
		FMODEventInstance_env_pick_item = RuntimeManager.CreateInstance(FMODEvent_env_pick_item);

		try {
			gameManager = GameObject.Find("GAMEMANAGER").GetComponent<CGameManager>();

		rotY = transform.localRotation.eulerAngles.y;

		playerRigidBody = GetComponent<Rigidbody>();
		attackLayerMask = LayerMask.GetMask("Attackable");
		gatherLayerMask = LayerMask.GetMask("Gatherable");
		buildingLayerMask = LayerMask.GetMask("Building");
		interactiveContainersMask = LayerMask.GetMask("InteractiveContainers");
		// This replaces the Clickable-only mask set above with one covering Clickable and
		// PickableItems, but only if the game manager lookup before it succeeded.
		clickableLayerMask = LayerMask.GetMask("Clickable","PickableItems");
		c_inventory = GetComponent<CPlayerInventory>();
		c_stats = GetComponent<CPlayerStats>();

		noiseLevel = 1f;

		questDataBase = GameObject.Find("QUEST_BASE").GetComponent<CQuestDataBase>();
		} catch(Exception) {}
	}

	// Update is called once per frame
	void Update ()
	{
		// On mouse release the axes are re-read. A world click is tried only when every axis is
		// exactly zero, so releasing while a key or stick is held is never a click. A successful
		// click locks actions for one second and ends this frame.
		if (Input.GetMouseButtonUp(0)) {
			h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
			v = CrossPlatformInputManager.GetAxisRaw("Vertical");
			hR = CrossPlatformInputManager.GetAxisRaw("HorizontalView");
			vR = CrossPlatformInputManager.GetAxisRaw("VerticalView");
			hA = CrossPlatformInputManager.GetAxisRaw("HorizontalA");
			vA = CrossPlatformInputManager.GetAxisRaw("VerticalA");

			if (h == 0 && v == 0 && hR == 0 && vR == 0 && hA == 0 && vA == 0) {
				if (RaycastMouseClick()) {
					StartCoroutine(LockActions(1));
					return;
				}
			}
		}

		// While locked, no aim input is read and any queued attack stays pending until the lock
		// ends.
		if (actionsLock || raftLock)
			return;

		if (!actionsLock)
		PlayerAttack();

		// A queued attack runs once layer 0 of the animator is no longer in an "attack"-tagged
		// state. A directional one re-faces the stored aim only if the player is standing still,
		// since movement already turns the model.
		if (delayedAttackState) {
			if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack")) {
				delayedAttackState = false;
				ExecuteAttack();
				if (delayedAttackDirectional) {
					if (playerMovement.normalized.magnitude == 0) {
						graphicModel.transform.LookAt(this.transform.position + new Vector3(-delayedAttackVector.x, 0, delayedAttackVector.y));
						graphicModel.transform.RotateAround(graphicModel.transform.position, Vector3.up, 135);
					}
				}
			}
		}
	}

	/// <summary>
	/// If two of these timers overlap, the first to finish clears actionsLock, because each one
	/// checks only the shared flag.
	/// </summary>
	IEnumerator LockActions(float time)
	{
		actionsLock = true;
		timedActionsLock = true;
		yield return new WaitForSeconds(time);
		// A lock set meanwhile by a panel or by death stays.
		if (timedActionsLock)
			actionsLock = false;
	}

	void FixedUpdate()
	{
		if (actionsLock || raftLock)
			return;
		
		//little player position hacking
		if (this.transform.position.y < -2) {
			// Falling below y = -2 puts the player back at y = 2 with x and z kept.
			Vector3 position = this.transform.position;
			position.y = 2;
			this.transform.position = position;
		}

		if (movementType == CPlayerMovementType.croach) {
			moveSpeed = croachSpeed;
		}
		else if (movementType == CPlayerMovementType.run) {
			moveSpeed = runSpeed;
		}
		else if (movementType == CPlayerMovementType.walk) {
			moveSpeed = walkSpeed;
		}

		h = CrossPlatformInputManager.GetAxisRaw("Horizontal");
		v = CrossPlatformInputManager.GetAxisRaw("Vertical");
		hR = CrossPlatformInputManager.GetAxisRaw("HorizontalView");
		vR = CrossPlatformInputManager.GetAxisRaw("VerticalView");

		// PlayerTurn runs before PlayerMove, so the model faces the step taken in the previous
		// FixedUpdate.
		if (!leftJoyRotationLock)
		PlayerTurn(hR, vR);

		// While the animator's current state is named "MeleeAttack", the player is rooted in
		// place.
		if (!actionsLock)
			if (!animationController.GetCurrentAnimatorStateInfo(0).IsName("MeleeAttack"))
				PlayerMove(h, v);

		Animating(h, v);

		// Example: full stick at walk speed gives moveSpeedCurrent 4. After a melee hit with a
		// one-handed weapon sets attackNoiseLevel to 15, noiseLevel is 19.
		noiseLevel = attackNoiseLevel + moveSpeedCurrent;

	}

	/// <summary>
	/// Returns true only when the mouse ray hits a collider in the clickable mask within 250 units
	/// and that object is within 2 × itemPickRadius or the building marker is active. It is refused
	/// while raycasts are locked or the player is moving.
	/// </summary>
	bool RaycastMouseClick()
	{
		if (mouseLockRaycast)
			return false;

		if (moveSpeedCurrent > 0)
			return false;

		bool r = false;

		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		if (Physics.Raycast(ray, out hit, 250, clickableLayerMask ))
		{
				if (Vector3.Distance(hit.transform.position,this.transform.position) < itemPickRadius*2f ||
					gameManager.playerInventory.buildingMarker.isActiveAndEnabled)
				{
					// The hit object receives "MouseClick" with the world hit point; here the
					// player only turns toward it and stops the move animation.
					hit.collider.transform.gameObject.SendMessage("MouseClick",hit.point);
					lookAtBuffer = hit.transform.position;
					// The target height is set to the model's height so LookAt only turns the
					// model about the vertical axis.
					lookAtBuffer.y = this.graphicModel.transform.position.y;
					this.graphicModel.transform.LookAt(lookAtBuffer);
					animationController.SetBool("IsMoving", false);
					r = true;
				}
		}
		return r;
	}
	
	void PlayerMove(float h, float v)
	{
		// Input is rotated by rotY and then normalized, so any nonzero deflection gives full speed
		// and diagonals are not faster. Example: h = 0.3 at walk speed 4 with a 0.02 s fixed step
		// moves 0.08 units.
		playerMovement.Set(h, 0f, v);
		playerMovement = Quaternion.Euler(0, rotY, 0) * playerMovement;
		playerMovement = playerMovement.normalized * moveSpeed * Time.deltaTime;

		// Any actual step cancels a queued attack.
		if (playerMovement.normalized.magnitude > 0) {
			delayedAttackState = false;
		}

		playerRigidBody.MovePosition(transform.position + playerMovement);
	}
	
	/// <summary>
	/// Only the model turns toward the last step; the root is reset to yaw rotY, keeping the
	/// movement frame fixed. With no movement, the model keeps its last facing.
	/// </summary>
	void PlayerTurn(float h, float v)
	{
		Quaternion newRotation = Quaternion.Euler(0, rotY, 0);

		if (playerMovement.normalized.magnitude > 0) {
			graphicModel.transform.rotation = Quaternion.LookRotation(playerMovement.normalized);
			transform.rotation = newRotation;
		}

	}

	/// <summary>
	/// Cycles croach, walk, run and back, showing the new mode's sprite. The speed itself changes
	/// on the next FixedUpdate.
	/// </summary>
	public void CycleMoveSpeed() {
		if (movementType == CPlayerMovementType.croach) {
			croachButtonImage.sprite = spriteWalk;
			movementType = CPlayerMovementType.walk;
		} else if (movementType == CPlayerMovementType.walk) {
			croachButtonImage.sprite = spriteRun;
			movementType = CPlayerMovementType.run;
		} else if (movementType == CPlayerMovementType.run) {
			croachButtonImage.sprite = spriteCroach;
			movementType = CPlayerMovementType.croach;
		}
	}

	/// <summary>
	/// Cycles melee, handgun and automatic gun. Any other weapon type is left unchanged.
	/// </summary>
	public void CycleWeaponType() {
		if (currentWeaponType == ZPlayerWeaponType.melee)
			currentWeaponType = ZPlayerWeaponType.gunsimple;
		else if (currentWeaponType == ZPlayerWeaponType.gunsimple)
			currentWeaponType = ZPlayerWeaponType.gunauto;
		else if (currentWeaponType == ZPlayerWeaponType.gunauto)
			currentWeaponType = ZPlayerWeaponType.melee;
	}

	/// <summary>
	/// The two weapon bools are set so at most one is true. moveSpeedCurrent is either 0 or
	/// moveSpeed, because the input vector is normalized; it feeds noise and blocks mouse clicks.
	/// </summary>
	void Animating (float h, float v)
	{
		if (currentWeaponType == ZPlayerWeaponType.gunauto)
		{
			animationController.SetBool ("Weapon_AutoGun", true);
			animationController.SetBool ("Weapon_HandGun", false);
		} else if (currentWeaponType == ZPlayerWeaponType.gunsimple)
		{
			animationController.SetBool ("Weapon_HandGun", true);
			animationController.SetBool ("Weapon_AutoGun", false);
		} else {
			animationController.SetBool ("Weapon_AutoGun", false);
			animationController.SetBool ("Weapon_HandGun", false);
		}

		moveSpeedVec.x = h;
		moveSpeedVec.y = v;
		moveSpeedCurrent = moveSpeedVec.normalized.magnitude * moveSpeed;
		animationController.SetFloat ("MoveSpeed", moveSpeedVec.normalized.magnitude * moveSpeed);

		if (h != 0 || v != 0) {
			animationController.SetBool ("IsMoving", true);
		} else {
			animationController.SetBool ("IsMoving", false);
		}
	}

	void AnimateAttack (BIItem item)
	{
		AnimateAttack (item, false);
	}

	/// <summary>
	/// Passes a null item, so no slash particles play.
	/// </summary>
	void AnimateAttack(bool backstab = false)
	{
		AnimateAttack(null,backstab);
	}

	/// <summary>
	/// Melee picks AttackType from the arrow's growth. With growScaleFrom 0 and growScaleTo 1:
	/// growCurrent 0.2 gives 1 with slash01, 0.5 gives 3, and 1 gives 5 with slash02. A backstab
	/// always gives 4. Particles need a one-handed weapon item with a nonzero id. Guns set the
	/// Shoot trigger with type 0 or 1.
	/// </summary>
	void AnimateAttack (BIItem item, bool backstab)
	{
		if (currentWeaponType == ZPlayerWeaponType.melee) {
						animationController.SetTrigger ("Attack");
						if (backstab) {
								animationController.SetInteger ("AttackType", 4);
						} else if (AttackArrowObject.growCurrent < AttackArrowObject.growScaleTo && AttackArrowObject.growCurrent >= (AttackArrowObject.growScaleTo - AttackArrowObject.growScaleFrom) / 2) {
								animationController.SetInteger ("AttackType", 3);
						} else if (AttackArrowObject.growCurrent >= AttackArrowObject.growScaleTo) {
								animationController.SetInteger ("AttackType", 5);
								if (item != null)
								if (item.id != 0) //костыль инвентаря
								if (item.weaponType == EBIWeaponType.OneHanded)
								if (item.itemType == EBIItemType.Weapon) {
									particleSystemSlash02.Play ();
								}
						} else {
								animationController.SetInteger ("AttackType", 1);
								if (item != null)
								if (item.id != 0) //костыль инвентаря
								if (item.weaponType == EBIWeaponType.OneHanded)
								if (item.itemType == EBIItemType.Weapon) {
										particleSystemSlash01.Play ();
								}
						}
		} else if (currentWeaponType == ZPlayerWeaponType.gunsimple) {
				animationController.SetTrigger ("Shoot");
				animationController.SetInteger ("AttackType", 0);
		} else if (currentWeaponType == ZPlayerWeaponType.gunauto) {
				animationController.SetTrigger ("Shoot");
				animationController.SetInteger ("AttackType", 1);
		}
	}

	/// <summary>
	/// Aim works with hysteresis. The stick must pass 0.6 on an axis to start aiming, and the
	/// attack fires once both aim axes drop under 0.2. The AttackShort button fires at once without
	/// a direction and resets arrow growth.
	/// </summary>
	void PlayerAttack()
	{
		hA = CrossPlatformInputManager.GetAxisRaw("HorizontalA");
		vA = CrossPlatformInputManager.GetAxisRaw("VerticalA");

		// The rotation lock is released only when aim and move axes are all inside the 0.2 dead
		// zone.
		if (Mathf.Abs(vA) < 0.2f && Mathf.Abs(hA) < 0.2f && Mathf.Abs(v) < 0.2f && Mathf.Abs(h) < 0.2f )
		{
			leftJoyRotationLock = false;
		}

		if (CrossPlatformInputManager.GetButtonUp ("AttackShort")) {
			AttackArrowObject.gameObject.SetActive (false);
			attackStarted = false;
			Debug.Log ("attack short");
			AttackArrowObject.growCurrent = 0;
			// If the lock or animation is busy, the attack is queued for Update instead of
			// dropped.
			if (!attackLock) {
				if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
					ExecuteAttack ();
				else {
					delayedAttackState = true;
					delayedAttackDirectional = false;
				}
			} else {
				delayedAttackState = true;
				delayedAttackDirectional = false;
			}
			
		} else {
			if (attackStarted) {
				if (Mathf.Abs (vA) < 0.2f && Mathf.Abs (hA) < 0.2f) {
					attackStarted = false;
					Debug.Log ("Make attack! " + attackDir2D.x + " " + attackDir2D.y);
					if (!attackLock) {
						if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack"))
							ExecuteAttack ();
						else {
							delayedAttackState = true;
							delayedAttackDirectional = true;
							delayedAttackVector = attackDir2D;
						}
					} else {
						delayedAttackState = true;
						delayedAttackDirectional = true;
						delayedAttackVector = attackDir2D;
					}
					AttackArrowObject.gameObject.SetActive (false);

				} else {
					// While the stick is held, the model follows the aim each frame, and any
					// queued attack is cleared so the new aim replaces it.
					leftJoyRotationLock = true;
					delayedAttackState = false;
					delayedAttackDirectional = false;
					attackDir2D.x = vA;
					attackDir2D.y = hA;
					graphicModel.transform.LookAt (this.transform.position + new Vector3 (-attackDir2D.x, 0, attackDir2D.y));
					graphicModel.transform.RotateAround (graphicModel.transform.position, Vector3.up, 135);
					// The arrow grows gradually only for a melee weapon item in hand; guns and
					// non-weapons show it at full size immediately.
					if (currentWeaponType == ZPlayerWeaponType.gunsimple || currentWeaponType == ZPlayerWeaponType.gunauto) {
						AttackArrowObject.growImmidiate = true;
					}
					else if (c_inventory.GetItemFromHands().itemType != EBIItemType.Weapon)
						AttackArrowObject.growImmidiate = true;
					else
						AttackArrowObject.growImmidiate = false;

					AttackArrowObject.gameObject.SetActive (true);
					if (!attackLock) {
						// Only the automatic gun fires while the stick is held; every other type
						// waits for release.
						if (!animationController.GetCurrentAnimatorStateInfo(0).IsTag("attack") && currentWeaponType == ZPlayerWeaponType.gunauto)
						ExecuteAttack ();
					}
				}
			} else if (!attackStarted) {
				if (Mathf.Abs (vA) > 0.6f || Mathf.Abs (hA) > 0.6f) {
					attackDir2D.x = vA;
					attackDir2D.y = hA;
					attackStarted = true;
				}
			}
		}



	}
	
	/// <summary>
	/// Dispatches by weapon type. Melee types while crouching become a backstab. The handgun waits
	/// 0.2 s, then stays locked 1.5 s; the automatic gun uses 0.05 s and 0.01 s. Nothing happens
	/// without an inventory component.
	/// </summary>
	void ExecuteAttack()
	{
		if (c_inventory == null)
		return;

		if (currentWeaponType == ZPlayerWeaponType.melee  || currentWeaponType == ZPlayerWeaponType.swordfast || currentWeaponType == ZPlayerWeaponType.swordlong) {
			if (!attackLock)
			{
				if (movementType == CPlayerMovementType.croach)
				{
					StartCoroutine (ExecuteAttackMeleeBackstab());
                }
				else
				{
					StartCoroutine (ExecuteAttackMelee ());
				}
			}

		} else if (currentWeaponType == ZPlayerWeaponType.gunsimple){
			if (!attackLock) {
					StartCoroutine (ExecuteAttackProjectile (0.2f, 1.5f));
			}
		} else if (currentWeaponType == ZPlayerWeaponType.gunauto) {
			if (!attackLock) {
				StartCoroutine (ExecuteAttackProjectile (0.05f, 0.01f));
			}
		}
	}
	
	/// <summary>
	/// Locks for 0.5 s while the animation plays; damage is worked out only after the wait. Targets
	/// are tried in order: attackables, then the nearest gatherable, then buildings. Each later
	/// step runs only if nothing was hit before it.
	/// </summary>
	IEnumerator ExecuteAttackMelee()
	{
		BIItem item = c_inventory.GetItemFromHands();
		attackLock = true;
		AnimateAttack (item);
		yield return new WaitForSeconds(.5f);
		attackLock = false;

		float attackDamage = 10;
		float gatherDamage = 20;

		if (currentWeaponType == ZPlayerWeaponType.melee)
			attackRadius = 0.75f;
		attackRadius = 0.75f;

		if (item != null) {
			attackRadius *= item.attackDistanceMultiplyer;
			attackDamage = item.damageFight;
			gatherDamage = item.damageGathering;
			if (item.FMODEvent_sound!=null)
			if (item.FMODEvent_sound != string.Empty)
			RuntimeManager.PlayOneShot (item.FMODEvent_sound);
		}

		// An item damage of 0 falls back to 8 for fighting and 10 for gathering.
		if (attackDamage == 0)
			attackDamage = 8;
		if (gatherDamage == 0)
			gatherDamage = 10;

		// Arrow growth scales both radius and damage. Example: a multiplier of 1 and growCurrent 1
		// give radius 1.5 and turn damage 10 into 20.
		attackRadius += attackRadius * AttackArrowObject.growCurrent;

		bool damageproc = false;


		Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position + attackHeight + graphicModel.transform.forward * 2, attackRadius, attackLayerMask);
		foreach (Collider c in allOverlappingColliders) {
			// Targets with a building collider between them and the player are skipped.
			if (!CheckCollisionsBetweenPlayerAndEnemy (c.gameObject)) {
				c.SendMessage ("TakeDamage", new CDamage (Mathf.RoundToInt (attackDamage + attackDamage * AttackArrowObject.growCurrent), gameObject));
				damageproc = true;
				CAIBase ai = c.gameObject.GetComponent<CAIBase> ();
				if (ai != null)
				if (item != null)
				if (item.weaponType == EBIWeaponType.OneHanded) {
					attackNoiseLevel = 15f;
					ai.PlayImpactSoundSharp ();
				}
			}
		}

		if (!damageproc) {
		// Uses twice the melee radius and picks the gatherable closest to the player, not to the
		// sphere centre; 999 is only a starting distance.
		allOverlappingColliders = Physics.OverlapSphere(transform.position + attackHeight + graphicModel.transform.forward * 2, attackRadius * 2, gatherLayerMask);
			GameObject selectedGameObject = null;
			float minDist = 999f;
			foreach (Collider c in allOverlappingColliders) {
				CGatherableObject g = c.gameObject.GetComponent<CGatherableObject> ();
				if (g != null)
				if (Vector3.Distance (c.gameObject.transform.position, transform.position) < minDist) {
					selectedGameObject = c.gameObject;
					minDist = Vector3.Distance (c.gameObject.transform.position, transform.position);
				}
			}
			if (selectedGameObject != null) {
				CGatherableObject g = selectedGameObject.GetComponent<CGatherableObject> ();
				// The right tool deals full damage. A wrong tool on an object that needs an axe
				// still deals full damage but plays the wrong sound. Otherwise it deals a tenth,
				// so 20 becomes 2. With empty hands or zero health, "TakeDamage" is sent without a
				// sender.
				if (g != null && item != null && g.parameters.health > 0) {
					if (g.toolNeeded == item.itemGatheringGroup) {
						g.PlayImpactSound();
						g.TakeDamage(new CDamage(Mathf.RoundToInt(gatherDamage)));
						damageproc = true;
					} else if (g.toolNeeded == EBIItemGatheringGroup.Axe) {
						g.PlayWrongImpactSound();
						g.TakeDamage(new CDamage(Mathf.RoundToInt(gatherDamage)));
						damageproc = true;
					} else {
						g.PlayWrongImpactSound();
						g.TakeDamage(new CDamage(Mathf.RoundToInt (gatherDamage/10)));
						damageproc = true;
					}
					attackNoiseLevel = 15f;
				} else {
					selectedGameObject.SendMessage ("TakeDamage", new CDamage (Mathf.RoundToInt (gatherDamage)));
					damageproc = true;
				}
			}
		}

		if (!damageproc) {
			// Only colliders tagged "BuildableItem" on the building layer take damage.
			allOverlappingColliders = Physics.OverlapSphere (transform.position + attackHeight + graphicModel.transform.forward * 2, attackRadius * 2, buildingLayerMask);
			foreach (Collider c in allOverlappingColliders) {
                if (c.gameObject.tag == "BuildableItem")
                {
					damageproc = true;
					c.SendMessage ("TakeDamage", new CDamage (Mathf.RoundToInt (attackDamage + attackDamage * AttackArrowObject.growCurrent), gameObject));
				} 
			}
		}
        
		// Durability drops by 10 only when something was hit, and the quickbar UI is refreshed.
		if (item != null)
		if (damageproc) {
			item.durabilityCurrent -= 10;
			c_inventory.inventoryQuickbar.UpdateUI ();
			c_inventory.SelectionChanged (c_inventory.inventoryQuickbar.uiContainer);
		}
		StartCoroutine(DelayedNoise(3f));
		
	}

	/// <summary>
	/// Locks at once for 1 s. Before the wait it checks for an alarmed CAIBase target not behind a
	/// building. With none, the animation is type 4 and damage is multiplied by 4, so 10 becomes 40
	/// at zero growth. Targets are gathered again after the wait, and there is no gathering or
	/// building step.
	/// </summary>
	IEnumerator ExecuteAttackMeleeBackstab()
	{

		attackLock = true;
		BIItem item = c_inventory.GetItemFromHands();

		float attackDamage = 10;
		float gatherDamage = 10;
		if (currentWeaponType == ZPlayerWeaponType.melee)
			attackRadius = 0.5f;
		attackRadius = 0.5f;

		if (item != null) {
			attackRadius *= item.attackDistanceMultiplyer;
			attackDamage = item.damageFight;
			gatherDamage = item.damageGathering;
			if (item.FMODEvent_sound!=null)
			if (item.FMODEvent_sound != string.Empty)
			RuntimeManager.PlayOneShot (item.FMODEvent_sound);
		}

		if (attackDamage == 0)
			attackDamage = 10;
		if (gatherDamage == 0)
			gatherDamage = 10;

		attackRadius += attackRadius*AttackArrowObject.growCurrent;

		Collider[] allOverlappingColliders = Physics.OverlapSphere(transform.position + attackHeight + graphicModel.transform.forward*2, attackRadius, attackLayerMask);
		bool notAlarmed = true;
		foreach ( Collider c in allOverlappingColliders)
		{
			CAIBase ai = c.gameObject.GetComponent<CAIBase>();
			if (ai != null)
			if (ai.isAlarmed)
			if (!CheckCollisionsBetweenPlayerAndEnemy(c.gameObject))
			notAlarmed = false;
		}

		AnimateAttack (notAlarmed);
		yield return new WaitForSeconds(1f);
		attackLock = false;

		if (notAlarmed)
		attackDamage *= 4;

		bool damageproc = false;
		allOverlappingColliders = Physics.OverlapSphere(transform.position + attackHeight + graphicModel.transform.forward*2, attackRadius, attackLayerMask);
		foreach ( Collider c in allOverlappingColliders)
		{
			// Targets behind a building collider are skipped, as in the plain melee.
			if (CheckCollisionsBetweenPlayerAndEnemy(c.gameObject))
				continue;
			c.SendMessage("TakeDamage", new CDamage(Mathf.RoundToInt(attackDamage + attackDamage*AttackArrowObject.growCurrent),gameObject));
			damageproc = true;
			CAIBase ai = c.gameObject.GetComponent<CAIBase>();
			if (ai != null)
			if (item != null)
			if (item.weaponType == EBIWeaponType.OneHanded) {
				attackNoiseLevel = 15f;
				ai.PlayImpactSoundSharp ();
			}
		}

		if (item != null)
		if (damageproc) {
			item.durabilityCurrent -= 10;
			c_inventory.inventoryQuickbar.UpdateUI ();
			c_inventory.SelectionChanged (c_inventory.inventoryQuickbar.uiContainer);
		}
		StartCoroutine(DelayedNoise(3f));
	}

	/// <summary>
	/// Returns true when a collider on the building layer lies between the two. The ray starts 1.5
	/// units toward the enemy and stops 1.5 units short of the full distance, so an enemy 5 units
	/// away is tested over 3.5 units.
	/// </summary>
	public bool CheckCollisionsBetweenPlayerAndEnemy(GameObject enemy)
	{
		Vector3 heading = enemy.transform.position - transform.position;
		return Physics.Raycast (this.transform.position + heading.normalized * 1.5f, heading.normalized, Vector3.Distance(enemy.transform.position,transform.position)-1.5f, buildingLayerMask);
	}
	
	/// <summary>
	/// An item with ammoID 0, or empty hands, needs no ammo. Otherwise one unit of the ammo
	/// definition must be in the backpack. The muzzle position comes from the CGun on the first
	/// child of the right hand; without one, shootPos keeps its zero value.
	/// </summary>
	IEnumerator ExecuteAttackProjectile(float attacktime,float waitimer)
	{		
		BIItem item = c_inventory.GetItemFromHands();
		BIItem itemAmmo = null;
		bool hasAmmo = false;
		if (item != null) {
			if (item.ammoID == 0) {
				hasAmmo = true;
			} else {
				itemAmmo = new BIItem ();
				itemAmmo.CopyValuesFrom (gameManager.objectsCollection.GetItemById (item.ammoID));
				itemAmmo.count = 1;
				if (c_inventory.inventoryBackpack.CheckIfHasItem(itemAmmo)) {
				hasAmmo = true;
				}
			}
		} else {
			hasAmmo = true;
		}

		Vector3 shootPos = new Vector3(0,0,0);

		if (hasAmmo) {
		CGun g = gameManager.playerInventory.RHand.transform.GetChild(0).GetComponent<CGun>();
		if (g != null) {
				g.Shoot();
				shootPos = g.bulletPosition.position;
		}

		// As in the melee, an item with no sound plays none.
		if (item != null)
		if (!string.IsNullOrEmpty(item.FMODEvent_sound))
			RuntimeManager.PlayOneShot(item.FMODEvent_sound);
		}

		// The lock covers attacktime plus waitimer: 1.7 s for the handgun and 0.06 s for the
		// automatic gun.
		attackLock = true;
		yield return new WaitForSeconds(attacktime);

		AnimateAttack (false);
		if (hasAmmo) {
		float attackDamage = 15;
		if (item != null) {
			attackDamage = item.damageFight;
			// One ammo unit is taken from the backpack only after the delay, when the shot is
			// actually spawned.
			if (itemAmmo!=null)
				c_inventory.inventoryBackpack.TakeItem (itemAmmo, 0);
		}
		//здесь мы выпускаем снаряд ;)		
		GameObject projObj = Instantiate(defaultProjectile);
		CProjectile proj = projObj.GetComponent<CProjectile>();
		projObj.transform.position = shootPos;
		proj.speed = 15;
		proj.damage = attackDamage;
		// The projectile's direction is the model's forward at spawn time, after the delay, not at
		// the moment of input.
		proj.direction = graphicModel.transform.forward;
		proj.damageSender = gameObject;

		yield return new WaitForSeconds(waitimer);
		attackLock = false;
			// A shot is very loud: noise 100, cleared after 5 s unless a later action schedules
			// its own reset.
			attackNoiseLevel = 100f;
		if (item != null) {
			item.durabilityCurrent -= 10;
			c_inventory.inventoryQuickbar.UpdateUI ();
			c_inventory.SelectionChanged (c_inventory.inventoryQuickbar.uiContainer);
		}

		StartCoroutine (DelayedNoise(5f));

		} else {
				// Without ammo the lock is lifted after attacktime, and the item's second sound
				// plays.
				gameManager.speechPlayer.ShowText(" ПАТРОНОВ НЕТ ",false);
				attackLock = false;
				if (item != null)
				RuntimeManager.PlayOneShot(item.FMODEvent_sound2);
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		// Draws the last computed melee radius, which is 0 until the first attack.
		Gizmos.DrawWireSphere(transform.position + attackHeight + graphicModel.transform.forward*2, attackRadius);
	}

	/// <summary>
	/// Tries three things in turn. First, any collider on the pickable layer within itemPickRadius;
	/// only untaken "PickableItem" objects are collected. Otherwise, the nearest clickable within
	/// 1.3 × the radius gets "MouseClick". Otherwise, the model faces the first "BuildableItem"
	/// container in range.
	/// </summary>
	public void PlayerCollectItems()
	{
		Collider[] allOverlappingColliders = Physics.OverlapSphere(this.transform.position, itemPickRadius, pickableLayerMask);
		if (allOverlappingColliders.Length > 0)
		{
			bool collected = false;

			List<BIItem> items = new List<BIItem>();

			foreach ( Collider c in allOverlappingColliders)
			{
				if (c.gameObject.tag == "PickableItem")
				{
					CPickableItem pickItem = c.gameObject.GetComponent<CPickableItem>();
					if (pickItem != null)
					if (!pickItem.collected){
					collected = true;
					// Marked at once so another call before the collect animation finishes skips
					// the same item.
					pickItem.collected = true;
					StartCoroutine(CollectItem(pickItem,pickItem.transform.position,1f));

						bool hasItem = false;

						// Messages are grouped by item name, so stacks of 2 and 3 of the same name
						// show "+ 5" once.
						foreach(BIItem cbi in items){
							if (pickItem.item.name == cbi.name){ 
								hasItem = true; 
								cbi.count += pickItem.item.count;
							}
						}

						if (hasItem == false)
						items.Add(new BIItem(pickItem.item));

					}
				}
			}

			foreach (BIItem cbi in items) {
				// Each message gets a random sideways offset so several messages do not overlap.
				shiftCollectedItemMessage = new Vector3(UnityEngine.Random.Range(-1f,1f),3.5f,UnityEngine.Random.Range(-1f,1f));
				FloatingTextController.CreateFloatingText("+ "+cbi.count+" "+cbi.name,transform,shiftCollectedItemMessage,colorCollectedItemMessage);
			}

			if (collected) {
				FMODEventInstance_env_pick_item.start ();
				attackNoiseLevel = 12;
				StartCoroutine (DelayedNoise(1f));
				// A real pickup adds noise 12 for 1 s and locks actions for 1 s.
				StartCoroutine(LockActions(1));
			}
		} else {
			allOverlappingColliders = Physics.OverlapSphere(this.transform.position, itemPickRadius * 1.3f, clickableLayerMask);
			if (allOverlappingColliders.Length > 0)
			{
				GameObject selectedGameObject = null;
				float minDist = 999f;
				foreach ( Collider c in allOverlappingColliders)
				{
					if (Vector3.Distance( this.transform.position, c.gameObject.transform.position)<minDist) {
						selectedGameObject = c.gameObject;
						minDist = Vector3.Distance( this.transform.position, c.gameObject.transform.position);
					}
				}
				if (selectedGameObject != null) {
					selectedGameObject.SendMessage("MouseClick");
				}
			} else {
				allOverlappingColliders = Physics.OverlapSphere(this.transform.position, itemPickRadius, interactiveContainersMask);
				if (allOverlappingColliders.Length > 0)
				{
					foreach ( Collider c in allOverlappingColliders)
					{
						if (c.gameObject.tag == "BuildableItem")
						{
							lookAtBuffer = c.gameObject.transform.position;
							lookAtBuffer.y = this.graphicModel.transform.position.y;
							this.graphicModel.transform.LookAt(lookAtBuffer);
							animationController.SetBool("IsMoving", false);
							break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects one given item without the area search, message grouping or action lock, adding
	/// noise 10 for 1 s.
	/// </summary>
	public void PlayerCollectItem(CPickableItem pickableItem)
	{
		if (pickableItem != null){
			if (!pickableItem.collected)
			{
				pickableItem.collected = true;
				StartCoroutine(CollectItem(pickableItem,pickableItem.transform.position,1f));
				attackNoiseLevel = 10f;
				StartCoroutine (DelayedNoise(1f));
				FMODEventInstance_env_pick_item.start ();
			}
		}
	}

	/// <summary>
	/// Over time seconds the item moves toward a point 2 units above the player, re-read each frame
	/// so it follows, and shrinks toward zero. The scale lerp starts from the current scale each
	/// frame, so it shrinks faster than linear. A disabled item is left alone.
	/// </summary>
	public IEnumerator CollectItem(CPickableItem item, Vector3 startpos, float time)
	{
			if (!item.isDisabled) {
					animationController.SetTrigger ("PickItem");

					float elapsedTime = 0;
					
					ItemShowcaseRotation isr = item.GetComponent<ItemShowcaseRotation> ();
					if (isr != null) {
							isr.enabled = false;
					}
					
					Vector3 scaleTo = new Vector3 (0.0f, 0.0f, 0.0f);
					while (elapsedTime < time) {
							collectItemsPoint = this.transform.position;
							collectItemsPoint.y += 2;
							item.transform.position = Vector3.Lerp (startpos, collectItemsPoint, (elapsedTime / time));
							item.transform.localScale = Vector3.Lerp (item.transform.localScale, scaleTo, (elapsedTime / time));
							elapsedTime += Time.deltaTime;
							yield return new WaitForEndOfFrame ();
					}
					// A weapon goes to the quickbar first, and any count left goes to the
					// inventory. Any count still left after that is dropped at the player's feet
					// as a new pickable copy of its world prefab.
					BIItem itemFromObject = item.GetItem ();
					if (itemFromObject.itemType == EBIItemType.Weapon) {
							gameManager.playerInventory.inventoryQuickbar.PutItem (itemFromObject, false);
							gameManager.playerInventory.inventoryQuickbar.uiContainer.DeselectOther (0);
							if (itemFromObject.count > 0) {
									c_inventory.Additem (itemFromObject);
							}
					} else {
							c_inventory.Additem (itemFromObject);
					}
					if (itemFromObject.count > 0) {
							if (itemFromObject.worldRepresentationPrefab) {
									GameObject itemToSpawn = GameObject.Instantiate (itemFromObject.worldRepresentationPrefab);
									itemToSpawn.transform.position = transform.position;
									CPickableItem itempickable = itemToSpawn.GetComponent<CPickableItem> ();
									if (itempickable) {
											itempickable.item.CopyValuesFrom (itemFromObject);
											itempickable.itemId = itemFromObject.id;
											itempickable.itemCount = itemFromObject.count;
									} else {
											Debug.LogError ("And we spawned not pickable item");
									}
							} else {
									Debug.LogError ("And no prefab to spawn item");
							}
					}

					// A note longer than one character is shown in the UI note panel.
					if (itemFromObject.textNote.Length>1) {
							gameManager.uiNoteText.text = itemFromObject.textNote;
							gameManager.uiNote.SetActive (true);
					}

					// The item is told it was collected and the quest database is updated only
					// after the inventory has changed.
					item.Collected (gameObject);
					questDataBase.PlayerInventoryUpdated ();
			} else {
					yield return null;
			}
	}

	/// <summary>
	/// A manual lock. Clearing timedActionsLock stops a pending LockActions timer from lifting it.
	/// </summary>
	public void LockActions(bool b)
	{
		actionsLock = b;
		timedActionsLock = false;
	}

	public void LockMouse(bool b)
	{
		mouseLock= b;
	}

	/// <summary>
	/// Locking takes effect at once; unlocking waits 0.2 s, so a mouse release within that window
	/// is not raycast.
	/// </summary>
	public void LockMouseRaycast(bool b)
	{
		if (b == false) {
			StartCoroutine (DelayedUnlockMouseRaycast (0.2f));
		} else
			mouseLockRaycast = true;
	}

	IEnumerator DelayedUnlockMouseRaycast(float timeDelay){
		yield return new WaitForSeconds(timeDelay);
		mouseLockRaycast = false;
	}

	IEnumerator DelayedNoise(float timeDelay){
		// Only the latest action's reset clears the noise.
		int reset = ++noiseResets;
		yield return new WaitForSeconds(timeDelay);
		// Example: a melee at t = 0 schedules a reset at t = 3, and a pickup at t = 2 also resets
		// at t = 3. The melee's reset sees a newer counter and does nothing, and the pickup's
		// reset clears the noise.
		if (reset == noiseResets)
			attackNoiseLevel = 0;
	}

	void OnDestroy()
	{
		// Releases the FMOD pickup instance created in Awake.
		FMODEventInstance_env_pick_item.release();
	}

	public void Death()
	{
		// Uses the manual locks, so no timed unlock can bring actions back after death; raycast
		// clicks are locked too.
		animationController.SetTrigger("Death");
		mouseLock = true;
		LockActions(true);
		LockMouseRaycast(true);
	}

}
