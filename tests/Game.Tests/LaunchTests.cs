using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test launches a fresh game whose prefs are set in the setup lambda, then drives it through
/// text commands and reads the screen dump, the log and Engine.Errors.
/// </summary>
public class LaunchTests
{
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheMenuShowsTheCountsAfterTheIntroAndTheCrossPromotionOnlyWithAds(bool noAds)
    {
        // The setup runs before the game reads its prefs, so the counts and flags below are what
        // the menu loads.
        using var game = new TestGame(1, g =>
        {
            TestGame.SkipTutorials();
            TestGame.Pref("Skull", 120);
            TestGame.Pref("GoldSkull", 30);
            TestGame.Pref("Soul", 7);
            // Two '|'-terminated entries, so both the chest count and the badge count read 2.
            ObscuredPrefs.SetString("Chest", "-1|-2|");
            ObscuredPrefs.SetBool("NoAds", noAds);
        });
        // The menu is still hidden at 1.4 s and shown by 1.6 s, which brackets the length of the
        // intro.
        Assert.DoesNotContain("panel_Menu", game.Run("wait 1.4", "screen"));
        string screen = game.Run("wait 0.2", "screen");
        Assert.Contains("panel_Menu", screen);
        Assert.Contains("text_SkullCount: 120", screen);
        Assert.Contains("text_GoldSkullCount: 30", screen);
        Assert.Contains("text_SoulCount: 7", screen);
        Assert.Contains("text_ChestCount: 2", screen);
        Assert.Contains("text_BadgeCount: 2", screen);
        // The cross promotion is logged exactly when NoAds is false, in both directions.
        Assert.Equal(!noAds, game.Log.ToString().Contains("CrossPromotion.showAds"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheRatePromptShowsOnceWhenTheMenuComesBack()
    {
        using var game = new TestGame(1, g => TestGame.SkipTutorials());
        game.Run("wait 2");
        // The flag is set after the menu is up, so the prompt can only come from returning to the
        // menu.
        UIManager.instance.isPleaseRate = true;
        game.Run("click button_Main_Inventory", "wait 1", "click button_Inventory_Back", "wait 0.1");
        Assert.True(TestGame.Find("popup_Rate").activeInHierarchy);
        // The prompt persists PleaseRate as soon as it shows, which is what keeps the second
        // return below from showing it again.
        Assert.True(ObscuredPrefs.GetBool("PleaseRate", false));
        game.Run("click button_Rate_Close", "click button_Main_Inventory", "wait 1", "click button_Inventory_Back", "wait 0.1");
        Assert.False(TestGame.Find("popup_Rate").activeInHierarchy);
    }

    [Fact]
    public void TutorialOneWalksThroughItsStepsAndIsSavedOnlyAtTheEnd()
    {
        using var game = new TestGame();
        string[] steps =
        {
            "click button_Main_World", "click button_Tower0", "click button_Floor0", "click button_Dash",
            "down button_Deffense", "click button_Dash", "click button_Attack",
        };
        string[] texts = { "Tap WORLD", "Tap the first tower", "Tap the first floor", "Tap DASH", "Hold GUARD", "DASH again", "Now tap ATTACK" };
        game.Run("wait 2");
        for (int i = 0; i < steps.Length; i++)
        {
            Assert.Contains("text_Tutorial: " + texts[i], game.Screen());
            // Tutorial1 stays unset through every step, so quitting mid-tutorial restarts it.
            Assert.False(ObscuredPrefs.GetBool("Tutorial1", false));
            // "up button_Deffense" is sent after every step to release the hold from the "down"
            // step. The step at index 2 gets 3 s instead of 0.5 s before the DASH prompt is
            // checked.
            game.Run(steps[i], "up button_Deffense", "wait " + (i == 2 ? "3" : "0.5"));
        }
        Assert.True(ObscuredPrefs.GetBool("Tutorial1", false));
        Assert.DoesNotContain("panel_Tutorial", game.Screen());
        // Tutorial one leaves exactly one "-2|" entry, which is the state tutorial two starts
        // from.
        Assert.Equal("-2|", ObscuredPrefs.GetString("Chest", ""));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TutorialTwoPointsAtTheChestOnTheNextLaunchAndEndsForGoodOnAnyTap()
    {
        using var game = new TestGame(1, g =>
        {
            // These two prefs reproduce what tutorial one leaves behind.
            ObscuredPrefs.SetBool("Tutorial1", true);
            ObscuredPrefs.SetString("Chest", "-2|");
        });
        Assert.Contains("text_Tutorial: You have a chest", game.Run("wait 2", "screen"));
        Assert.Contains("text_Tutorial: Open your chests here", game.Run("click button_Main_Chest", "wait 1", "screen"));
        game.Run("tap");
        Assert.DoesNotContain("panel_Tutorial", game.Screen());
        Assert.Contains("TowerBreaker_Tutorial_End", game.Log.ToString());

        // Done for good: the next launch runs no tutorial.
        GameHost.Start();
        Assert.DoesNotContain("panel_Tutorial", game.Run("wait 3", "screen"));
    }

    [Fact]
    public void TheOptionPanelOpensShowsCreditsAndCloses()
    {
        using var game = new TestGame(1, g => TestGame.SkipTutorials());
        game.Run("wait 2", "click button_Main_Option");
        Assert.True(TestGame.Find("obj_DarkScreen").activeSelf);
        Assert.Contains("text_Credits", game.Run("click button_Credits", "screen"));
        game.Run("click button_Option_Close", "wait 0.5");
        Assert.DoesNotContain("panel_Option", game.Screen());
        Assert.False(TestGame.Find("obj_Credits").activeSelf);
        Assert.False(TestGame.Find("obj_DarkScreen").activeSelf);

        // Split yields one more piece than there are occurrences, so only the difference in count
        // matters.
        int restores = game.Log.ToString().Split("ClearTransactionLog").Length;
        game.Run("click button_Main_Option", "click button_RestorePurchases");
        Assert.Equal(restores + 1, game.Log.ToString().Split("ClearTransactionLog").Length);
        // This call returns false, the same result the popup's Yes gives in the Escape test.
        Assert.False(GameHost.Run("click button_Quit"));
    }

    [Fact]
    public void EscapeClosesTheTopmostLayerAndFromTheMenuAsksToQuit()
    {
        using var game = new TestGame(1, g =>
        {
            TestGame.SkipTutorials();
            // One chest keeps the chest button clickable; with none it cannot be clicked.
            ObscuredPrefs.SetString("Chest", "-1|");
        });
        // Escape closes only the topmost layer: the credits go and the option panel stays.
        game.Run("wait 2", "click button_Main_Option", "click button_Credits", "key Escape");
        Assert.False(TestGame.Find("obj_Credits").activeSelf);
        Assert.True(TestGame.Find("panel_Option").activeSelf);
        game.Run("key Escape", "wait 0.5");
        Assert.False(TestGame.Find("panel_Option").activeSelf);

        game.Run("click button_Main_World", "click button_Tower0", "key Escape");
        Assert.False(TestGame.Find("obj_Tower").activeSelf);
        game.Run("key Escape");
        Assert.False(TestGame.Find("panel_Worldmap").activeSelf);
        Assert.True(TestGame.Find("panel_Menu").activeSelf);

        game.Run("click button_Main_Inventory", "wait 1", "click button_Reinforcement", "key Escape");
        Assert.False(TestGame.Find("panel_Enchant").activeSelf);
        Assert.True(TestGame.Find("panel_Inventory").activeSelf);
        game.Run("key Escape", "wait 0.1");
        Assert.False(TestGame.Find("panel_Inventory").activeSelf);
        game.Run("click button_Main_Shop", "wait 2", "key Escape", "wait 2");
        Assert.False(TestGame.Find("panel_Shop").activeSelf);
        game.Run("click button_Main_Chest", "wait 1", "key Escape", "wait 1");
        Assert.False(TestGame.Find("panel_Chest").activeSelf);

        // With every panel closed, Escape on the menu asks to quit instead of closing anything.
        Assert.Contains("text_Popup: Quit the game?", game.Run("key Escape", "screen"));
        game.Run("key Escape");
        Assert.False(TestGame.Find("panel_Popup").activeSelf);
        // A third Escape reopens the quit popup without quitting; only its Yes sets
        // Application.isQuitting.
        game.Run("key Escape");
        Assert.False(Application.isQuitting);
        Assert.False(GameHost.Run("click button_PopupYes"));
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void InfinityModeStartsOnTheFirstTwoFloors()
    {
        using var game = new TestGame(1, g => TestGame.SkipTutorials());
        game.Run("wait 2", "click button_InfinityGameStart", "wait 3");
        Assert.True(TestGame.Game.isInfinityMode);
        // Infinity mode puts the AI on the tower's second floor and disables that floor's wall
        // collider.
        Assert.Same(TestGame.Game.currentTower.arrFloor[1], TestGame.Game.infinityAIFloor);
        Assert.False(TestGame.Game.infinityAIFloor.col_Wall.enabled);
        Assert.Contains("panel_InGame", game.Screen());
        // A normal hit of 5 damage makes HitDamage return false on the infinity AI.
        Assert.False(TestGame.Game.aiController.HitDamage(HIT.NORMAL, 5f));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("ko-KR", "월드를 눌러 탑을 고르세요.")]
    [InlineData("en-US", "Tap WORLD to pick a tower.")]
    [InlineData("fr-FR", "Tap WORLD to pick a tower.")]
    public void TheLanguageFollowsTheSystemLanguage(string culture, string tutorial)
    {
        // The culture is process-wide, so it is restored in finally even when the assertion
        // throws. fr-FR shows the English text.
        CultureInfo before = CultureInfo.CurrentUICulture;
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try
        {
            using var game = new TestGame();
            Assert.Contains("text_Tutorial: " + tutorial, game.Run("wait 2", "screen"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
        }
    }
}
