/*
 * Elite that walks toward the player and, on touching it, stops and detonates. The explosion plays
 * 2.5 s after the windup trigger, and 0.5 s later it deals 1 damage and pushes the player if
 * within radius 1. After a 2 s cooldown, SetAttack starts the walk again. isBomb keeps repeat
 * contacts from restarting a bomb in progress, and Stop cancels an unfinished bomb and returns to
 * Idle.
 */
using System.Collections;
using UnityEngine;

public class Named_Sturner : Monster {
	[Header("Sturner")]
	public GameObject obj_Bomb_Effect;
	private float originMoveSpeed;
	private float originHP;
	private bool isBomb;
	private IEnumerator iEnumeratorBomb;
	
	protected override void Awake() {
		base.Awake();
		originMoveSpeed = moveSpeed;
		originHP = hp;
	}
	
	public override void Initialize() {
		base.Initialize();
		moveSpeed = originMoveSpeed;
		isBomb = false;
	}
	
	public override void Death() {
		SoundManager.instance.Play("named_common_dead");
		StopAllCoroutines();
		rb.velocity = Vector2.zero;
		
		if(iEnumeratorMove != null) {
			StopCoroutine(iEnumeratorMove);
			iEnumeratorMove = null;
		}
		
		if(iEnumeratorAttack != null) {
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}
		
		if(GameManager.instance.currentFloor.IsClear()) {
			GameManager.instance.SetEndBattle();
		}
		GameManager.instance.currentFloor.RemoveMonsterCount(true);
		StartCoroutine(DeathCoroutine());
	}
	
	public override void SetAttack() {
		base.SetAttack();
	}
	
	/// <summary>
	/// Walks until local x is -2.5, like Named. The attack handle is cleared immediately so the
	/// SetAttack at the end of Bomb can start a fresh walk.
	/// </summary>
	public override IEnumerator AttackCoroutine(bool isMove, Vector3 targetPos, float time = 0.5f) {
		if(isBomb == false) {
			moveSpeed = originMoveSpeed;
			iEnumeratorMove = MoveCoroutine(transform.localPosition.x + 2.5f);
			StartCoroutine(iEnumeratorMove);
		}
		iEnumeratorAttack = null;
		yield return null;
	}
	
	private void OnCollisionEnter2D(Collision2D other) {
		if(isBomb == false) {
			if(other.collider.CompareTag("Player")) {
				iEnumeratorBomb = Bomb();
				StartCoroutine(iEnumeratorBomb);
			}
		}
	}
	
	/// <summary>
	/// Unlike the base, this does not call Stop, so a walk or bomb in progress keeps running during
	/// the push.
	/// </summary>
	public override void Push() {
		StartCoroutine(PushCoroutine());
	}
	
	public override void Stop(Vector3 pos) {
		base.Stop(pos);
		if(iEnumeratorBomb != null) {
			StopCoroutine(iEnumeratorBomb);
			iEnumeratorBomb = null;
			// Clearing isBomb lets the next contact start a new bomb.
			isBomb = false;
			animator.SetTrigger("Idle");
		}
	}
	
	private IEnumerator Bomb() {
		while(isPause) {
			yield return null;
		}
		
		isBomb = true;
		if(iEnumeratorMove != null) {
			StopCoroutine(iEnumeratorMove);
			iEnumeratorMove = null;
			moveSpeed = 0f;
			rb.velocity = Vector2.zero;
			animator.SetBool("Move", false);
		}
		
		if(iEnumeratorAttack != null) {
			StopCoroutine(iEnumeratorAttack);
			iEnumeratorAttack = null;
		}
		animator.SetTrigger("Attack");
		yield return new WaitForSeconds(2.5f);
		
		while(isPause) {
			yield return null;
		}
		obj_Bomb_Effect.SetActive(true);
		SoundManager.instance.Play("named_sturner_elplosion");
		yield return new WaitForSeconds(0.5f);
		while(isPause) {
			yield return null;
		}
		// A zero direction and distance make the cast an overlap test of radius 1 around this
		// monster on the Player layer.
		RaycastHit2D hit = Physics2D.CircleCast(transform.position, 1f, Vector2.zero, 0f, 1 << LayerMask.NameToLayer("Player"), 0f);
		if(hit.collider != null) {
			PlayerController player = hit.collider.GetComponent<PlayerController>();
			// The damage is a fixed 1 and does not use attackPower.
			player.HitDamage(HIT.NORMAL, 1f);
			player.Push();
		}
		
		// Cleared before the cooldown, so a contact during the 2 seconds can start another bomb.
		isBomb = false;
		yield return new WaitForSeconds(2f);
		
		while(isPause) {
			yield return null;
		}
		SetAttack();
	}
}
