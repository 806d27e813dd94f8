/*
 * A summoned spirit that copies the equipped weapon type, follows the player, and applies a
 * weapon-specific buff to the player controller while it is present. Awake registers it as the
 * player's incarnation. Initialize then picks the destroyTime, sprites and buff, and starts
 * DestroyCoroutine. That coroutine reveals the body after a one-second spawn effect and waits out
 * lifeTime or isDestroyTrigger. It then removes the buff, bursts the sprites into particles, and
 * destroys the object three seconds later. bubbleCount - 1 indexes every tier array, so
 * bubbleCount must be at least 1 and within those arrays' lengths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Incarnation : SkillEffectPrefab
{
    public WEAPON_TYPE type;
    /// <summary>
    /// Cached in Awake as the player's transform, and followed every frame in Update.
    /// </summary>
    private Transform target;

    /// <summary>
    /// Controls how long the body stays visible. destroyTime, set per weapon in Initialize, is not
    /// read in this class.
    /// </summary>
    public float lifeTime = 15f;
    public Animator animator;

    [Header("Parts")]
    public SpriteRenderer sr_Head;
    public SpriteRenderer sr_Chest;
    public SpriteRenderer sr_Belly;
    public SpriteRenderer sr_Weapon;

    [Header("Spawn & Destroy Effect")]
    public GameObject[] arrObj_SpawnEffect;
    public SpriteToParticlesAsset.EffectorExplode[] explodes;
    public ParticleSystem ps_Weapon;
    /// <summary>
    /// Indexed by (int)type, so it needs an entry at each weapon type's integer value.
    /// </summary>
    public Color[] arrColor_Weapon;

    [Header("Sword")]
    public Sprite[] arrSprite_SwordHead;
    public Sprite[] arrSprite_SwordChest;
    public Sprite[] arrSprite_SwordBelly;
    public Sprite sprite_SwordWeapon;

    [Header("Spear")]
    public Sprite[] arrSprite_SpearHead;
    public Sprite[] arrSprite_SpearChest;
    public Sprite[] arrSprite_SpearBelly;
    public Sprite sprite_SpearWeapon;

    [Header("Claw")]
    public Sprite[] arrSprite_ClawHead;
    public Sprite[] arrSprite_ClawChest;
    public Sprite[] arrSprite_ClawBelly;
    public Sprite sprite_ClawWeapon;

    [HideInInspector]
    public bool isDestroyTrigger;

    /// <summary>
    /// Keeps the spirit half a unit to the player's left.
    /// </summary>
    private Vector3 followOffset = new Vector3(-0.5f, 0f, 0f);

    private void Awake()
    {
        // Awake runs before Initialize, so target is ready before Update first moves the object.
        target = GameManager.instance.playerController.transform;
        GameManager.instance.playerController.incarnation = this;
    }

    public override void Initialize()
    {
        isDestroyTrigger = false;

        // If the weapon type matches none of the three cases, destroyTime keeps its previous
        // value.
        type = InventoryManager.instance.equipedWeapon.weapon_type;

        switch (type)
        {
            case WEAPON_TYPE.SWORD:
                destroyTime = DataManager.instance.WEAPON_SKILL_BUFF_SWORD_TIME;
                break;

            case WEAPON_TYPE.CLAW:
                destroyTime = DataManager.instance.WEAPON_SKILL_BUFF_CLAW_TIME;
                break;

            case WEAPON_TYPE.SPEAR:
                destroyTime = DataManager.instance.WEAPON_SKILL_BUFF_SPEAR_TIME;
                break;
                
        }

        SetParts();
        // SetBuff(true) is undone by SetBuff(false) in DestroyCoroutine. type and bubbleCount must
        // not change in between, or the removal would reset a different stat or subtract a
        // different tier's critical.
        SetBuff(true);

        StartCoroutine(DestroyCoroutine());
    }

    IEnumerator DestroyCoroutine()
    {
        SoundManager.instance.Play("skill_spirit_summon");

        // The spawn effects play for one second before the body sprites are shown.
        yield return new WaitForSeconds(1f);

        for (int i = 0; i < arrObj_SpawnEffect.Length; i++)
        {
            arrObj_SpawnEffect[i].SetActive(false);
        }

        sr_Head.enabled = true;
        sr_Belly.enabled = true;
        sr_Chest.enabled = true;
        sr_Weapon.enabled = true;

        float t = 0f;

        // Counting starts after the spawn second, so the spirit exists for about 1 + lifeTime + 3
        // seconds in total.
        while (t < lifeTime && !isDestroyTrigger)
        {
            t += Time.deltaTime;
            yield return null;
        }

        sr_Head.enabled = false;
        sr_Belly.enabled = false;
        sr_Chest.enabled = false;
        sr_Weapon.enabled = false;

        ps_Weapon.gameObject.SetActive(false);

        for (int i = 0; i < explodes.Length; i++)
        {
            explodes[i].ExplodeAt(transform.position, 8f, 180f, -45f, 0.5f);
        }

        // Cleared before the three-second wait, so the player no longer references this object
        // while its explosion plays.
        GameManager.instance.playerController.incarnation = null;
        SetBuff(false);

        SoundManager.instance.Play("skill_spirit_unsummon");

        yield return new WaitForSeconds(3f);

        Destroy(gameObject);
    }

    private void Update()
    {
        if (!isDestroyTrigger)
        {
            // Smoothed follow: each frame covers 2*deltaTime of the remaining gap, about 3.3% per
            // frame at 60 fps.
            transform.position = Vector3.Lerp(transform.position, target.position + followOffset, Time.deltaTime * 2f);
        }
    }

    void SetBuff(bool isOn)
    {
        switch (type)
        {
            case WEAPON_TYPE.SWORD:

                // Tier values come from DataManager arrays indexed by bubbleCount - 1.
                var damage = DataManager.instance.WEAPON_SKILL_BUFF_SWORD_DAMAGE[bubbleCount - 1];
                var critical = DataManager.instance.WEAPON_SKILL_BUFF_SWORD_CRITICAL[bubbleCount - 1];

                // buffDamage is assigned, not added: on it becomes attackPower times the tier
                // factor, and off sets it to 0 whatever else had set it.
                GameManager.instance.playerController.buffDamage = (isOn) ? GameManager.instance.playerController.attackPower * damage : 0f;
                // 0f - critical subtracts on removal, so the critical value returns to what it was
                // before the buff.
                GameManager.instance.playerController.critical += isOn ? critical : 0f - critical;
                break;

            case WEAPON_TYPE.CLAW:
                damage = DataManager.instance.WEAPON_SKILL_BUFF_CLAW_DAMAGE[bubbleCount - 1];

                // The claw buff sets claw2ndAttack to the tier value while on, and to 0 when off.
                GameManager.instance.playerController.claw2ndAttack = (isOn) ? damage : 0f;
                break;

            case WEAPON_TYPE.SPEAR:

                damage = DataManager.instance.WEAPON_SKILL_BUFF_SPEAR_DAMAGE[bubbleCount - 1];
                var range = DataManager.instance.WEAPON_SKILL_BUFF_SPEAR_DISTANCE[bubbleCount - 1];

                // The spear range is the tier distance while on and is restored to originRange
                // when off.
                GameManager.instance.playerController.attackRange = isOn ? range : GameManager.instance.playerController.originRange;
                GameManager.instance.playerController.buffDamage = isOn ? GameManager.instance.playerController.attackPower * damage : 0f;
                // While on, bubbleCount 3 gives 4 attacks and 1 or 2 gives 3. Off always sets 2.
                GameManager.instance.playerController.maxAttackCount = isOn ? (bubbleCount > 2) ? 4 : 3 : 2;
                break;
        }
    }

    public void SetParts()
    {
        // The particle colour is chosen by the weapon type's integer value.
        ps_Weapon.startColor = arrColor_Weapon[(int)type];

        switch (type)
        {
            case WEAPON_TYPE.SWORD:
                // Body sprites vary by tier, but the weapon sprite is the same for every tier.
                sr_Head.sprite = arrSprite_SwordHead[bubbleCount - 1];
                sr_Chest.sprite = arrSprite_SwordChest[bubbleCount - 1];
                sr_Belly.sprite = arrSprite_SwordBelly[bubbleCount - 1];
                sr_Weapon.sprite = sprite_SwordWeapon;

                break;

            case WEAPON_TYPE.SPEAR:
                sr_Head.sprite = arrSprite_SpearHead[bubbleCount - 1];
                sr_Chest.sprite = arrSprite_SpearChest[bubbleCount - 1];
                sr_Belly.sprite = arrSprite_SpearBelly[bubbleCount - 1];
                sr_Weapon.sprite = sprite_SpearWeapon;
                break;

            case WEAPON_TYPE.CLAW:
                sr_Head.sprite = arrSprite_ClawHead[bubbleCount - 1];
                sr_Chest.sprite = arrSprite_ClawChest[bubbleCount - 1];
                sr_Belly.sprite = arrSprite_ClawBelly[bubbleCount - 1];
                sr_Weapon.sprite = sprite_ClawWeapon;
                break;
        }
    }

    public void Attack()
    {
        // No attack animation is played once the floor is clear.
        if (!GameManager.instance.currentFloor.IsClear())
        {
            switch (type)
            {
                case WEAPON_TYPE.SWORD:
                    animator.SetTrigger("Attack_Sword");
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
}
