/*
 * Adds critical to the player's critical value once, instead of the base damage bonus.
 */
using UnityEngine;

public class ShieldSkill_Critical : ShieldAndArmorSkill
{
    public float critical = 0.1f;

    public override void Initialize()
    {
        GameManager.instance.playerController.critical += critical;
    }
}
