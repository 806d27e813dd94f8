/*
 * Tests combat skills by starting a climb through the debug start button with a chosen weapon,
 * armor, shield and pets. It then scripts attacks, dashes and guards and checks bubbles, gauges,
 * the floor's time factor, monster HP and player stats. Play seeds prefs, waits for the menu,
 * optionally applies Quick, and starts the given floor. Quick overwrites DataManager's charge
 * tables, so it has to run after the game exists and before the charges a test measures. Expected
 * damage is written as a multiple of the player's finalDamage, so each case fixes a multiplier
 * rather than an absolute HP.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary> The skill buttons and their bubbles, the weapon skills, the shield and armor passives, the pets and the spirit. </summary>
public class SkillTests
{
    /// <summary> A weapon of 3 damage, saved as the game saves it; skill is the sword, spear or claw skill of its type. </summary>
    static string Weapon(ITEM_GRADE grade, WEAPON_TYPE type, int skill = 0, int level = 1)
    {
        // The name encodes type, grade and tier (level - 1) / 6. For example, level 1 gives
        // "SWORD_NAME_RARE_T0", level 12 gives T1 and level 18 gives T2.
        var w = new Weapon { grade = grade, weapon_type = type, itemLevel = level, damage = 3f, name = $"{type}_NAME_{grade}_T{(level - 1) / 6}" };
        // Only the skill field matching the weapon type is set, by casting the int into that
        // type's skill enum. The other two keep their defaults.
        if (type == WEAPON_TYPE.SWORD) w.swordSkill = (SWORD_SKILL)skill;
        if (type == WEAPON_TYPE.SPEAR) w.spearSkill = (SPEAR_SKILL)skill;
        if (type == WEAPON_TYPE.CLAW) w.clawSkill = (CLAW_SKILL)skill;
        // The trailing '|' closes the entry in the same '|'-separated form that "WeaponSaveData"
        // holds.
        return w.GetSaveData() + "|";
    }

    /// <summary>
    /// Starts a climb on that floor through the debug start with this gear and pets; quick makes every dash, guard and
    /// hit store a bubble (the tuning tables the scene sets).
    /// </summary>
    static TestGame Play(int floor = 112, string weapon = null, int armor = 0, int shield = 0, string pets = "", bool quick = false, float wait = 3f)
    {
        var game = new TestGame(1, g =>
        {
            TestGame.SkipTutorials();
            if (weapon != null) ObscuredPrefs.SetString("WeaponSaveData", weapon);
            TestGame.Pref("EquipedArmorNum", armor);
            TestGame.Pref("EquipedShieldNum", shield);
            // Each character of pets names one pet, so "02" sets Pet0 and Pet2.
            foreach (char pet in pets) ObscuredPrefs.SetBool("Pet" + pet, true);
        });
        game.Run("wait 2");
        // Quick runs after the two-second wait, when DataManager.instance exists, and before the
        // floor starts.
        if (quick) Quick();
        // The default wait of 3 seconds lets the floor start before control returns; the pet test
        // passes 1 so it can see the pet before it may attack.
        game.Run("type input_Floor " + floor, "click button_Debug_GameStart", $"wait {wait}");
        return game;
    }

    static void Quick()
    {
        DataManager d = DataManager.instance;
        // The chained assignment makes armor and shield share one array, and the three weapon
        // tables share another. Every bubble then needs a single charge.
        d.ARMOR_SKILL_CHARGE_COUNT = d.SHIELD_SKILL_CHARGE_COUNT = new[] { 1, 1, 1 };
        d.WEAPON_SKILL_CHARGE_COUNT_SWORD = d.WEAPON_SKILL_CHARGE_COUNT_SPEAR = d.WEAPON_SKILL_CHARGE_COUNT_CLAW = new[] { 1, 1, 1 };
    }

    /// <summary> A dash at the monsters, then a guard that pushes them back: one charge of each. </summary>
    static void DashAndGuard(TestGame game, int times = 1)
    {
        // Each round is one dash, a pause for it to finish, then one press and release of guard.
        for (int i = 0; i < times; i++)
            game.Run("click button_Dash", "wait 1.2", "down button_Deffense", "up button_Deffense", "wait 1");
    }

    static UI_SkillButton Button(SKILL skill) { return UIManager.instance.arrSkillButton[(int)skill]; }

    /// <summary>
    /// Counts only the bubble images whose sprite is named "bubble_full".
    /// </summary>
    static int Bubbles(SKILL skill) { return Button(skill).arrImage_Bubble.Count(b => b.sprite.name == "bubble_full"); }

    static Floor Floor { get { return TestGame.Game.currentFloor; } }

    /// <summary>
    /// The last monster in the array serves as one out of the skill's reach: the attack skill test
    /// requires its HP unchanged.
    /// </summary>
    static CharacterController Last { get { return Floor.arrMonster[Floor.arrMonster.Length - 1]; } }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(11, 2)]
    public void DashesAndGuardsChargeBubblesUpToTheArmorAndShieldGrade(int gear, int bubbles)
    {
        using var game = Play(armor: gear, shield: gear);
        int grade = (int)InventoryManager.instance.equipedArmor.grade;
        // The dash button enables as many bubble slots as the armor's grade.
        Assert.Equal(grade, Button(SKILL.DASH).arrImage_Bubble.Count(b => b.enabled));
        Assert.False(Button(SKILL.DEFFENSE).obj_Lock.activeSelf);
        Assert.Contains("button_DashSkill cannot be clicked", game.Run("click button_DashSkill", "wait 0.3"));
        Assert.Equal(1f, Floor.timeFactor);

        DashAndGuard(game);
        Assert.Equal(0, Bubbles(SKILL.DASH));
        // Under the default tables, one dash and one guard each fill a fifth of the first gauge
        // and no bubble.
        Assert.Equal(0.2f, Button(SKILL.DASH).arrImage_Gage[0].fillAmount, 3);
        Assert.Equal(0.2f, Button(SKILL.DEFFENSE).arrImage_Gage[0].fillAmount, 3);
        // The defence skill button shows only once a bubble is full.
        Assert.DoesNotContain("button_DeffenseSkill", game.Run("screen"));

        // From here one dash or guard fills a bubble, so the grade's cap shows in two more.
        Quick();
        DashAndGuard(game);
        Assert.Equal(1, Bubbles(SKILL.DASH));
        Assert.Equal(1, Bubbles(SKILL.DEFFENSE));
        string screen = game.Run("screen");
        Assert.Contains("button_DashSkill", screen);
        Assert.Contains("button_DeffenseSkill", screen);
        Assert.DoesNotContain("button_AttackSkill", screen);

        DashAndGuard(game);
        // With one charge per bubble, gear 1 stops at 1 bubble and gear 11 at 2, even after more
        // rounds.
        Assert.Equal(bubbles, Bubbles(SKILL.DASH));
        Assert.Equal(bubbles, Bubbles(SKILL.DEFFENSE));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(ITEM_GRADE.UNIQUE, WEAPON_TYPE.SWORD, 20)]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.SPEAR, 30)]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.CLAW, 40)]
    [InlineData(ITEM_GRADE.NORMAL, WEAPON_TYPE.SWORD, 0)]
    public void HitsChargeTheAttackSkillByWeaponTypeAndGrade(ITEM_GRADE grade, WEAPON_TYPE type, int hitsPerBubble)
    {
        using var game = Play(weapon: Weapon(grade, type, 1));
        // A NORMAL weapon keeps the attack skill locked.
        Assert.Equal(grade == ITEM_GRADE.NORMAL, Button(SKILL.ATTACK).obj_Lock.activeSelf);
        game.Run("wait 1.3", "click button_Attack", "wait 0.4", "click button_Attack", "wait 0.4", "click button_Attack", "wait 0.4");
        // Three hits fill 3 / hitsPerBubble of the gauge: 0.15 for the unique sword, 0.1 for the
        // rare spear, 0.075 for the rare claw, and 0 when locked.
        Assert.Equal(hitsPerBubble == 0 ? 0f : 3f / hitsPerBubble, Button(SKILL.ATTACK).arrImage_Gage[0].fillAmount, 3);
        Assert.Contains("button_AttackSkill cannot be clicked", game.Run("click button_AttackSkill"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(WEAPON_TYPE.SWORD, 1, 2f)]
    [InlineData(WEAPON_TYPE.CLAW, 2, 4f * 2.5f)]
    public void DashSkillRushesAtTheTargetWithDamageByBubblesAndWeaponType(WEAPON_TYPE type, int bubbles, float factor)
    {
        using var game = Play(weapon: Weapon(ITEM_GRADE.RARE, type), armor: 8, quick: true);
        game.Run("click button_Dash", "wait 1.2");
        // Two bubbles need a second dash, with a guard between the two dashes.
        if (bubbles > 1) game.Run("down button_Deffense", "up button_Deffense", "wait 1", "click button_Dash", "wait 1.2");
        Assert.Equal(bubbles, Bubbles(SKILL.DASH));
        CharacterController target = Floor.GetTarget();
        float hp = target.currentHP;

        game.Run("click button_DashSkill", "wait 0.3");
        // The floor's time factor is 0 while the dash skill plays and returns to 1 afterwards.
        Assert.Equal(0f, Floor.timeFactor);
        Assert.Equal(0, Bubbles(SKILL.DASH));
        game.Run("wait 1");
        // A sword dash with 1 bubble takes 2 x finalDamage, and a claw dash with 2 bubbles takes 4
        // x 2.5 = 10 x.
        Assert.Equal(hp - TestGame.Player.finalDamage * factor, target.currentHP, 2);
        Assert.Equal(1f, Floor.timeFactor);
        Assert.False(TestGame.Player.isDashSkill);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(1, 3f)]
    [InlineData(3, 9f)]
    public void DefenceSkillHoldsTheShieldForItsTimeAndExplodesAtThreeBubbles(int bubbles, float time)
    {
        using var game = Play(shield: 11, quick: true);
        DashAndGuard(game, bubbles);
        Assert.Equal(bubbles, Bubbles(SKILL.DEFFENSE));
        PlayerController player = TestGame.Player;
        float hp = player.currentHP;

        game.Run("click button_DeffenseSkill", "wait 0.7");
        Assert.True(player.ts_Shield.gameObject.activeSelf);
        // The waits total 1.3 + time seconds, so the shield must still be up 0.4 seconds before
        // its time is over.
        game.Run($"wait {1f + time - 0.4f}");
        Assert.True(player.ts_Shield.gameObject.activeSelf);
        Assert.Equal(hp, player.currentHP);
        float held = Floor.GetTargetMonster().transform.position.x;
        // While held, the target stays more than 0.6 ahead of the player and the player loses no
        // HP.
        Assert.True(held > player.transform.position.x + 0.6f);

        game.Run("wait 1.3");
        // After 1.3 more seconds the shield is down. Only with 3 bubbles must the held monster be
        // pushed more than 0.1 further on.
        Assert.Equal(bubbles == 3, Floor.GetTargetMonster().transform.position.x > held + 0.1f);
        Assert.False(player.ts_Shield.gameObject.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(ITEM_GRADE.UNIQUE, WEAPON_TYPE.SWORD, 2, 1, 2, 1.5f, 12f)]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.SWORD, 3, 1, 1, 1.5f, 10f)]
    [InlineData(ITEM_GRADE.UNIQUE, WEAPON_TYPE.SPEAR, 2, 1, 2, 1f, 0.4f)]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.SPEAR, 3, 1, 1, 1.2f, 3f)]
    [InlineData(ITEM_GRADE.UNIQUE, WEAPON_TYPE.CLAW, 2, 1, 2, 1.5f, 24f)]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.CLAW, 3, 1, 1, 2f, 40f)]
    [InlineData(ITEM_GRADE.EPIC, WEAPON_TYPE.SPEAR, 0, 12, 2, 1f, 20f)]
    [InlineData(ITEM_GRADE.EPIC, WEAPON_TYPE.CLAW, 0, 18, 1, 1f, 5f)]
    public void AttackSkillCastsTheWeaponSkillPausingAndHurtingTheMonstersInRange(ITEM_GRADE grade, WEAPON_TYPE type, int skill, int level, int bubbles, float pause, float factor)
    {
        using var game = Play(weapon: Weapon(grade, type, skill, level), quick: true);
        game.Run("wait 1.3");
        // With Quick, each attack fills one bubble, so the loop makes exactly bubbles of them.
        for (int i = 0; i < bubbles; i++) game.Run("click button_Attack", "wait 0.4");
        Assert.Equal(bubbles, Bubbles(SKILL.ATTACK));
        CharacterController target = Floor.GetTarget();
        float hp = target.currentHP, far = Last.currentHP;

        game.Run("click button_AttackSkill", $"wait {0.5f + pause}");
        Assert.Equal(0f, Floor.timeFactor);
        // During the pause, every monster is either dead or paused.
        Assert.True(Floor.arrMonster.All(m => m.currentHP <= 0 || m.isPause));
        game.Run("wait 0.2");
        Assert.Equal(1f, Floor.timeFactor);
        // For example, the unique sword with skill 2 and 2 bubbles must take 12 x finalDamage from
        // the target, while the last monster is untouched.
        Assert.Equal(hp - TestGame.Player.finalDamage * factor, target.currentHP, 2);
        Assert.Equal(far, Last.currentHP);
        Assert.Equal(0, Bubbles(SKILL.ATTACK));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(ITEM_GRADE.RARE, WEAPON_TYPE.SWORD, 1, 1, 1)]
    [InlineData(ITEM_GRADE.UNIQUE, WEAPON_TYPE.SPEAR, 1, 2, 2)]
    [InlineData(ITEM_GRADE.EPIC, WEAPON_TYPE.SWORD, 0, 4, 3)]
    public void TheSpiritBuffsThePlayerForItsLifeByWeaponType(ITEM_GRADE grade, WEAPON_TYPE type, int skill, int hits, int bubbles)
    {
        // An epic weapon gets level 6, the top of tier 0; the others get level 1.
        using var game = Play(1, Weapon(grade, type, skill, grade == ITEM_GRADE.EPIC ? 6 : 1), quick: true);
        PlayerController player = TestGame.Player;
        float critical = player.critical, damage = player.finalDamage;
        game.Run("wait 1.3");
        for (int i = 0; i < hits; i++) game.Run("click button_Attack", "wait 0.4");
        Assert.Equal(bubbles, Bubbles(SKILL.ATTACK));

        game.Run("click button_AttackSkill", "wait 2");
        Assert.NotNull(player.incarnation);
        DataManager d = DataManager.instance;
        switch (type)
        {
            case WEAPON_TYPE.SWORD:
                // Buff tables are indexed by bubbles - 1. The damage buff is measured against the
                // weapon's 3 damage.
                Assert.Equal(3f * d.WEAPON_SKILL_BUFF_SWORD_DAMAGE[bubbles - 1], player.buffDamage, 3);
                Assert.Equal(critical + d.WEAPON_SKILL_BUFF_SWORD_CRITICAL[bubbles - 1], player.critical, 3);
                Assert.True(player.finalDamage > damage);
                break;
            case WEAPON_TYPE.SPEAR:
                Assert.Equal(3f * d.WEAPON_SKILL_BUFF_SPEAR_DAMAGE[bubbles - 1], player.buffDamage, 3);
                Assert.Equal(d.WEAPON_SKILL_BUFF_SPEAR_DISTANCE[bubbles - 1], player.attackRange);
                Assert.Equal(3, player.maxAttackCount);
                break;
            case WEAPON_TYPE.CLAW:
                Assert.Equal(d.WEAPON_SKILL_BUFF_CLAW_DAMAGE[bubbles - 1], player.claw2ndAttack);
                break;
        }

        // After 15 seconds the spirit is gone and every buff is back to its starting value, with
        // attackRange at 0.5.
        game.Run("wait 15");
        Assert.Null(player.incarnation);
        Assert.Equal(0f, player.buffDamage);
        Assert.Equal(0f, player.claw2ndAttack);
        Assert.Equal(critical, player.critical, 3);
        Assert.Equal(0.5f, player.attackRange);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(11, 11, WEAPON_TYPE.SWORD, 0.4f, 1f, 4, 3f, 0.002f, 0f)]
    [InlineData(5, 2, WEAPON_TYPE.SPEAR, 0f, 0.1f, 3, 1f, 0f, 0f)]
    [InlineData(1, 2, WEAPON_TYPE.SWORD, 0f, 0f, 3, 0f, 0f, 0.5f)]
    public void ShieldAndArmorPassivesApplyAtTheStartOfTheRun(int shield, int armor, WEAPON_TYPE type, float critical, float power, int hearts, float push, float perAttack, float skulls)
    {
        using var game = Play(weapon: Weapon(ITEM_GRADE.RARE, type), armor: armor, shield: shield);
        PlayerController player = TestGame.Player;
        // For example, shield 11 and armor 11 with a sword add 0.4 critical, give
        // damageUpByWeaponType 1 and show 4 hearts.
        Assert.Equal(InventoryManager.instance.equipedWeapon.critical + critical, player.critical, 4);
        Assert.Equal(power, player.damageUpByWeaponType);
        Assert.Equal(hearts, UIManager.instance.arrObj_Heart.Count(h => h.activeSelf));
        Assert.Equal(skulls, player.boxBonus);

        int attacks = 0;
        // The listener counts attacks so the per-attack bonus can be checked as perAttack times
        // that count.
        player.event_Attack.AddListener(() => attacks++);
        game.Run("wait 1.3", "click button_Attack", "wait 0.4");
        Assert.True(attacks > 0);
        Assert.Equal(perAttack * attacks, player.damageUpPerAttack, 4);
        CharacterController target = Floor.GetTarget();
        float hp = target.currentHP;
        game.Run("down button_Deffense", "up button_Deffense", "wait 0.1");
        // A guard press takes push x finalDamage from the target within 0.1 second: 3 x for the
        // first case, 1 x for the second and nothing for the third.
        Assert.Equal(hp - player.finalDamage * push, target.currentHP, 2);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(3, WEAPON_TYPE.SWORD, 1f)]
    [InlineData(3, WEAPON_TYPE.CLAW, 2.5f)]
    [InlineData(4, WEAPON_TYPE.SPEAR, 0.3f * 1.5f)]
    public void PetsFollowAndAttackOnTheirCoolTimeOnceTheMonstersAttack(int num, WEAPON_TYPE type, float factor)
    {
        using var game = Play(weapon: Weapon(ITEM_GRADE.NORMAL, type), pets: num.ToString(), wait: 1f);
        Pet pet = TestGame.Player.arrPet[num];
        Assert.True(pet.gameObject.activeSelf);
        // Pet num is active while pet 7 - num is not; pets 3 and 4 check each other.
        Assert.False(TestGame.Player.arrPet[7 - num].gameObject.activeSelf);
        float x = pet.transform.position.x;
        Assert.False(pet.isAttackEnable);
        game.Run("wait 1.5");
        Assert.True(pet.isAttackEnable);
        // For 1.5 seconds the pet cannot attack. Once it can, no monster has been hurt yet.
        Assert.All(Floor.arrMonster, m => Assert.Equal(m.hp, m.currentHP));

        game.Run("wait 2.5");
        Assert.True(pet.transform.position.x > x);
        // A pet hit takes at least 1 HP. A claw's pet 3 takes 2.5 x finalDamage, and a spear's pet
        // 4 takes 0.3 x 1.5 x.
        float damage = Math.Max(1f, TestGame.Player.finalDamage * factor);
        int hit = Floor.arrMonster.Count(m => Math.Abs(m.currentHP + damage - m.hp) < 0.01f);
        // Pet 3 must hit exactly one monster and pet 4 more than one, and every hurt monster must
        // have lost exactly that damage.
        Assert.Equal(num == 3, hit == 1);
        Assert.Equal(num == 4, hit > 1);
        Assert.Equal(hit, Floor.arrMonster.Count(m => m.currentHP < m.hp));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("", 3, false)]
    [InlineData("02", 4, true)]
    public void HeartPetAddsAHeartAndTheAutoPetRepeatsTheHeldAttack(string pets, int hearts, bool auto)
    {
        using var game = Play(pets: pets);
        // With pets "02", four hearts show instead of three, and pet 0 is active.
        Assert.Equal(hearts, UIManager.instance.arrObj_Heart.Count(h => h.activeSelf));
        Assert.Equal(auto, TestGame.Player.arrPet[0].gameObject.activeSelf);
        int attacks = 0;
        TestGame.Player.event_Attack.AddListener(() => attacks++);
        game.Run("wait 1.3", "down button_Attack", "wait 1.5", "up button_Attack");
        // Holding attack for 1.5 seconds yields more than two attacks only when pet 0 is active.
        Assert.Equal(auto, attacks > 2);
        Assert.Empty(Engine.Errors);
    }
}
