using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using Xunit;

public class LanguageTests
{
    /// <summary> Every key the code asks for: its literals, the keys it builds, and the catalogs' names. </summary>
    static List<string> KeysOfTheGame()
    {
        var keys = new List<string>
        {
            "QUIT", "EXIT", "COMPLETE", "YOU_DIED", "BOSS_RESPAWN", "EPIC", "SKILL_NONE", "SHIELD_SKILL", "ARMOR_SKILL",
            "DEVIL_POWER", "ENCHANT", "DISMANTLE", "STATUS_DICE", "NORMAL_ATTACK", "LONG_ATTACK", "DOUBLE_ATTACK",
            "POPUP_DESTROY", "POPUP_DESTROY_ALL", "BIGHIT_ENCHANT", "BIGHIT_DESTROY", "BIGHIT_ENCHANT_DESCRIPTION",
            "BIGHIT_DESTROY_DESCRIPTION", "POPUP_SHOP_SKULL", "POPUP_SHOP_PET", "INVENTORY_FULL", "SWORD_NAME_NORMAL_T0",
            "SWORD_NAME_EPIC_T0", "SPEAR_NAME_EPIC_T1", "CLAW_NAME_EPIC_T2",
        };
        keys.AddRange(Enumerable.Range(0, 7).Select(i => "TUTORIAL1_" + i));
        keys.AddRange(Enumerable.Range(0, 2).Select(i => "TUTORIAL2_" + i));
        keys.AddRange(Enumerable.Range(0, 3).Select(i => "TOWER_NAME_" + i));
        keys.AddRange(Enumerable.Range(0, 3).SelectMany(i => new[] { "BOSS_PACKAGE" + i, "EPIC_SKILL_" + (i + 1) }));
        keys.AddRange(Enumerable.Range(0, 5).SelectMany(i => new[] { "PET_NAME_" + i, "PET_SUBTITLE_" + i, "PET_DISCRIPTION_" + i, "POPUP_SHOP_BOX" + i }));
        keys.AddRange(Enum.GetNames(typeof(ITEM_GRADE)));
        foreach (WEAPON_TYPE type in Enum.GetValues(typeof(WEAPON_TYPE)))
            for (ITEM_GRADE grade = ITEM_GRADE.NORMAL; grade <= ITEM_GRADE.HELL; grade++)
                keys.AddRange(Enumerable.Range(0, 18).Select(tier => string.Format("{0}_NAME_{1}_T{2}", type, grade, tier)));

        InventoryManager inventory = InventoryManager.instance;
        keys.AddRange(inventory.listShieldDefaultData.Select(s => s.name).Concat(inventory.listArmorDefaultData.Select(a => a.name)));
        keys.AddRange(inventory.arrShieldPassiveSkillData.SelectMany(p => p.listPassive).Concat(inventory.arrArmorPassiveSkillData.SelectMany(p => p.listPassive)));
        keys.AddRange(inventory.arrEpicSkillData.Concat(inventory.arrSwordSkillData).Concat(inventory.arrSpearSkillData).Concat(inventory.arrClawSkillData).Select(s => s.name));
        return keys;
    }

    static JsonData Load(string name) { return JsonMapper.ToObject(Resources.Load(name).ToString())[0]; }

    static string Placeholders(string text) { return string.Join(",", Regex.Matches(text, @"\{\d[^}]*\}").Select(m => m.Value).OrderBy(v => v)); }

    [Fact]
    public void BothLanguagesHoldEveryKeyTheCodeAsksForWithTheSamePlaceholders()
    {
        using var game = new TestGame();
        JsonData en = Load("Language_EN"), kr = Load("Language_KR");
        foreach (string key in KeysOfTheGame())
        {
            Assert.True(en.ContainsKey(key), "Language_EN lacks " + key);
            Assert.True(kr.ContainsKey(key), "Language_KR lacks " + key);
        }
        Assert.Equal(en.Keys.OrderBy(k => k), kr.Keys.OrderBy(k => k));
        foreach (string key in en.Keys)
            Assert.Equal(Placeholders(en[key].ToString()), Placeholders(kr[key].ToString()));
    }
}
