/*
 * Keeps the player's weapons, shields and armors. It loads them from ObscuredPrefs when the
 * component is first enabled. After item changes and on quit it writes all three lists back as
 * '|'-terminated strings. Weapons are rebuilt from saved strings alone, while shields and armors
 * start from the Inspector default lists and have saved strings applied by position. Card rewards
 * unlock and level up shields and armors, and each unlock or level-up may send one devil power
 * analytics event. The equipped weapon drives skill casting through the skill data arrays, and
 * chest numbers are appended to a separate pref string.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text;

[System.Serializable] public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance leaves it pointing at the first one.
    /// </summary>
    public static InventoryManager instance;

    /// <summary>
    /// IsFull compares the weapon count against this limit.
    /// </summary>
    public int maxWeaponCount = 20;

    [Header("Weapon")] [SerializeField]
    public List<Item> listItem;    // 가지고 있는 무기들

    public Weapon equipedWeapon;    // 착용중인 무기

    [Header("Sheild")] public List<Item> listShield;    // 가지고 있는 방패들
    /// <summary>
    /// Load puts these same objects into listShield in this order, and saved shield strings are
    /// matched to them by position.
    /// </summary>
    public List<Shield> listShieldDefaultData;    // 가지고 있는 방패들의 기본 정보

    [Header("Armor")] public List<Item> listArmor;    // 가지고 있는 갑옷들
    /// <summary>
    /// Armor counterpart of listShieldDefaultData, matched to saved armor strings by position in
    /// the same way.
    /// </summary>
    public List<Armor> listArmorDefaultData;    // 가지고 있는 갑옷들의 기본 정보

    private List<List<Item>> listSaveData;    // 장비 데이터

    [Header("Weapon Icon")] public Sprite[] arrSprite_SwordIcon;
    public Sprite[] arrSprite_SpearIcon;
    public Sprite[] arrSprite_ClawIcon;
    public Sprite[] arrSprite_EpicIcon;

    [Header("Weapon Sprite")] public Sprite[] arrSprite_Sword;
    public Sprite[] arrSprite_Spear;
    public Sprite[] arrSprite_Claw;
    public Sprite[] arrSprite_Epic;

    [Header("Shield Icon")] public Sprite[] arrSprite_ShieldIcon;

    [Header("Shield Sprite")] public Sprite[] arrSprite_Shield;

    [Header("Armor Icon")] public Sprite[] arrSprite_ArmorIcon;

    [Header("Armor Sprite")] public Sprite[] arrSprite_Head;
    public Sprite[] arrSprite_Body;
    public Sprite[] arrSprite_Leg;

    [Header("Weapon SkillData")] public SkillData[] arrEpicSkillData;
    public SkillData[] arrSwordSkillData;
    public SkillData[] arrSpearSkillData;
    public SkillData[] arrClawSkillData;

    [Header("Shield Passive Skill Data")] public ShieldPassiveSkillData[] arrShieldPassiveSkillData;

    [Header("Armor Passive Skill Data")] public ArmorPassiveSkillData[] arrArmorPassiveSkillData;

    /// <summary>
    /// The index comes from the EquipedShieldNum pref and defaults to 0, so the first shield counts
    /// as equipped until that pref is written.
    /// </summary>
    public Shield equipedShield
    {
        get { return listShield[ObscuredPrefs.GetInt("EquipedShieldNum", 0)] as Shield; }
    }

    /// <summary>
    /// Same lookup as equipedShield, using the EquipedArmorNum pref as an index into listArmor.
    /// </summary>
    public Armor equipedArmor
    {
        get { return listArmor[ObscuredPrefs.GetInt("EquipedArmorNum", 0)] as Armor; }
    }

    /// <summary>
    /// Sums devilPower over every shield and armor in the lists, whatever its level;
    /// SendDevilPowerAnalytics compares this total against 0.1 steps.
    /// </summary>
    public float devilPower
    {
        get
        {
            float devilPow = 0;

            for (int i = 0; i < listShield.Count; i++)
            {
                devilPow += (listShield[i] as Shield).devilPower;
            }
            for (int i = 0; i < listArmor.Count; i++)
            {
                devilPow += (listArmor[i] as Armor).devilPower;
            }
            return devilPow;
        }
    }

    /// <summary>
    /// Awake runs before OnEnable, so listItem exists before Load appends the saved weapons to it.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        listItem = new List<Item>();
    }

    void OnEnable()
    {
        // isLoaded stops a second Load on re-enable, which would append the saved weapons to
        // listItem again.
        if (isLoaded == false)
            Load();    // 장비데이터를 불러온다.
    }

    /// <summary>
    /// Every change saves all three lists, not only the weapons.
    /// </summary>
    public void AddItem(Item item)
    {
        listItem.Add(item);
        Save();
    }

    /// <summary>
    /// num is an index into listItem; the weapons after it shift down by one.
    /// </summary>
    public void RemoveWeapon(int num)
    {
        listItem.RemoveAt(num);
        Save();
    }

    /// <summary>
    /// Adds the spent souls to the weapon's running total and raises its enchant level by one
    /// before saving.
    /// </summary>
    public void EnchantWeapon(int num, int needSoul)
    {
        (listItem[num] as Weapon).totalSoul += needSoul;
        (listItem[num] as Weapon).enchant++;
        Save();
    }

    void OnApplicationQuit()
    {
        Save();
    }

    /// <summary>
    /// With the default limit of 20, the list is full as soon as it holds 20 weapons.
    /// </summary>
    public bool IsFull()
    {
        return listItem.Count >= maxWeaponCount;
    }

    /// <summary>
    /// Each entry is followed by '|', so two weapons give "A|B|" and an empty list gives an empty
    /// string, which Load then treats as a first login.
    /// </summary>
    public void Save()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < listItem.Count; i++)
        {
            sb.Append((listItem[i] as Weapon).GetSaveData() + "|");
        }
        ObscuredPrefs.SetString("WeaponSaveData", sb.ToString());
        // Clears the builder so the shield string does not start with the weapon entries.
        sb.Remove(0, sb.Length);

        for (int i = 0; i < listShield.Count; i++)
        {
            sb.Append((listShield[i] as Shield).GetSaveData() + "|");
        }
        ObscuredPrefs.SetString("ShieldSaveData", sb.ToString());
        sb.Remove(0, sb.Length);

        for (int i = 0; i < listArmor.Count; i++)
        {
            sb.Append((listArmor[i] as Armor).GetSaveData() + "|");
        }
        ObscuredPrefs.SetString("ArmorSaveData", sb.ToString());
    }

    bool isLoaded = false;
    void Load()
    {
        string dataStr = ObscuredPrefs.GetString("WeaponSaveData", string.Empty);
        if (string.IsNullOrEmpty(dataStr) == true)    // 유저가 처음 접속했다면
        {
            // A first login starts with one default Weapon, which reaches the prefs only at the
            // next Save.
            Weapon weapon = new Weapon();

            listItem.Add(weapon);
        }
        else
        {
            string[] arrData = dataStr.Split('|');

            // Because every entry ends with '|', "A|B|" splits into A, B and an empty last piece,
            // and the loop stops before that piece.
            for (int i = 0; i < arrData.Length - 1; i++)
            {
                listItem.Add(new Weapon(arrData[i]));
            }
        }

        // ====================================================================================================

        listShield = new List<Item>();

        dataStr = ObscuredPrefs.GetString("ShieldSaveData", string.Empty);
        string[] arrShieldData = dataStr.Split('|');
        // The i-th saved piece, when present, is applied to the i-th default shield, so reordering
        // listShieldDefaultData pairs saved data with different shields.
        for (int i = 0; i < listShieldDefaultData.Count; i++)
        {
            listShield.Add(listShieldDefaultData[i]);

            // Splitting an empty string still yields one empty piece, so the IsNullOrEmpty test is
            // what leaves every shield at its defaults for a new player.
            if (!string.IsNullOrEmpty(dataStr) && (arrShieldData.Length > i))
            {
                (listShield[i] as Shield).SetData(arrShieldData[i]);
            }
        }

        // ====================================================================================================

        listArmor = new List<Item>();

        dataStr = ObscuredPrefs.GetString("ArmorSaveData", string.Empty);
        string[] arrArmorData = dataStr.Split('|');
        // Armors load the same way as shields, from the ArmorSaveData key.
        for (int i = 0; i < listArmorDefaultData.Count; i++)
        {
            listArmor.Add(listArmorDefaultData[i]);

            if (!string.IsNullOrEmpty(dataStr) && (arrArmorData.Length > i))
            {
                (listArmor[i] as Armor).SetData(arrArmorData[i]);
            }
        }

        isLoaded = true;
    }

    /// <summary>
    /// Only SWORD picks a random index in [0, arrSwordSkillData.Length); every other type returns
    /// 0.
    /// </summary>
    public int GetRandomSkillData(WEAPON_TYPE type)
    {
        int ret = 0;

        if (type == WEAPON_TYPE.SWORD)
        {
            ret = Random.Range(0, arrSwordSkillData.Length);
        }

        return ret;
    }

    /// <summary>
    /// Epic weapons cast from arrEpicSkillData and keep the default wait of 1. Otherwise the first
    /// non-NONE skill among sword, spear and claw is cast and its pauseTime is returned. A weapon
    /// with none of these casts nothing and returns 1.
    /// </summary>
    public float CastWeaponSkill(int bubble)
    {
        float waitTime = 1;

        if (equipedWeapon.grade == ITEM_GRADE.EPIC)
        {
            // Six levels share one epic entry: itemLevel 1 to 6 gives index 0, and 7 gives index
            // 1.
            arrEpicSkillData[(equipedWeapon.itemLevel - 1) / 6].Cast(bubble);
        }
        else if (equipedWeapon.swordSkill != SWORD_SKILL.NONE)
        {
            // Skill enum values are one above the array positions, so skill value 1 uses element
            // 0.
            waitTime = (arrSwordSkillData[(int)equipedWeapon.swordSkill - 1] as EffectSkillData).pauseTime;
            arrSwordSkillData[(int)equipedWeapon.swordSkill - 1].Cast(bubble);
        }
        else if (equipedWeapon.spearSkill != SPEAR_SKILL.NONE)
        {
            waitTime = (arrSpearSkillData[(int)equipedWeapon.spearSkill - 1] as EffectSkillData).pauseTime;
            arrSpearSkillData[(int)equipedWeapon.spearSkill - 1].Cast(bubble);
        }
        else if (equipedWeapon.clawSkill != CLAW_SKILL.NONE)
        {
            waitTime = (arrClawSkillData[(int)equipedWeapon.clawSkill - 1] as EffectSkillData).pauseTime;
            arrClawSkillData[(int)equipedWeapon.clawSkill - 1].Cast(bubble);
        }

        return waitTime;
    }

    /// <summary>
    /// At level 0, a HELL-grade shield needs three pieces, counted in the
    /// ShieldPieceCount&lt;num&gt; pref, while any other grade reaches level 1 on the first card.
    /// The count argument is not used in that branch.
    /// </summary>
    public void AddShieldAndArmorCard(Shield shield, int count)
    {
        if (shield.level == 0)
        {
            if (shield.grade == ITEM_GRADE.HELL)
            {
                int curCount = ObscuredPrefs.GetInt(string.Format("ShieldPieceCount{0}", shield.num), 0);
                curCount++;
                ObscuredPrefs.SetInt(string.Format("ShieldPieceCount{0}", shield.num), curCount);

                // Only the third piece unlocks the shield; after a first or second piece its level
                // stays 0.
                if (curCount == 3)
                {
                    shield.level = 1;
                }
            }
            else
            {
                shield.level = 1;
            }

            // Called on every level-0 card, even when a HELL piece has not yet unlocked the
            // shield.
            SendDevilPowerAnalytics();
        }
        else
        {
            if (shield.grade == ITEM_GRADE.HELL)
            {
                int curCount = ObscuredPrefs.GetInt(string.Format("ShieldPieceCount{0}", shield.num), 0);

                // Once the shield is owned, the piece counter is raised to 4 if it is 3 or lower.
                if (curCount <= 3)
                {
                    curCount = 4;
                    ObscuredPrefs.SetInt(string.Format("ShieldPieceCount{0}", shield.num), curCount);
                }
            }

            shield.count += count;

            // Surplus cards are dropped: count 8 with needCount 10 plus 5 gives 13, then count
            // resets to 0 and level rises by one. A call raises the level by at most one.
            if (shield.count >= shield.needCount)
            {
                shield.count = 0;
                shield.level += 1;

                SendDevilPowerAnalytics();
            }
        }

        Save();
    }

    /// <summary>
    /// Thresholds run from 0.1 to 10.0 devil power and are reported as 10% to 1000%. Each is sent
    /// once, tracked by a SendDevilPower&lt;n&gt; pref, and at most one event goes out per call.
    /// With dp 0.25 and nothing sent yet, the first call sends _Power10% and the next sends
    /// _Power20%.
    /// </summary>
    public void SendDevilPowerAnalytics()
    {
        float dp = instance.devilPower;

        if (dp >= 0.1f)
        {
            for (int i = 0; i < 100; i++)
            {
                if (ObscuredPrefs.GetBool(string.Format("SendDevilPower{0}", 10 * (i + 1)), false) == false && dp >= (0.1f * (i + 1)))
                {
                    GoogleAnalyticsV3.instance.LogEvent("Game", "_Devil", string.Format("_Power{0}%", 10 * (i + 1)), 1);

                    ObscuredPrefs.SetBool(string.Format("SendDevilPower{0}", 10 * (i + 1)), true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same steps as the shield overload, with the ArmorPieceCount&lt;num&gt; pref counting HELL
    /// pieces.
    /// </summary>
    public void AddShieldAndArmorCard(Armor armor, int count)
    {
        if (armor.level == 0)
        {
            if (armor.grade == ITEM_GRADE.HELL)
            {
                int curCount = ObscuredPrefs.GetInt(string.Format("ArmorPieceCount{0}", armor.num), 0);
                curCount++;
                ObscuredPrefs.SetInt(string.Format("ArmorPieceCount{0}", armor.num), curCount);

                if (curCount == 3)
                {
                    armor.level = 1;
                }
            }
            else
            {
                armor.level = 1;
            }

            SendDevilPowerAnalytics();
        }
        else
        {
            if (armor.grade == ITEM_GRADE.HELL)
            {
                int curCount = ObscuredPrefs.GetInt(string.Format("ArmorPieceCount{0}", armor.num), 0);

                if (curCount <= 3)
                {
                    curCount = 4;
                    ObscuredPrefs.SetInt(string.Format("ArmorPieceCount{0}", armor.num), curCount);
                }
            }

            armor.count += count;

            if (armor.count >= armor.needCount)
            {
                armor.count = 0;
                armor.level += 1;

                SendDevilPowerAnalytics();
            }
        }

        Save();
    }

    /// <summary>
    /// Counts the items of the given grade in the list chosen by type; any other type gives 0.
    /// </summary>
    public int GetGradeTotalCount(ITEM_TYPE type, ITEM_GRADE grade)
    {
        int count = 0;

        switch (type)
        {
            case ITEM_TYPE.WEAPON:
                for (int i = 0; i < listItem.Count; i++)
                {
                    if (listItem[i].grade == grade)
                    {
                        count++;
                    }
                }
                break;
            case ITEM_TYPE.SHIELD:
                for (int i = 0; i < listShield.Count; i++)
                {
                    if (listShield[i].grade == grade)
                    {
                        count++;
                    }
                }
                break;
            case ITEM_TYPE.ARMOR:
                for (int i = 0; i < listArmor.Count; i++)
                {
                    if (listArmor[i].grade == grade)
                    {
                        count++;
                    }
                }
                break;
        }

        return count;
    }

    /// <summary>
    /// Draws uniformly from the whole shield list until a pick has the requested grade, so each
    /// matching shield is equally likely.
    /// </summary>
    public Shield GetRandomShield(ITEM_GRADE grade)
    {
        Shield shield = null;
        do
        {
            shield = listShield[Random.Range(0, listShield.Count)] as Shield;
        } while (shield.grade != grade);

        return shield;
    }

    /// <summary>
    /// Same repeated draw over the armor list.
    /// </summary>
    public Armor GetRandomArmor(ITEM_GRADE grade)
    {
        Armor armor = null;
        do
        {
            armor = listArmor[Random.Range(0, listArmor.Count)] as Armor;
        } while (armor.grade != grade);

        return armor;
    }

    /// <summary>
    /// Appends the number and '|' to the Chest pref: starting empty, AddChest(-1) then AddChest(-2)
    /// leaves "-1|-2|". With isRefresh false, the chest text is not updated here.
    /// </summary>
    public void AddChest(int chestNum, bool isRefresh = true)
    {
        string chestStr = ObscuredPrefs.GetString("Chest", string.Empty);

        chestStr += string.Format("{0}|", chestNum);
        ObscuredPrefs.SetString("Chest", chestStr);

        if(isRefresh)
            UIManager.instance.SetChestText(true);
    }
}
