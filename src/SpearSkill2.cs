/*
 * Flash-of-light effect started from OnEnable. After delay it plays a sound and waits 30% of
 * destroyTime. It then hits every Monster or Named collider in range once, shakes the camera and
 * plays an explosion sound. It destroys itself after the remaining 70%, so its total life is delay
 * plus destroyTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpearSkill2 : SkillEffectPrefab
{
    public float delay;

    void OnEnable()
    {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        yield return new WaitForSeconds(delay);

        SoundManager.instance.Play("skill_spear_flashoflight");

        yield return new WaitForSeconds(destroyTime * 0.3f);

        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, range, Vector2.zero, 0f,
                                                               (1 << LayerMask.NameToLayer("Monster")) |
                                                               (1 << LayerMask.NameToLayer("Named")));

        // No bubbleCount scaling is applied: finalDamage 100 and damageFactor 3 give 300 per
        // target.
        var finalDamage = GameManager.instance.playerController.finalDamage * damageFactor;
        
        if(hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                var hitObj = hits[i].collider.GetComponent<CharacterController>();
                hitObj.HitDamage(HIT.NORMAL, finalDamage);
            }
        }

        GameManager.instance.cameraController.Shake(0.15f);
        SoundManager.instance.Play("skill_spear_flashoflight_explosion");

        yield return new WaitForSeconds(destroyTime * 0.7f);

        Destroy(gameObject);
    }
}
