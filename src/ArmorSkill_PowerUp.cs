/*
 * Gives the player a weapon-type damage bonus when the equipped weapon matches needType; with ALL
 * the bonus applies whatever the weapon is. It overrides the base Initialize without calling it,
 * so passiveDamageUp is not raised by this skill.
 */
using UnityEngine;

public class ArmorSkill_PowerUp : ShieldAndArmorSkill
{
    /// <summary>
    /// ALL is the zero value, so a needType that was never set behaves as ALL.
    /// </summary>
    public enum NEED_TYPE
    {
        ALL = 0,
        SWORD,
        CLAW,
        SPEAR,
    }

    public NEED_TYPE needType;
    public float powerUpFactor = 0.1f;

    public override void Initialize()
    {
        // damageUpByWeaponType is assigned, not added, so a later call overwrites an earlier
        // bonus. When the weapon does not match, the field keeps whatever value it had before.
        switch (needType)
        {
            case NEED_TYPE.SWORD:
                if(InventoryManager.instance.equipedWeapon.weapon_type == WEAPON_TYPE.SWORD)
                {
                    GameManager.instance.playerController.damageUpByWeaponType = powerUpFactor;
                }
                break;

            case NEED_TYPE.CLAW:
                if(InventoryManager.instance.equipedWeapon.weapon_type == WEAPON_TYPE.CLAW)
                {
                    GameManager.instance.playerController.damageUpByWeaponType = powerUpFactor;
                }
                break;

            case NEED_TYPE.SPEAR:
                if (InventoryManager.instance.equipedWeapon.weapon_type == WEAPON_TYPE.SPEAR)
                {
                    GameManager.instance.playerController.damageUpByWeaponType = powerUpFactor;
                }
                break;

            case NEED_TYPE.ALL:
                GameManager.instance.playerController.damageUpByWeaponType = powerUpFactor;
                break;
        }
    }
}
