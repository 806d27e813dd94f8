/*
 * Adds healthUp to the player's hp once, in place of the base damage bonus.
 */
using UnityEngine;

public class ArmorSkill_HealthUp : ShieldAndArmorSkill
{
    public int healthUp = 1;

    public override void Initialize()
    {
        GameManager.instance.playerController.hp += healthUp;
    }
}
