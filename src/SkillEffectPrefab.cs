/*
 * Base class for skill effects. It holds the damage multiplier, lifetime, radius and tier, which
 * the code that spawns the effect sets.
 */
using UnityEngine;

public class SkillEffectPrefab : MonoBehaviour
{
    [HideInInspector]
    public float damageFactor;

    [HideInInspector]
    public float destroyTime;

    [HideInInspector]
    public float range;

    /// <summary>
    /// Defaults to 1. Subclasses index their arrays with bubbleCount - 1, so 0 or less would be out
    /// of range.
    /// </summary>
    [HideInInspector]
    public int bubbleCount = 1;

    public virtual void Initialize()
    { }

    public void SetDamageFactor(float factor)
    {
        damageFactor = factor;
    }

    public void SetBubbleCount(int count)
    {
        bubbleCount = count;
    }
}
