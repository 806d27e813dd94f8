/*
 * Listens to the player's attack event and raises damageUpPerAttack by addDamageByTick on each
 * attack until it reaches addMaxDamage.
 */
using UnityEngine;

public class ShieldSkill_AddDamagePerAttack : ShieldAndArmorSkill
{
    public float addDamageByTick = 0.002f;
    public float addMaxDamage = 0.1f;

    public override void Initialize()
    {
        GameManager.instance.playerController.event_Attack.AddListener(DamageUpPerAttack);
    }

    public void DamageUpPerAttack()
    {
        // The cap is checked before adding, so the value can end one tick above it: 0.099 becomes
        // 0.101.
        if (GameManager.instance.playerController.damageUpPerAttack < addMaxDamage)
        {
            GameManager.instance.playerController.damageUpPerAttack += addDamageByTick;
        }
    }
}
