using UnityEngine;

/// <summary>
/// The pooled chest of a chest floor. It is hit like a monster, and the kill stores its chest:
/// 100000 on a regular floor, 100001 on a middle floor and 100002 on a save floor.
/// </summary>
public class Chest : CharacterController
{
    public int chestNum = 100000;

    public override void Initialize()
    {
        _currentHP = hp;
        GetComponent<Collider2D>().enabled = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    public override void Attack() { }

    public override bool HitDamage(HIT hit, float damage)
    {
        if (_currentHP <= 0)
            return false;

        _currentHP -= damage;
        ShowDamageText(damage, hit == HIT.CRITICAL);
        if (_currentHP <= 0f)
        {
            Death();
            return true;
        }
        return false;
    }

    public override void Death()
    {
        GetComponent<Collider2D>().enabled = false;
        transform.GetChild(0).gameObject.SetActive(false);
        SoundManager.instance.Play("ui_looting_start");

        Floor floor = GameManager.instance.currentFloor;
        int num = chestNum + (floor.isSaveFloor ? 2 : floor.isMiddleFloor ? 1 : 0);
        InventoryManager.instance.AddChest(num);
        UIManager.instance.listResultChestNum.Add(num);

        if (floor.IsClear())
            GameManager.instance.SetEndBattle();
    }
}
