/*
 * Claw effect that starts from OnEnable, so damageFactor, range, destroyTime and bubbleCount must
 * be set before the object is activated. After delay it plays a sound. It then damages every
 * Monster or Named collider within range in pulses spaced destroyTime*0.2 apart, which gives about
 * five pulses, and shakes the camera on each pulse. Finally it calls PushMonster on the current
 * floor and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClawSkill1 : SkillEffectPrefab
{
    public float delay;

    void OnEnable()
    {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        yield return new WaitForSeconds(delay);

        SoundManager.instance.Play("skill_claw_bloodyclaw");

        float t = 0f;
        float factor = 1f;

        // bubbleCount 2 doubles the damage and 3 quadruples it. Any other count keeps the factor
        // at 1.
        if (bubbleCount == 2)
        {
            factor = 2f;
        }
        else if (bubbleCount == 3)
        {
            factor = 4f;
        }

        // Computed once, before the first pulse. Each pulse deals a fifth of the full damage:
        // finalDamage 100, damageFactor 1.5 and bubbleCount 2 give 100*1.5*0.2*2 = 60 per pulse.
        float finalDamage = GameManager.instance.playerController.finalDamage * damageFactor * 0.2f * factor;

        while (t < destroyTime)
        {
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, range, Vector2.zero, 0f,
                                                                   (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Named")));

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    // Every collider on these layers must carry a CharacterController, because its
                    // HitDamage is called without a null check.
                    var hitObj = hits[i].collider.GetComponent<CharacterController>();
                    hitObj.HitDamage(HIT.NORMAL, finalDamage);
                }
            }

            // If destroyTime is 0 or less, the loop never runs and nothing is hit.
            t += destroyTime * 0.2f;
            GameManager.instance.cameraController.Shake(0.15f);
            yield return new WaitForSeconds(destroyTime * 0.2f);
        }

        GameManager.instance.currentFloor.PushMonster();
        Destroy(gameObject);
    }
}
