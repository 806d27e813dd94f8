/*
 * Claw effect started from OnEnable. After delay it sets the player's ClawSkill2 animator trigger.
 * It then hits every Monster or Named collider in range about twenty times, spread evenly over
 * destroyTime, and shakes the camera on each tick. When the ticks end it sets the Idle trigger and
 * destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClawSkill2: SkillEffectPrefab
{
    public float delay;

	void OnEnable ()
    {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        yield return new WaitForSeconds(delay);

        GameManager.instance.playerController.animator.SetTrigger("ClawSkill2");

        float t = 0f;

        // Per-tick damage is scaled by the tick length, so the total is about
        // finalDamage*damageFactor*destroyTime. For example, destroyTime 2, finalDamage 100 and
        // damageFactor 1 give 10 per tick, and about 200 in all.
        float finalDamage = GameManager.instance.playerController.finalDamage * damageFactor * (destroyTime / 20f);

        while (t < destroyTime)
        {
            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, range, Vector2.zero, 0f,
                                                                   (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Named")));

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    var hitObj = hits[i].collider.GetComponent<CharacterController>();
                    hitObj.HitDamage(HIT.NORMAL, finalDamage);
                }
            }

            t += destroyTime / 20f;
            GameManager.instance.cameraController.Shake(0.15f);
            yield return new WaitForSeconds(destroyTime / 20f);
        }

        // Idle is set only after the last tick, so the skill animation lasts as long as the damage
        // does.
        GameManager.instance.playerController.animator.SetTrigger("Idle");
        Destroy(gameObject);
    }
}
