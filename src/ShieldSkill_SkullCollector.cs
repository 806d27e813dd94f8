/*
 * Sets the player's boxBonus to skullBonus, overwriting any earlier value, instead of the base
 * bonus.
 */
using UnityEngine;

public class ShieldSkill_SkullCollector : ShieldAndArmorSkill
{
    public float skullBonus = 0.5f;

    public override void Initialize()
    {
        GameManager.instance.playerController.boxBonus = skullBonus;
    }
}
