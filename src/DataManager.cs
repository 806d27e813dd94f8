/*
 * Holds the game's balance numbers as public fields that Unity serializes and shows in the
 * Inspector under the stacked Header labels. These cover enemy health, weapon damage ranges,
 * dismantling and enchanting rates, skill charge counts and effects, and pet attack values. Other
 * classes reach them through the static instance set in Awake; Weapon.getSoul, for one, reads
 * WEAPON_DESTROY_SPLIT_FACTOR. Because the fields are serialized, values saved in a scene or
 * prefab override the initializers written here.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Assigned by the first DataManager whose Awake runs, and null before that, so readers must
    /// not touch it earlier in Unity's call order.
    /// </summary>
    public static DataManager instance;

    [Header("적 체력")]
    [Header("타워별 적 기본 체력")]
    public float[] ENEMY_BASE_HP = {1, 300, 2000 };
    [Header("층마다 증가하는 체력 량")]
    public float[] ENEMY_GROW_HP_BY_FLOOR = {2, 12, 30 };
    [Header("체력 증가폭 계수")]
    public float ENEMY_GROW_HP_BY_FLOOR_FACTOR = 0.1f;
    [Header("네임드 체력 계수")]
    public float NAMED_HP_FACTOR_PRIEST = 5;
    public float NAMED_HP_FACTOR_GOLAM = 15;
    public float NAMED_HP_FACTOR_ASSASSIN = 5;
    public float NAMED_HP_FACTOR_CHEST = 5;
    public float NAMED_HP_FACTOR_ARCHER = 5;
    public float NAMED_HP_FACTOR_BOMBER = 5;
    [Header("보스 체력 계수")]
    public float BOSS_TIME = 45.0f;
    public float[] BOSS_HP_FACTOR = { 225, 225, 225 };

    [Space]
    [Header("무기 공격력")]
    [Header("무기 공격력 등급 계수")]
    public float[] WEAPON_DAMAGE_GRADE_FACTOR = {1.0f, 1.2f, 1.4f, 1.6f};
    [Header("검 최소/최대 공격력")]
    public float WEAPON_MIN_DAMAGE_SWORD = 3.0f;
    public float WEAPON_MAX_DAMAGE_SWORD = 4.5f;
    [Header("클로 최소/최대 공격력")]
    public float WEAPON_MIN_DAMAGE_CLAW = 1.2f;
    public float WEAPON_MAX_DAMAGE_CLAW = 1.8f;
    [Header("창 최소/최대 공격력")]
    public float WEAPON_MIN_DAMAGE_SPEAR = 2.0f;
    public float WEAPON_MAX_DAMAGE_SPEAR = 3.0f;
    [Header("무기 공격력 타워 계수")]
    public float WEAPON_TOWER_FACTOR = 1.5f;

    [Space]
    [Header("무기 분해(영혼 획득)")]
    [Header("분해 나누기값")]
    public float WEAPON_DESTROY_SPLIT_FACTOR = 3.0f;
    [Header("분해 등급 계수")]
    public float[] WEAPON_DESTROY_GRADE_FACTOR = {0.5f, 1.0f, 2.0f, 5.0f};
    [Header("분해 대성공 확률")]
    public float WEAPON_DESTROY_BIGHIT_PERCENT = 0.1f;
    [Header("추가 영혼 획득량")]
    public float WEAPON_DESTROY_BIGHIT_FACTOR = 0.1f;

    [Space]
    [Header("무기 강화(영혼 소모 비용)")]
    [Header("아이템 레벨 배율 변수")]
    public float WEAPON_ENCHANT_ITEM_LEVEL_FACTOR = 1.02f;
    [Header("강화 대성공 확률")]
    public float WEAPON_ENCHANT_BIGHIT_PERCENT = 0.1f;
    [Header("추가 영혼 획득량")]
    public float WEAPON_ENCHANT_BIGHIT_FACTOR = 1.0f;

    [Space]
    [Header("스킬")]
    [Header("방어구")]
    public int[] ARMOR_SKILL_CHARGE_COUNT = { 5, 5, 5 };
    public float[] ARMOR_SKILL_DAMAGE = { 2.0f, 4.0f, 6.0f };
    public float ARMOR_SKILL_DAMATA_FACTOR_SWORD = 1.0f;
    public float ARMOR_SKILL_DAMATA_FACTOR_CLAW = 2.5f;
    public float ARMOR_SKILL_DAMATA_FACTOR_SPEAR = 1.5f;
    [Header("방패")]
    public int[] SHIELD_SKILL_CHARGE_COUNT = { 5, 5, 5 };
    public float[] SHIELD_SKILL_TIME = { 3.0f, 6.0f, 9.0f };

    [Header("무기 스킬 충전 횟수")]
    public int[] WEAPON_SKILL_CHARGE_COUNT_SWORD = { 20, 20, 20 };
    public int[] WEAPON_SKILL_CHARGE_COUNT_CLAW = { 40, 40, 40 };
    public int[] WEAPON_SKILL_CHARGE_COUNT_SPEAR = { 30, 30, 30 };

    [Header("버프형 스킬(검)")]
    public float WEAPON_SKILL_BUFF_SWORD_TIME = 15.0f;
    public float[] WEAPON_SKILL_BUFF_SWORD_DAMAGE = { 0.25f, 0.50f, 1.25f };
    public float[] WEAPON_SKILL_BUFF_SWORD_CRITICAL = { 0.25f, 0.50f, 1.0f };
    [Header("버프형 스킬(클로)")]
    public float WEAPON_SKILL_BUFF_CLAW_TIME = 15.0f;
    public float[] WEAPON_SKILL_BUFF_CLAW_DAMAGE = { 0.5f, 1.0f, 2.0f };
    [Header("버프형 스킬(창)")]
    public float WEAPON_SKILL_BUFF_SPEAR_TIME = 15.0f;
    public float[] WEAPON_SKILL_BUFF_SPEAR_DAMAGE = { 0.25f, 0.5f, 1.0f };
    public float[] WEAPON_SKILL_BUFF_SPEAR_DISTANCE = { 1.5f, 1.75f, 2.0f };

    [Header("액티브1(검) - 월아천충")]
    public float[] WEAPON_SKILL_ACTIVE1_SWORD_DAMAGE = { 3.0f, 6.0f, 12.0f };
    [Header("액티브1(클로) - 빅뱅펀치")]
    public float[] WEAPON_SKILL_ACTIVE1_CLAW_DAMAGE = { 6.0f, 12.0f, 24.0f };
    [Header("액티브1(창) - 가시지옥")]
    public float[] WEAPON_SKILL_ACTIVE1_SPEAR_DAMAGE = { 0.2f, 0.4f, 0.8f };
    public float[] WEAPON_SKILL_ACTIVE1_SPEAR_SLOW = { 0.1f, 0.2f, 0.3f };

    [Header("액티브2(검) - 왕칼")]
    public float[] WEAPON_SKILL_ACTIVE2_SWORD_DAMAGE = { 10.0f, 10.0f, 10.0f };
    [Header("액티브2(클로) - 총난타")]
    public float[] WEAPON_SKILL_ACTIVE2_CLAW_DAMAGE = { 20.0f, 40.0f, 80.0f };
    [Header("액티브2(창) - 씨게 찌르기")]
    public float[] WEAPON_SKILL_ACTIVE2_SPEAR_DAMAGE = { 3.0f, 6.0f, 12.0f };

    [Space]
    [Header("펫")]
    [Header("단일공격 공격력")]
    public float PET_SINGLE_ATTACK_FACTOR = 1.0f;
    [Header("단일공격 쿨타임")]
    public float PET_SINGLE_ATTACK_COOLTIME = 3.0f;
    [Header("광역공격 공격력")]
    public float PET_MULTI_ATTACK_FACTOR = 0.3f;
    [Header("광역공격 쿨타임")]
    public float PET_MULTI_ATTACK_COOLTIME = 5.0f;    

    private void Awake()
    {
        // Only the first instance claims the static slot; a later DataManager stays alive but is
        // unreachable through instance, so its Inspector values are never read that way.
        if (instance == null)
            instance = this;
    }    
}
