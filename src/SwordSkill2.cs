/*
 * Handles a summoned-sword skill effect that removes itself 1.5 seconds after being enabled and,
 * when bubbleCount exceeds one, clones itself to the right for extra strikes. Hit damages every
 * collider on the Monster or Named layer within range at the moment it is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwordSkill2 : SkillEffectPrefab
{
    private void OnEnable()
    {
        Destroy(gameObject, 1.5f);
    }

    public override void Initialize()
    {
        if (bubbleCount > 1)
            StartCoroutine(SpawnMoreSowrd());
    }

    private IEnumerator SpawnMoreSowrd()
    {
        SoundManager.instance.Play("skill_sword_summonsword");
        WaitForSeconds wait = new WaitForSeconds(0.3f);
        yield return wait;
        // Each clone is a copy of this object and runs its own 1.5-second destroy timer; the
        // second sword sits 0.5 units right of this one and the third 1 unit right.
        GameObject obj = Instantiate(gameObject, transform.position + Vector3.right * 0.5f, Quaternion.identity);
        obj.GetComponent<SkillEffectPrefab>().damageFactor = DataManager.instance.WEAPON_SKILL_ACTIVE2_SWORD_DAMAGE[1];
        SoundManager.instance.Play("skill_sword_summonsword");

        if (bubbleCount > 2)
        {
            yield return wait;
            obj = Instantiate(gameObject, transform.position + Vector3.right, Quaternion.identity);
            // The third sword gets twice table entry 2 as its damage factor.
            obj.GetComponent<SkillEffectPrefab>().damageFactor = DataManager.instance.WEAPON_SKILL_ACTIVE2_SWORD_DAMAGE[2] * 2;
            SoundManager.instance.Play("skill_sword_summonsword");
        }
    }

    public void Hit()
    {
        // A cast with zero direction and zero distance acts as an overlap test of a circle with
        // radius range; shift binds tighter than |, so the mask covers both layers.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, range, Vector2.zero, 0.0f, 1 << LayerMask.NameToLayer("Monster") | 1 << LayerMask.NameToLayer("Named"));

        if (hits.Length > 0)
        {
            // Damage is computed once and applied as a normal hit to each collider found; each hit
            // collider must carry a CharacterController.
            float damage = GameManager.instance.playerController.finalDamage * damageFactor;
            for (int i = 0; i < hits.Length; i++)
            {
                CharacterController character = hits[i].collider.GetComponent<CharacterController>();
                character.HitDamage(HIT.NORMAL, damage);
            }
            // One camera shake per call, and only when something was hit.
            GameManager.instance.cameraController.Shake(0.2f);
        }
    }
}
