/*
 * Thorn-shell effect. On enable it hides its children, then shows them one by one 0.15 s apart,
 * marks the spear skill active on the player, and slows the floor's monsters by the tier's slow
 * value. Once a second it damages Monster and Named colliders within a fixed radius of 3. This
 * continues until enableTime - 0.45 has passed or the floor is clear. It then restores monster
 * speed, plays each child's Reverse animation 0.15 s apart, and destroys itself a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpearSkill1 : SkillEffectPrefab
{
    public GameObject[] arrObjChild;

    public float enableTime = 10f;

    void OnEnable()
    {
        for (int i = 0; i < arrObjChild.Length; i++)
        {
            arrObjChild[i].SetActive(false);
        }

        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        // The flag is set before the children appear and cleared only at the very end, so it
        // covers the reveal and reverse animations too.
        GameManager.instance.playerController.isEnableSpearSkill1 = true;

        for (int i = 0; i < arrObjChild.Length; i++)
        {
            arrObjChild[i].SetActive(true);
            SoundManager.instance.Play("skill_spear_thornshell");
            yield return new WaitForSeconds(0.15f);
        }

        // The speed factor is 1 minus the tier's slow value, so a slow of 0.3 gives 0.7.
        GameManager.instance.currentFloor.SetMonsterMoveSpeedFactor(1f - DataManager.instance.WEAPON_SKILL_ACTIVE1_SPEAR_SLOW[bubbleCount -1]);

        float t = 0f;
        var finalDamage = GameManager.instance.playerController.finalDamage * damageFactor;

        // t counts whole seconds: with enableTime 10 the loop runs while t < 9.55, which is ten
        // ticks, t 0 through 9.
        while (t < enableTime - 0.45f)
        {
            // Breaking here still runs the cleanup below, so speed is reset and the object is
            // destroyed even when the floor clears early.
            if (GameManager.instance.currentFloor.IsClear())
            {
                break;
            }

            RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, 3f, Vector2.zero, 0f,
                                                           (1 << LayerMask.NameToLayer("Monster")) |
														   (1 << LayerMask.NameToLayer("Named")));

            if (hits.Length > 0)
            {
                for (int i = 0; i < hits.Length; i++)
                {
                    var hitObj = hits[i].collider.GetComponent<CharacterController>();
                    hitObj.HitDamage(HIT.NORMAL, finalDamage);
                    // The sound plays once for each target hit.
                    SoundManager.instance.Play("skill_spear_thornshell");
                }
            }

            t++;
            yield return new WaitForSeconds(1f);
        }

        GameManager.instance.currentFloor.SetMonsterMoveSpeedFactor(-1f);

        for (int i = 0; i < arrObjChild.Length; i++)
        {
            var ani = arrObjChild[i].GetComponent<Animator>();
            ani.SetTrigger("Reverse");
            SoundManager.instance.Play("skill_spear_thornshell");

            yield return new WaitForSeconds(0.15f);
        }

        yield return new WaitForSeconds(1f);
        // Destroy takes effect at the end of the frame, so the flag reset on the next line still
        // runs.
        Destroy(gameObject);
        GameManager.instance.playerController.isEnableSpearSkill1 = false;
    }
}
