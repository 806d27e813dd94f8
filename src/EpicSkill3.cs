/*
 * Thunder effect started by Initialize rather than OnEnable, so the spawner must call it after
 * setting the fields. It drops 2*bubbleCount thunder prefabs along a line from one unit right of
 * the object to x = 2.5, with strikes 0.65/count seconds apart. Each strike hands its hits to
 * SetEnemyDamage, which applies the damage 0.1 s later. The object is destroyed one second after
 * the last strike; the thunder instances are not parented to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EpicSkill3 : SkillEffectPrefab
{
    public float delay;
    public GameObject pref_Thunder;
    public int thunderCount = 10;

    public override void Initialize () {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        // Overwrites the inspector value of thunderCount. For example, bubbleCount 3 gives 6
        // strikes about 0.108 s apart.
        thunderCount = 2 * bubbleCount;

        Vector3 endPos = transform.position;

        float wait = 0.65f / thunderCount;

        for (int i = 0; i < thunderCount; i++)
        {
            endPos.x = 2.5f;
            // i/(thunderCount-1) spaces the strikes evenly from the start point to the end point,
            // including both. With bubbleCount 1 there are two strikes, one at each end. endPos
            // keeps the object's y and z; only x is fixed.
            Vector3 pos = Vector3.Lerp(transform.position + Vector3.right, endPos, i / (float)(thunderCount - 1));
            GameObject thunder = Instantiate(pref_Thunder, pos, Quaternion.identity);
            SoundManager.instance.Play("boss_T3_thunder");

            RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, range, Vector2.zero, 0f,
                                                                   (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Named")));
            float factor = 1f;

            // bubbleCount 2 keeps the factor at 1; only 3 raises it to 1.5.
            if (bubbleCount == 2)
            {
                factor = 1f;
            }
            else if (bubbleCount == 3)
            {
                factor = 1.5f;
            }

            float finalDamage = GameManager.instance.playerController.finalDamage * damageFactor * factor;

            if (hits.Length > 0)
            {
                // The damage runs in its own coroutine so the strike loop is not held up. It uses
                // the hit list captured here, so a target that leaves range within 0.1 s is still
                // damaged.
                StartCoroutine(SetEnemyDamage(hits, finalDamage));
            }
            yield return new WaitForSeconds(wait);
        }

        yield return new WaitForSeconds(1f);
        Destroy(gameObject);
    }

    IEnumerator SetEnemyDamage(RaycastHit2D[] hits, float damage)
    {
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < hits.Length; i++)
        {
            var hitObj = hits[i].collider.GetComponent<CharacterController>();
            hitObj.HitDamage(HIT.NORMAL, damage);
        }

        // The camera shakes once for each strike that found targets.
        GameManager.instance.cameraController.Shake(0.1f);
    }
}
