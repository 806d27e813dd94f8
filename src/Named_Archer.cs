/*
 * Elite archer that walks to local x 2.5 if it starts further right, then after 1 to 3 seconds
 * repeats a cycle while the player lives. Each cycle plays the shot animation, pushes the player,
 * waits, and with a 60% chance steps 1 unit left. Each stage first waits out pauses and its own
 * walking. Death matches the base except for its sound and the true flag.
 */
using System.Collections;
using UnityEngine;

public class Named_Archer : Monster {
	[Header("Named")]
	
	private float originMoveSpeed;
	private float originHP;
	
	protected override void Awake() {
		base.Awake();
		originMoveSpeed = moveSpeed;
		originHP = hp;
	}
	
	public override void Initialize() {
		base.Initialize();
		// Restores the speed that base.Initialize zeroed.
		moveSpeed = originMoveSpeed;
	}
	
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
	}
	
	public override void SetAttack() {
		base.SetAttack();
	}
	
	public override IEnumerator AttackCoroutine(bool isMove, Vector3 targetPos, float time = 0.5f) {
		if(transform.localPosition.x > 2.5f) {
			iEnumeratorMove = MoveCoroutine(transform.localPosition.x - 2.5f);
			StartCoroutine(iEnumeratorMove);
		}
		yield return new WaitForSeconds(Random.Range(1f, 3f));
		// Without pauses or walking, one cycle takes 0.6 + 1 + 5 = 6.6 seconds.
		while(GameManager.instance.playerController.currentHP > 0) {
			while(isPause || isMoving) {
				yield return null;
			}
			animator.SetTrigger("Shoot");
			yield return new WaitForSeconds(0.6f);
			
			while(isPause || isMoving) {
				yield return null;
			}
			GameManager.instance.playerController.Push();
			SoundManager.instance.Play("named_archer_fire");
			SoundManager.instance.Play("named_archer_hit");
			yield return new WaitForSeconds(1f);
			
			while(isPause || isMoving) {
				yield return null;
			}
			
			// The step uses MoveCoroutine, so the next cycle's wait on isMoving holds the shot
			// until the step ends.
			if(Random.value < 0.6f) {
				iEnumeratorMove = MoveCoroutine(1f);
				StartCoroutine(iEnumeratorMove);
			}
			yield return new WaitForSeconds(5f);
		}
		
		isMoving = false;
		animator.SetBool("Move", false);
	}
}
