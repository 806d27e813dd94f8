/*
 * Drives a sword skill effect that slides right once enabled, damages colliders tagged Monster,
 * Named or Boss that it touches, and can spawn up to two follow-up effects. OnEnable records the
 * starting point and starts the move, which ends by destroying the object. Initialize, when
 * bubbleCount exceeds one, spawns the follow-ups at that recorded start with their own damage
 * factors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwordEffect : SkillEffectPrefab
{
    public Animator ani;
    public GameObject obj_2nd;  
    public GameObject obj_3rd;
    public float moveDistance = 4.0f; 
    public float moveSpeed = 3.0f;

    private Vector3 originPos;


    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Monster") || other.CompareTag("Named") || other.CompareTag("Boss"))
        {
            // Damage is the player's final damage scaled by this effect's factor; HIT.MISS is
            // passed as the hit kind.
            float damage = GameManager.instance.playerController.finalDamage * damageFactor;
            other.GetComponent<CharacterController>().HitDamage(HIT.MISS, damage);
            GameManager.instance.cameraController.Shake(0.15f);
        }
    }

    private void OnEnable()
    {
        // Captured before moving so follow-up effects appear where this one started, not where it
        // is now.
        originPos = transform.position;
        StartMove();
    }

    public override void Initialize()
    {
        if (bubbleCount > 1)
            StartCoroutine(BubbleCoroutine());
    }

    public void StartMove()
    {
        StartCoroutine(MoveCoroutine());
    }

    private IEnumerator BubbleCoroutine()
    {
        SoundManager.instance.Play("skill_earthcutting_s");
        WaitForSeconds wait = new WaitForSeconds(0.3f);
        // Follow-ups appear 0.3 and 0.6 seconds after Initialize and use entries 1 and 2 of the
        // sword damage table.
        yield return wait;
        GameObject obj = Instantiate(obj_2nd, originPos, Quaternion.identity);
        obj.GetComponent<SkillEffectPrefab>().damageFactor = DataManager.instance.WEAPON_SKILL_ACTIVE1_SWORD_DAMAGE[1];
        SoundManager.instance.Play("skill_earthcutting_s");

        if (bubbleCount > 2)
        {
            yield return wait;
            obj = Instantiate(obj_3rd, originPos, Quaternion.identity);
            obj.GetComponent<SkillEffectPrefab>().damageFactor = DataManager.instance.WEAPON_SKILL_ACTIVE1_SWORD_DAMAGE[2];
            SoundManager.instance.Play("skill_earthcutting_l");
        }
    }

    private IEnumerator MoveCoroutine()
    {
        Vector3 targetPos = transform.position;
        targetPos.x += moveDistance;

        float t = 0.0f;
        bool isEnd = false;
        while (t < 1)
        {
            // Each frame closes the fraction Time.deltaTime * moveSpeed of the remaining gap, an
            // easing toward the target. With speed 3, roughly 95 percent of the 4 units is covered
            // by the time the one-second loop ends.
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * moveSpeed);
            t += Time.deltaTime; //0 ~ 1

            // The End animation trigger fires once, 0.6 seconds in; the object is destroyed after
            // one second of scaled time.
            if (!isEnd && t >= 0.6f)
            {
                isEnd = true;
                ani.SetTrigger("End");
            }

            yield return null;
        }
        Destroy(gameObject);
    }
}
