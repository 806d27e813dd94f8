using UnityEngine;

/// <summary>
/// A weapon skill: Cast makes the skill's effect at the player and hands it the damage factor for
/// the stored bubbles, the bubble count and its times.
/// </summary>
public class SkillData : ScriptableObject
{
    public GameObject pref_Effect;
    /// <summary> One damage factor per bubble count, 1 to 3. </summary>
    public float[] arrDamageFactor;
    public float destroyTime = 1f;
    public float range = 1f;

    public void Cast(int bubble)
    {
        GameObject obj = Instantiate(pref_Effect, GameManager.instance.playerController.transform.position, Quaternion.identity);
        SkillEffectPrefab effect = obj.GetComponent<SkillEffectPrefab>();
        effect.SetDamageFactor(arrDamageFactor[Mathf.Clamp(bubble - 1, 0, arrDamageFactor.Length - 1)]);
        effect.SetBubbleCount(bubble);
        effect.destroyTime = destroyTime;
        effect.range = range;
        effect.Initialize();
    }
}
