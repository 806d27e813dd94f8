/// <summary>
/// A PassiveSkillData for armors that adds nothing to the base class.
/// </summary>
public class ArmorPassiveSkillData : PassiveSkillData { }
