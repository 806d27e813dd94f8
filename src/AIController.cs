/*
 * Overrides Initialize, Attack and Death with empty bodies, and its HitDamage always returns
 * false.
 */
using UnityEngine;

public class AIController : CharacterController
{

    public override void Initialize()
    {
        
    }

    public override void Attack()
    {
       
    }


    public override void Death()
    {
        
    }

    public override bool HitDamage(HIT hit, float damage)
    {
       
        return false;
    }
}
