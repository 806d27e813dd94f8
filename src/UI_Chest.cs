using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chest panel. Chests are stored in the "Chest" pref as "num|num|": -1 a shield box, -2 an
/// armor box, 1000000 + tier a skull weapon box, 10000000 + tier a gold weapon box, and 100000 + n
/// the floor (n 0 to 2) and boss (n 3 to 5) chests. Opening takes the first chest and gives its
/// item; a weapon is refused while the inventory is full.
/// </summary>
public class UI_Chest : MonoBehaviour
{
    public Text text_ChestCount;
    public Button button_Open;
    public GameObject obj_Weapon;
    public Image image_WeaponIcon;
    public Text text_WeaponName;

    readonly float[] arrMinCritPer = { 0, 0.01f, 0.03f, 0.05f };
    readonly float[] arrMaxCritPer = { 0.02f, 0.04f, 0.07f, 0.1f };

    void OnEnable()
    {
        obj_Weapon.SetActive(false);
        Refresh();
    }

    void Refresh()
    {
        text_ChestCount.text = GameManager.instance.chestCount.ToString();
        button_Open.interactable = GameManager.instance.chestCount > 0;
    }

    public void Click_Open()
    {
        string[] arrChest = ObscuredPrefs.GetString("Chest", string.Empty).Split('|');
        int num = int.Parse(arrChest[0]);
        if (num > 0 && InventoryManager.instance.IsFull())
        {
            UIManager.instance.ShowPopupMessage(JsonManager.instance.GetLanguageText("INVENTORY_FULL"));
            return;
        }

        ObscuredPrefs.SetString("Chest", string.Join("|", arrChest, 1, arrChest.Length - 1));
        SoundManager.instance.Play("ui_looting_start");
        obj_Weapon.SetActive(false);

        if (num == -1)
        {
            Shield shield = InventoryManager.instance.GetRandomShield(RollGrade(0));
            Shield before = shield.Copy();
            InventoryManager.instance.AddShieldAndArmorCard(shield, 1);
            UIManager.instance.uI_Inventory.boxOpen.Show(before, shield);
        }
        else if (num == -2)
        {
            Armor armor = InventoryManager.instance.GetRandomArmor(RollGrade(0));
            Armor before = armor.Copy();
            InventoryManager.instance.AddShieldAndArmorCard(armor, 1);
            UIManager.instance.uI_Inventory.boxOpen.Show(before, armor);
        }
        else if (num >= 10000000)
        {
            OpenWeapon(num - 10000000, 1);
        }
        else if (num >= 1000000)
        {
            OpenWeapon(num - 1000000, 0);
        }
        else
        {
            // Floor and boss chests give a weapon of the tier reached, better with a higher n.
            int tier = ObscuredPrefs.GetInt("LastTowerCount", 0) * 6 + (ObscuredPrefs.GetInt("LastFloorCount", 0) % 111) / 20;
            OpenWeapon(Mathf.Clamp(tier, 0, 17), (num - 100000) / 2);
        }

        UIManager.instance.uI_Inventory.RefreshShieldAndArmorTab();
        UIManager.instance.SetChestText(false);
        Refresh();
    }

    /// <summary> Grades 0 to 3 with 60, 30, 9 and 1 percent, raised by bonus. </summary>
    ITEM_GRADE RollGrade(int bonus)
    {
        float r = Random.value;
        int grade = r < 0.6f ? 0 : r < 0.9f ? 1 : r < 0.99f ? 2 : 3;
        return (ITEM_GRADE)Mathf.Clamp(grade + bonus, 0, 3);
    }

    /// <summary>
    /// Makes a weapon of the tier with the damage and critical rules of UIManager.AddEpicWeapon,
    /// using the grade's factors.
    /// </summary>
    void OpenWeapon(int tier, int gradeBonus)
    {
        DataManager data = DataManager.instance;
        Weapon weapon = new Weapon();
        weapon.grade = RollGrade(gradeBonus);
        weapon.weapon_type = (WEAPON_TYPE)Random.Range(0, 3);
        weapon.itemLevel = tier * 6 + Random.Range(1, 7);
        weapon.name = string.Format("{0}_NAME_{1}_T{2}", weapon.weapon_type, weapon.grade, tier);

        float minBase = data.WEAPON_MIN_DAMAGE_SWORD, maxBase = data.WEAPON_MAX_DAMAGE_SWORD;
        int skill = weapon.grade == ITEM_GRADE.NORMAL ? 0 : InventoryManager.instance.GetRandomSkillData(weapon.weapon_type) + 1;
        switch (weapon.weapon_type)
        {
            case WEAPON_TYPE.SWORD:
                weapon.swordSkill = (SWORD_SKILL)skill;
                break;
            case WEAPON_TYPE.SPEAR:
                weapon.spearSkill = (SPEAR_SKILL)skill;
                minBase = data.WEAPON_MIN_DAMAGE_SPEAR;
                maxBase = data.WEAPON_MAX_DAMAGE_SPEAR;
                break;
            case WEAPON_TYPE.CLAW:
                weapon.clawSkill = (CLAW_SKILL)skill;
                minBase = data.WEAPON_MIN_DAMAGE_CLAW;
                maxBase = data.WEAPON_MAX_DAMAGE_CLAW;
                break;
        }

        float factor = (weapon.itemLevel + 2) * data.WEAPON_DAMAGE_GRADE_FACTOR[(int)weapon.grade] * Mathf.Pow(data.WEAPON_TOWER_FACTOR, (weapon.itemLevel + 1) / 6);
        weapon.minDamage = (float)System.Math.Round(minBase * factor, 1);
        weapon.maxDamage = (float)System.Math.Round(maxBase * factor, 1);
        weapon.damage = (float)System.Math.Round(Random.Range(weapon.minDamage, weapon.maxDamage), 1);
        weapon.minCritical = arrMinCritPer[(int)weapon.grade] + (weapon.itemLevel + 2) * 0.0015f;
        weapon.maxCritical = arrMaxCritPer[(int)weapon.grade] + (weapon.itemLevel + 2) * 0.003f;
        weapon.critical = Random.Range(weapon.minCritical, weapon.maxCritical);

        InventoryManager.instance.AddItem(weapon);

        image_WeaponIcon.sprite = weapon.icon;
        text_WeaponName.text = JsonManager.instance.GetLanguageText(weapon.name);
        obj_Weapon.SetActive(true);
    }
}
