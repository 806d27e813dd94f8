// Scene 0 "Boot" as the engine would load it: the managers that live through scene loads. When
// it is built it loads scene 1 "Main".
using Percent;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public static class BootScene
{
    /// <summary>
    /// Builds the managers that persist across scenes, then loads "Main" as its last step.
    /// </summary>
    public static void Create()
    {
        // Built first, because iap.restoreManager and every product's listener below point at it.
        RestoreManager restore = Build.Add<RestoreManager>("RestoreManager");

        IapManager iap = Build.Add<IapManager>("IapManager");
        iap.restoreManager = restore;
        // Each product id is paired with the Restore_ method that its completed purchase calls.
        // The gold skull packs are Consumable and all the others are NonConsumable.
        iap.android = new[]
        {
            Product("noads_pack", ProductType.NonConsumable, restore.Restore_NoAds_Pack),
            Product("soul_pack", ProductType.NonConsumable, restore.Restore_Soul_Pack),
            Product("armor_pack", ProductType.NonConsumable, restore.Restore_Armor_Pack),
            Product("boss_package_0", ProductType.NonConsumable, restore.Restore_Boss_Pack_0),
            Product("boss_package_1", ProductType.NonConsumable, restore.Restore_Boss_Pack_1),
            Product("boss_package_2", ProductType.NonConsumable, restore.Restore_Boss_Pack_2),
            Product("pet0", ProductType.NonConsumable, restore.Restore_Pet_0),
            Product("pet1", ProductType.NonConsumable, restore.Restore_Pet_1),
            Product("pet2", ProductType.NonConsumable, restore.Restore_Pet_2),
            Product("pet3", ProductType.NonConsumable, restore.Restore_Pet_3),
            Product("pet4", ProductType.NonConsumable, restore.Restore_Pet_4),
            Product("gold_skull_250", ProductType.Consumable, restore.Restore_GoldSkull250),
            Product("gold_skull_650", ProductType.Consumable, restore.Restore_GoldSkull650),
            Product("gold_skull_1400", ProductType.Consumable, restore.Restore_GoldSkull1400),
            Product("gold_skull_4500", ProductType.Consumable, restore.Restore_GoldSkull4500),
            Product("gold_skull_8000", ProductType.Consumable, restore.Restore_GoldSkull8000),
        };

        Build.Add<JsonManager>("JsonManager");
        Build.Add<FaceBookManager>("FaceBookManager");
        Build.Add<M_AppsFlyer>("AppsFlyerTrackerCallbacks");

        GameObject ga = Build.Obj("GAManager");
        GoogleAnalyticsV3 analytics = ga.AddComponent<GoogleAnalyticsV3>();
        ga.AddComponent<GAManager>().analytics = analytics;
        // Of the objects shown here, only this one is marked to survive the load of "Main".
        Object.DontDestroyOnLoad(ga);

        // Left last, so every manager above is set up when it runs.
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Each item gets its own BoolEvent, so a completed purchase calls only the restore method of
    /// its own product.
    /// </summary>
    static IapManager.IapItem Product(string id, ProductType type, UnityEngine.Events.UnityAction<bool> restore)
    {
        var item = new IapManager.IapItem { id = id, productType = type, onPurchaseProcessComplete = new BoolEvent() };
        item.onPurchaseProcessComplete.AddListener(restore);
        return item;
    }
}
