/*
 * Drives the shop screen. Initialize reads saved purchase flags and shows each of three packages
 * and five pets as bought or unbought, turning off the buy buttons of bought items. Each Click_
 * method stores the chosen index in a field. It then either opens a popup on popup_Shop with a
 * confirm callback or starts a store purchase through IapManager with a BoolEvent. The matching
 * Callback_ method reads that field later, so the click must run first. Gold skull purchases
 * change GameManager counts directly, while store purchases report a bool and then send analytics
 * and show reward effects.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Percent;
using Percent.Event;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Shop : MonoBehaviour {

    public UI_Popup_Shop popup_Shop;

    [Header ("Package")]
    public Button[] arrButton_Package;
    public GameObject[] arrObj_Package1OnOff;
    public GameObject[] arrObj_Package2OnOff;
    public GameObject[] arrObj_Package3OnOff;

    [Header("Pet")]
    public Button[] arrButton_Pet;
    public GameObject[] arrObj_Pet1OnOff;
    public GameObject[] arrObj_Pet2OnOff;
    public GameObject[] arrObj_Pet3OnOff;
    public GameObject[] arrObj_Pet4OnOff;
    public GameObject[] arrObj_Pet5OnOff;

    /// <summary>
    /// Indexes set by the Click_ methods and read by the matching Callback_ methods once the popup
    /// is confirmed or the store purchase finishes.
    /// </summary>
    int buyWhiteSkullNum;
    int buyGoldSkullNum;
    int buyPetNum;
    int buyPackageNum;
    int buyBoxNum;

    /// <summary>
    /// Store product ids for packages 0 to 2. Initialize also uses the same strings as the keys of
    /// the package bought flags.
    /// </summary>
    readonly string[] arrPackageNames = { "noads_pack", "soul_pack", "armor_pack" };

    /// <summary>
    /// Each block reads one saved flag that defaults to false. Entry 0 of the OnOff array shows
    /// while unbought and entry 1 once bought, and the button is disabled when bought. Each OnOff
    /// array needs two entries, and the button arrays need three and five, or indexing throws.
    /// </summary>
    public void Initialize () {

        bool isBuy = ObscuredPrefs.GetBool (arrPackageNames[0], false);
        arrObj_Package1OnOff[0].SetActive (!isBuy);
        arrObj_Package1OnOff[1].SetActive (isBuy);
        arrButton_Package[0].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (arrPackageNames[1], false);
        arrObj_Package2OnOff[0].SetActive (!isBuy);
        arrObj_Package2OnOff[1].SetActive (isBuy);
        arrButton_Package[1].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (arrPackageNames[2], false);
        arrObj_Package3OnOff[0].SetActive (!isBuy);
        arrObj_Package3OnOff[1].SetActive (isBuy);
        arrButton_Package[2].interactable = !isBuy;

        // Pet flags use the keys Pet0 to Pet4, the same keys the pet purchase paths write.
        isBuy = ObscuredPrefs.GetBool (string.Format ("Pet{0}", 0), false);
        arrObj_Pet1OnOff[0].SetActive (!isBuy);
        arrObj_Pet1OnOff[1].SetActive (isBuy);
        arrButton_Pet[0].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (string.Format ("Pet{0}", 1), false);
        arrObj_Pet2OnOff[0].SetActive (!isBuy);
        arrObj_Pet2OnOff[1].SetActive (isBuy);
        arrButton_Pet[1].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (string.Format ("Pet{0}", 2), false);
        arrObj_Pet3OnOff[0].SetActive (!isBuy);
        arrObj_Pet3OnOff[1].SetActive (isBuy);
        arrButton_Pet[2].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (string.Format ("Pet{0}", 3), false);
        arrObj_Pet4OnOff[0].SetActive (!isBuy);
        arrObj_Pet4OnOff[1].SetActive (isBuy);
        arrButton_Pet[3].interactable = !isBuy;

        isBuy = ObscuredPrefs.GetBool (string.Format ("Pet{0}", 4), false);
        arrObj_Pet5OnOff[0].SetActive (!isBuy);
        arrObj_Pet5OnOff[1].SetActive (isBuy);
        arrButton_Pet[4].interactable = !isBuy;

    }

    /// <summary>
    /// Stores the tier so the confirm callback knows the price; nothing is spent until the popup
    /// calls back.
    /// </summary>
    public void Click_Buy_White_Skull(int num) {
        SoundManager.instance.Play ("ui_btn_click");
        buyWhiteSkullNum = num;
        popup_Shop.ShowSkullPopup (buyWhiteSkullNum, Callback_Buy_White_Skull);
    }
    /// <summary>
    /// Converts gold skulls to skulls at a rate that rises with the tier: 100 gives 3000 (30 each),
    /// 500 gives 16500 (33 each), and 1000 gives 34500 (34.5 each). If there are too few gold
    /// skulls, or the tier is outside 0 to 2, nothing changes, but the popup still closes.
    /// </summary>
    public void Callback_Buy_White_Skull () {
        SoundManager.instance.Play ("ui_btn_click");
        switch (buyWhiteSkullNum) {
            case 0:
                if (GameManager.instance.goldSkullCount >= 100) {
                    GameManager.instance.goldSkullCount -= 100;
                    GameManager.instance.skullCount += 3000;       
                }
                break;
            case 1:               
                if (GameManager.instance.goldSkullCount >= 500) {
                    GameManager.instance.goldSkullCount -= 500;                  
                    GameManager.instance.skullCount += 16500;
                }
                break;
            case 2:               
                if (GameManager.instance.goldSkullCount >= 1000) {
                    GameManager.instance.goldSkullCount -= 1000;
                    GameManager.instance.skullCount += 34500;
                }                      
                break;
        }
        popup_Shop.gameObject.SetActive (false);
    }
    /// <summary>
    /// Builds the callback before starting the purchase, adding the tier's RestoreManager handler
    /// ahead of Callback_Buy_Gold_Skull. The product id is gold_skull_ plus the amount, so tier 2
    /// requests gold_skull_1400. A tier outside 0 to 4 adds no restore handler and then throws when
    /// indexing arrGoldSkullCount.
    /// </summary>
    public void Click_Buy_Gold_Skull (int num) {
        SoundManager.instance.Play ("ui_btn_click");
        buyGoldSkullNum = num;       

        BoolEvent callback = new BoolEvent();
        switch(buyGoldSkullNum) {
            case 0:
                callback.AddListener(RestoreManager.instance.Restore_GoldSkull250);
                break;
            case 1:
                callback.AddListener(RestoreManager.instance.Restore_GoldSkull650);
                break;
            case 2:
                callback.AddListener(RestoreManager.instance.Restore_GoldSkull1400);
                break;
            case 3:
                callback.AddListener(RestoreManager.instance.Restore_GoldSkull4500);
                break;
            case 4:
                callback.AddListener(RestoreManager.instance.Restore_GoldSkull8000);
                break;
        }
        callback.AddListener(Callback_Buy_Gold_Skull);

        int[] arrGoldSkullCount = { 250, 650, 1400, 4500, 8000 };

        IapManager.Instance.buy(string.Format("gold_skull_{0}", arrGoldSkullCount[buyGoldSkullNum]), callback, false);

        // The loading overlay stays up until Callback_Buy_Gold_Skull hides it.
        UIManager.instance.obj_InApp_Loading.SetActive (true);
        
        
    }
    /// <summary>
    /// Hides the loading overlay on success and on failure alike. Only on success does it play the
    /// purchase sound, send the tier's tracker and AppsFlyer events, show the reward effect for the
    /// tier's amount and count the purchase. This method itself does not change goldSkullCount.
    /// </summary>
    public void Callback_Buy_Gold_Skull(bool isComplete) {
        UIManager.instance.obj_InApp_Loading.SetActive (false);
        if(isComplete) {
            SoundManager.instance.Play("ui_inapp_buy");
            switch(buyGoldSkullNum) {
                case 0:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("gold_skull_250");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Gold Skull 250", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Gold Skull 250", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 250);
                    break;
                case 1:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("gold_skull_650");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Gold Skull 650", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Gold Skull 650", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 650);
                    break;
                case 2:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("gold_skull_1400");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Gold Skull 1400", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Gold Skull 1400", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 1400);
                    break;
                case 3:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("gold_skull_4500");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Gold Skull 4500", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Gold Skull 4500", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 4500);
                    break;
                case 4:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("gold_skull_8000");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Gold Skull 8000", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Gold Skull 8000", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 8000);
                    break;
            }

            // Sent after every successful gold skull purchase, whatever the tier.
            AppsFlyer.trackRichEvent("TowerBreaker_buy_PurchaseCount", new Dictionary<string, string>());
            
        }
    }
    /// <summary>
    /// Opens the pet popup with two confirm paths, store money and gold skulls; both read
    /// buyPetNum.
    /// </summary>
    public void Click_Buy_Pet (int num) {
        SoundManager.instance.Play ("ui_btn_click");
        buyPetNum = num;
        popup_Shop.ShowPetPopup (buyPetNum, Callback_Buy_Pet_Cash, Callback_Buy_Pet_GoldSkull);
    }
    /// <summary>
    /// Store path for pets. The product id is pet plus the index, so pet 3 requests pet3, and the
    /// restore handler for that index is added ahead of Callback_Buy_Pet_Cash_Feed.
    /// </summary>
    public void Callback_Buy_Pet_Cash () {
        SoundManager.instance.Play ("ui_btn_click");

        BoolEvent callback = new BoolEvent();

        switch(buyPetNum) {
            case 0:
                callback.AddListener(RestoreManager.instance.Restore_Pet_0);
                break;
            case 1:
                callback.AddListener(RestoreManager.instance.Restore_Pet_1);
                break;
            case 2:
                callback.AddListener(RestoreManager.instance.Restore_Pet_2);
                break;
            case 3:
                callback.AddListener(RestoreManager.instance.Restore_Pet_3);
                break;
            case 4:
                callback.AddListener(RestoreManager.instance.Restore_Pet_4);
                break;
        }
        callback.AddListener(Callback_Buy_Pet_Cash_Feed);
        IapManager.Instance.buy(string.Format("pet{0}", buyPetNum), callback, false);

        UIManager.instance.obj_InApp_Loading.SetActive (true);
      
        
    }
    /// <summary>
    /// On success, after logging, it saves the Pet flag and re-runs Initialize so the bought pet's
    /// button turns off. It then closes the popup and calls Active on every pet of the player, not
    /// only the one bought. On failure only the overlay is hidden, and the popup is left open.
    /// </summary>
    public void Callback_Buy_Pet_Cash_Feed(bool isComplete) {
        UIManager.instance.obj_InApp_Loading.SetActive (false);
        if(isComplete) {
            SoundManager.instance.Play("ui_inapp_buy");
            switch(buyPetNum) {
                case 0:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("pet0");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_0 Pet", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_0 Pet", new Dictionary<string, string>());
                    break;
                case 1:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("pet1");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_1 Pet", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_1 Pet", new Dictionary<string, string>());
                    break;
                case 2:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("pet2");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_2 Pet", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_2 Pet", new Dictionary<string, string>());
                    break;
                case 3:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("pet3");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_3 Pet", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_3 Pet", new Dictionary<string, string>());
                    break;
                case 4:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase("pet4");
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_4 Pet", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_4 Pet", new Dictionary<string, string>());
                    break;
            }
            AppsFlyer.trackRichEvent("TowerBreaker_buy_PurchaseCount", new Dictionary<string, string>());
            ObscuredPrefs.SetBool (string.Format ("Pet{0}", buyPetNum), true);
            Initialize ();
            popup_Shop.gameObject.SetActive (false);
            for (int i = 0; i < GameManager.instance.playerController.arrPet.Length; i++) {
                GameManager.instance.playerController.arrPet[i].Active ();
            }
        }
    }

    /// <summary>
    /// Gold skull path for pets, at a fixed price of 2000 for every index. With fewer than 2000 the
    /// popup closes and nothing is saved. Otherwise the count drops by 2000 and the same unlock
    /// steps as the store path follow, without analytics.
    /// </summary>
    public void Callback_Buy_Pet_GoldSkull () {
        SoundManager.instance.Play ("ui_btn_click");
        if (GameManager.instance.goldSkullCount < 2000) {
            popup_Shop.gameObject.SetActive (false);
            return;
        }
        GameManager.instance.goldSkullCount -= 2000;
        ObscuredPrefs.SetBool (string.Format ("Pet{0}", buyPetNum), true);
        Initialize ();
        popup_Shop.gameObject.SetActive (false);
        for (int i = 0; i < GameManager.instance.playerController.arrPet.Length; i++) {
            GameManager.instance.playerController.arrPet[i].Active ();
        }
    }

    /// <summary>
    /// Follows the gold skull pattern: the package's restore handler is added before
    /// Callback_Buy_Package, and the product id comes from arrPackageNames, so an index outside 0
    /// to 2 throws there.
    /// </summary>
    public void Click_Buy_Package (int num) {
        SoundManager.instance.Play ("ui_btn_click");
        buyPackageNum = num;

        BoolEvent callback = new BoolEvent();
        switch(num) {
            case 0:
                callback.AddListener(RestoreManager.instance.Restore_NoAds_Pack);
                break;
            case 1:
                callback.AddListener(RestoreManager.instance.Restore_Soul_Pack);
                break;
            case 2:
                callback.AddListener(RestoreManager.instance.Restore_Armor_Pack);
                break;
        }
        callback.AddListener(Callback_Buy_Package);
        IapManager.Instance.buy(arrPackageNames[num], callback, false);

        UIManager.instance.obj_InApp_Loading.SetActive (true);
        
        
    }
    /// <summary>
    /// On success it logs the package and shows its reward effects, several currencies for some
    /// packages. For example, index 1 shows soul 500, gold skull 500 and skull 5000.
    /// </summary>
    public void Callback_Buy_Package(bool isComplete) {
        UIManager.instance.obj_InApp_Loading.SetActive (false);
        if(isComplete) {
            SoundManager.instance.Play("ui_inapp_buy");
            switch(buyPackageNum) {
                case 0:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase(arrPackageNames[0]);
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_NOADS Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_NOADS Pack", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 300);
                    UIManager.instance.ShowGoldSkullEffect (MONEY.SKULL, 1500);
                    break;
                case 1:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase(arrPackageNames[1]);
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Soul Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Soul Pack", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.SOUL, 500);
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 500);
                    UIManager.instance.ShowGoldSkullEffect (MONEY.SKULL, 5000);
                    break;
                case 2:
                    gameObject.AddComponent<PercentTracker>().triggerInAppPurchase(arrPackageNames[2]);
                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_Armor Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_Armor Pack", new Dictionary<string, string>());
                    UIManager.instance.ShowGoldSkullEffect (MONEY.GOLDSKULL, 700);
                    break;
            }
            
            AppsFlyer.trackRichEvent("TowerBreaker_buy_PurchaseCount", new Dictionary<string, string>());
            // The flag is saved under Package plus the index, for example Package1.
            ObscuredPrefs.SetBool (string.Format ("Package{0}", buyPackageNum), true);
            Initialize ();
        }
    }

    /// <summary>
    /// Stores the chosen box so Callback_Buy_Box can add it once the weapon popup is confirmed.
    /// </summary>
    public void Click_Buy_Box (int caseNum) {
        SoundManager.instance.Play ("ui_btn_click");
        buyBoxNum = caseNum;
        popup_Shop.ShowWeaponPopup (buyBoxNum, Callback_Buy_Box);
    }
    /// <summary>
    /// Indexes 0 to 2 add a weapon box of that index, 3 an armor box and 4 a shield box. Any other
    /// value adds nothing, and the popup closes in every case.
    /// </summary>
    public void Callback_Buy_Box () {
        SoundManager.instance.Play ("ui_btn_click");
        switch (buyBoxNum) {
            case 0:
                UIManager.instance.uI_Inventory.AddWeaponBox (0, true);
                break;
            case 1:
                UIManager.instance.uI_Inventory.AddWeaponBox (1, true);
                break;
            case 2:
                UIManager.instance.uI_Inventory.AddWeaponBox (2, true);
                break;
            case 3:
                UIManager.instance.uI_Inventory.AddArmorBox ();
                break;
            case 4:
                UIManager.instance.uI_Inventory.AddShieldBox ();
                break;
        }
        popup_Shop.gameObject.SetActive (false);
        
    }

}
