/// <summary>
/// A PassiveSkillData for shields that adds nothing to the base class.
/// </summary>
public class ShieldPassiveSkillData : PassiveSkillData { }
