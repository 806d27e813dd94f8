/*
 * Beam effect started from OnEnable. After delay it spawns start, end and beam objects as
 * children, sized by bubbleCount, and plays a sound. After destroyTime*0.3 it deals a single burst
 * of damage to the Monster and Named colliders in range. The beam width and end-cap scale then
 * shrink to zero over about half a second. The object is destroyed after a further
 * destroyTime*0.7, and its parented parts are removed with it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EpicSkill2 : SkillEffectPrefab
{
    public float delay;
    public GameObject pref_Start;
    public GameObject pref_Beam;
    public GameObject pref_End;

    void OnEnable () {
        StartCoroutine(SkillCoroutine());
    }

    IEnumerator SkillCoroutine()
    {
        yield return new WaitForSeconds(delay);

        // The end-caps sit 2.3 units to either side and 0.5 units up, at the same offsets used for
        // the two LineRenderer points below.
        GameObject beamStart = Instantiate(pref_Start, transform.position + new Vector3(-2.3f, 0.5f, 0f), Quaternion.identity, transform);
        GameObject beamEnd = Instantiate(pref_End, transform.position + new Vector3(2.3f, 0.5f, 0f), Quaternion.identity, transform);

        GameObject beam = Instantiate(pref_Beam, transform.position + new Vector3(0f, 0.5f, -1.0f), Quaternion.identity, transform);
        LineRenderer line = beam.GetComponent<LineRenderer>();

        // The end-cap scale is 0.3 per bubble, giving 0.3, 0.6 or 0.9 for one to three bubbles.
        beamStart.transform.localScale = Vector3.one * 0.3f * bubbleCount;
        beamEnd.transform.localScale = Vector3.one * 0.3f * bubbleCount;

        // Two points make one straight horizontal segment, 4.6 units long, between the end-caps.
        line.SetVertexCount(2);
        line.SetPosition(0, transform.position + new Vector3(-2.3f, 0.5f, 0f));
        line.SetPosition(1, transform.position + new Vector3(2.3f, 0.5f, 0f));

        // The width is 4 per bubble, for example 12 at bubbleCount 3.
        line.widthMultiplier = 4f * bubbleCount;

        SoundManager.instance.Play("boss_T2_beamdown");

        // Damage is resolved only after this wait, against the colliders that are in range at that
        // moment.
        yield return new WaitForSeconds(destroyTime * 0.3f);

        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, range, Vector2.zero, 0f,
                                                               (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Named")));

        float factor = 1f;

        // The factor is 1, 2 or 4 for bubbleCount 1, 2 or 3.
        if (bubbleCount == 2)
        {
            factor = 2f;
        }
        else if (bubbleCount == 3)
        {
            factor = 4f;
        }

        // A single hit per target: finalDamage 100, damageFactor 2 and bubbleCount 3 give 800.
        float finalDamage = GameManager.instance.playerController.finalDamage * damageFactor * factor;

        if (hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                var hitObj = hits[i].collider.GetComponent<CharacterController>();
                hitObj.HitDamage(HIT.NORMAL, finalDamage);
            }
        }

        GameManager.instance.cameraController.Shake(0.15f);

        float t = 0f;
        float width = line.widthMultiplier;
        float scale = beamStart.transform.localScale.x;
        // t*2 runs each Lerp from 0 to 1 in 0.5 s. The last frame's scale can stay slightly above
        // zero, while the width is forced to exactly 0 after the loop.
        while (t < 0.5f)
        {
            line.widthMultiplier = Mathf.Lerp(width, 0f, t * 2f);
            beamStart.transform.localScale = Vector3.one * Mathf.Lerp(scale, 0f, t * 2f);
            // The end cap copies the start cap's scale, so both shrink together.
            beamEnd.transform.localScale = beamStart.transform.localScale;
            t += Time.deltaTime;
            yield return null;
        }
        line.widthMultiplier = 0f;

        yield return new WaitForSeconds(destroyTime * 0.7f);
        Destroy(gameObject);
    }
}
