/*
 * Relays calls from the character's animations to its CharacterController. Attack and SetMoveSpeed
 * pass straight through, while the effect methods fire an effect Animator's "Attack" trigger and
 * move that effect to the player's current position plus an offset. Start measures those offsets
 * once, from each PlayerController effect to GameManager's player, so the effects keep their scene
 * layout relative to the player as it moves. The PlaySound methods each play one fixed
 * SoundManager key and need no controller.
 */
using UnityEngine;

public class PlayerAnimationController : MonoBehaviour
{
    /// <summary>
    /// When this is null, every forwarding method does nothing; the effect methods cast it to
    /// PlayerController.
    /// </summary>
    public CharacterController controller;

    /// <summary>
    /// Offsets recorded in Start; they stay zero when controller is null or not exactly a
    /// PlayerController.
    /// </summary>
    Vector3 swordAttack1Pos;
    Vector3 swordAttack2Pos;
    Vector3 swordAttack3Pos;
    Vector3 spearAttack1Pos;
    Vector3 spearAttack2Pos;
    Vector3 clawAttackPos;

    void Start()
    {
        if (controller != null)
        {
            // Compares types with GetType equality rather than is, so a subclass of
            // PlayerController records no offsets.
            if (controller.GetType() == typeof(PlayerController))
            {
                // Offsets are taken from GameManager's player, not from controller. Example: the
                // stab effect at (2,1,0) with the player at (0,0,0) stores (2,1,0); StabEffect
                // later, with the player at (10,0,0), places it at (12,1,0).
                swordAttack1Pos = ((PlayerController)controller).ani_StabEffect.transform.position - GameManager.instance.playerController.transform.position;
                swordAttack2Pos = ((PlayerController)controller).ani_AttackEffectUp.transform.position - GameManager.instance.playerController.transform.position;
                swordAttack3Pos = ((PlayerController)controller).ani_AttackEffectDown.transform.position - GameManager.instance.playerController.transform.position;
                spearAttack1Pos = ((PlayerController)controller).ani_SpearAttack1.transform.position - GameManager.instance.playerController.transform.position;
                spearAttack2Pos = ((PlayerController)controller).ani_SpearAttack2.transform.position - GameManager.instance.playerController.transform.position;
                clawAttackPos = ((PlayerController)controller).ani_ClawAttack.transform.position - GameManager.instance.playerController.transform.position;
            }
        }
    }

    //검 들고 왼쪽으로 움직일때
    public void Attack()
    {
        if (controller != null)
        {
            // Calls the controller's own Attack, so this works for any CharacterController, not
            // only PlayerController.
            controller.Attack();
        }
    }

    //검 들고 오른쪽으로 움직일때 찌르기 스킬 이펙트 출력
    public void StabEffect()
    {
        // Triggers first and then moves the effect to the player's current position plus the
        // offset, so it appears where the player stands now rather than where it stood in Start.
        if (controller != null)
        {
            ((PlayerController)controller).ani_StabEffect.SetTrigger("Attack");
            ((PlayerController)controller).ani_StabEffect.transform.position = GameManager.instance.playerController.transform.position + swordAttack1Pos;
        }
    }

    //검 들고 오른쪽으로 움직일때 적 공격 이펙트 출력
    public void AttackEffect_Down()
    {
        // Uses the third sword offset; AttackEffect_Up below uses the second, each paired with its
        // own Animator.
        if (controller != null)
        {
            ((PlayerController)controller).ani_AttackEffectDown.SetTrigger("Attack");
            ((PlayerController)controller).ani_AttackEffectDown.transform.position = GameManager.instance.playerController.transform.position + swordAttack3Pos;
        }
    }

    //검 들고 오른쪽으로 움직일때 적 공격 이펙트 출력
    public void AttackEffect_Up()
    {
        if (controller != null)
        {
            ((PlayerController)controller).ani_AttackEffectUp.SetTrigger("Attack");
            ((PlayerController)controller).ani_AttackEffectUp.transform.position = GameManager.instance.playerController.transform.position + swordAttack2Pos;
        }
    }

    //창 들고 오른쪽으로 움직일때
    public void SpearAttack1()
    {
        // Same trigger-then-place pattern, using the first spear offset.
        if (controller != null)
        {
            ((PlayerController)controller).ani_SpearAttack1.SetTrigger("Attack");
            ((PlayerController)controller).ani_SpearAttack1.transform.position = GameManager.instance.playerController.transform.position + spearAttack1Pos;
        }
    }

    //창에서 찌르기 스킬 이펙트 출력
    public void SpearAttack2()
    {
        // Uses the second spear offset, measured in Start from ani_SpearAttack2.
        if (controller != null)
        {
            ((PlayerController)controller).ani_SpearAttack2.SetTrigger("Attack");
            ((PlayerController)controller).ani_SpearAttack2.transform.position = GameManager.instance.playerController.transform.position + spearAttack2Pos;
        }
    }

    //발톱 들고 오른쪽으로 움직일때
    public void ClawAttack()
    {
        // Uses clawAttackPos, which stays zero if Start recorded no offsets.
        if (controller != null)
        {
            ((PlayerController)controller).ani_ClawAttack.SetTrigger("Attack");
            ((PlayerController)controller).ani_ClawAttack.transform.position = GameManager.instance.playerController.transform.position + clawAttackPos;
        }
    }

    //moveSpeed 변경
    public void SetMoveSpeed(float speed)
    {
        if(controller != null)
        {
            // Writes the speed directly; nothing here restores the previous value.
            controller.moveSpeed = speed;
        }
    }

    public void PlaySoundGiantFootSetp()
    {
        // The sound methods never check controller, so they work on any object carrying this
        // component.
        SoundManager.instance.Play("named_giant_footstep");
    }

    public void PlaySoundBossSwing()
    {
        SoundManager.instance.Play("boss_common_swing");
    }

    public void PlaySoundT3BossSwing()
    {
        SoundManager.instance.Play("boss_T3_swing");
    }

    public void PlaySoundT3BossSteb()
    {
        SoundManager.instance.Play("boss_T3_steb");
    }

    public void PlaySoundClawSkill2_Normal()
    {
        SoundManager.instance.Play("skill_claw_wildbeating");
    }

    public void PlaySoundClawSkill2_Scratch()
    {
        SoundManager.instance.Play("skill_claw_wildbeating_l");
    }

    public void PlaySoundCommonExplosion()
    {
        SoundManager.instance.Play("boss_common_explosion");
    }

    public void PlaySoundT1BossRattling()
    {
        // Passes the key to PlayRandom rather than Play, with false as its second argument.
        SoundManager.instance.PlayRandom("boss_T1_rattling", false);
    }

    public void PlaySoundT2BossRattling()
    {
        SoundManager.instance.PlayRandom("boss_T2_rattling", false);
    }

    public void PlaySoundT1BossSteb()
    {
        SoundManager.instance.Play("boss_T2_swing");
    }
}
