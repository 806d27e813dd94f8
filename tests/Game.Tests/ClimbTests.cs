/*
 * Plays whole climbs through TestGame as a player would. Each test builds a fresh game with
 * NewGame, with tutorials skipped and prefs seeded before the start, then feeds it script lines
 * ("wait", "click", "down"/"up", "type", "tap", "screen") and searches the text those return for
 * element names and "name: text" pairs. The static helpers read live state (UIManager.instance,
 * the current floor, the player) between Run calls, so they only make sense once a game exists.
 * Climb, WaitUntil, ClearFloor and Die build longer moves from small game-time waits and assert
 * that their goal was reached. Most tests end by asserting Engine.Errors is empty, so any error
 * logged along the way fails them.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary> A climb as a player runs it: the world map, battle, floor clear, death, continue, pause, auto. </summary>
public class ClimbTests
{
    static UIManager Ui { get { return UIManager.instance; } }
    static PlayerController Player { get { return TestGame.Player; } }
    static Floor Floor { get { return TestGame.Game.currentFloor; } }
    /// <summary>
    /// Uses GetTargetMonster, while Gap below uses GetTarget, so the two can name different
    /// characters.
    /// </summary>
    static CharacterController Nearest { get { return Floor.GetTargetMonster(); } }
    static float X(Component c) { return c.transform.position.x; }
    /// <summary> From the player to the nearest enemy of the floor (0 with none left). </summary>
    static float Gap { get { CharacterController t = Floor.GetTarget(); return t == null ? 0f : X(t) - X(Player); } }
    /// <summary>
    /// Only objects active in the hierarchy count, so a hidden heart or icon drops out of the count
    /// even if it still exists; every clone whose name starts with the prefix is counted.
    /// </summary>
    static int Shown(string prefix) { return Engine.Objects.Count(g => g.name.StartsWith(prefix) && g.activeInHierarchy); }
    static int Skulls { get { return ObscuredPrefs.GetInt("Skull", 0); } }

    /// <summary> A player past both tutorials, with the prefs set before the start. </summary>
    static TestGame NewGame(Action prefs = null)
    {
        // prefs runs after SkipTutorials, so for any key both write, the caller's value wins.
        return new TestGame(1, g =>
        {
            TestGame.SkipTutorials();
            prefs?.Invoke();
        });
    }

    /// <summary> World map, tower, floor button; returns once the turn has started. </summary>
    static void Climb(TestGame game, int tower = 0, int floor = 0)
    {
        // The fixed waits give each screen time to open before the next click. With tower 1 and
        // floor 2, the clicks are button_Tower1 and then button_Floor2.
        game.Run("wait 2", "click button_Main_World", "wait 0.5", "click button_Tower" + tower, "wait 0.5", "click button_Floor" + floor, "wait 3");
    }

    static void WaitUntil(TestGame game, Func<bool> done, float seconds = 20f)
    {
        // done() is checked before the first step, so nothing waits if it already holds. Time
        // counts only the requested waits: the default 20 s is at most 400 steps of 0.05 s. The
        // assert after the loop makes a timeout fail.
        for (float t = 0f; t < seconds && !done(); t += 0.05f)
            game.Run("wait 0.05");
        Assert.True(done());
    }

    /// <summary> Guards after a wall bump, else dashes at a far line or attacks, until GO shows. </summary>
    static void ClearFloor(TestGame game)
    {
        // At most 600 rounds of 0.2 s. The loop also stops when the player dies, and the assert
        // below then fails, since GO never showed.
        for (int i = 0; i < 600 && !Ui.obj_GO.activeSelf && Player.currentHP > 0; i++)
        {
            game.Run("wait 0.2");
            // An attack button that is shut while the guard is open is the state after a wall
            // bump, where only the guard restarts the turn. Otherwise a gap over 1.2 units dashes
            // and a nearer line is attacked.
            if (!Ui.button_Attack.interactable && Ui.button_Deffense.interactable)
                game.Run("down button_Deffense", "up button_Deffense");
            else
                game.Run(Gap > 1.2f ? "click button_Dash" : "click button_Attack");
        }
        Assert.True(Ui.obj_GO.activeSelf);
    }

    /// <summary> Lets the line push the player into the wall, guarding only to restart the turn. </summary>
    static void Die(TestGame game)
    {
        // Never attacks, so only the line's pushes can take the hearts. It gives up after 200
        // half-second waits, and the assert then fails unless HP is exactly 0.
        for (int i = 0; i < 200 && Player.currentHP > 0; i++)
        {
            game.Run("wait 0.5");
            if (!Ui.button_Attack.interactable && Ui.button_Deffense.interactable)
                game.Run("down button_Deffense", "up button_Deffense");
        }
        Assert.Equal(0f, Player.currentHP);
    }

    /// <summary>
    /// Row 1: a fresh save opens only tower 0 and floor button 0, and floor button 1 is shut. Row
    /// 2: a save at tower 4, floor 151 with tower 1's boss killed five minutes ago.
    /// </summary>
    [Theory]
    [InlineData(0, 0, 0, 0, 1, false)]
    [InlineData(4, 151, 1, 2, 3, true)]
    public void WorldMapOpensTowersAndFloorsBySaveAndAFloorButtonStartsThere(int lastTower, int lastFloor, int tower, int floor, int shutFloor, bool bossAway)
    {
        using var game = NewGame(() =>
        {
            TestGame.Pref("LastTowerCount", lastTower);
            TestGame.Pref("LastFloorCount", lastFloor);
            if (bossAway) ObscuredPrefs.SetString("BossKilledTime" + tower, DateTime.Now.AddMinutes(-5).ToString());
        });
        game.Run("wait 2", "click button_Main_World", "wait 0.5");
        // Towers open up to the saved one but never past index 2. With lastTower 4, towers 0 to 2
        // open and 3 and 4 stay shut.
        for (int i = 0; i < 5; i++)
            Assert.Equal(i <= lastTower && i < 3, TestGame.Find<Button>("button_Tower" + i).interactable);

        // The shut floor is clicked first so the refusal shows in the same screen dump as the
        // chosen floor.
        string picked = game.Run("click button_Tower" + tower, "wait 0.5", "click button_Floor" + shutFloor, "click button_Floor" + floor, "wait 0.5", "screen");
        Assert.Contains("button_Floor" + shutFloor + " cannot be clicked", picked);
        if (bossAway)
        {
            // The boss is on cooldown: the floor button asks first and starts only on yes.
            Assert.Contains("text_Popup: " + JsonManager.instance.GetLanguageText("BOSS_RESPAWN"), picked);
            Assert.DoesNotContain("panel_InGame", picked);
            game.Run("click button_PopupYes");
        }
        string screen = game.Run("wait 3", "screen");
        // Checks both counts at once. Tower 1 with floor button 2 must give towerCount × 111 +
        // floorCount = 151, which fits towerCount 1 and floorCount 40.
        Assert.Equal(111 * tower + 20 * floor, 111 * TestGame.Game.towerCount + TestGame.Game.floorCount);
        // Floor button n starts at the one-based floor 20n + 1, so button 2 shows "41F".
        Assert.Contains(string.Format("text_InGameFloorCount: {0}F", 20 * floor + 1), screen);
        Assert.Equal(!bossAway, TestGame.Game.isBossEnable);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnotherCoolingTowerKeepsItsOwnCountdownWhenTheFirstOneRunsOut()
    {
        using var game = NewGame(() =>
        {
            TestGame.Pref("LastTowerCount", 1);
            // Dated two seconds short of thirty minutes ago, so the real three-second sleep below
            // carries it past the thirty-minute mark.
            ObscuredPrefs.SetString("BossKilledTime0", DateTime.Now.AddMinutes(-30).AddSeconds(2).ToString());
            ObscuredPrefs.SetString("BossKilledTime1", DateTime.Now.AddMinutes(-5).ToString());
        });
        game.Run("wait 2", "click button_Main_World", "wait 0.5", "click button_Tower0", "wait 0.5", "click button_Tower1", "wait 0.5");
        // A real sleep is needed because the countdown reads DateTime.Now, which game-time waits
        // do not move.
        System.Threading.Thread.Sleep(3000); // tower 0's boss is back meanwhile (the countdown reads the clock)
        string screen = game.Run("wait 1.5", "click button_Floor0", "screen");
        // The countdown and the popup both belong to tower 1, whose kill is only five minutes old,
        // not to tower 0, which has run out.
        Assert.Contains("text_CooltimeCount: 2", screen);
        Assert.Contains("text_Popup: " + JsonManager.instance.GetLanguageText("BOSS_RESPAWN"), screen);
        Assert.False(TestGame.Game.isBossEnable);
    }

    /// <summary>
    /// Row 1 is the default weapon: 3 damage, no critical. Row 2 is a saved weapon that must hit
    /// for 30 and always critically.
    /// </summary>
    [Theory]
    [InlineData(null, 3f, false)]
    [InlineData("0/0/2/0/0/0/CLAW_NAME_NORMAL_T0/1/30/30/30/1/1/1/0/0/0|", 30f, true)]
    public void AttackHitsTheNearestMonsterInRangeWithTheWeaponsDamageAndCritical(string weapon, float damage, bool critical)
    {
        // A save of 20 opens floor button 1, so Climb starts at floor 21, whose minions have 45
        // HP.
        using var game = NewGame(() => { TestGame.Pref("LastFloorCount", 20); if (weapon != null) ObscuredPrefs.SetString("WeaponSaveData", weapon); });
        Climb(game, 0, 1);
        Assert.Equal(45f, Floor.monsterHP);

        // A swing with nothing in range hits nobody.
        game.Run("click button_Attack", "wait 0.3");
        Assert.All(Floor.arrMonster, m => Assert.Equal(m.hp, m.currentHP));

        // Waits until the nearest monster has walked within 1.1 units, which the test takes as
        // inside attack range.
        WaitUntil(game, () => X(Nearest) - X(Player) < 1.1f);
        CharacterController target = Nearest;
        game.Run("click button_Attack", "wait 0.7");
        // Weapon damage is scaled by devilPower and doubled on a critical. For example, 30 × (1 +
        // 0.5) × 2 = 90. It is compared to three decimals.
        float hit = damage * (1f + InventoryManager.instance.devilPower) * (critical ? 2f : 1f);
        Assert.Equal(target.hp - hit, target.currentHP, 3);
        // Exactly one monster may be hurt, so the swing does not spread to the rest of the line.
        Assert.Single(Floor.arrMonster, m => m.currentHP < m.hp);
        // The kill counter of the HUD loses the killed minion's icon.
        Assert.Equal(critical ? 17 : 18, Shown("MinionIcon"));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GuardPushesANearLineBackElseStaysUpAndBlocksANormalHit(bool near)
    {
        using var game = NewGame();
        Climb(game);
        // The near row waits until the line is within 0.9 units. The far row guards at once while
        // the line is still away.
        if (near) WaitUntil(game, () => Gap < 0.9f);
        CharacterController first = Nearest;
        float x = X(first);

        game.Run("down button_Deffense", "wait 0.7");
        // The first monster must move right (pushed back) only in the near row.
        Assert.Equal(near, X(first) > x);
        Player.HitDamage(HIT.NORMAL, 1f);
        game.Run("up button_Deffense");
        // From 3 hearts, the far row must keep all 3 after the normal hit, and the near row must
        // end with 2.
        Assert.Equal(near ? 2f : 3f, Player.currentHP);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DashRunsAtTheLineOnlyWhenItIsAhead(bool touching)
    {
        using var game = NewGame();
        Climb(game);
        // The touching row waits until the line is within 0.7 units, where a dash must be refused.
        if (touching) WaitUntil(game, () => Gap < 0.7f);
        float x = X(Player);
        game.Run("click button_Dash", "wait 0.3");
        // A dash cools its button down for half a second; a refused one leaves it as it was.
        Assert.Equal(touching, Ui.button_Dash.interactable);
        // A refused dash may drift by under 0.05 units; a real one must cover more than 1.5 units
        // in 0.3 s.
        if (touching) Assert.True(X(Player) < x + 0.05f);
        else Assert.True(X(Player) > x + 1.5f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWallBumpCostsOneHeartStopsTheLineAndLeavesTheGuardToGoOn()
    {
        using var game = NewGame();
        Climb(game);
        // The first heart lost marks the bump. The extra 1.1 s lets the bump play out before it is
        // checked.
        WaitUntil(game, () => Player.currentHP < 3f);
        game.Run("wait 1.1");
        Assert.Equal(2f, Player.currentHP);
        Assert.Equal(2, Shown("Heart"));
        Assert.False(Ui.button_Attack.interactable);
        float x = X(Nearest);
        game.Run("wait 1");
        // Equal to three decimals after a full second means the line has stopped while the turn
        // waits for the guard.
        Assert.Equal(x, X(Nearest), 3);

        // The guard takes the turn up again: the line is pushed back and attacking is open.
        game.Run("down button_Deffense", "up button_Deffense", "wait 0.75");
        Assert.True(X(Nearest) > x + 0.5f);
        Assert.True(Ui.button_Attack.interactable);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGuardSnapOntoAMinionOnTheStartLineLeavesTheMinionInFront()
    {
        using var game = NewGame();
        Climb(game);
        // The player stands behind the start line with its front minion on the line: the guard
        // snaps the player onto the line, past the minion's middle.
        CharacterController first = Nearest;
        // The player at −2.8 is left of the minion at −2.45. After the guard and one 0.05 s step,
        // the minion must still be to the right of the player.
        Player.transform.position = new Vector3(-2.8f, Player.transform.position.y, Player.transform.position.z);
        first.transform.position = new Vector3(-2.45f, first.transform.position.y, first.transform.position.z);
        game.Run("down button_Deffense", "up button_Deffense", "wait 0.05");
        Assert.True(X(first) > X(Player));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMinionTakenAgainAfterAPausedWalkStaysOnItsSpot()
    {
        using var game = NewGame();
        Climb(game);
        // A minion of the floor above, paused mid-walk (as a skill or the pause menu does), is set
        // up again as the floor does with a pooled one: the walk it resumes dies away.
        CharacterController minion = TestGame.Game.currentTower.arrFloor[1].arrMonster[0];
        // A leftward walk of 0.65 units a second, frozen by Pause, which Initialize must not let
        // resume at full speed.
        minion.rb.velocity = new Vector2(-0.65f, 0f);
        minion.Pause();
        minion.Initialize();
        float x = X(minion);
        game.Run("wait 3");
        // Over 3 s the minion may drift left by up to 0.5 units but never to the right.
        Assert.InRange(X(minion), x - 0.5f, x);
    }

    [Fact]
    public void AMinionPutAwayMidAttackAttacksAgainWhenTakenAgain()
    {
        using var game = NewGame();
        Climb(game);
        // The pool switches a walking minion off and hands it out again, as the floors do.
        CharacterController minion = Nearest;
        // A precondition: the minion must be walking when it is switched off, so the re-enable
        // happens mid-move.
        Assert.True(minion.isMoving);
        minion.gameObject.SetActive(false);
        minion.gameObject.SetActive(true);
        minion.Initialize();
        float x = X(minion);
        minion.SetAttack();
        game.Run("wait 0.3");
        Assert.True(minion.isMoving);
        // After SetAttack on the re-issued minion, it must be moving again and left of where it
        // stood 0.3 s earlier.
        Assert.True(X(minion) < x);
    }

    [Fact]
    public void AGameStartAfterDeathRevivesThePlayerWithItsCollider()
    {
        using var game = NewGame();
        Climb(game);
        float gravity = Player.rb.gravityScale;
        // A MISS hit for 3 empties all three hearts at once. The 2.5 s wait lets the death play
        // out, which turns the collider off.
        Player.HitDamage(HIT.MISS, 3f);
        game.Run("wait 2.5");
        Assert.False(Player.GetComponent<Collider2D>().enabled);

        TestGame.Game.GameStart(); // the game-start event: Initialize revives the player
        Assert.Equal(3f, Player.currentHP);
        Assert.True(Player.GetComponent<Collider2D>().enabled);
        // The gravity scale saved before death must be back as well as the collider and the
        // hearts.
        Assert.Equal(gravity, Player.rb.gravityScale);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TheBarrierSendsAPlayerAheadOfTheStartLineBack(bool ahead)
    {
        using var game = NewGame();
        Climb(game);
        // The ahead row dashes past the start line first, and the other row stays where Climb left
        // it.
        if (ahead) game.Run("click button_Dash", "wait 0.3");
        float x = X(Player);
        Collider2D barrier = Floor.ts_Barrier.GetComponent<Collider2D>();

        Floor.MoveBarrier(); // as the floor's timer does every 8 to 15 seconds
        // Waits at most 3 s for the barrier's collider to switch off, then 0.3 s for the push to
        // settle.
        WaitUntil(game, () => !barrier.enabled, 3f);
        game.Run("wait 0.3");
        // Compared to one decimal, the player must end near −2.3. The row that stayed back must
        // not move at all (three decimals).
        if (ahead) Assert.Equal(-2.3f, X(Player), 1);
        else Assert.Equal(x, X(Player), 3);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(45, true)]
    public void AClearedFloorPaysItsSkullsSavesTheNextFloorAndIsReportedOnce(int saved, bool reported)
    {
        using var game = NewGame(() =>
        {
            TestGame.Pref("LastFloorCount", saved);
            if (reported) ObscuredPrefs.SetBool("SendFloorClear1_001", true);
        });
        Climb(game);
        ClearFloor(game);
        // Only Monster instances among the line and the named monsters carry skulls. Their sum is
        // what the clear must pay, both into the save and into the run's result count.
        int skulls = Floor.arrMonster.Concat(Floor.listNamed).OfType<Monster>().Sum(m => m.skullCount);

        string next = game.Run("screen", "tap", "wait 5", "screen");
        Assert.Contains("text_GO: GO", next);
        Assert.Contains("text_InGameFloorCount: 2F", next);
        Assert.Equal(1, TestGame.Game.floorCount);
        Assert.Equal(skulls, Skulls);
        Assert.Equal(skulls, Ui.resultSkullCount);
        // The save only rises. From 0 it becomes 1 (the next floor), but a saved 45 stays 45.
        Assert.Equal(Math.Max(saved, 1), ObscuredPrefs.GetInt("LastFloorCount", 0));
        // The clear event is logged once, unless its flag was already set. Either way the flag is
        // set afterwards.
        Assert.Equal(reported ? 0 : 1, Regex.Matches(next, "LogEvent Game _Stage _Clear1_001").Count);
        Assert.True(ObscuredPrefs.GetBool("SendFloorClear1_001", false));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachNextFloorIsSetUpOneFloorAboveTheLast()
    {
        using var game = NewGame();
        Climb(game);
        float y = Floor.transform.position.y;
        for (int i = 1; i <= 7; i++)
        {
            // Each step sets up the next floor and waits 3.1 s for it. After step i the floor must
            // sit 3.84 × i above the first, for example 26.88 after the seventh.
            Assert.True(TestGame.Game.NextFloor());
            game.Run("wait 3.1");
            Assert.Equal(y + 3.84f * i, Floor.transform.position.y, 2);
            Assert.All(Floor.arrMonster, m => Assert.True(m.gameObject.activeInHierarchy && m.currentHP > 0f));
            // Tower 1's minions have 1 + 2 HP a floor (floors 5 and up come from the reused ring).
            Assert.Equal(1f + 2f * i, Floor.monsterHP);
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DeathShowsTheRunsSkullsAndChestsAndOkOrTheVideoGoesBackToMain(bool video)
    {
        // A one-hit weapon clears floor 10 (a middle floor with its chest); floor 11 is lost.
        using var game = NewGame(() => ObscuredPrefs.SetString("WeaponSaveData", "0/0/2/0/0/0/CLAW_NAME_NORMAL_T0/1/1000/1000/1000/0/0/0/0/0/0|"));
        game.Run("wait 2");
        // input_Floor is one-based, so typing 10 starts at floorCount 9 (see the debug test
        // below).
        game.Run("type input_Floor 10", "click button_Debug_GameStart", "wait 3");
        ClearFloor(game);
        game.Run("tap", "wait 5");
        // The skulls of the cleared floor, taken before dying, are the run's total that the result
        // screen must multiply.
        int run = Ui.resultSkullCount;
        Assert.True(run > 0);
        RestoreManager boot = RestoreManager.instance;
        // These references are kept to check after returning to the menu that the game manager was
        // replaced while the restore manager survived.
        GameManager main = TestGame.Game;

        Die(game);
        // The ragdoll's clip event screams, lower than the other sounds.
        game.Run("wait 0.05");
        Assert.Equal("sound_effect_ending_male_scream", SoundManager.instance.source_Effect.clip.name);
        Assert.Equal(0.5f, SoundManager.instance.source_Effect.pitch);
        string result = game.Run("wait 6", "screen");
        float x = X(Player);
        game.Run("click button_Dash", "wait 0.5");
        Assert.Equal(x, X(Player), 3); // no dash once dead
        Assert.Contains("text_ResultTitle: YOU DIED", result);
        // The factor is read from the screen as one digit. With a run of 12 and a factor of 3, the
        // product line must read 36.
        int factor = int.Parse(Regex.Match(result, @"text_ResultSkullFactor: x(\d)").Groups[1].Value);
        Assert.Contains("text_ResultSkullFactorResult: " + run * factor, result);
        Assert.Equal(1, TestGame.Find("ResultChestGrid").transform.childCount);

        int before = Skulls;
        string menu = game.Run(video ? "click button_ResultAD" : "click button_ResultOK", "wait 2", "screen");
        Assert.Contains("panel_Menu", menu);
        // Only the video button pays the multiplied run on top of the skulls already saved, and OK
        // adds nothing.
        Assert.Equal(before + (video ? run * factor : 0), Skulls);
        Assert.NotSame(main, TestGame.Game);
        Assert.Same(boot, RestoreManager.instance);
        // Checked with == as well as Assert.Same, so the same object must also not compare equal
        // to null.
        Assert.False(boot == null);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0, 0, 0)]
    [InlineData(45, 0, 40)]
    [InlineData(250, 2, 20)]
    public void ContinueResumesAtTheStartOfTheSavedTwentyFloorBlock(int saved, int tower, int floor)
    {
        using var game = NewGame(() => TestGame.Pref("LastFloorCount", saved));
        string screen = game.Run("wait 2", "click button_Main_Continue", "wait 3", "screen");
        if (saved == 0)
        {
            Assert.Contains("button_Main_Continue cannot be clicked", screen);
            Assert.DoesNotContain("panel_InGame", screen);
            return;
        }
        Assert.Equal(tower, TestGame.Game.towerCount);
        Assert.Equal(floor, TestGame.Game.floorCount);
        Assert.Contains(string.Format("text_InGameFloorCount: {0}F", floor + 1), screen);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PauseFreezesTheClimbUntilResumeOrExitTower(bool exit)
    {
        using var game = NewGame();
        Climb(game);
        CharacterController first = Nearest;
        float x = X(first);
        string paused = game.Run("click button_Pause", "wait 1", "screen");
        Assert.Contains("panel_Option", paused);
        // Time.timeScale 0 stops the line, so the first monster must stay exactly where it was.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(x, X(first));

        string after = game.Run(exit ? "click button_ExitTower" : "click button_Resume", "wait 2", "screen");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("panel_Option", after);
        Assert.Equal(exit, after.Contains("panel_Menu"));
        Assert.Equal(!exit, after.Contains("panel_InGame"));
        // After resume, the line must have walked left again. Exit leaves the menu instead, with
        // the time scale restored in both rows.
        if (!exit) Assert.True(X(first) < x);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(0, null)]
    [InlineData(1, "09:5")]
    [InlineData(2, "19:5")]
    public void AutoAddsTenMinutesAClickAndKeepsAHeldAttackGoing(int clicks, string left)
    {
        using var game = NewGame();
        Climb(game);
        for (int i = 0; i < clicks; i++) game.Run("click button_Auto");
        string screen = game.Run("wait 0.5", "screen");
        Assert.Equal(clicks > 0, screen.Contains("text_Auto: " + left));
        // The saved end time must lie more than 10 × clicks − 1 minutes ahead, so each click adds
        // about ten minutes.
        if (clicks > 0) Assert.True(DateTime.Parse(ObscuredPrefs.GetString("Auto", "")) > DateTime.Now.AddMinutes(10 * clicks - 1));

        // Held from the line's arrival: without auto it is one swing.
        WaitUntil(game, () => X(Nearest) - X(Player) < 1.1f);
        game.Run("down button_Attack", "wait 3", "up button_Attack");
        int killed = Floor.arrMonster.Count(m => m.currentHP <= 0f);
        // Holding attack for 3 s must kill at least 4 with auto on, but only the one monster
        // struck by a single swing without it.
        if (clicks > 0) Assert.True(killed >= 4);
        else Assert.Equal(1, killed);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("20", 0, 19)]
    [InlineData("112", 1, 0)]
    public void DebugGameStartStartsAtTheTypedOneBasedFloor(string typed, int tower, int floor)
    {
        using var game = NewGame();
        game.Run("wait 2");
        string screen = game.Run("type input_Floor " + typed, "click button_Debug_GameStart", "wait 3", "screen");
        Assert.Equal(tower, TestGame.Game.towerCount);
        Assert.Equal(floor, TestGame.Game.floorCount);
        Assert.Contains(string.Format("text_InGameFloorCount: {0}F", floor + 1), screen);
        Assert.Contains("button_Attack", screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DebugGameStartWithAnEmptyFieldLogsTheErrorAndTheMenuGoesOn()
    {
        using var game = NewGame();
        game.Run("wait 2");
        // The run itself must still report success while the empty field's parse failure is logged
        // as a FormatException.
        Assert.True(GameHost.Run("click button_Debug_GameStart"));
        Assert.Contains(Engine.Errors, e => e.Contains("FormatException"));
        // The menu must keep working after the error: the world map still opens and shows its
        // towers.
        Assert.Contains("button_Tower0", game.Run("click button_Main_World", "wait 0.5", "screen"));
    }
}
