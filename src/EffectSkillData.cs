/// <summary> A skill that pauses the monsters and locks the buttons for pauseTime seconds. </summary>
public class EffectSkillData : SkillData
{
    public float pauseTime = 1f;
}
