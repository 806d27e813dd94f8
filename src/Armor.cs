/*
 * Holds one armor item's index into the shared sprite tables, its level and owned count. It
 * derives an upgrade cost and a power bonus from level and grade, and stores level and count as a
 * slash-separated string.
 */
using UnityEngine;
using System.Text;

[System.Serializable]
public class Armor : Item
{
    public int num;
    public string name;
    public int level;
    public int count;
    public Sprite[] arrSprite_HellPiece;

    public Armor()
    {
        type = ITEM_TYPE.ARMOR;
    }

    private readonly float[] arrFloat_AttackPower = { 0.03f, 0.05f, 0.1f, 0.2f };
    /// <summary>
    /// Cost rises by one about every two levels, using Unity's round-half-to-even: level 1 gives 1
    /// + RoundToInt(0.5) = 1, and level 3 gives 1 + RoundToInt(1.5) = 3.
    /// </summary>
    public int needCount { get { return 1 + Mathf.RoundToInt(level * 0.5f); } }
    /// <summary>
    /// The grade's integer value indexes the four-entry table, so grade must be 0 to 3; for
    /// example, grade 2 at level 4 gives 0.1 × 4 = 0.4.
    /// </summary>
    public float devilPower { get { return arrFloat_AttackPower[(int)grade] * level; } }
    public Sprite icon { get { return InventoryManager.instance.arrSprite_ArmorIcon[num]; } }
    public Sprite sprite_Head { get { return InventoryManager.instance.arrSprite_Head[num]; } }
    public Sprite sprite_Body { get { return InventoryManager.instance.arrSprite_Body[num]; } }
    public Sprite sprite_Leg { get { return InventoryManager.instance.arrSprite_Leg[num]; } }

    public Armor Copy()
    {
        return new Armor()
        {
            type = this.type,
            grade = this.grade,
            num = this.num,
            name = this.name,
            level = this.level,
            count = this.count,
            arrSprite_HellPiece = this.arrSprite_HellPiece
        };
    }

    /// <summary>
    /// Expects the "level/count" text that GetSaveData writes, and restores only those two fields;
    /// int.Parse throws on a non-numeric part.
    /// </summary>
    public void SetData(string data)
    {
        string[] split_data = data.Split('/');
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
