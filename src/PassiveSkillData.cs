using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The passives of one shield or armor: the ShieldAndArmorSkill components on the same object.
/// listPassive holds their language keys, each shown with its percent.
/// </summary>
public class PassiveSkillData : MonoBehaviour
{
    public List<string> listPassive;

    public void Cast(int level)
    {
        ShieldAndArmorSkill[] arrSkill = GetComponents<ShieldAndArmorSkill>();
        for (int i = 0; i < arrSkill.Length; i++)
        {
            arrSkill[i].Initialize();
        }
    }
}
