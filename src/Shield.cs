/*
 * Represents a shield item whose level and duplicate count are saved as a "level/count" string.
 * Its art is looked up by num in InventoryManager's sprite arrays, and its power is derived from
 * grade and level.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class Shield : Item
{
    public int num;

    public string name;

    readonly float[] arrFloat_AttackPower = { 0.03f, 0.05f, 0.1f, 0.2f };

    public int level;
    public int count;
    public int needCount
    {
        get
        {
            // Mathf.RoundToInt rounds halves to even, so level 1 needs 1, level 3 needs 3, and
            // level 5 also needs 3.
            return 1 + Mathf.RoundToInt(level * 0.5f);
        }
    }

    public float devilPower
    {
        get
        {
            // grade indexes the four-entry table, so grade 2 at level 10 gives 0.1 * 10 = 1.0; a
            // grade above 3 throws.
            return arrFloat_AttackPower[(int)grade] * level;
        }
    }

    public Sprite icon
    {
        get
        {
            return InventoryManager.instance.arrSprite_ShieldIcon[num];
        }
    }

    public Sprite sprite
    {
        get
        {
            return InventoryManager.instance.arrSprite_Shield[num];
        }
    }

    public Sprite[] arrSprite_HellPiece;

    public Shield()
    {
        type = ITEM_TYPE.SHIELD;
    }

    public Shield Copy()
    {
        Shield shield = new Shield();
        shield.type = this.type;
        shield.grade = this.grade;
        shield.num = this.num;
        shield.name = this.name;
        shield.level = this.level;
        shield.count = this.count;
        // The copy shares this sprite array rather than getting its own.
        shield.arrSprite_HellPiece = this.arrSprite_HellPiece;

        return shield;
    }

    /// <summary>
    /// Restores only level and count, so grade, num and name must already be set.
    /// </summary>
    public void SetData(string data)
    {
        var split_data = data.Split('/');
        level = int.Parse(split_data[0]);
        count = int.Parse(split_data[1]);
    }
    
    public string GetSaveData()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(level + "/");
        sb.Append(count);

        return sb.ToString();
    }
}
