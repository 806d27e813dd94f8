/*
 * Drives a companion that follows a target transform and, depending on its number, either adds one
 * hit point to the player or attacks on a timer. Start records the pet's offset from the
 * inspector-assigned target, then swaps the target to the UI character. It also hooks the game
 * events and hides the pet unless the saved flag "Pet{num}" is set. LateUpdate either snaps to the
 * target minus that offset or eases toward it. Initialize and StartAttack restart a single
 * coroutine for pet 3 or 4. Each coroutine loops forever but only strikes while isAttackEnable is
 * true, which StopAttack clears at battle end.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using UnityEngine;

public class Pet : MonoBehaviour
{
    /// <summary>
    /// Selects behaviour: 1 trails with an extra back offset, 2 adds hp, 3 fires single attacks, 4
    /// fires area attacks; it also forms the saved key "Pet{num}".
    /// </summary>
    public int num;
    /// <summary>
    /// Lerp rate multiplier; at 0.5 and 60 fps the pet closes about 0.83% of the remaining gap each
    /// frame.
    /// </summary>
    public float moveSpeed = 0.5f;
    public Animator animator;
    public Transform ts_Target;
    /// <summary>
    /// MultiAttackCoroutine indexes these as 0 to 2, placing each one and then using it as a hit
    /// centre.
    /// </summary>
    public GameObject[] arrObj_MultiAttackEffect;
    /// <summary>
    /// Both attack coroutines check this each cycle; it is set from outside and cleared by
    /// StopAttack.
    /// </summary>
    [HideInInspector]
    public bool isAttackEnable;

    /// <summary>
    /// Indexed by the equipped weapon's weapon_type cast to int, so types 0, 1 and 2 give 1x, 1.5x
    /// and 2.5x damage.
    /// </summary>
    readonly float[] weaponTypeDamageFactor = new float[3] { 1.0f, 1.5f, 2.5f };
    bool isActive;
    /// <summary>
    /// False until Initialize runs; while false, LateUpdate snaps to the target instead of easing
    /// toward it.
    /// </summary>
    bool isPlaying;
    Vector3 posInterval;
    /// <summary>
    /// Kept so a restart can stop the running coroutine first, leaving one copy attacking.
    /// </summary>
    IEnumerator iEnumeratorSingleAttack;
    IEnumerator iEnumeratorMultiAttack;

    void Start()
    {
        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;
        GameManager.instance.event_EndBattle += StopAttack;

        // Must come before the next line: the offset is measured against the inspector-assigned
        // target and then reused against the UI character.
        posInterval = ts_Target.position - transform.position;
        ts_Target = UIManager.instance.ts_Character;

        // Start runs once, so a pet hidden here stays hidden until Active is called.
        if (!ObscuredPrefs.GetBool(string.Format("Pet{0}", num)))
        {
            gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (isPlaying)
        {
            // Pet 1 aims one unit further along -z than the other pets.
            transform.position = Vector3.Lerp(transform.position, ts_Target.position - posInterval + Vector3.back * (num == 1 ? 1 : 0), Time.deltaTime * moveSpeed);
        }
        else
        {
            transform.position = ts_Target.position - posInterval;
        }
    }

    /// <summary>
    /// 펫 초기화 할때 사용
    /// </summary>
    public void Initialize()
    {
        // Re-read on each game start so a pet unlocked since the last run takes effect; isPlaying
        // is set even when the pet is locked.
        isActive = ObscuredPrefs.GetBool(string.Format("Pet{0}", num));
        isPlaying = true;

        if (!isActive)
        {
            return;
        }

        switch (num)
        {
            //체력 증가       
            case 2:
                // Adds one per call, so it adds again on every game start event.
                GameManager.instance.playerController.hp++;
                break;

            //단일 공격
            case 3:
                if (iEnumeratorSingleAttack != null)
                {
                    StopCoroutine(iEnumeratorSingleAttack);
                }

                iEnumeratorSingleAttack = SingleAttackCoroutine();
                StartCoroutine(iEnumeratorSingleAttack);
                break;

            //광역 공격
            case 4:
                if (iEnumeratorMultiAttack != null)
                {
                    StopCoroutine(iEnumeratorMultiAttack);
                }

                iEnumeratorMultiAttack = MultiAttackCoroutine();
                StartCoroutine(iEnumeratorMultiAttack);
                break;
        }
    }

    /// <summary>
    /// 방생에 사용한 펫 활성화
    /// </summary>
    public void Active()
    {
        // Shows the pet only if its saved flag is set; it neither starts attacks nor touches
        // isPlaying.
        if (ObscuredPrefs.GetBool(string.Format("Pet{0}", num)))
        {
            gameObject.SetActive(true);
        }
    }

    public void ResetPosition()
    {
        transform.position = ts_Target.position - posInterval;
    }

    public void ChangeTarget(Transform target)
    {
        ts_Target = target;
        // Snaps at once so switching targets does not ease the pet across the scene.
        ResetPosition();
    }

    public void StartAttack()
    {
        // Unlike Initialize, this checks only whether the object is shown, not the saved flag, and
        // it leaves hp unchanged.
        if (!gameObject.activeSelf)
        {
            return;
        }

        switch (num)
        {
            case 3:
                if (iEnumeratorSingleAttack != null)
                {
                    StopCoroutine(iEnumeratorSingleAttack);
                }

                iEnumeratorSingleAttack = SingleAttackCoroutine();
                StartCoroutine(iEnumeratorSingleAttack);
                break;

            case 4:
                if (iEnumeratorMultiAttack != null)
                {
                    StopCoroutine(iEnumeratorMultiAttack);
                }

                iEnumeratorMultiAttack = MultiAttackCoroutine();
                StartCoroutine(iEnumeratorMultiAttack);
                break;
        }
    }

    public void StopAttack()
    {
        // The coroutines keep running; they skip striking and keep waiting out their cooldown.
        isAttackEnable = false;
    }

    IEnumerator SingleAttackCoroutine()
    {
        // Factor and cooldown are read once per coroutine start, so changes to them apply only
        // after a restart.
        float damageFactor = DataManager.instance.PET_SINGLE_ATTACK_FACTOR;
        float finalDamage = 0;
        WaitForSeconds wait = new WaitForSeconds(DataManager.instance.PET_SINGLE_ATTACK_COOLTIME);

        while (true)
        {
            if (isAttackEnable)
            {
                // Polls each frame while time is frozen, the player touches a wall or the player
                // is dead, so the strike lands as soon as play resumes.
                while (GameManager.instance.currentFloor.timeFactor == 0 || GameManager.instance.playerController.isWallCollision || GameManager.instance.playerController.currentHP <= 0)
                {
                    yield return null;
                }

                animator.SetTrigger("Attack");

                // Example: player finalDamage 40, factor 0.5 and weapon type 2 give 40*0.5*2.5 =
                // 50; the clamp keeps the result at least 1.
                finalDamage = Mathf.Clamp(GameManager.instance.playerController.finalDamage * damageFactor * weaponTypeDamageFactor[(int)InventoryManager.instance.equipedWeapon.weapon_type], 1, float.MaxValue);

                var targetCh = GameManager.instance.currentFloor.GetTarget();

                // With no target the damage is skipped, but the sound below still plays.
                if(targetCh != null)
                    targetCh.HitDamage(HIT.NORMAL, finalDamage);

                SoundManager.instance.Play("pet_shadow_shot");
            }

            yield return wait;
        }
    }

    IEnumerator MultiAttackCoroutine()
    {
        float damageFactor = DataManager.instance.PET_MULTI_ATTACK_FACTOR;
        float finalDamage = 0;
        WaitForSeconds waitWindUp = new WaitForSeconds(0.65f);
        // One attack spends 0.65 + 3*0.1 + 0.35 + 3*0.1 = 1.6 s, so subtracting 1.3 + 0.3 makes a
        // full cycle last the cooldown, plus any frames spent in the wait loop.
        WaitForSeconds waitRestOfCooldown = new WaitForSeconds(DataManager.instance.PET_MULTI_ATTACK_COOLTIME - 1.3f - 0.3f);

        while (true)
        {
            if (isAttackEnable)
            {
                while (GameManager.instance.currentFloor.timeFactor == 0 || GameManager.instance.playerController.isWallCollision || GameManager.instance.playerController.currentHP <= 0)
                {
                    yield return null;
                }

                animator.SetTrigger("Attack");

                yield return waitWindUp;

                for (int i = 0; i < 3; i++)
                {
                    arrObj_MultiAttackEffect[i].SetActive(true);
                    // Effects sit 1.2, 2.4 and 3.6 units right of the player and appear 0.1 s
                    // apart.
                    arrObj_MultiAttackEffect[i].transform.position = GameManager.instance.playerController.transform.position + Vector3.right * 1.2f * (i + 1);

                    SoundManager.instance.Play("pet_evileye_lightning");
                    yield return new WaitForSeconds(0.1f);
                }

                yield return new WaitForSeconds(0.35f);


                for (int i = 0; i < 3; i++)
                {
                    // Conditions are re-checked for each strike; a skipped strike still waits 0.1
                    // s, so the timing stays fixed.
                    if (GameManager.instance.currentFloor.timeFactor != 0 && !GameManager.instance.playerController.isWallCollision && GameManager.instance.playerController.currentHP > 0)
                    {
                        // A zero direction and zero distance make this an overlap test of radius
                        // 0.5 at the effect's position, limited to the Monster and Named layers.
                        var hits = Physics2D.CircleCastAll(arrObj_MultiAttackEffect[i].transform.position, 0.5f, Vector2.zero, 0f, (1 << LayerMask.NameToLayer("Monster")) | (1 << LayerMask.NameToLayer("Named")));

                        // Recomputed per strike, so changes to the player's damage or weapon
                        // during the wind-up apply.
                        finalDamage = Mathf.Clamp(GameManager.instance.playerController.finalDamage * damageFactor * weaponTypeDamageFactor[(int)InventoryManager.instance.equipedWeapon.weapon_type], 1, float.MaxValue);

                        for (int j = 0; j < hits.Length; j++)
                        {
                            // Every collider found takes the full damage, with no falloff.
                            hits[j].collider.GetComponent<CharacterController>().HitDamage(HIT.NORMAL, finalDamage);
                        }
                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield return waitRestOfCooldown;
        }
    }
}
