/*
 * Each time the player's defense event fires, the floor's current target takes finalDamage times
 * pushDamageFactor, which is half by default.
 */
using UnityEngine;

public class ShieldSkill_Push : ShieldAndArmorSkill
{
    public float pushDamageFactor = 0.5f;

    public override void Initialize()
    {
        GameManager.instance.playerController.event_Deffense.AddListener(OnDeffense);
    }

    public void OnDeffense()
    {
        GameManager.instance.currentFloor.GetTarget().HitDamage(HIT.NORMAL, GameManager.instance.playerController.finalDamage * pushDamageFactor);
    }
}
