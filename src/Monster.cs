/*
 * Base enemy that walks left toward the player with negative x velocity, flashes when hit and
 * swaps to a ragdoll when killed. Initialize resets HP, speeds, visuals and ragdoll for reuse.
 * SetAttack then starts one AttackCoroutine, which ramps speed until the player's HP reaches zero.
 * Stop, Push and Death cancel the running coroutines through their stored handles, so each handle
 * must be cleared whenever its coroutine ends or is stopped. HitDamage lowers HP and either
 * restarts the hit flash or calls Death, which reports to the floor and plays the ragdoll fall and
 * fade.
 */
using System.Collections;
using UnityEngine;

public class Monster : CharacterController {
	[Header("Parts SpriteRenderer")]
	[SerializeField] private SpriteRenderer sr_Body;
	[SerializeField] private SpriteRenderer sr_Weapon;
	[SerializeField] private SpriteRenderer sr_Head;
	[SerializeField] private SpriteRenderer sr_Shield;
	/// <summary>
	/// SetParts writes to indices 0 and 1, so this needs at least two renderers whenever sr_Body is
	/// set.
	/// </summary>
	[SerializeField] private SpriteRenderer[] sr_Leg;
	
	[Header("Parts Sprites")]
	[SerializeField] private Sprite[] arrSprite_Body;
	[SerializeField] private Sprite[] arrSprite_Weapon;
	[SerializeField] private Sprite[] arrSprite_Head;
	[SerializeField] private Sprite[] arrSprite_Shield;
	[SerializeField] private Sprite[] arrSprite_Leg;
	
	public SpriteRenderer image_Circle;
	
	public float deathEffectPowerFactor = 1f;
	
	public float pushDistance = 1f;
	/// <summary>
	/// Speed saved before a push zeroes it; only a Named restores it, after the push or in
	/// SetAttack.
	/// </summary>
	private float beforeMoveSpeed;
	/// <summary>
	/// Kept so a new Push or a Stop can cancel a push already in progress.
	/// </summary>
	private IEnumerator iEnumeratorPushCoroutine;
	
	public int skullCount = 1;
	public float hpFactor = 1f;
	
	public HIT hit;
	public Vector3 startPos;
	public GameObject obj_RegDoll;
	public Rigidbody2D[] arrRg2D;
	
	/// <summary>
	/// Orange tint the hit flash reaches at its peak.
	/// </summary>
	private Color colorHit = new Color(1f, 0.5f, 0f, 1f);
	private IEnumerator iEnumeratorHit;
	public bool isHitted;
	
	public SpriteRenderer sr_Buff;
	
	/// <summary>
	/// Cached once in Awake; HitCoroutine tints every renderer in it.
	/// </summary>
	private SpriteRenderer[] arrSR;
	/// <summary>
	/// Baselines from Awake that Initialize and a negative SetMultiflyMoveSpeed factor restore,
	/// undoing any buff scaling.
	/// </summary>
	private float originalTargetSpeed;
	private float originalAddSpeed;
	
	/// <summary>
	/// A null handle means that coroutine is not running; SetAttack relies on this for
	/// iEnumeratorAttack to avoid starting a second attack loop.
	/// </summary>
	public IEnumerator iEnumeratorCircle;
	public IEnumerator iEnumeratorAttack;
	public IEnumerator iEnumeratorMove;
	
	protected virtual void Awake() {
		startPos = transform.position;
		
		arrSR = GetComponentsInChildren<SpriteRenderer>();
		
		// The inspector's moveSpeed becomes the cruising cap; Initialize then zeroes moveSpeed so
		// the monster accelerates from rest.
		targetMoveSpeed = moveSpeed;
		originalTargetSpeed = targetMoveSpeed;
		originalAddSpeed = addMoveSpeed;
	}
	
	protected override void Start() {
		// Advancing the animator by a random 0 to 1 seconds offsets this monster's animation phase
		// from the others.
		animator.Update(Random.Range(0f, 1f));
	}
	
	private void OnDisable() {
		StopAllCoroutines();
		// StopAllCoroutines does not clear the handle, and a stale one would make SetAttack skip
		// starting a new attack after re-enabling.
		iEnumeratorAttack = null;
	}
	
