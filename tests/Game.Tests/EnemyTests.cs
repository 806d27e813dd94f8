/*
 * Plays floors, chests and tower bosses through the scene and checks spawn tables, enemy HP and
 * abilities, chest rewards, boss records and the boss package button. `New` builds a game with a
 * seed and optional preferences. Preferences are set after the tutorials are skipped, so a test
 * can override them. Most tests run two seconds to reach the menu, then change DataManager values
 * or the floors' named prefabs, then start a floor with `StartAt`. `Spam` and `BreakChest` play
 * the floor with the attack and dash buttons until their goal is met or their try limit runs out.
 * The assertions read the current floor, the UI, ObscuredPrefs and `Engine.Errors`.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// Named monsters, chest floors and the three tower bosses, played through the host's scene from
/// the debug start (a 1-based floor number; 111, 222 and 333 are the bosses' floors).
/// </summary>
public class EnemyTests
{
    /// <summary>
    /// The seed defaults to 1. The optional callback runs after the tutorial skip inside the game's
    /// setup callback, so its preferences apply to that run.
    /// </summary>
    static TestGame New(int seed = 1, Action<TestGame> prefs = null)
    {
        return new TestGame(seed, g =>
        {
            TestGame.SkipTutorials();
            prefs?.Invoke(g);
        });
    }

    static void StartAt(TestGame game, string floor)
    {
        // Types the floor number into the debug field and presses the debug start button.
        game.Run("type input_Floor " + floor, "click button_Debug_GameStart");
    }

    /// <summary> Gives every slot of the floors' named table the one prefab, so that kind spawns. </summary>
    static void OnlyNamed(string name)
    {
        // Walks every floor of the current tower. `First` throws if a floor has no prefab with
        // that name, and every slot of that floor's named table then holds that one prefab,
        // keeping the table's length.
        foreach (Floor floor in TestGame.Game.currentTower.arrFloor)
        {
            GameObject prefab = floor.arrPref_Named.First(p => p.name == name);
            floor.arrPref_Named = floor.arrPref_Named.Select(p => prefab).ToArray();
        }
    }

    /// <summary>
    /// Counts the named-enemy icons shown in the in-game UI.
    /// </summary>
    static int NamedIcons { get { return UIManager.instance.arrObj_InGameNamed.Count(a => a.gameObject.activeSelf); } }

    static Floor Current { get { return TestGame.Game.currentFloor; } }

    /// <summary> Attacks until the minions and, unless told not to, the named enemies are dead (a chest may stay). </summary>
    static void Spam(TestGame game, bool named = true)
    {
        // Attacks every 0.4 s, at most 80 times or 32 s. It goes on while the minion line isn't
        // clear or, when `named` is set, while any named enemy other than a chest still has HP.
        for (int i = 0; i < 80 && (!Current.IsClearMonsterLine() || named && Current.listNamed.Any(n => !(n is Chest) && n.currentHP > 0f)); i++)
            game.Run("click button_Attack", "wait 0.4");
    }

    /// <summary> Runs up to the floor's chest and hits it until it breaks. </summary>
    static void BreakChest(TestGame game)
    {
        // Two dashes bring the player to the chest, then up to five attacks stop as soon as its HP
        // reaches 0.
        game.Run("click button_Dash", "wait 0.5", "click button_Dash", "wait 0.5");
        for (int i = 0; i < 5 && Current.chest.currentHP > 0f; i++)
            game.Run("click button_Attack", "wait 0.4");
    }

    [Theory]
    [InlineData("1", 1, 18, 1, 1f, "Golem Priest Assassin", "")]
    [InlineData("41", 1, 18, 1, 97f, "Golem Priest Assassin", "")] // 1 + 40 * 2 * (1 + 2 * 0.1)
    [InlineData("131", 3, 54, 3, 528f, "Golem Priest Assassin Archer", "Archer")] // save floor: HP not raised
    [InlineData("232", 3, 36, 2, 3405f, "Golem Priest Assassin Bomber", "Bomber")] // middle floor: 1.5x
    public void NamedEnemiesJoinByFloorKindFromTheTowersTable(string floor, int seed, int minions, int named, float hp, string table, string towerOnly)
    {
        using var game = New(seed);
        game.Run("wait 2");
        StartAt(game, floor);
        game.Run("wait 2.5");
        Assert.Equal(minions, Current.arrMonster.Length);
        // Every minion must have the row's HP or twice it.
        Assert.All(Current.arrMonster, m => Assert.True(Math.Abs(m.hp - hp) < 0.01f || Math.Abs(m.hp - hp * 2) < 0.01f, m.hp.ToString()));
        Assert.Equal(named, NamedIcons);
        // A chest must be among the named exactly when more than one named icon shows.
        Assert.Equal(named > 1, Current.listNamed.Any(n => n is Chest));

        game.Run("wait 7");
        // Takes the kind from the name, for example "Named_Priest(Clone)" splits into "Named",
        // "Priest", "Clone)" and yields "Priest".
        string[] kinds = Current.listNamed.Where(n => !(n is Chest)).Select(n => n.name.Split('_', '(')[1]).ToArray();
        Assert.Equal(named, kinds.Length);
        Assert.All(kinds, k => Assert.Contains(k, table.Split(' ')));
        if (towerOnly != "")
            Assert.Contains(towerOnly, kinds);
        Assert.All(Current.listNamed, n => Assert.False(n.isPause));
        // The first named must have 15 times the row's HP if it is a Golem and 5 times otherwise,
        // for example 97 × 15 = 1455 on floor 41.
        Assert.Equal(hp * (kinds[0] == "Golem" ? 15 : 5), Current.listNamed[0].hp, 1);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PriestsOfASaveFloorEachCastAnotherPassiveOnTheMinions()
    {
        using var game = New(2); // a seed that rolls one passive twice
        game.Run("wait 2");
        OnlyNamed("Named_Priest");
        StartAt(game, "20");
        game.Run("wait 14");

        Named[] priests = Current.listNamed.OfType<Named>().ToArray();
        Assert.Equal(3, priests.Length);
        // `Single` requires each priest to hold exactly one passive. Sorted, the three passives
        // must be 1, 2 and 3, so no two priests share one.
        Assert.Equal(new[] { 1, 2, 3 }, priests.Select(p => (int)p.passive.Single()).OrderBy(p => p));
        Assert.All(priests, p => Assert.True(p.obj_SkillBuffIcon[0].activeSelf));
        Monster minion = (Monster)Current.arrMonster.First(m => m.currentHP > 0f);
        // A live minion carries all three buffs: move speed 1.2 × 1.5 = 1.8, current HP 1.5 times
        // its base and a push distance of 0.5.
        Assert.Equal(1.2f * 1.5f, minion.targetMoveSpeed, 3);
        Assert.Equal(minion.hp * 1.5f, minion.currentHP, 3);
        Assert.Equal(0.5f, minion.pushDistance);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ArchersShotPushesThePlayerBackUnharmed()
    {
        using var game = New();
        game.Run("wait 2");
        OnlyNamed("Named_Archer");
        StartAt(game, "1");
        game.Run("wait 3");
        // Clears the minions but leaves the archer alive, and the dash puts the player past x 0
        // within its reach.
        Spam(game, false);
        game.Run("click button_Dash", "wait 0.5");
        Assert.True(TestGame.Player.transform.position.x > 0f);

        game.Run("wait 8");
        // The shot must push the player back to x -2.3 without lowering HP from 3, and the archer
        // must still be alive.
        Assert.Equal(-2.3f, TestGame.Player.transform.position.x, 2);
        Assert.Equal(3f, TestGame.Player.currentHP);
        Assert.True(Current.listNamed[0].currentHP > 0f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void BombersBlastOnContactHurtsAndPushesThePlayer()
    {
        using var game = New();
        game.Run("wait 2");
        OnlyNamed("Named_Bomber");
        StartAt(game, "20");
        // The minions press the player to the wall and stop; the bomber due after 6 s walks in.
        game.Run("wait 9");
        // Position and HP are read just before the bomber arrives. The blast must then take
        // exactly one HP and push the player more than 0.04 to the right.
        float hp = TestGame.Player.currentHP, x = TestGame.Player.transform.position.x;

        game.Run("wait 9");
        Assert.Equal(hp - 1f, TestGame.Player.currentHP);
        Assert.True(TestGame.Player.transform.position.x > x + 0.04f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABomberKilledWhileItsBombIsArmedWalksInAgainWhenSetUpAgain()
    {
        using var game = New();
        game.Run("wait 2");
        OnlyNamed("Named_Bomber");
        StartAt(game, "20");
        Named_Sturner bomber = null;
        // Polls every 0.05 s, up to 400 times or 20 s, for a bomber whose bomb effect is showing.
        for (int i = 0; i < 400 && bomber == null; i++)
        {
            game.Run("wait 0.05");
            bomber = Current.listNamed.OfType<Named_Sturner>().FirstOrDefault(b => b.obj_Bomb_Effect.activeSelf);
        }
        // The blast shows half a second before it lands: the bomb is still armed.
        bomber.HitDamage(HIT.NORMAL, bomber.currentHP);
        bomber.transform.localPosition = new Vector3(4f, 0f, 0f); // where the floor puts a named
        // Restarting the killed bomber must set it moving again within 0.1 s of SetAttack.
        bomber.Initialize();
        bomber.SetAttack();
        game.Run("wait 0.1");
        Assert.True(bomber.isMoving);
    }

    [Theory]
    [InlineData("10", "Named_Priest", 0, 100001)] // middle floor: named and chest
    [InlineData("1", "Named_Assassin", 2, 100000)] // the third floor of a run may be a chest floor
    public void AChestFloorsChestGivesItsChestWhenKilled(string floor, string named, int climbs, int chest)
    {
        // Equips shield 1 before the game starts, so the skull collector read below is the one in
        // use.
        using var game = New(1, g => TestGame.Pref("EquipedShieldNum", 1));
        game.Run("wait 2");
        // One HP for all of tower 1, and a skull collector that makes every regular floor a chest floor.
        DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[0] = 0f;
        InventoryManager.instance.arrShieldPassiveSkillData[1].GetComponent<ShieldSkill_SkullCollector>().skullBonus = 0.7f;
        OnlyNamed(named);
        StartAt(game, floor);
        game.Run("wait 3");
        // Each climb checks the floor isn't yet a chest floor. It clears the floor, taps and waits
        // for the next one to be set up.
        for (int i = 0; i < climbs; i++)
        {
            Assert.False(Current.isChestFloor);
            Spam(game);
            game.Run("wait 1.5", "tap", "wait 5");
        }
        Assert.Equal(climbs > 0, Current.isChestFloor);
        // A chest floor shows no named icons, while the middle-floor row shows two, the named and
        // its chest.
        Assert.Equal(climbs > 0 ? 0 : 2, NamedIcons);
        Spam(game);
        BreakChest(game);

        // Breaking the chest stores its number followed by "|" in the Chest pref and adds one
        // chest to the result list and the in-game counter.
        Assert.Equal(chest + "|", ObscuredPrefs.GetString("Chest", ""));
        Assert.Equal(new[] { chest }, UIManager.instance.listResultChestNum);
        Assert.Contains("text_InGameChestCount: 1", game.Screen());
        Assert.Equal(0, NamedIcons);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EveryFloorThatTheTowerHoldsCanHaveItsChestAtOnce()
    {
        using var game = New(1, g => TestGame.Pref("EquipedShieldNum", 1));
        game.Run("wait 2");
        DataManager.instance.ENEMY_GROW_HP_BY_FLOOR[0] = 0f;
        InventoryManager.instance.arrShieldPassiveSkillData[1].GetComponent<ShieldSkill_SkullCollector>().skullBonus = 0.7f;
        StartAt(game, "1");
        game.Run("wait 3");
        // From the third floor on every floor is a chest floor; a new floor is set up before the
        // one two below gives its chest back.
        for (int i = 0; i < 4; i++)
        {
            Spam(game);
            // Floors without a chest are only cleared.
            if (Current.chest != null) BreakChest(game);
            game.Run("wait 1.5", "tap", "wait 5");
        }
        // After four floors, three of the tower's floors must hold an active chest at the same
        // time.
        Assert.Equal(3, TestGame.Game.currentTower.arrFloor.Count(f => f.chest != null && f.chest.gameObject.activeSelf));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("111", typeof(Boss), 0, 100003, 0, false, 1, true)]
    [InlineData("333", typeof(Boss_T3), 2, 100005, 2, false, 3, true)]
    [InlineData("111", typeof(Boss), 0, 100003, 2, true, 2, false)] // an earlier boss again
    public void KillingATowersBossStoresItsTimesGivesItsChestAndOpensTheNextTower(string floor, Type type, int num, int chest, int lastTower, bool killedBefore, int lastTowerAfter, bool package)
    {
        using var game = New(1, g =>
        {
            // The last-tower pref and whether this boss was killed before are set before the game
            // starts.
            TestGame.Pref("LastTowerCount", lastTower);
            ObscuredPrefs.SetBool("FirstKillBoss" + num, killedBefore);
        });
        game.Run("wait 2");
        // Shrinks the boss HP factor so the one attack after the dashes kills the boss.
        DataManager.instance.BOSS_HP_FACTOR[2] = 0.0001f;
        StartAt(game, floor);
        game.Run("wait 3");
        // `Single` requires the boss to be the floor's only named enemy.
        CharacterController boss = Current.listNamed.Single();
        Assert.Equal(type, boss.GetType());
        Assert.True(UIManager.instance.obj_BossHP.activeSelf);

        game.Run("click button_Dash", "wait 0.5", "click button_Dash", "wait 0.5", "click button_Attack", "wait 0.5");
        Assert.Equal(0f, boss.currentHP);
        Assert.NotEqual("", ObscuredPrefs.GetString("BossKilledTime" + num, ""));
        // The package time is stored only on a first kill. The rows show the kill opening tower
        // num + 1: 0 becomes 1 and 2 becomes 3, while a stored 2 stays 2 when boss 0 is killed
        // again.
        Assert.Equal(package, ObscuredPrefs.GetString("BossPackageTime" + num, "") != "");
        Assert.True(ObscuredPrefs.GetBool("FirstKillBoss" + num));
        Assert.Equal(lastTowerAfter, ObscuredPrefs.GetInt("LastTowerCount", 0));
        Assert.Equal(chest + "|", ObscuredPrefs.GetString("Chest", ""));

        // The result screen must say COMPLETE with one chest in its grid. After OK, the boss
        // package button shows only when a package time was stored.
        string screen = game.Run("wait 3", "tap", "wait 4", "screen");
        Assert.Contains("text_ResultTitle: COMPLETE", screen);
        Assert.Equal(1, TestGame.Find("ResultChestGrid").transform.childCount);
        screen = game.Run("click button_ResultOK", "wait 3", "screen");
        Assert.Equal(package, screen.Contains("button_BossPackage" + num));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheBossAttacksAndWhenTimeRunsOutFinishesThePlayer()
    {
        using var game = New();
        game.Run("wait 2");
        // Limits the fight to 12 s. No countdown shows in the first 3 s.
        DataManager.instance.BOSS_TIME = 12f;
        StartAt(game, "222");
        Assert.DoesNotContain("text_BossCountDown", game.Run("wait 3", "screen"));
        Boss_T3 boss = (Boss_T3)Current.listNamed.Single();
        Assert.Equal(513000f, boss.hp); // (300 + 110 * 12 * 1.5) * 225
        game.Run("click button_Dash", "wait 0.5", "click button_Dash", "wait 0.5");
        // The dashes bring the player close enough for the rider's swing.
        Assert.True(TestGame.Player.transform.position.x > 1f);

        // Its rider's swing hits and pushes a player who stands close.
        string screen = game.Run("wait 3", "screen");
        // The swing costs one HP and pushes the player back to x -2.3, and the countdown is now on
        // screen.
        Assert.Equal(2f, TestGame.Player.currentHP);
        Assert.Equal(-2.3f, TestGame.Player.transform.position.x, 2);
        Assert.Contains("text_BossCountDown: ", screen);

        // The last five seconds flash the countdown.
        game.Run("wait 5");
        // Five more seconds in, the flash coroutine is running. Two later the boss's red eye line
        // shows, and within 8 more the run ends with YOU DIED.
        Assert.NotNull(UIManager.instance.iEnumeratorBossCountDownFlashEffect);
        game.Run("wait 2");
        Assert.True(boss.obj_EyeRedLine.activeSelf);
        Assert.Contains("text_ResultTitle: YOU DIED", game.Run("wait 8", "screen"));
        // The boss ends with full HP, since the player never hit it.
        Assert.Equal(boss.hp, boss.currentHP);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(23, false, true)]
    [InlineData(25, false, false)] // its 24 hours are over
    [InlineData(1, true, false)] // bought
    public void TheBossPackageButtonShowsForADayAfterTheFirstKill(int hoursAgo, bool bought, bool shown)
    {
        using var game = New(1, g =>
        {
            // The package time is stored the given number of hours ago. The button must show at 23
            // hours, not at 25, and not once the package is bought.
            ObscuredPrefs.SetString("BossPackageTime1", DateTime.Now.AddHours(-hoursAgo).ToString());
            ObscuredPrefs.SetBool("BossPackageBuyed1", bought);
        });
        Assert.Equal(shown, game.Run("wait 2", "screen").Contains("button_BossPackage1"));
        Assert.Empty(Engine.Errors);
    }
}
