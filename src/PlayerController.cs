/*
 * Drives the player character through a floor-by-floor side-on battle. Initialize loads the
 * equipped weapon, shield and armor from the inventory and walks the player in from the left.
 * After that, button clicks (attack, dash, defense and three skills) start coroutines that move
 * the rigidbody along x. Each running move, dash or defense coroutine is kept in a field, so a new
 * action or a collision can stop it before another starts. Dashing, defending and landing hits
 * charge three skill gauges, and a skill click spends every stored bubble. Clearing a floor waits
 * for a click, runs the player off to the right and asks GameManager for the next floor, which
 * starts the walk-in again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SpriteToParticlesAsset;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Uses the rigidbody, animator, HP, attack power and move speed members it inherits rather than
/// declaring its own.
/// </summary>
public class PlayerController : CharacterController
{
    /// <summary> 공격범위 </summary>
    public float attackRange = 0.50f;

#region Properties

    [Header("Equip")]
    public Weapon weapon;
    public Shield shield;
    public Armor armor;



    [Space]
    public Image image_HPbar;
    public Transform ts_Body;
    /// <summary>
    /// Only element 0 is used, by SetHitMessage, which also reads a TextMeshPro from it.
    /// </summary>
    public Animator[] arrAnimator_StateHit;
    public Animator ani_StabEffect;
    public Animator ani_AttackEffectDown;
    public Animator ani_AttackEffectUp;
    public Animator ani_SkillStartEffect;
    public Animator ani_SpearAttack1;
    public Animator ani_SpearAttack2;
    public Animator ani_ClawAttack;

    /// <summary>
    /// Read by HitDamage, where a NORMAL hit is absorbed and the flag is cleared, and by monster
    /// collisions, where it starts the defense routine; code here only ever sets it to false.
    /// </summary>
    public bool isGaurd;
    public Transform ts_Shield;
    public Transform ts_Guard_Effect;

    /// <summary>
    /// Shown with physics pushes on death and hidden again by Initialize; arrRg2D are the ragdoll
    /// bodies that get the random launch.
    /// </summary>
    public GameObject obj_Regdoll;
    public Rigidbody2D[] arrRg2D;

    public Transform hitPoint;

    public ParticleSystem ps_WeaponAura;


    [Header("Character Parts")]
    public SpriteRenderer srWeapon;
    public SpriteRenderer srShield;
    public SpriteRenderer srHead;
    public SpriteRenderer srBody;
    public SpriteRenderer srLegL;
    public SpriteRenderer srLegR;

    /// <summary>
    /// The flat buffDamage is added once, while the other bonuses scale the enchanted base.
    /// Example: attackPower 100 and enchant 5 give 100 + 100*0.1*5 = 150; with buffDamage 0,
    /// devilPower 0.2 and no other bonus the result is 150 + 30 = 180.
    /// </summary>
    public float finalDamage { get { float damage = (attackPower + attackPower * 0.1f * enchant); return damage + buffDamage + (damage * InventoryManager.instance.devilPower) + (damage * damageUpPerAttack) + (damage * damageUpByWeaponType); } }
    public float dashDistance;
    public float dashSpeed;


    /// <summary>
    /// Initialize sets this to 2 for a spear and 1 otherwise; below 2, Attack takes its
    /// single-target branch.
    /// </summary>
    public int maxAttackCount = 1;
    /// <summary>
    /// Slot 0 is dash/armor, 1 is defense/shield, 2 is attack/weapon. In this class only slot 2 of
    /// the max gauge is written, from the charge tables in Attack.
    /// </summary>
    public float[] arrSkillMaxGage;
    public float[] arrSkillCurrentGage;
    /// <summary>
    /// Bubbles stored per slot; created in Start, so Initialize, which indexes it, must not run
    /// before Start.
    /// </summary>
    int[] arrBubbleCount;
    bool isMove;
    public bool isEnableDeffenseControl = true;
    /// <summary>
    /// Set after the first "Wall" contact so the bounce-back and 1-HP penalty happen only once
    /// until StartTurn, a defense, or a landing attack clears it.
    /// </summary>
    public bool isWallCollision = true;


    /// <summary>
    /// Handshake flag: EndBattleCoroutine sets it and spins until Update clears it on a left click.
    /// </summary>
    bool isFloorClear;


    public bool isEnableSpearSkill1;
    float moveDistance;



    public float critical;
    int enchant;
    /// <summary>
    /// Spawn position and gravity captured in Start; Initialize restores both after a death has
    /// changed them.
    /// </summary>
    Vector3 originPos;
    float originGravityScale;

    Monster target;
    IEnumerator iEnumeratorGage;
    IEnumerator iEnumeratorAttack;

    public Transform[] arrBodyT;
    public float buffDamage;
    public float originRange;
    /// <summary>
    /// Length in seconds of a normal dash move, and how long DashCoroutine waits before it ends.
    /// </summary>
    public float dashMoveTime = 3f;
    /// <summary>
    /// Multiplier for the claw's follow-up strike when the first HitDamage call returns false; any
    /// nonzero value also stops the attack gauge from charging.
    /// </summary>
    public float claw2ndAttack;
    public float passiveDamageUp;
    /// <summary>
    /// Cleared in Initialize and at the start of every end-of-battle sequence, so the bonus lasts
    /// at most one floor.
    /// </summary>
    public float damageUpPerAttack;
    public float boxBonus;
    public float damageUpByWeaponType;
    #endregion

    #region Unity Event Handler

    /// <summary>
    /// Invoked once per target struck, and once more when a claw follow-up strike happens.
    /// </summary>
    public UnityEvent event_Attack;
    public UnityEvent event_Deffense;

    public PostProcessingController PPController;
    #endregion

    #region Pet

        [Header("Pets")]
        public Pet[] arrPet;    

    #endregion

    /// <summary>
    /// When set, Click_Attack also makes it attack; EndBattleCoroutine marks it for destruction and
    /// drops the reference.
    /// </summary>
    [HideInInspector] public Incarnation incarnation;



    /// <summary>
    /// Subscribes the same GameStart handler to both the normal and infinity start events, so
    /// either mode runs Initialize.
    /// </summary>
    protected override void Start () 
    {
        GameManager.instance.event_GameStart += GameStart;
        GameManager.instance.event_InfinityGameStart += GameStart;

        GameManager.instance.event_EndBattle += SetEndBattle;

        // Fills the inherited attackCount with 5, which nothing else in this class reads.
        this.attackCount = 5;
        _currentHP = hp;
        UIManager.instance.SetHP((int)_currentHP, (int)hp);

        originPos = transform.position;
        originGravityScale = rb.gravityScale;

        // Must exist before Initialize runs, since Initialize writes all three entries.
        arrBubbleCount = new int[3];
	}

    /// <summary>
    /// The only place that clears isFloorClear, so EndBattleCoroutine's wait ends on the first left
    /// click after a floor is cleared.
    /// </summary>
    void Update()
    {
        if(isFloorClear && Input.GetMouseButtonDown(0))
        {
            isFloorClear = false;
        }
    }

    /// <summary>
    /// Resets everything a run or a death changes: gauges, bubbles, position, collider, gravity,
    /// equipment stats, aura, body parts and HP.
    /// </summary>
    public override void Initialize()
    {
        

        arrBubbleCount[0] = 0;
        arrBubbleCount[1] = 0;
        arrBubbleCount[2] = 0;
        arrSkillCurrentGage[0] = 0;
        arrSkillCurrentGage[1] = 0;
        arrSkillCurrentGage[2] = 0;

        transform.position = originPos;
        // Undoes DeathCoroutine, which switches the collider off and gravity to 0.
        GetComponent<Collider2D>().enabled = true;
        rb.gravityScale = originGravityScale;
                
        weapon = InventoryManager.instance.equipedWeapon;
        shield = InventoryManager.instance.equipedShield;
        armor = InventoryManager.instance.equipedArmor;

        attackPower = weapon.damage;
        enchant = weapon.enchant;
        critical = weapon.critical;
        buffDamage = 0;
        passiveDamageUp = 0;
        damageUpPerAttack = 0;

        originRange = attackRange;

        // Turned on first so a low-enchant run that disabled it can't leave it off for a later
        // high-enchant run.
        ps_WeaponAura.GetComponent<SpriteToParticles>().enabled = true;
        // Enchant bands: below 5 the aura is off; 5 to 9 blue; 10 to 14 purple; 15 to 19 orange;
        // 20 and up green.
        if(enchant < 5)
        {
            ps_WeaponAura.GetComponent<SpriteToParticles>().enabled = false;
        }
        else if(enchant < 10)
        {
            ps_WeaponAura.startColor = new Color(0,0.5f,1f,1f);
        }
        else if(enchant < 15)
        {
            ps_WeaponAura.startColor = new Color(0.65f,0,1f,1f);
        }
        else if(enchant < 20)
        {
            ps_WeaponAura.startColor = new Color(1,0.51f,0,1f);
        }
        else
        {
            ps_WeaponAura.startColor = new Color(0.08f,0.75f,0,1f);
        }

        // Sums devilPower across every shield in the inventory list, not just the equipped one.
        for(int i=0; i<InventoryManager.instance.listShield.Count; i++)
        {
            passiveDamageUp += ((Shield)InventoryManager.instance.listShield[i]).devilPower;
        }

        // Passive skills are looked up by the equipped item's num and cast with 0.
        InventoryManager.instance.arrShieldPassiveSkillData[shield.num].Cast(0);
        InventoryManager.instance.arrArmorPassiveSkillData[armor.num].Cast(0);
        

        SetCharacterParts();


        _currentHP = hp;
        // Shows the normal body and hides the ragdoll, with rotations reset, so the player looks
        // whole again after a death.
        ts_Body.gameObject.SetActive(true);
        for(int i=0; i<arrBodyT.Length; i++)
        {
            arrBodyT[i].rotation = Quaternion.identity; 
        }
        obj_Regdoll.SetActive(false);
        UIManager.instance.SetHP((int)_currentHP, (int)hp);

        animator.SetBool("Move", false);
        animator.SetTrigger("Dash");

        maxAttackCount = weapon.weapon_type == WEAPON_TYPE.SPEAR ? 2 : 1;

        // Passes true so the walk-in skips the camera move.
        StartCoroutine(SetFloorStartPosition(true));

        for(int i=0; i<arrPet.Length; i ++)
        {
            arrPet[i].ChangeTarget(transform);
        }
    }

    public void SetCharacterParts()
    {
        srWeapon.sprite = weapon.sprite;
        srShield.sprite = shield.sprite;
        srHead.sprite = armor.sprite_Head;
        srBody.sprite = armor.sprite_Body;
        srLegL.sprite = armor.sprite_Leg;
        srLegR.sprite = armor.sprite_Leg;
    }

    /// <summary>
    /// Places the player at x = -4 on the current floor's height, eases them right, then enables
    /// monster attacks after a one-second pause.
    /// </summary>
    public IEnumerator SetFloorStartPosition(bool isGameStart)
    {
        transform.position = new Vector3(-4,GameManager.instance.currentFloor.transform.position.y,0);
        ts_Body.localPosition = Vector3.zero;
        // On the first floor the camera is not moved here; later floors move it to just above the
        // player.
        if(!isGameStart) GameManager.instance.cameraController.Move(transform.position + Vector3.up * 0.8f);

        UIManager.instance.SetSkillButtonsEnable(false, 1.5f, true, false);

        Vector3 targetPos = transform.position + Vector3.right * 2.5f;
        // The Lerp approaches x = -1.5 without ever reaching it, so the loop stops at -2.4. At 60
        // fps each frame closes about 3.3% of the gap, so the 2.5 gap drops under 0.9 after about
        // 30 frames, or half a second.
        while(transform.position.x < -2.4f)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 2);
            yield return null;
        }

        animator.SetTrigger("Idle");
        // The top floor gets no enemy counter.
        if(!GameManager.instance.currentFloor.isTop)UIManager.instance.SetEnemyCount(true);
        UIManager.instance.SetFloorCount();

        yield return new WaitForSeconds(1);

        StartTurn();
    }

    void GameStart()
    {
        Initialize();        
    }

    IEnumerator iEnumeratorMove;
    /// <summary>
    /// Stops any running move first, so only one MoveCoroutine drives the rigidbody at a time.
    /// </summary>
    public void StartMove(Vector3 targetPos, float time, bool startTurn)
    {
        //이동시작
        isMove = true;
        animator.SetBool("Move", true);

        if(iEnumeratorMove != null) StopCoroutine(iEnumeratorMove);
        iEnumeratorMove = MoveCoroutine(targetPos, time, startTurn);
        StartCoroutine(iEnumeratorMove);
    }

    /// <summary>
    /// Clears isWallCollision so the next wall contact is penalised again, and starts monster
    /// attacks with 0.
    /// </summary>
    void StartTurn()
    {
        //공격가능 시간 시작
        isWallCollision = false;
        GameManager.instance.currentFloor.SetMonsterAttack(0);
    }

    /// <summary>
    /// With sameSpeed the step is a straight linear sweep: for time 0.8, at t = 0.4 the body is
    /// halfway along. Without it, each frame covers deltaTime*moveSpeed of the remaining gap, which
    /// is fast at first and slows near the target. Either way it ends when time runs out, not on
    /// reaching targetPos, and it does not snap to it.
    /// </summary>
    IEnumerator MoveCoroutine(Vector3 targetPos, float time, bool startTurn, bool sameSpeed = true)
    {
        float t = 0;
        Vector3 startPos = transform.position;
        while(t < time)
        {
            if(sameSpeed) rb.MovePosition(Vector3.Lerp(startPos, targetPos, t / time));
            else rb.MovePosition(Vector3.Lerp(transform.position, targetPos, Time.deltaTime * moveSpeed));
            t += Time.deltaTime;
            yield return null;
        }
        // isMove is set true only by StartMove, but every MoveCoroutine clears it here, including
        // those started directly by dash, wall and barrier code.
        isMove = false;
        animator.SetBool("Move", false);
    }

    void OnCollisionEnter2D (Collision2D other) 
    {
        // Stops every coroutine on this object, the dash skill loop included. If that skill was
        // running, this branch does the resume work the skill would otherwise do at its end.
        if(other.collider.CompareTag("RightWall"))
        {
            StopAllCoroutines();
            animator.SetTrigger("Idle");
            if(isDashSkill)
            {
                GameManager.instance.currentFloor.ResumeMonster();
                UIManager.instance.SetSkillButtonsEnable(true,0,false,false);
                if(!GameManager.instance.currentFloor.IsClear())GameManager.instance.currentFloor.SetMonsterAttack(0);
                isDashSkill = false;
            }
        }
        else if(other.collider.CompareTag("Wall"))
        {
            // First wall touch per turn: take 1 unblockable damage, slide back to x = -2.3 over
            // 0.8 s, stop monster attacks, and leave only the defense button after about a second.
            if(!isWallCollision)
            {
                rb.velocity = Vector2.zero;
                Vector3 targetPos = transform.position;
                targetPos.x = -2.3f;

                HitDamage(HIT.MISS,1);

                if(iEnumeratorMove != null) StopCoroutine(iEnumeratorMove);
                iEnumeratorMove = MoveCoroutine(targetPos, 0.8f, false);
                StartCoroutine(iEnumeratorMove);
                GameManager.instance.currentFloor.StopMonsterAttack();
                isWallCollision = true;
                UIManager.instance.SetSkillButtonsEnable(false, 0.99f, true ,true);
                UIManager.instance.Invoke("SetOnlyDeffenseButton", 1f);
            }
        }        
        else if(other.collider.CompareTag("Monster")||other.collider.CompareTag("Named")||other.collider.CompareTag("Boss")||other.collider.CompareTag("Chest"))
        {
            // Touching an enemy or chest cancels the dash and any move, so the player stays in
            // contact instead of pushing through.
            if(iEnumeratorDash != null)
            {
                StopCoroutine(iEnumeratorDash);
                iEnumeratorDash = null;
                animator.SetTrigger("Idle");
            }

            if(iEnumeratorMove != null)
            {
                StopCoroutine(iEnumeratorMove);
                rb.velocity = Vector2.zero;
                iEnumeratorMove = null;
            } 


            // With guard up, contact is handled as if defense had been pressed, and the guard
            // effect is placed at the player.
            if(isGaurd) 
            {
                if(iEnumeratorDeffense != null) StopCoroutine(iEnumeratorDeffense);
                iEnumeratorDeffense = DeffenseCoroutine();
                StartCoroutine(iEnumeratorDeffense);

                ts_Guard_Effect.gameObject.SetActive(true);
                ts_Guard_Effect.position = transform.position + new Vector3(0.5f,0.4f,0);
            
            }

        }

    }
    void OnTriggerEnter2D (Collider2D other)
    {
        // The barrier's collider is turned off first, so each barrier triggers this only once.
        if(other.CompareTag("Barrier"))
        {
            other.GetComponent<Collider2D>().enabled = false;
            if(!isDashSkill)
            {
                // Only acts when the player is right of x = -2 and the shield skill object is not
                // showing.
                if(transform.position.x > -2 && !ts_Shield.gameObject.activeSelf)
                {
                    Vector3 targetPos = transform.position;
                    targetPos.x = -2.3f;
                    
                    float distance = transform.position.x - targetPos.x;
                    
                    // Return time grows with distance. Example: dashDistance 3 and x = -0.5 give
                    // distance 1.8 and ratio 0.6, so time = 0.1 + 0.9*0.6 = 0.64 s. Since 1.8 <
                    // 2.1, GuardHit plays rather than Return. Lerp clamps the ratio to 1, so time
                    // never goes above 1 s.
                    float time = Mathf.Lerp(0.1f,1f,distance / dashDistance);

                    isGaurd = false;
                    animator.SetBool("Guard",false);

                    if(distance < dashDistance * 0.7f) animator.SetTrigger("GuardHit");
                    else animator.SetTrigger("Return");

                    UIManager.instance.SetSkillButtonsEnable(false, time, false, false);

                    // Every action coroutine is cancelled before the eased move back is started,
                    // so none of them can pull the player forward again.
                    if(iEnumeratorAttack != null) 
                    {
                        StopCoroutine(iEnumeratorAttack);
                        iEnumeratorAttack = null;
                    }
                    if(iEnumeratorDash != null) 
                    {
                        StopCoroutine(iEnumeratorDash);
                        iEnumeratorDash = null;
                    }
                    if(iEnumeratorDeffense != null)
                    {
                        StopCoroutine(iEnumeratorDeffense);
                        iEnumeratorDeffense = null;
                    }
                    if(iEnumeratorMove != null)
                    {
                        StopCoroutine(iEnumeratorMove);
                    }
                    rb.velocity = Vector2.zero;
                    iEnumeratorMove = MoveCoroutine(targetPos, time, false, false);
                    StartCoroutine(iEnumeratorMove);
                }
            }
        }
    }


    #region Unity Function

    /// <summary>
    /// Shows the hit rating over the player; a HIT value outside these three cases keeps the
    /// previous text and color.
    /// </summary>
    public void SetHitMessage(HIT hit)
    {
        TextMeshPro tmp = arrAnimator_StateHit[0].GetComponent<TextMeshPro>();
        switch(hit)
        {
            case HIT.MISS:
                tmp.text = "MISS";
                tmp.color = Color.red;
                break;
            case HIT.NORMAL:
                tmp.text = "NICE";
                tmp.color = Color.white;
                break;
            case HIT.CRITICAL:
                tmp.text = "GREAT";
                tmp.color = new Color(0,0.74f,1);
                break;
        }

        arrAnimator_StateHit[0].SetTrigger("Show");
    }

    public override void Attack()
    {
        // A zero direction makes these plain overlap checks around hitPoint, done separately for
        // the Monster and Named layers so they can be treated differently.
        RaycastHit2D[] hit = Physics2D.CircleCastAll(hitPoint.position, attackRange, Vector2.zero, 1f, 1 << LayerMask.NameToLayer("Monster"));
        RaycastHit2D[] hit_Named = Physics2D.CircleCastAll(hitPoint.position, attackRange, Vector2.zero, 1f, 1 << LayerMask.NameToLayer("Named"));
        // Random.value is in [0,1], so critical 0.25 means about a 25% chance.
        bool isCritical = Random.value < critical; 

        //회피할때 소리
        if(hit.Length == 0 && hit_Named.Length == 0)
        {
            SoundManager.instance.PlayRandom("player_attack_miss",false);
        }
        else if(isCritical) 
        {
            SoundManager.instance.Play("cha_attack_hit_critical");  
        }
        else
        {
            SoundManager.instance.PlayRandom("player_attack_hit",false);
        }


        if(hit.Length > 0 || hit_Named.Length > 0)
        {
            #region Charge Pet Gage
            // Attack-skill gauge charges only on a hit, only while fewer bubbles are stored than
            // the weapon grade (at most 3), and not while a damage buff, claw second strike or spear
            // skill is active.
            if(arrBubbleCount[2] < Mathf.Clamp((int)weapon.grade, 0, 3) && buffDamage == 0 && this.claw2ndAttack == 0 && !isEnableSpearSkill1)
            {
                // Example: a sword with no stored bubble compares against SWORD[0]. When the count
                // reaches it, a bubble is added and the count starts again at 0, because the entry
                // check already keeps the bubble count under the grade.
                arrSkillCurrentGage[2]++;
                switch(weapon.weapon_type)
                {
                    case WEAPON_TYPE.SWORD:
                        arrSkillMaxGage[2] = DataManager.instance.WEAPON_SKILL_CHARGE_COUNT_SWORD[Mathf.Clamp(arrBubbleCount[2],0,2)];
                    break;
                    case WEAPON_TYPE.CLAW:
                        arrSkillMaxGage[2] = DataManager.instance.WEAPON_SKILL_CHARGE_COUNT_CLAW[Mathf.Clamp(arrBubbleCount[2],0,2)];
                    break;
                    case WEAPON_TYPE.SPEAR:
                        arrSkillMaxGage[2] = DataManager.instance.WEAPON_SKILL_CHARGE_COUNT_SPEAR[Mathf.Clamp(arrBubbleCount[2],0,2)];
                    break;
                }
                if(arrSkillCurrentGage[2] >= arrSkillMaxGage[2]) 
                {
                    arrBubbleCount[2]++;
                    if(arrBubbleCount[2] <= (int)weapon.grade)
                    {
                        arrSkillCurrentGage[2] =	0;
                    }
                }
                UIManager.instance.AddSkillGage(SKILL.ATTACK, arrBubbleCount[2], arrSkillCurrentGage[2], arrSkillMaxGage[2]);
            }
            #endregion

            //타격 대상 순서대로 정렬
            if(hit.Length > 1) 
            {
                // Exchange sort by x, ascending, so hit[0] becomes the leftmost monster, the one
                // nearest the player.
                for(int i=0; i<hit.Length - 1; i++)
                {
                    for(int j=i+1; j<hit.Length; j++)
                    {
                        if(hit[i].transform.position.x > hit[j].transform.position.x)
                        {
                            RaycastHit2D temp = hit[j];
                            hit[j] = hit[i];
                            hit[i] = temp;
                        }
                    }
                }
            }


            // A critical hit doubles damage: finalDamage 180 becomes 360.
            float criticalCoef = isCritical ? 2: 1;
            
            if(maxAttackCount < 2)
            {
                if(hit.Length > 0)
                {
                    float nearDistance = float.MaxValue;
                    int index = 0;
                    // Picks the lowest x. After the sort above this is index 0, so only the
                    // nearest normal monster is struck.
                    for(int i=0; i<hit.Length; i++)
                    {
                        if(hit[i].collider.transform.position.x < nearDistance) 
                        {
                            nearDistance = hit[i].collider.transform.position.x;
                            index = i;
                        }                        
                    }

                    // A true result with a claw steps the player 0.25 right. A false result with
                    // claw2ndAttack > 0 strikes again; for example 0.5 of 180 deals 90, doubled on
                    // a critical.
                    if(hit[index].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * criticalCoef))
                    {
                        if(weapon.weapon_type == WEAPON_TYPE.CLAW)rb.position += Vector2.right * 0.25f;
                    }
                    else if(weapon.weapon_type == WEAPON_TYPE.CLAW && claw2ndAttack > 0)
                    {
                         if(hit[index].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * claw2ndAttack * criticalCoef))
                        {
                            rb.position += Vector2.right * 0.25f;
                        }
                        event_Attack.Invoke();
                    }
                    event_Attack.Invoke();
                }
                if(hit_Named.Length > 0)
                {
                    // Every Named target in range is struck, not only the nearest.
                    for(int i=0; i<hit_Named.Length; i++)
                    {
                        if(hit_Named[i].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * criticalCoef))
                        {
                            if(weapon.weapon_type == WEAPON_TYPE.CLAW)
                            {
                                rb.position += Vector2.right * 0.25f;                       
                            }
                        }
                        else if(weapon.weapon_type == WEAPON_TYPE.CLAW && claw2ndAttack > 0)
                        {
                             if(hit_Named[i].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * claw2ndAttack * criticalCoef))
                            {
                                rb.position += Vector2.right * 0.25f;
                            }
                            event_Attack.Invoke();
                        }
                        event_Attack.Invoke();
                    }
                }
            }
            else
            {
                // Multi-hit weapons strike every Named target, then up to maxAttackCount of the
                // leftmost monsters, with no claw follow-up.
                for(int i=0; i<hit_Named.Length; i++)
                {
                    hit_Named[i].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * criticalCoef);
                    event_Attack.Invoke();
                }
                float attackCount = 1;
                for(int i=0; i<hit.Length && i< maxAttackCount; i ++)
                {
                    hit[i].collider.GetComponent<CharacterController>().HitDamage(isCritical ? HIT.CRITICAL : HIT.NORMAL, finalDamage * criticalCoef);
                    event_Attack.Invoke();
                    attackCount ++;                
                }
            }

        
            // A landing hit after a wall bounce pulls the player back to x = -2.3 and re-arms the
            // wall penalty.
            if(isWallCollision)
            {
                rb.velocity = Vector2.zero;
                Vector3 targetPos = transform.position;
                targetPos.x = -2.3f;
                StartMove(targetPos, 0.8f, false);
                isWallCollision = false;
            }
            // Checked after the damage is dealt, so the killing blow starts the end of battle.
            if(GameManager.instance.currentFloor.IsClear())
            {
                GameManager.instance.SetEndBattle();
            }

            GameManager.instance.cameraController.Shake(0.03f);
        }
    }

    /// <summary>
    /// Moves only the body child, linearly over 0.2 s, to 0.7 left of the floor's target, then
    /// snaps it there in case the last frame fell short.
    /// </summary>
    IEnumerator MoveBodyCoroutine()
    {
        //타겟을 향해 이동
        float t = 0;
        Vector3 startPos = ts_Body.position;
        Vector3 targetPos = GameManager.instance.currentFloor.GetTarget().transform.position + Vector3.left * 0.7f;
        
        while(t < 0.2f)
        {
            ts_Body.position = Vector3.Lerp(startPos, targetPos, t / 0.2f);
            t += Time.deltaTime;
            yield return null;
        }
        ts_Body.position = targetPos;        
    }

    /// <summary>
    /// Returns true only when this hit kills the player.
    /// </summary>
    public override bool HitDamage (HIT hit, float damage)
    {
        PPController.PlayChromaticAberration(1f);
        GameManager.instance.cameraController.Shake(0.3f);
        SoundManager.instance.Play("cha_hit");

        switch(hit)
        {
            // MISS damage ignores the guard and always lands; wall bumps and barrier-free hits use
            // it.
            case HIT.MISS:
                _currentHP -= damage;
                // Clamped at 0 so the HP bar never shows a negative value; the int cast truncates,
                // so 12.7 HP shows as 12.
                _currentHP = Mathf.Clamp(_currentHP, 0, float.MaxValue);
                UIManager.instance.SetHP((int)currentHP, (int)hp);
                animator.SetTrigger("Hit");

                if(_currentHP <= 0) 
                {
                    Death();
                    UIManager.instance.SetSkillButtonsEnable(false,0,false,false);
                    return true;
                }
                UIManager.instance.SetSkillButtonsEnable(false, 1, true,false);
            break;

            case HIT.NORMAL:
                // A raised guard absorbs the whole hit, but it drops the guard and puts defense on
                // a 2-second cooldown.
                if(!isGaurd)
                {
                    _currentHP -= damage;
                    _currentHP = Mathf.Clamp(_currentHP, 0, float.MaxValue);
                    UIManager.instance.SetHP((int)currentHP, (int)hp);

                    if(iEnumeratorDash != null) 
                    {
                        StopCoroutine(iEnumeratorDash);
                        iEnumeratorDash = null;
                    }

                    animator.SetTrigger("Hit");

                    if(_currentHP <= 0) 
                    {
                        Death();
                        UIManager.instance.SetSkillButtonsEnable(false,0,false,false);
                        return true;
                    }

                    UIManager.instance.SetSkillButtonsEnable(false, 1, false, false);
                }
                else
                {
                    isGaurd = false;
                    UIManager.instance.SetCooltimeDeffenseButton(2f);
                    GameManager.instance.cameraController.Shake(0.06f);
                }                
            break;

            // A CRITICAL hit deals no damage here; it only plays the guard animation and shakes
            // the camera.
            case HIT.CRITICAL:
                animator.SetTrigger("Gaurd2");
                GameManager.instance.cameraController.Shake(0.06f);
            break;
        }
        return false;
    }

    public override void Death ()
    {
        // Stops every movement and skill coroutine first, so nothing keeps moving the player
        // during the death sequence.
        StopAllCoroutines();
        StartCoroutine(DeathCoroutine());
    }
    IEnumerator DeathCoroutine()
    {
        SoundManager.instance.StopBGM();
        SoundManager.instance.Play("boss_common_dead");
        animator.SetTrigger("Death");
        GetComponent<Collider2D>().enabled = false;
        rb.gravityScale = 0;
        UIManager.instance.SetSkillButtonsEnable(false,0,false,false);

        // Slow motion at 0.3 speed. The wait below uses real time so it lasts 2 s rather than
        // 2/0.3, about 6.7 s.
        Time.timeScale = 0.3f;

        transform.GetChild(0).gameObject.SetActive(false);
        obj_Regdoll.SetActive(true);
        for(int i=0; i<arrRg2D.Length; i++)
        {
            // Each ragdoll part gets an upward push between 225 and 675 and a random spin.
            arrRg2D[i].AddForce(new Vector2(0,1.5f * Random.Range(150f,450f)));
            arrRg2D[i].AddTorque(Random.Range(-100f,100f));
        }

        yield return new WaitForSecondsRealtime(2);

        Time.timeScale = 1f;

        float t = 0f;
        Color color = Color.white;
        var arrSR = obj_Regdoll.GetComponentsInChildren<SpriteRenderer>();
        // Fades the ragdoll from white to 50% grey over about one second of game time.
        while(t<1)
        {
            color.r = Mathf.Lerp(1f,0.5f,t);
            color.g = Mathf.Lerp(1f,0.5f,t);
            color.b = Mathf.Lerp(1f,0.5f,t);

            for(int i=0; i<arrSR.Length; i++)
            {
                arrSR[i].color = color;
            }

            t += Time.deltaTime;
            yield return null;
        }
        yield return new WaitForSeconds(1);

        UIManager.instance.ShowResult(false);
    }

    public void SetEndBattle()
    {
        StartCoroutine(EndBattleCoroutine());
    }

    /// <summary>
    /// Turning off both floor walls lets the player run right off the floor without the wall
    /// branches of OnCollisionEnter2D firing.
    /// </summary>
    IEnumerator EndBattleCoroutine()
    {
        damageUpPerAttack = 0;
        GameManager.instance.currentFloor.col_Wall.enabled = false;
        GameManager.instance.currentFloor.col_RightWall.enabled = false;
        yield return new WaitForSeconds(1f);

        UIManager.instance.obj_GO.SetActive(true);
        isFloorClear = true;
        UIManager.instance.SetSkillButtonsEnable(false, 0, true, false);
        while(isFloorClear) yield return null;

        if(incarnation != null)
        {
            incarnation.isDestroyTrigger = true;
            incarnation = null;
        }
    
        // Sends SetSkull to every object under the floor; objects without that method are skipped.
        GameManager.instance.currentFloor.BroadcastMessage("SetSkull", SendMessageOptions.DontRequireReceiver);

        
        UIManager.instance.SetEnemyCount(false);
        yield return new WaitForSeconds(0.5f);
        UIManager.instance.obj_GO.SetActive(false);

        Vector3 targetPos = transform.position;
        targetPos.x = 6;
        animator.SetTrigger("Dash");
        // Same approach as the walk-in: it eases toward x = 6 and stops past 4.5 because the Lerp
        // never reaches its target.
        while(transform.position.x < 4.5f)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, Time.deltaTime * 2);
            yield return null;
        }

        // When NextFloor returns false the player stays off to the right and nothing more happens
        // here.
        if(GameManager.instance.NextFloor())
        {
            StartCoroutine(SetFloorStartPosition(false));

            for(int i=0; i<arrPet.Length; i ++)
            {
                if(arrPet[i] != null)arrPet[i].ResetPosition();
            }
        }
    }

    public void Click_Dash()
    {
        if(_currentHP <= 0) return;

        // The ray starts 0.5 above the player and runs 10 units right. With no hit its distance is
        // 0, so a dash needs a monster within 10 units and more than 0.5 away.
        if(Physics2D.Raycast(transform.position + Vector3.up * 0.5f, Vector2.right, 10, (1 << LayerMask.NameToLayer("Monster") | 1 << LayerMask.NameToLayer("Named"))).distance > 0.5f)
        {
            // The armor gauge charges only while fewer bubbles are stored than the armor grade.
            // The UI max clamps the bubble index to 0..2.
            if(arrBubbleCount[0] < (int)armor.grade)
            {
                arrSkillCurrentGage[0]++;
                if(arrSkillCurrentGage[0] >= DataManager.instance.ARMOR_SKILL_CHARGE_COUNT[arrBubbleCount[0]])
                {
                    arrBubbleCount[0]++;
                    if(arrBubbleCount[0] <= (int)armor.grade)
                    {
                        arrSkillCurrentGage[0] =	0;
                    }
                }
                UIManager.instance.AddSkillGage(SKILL.DASH, arrBubbleCount[0], arrSkillCurrentGage[0], DataManager.instance.ARMOR_SKILL_CHARGE_COUNT[Mathf.Clamp(arrBubbleCount[0], 0, 2)]);
            }

            if(iEnumeratorDash != null) StopCoroutine(iEnumeratorDash);
            iEnumeratorDash = DashCoroutine();
            StartCoroutine(iEnumeratorDash);

            UIManager.instance.SetCooltimeDashButton(0.5f);
        }
    }
    IEnumerator iEnumeratorDash;
    /// <summary>
    /// Moves dashDistance to the right over dashMoveTime with eased motion; an enemy collision can
    /// cut it short by stopping both coroutines.
    /// </summary>
    private IEnumerator DashCoroutine()
    {
        SoundManager.instance.Play("cha_dash");
        CharacterController ch_Target = GameManager.instance.currentFloor.GetTarget();

        Vector3 targetPos = transform.position;
        targetPos.x += dashDistance;

        bool isBoss = ch_Target is Boss;

        animator.SetTrigger("Dash");
        if(iEnumeratorMove != null) StopCoroutine(iEnumeratorMove);
        iEnumeratorMove = MoveCoroutine(targetPos, dashMoveTime, false, false);
        StartCoroutine(iEnumeratorMove);
        yield return new WaitForSeconds(dashMoveTime);

        // While guarding, the guard pose is kept instead of going back to Idle.
        if(!isGaurd) animator.SetTrigger("Idle");
        
        iEnumeratorDash = null;
    }
    IEnumerator iEnumeratorDeffense;
    public void Click_Deffense()
    {
        if(_currentHP <= 0) return;        

        if(iEnumeratorDash != null) 
        {
            StopCoroutine(iEnumeratorDash);
            iEnumeratorDash = null;
        }
        if(iEnumeratorDeffense != null) StopCoroutine(iEnumeratorDeffense);
        iEnumeratorDeffense = DeffenseCoroutine();
        StartCoroutine(iEnumeratorDeffense);
        
    }
    /// <summary>
    /// All the work runs on StartCoroutine's first step, and the lone yield only ends the coroutine
    /// a frame later. Nothing happens unless the target is less than one unit to the right, or
    /// anywhere to the left.
    /// </summary>
    private IEnumerator DeffenseCoroutine()
    {
        CharacterController m = GameManager.instance.currentFloor.GetTarget();
        if(m != null)
        {        
            if(m.transform.position.x - transform.position.x < 1)
            {

            SoundManager.instance.Play("cha_guard");
            if(iEnumeratorDash != null) 
            {
                StopCoroutine(iEnumeratorDash);
                iEnumeratorDash = null;
            }

            // The shield gauge charges like the armor gauge in Click_Dash, but per successful
            // defense.
            if(arrBubbleCount[1] < (int)shield.grade)
            {
                arrSkillCurrentGage[1]++;
                
                if(arrSkillCurrentGage[1] >= DataManager.instance.SHIELD_SKILL_CHARGE_COUNT[arrBubbleCount[1]])
                {
                    arrBubbleCount[1]++;
                    if(arrBubbleCount[1] <= (int)shield.grade)
                    {
                        arrSkillCurrentGage[1] =	0;
                    }
                }
                UIManager.instance.AddSkillGage(SKILL.DEFFENSE, arrBubbleCount[1], arrSkillCurrentGage[1], DataManager.instance.SHIELD_SKILL_CHARGE_COUNT[Mathf.Clamp(arrBubbleCount[1], 0, 2)]);
            }


            GameManager.instance.currentFloor.PushMonster();
            event_Deffense.Invoke();
            isWallCollision = false;

            Vector3 targetPos = transform.position;
            targetPos.x = -2.3f;

            float distance = transform.position.x - targetPos.x;

            // Example: dashDistance 3 and x = 0.2 give distance 2.5 and ratio 0.83, so time is
            // about 0.1 + 0.733*0.83 = 0.71 s. Since 2.5 is not under 1.5, Return plays. The
            // GuardHit threshold here is half the dash distance, versus 0.7 for barriers.
            float time = Mathf.Lerp(0.1f,0.833f,distance / dashDistance);

            isGaurd = false;
            animator.SetBool("Guard",false);

            if(distance < dashDistance * 0.5f) animator.SetTrigger("GuardHit");
            else animator.SetTrigger("Return");

            UIManager.instance.SetCooltimeDeffenseButton(2f);
            UIManager.instance.SetSkillButtonsEnable(false, time, false, false);

            // Already left of -2.3 means a snap into place rather than a move.
            if(transform.position.x < targetPos.x) transform.position = targetPos;
            else
            {
                if(iEnumeratorMove != null) StopCoroutine(iEnumeratorMove);
                iEnumeratorMove = MoveCoroutine(targetPos, time, false);
                StartCoroutine(iEnumeratorMove);
            }

            ts_Guard_Effect.gameObject.SetActive(true);
            ts_Guard_Effect.position = transform.position + new Vector3(0.5f,0.4f,0);
            
            }
        }

        
        yield return null;
        
    }

    public void Click_Attack()
    {
        // Ignored while paused or dead. Only the animator trigger is set here; damage is dealt by
        // Attack.
        if(isPause || _currentHP <= 0) return;

        if(iEnumeratorDash != null)
        {
            StopCoroutine(iEnumeratorDash);
            iEnumeratorDash = null;
        }

        if(incarnation != null)
        {
            incarnation.Attack();
        }

        if(!GameManager.instance.currentFloor.IsClear()) 
        {
            switch(weapon.weapon_type)
            {
                case WEAPON_TYPE.SWORD:
                    animator.SetTrigger("Attack");
                break;
                case WEAPON_TYPE.SPEAR:
                    animator.SetTrigger("Attack_Spear");
                break;
                case WEAPON_TYPE.CLAW:
                    animator.SetTrigger("Attack_Claw");
                break;
            }
        }
    }
    public override void Push()
    {
        // Ignored while the shield skill object is showing.
        if(ts_Shield.gameObject.activeSelf) return;

         if(iEnumeratorDash != null) 
        {
            StopCoroutine(iEnumeratorDash);
            iEnumeratorDash = null;
        }
        if(iEnumeratorMove != null)
        {
            StopCoroutine(iEnumeratorMove);
            iEnumeratorMove = null;
        }


        StartCoroutine(PushCoroutine());
    }

    IEnumerator PushCoroutine()
    {
        Vector3 targetPos = transform.position;
        targetPos.x = -2.3f;

        float t = 0;
        while(t < 0.3f)
        {
             // Lerps from the current position, so each frame closes a growing share of the
             // remaining gap; after 0.3 s it snaps to x = -2.3.
             transform.position = Vector3.Lerp(transform.position, targetPos, t / 0.3f);
             t += Time.deltaTime;
             yield return null;
        }

        transform.position = targetPos;
    }

        public void Click_DashSkill()
    {
        UIManager.instance.DisableSkillButton(SKILL.DASH);
        StartCoroutine(DashSkillCoroutine());
    }
    /// <summary>
    /// Charges right toward x = 2.3 for one second, hitting the target each frame it is within one
    /// unit.
    /// </summary>
    IEnumerator DashSkillCoroutine()
    {
        SoundManager.instance.Play("cha_skill_active");
        // Captured before the reset below, so 2 stored bubbles use ARMOR_SKILL_DAMAGE[1]. The
        // condition below is true for any positive count.
        int bubble = arrBubbleCount[0];
        if(arrBubbleCount[0] > 2 || arrBubbleCount[0] > 1 || arrBubbleCount[0] > 0)
        {
            // Partial gauge progress is kept unless the bubbles had reached the armor grade cap,
            // clamped to 3.
            if(arrBubbleCount[0] >= Mathf.Clamp((int)InventoryManager.instance.equipedArmor.grade, 0, 3))
            {
                arrSkillCurrentGage[0] =	0;
            }
            arrBubbleCount[0] = 0;
            UIManager.instance.AddSkillGage(SKILL.DASH, arrBubbleCount[0], arrSkillCurrentGage[0], arrSkillMaxGage[0]);
        }

        // While set, barrier triggers are ignored and a RightWall hit ends the skill through the
        // collision handler.
        isDashSkill = true;
        rb.velocity = Vector2.zero;
        
        GameManager.instance.currentFloor.PauseMonster(false);

        Vector3 targetPos = transform.position;
        float t = 0;
        targetPos.x = 2.3f;
        UIManager.instance.SetSkillButtonsEnable(false, 1.6f, false, false);
        ani_SkillStartEffect.SetTrigger("Play");
        
        yield return new WaitForSeconds(0.6f);
        animator.SetTrigger("DashSkill");
        SoundManager.instance.Play("cha_skill_rush");

        while(t < 1)
        {
            rb.MovePosition(Vector3.Lerp(transform.position, targetPos, Time.deltaTime * moveSpeed * 2));
            t += Time.deltaTime;

            var ch = GameManager.instance.currentFloor.GetTarget();
            if(ch != null)
            {
                if(ch.transform.position.x - transform.position.x < 1)
                {
                    float coef = DataManager.instance.ARMOR_SKILL_DAMATA_FACTOR_SWORD;
                    if(weapon.weapon_type == WEAPON_TYPE.CLAW)coef = DataManager.instance.ARMOR_SKILL_DAMATA_FACTOR_CLAW;
                    else if(weapon.weapon_type == WEAPON_TYPE.SPEAR) coef = DataManager.instance.ARMOR_SKILL_DAMATA_FACTOR_SPEAR;
                    
                    
                    // Damage is finalDamage times the bubble tier factor times the weapon-type
                    // factor, dealt as MISS. A false result ends the skill at once; a true result
                    // keeps charging.
                    if(!ch.HitDamage(HIT.MISS, finalDamage * DataManager.instance.ARMOR_SKILL_DAMAGE[bubble-1] * coef))
                    {
                        animator.SetTrigger("Idle");
                        GameManager.instance.currentFloor.ResumeMonster();
                        UIManager.instance.SetSkillButtonsEnable(true,0.0f, false ,false);
                        if(!GameManager.instance.currentFloor.IsClear())GameManager.instance.currentFloor.SetMonsterAttack(0);
                        else GameManager.instance.SetEndBattle();
                        isDashSkill = false;
                        if(GameManager.instance.currentFloor.IsClear())GameManager.instance.SetEndBattle();
                        yield break;
                    }
                    else
                    {
                        GameManager.instance.cameraController.Shake(0.06f);
                    }
                }
            }
            
            yield return null;
        }

        // Reached when the one-second charge ends without an early stop.
        if(GameManager.instance.currentFloor.IsClear())GameManager.instance.SetEndBattle();

        animator.SetTrigger("Idle");
        GameManager.instance.currentFloor.ResumeMonster();
        if(GameManager.instance.currentFloor.GetTarget() != null && !GameManager.instance.currentFloor.GetTarget().isMoving)GameManager.instance.currentFloor.SetMonsterAttack(0);
        isDashSkill = false;
    }
    public void Click_DeffenseSkill()
    {
        UIManager.instance.DisableSkillButton(SKILL.DEFFENSE);
        StartCoroutine(DeffenseSkillCoroutine());
    }

    /// <summary>
    /// Spends the shield bubbles, summons the shield 0.3 right of the player after 0.6 s, and
    /// resumes monsters a second later. The shield stays for SHIELD_SKILL_TIME[bubble-1] seconds,
    /// and a 3-bubble cast ends with an explosion that pushes monsters.
    /// </summary>
    IEnumerator DeffenseSkillCoroutine()
    {
        SoundManager.instance.Play("cha_skill_active");
        int bubble = arrBubbleCount[1];
        if(arrBubbleCount[1] > 2 || arrBubbleCount[1] > 1 || arrBubbleCount[1] > 0)
        {
            if(arrBubbleCount[1] >= Mathf.Clamp((int)InventoryManager.instance.equipedShield.grade, 0, 3))
            {
                arrSkillCurrentGage[1] =	0;
            }
            arrBubbleCount[1] = 0;
            UIManager.instance.AddSkillGage(SKILL.DEFFENSE, arrBubbleCount[1], arrSkillCurrentGage[1], arrSkillMaxGage[1]);
        }
        rb.velocity = Vector2.zero;
        GameManager.instance.currentFloor.PauseMonster(false);
        ani_SkillStartEffect.SetTrigger("Play");
        UIManager.instance.SetSkillButtonsEnable(false, 1.996f, false, false);
        yield return new WaitForSeconds(0.6f);
        ts_Shield.position = transform.position + Vector3.right * 0.3f;
        ts_Shield.gameObject.SetActive(true);
        SoundManager.instance.Play("skill_shield_summon");

        yield return new WaitForSeconds(1f);
        GameManager.instance.currentFloor.ResumeMonster();

        yield return new WaitForSeconds(DataManager.instance.SHIELD_SKILL_TIME[bubble - 1]);

        SoundManager.instance.Play("skill_shield_unsummon");
        // The exit animation is chosen by tier; only a full 3-bubble cast uses Out2.
        ts_Shield.GetComponentInChildren<Animator>().SetTrigger(bubble == 3 ? "Out2" : "Out1");

        if(bubble == 3)
        {
            SoundManager.instance.Play("skill_shield_explosion");
            GameManager.instance.currentFloor.PushMonster();
        }

        yield return new WaitForSeconds(0.7f);

        ts_Shield.gameObject.SetActive(false);
    }

    public void Click_AttackSkill()
    {
        UIManager.instance.DisableSkillButton(SKILL.ATTACK);
        StartCoroutine(AttackSkillCoroutine());
    }
    /// <summary>
    /// Spends the weapon bubbles, then CastWeaponSkill's return value decides how long buttons stay
    /// off and monsters stay paused.
    /// </summary>
    IEnumerator AttackSkillCoroutine()
    {
        SoundManager.instance.Play("cha_skill_active");
        int bubble = arrBubbleCount[2];
        if(arrBubbleCount[2] > 2 || arrBubbleCount[2] > 1 || arrBubbleCount[2] > 0)
        {
            if(arrBubbleCount[2] >= Mathf.Clamp((int)InventoryManager.instance.equipedWeapon.grade, 0, 3))
            {
                arrSkillCurrentGage[2] =	0;
            }
            arrBubbleCount[2] = 0;
            UIManager.instance.AddSkillGage(SKILL.ATTACK, arrBubbleCount[2], arrSkillCurrentGage[2], arrSkillMaxGage[2]);
        }
        rb.velocity = Vector2.zero;
        GameManager.instance.currentFloor.PauseMonster(true);

        ani_SkillStartEffect.SetTrigger("Play");
        UIManager.instance.SetSkillButtonsEnable(false, 0.6f, false, false);
        yield return new WaitForSeconds(0.6f);
        float pauseTIme = InventoryManager.instance.CastWeaponSkill(bubble);
        UIManager.instance.SetSkillButtonsEnable(false, pauseTIme, false, false);
        yield return new WaitForSeconds(pauseTIme);
        
        GameManager.instance.currentFloor.ResumeMonster();
        animator.SetTrigger("Idle");
    }
    /// <summary>
    /// Set only by DashSkillCoroutine and cleared when the charge ends or hits the right wall.
    /// </summary>
    public bool isDashSkill;

    public override void Pause()
    {
        base.Pause();
        // Keeps skill buttons off for 10 seconds on top of the base pause.
        UIManager.instance.SetSkillButtonsEnable(false, 10f, true, false);    
    }
#endregion
}
