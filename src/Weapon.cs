/*
 * Holds one weapon's stats and its save format. GetSaveData writes seventeen '/'-separated fields
 * and the string constructor reads them back by position in the same order, so the two must change
 * together. The icon and sprite getters choose art from InventoryManager by grade and by a level
 * bucket of six. getSoul turns the soul spent on the weapon into a dismantling yield using
 * DataManager.
 */
using System.Text;
using UnityEngine;

[System.Serializable]
public class Weapon : Item
{
    public WEAPON_TYPE weapon_type;
    public SWORD_SKILL swordSkill;
    public SPEAR_SKILL spearSkill;
    public CLAW_SKILL clawSkill;

    public string name;
    public int itemLevel;
    public float minDamage;
    public float maxDamage;
    public float damage;
    public float minCritical;
    public float maxCritical;
    public float critical;
    public int enchant;
    public int totalSoul;
    public int rerollCount;

    /// <summary>
    /// Floor of totalSoul divided by the split factor: 100 soul with the default 3.0 yields 33.
    /// </summary>
    public int getSoul { get { return Mathf.FloorToInt(totalSoul / DataManager.instance.WEAPON_DESTROY_SPLIT_FACTOR); } }

    public Sprite icon
    {
        get
        {
            Sprite sprite = null;
            // Epic art has one entry per level bucket; the other grades share four slots per
            // bucket, chosen by grade.
            if (grade == ITEM_GRADE.EPIC)
            {
                sprite = InventoryManager.instance.arrSprite_EpicIcon[(itemLevel - 1) / 6];
            }
            else
            {
                switch (weapon_type)
                {
                    case WEAPON_TYPE.SWORD:
                        // Levels 1-6 are bucket 0 and levels 7-12 are bucket 1, so itemLevel 13 at
                        // grade 2 picks 4 * 2 + 2 = 10. A weapon_type with no case here leaves the
                        // result null.
                        sprite = InventoryManager.instance.arrSprite_SwordIcon[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                    case WEAPON_TYPE.SPEAR:
                        sprite = InventoryManager.instance.arrSprite_SpearIcon[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                    case WEAPON_TYPE.CLAW:
                        sprite = InventoryManager.instance.arrSprite_ClawIcon[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                }
            }
            return sprite;
        }
    }

    public Sprite sprite
    {
        get
        {
            Sprite sprite = null;
            if (grade == ITEM_GRADE.EPIC)
            {
                sprite = InventoryManager.instance.arrSprite_Epic[(itemLevel - 1) / 6];
            }
            else
            {
                switch (weapon_type)
                {
                    case WEAPON_TYPE.SWORD:
                        // Uses the same index as the icon getter, applied to the full-size sprite
                        // arrays.
                        sprite = InventoryManager.instance.arrSprite_Sword[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                    case WEAPON_TYPE.SPEAR:
                        sprite = InventoryManager.instance.arrSprite_Spear[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                    case WEAPON_TYPE.CLAW:
                        sprite = InventoryManager.instance.arrSprite_Claw[4 * ((itemLevel - 1) / 6) + (int)grade];
                        break;
                }
            }
            return sprite;
        }
    }

    public Weapon()
    {
        // Defaults describe a level-1 weapon. The damage values equal DataManager's default sword
        // minimum and maximum, but they are literals and not read from it.
        name = "SWORD_NAME_NORMAL_T0";
        itemLevel = 1;

        minDamage = 3.0f;
        maxDamage = 4.5f;
        // Current damage and critical start at the bottom of their ranges.
        damage = minDamage;

        minCritical = 0.0015f;
        maxCritical = 0.023f;
        critical = minCritical;

        enchant = 0;
        totalSoul = 0;

        rerollCount = 0;
    }

    public Weapon(string data)
    {
        // Needs at least 17 fields in GetSaveData's order: a short string throws
        // IndexOutOfRangeException, and a non-numeric field throws FormatException.
        var split_data = data.Split('/');

        type = (ITEM_TYPE)int.Parse(split_data[0]);
        grade = (ITEM_GRADE)int.Parse(split_data[1]);
        weapon_type = (WEAPON_TYPE)int.Parse(split_data[2]);
        swordSkill = (SWORD_SKILL)int.Parse(split_data[3]);
        spearSkill = (SPEAR_SKILL)int.Parse(split_data[4]);
        clawSkill = (CLAW_SKILL)int.Parse(split_data[5]);

        // name is stored as is, so a '/' in it would shift every later field.
        name = split_data[6];
        itemLevel = int.Parse(split_data[7]);
        minDamage = float.Parse(split_data[8]);
        maxDamage = float.Parse(split_data[9]);
        damage = float.Parse(split_data[10]);
        minCritical = float.Parse(split_data[11]);
        maxCritical = float.Parse(split_data[12]);
        critical = float.Parse(split_data[13]);
        enchant = int.Parse(split_data[14]);
        totalSoul = int.Parse(split_data[15]);

        rerollCount = int.Parse(split_data[16]);
    }

    public string GetSaveData()
    {
        StringBuilder sb = new StringBuilder();

        // Numbers are written with default formatting, which follows the current culture, as does
        // float.Parse in the reading constructor.
        sb.Append((int)type + "/");
        sb.Append((int)grade + "/");
        sb.Append((int)weapon_type + "/");
        sb.Append((int)swordSkill + "/");
        sb.Append((int)spearSkill + "/");
        sb.Append((int)clawSkill + "/");

        sb.Append(name + "/");
        sb.Append(itemLevel + "/");
        sb.Append(minDamage + "/");
        sb.Append(maxDamage + "/");
        sb.Append(damage + "/");
        sb.Append(minCritical + "/");
        sb.Append(maxCritical + "/");
        sb.Append(critical + "/");
        sb.Append(enchant + "/");
        sb.Append(totalSoul + "/");

        // No separator follows the last field, so splitting yields exactly 17 parts.
        sb.Append(rerollCount);

        return sb.ToString();
    }
}
