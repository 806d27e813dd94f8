/*
 * Elite monster that, once it has passive skills, walks to local x 2.5 and casts them, applying
 * each passive to every monster on the current floor. SetAttack leads to AttackCoroutine, which
 * calls SetSkill, which starts CastPassiveSkillCoroutine, which ends in SetPassiveSkill(true).
 * Death calls SetPassiveSkill(false) to undo the buffs, but only if the cast finished. Initialize
 * clears the passive list, so it has to be filled after Initialize and before SetAttack for a cast
 * to happen. Without passives, it either steps a fixed distance or walks like a base monster.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Named : Monster {
	[Header("Named")]
	public List<NAMED_PASSIVE_SKILL> passive;
	public NAMED_ACTIVE_SKILL active;
	public GameObject obj_SkillEffect;
	public GameObject[] obj_SkillBuffIcon;
	public Sprite[] arrSprite_BuffIcon;
	
	/// <summary>
	/// Inspector speed, used both as MoveDistanceCoroutine's speed and, when equal to 1, to choose
	/// the step-once movement.
	/// </summary>
	private float originMoveSpeed;
	private float originHP;
	/// <summary>
	/// Prevents a second cast and tells Death whether buffs need reverting.
	/// </summary>
	private bool isSkillCasted;
	
	private IEnumerator iEnumeratorMoveDistanceCoroutine;
	
	protected override void Awake() {
		base.Awake();
		originMoveSpeed = moveSpeed;
		// A fresh list replaces any inspector value.
		passive = new List<NAMED_PASSIVE_SKILL>();
		originHP = hp;
	}
	
	public override void Initialize() {
		base.Initialize();
		// Restores the speed that base.Initialize zeroed, so a Named starts at full speed.
		moveSpeed = originMoveSpeed;
		
		if(obj_SkillEffect != null) {
			obj_SkillEffect.SetActive(false);
		}
		if(obj_SkillBuffIcon != null) {
			for(int i = 0; i < obj_SkillBuffIcon.Length; i++) {
				obj_SkillBuffIcon[i].SetActive(false);
			}
		}
		isSkillCasted = false;
		
		passive.Clear();
	}
	
	/// <summary>
	/// The cast starts only if at least one passive is one of the three known kinds.
	/// </summary>
	public void SetSkill() {
		for(int i = 0; i < passive.Count; i++) {
			switch(passive[i]) {
				case NAMED_PASSIVE_SKILL.MONSTER_SPEED_UP :
				case NAMED_PASSIVE_SKILL.MONSTER_HP_UP :
				case NAMED_PASSIVE_SKILL.MONSTER_LOW_PUSH_DISTANCE :
					if(isSkillCasted == false) {
						StartCoroutine(CastPassiveSkillCoroutine());
					}
					// One cast applies every passive.
					return;
			}
		}
	}
	
	/// <summary>
	/// True shows icons and applies the buffs; false hides icons and applies the inverse factors.
	/// obj_SkillBuffIcon needs at least passive.Count entries, since icon i follows passive i.
	/// </summary>
	private void SetPassiveSkill(bool isEnable) {
		if(isEnable) {
			SoundManager.instance.Play("named_priest_burf");
			for(int i = 0; i < obj_SkillBuffIcon.Length; i++) {
				obj_SkillBuffIcon[i].SetActive(i < passive.Count);
			}
			// Centres one to three icons, for example two icons at x -0.1 and 0.1; larger counts
			// keep their current positions.
			switch(passive.Count) {
				case 1:
					Vector3 pos = obj_SkillBuffIcon[0].transform.localPosition;
					pos.x = 0f;
					obj_SkillBuffIcon[0].transform.localPosition = pos;
					break;
				case 2:
					pos = obj_SkillBuffIcon[0].transform.localPosition;
					pos.x = -0.1f;
					obj_SkillBuffIcon[0].transform.localPosition = pos;
					
					pos = obj_SkillBuffIcon[1].transform.localPosition;
					pos.x = 0.1f;
					obj_SkillBuffIcon[1].transform.localPosition = pos;
					break;
				case 3:
					pos = obj_SkillBuffIcon[0].transform.localPosition;
					pos.x = -0.15f;
					obj_SkillBuffIcon[0].transform.localPosition = pos;
					
					pos = obj_SkillBuffIcon[1].transform.localPosition;
					pos.x = 0f;
					obj_SkillBuffIcon[1].transform.localPosition = pos;
					
					pos = obj_SkillBuffIcon[2].transform.localPosition;
					pos.x = 0.15f;
					obj_SkillBuffIcon[2].transform.localPosition = pos;
					break;
			}
		} else {
			for(int i = 0; i < obj_SkillBuffIcon.Length; i++) {
				obj_SkillBuffIcon[i].SetActive(false);
			}
		}
		
		for(int i = 0; i < passive.Count; i++) {
			switch(passive[i]) {
				case NAMED_PASSIVE_SKILL.MONSTER_SPEED_UP :
					// Every entry in the floor's arrMonster is affected, including this Named, and
					// each must be a Monster. The 1.5 scaling is undone with 0.6666, which returns
					// to roughly the original.
					for(int j = 0; j < GameManager.instance.currentFloor.arrMonster.Length; j++) {
						((Monster)GameManager.instance.currentFloor.arrMonster[j]).SetMultiflyMoveSpeed(isEnable ? 1.5f : 0.6666f);
					}
					obj_SkillBuffIcon[i].GetComponentInChildren<SpriteRenderer>(true).sprite = arrSprite_BuffIcon[0];
					break;
				case NAMED_PASSIVE_SKILL.MONSTER_HP_UP :
					for(int j = 0; j < GameManager.instance.currentFloor.arrMonster.Length; j++) {
						((Monster)GameManager.instance.currentFloor.arrMonster[j]).SetMultiflyHP(isEnable ? 0.5f : -0.5f);
					}
					obj_SkillBuffIcon[i].GetComponentInChildren<SpriteRenderer>(true).sprite = arrSprite_BuffIcon[1];
					break;
				case NAMED_PASSIVE_SKILL.MONSTER_LOW_PUSH_DISTANCE :
					for(int j = 0; j < GameManager.instance.currentFloor.arrMonster.Length; j++) {
						((Monster)GameManager.instance.currentFloor.arrMonster[j]).pushDistance -= isEnable ? 0.5f : -0.5f;
					}
					obj_SkillBuffIcon[i].GetComponentInChildren<SpriteRenderer>(true).sprite = arrSprite_BuffIcon[2];
					break;
			}
		}
	}
	
	/// <summary>
	/// Same sequence as the base Death, but it passes true to RemoveMonsterCount and also hides
	/// icons and reverts buffs.
	/// </summary>
	public override void Death() {
		SoundManager.instance.Play("named_common_dead");
		StopAllCoroutines();
		rb.velocity = Vector2.zero;
		
		if(iEnumeratorAttack != null) {
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}
		
		if(GameManager.instance.currentFloor.IsClear()) {
			GameManager.instance.SetEndBattle();
		}
		GameManager.instance.currentFloor.RemoveMonsterCount(true);
		StartCoroutine(DeathCoroutine());
		if(obj_SkillBuffIcon != null) {
			for(int i = 0; i < obj_SkillBuffIcon.Length; i++) {
				obj_SkillBuffIcon[i].SetActive(false);
			}
		}
		// Dying mid-cast leaves other monsters unchanged, because StopAllCoroutines ended the cast
		// before it applied anything.
		if(isSkillCasted) {
			SetPassiveSkill(false);
		}
	}
	
	public override void SetAttack() {
		base.SetAttack();
	}
	
	public override void Stop(Vector3 pos) {
		base.Stop(pos);
	}
	
	/// <summary>
	/// Without passives and at speed 1, it walks until local x is -2.5, for example from x 4 over a
	/// distance of 6.5. At other speeds it ramps like the base but keeps the current vertical
	/// velocity and zeroes velocity at the end. With passives, it casts and then steps 1 unit left
	/// every 3 to 5 seconds.
	/// </summary>
	public override IEnumerator AttackCoroutine(bool isMove, Vector3 targetPos, float time = 0.5f) {
		if(passive.Count == 0) {
			if(originMoveSpeed == 1f) {
				iEnumeratorMoveDistanceCoroutine = MoveDistanceCoroutine(transform.localPosition.x + 2.5f);
				StartCoroutine(iEnumeratorMoveDistanceCoroutine);
			} else {
				isMoving = true;
				animator.SetBool("Move", true);
				Vector2 velocity = rb.velocity;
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
				rb.velocity = Vector2.zero;
				animator.SetBool("Move", false);
			}
		} else {
			SetSkill();
			while(GameManager.instance.playerController.currentHP > 0) {
				yield return new WaitForSeconds(Random.Range(3f, 5f));
				iEnumeratorMoveDistanceCoroutine = MoveDistanceCoroutine(1f);
				StartCoroutine(iEnumeratorMoveDistanceCoroutine);
			}
			isMoving = false;
			animator.SetBool("Move", false);
		}
	}
	
	/// <summary>
	/// Same stepping as the base MoveCoroutine, but at originMoveSpeed.
	/// </summary>
	private IEnumerator MoveDistanceCoroutine(float distance) {
		animator.SetBool("Move", true);
		moveSpeed = originMoveSpeed;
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
	
	private IEnumerator CastPassiveSkillCoroutine() {
		// Walks left just far enough to reach local x 2.5, then waits for isMoving to drop.
		if(transform.localPosition.x > 2.5f) {
			StartCoroutine(MoveDistanceCoroutine(transform.localPosition.x - 2.5f));
			while(isMoving) {
				yield return null;
			}
		}
		animator.SetBool("Move", false);
		isMoving = false;
		
		// Sequence of 0.2 s, the Skill trigger, 1.4 s, the effect, then 0.2 s, with each wait
		// extended by any pause, before the buffs apply.
		yield return new WaitForSeconds(0.2f);
		while(isPause) {
			yield return null;
		}
		animator.SetTrigger("Skill");
		yield return new WaitForSeconds(1.4f);
		
		while(isPause) {
			yield return null;
		}
		
		obj_SkillEffect.SetActive(true);
		yield return new WaitForSeconds(0.2f);
		
		while(isPause) {
			yield return null;
		}
		
		isSkillCasted = true;
		SetPassiveSkill(isSkillCasted);
	}
}