	public override void Initialize() {
		SetParts();
		Resume();
		// DeathCoroutine disabled the collider.
		GetComponent<Collider2D>().enabled = true;
		isMoving = false;
		_currentHP = hp;
		moveSpeed = 0f;
		targetMoveSpeed = originalTargetSpeed;
		addMoveSpeed = originalAddSpeed;
		animator.SetTrigger("Idle");
		// Child 0 holds the visible body that DeathCoroutine hid; its scale and all descendant
		// rotations are reset.
		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(0).localScale = Vector3.one;
		Transform[] arrTR = transform.GetChild(0).GetComponentsInChildren<Transform>();
		for(int i = 0; i < arrTR.Length; i++) {
			arrTR[i].localRotation = Quaternion.identity;
		}
		// This local array shadows the field; setting every renderer white clears any tint left by
		// HitCoroutine.
		SpriteRenderer[] arrSR = transform.GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < arrSR.Length; i++) {
			arrSR[i].color = Color.white;
		}
		// DontRequireReceiver lets ragdoll parts without an Initialize method pass silently.
		obj_RegDoll.BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);
		obj_RegDoll.SetActive(false);
		// moveSpeed is 0 here, so a later restore starts a Named from rest unless its own
		// Initialize overrides it.
		beforeMoveSpeed = moveSpeed;
	}
	
	public void SetParts() {
		if(sr_Body != null) {
			// Three parts per tower, advancing one step every 40 floors through integer division.
			// For example, tower 1 and floor 85 give 1*3 + 2 = 5.
			int partsIndex = GameManager.instance.towerCount * 3 + GameManager.instance.floorCount/40;
			
			sr_Body.sprite = arrSprite_Body[partsIndex];
			sr_Head.sprite = arrSprite_Head[partsIndex];
			sr_Leg[0].sprite = arrSprite_Leg[partsIndex];
			sr_Leg[1].sprite = arrSprite_Leg[partsIndex];
			sr_Weapon.sprite = arrSprite_Weapon[partsIndex];
			// The shield is optional; body, head, legs and weapon are not.
			if(sr_Shield != null && arrSprite_Shield != null) {
				sr_Shield.sprite = arrSprite_Shield[partsIndex];
			}
		}
	}
	
	public override void SetAttack() {
		if(GameManager.instance.playerController.currentHP > 0) {
			Vector3 targetPos = GameManager.instance.playerController.transform.position + Vector3.right;
			// A push zeroes moveSpeed, and only Named gets it back here.
			if(GetType() == typeof(Named)) {
				moveSpeed = beforeMoveSpeed;
			}
			// Repeated calls while an attack loop runs do nothing.
			if(iEnumeratorAttack == null) {
				iEnumeratorAttack = AttackCoroutine(true, targetPos, 0.5f);
				StartCoroutine(iEnumeratorAttack);
			}
		}
	}
	
	/// <summary>
	/// Stopping an attack keeps moveSpeed, but stopping a move also zeroes it. Both clear velocity
	/// and the Move animation.
	/// </summary>
	public override void Stop(Vector3 pos) {
		if(iEnumeratorPushCoroutine != null) {
			StopCoroutine(iEnumeratorPushCoroutine);
			iEnumeratorPushCoroutine = null;
		}
		if(iEnumeratorAttack != null) {
			isMoving = false;
			rb.velocity = Vector2.zero;
			animator.SetBool("Move", false);
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}
		if(iEnumeratorMove != null) {
			isMoving = false;
			moveSpeed = 0f;
			rb.velocity = Vector2.zero;
			animator.SetBool("Move", false);
			StopCoroutine(iEnumeratorMove);
			iEnumeratorMove = null;
		}
	}
	
	public override void Push() {
		// Stop comes first so no attack or move loop keeps overwriting velocity while the push
		// moves the transform directly.
		Stop(transform.position);
		if(iEnumeratorPushCoroutine != null) {
			StopCoroutine(iEnumeratorPushCoroutine);
		}
		iEnumeratorPushCoroutine = PushCoroutine();
		StartCoroutine(iEnumeratorPushCoroutine);
	}
	
	protected virtual IEnumerator PushCoroutine() {
		// The target is fixed at the start, pushDistance units to the right, against the walking
		// direction.
		Vector3 targetPos = transform.position + Vector3.right * pushDistance;
		float t = 0f;
		beforeMoveSpeed = moveSpeed;
		moveSpeed = 0f;
		GameManager.instance.currentFloor.SetMonsterAttack(0.8f);
		while(t < 0.7f) {
			// Each frame closes deltaTime*3 of the remaining gap. At 60 fps that is 5% per frame,
			// so about 88% of the distance is covered in 0.7 seconds.
			transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 3f);
			t += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		// Other monsters stay at speed 0 until a new AttackCoroutine ramps them up again.
		if(GetType() == typeof(Named)) {
			moveSpeed = beforeMoveSpeed;
		}
	}
	
	/// <summary>
	/// Waits out any pause before starting. Each unpaused frame adds addMoveSpeed until moveSpeed
	/// reaches targetMoveSpeed, for example 20 frames for an increment of 0.1 and a cap of 2. The
	/// last step can overshoot the cap by less than one increment.
	/// </summary>
	public virtual IEnumerator AttackCoroutine(bool isMove, Vector3 targetPos, float time = 0.5f) {
		while(isPause) {
			yield return null;
		}
		Vector2 velocity = new Vector2(-moveSpeed, 0f);
		isMoving = true;
		animator.SetBool("Move", true);
		while(GameManager.instance.playerController.currentHP > 0) {
			if(isPause == false) {
				if(moveSpeed < targetMoveSpeed) {
					moveSpeed += addMoveSpeed;
				}
				velocity.x = -moveSpeed;
				rb.velocity = velocity;
			}
			yield return null;
		}
		isMoving = false;
		animator.SetBool("Move", false);
	}
	
	public override void Attack() {
		if(GameManager.instance.playerController.currentHP > 0) {
			// Damage only while the player is alive.
			GameManager.instance.playerController.HitDamage(hit, attackPower);
		}
	}
	
	/// <summary>
	/// Sent to the floor after a clear: each killed monster hands its skulls to the run's result.
	/// </summary>
	public void SetSkull() {
		// Only dead monsters contribute skulls.
		if(_currentHP <= 0f) {
			UIManager.instance.resultSkullCount += skullCount;
			GameManager.instance.skullCount += skullCount;
		}
	}
	
	public override bool HitDamage(HIT hit, float damage) {
		// A dead monster ignores hits and returns false, so only the killing hit returns true.
		if(_currentHP <= 0) {
			return false;
		}
		// Blood appears one unit toward the camera and half a unit up, jittered within a radius of
		// 0.25.
		PoolManager.instance.ActivateObject("Blood", transform.position + Vector3.back + Vector3.up * 0.5f + (Vector3)(Random.insideUnitCircle * 0.25f), null);
		_currentHP -= damage;
		ShowDamageText(damage, hit == HIT.CRITICAL);
		if(_currentHP <= 0f) {
			Death();
			return true;
		} else {
			// A new hit restarts the flash from white instead of running two flashes at once.
			if(iEnumeratorHit != null) {
				StopCoroutine(iEnumeratorHit);
				iEnumeratorHit = null;
			}
			iEnumeratorHit = HitCoroutine();
			StartCoroutine(iEnumeratorHit);
		}
		return false;
	}
	
	public override void Death() {
		StopAllCoroutines();
		rb.velocity = Vector2.zero;
		
		if(iEnumeratorAttack != null) {
			// StopAllCoroutines already ended the attack, but the handle is cleared so SetAttack
			// works again after Initialize.
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}
		
		if(GameManager.instance.currentFloor.IsClear()) {
			GameManager.instance.SetEndBattle();
		}
		// Named subclasses pass true here instead of false.
		GameManager.instance.currentFloor.RemoveMonsterCount(false);
		StartCoroutine(DeathCoroutine());
		SoundManager.instance.Play("minion_common_dead");
	}
	
	protected IEnumerator DeathCoroutine() {
		// The collider is disabled and gravity zeroed so the hidden body stops interacting while
		// the ragdoll falls.
		GetComponent<Collider2D>().enabled = false;
		rb.gravityScale = 0f;
		
		transform.GetChild(0).gameObject.SetActive(false);
		obj_RegDoll.SetActive(true);
		for(int i = 0; i < arrRg2D.Length; i++) {
			// Each ragdoll piece gets x in -0.5..1 and y = 1.5, scaled by 150..450. For example, x
			// = 1 and scale 300 give force (300, 450).
			arrRg2D[i].AddForce(new Vector2(Random.Range(-0.5f, 1f), 1.5f) * Random.Range(150f, 450f) * deathEffectPowerFactor);
			arrRg2D[i].AddTorque(Random.Range(10f, 50f) * deathEffectPowerFactor);
		}
		yield return new WaitForSeconds(1f);
		
		float t = 0;
		Color color = Color.white;
		SpriteRenderer[] arrSR_RegDoll = obj_RegDoll.GetComponentsInChildren<SpriteRenderer>();
		// After a one-second delay, the ragdoll fades from white toward 50% grey over about one
		// second.
		while(t < 1) {
			color.r = Mathf.Lerp(1f, 0.5f, t);
			color.g = Mathf.Lerp(1f, 0.5f, t);
			color.b = Mathf.Lerp(1f, 0.5f, t);
			for(int i = 0; i < arrSR_RegDoll.Length; i++) {
				arrSR_RegDoll[i].color = color;
			}
			t += Time.deltaTime;
			yield return null;
		}
	}
	
	private IEnumerator HitCoroutine() {
		float t = 0;
		
		// Ramps to the hit colour over 0.1 seconds, then snaps back to white and clears its own
		// handle.
		while(t < 0.1f) {
			Color hitColor = Color.Lerp(Color.white, colorHit, t/0.1f);
			for(int i = 0; i < arrSR.Length; i++) {
				arrSR[i].color = hitColor;
			}
			t += Time.deltaTime;
			yield return null;
		}
		for(int i = 0; i < arrSR.Length; i++) {
			arrSR[i].color = Color.white;
		}
		iEnumeratorHit = null;
	}
	
	/// <summary>
	/// A negative multi restores the Awake baselines; any other factor scales the cap and the
	/// increment. moveSpeed is then clamped into 0..targetMoveSpeed. For example, a cap of 2 scaled
	/// by 1.5 gives 3, and a current speed of 3.5 drops to 3.
	/// </summary>
	public void SetMultiflyMoveSpeed(float multi) {
		if(multi < 0f) {
			targetMoveSpeed = originalTargetSpeed;
			addMoveSpeed = originalAddSpeed;
		} else {
			targetMoveSpeed *= multi;
			addMoveSpeed *= multi;
		}
		if(moveSpeed > targetMoveSpeed) {
			moveSpeed = targetMoveSpeed;
		} else if(moveSpeed < 0) {
			moveSpeed = 0;
		}
	}
	
	/// <summary>
	/// Dead monsters are untouched. A positive multi adds that fraction of max HP, for example hp
	/// 10 with 0.5 adds 5. A non-positive multi only clamps HP above max back down to hp.
	/// </summary>
	public void SetMultiflyHP(float multi) {
		if(_currentHP > 0f) {
			if(multi > 0f) {
				_currentHP += hp * multi;
			} else if(_currentHP >= hp) {
				_currentHP = hp;
			}
		}
	}
	
	/// <summary>
	/// Walks left by distance from the current local x at the fixed baseline speed, with no ramp
	/// and zero velocity while paused. It clears iEnumeratorMove when done.
	/// </summary>
	protected IEnumerator MoveCoroutine(float distance) {
		animator.SetBool("Move", true);
		moveSpeed = originalTargetSpeed;
		Vector2 velocity = new Vector2(-moveSpeed, 0f);
		isMoving = true;
		float targetX = transform.localPosition.x - distance;
		while(transform.localPosition.x > targetX) {
			velocity.x = -moveSpeed * (isPause ? 0f : 1f);
			rb.velocity = velocity;
			yield return null;
		}
		rb.velocity = Vector2.zero;
		animator.SetBool("Move", false);
		isMoving = false;
		iEnumeratorMove = null;
	}
}
