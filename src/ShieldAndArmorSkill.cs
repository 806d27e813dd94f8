/*
 * Base equipment skill whose Initialize adds damagePower to the player's passiveDamageUp;
 * subclasses override Initialize.
 */
using UnityEngine;

public class ShieldAndArmorSkill : MonoBehaviour
{
    public float damagePower = 0.03f;

    public virtual void Initialize()
    {
        GameManager.instance.playerController.passiveDamageUp += damagePower;
    }
}
