/*
 * Drives the game's chest, shop and purchase screens through TestGame scripts of clicks, waits and
 * drags. After each script it checks the screen dump, the skull counters, the saved "Chest" string
 * and the purchase flags in ObscuredPrefs. Every test builds a fresh game through Start,
 * StartInShop or StartAtOffer, which seed prefs in the setup callback before returning, so a test
 * sees only the state its own pref strings give. Flags and the Gold, Skull, Chests, CameraY and
 * Cards helpers read the running game's singletons and prefs, so they are read while the current
 * test's game is alive. Most tests end by requiring Engine.Errors to be empty.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// The purchase flags the real-money tests check as a set: the unpaid test needs every one
    /// false, and the paid test needs only the case's flag true (with noads_pack alongside NoAds).
    /// </summary>
    static readonly string[] Flags = { "Pet0", "Pet1", "Pet2", "Pet3", "Pet4", "NoAds", "noads_pack", "soul_pack", "armor_pack", "BossPackageBuyed0", "BossPackageBuyed1", "BossPackageBuyed2" };

    /// <summary> A game past the tutorials on its main menu, with the prefs given as "key=value" (a number, else text). </summary>
    static TestGame Start(params string[] prefs)
    {
        var game = new TestGame(1, g =>
        {
            TestGame.SkipTutorials();
            // Splitting with a limit of 2 keeps any later '=' inside the value. A pref with no '='
            // has no kv[1] and throws.
            foreach (string[] kv in prefs.Select(p => p.Split(new[] { '=' }, 2)))
            {
                // Values that parse as int go through TestGame.Pref, so "LastTowerCount=1" is
                // stored as the number 1. Anything else is stored as a string, so
                // "Chest=-1|1000003|" stays the text "-1|1000003|".
                if (int.TryParse(kv[1], out int n)) TestGame.Pref(kv[0], n);
                else ObscuredPrefs.SetString(kv[0], kv[1]);
            }
        });
        game.Run("wait 2");
        return game;
    }

    static TestGame StartInShop(params string[] prefs)
    {
        TestGame game = Start(prefs);
        game.Run("click button_Main_Shop", "wait 2");
        return game;
    }

    /// <summary>
    /// Panel checks look only at the "== panels:" line of the dump, so a name appearing in other
    /// text can't satisfy them. First throws if the dump has no such line.
    /// </summary>
    static string Panels(string screen) { return screen.Split('\n').First(l => l.StartsWith("== panels:")); }

    static int Gold { get { return TestGame.Game.goldSkullCount; } }
    static int Skull { get { return TestGame.Game.skullCount; } }
    static string Chests { get { return ObscuredPrefs.GetString("Chest", ""); } }
    static float CameraY { get { return UIManager.instance.ts_Background_Camera.position.y; } }

    static int Cards(bool shield)
    {
        InventoryManager inv = InventoryManager.instance;
        // Each card scores level * 100 + count, so a shield at level 2 holding 3 cards adds 203.
        // Any added count or level raises the total, which is all the chest test compares.
        return shield ? inv.listShield.Cast<Shield>().Sum(s => s.level * 100 + s.count) : inv.listArmor.Cast<Armor>().Sum(a => a.level * 100 + a.count);
    }

    // Job 1: the chest button opens the panel; a box gives its card, a weapon chest its weapon of
    // the chest's tier and at least its grade; the list shortens; back refreshes the menu.
    [Theory]
    [InlineData("-1|1000003|", true, 3, 0)]
    [InlineData("-2|10000005|", false, 5, 1)]
    [InlineData("-1|100004|", true, 8, 2)]
    public void ChestsOpenIntoTheirItemsAndBackRefreshesTheMenu(string chests, bool shield, int tier, int minGrade)
    {
        // Every chest string here holds two '|'-terminated entries, which is the badge count of 2
        // the menu must show.
        using var game = Start("Chest=" + chests, "LastTowerCount=1", "LastFloorCount=45");
        Assert.Contains("text_BadgeCount: 2", game.Screen());
        game.Run("click button_Main_Chest", "wait 1");
        int cards = Cards(shield);

        // Opening takes the first entry. In this data -1 yields a shield card and -2 an armor
        // card, and the saved list keeps only the text after the first '|'.
        string screen = game.Run("click button_Chest_Open", "screen");
        Assert.Contains("popup_BoxOpen", Panels(screen));
        Assert.Contains("text_Name: " + (shield ? "Shield" : "Armor"), screen);
        Assert.True(Cards(shield) > cards);
        Assert.Equal(chests.Substring(chests.IndexOf('|') + 1), Chests);

        // Closing the popup and opening again uses the second entry, a weapon chest. That leaves
        // the list empty and the inventory at two items, the starting one plus the new weapon at
        // index 1.
        screen = game.Run("click button_BoxOpen_Close", "click button_Chest_Open", "screen");
        Assert.Equal("", Chests);
        Assert.Equal(2, InventoryManager.instance.listItem.Count);
        var weapon = (Weapon)InventoryManager.instance.listItem[1];
        // Tier t spans levels 6t + 1 to 6t + 6, so tier 3 must give a level from 19 to 24 and a
        // name ending "_T3".
        Assert.InRange(weapon.itemLevel, tier * 6 + 1, tier * 6 + 6);
        Assert.EndsWith("_T" + tier, weapon.name);
        Assert.True((int)weapon.grade >= minGrade);
        Assert.Contains("text_WeaponName: ", screen);
        // With no entries left the open button is disabled, so the scripted click reports it
        // cannot be clicked.
        Assert.Contains("cannot be clicked", game.Run("click button_Chest_Open"));

        // Going back needs its 1.5 second wait before the menu shows; by then the badge is gone
        // and the chest button is disabled because the list is empty.
        screen = game.Run("click button_Chest_Back", "wait 1.5", "screen");
        Assert.Contains("panel_Menu", Panels(screen));
        Assert.DoesNotContain("text_BadgeCount", screen);
        Assert.Contains("cannot be clicked", game.Run("click button_Main_Chest"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AWeaponChestIsRefusedWhileTheInventoryIsFull()
    {
        // Twenty copies of a default weapon's save data, each closed by '|', make a full
        // inventory. The weapon chest is put first in the chest list so it is the entry the open
        // button tries.
        string full = string.Concat(Enumerable.Repeat(new Weapon().GetSaveData() + "|", 20));
        using var game = Start("WeaponSaveData=" + full, "Chest=1000001|-1|");
        string screen = game.Run("click button_Main_Chest", "wait 1", "click button_Chest_Open", "screen");
        Assert.Contains("text_Popup: The inventory is full.", screen);
        // A refusal leaves the chest string exactly as it was, including the card box behind the
        // weapon chest.
        Assert.Equal("1000001|-1|", Chests);
        Assert.Equal(20, InventoryManager.instance.listItem.Count);
        Assert.Empty(Engine.Errors);
    }

    // Job 2: the shop opens from the menu at the top shelf, from the inventory at the weapon box or
    // pet shelf, with owned pets sold out either way; a drag snaps to the nearer shelf; back returns.
    [Theory]
    [InlineData("click button_Main_Shop", -39.89f, 300, -44f)]
    [InlineData("click button_Main_Inventory;wait 1;click button_Inventory_Shop", -48.09f, -250, -44f)]
    [InlineData("click button_Main_Inventory;wait 1;click button_Tab3;click button_Inventory_Shop", -44f, 800, -52.17f)]
    public void TheShopOpensScrollsBetweenShelvesAndGoesBack(string open, float shelf, int drag, float snapped)
    {
        using var game = Start("Pet1=1");
        // The open script's steps are joined with ';' in the data and run in order, followed by a
        // three-second wait so the camera settles before the dump.
        string screen = game.Run(open.Split(';').Concat(new[] { "wait 3", "screen" }).ToArray());
        Assert.Contains("panel_Shop", Panels(screen));
        // The camera's Y identifies the shelf, compared to two decimals. The menu opens at -39.89,
        // the inventory's shop button at -48.09, and the same button from Tab3 at -44.
        Assert.Equal(shelf, CameraY, 2);
        Assert.Contains("shop_Pet0", screen);
        Assert.Contains("shop_Pet1 cannot be clicked", game.Run("click shop_Pet1"));

        // A drag of 300 from -39.89 settles at -44, -250 from -48.09 settles at -44, and 800 from
        // -44 settles at -52.17.
        game.Run("drag " + drag, "wait 1");
        Assert.Equal(snapped, CameraY, 2);

        screen = game.Run("click button_Shop_Back", "wait 2", "screen");
        Assert.Contains("panel_Menu", Panels(screen));
        Assert.DoesNotContain("panel_Shop", Panels(screen));
        // Leaving the shop puts the camera back at Y 0.
        Assert.Equal(0f, CameraY, 2);
        Assert.Empty(Engine.Errors);
    }

    // Job 2: offers paid in game currency trade exactly their price, or nothing without it. The
    // weapon boxes take the tier of the tower reached (tower 1, floor 45: tier 8).
    [Theory]
    [InlineData("shop_WhiteSkull0", "button_Shop_Yes", 0, 1000, 3000, 900, "", null)]
    [InlineData("shop_WhiteSkull2", "button_Shop_Yes", 0, 1000, 34500, 0, "", null)]
    [InlineData("shop_WhiteSkull1", "button_Shop_Yes", 0, 499, 0, 499, "", null)]
    [InlineData("shop_Pet0", "button_Shop_GoldSkull", 0, 2000, 0, 0, "", "Pet0")]
    [InlineData("shop_Pet3", "button_Shop_GoldSkull", 0, 2500, 0, 500, "", "Pet3")]
    [InlineData("shop_Pet2", "button_Shop_GoldSkull", 0, 1999, 0, 1999, "", "!Pet2")]
    [InlineData("shop_Box0", "button_Shop_Yes", 600, 0, 100, 0, "1000008|", null)]
    [InlineData("shop_Box2", "button_Shop_Yes", 0, 100, 0, 0, "10000008|", null)]
    [InlineData("shop_Box0", "button_Shop_Yes", 499, 100, 499, 100, "", null)]
    [InlineData("shop_Box3", "button_Shop_Yes", 0, 300, 0, 0, "-2|", null)]
    [InlineData("shop_Box4", "button_Shop_Yes", 0, 350, 0, 50, "-1|", null)]
    [InlineData("shop_Box3", "button_Shop_Yes", 0, 299, 0, 299, "", null)]
    public void CurrencyOffersTradeTheirPriceOrNothing(string offer, string confirm, int skull, int gold, int skullAfter, int goldAfter, string chests, string flag)
    {
        // In this data, WhiteSkull0 turns 1000 gold into 900 gold and 3000 skulls, while
        // WhiteSkull1 with 499 gold changes nothing. Box0 takes 600 skulls down to 100 and appends
        // "1000008|", and Box3 takes 300 gold and appends "-2|".
        using var game = StartInShop("Skull=" + skull, "GoldSkull=" + gold, "LastTowerCount=1", "LastFloorCount=45");
        Assert.Contains("popup_Shop", Panels(game.Run("click " + offer, "screen")));
        string screen = game.Run("click " + confirm, "screen");
        Assert.DoesNotContain("popup_Shop", Panels(screen));
        Assert.Equal(skullAfter, Skull);
        Assert.Equal(goldAfter, Gold);
        Assert.Equal(chests, Chests);
        if (flag != null)
        {
            // A '!' prefix means the pet must stay unowned and its offer clickable. Without it the
            // pet flag must be set and the offer button disabled.
            bool owned = !flag.StartsWith("!");
            Assert.Equal(owned, ObscuredPrefs.GetBool(flag.TrimStart('!'), false));
            Assert.Equal(!owned, TestGame.Find<Button>(offer).interactable);
        }
        Assert.Empty(Engine.Errors);
    }

    /// <summary> Opens a real-money offer: in the shop, or a boss package button on the menu. </summary>
    static TestGame StartAtOffer(int boss, params string[] prefs)
    {
        // A negative boss index means a shop offer, so the game starts inside the shop.
        if (boss < 0)
            return StartInShop(prefs);
        // Otherwise the current time is saved as that boss's package time, which makes its button
        // show on the menu. The '=' split limit in Start keeps the time text whole.
        return Start(prefs.Append("BossPackageTime" + boss + "=" + DateTime.Now).ToArray());
    }

    // Job 3: the store stand-in answers unpaid: the loading overlay closes and nothing is granted.
    [Theory]
    [InlineData("shop_GoldSkull0", null, -1)]
    [InlineData("shop_GoldSkull4", null, -1)]
    [InlineData("shop_Pet1", "button_Shop_Cash", -1)]
    [InlineData("shop_Pet4", "button_Shop_Cash", -1)]
    [InlineData("shop_Package0", null, -1)]
    [InlineData("shop_Package2", null, -1)]
    [InlineData("button_BossPackage0", "button_BuyBossPackage", 0)]
    [InlineData("button_BossPackage2", "button_BuyBossPackage", 2)]
    public void UnpaidRealMoneyOffersCloseTheLoadingAndGrantNothing(string offer, string confirm, int boss)
    {
        using var game = StartAtOffer(boss);
        game.Run("click " + offer);
        if (confirm != null) game.Run("click " + confirm);
        // The screen is read before any wait, while the loading overlay is still open.
        Assert.Contains("popup_InAppLoading", Panels(game.Screen()));

        // A 0.1 second wait is enough for the purchase answer "not paid" to reach the log and
        // close the overlay.
        string log = game.Run("wait 0.1", "screen");
        Assert.Contains("not paid", log);
        Assert.DoesNotContain("popup_InAppLoading", Panels(log));
        Assert.Equal(0, Gold);
        Assert.Equal(0, Skull);
        Assert.Equal(0, TestGame.Game.soulCount);
        Assert.Equal("", Chests);
        // After the unpaid answer the inventory must still hold only the starting item, and the
        // other checks above require no currencies, chests or flags.
        Assert.Single(InventoryManager.instance.listItem);
        Assert.All(Flags, f => Assert.False(ObscuredPrefs.GetBool(f, false), f));
        Assert.Empty(Engine.Errors);
    }

    // Job 4: a purchase the test pays for runs the product's RestoreManager handler and callback,
    // which grant exactly the goods the code names, and the offer is then sold out.
    [Theory]
    [InlineData("shop_GoldSkull0", null, -1, 250, 0, 0, "", null, null)]
    [InlineData("shop_GoldSkull3", null, -1, 4500, 0, 0, "", null, null)]
    [InlineData("shop_Pet1", "button_Shop_Cash", -1, 0, 0, 0, "", "Pet1", null)]
    [InlineData("shop_Pet4", "button_Shop_Cash", -1, 0, 0, 0, "", "Pet4", null)]
    [InlineData("shop_Package0", null, -1, 300, 1500, 0, "", "NoAds", null)]
    [InlineData("shop_Package1", null, -1, 500, 5000, 500, "", "soul_pack", null)]
    [InlineData("shop_Package2", null, -1, 700, 0, 0, "-1|-1|-2|-2|", "armor_pack", null)]
    [InlineData("button_BossPackage0", "button_BuyBossPackage", 0, 600, 0, 0, "-2|-2|-2|", "BossPackageBuyed0", "SWORD_NAME_EPIC_T0")]
    [InlineData("button_BossPackage1", "button_BuyBossPackage", 1, 700, 0, 0, "-1|-1|-1|", "BossPackageBuyed1", "SPEAR_NAME_EPIC_T1")]
    public void PaidRealMoneyOffersGrantExactlyTheirGoods(string offer, string confirm, int boss, int gold, int skull, int soul, string chests, string flag, string epic)
    {
        using var game = StartAtOffer(boss);
        // Called before the click, so the purchase that click starts is answered as paid and
        // logged "paid (test)".
        StandInStore.PayNextPurchaseForTest();
        game.Run("click " + offer);
        if (confirm != null) game.Run("click " + confirm);

        string log = game.Run("wait 0.1", "screen");
        Assert.Contains("paid (test)", log);
        Assert.DoesNotContain("popup_InAppLoading", Panels(log));
        Assert.Equal(gold, Gold);
        Assert.Equal(skull, Skull);
        Assert.Equal(soul, TestGame.Game.soulCount);
        Assert.Equal(chests, Chests);
        // Only the case's flag may be true, except that NoAds also sets noads_pack. So Package0
        // must set both flags, and every other offer exactly one.
        Assert.All(Flags, f => Assert.Equal(f == flag || flag == "NoAds" && f == "noads_pack", ObscuredPrefs.GetBool(f, false)));
        Assert.Equal(epic == null ? 1 : 2, InventoryManager.instance.listItem.Count);
        if (epic != null)
        {
            var weapon = (Weapon)InventoryManager.instance.listItem[1];
            Assert.Equal(epic, weapon.name);
            Assert.Equal(ITEM_GRADE.EPIC, weapon.grade);
            // A boss package weapon is epic at level (boss + 1) * 6, so boss 0 gives level 6 and
            // boss 1 gives level 12.
            Assert.Equal((boss + 1) * 6, weapon.itemLevel);
        }
        if (flag != null)
            Assert.Contains(boss < 0 ? offer + " cannot be clicked" : offer + " is not shown", game.Run("click " + offer));
        Assert.Empty(Engine.Errors);
    }

    // Job 5: the newest package within 24 h of its boss's first kill and not bought shows on the
    // menu, and its popup shows the epic weapon, damage, critical, skill and price.
    [Theory]
    [InlineData("N0", 0, "Epic Sword of the Bone King", "86", "12.4%", "Spirit Blade", "$8.99")]
    [InlineData("N0 N2", 2, "Epic Claw of the Storm Dragon", "194", "16.0%", "Thunder Storm", "$10.99")]
    [InlineData("N0 B0 O2", -1, null, null, null, null, null)]
    public void ABossPackageShowsAfterItsBossFirstKill(string packages, int shown, string weapon, string damage, string critical, string skill, string price)
    {
        // N: killed now, O: killed 25 hours ago, B: bought.
        using var game = Start(packages.Split(' ').Select(p => p[0] == 'B'
            ? "BossPackageBuyed" + p[1] + "=1"
            : "BossPackageTime" + p[1] + "=" + (p[0] == 'N' ? DateTime.Now : DateTime.Now.AddHours(-25))).ToArray());
        // At most one package button may show. The loop requires exactly index shown and, for
        // shown = -1, none of the three.
        string screen = game.Screen();
        for (int i = 0; i < 3; i++)
            Assert.Equal(i == shown, screen.Contains("button_BossPackage" + i));
        if (shown < 0)
            return;

        screen = game.Run("click button_BossPackage" + shown, "screen");
        Assert.Contains("popup_BossPackage", Panels(screen));
        Assert.Contains("text_BossPackageWeaponName: " + weapon, screen);
        // The level line repeats the (shown + 1) * 6 rule, so package 2 must read "Lv.18".
        Assert.Contains("text_BossPackageWeaponLevel: <color=white>Lv." + (shown + 1) * 6 + "</color> EPIC", screen);
        Assert.Contains("MAX DMG</color> " + damage, screen);
        Assert.Contains("MAX CRI</color> " + critical, screen);
        Assert.Contains("text_BossPackageWeaponSkillName: " + skill, screen);
        Assert.Contains("text_BossPackagePrice: " + price, screen);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ARestoreBeforeTheMenuSceneIsQueuedUntilItLoads()
    {
        // Only Tutorial1 is set here rather than every tutorial, so the game starts without the
        // other tutorial prefs.
        using var game = new TestGame(1, g => ObscuredPrefs.SetBool("Tutorial1", true));
        game.Run("wait 1");
        // After one frame, Boot is the active scene with build index 0, and the restore is made
        // there.
        UnityEngine.SceneManagement.SceneManager.LoadScene("Boot");
        Engine.Frame();
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        RestoreManager.instance.Restore_Soul_Pack(true);
        // The restore must not yet grant anything while Boot is active.
        Assert.False(ObscuredPrefs.GetBool("soul_pack", false));
        Engine.Frame();
        // One more frame makes build index 1 active, and the queued grant is applied: the
        // soul_pack flag, 500 souls and 5000 skulls.
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.True(ObscuredPrefs.GetBool("soul_pack", false));
        Assert.Equal(500, TestGame.Game.soulCount);
        Assert.Equal(5000, TestGame.Game.skullCount);
    }
}
