// The UI of scene "Main": UIManager with its panels and every button wired to its handler as the
// scene wires it. Decorative references are filled with blanks by Build.FillBlanks.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the Main scene's UI tree in code and stores each created object in the matching field of
/// UIManager or of the panel component that owns it. Create is the only public entry. It makes the
/// root and then calls one private builder per area. Each builder parents its objects under that
/// root and wires handlers through lambdas that read fields only when clicked.
/// </summary>
public static class MainUi
{
    /// <summary>
    /// Wraps an action so the click sound plays before the action runs. SoundManager.instance is
    /// read on each click, not when the button is built, so it only has to exist by the time a
    /// button is pressed. Handlers passed without this wrapper make no sound from here.
    /// </summary>
    static UnityAction Click(UnityAction action)
    {
        return () =>
        {
            SoundManager.instance.Play("ui_btn_click");
            action();
        };
    }

    /// <summary>
    /// Short helpers for the three most repeated Build calls. Img builds active unless told
    /// otherwise, and Panel returns the Transform because most callers parent children under it.
    /// </summary>
    static TextMeshProUGUI Tmp(string name, Transform parent) { return Build.AddUi<TextMeshProUGUI>(name, parent); }
    static Image Img(string name, Transform parent, bool active = true) { return Build.AddUi<Image>(name, parent, active); }
    static Transform Panel(string name, Transform parent, bool active) { return Build.Ui(name, parent, active).transform; }

    /// <summary>
    /// gm and player are dereferenced while building, through method groups such as gm.Continue and
    /// player.Click_Dash and through gm.cameraController.cam_Boss, so both must be non-null when
    /// this runs. pp is only touched inside click handlers.
    /// </summary>
    public static void Create(GameManager gm, PlayerController player, PostProcessingController pp)
    {
        // The root has no parent; every panel, popup, the menu character and the background
        // objects below hang from it.
        Transform root = Build.Ui("UI").transform;
        UIManager ui = root.gameObject.AddComponent<UIManager>();
        // Of the three cameras, only cam_UI gets the UI tag.
        ui.cam_UI = Build.Add<Camera>("cam_UI", root);
        ui.cam_UI.gameObject.tag = "UI";
        ui.cam_BG = Build.Add<Camera>("cam_BG", root);
        ui.cam_Popup = Build.Add<Camera>("cam_Popup", root);
        ui.ani_Main = Build.AddUi<Animator>("ani_Main", root);
        // The curve is 0 at time 0 and 1 at time 1. Keyframe(time, value) leaves both tangents at
        // zero, so the curve eases in and out instead of rising in a straight line.
        ui.curveBackgroundCamMove = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        // One epic entry per weapon type, in the order sword, spear, claw; the other WeaponData
        // fields keep their defaults.
        ui.epicData = new[] { new WeaponData { type = WEAPON_TYPE.SWORD }, new WeaponData { type = WEAPON_TYPE.SPEAR }, new WeaponData { type = WEAPON_TYPE.CLAW } };
        ui.panel_Background = Panel("panel_Background", root, true).gameObject;
        ui.panel_Collection = Panel("panel_Collection", root, false).gameObject;
        // The FPS component sits on text_FPS, but the Text it writes to is a separate object named
        // FPS made directly under the root.
        Build.Add<ShowFPS>("text_FPS", root).text = Build.Text("FPS", root);

        // The currencies along the top.
        Transform top = Panel("panel_Top", root, true);
        ui.text_SkullCount = Build.Text("text_SkullCount", top);
        ui.text_GoldSkullCount = Build.Text("text_GoldSkullCount", top);
        ui.text_SoulCount = Build.Text("text_SoulCount", top);
        ui.text_ChestCount = Build.Text("text_ChestCount", top);

        // Cross-panel references inside handlers, such as the world button showing
        // ui.panel_Worldmap before WorldMap has set it, are read in lambdas at click time. None of
        // these builders therefore needs another to have run first.
        Menu(ui, gm, pp, root);
        WorldMap(ui, gm, pp, root);
        Inventory(ui, pp, root);
        Chest(ui, root);
        Shop(ui, root);
        Option(ui, pp, root);
        InGame(ui, gm, player, pp, root);

        ui.panel_Popup = Panel("panel_Popup", root, false).gameObject;
        ui.text_Popup = Build.Text("text_Popup", ui.panel_Popup.transform);
        // Only No and Ok get HidePopup here; button_PopupYes is stored with no listener added in
        // this method.
        ui.obj_Popup_YesOrNo = Build.Ui("obj_Popup_YesOrNo", ui.panel_Popup.transform);
        ui.button_PopupYes = Build.Button("button_PopupYes", ui.obj_Popup_YesOrNo.transform);
        Build.Button("button_PopupNo", ui.obj_Popup_YesOrNo.transform, ui.HidePopup);
        ui.obj_Popup_Ok = Build.Ui("obj_Popup_Ok", ui.panel_Popup.transform);
        Build.Button("button_PopupOk", ui.obj_Popup_Ok.transform, ui.HidePopup);

        ui.ts_Tutorial = Panel("panel_Tutorial", root, false);
        // The explicit cast throws InvalidCastException if the object Build.Ui makes carries a
        // plain Transform instead of a RectTransform.
        ui.rtts_TutorialFinger = (RectTransform)Build.Ui("rtts_TutorialFinger", ui.ts_Tutorial).transform;
        ui.text_Tutorial = Tmp("text_Tutorial", ui.ts_Tutorial);

        ui.obj_BossPackage = Panel("popup_BossPackage", root, false).gameObject;
        Transform package = ui.obj_BossPackage.transform;
        ui.text_BossPackageTitle = Tmp("text_BossPackageTitle", package);
        ui.text_BossPackageWeaponName = Tmp("text_BossPackageWeaponName", package);
        ui.text_BossPackageWeaponLevel = Tmp("text_BossPackageWeaponLevel", package);
        ui.text_BossPackageWeaponMaxDmg = Tmp("text_BossPackageWeaponMaxDmg", package);
        ui.text_BossPackageWeaponMaxCri = Tmp("text_BossPackageWeaponMaxCri", package);
        ui.text_BossPackageWeaponSkillName = Tmp("text_BossPackageWeaponSkillName", package);
        ui.text_BossPackagePrice = Tmp("text_BossPackagePrice", package);
        // Three of each, built active; index i in one array matches index i in the others only by
        // the order in which they are built.
        ui.arrObj_TopIcon = Build.Many(3, i => Build.Ui("TopIcon" + i, package));
        ui.arrObj_WeaponIcon = Build.Many(3, i => Build.Ui("WeaponIcon" + i, package));
        ui.arrObj_BossPackageReward = Build.Many(3, i => Build.Ui("Reward" + i, package));
        // The buy handler is passed unwrapped, so unlike the close button it plays no click sound
        // from here.
        Build.Button("button_BuyBossPackage", package, ui.Click_BuyBossPakcage);
        Build.Button("button_BossPackage_Close", package, Click(() => ui.obj_BossPackage.SetActive(false)));

        ui.obj_Rate = Panel("popup_Rate", root, false).gameObject;
        Build.Button("button_Rate_Close", ui.obj_Rate.transform, Click(() => ui.obj_Rate.SetActive(false)));
        ui.obj_InApp_Loading = Panel("popup_InAppLoading", root, false).gameObject;

        // The hero shown on the menu and in the shop.
        ui.ts_Character = Build.Obj("MenuCharacter", root).transform;
        ui.ani_Character = ui.ts_Character.gameObject.AddComponent<Animator>();
        ui.ani_Character.AddClip("Move", 0.5f);
        // The weapon aura is parented to the menu character, so it moves with it.
        ui.ps_WeaponAura = MainScene.Aura("ps_WeaponAura", ui.ts_Character);
        ui.ts_Background_Camera = Build.Obj("BackgroundCamera", root).transform;
        // The shop background starts inactive, unlike the background camera object above it.
        ui.obj_Background_Shop = Build.Obj("obj_Background_Shop", root, false);
    }

    static void Menu(UIManager ui, GameManager gm, PostProcessingController pp, Transform root)
    {
        ui.panel_Menu = Panel("panel_Menu", root, false).gameObject;
        Transform menu = ui.panel_Menu.transform;
        // The world button and the world map's back button mirror each other. This one calls
        // SetMainMenu(false) and shows the map; the back button calls SetMainMenu() with its
        // default argument and hides the map.
        ui.button_Main_World = Build.Button("button_Main_World", menu, Click(() =>
        {
            ui.SetMainMenu(false);
            ui.panel_Worldmap.SetActive(true);
        }));
        // gm.Continue becomes a delegate at this point, which is one reason gm must already be
        // set.
        ui.button_Main_Continue = Build.Button("button_Main_Continue", menu, Click(gm.Continue));
        ui.button_Main_Inventory = Build.Button("button_Main_Inventory", menu, Click(() => ui.SetMainAnimator_Inventory(true)));
        ui.button_Main_Chest = Build.Button("button_Main_Chest", menu, Click(() => ui.SetMainAnimator_Chest(true)));
        ui.obj_Main_Chest_Badge = Build.Ui("obj_Main_Chest_Badge", ui.button_Main_Chest.transform);
        ui.text_BadgeCount = Build.Text("text_BadgeCount", ui.obj_Main_Chest_Badge.transform);
        ui.button_Main_Shop = Build.Button("button_Main_Shop", menu, Click(ui.Click_Shop));
        // Opening options turns the blur on; the shared close handler built in Option turns it off
        // again.
        ui.button_Main_Option = Build.Button("button_Main_Option", menu, Click(() =>
        {
            ui.panel_Option.SetActive(true);
            pp.SetBlur(true);
        }));
        // Build.Many passes the index as a lambda parameter, so each of the three buttons captures
        // its own i (0, 1, 2) and opens that package. The trailing false builds them inactive.
        ui.arrObj_BossPackageButton = Build.Many(3, i =>
            Build.Button("button_BossPackage" + i, menu, Click(() => ui.ShowBossPackagePopup(i)), false).gameObject);

        // The test-start controls: a 1-based floor to start at, and the infinity mode.
        gm.input_Floor = Build.AddUi<InputField>("input_Floor", menu);
        // Both start buttons call GameManager directly, without the click sound; the input box
        // above is stored on gm, not on ui.
        Build.Button("button_Debug_GameStart", menu, gm.Debug_GameStart);
        Build.Button("button_InfinityGameStart", menu, gm.InfinityGameStart);
    }

    static void WorldMap(UIManager ui, GameManager gm, PostProcessingController pp, Transform root)
    {
        // The map panel is stored twice on ui: as a GameObject for showing and hiding, and as its
        // UI_WorldMap component.
        UI_WorldMap map = Build.AddUi<UI_WorldMap>("panel_Worldmap", root, false);
        ui.panel_Worldmap = map.gameObject;
        ui.ui_Worldmap = map;
        // This reads gm.cameraController while building, so the camera controller must exist
        // before Create is called.
        map.camera_RT_Boss = gm.cameraController.cam_Boss;
        // Five tower buttons, each with an Image child named Image. Pressing tower i shows that
        // tower and blurs the background, and the tower close button below removes the blur.
        map.arrButton_Tower = Build.Many(5, i =>
        {
            Button tower = Build.Button("button_Tower" + i, map.transform, Click(() =>
            {
                map.ShowTower(i);
                pp.SetBlur(true);
            }));
            Img("Image", tower.transform);
            return tower;
        });
        Build.Button("button_Worldmap_Back", map.transform, Click(() =>
        {
            ui.SetMainMenu();
            map.gameObject.SetActive(false);
        }));
        // obj_Tower starts hidden, and all tower details below are its children, so hiding it
        // hides them together.
        map.obj_Tower = Build.Ui("obj_Tower", map.transform, false);
        Transform tower3 = map.obj_Tower.transform;
        map.text_TowerTitle = Build.Text("text_TowerTitle", tower3);
        map.text_Cooltime = Tmp("text_Cooltime", tower3);
        map.text_CooltimeCount = Tmp("text_CooltimeCount", tower3);
        // Three inactive boss objects, each with a SpriteRenderer and nothing else.
        map.arrObj_BossCharacter = Build.Many(3, i =>
        {
            GameObject boss = Build.Obj("BossCharacter" + i, tower3, false);
            boss.AddComponent<SpriteRenderer>();
            return boss;
        });
        Transform grid = Build.AddUi<GridLayoutGroup>("FloorGrid", tower3).transform;
        // Six floor buttons laid out by the grid; index i goes to Click_SelectFloorButton, with no
        // click sound.
        map.arrButton_Floor = Build.Many(6, i => Build.Button("button_Floor" + i, grid, () => map.Click_SelectFloorButton(i)));
        // Closing reverses the tower view: it hides the tower, removes the blur and disables the
        // same boss camera that was handed to map.camera_RT_Boss above.
        Build.Button("button_Tower_Close", tower3, Click(() =>
        {
            map.obj_Tower.SetActive(false);
            pp.SetBlur(false);
            gm.cameraController.cam_Boss.enabled = false;
        }));
    }

    static void Inventory(UIManager ui, PostProcessingController pp, Transform root)
    {
        // Two separate panels are built under the root, the inventory and its info panel, both
        // hidden at start. Most detail widgets belong to inv but live under the info panel.
        UI_Inventory inv = Build.AddUi<UI_Inventory>("panel_Inventory", root, false);
        ui.panel_Inventory = inv.gameObject;
        ui.uI_Inventory = inv;
        ui.panel_InventoryInfo = Panel("panel_InventoryInfo", root, false).gameObject;
        Transform info = ui.panel_InventoryInfo.transform;
        Transform t = inv.transform;

        // The tab order fixes the indexes used below: 0 weapon, 1 shield, 2 armor, 3 pet.
        inv.arrObj_Tab = new[] { Build.Ui("tab_Weapon", t), Build.Ui("tab_Shield", t), Build.Ui("tab_Armor", t), Build.Ui("tab_Pet", t) };
        // Tab button i calls Click_Tab(i), and its Image is kept so that arrImage_Tab[i] belongs
        // to the button for arrObj_Tab[i].
        inv.arrImage_Tab = Build.Many(4, i => Build.Button("button_Tab" + i, t, Click(() => inv.Click_Tab(i))).GetComponent<Image>());
        Build.Button("button_Inventory_Back", t, ui.Click_Inventory_Back);
        // Five grade colors at indexes 0 to 4: white for 0 to 2, red for 3 and green for 4.
        inv.arrColor_Grade = new[] { Color.white, Color.white, Color.white, Color.red, Color.green };

        // Weapon slots: 0 background, 1 selection, 2 icon, 3 equipped mark, 4 enchant.
        Transform weapons = inv.arrObj_Tab[0].transform;
        // Twenty weapon slots; each slot button passes its own index to Click_WeaponSlot.
        inv.arrButtonWeaponSlot = Build.Many(20, i =>
        {
            Button slot = Build.Button("slot_Weapon" + i, weapons, () => inv.Click_WeaponSlot(i));
            Img("IconBG", slot.transform);
            Build.Ui("Select", slot.transform, false);
            Img("Icon", slot.transform);
            Build.Ui("Equiped", slot.transform, false);
            Build.Text("Enchant", slot.transform);
            return slot;
        });
        // These three arrays pick slot children by position (0, 2, 4), so the order in which the
        // slot lambda adds its five children must not change. For example,
        // arrImageWeaponSlotIcon[7] is child 2 of slot_Weapon7, its Icon, and adding a child
        // before it would shift that to Select.
        inv.arrImageWeaponSlotIconBG = Build.Many(inv.arrButtonWeaponSlot.Length, i => inv.arrButtonWeaponSlot[i].transform.GetChild(0).GetComponent<Image>());
        inv.arrImageWeaponSlotIcon = Build.Many(inv.arrButtonWeaponSlot.Length, i => inv.arrButtonWeaponSlot[i].transform.GetChild(2).GetComponent<Image>());
        inv.arrText_WeaponEnchant = Build.Many(inv.arrButtonWeaponSlot.Length, i => inv.arrButtonWeaponSlot[i].transform.GetChild(4).GetComponent<Text>());

        Transform shields = inv.arrObj_Tab[1].transform, armors = inv.arrObj_Tab[2].transform;
        // The shield and armor tabs each get 12 slots, four tier frames and four fill icons; the
        // handler names are used exactly as declared.
        inv.arrButtonShieldSlot = Build.Many(12, i => Build.Button("slot_Shield" + i, shields, () => inv.Click_SheildSlot(i)));
        inv.arrImage_ShieldTierFrame = Build.Many(4, i => Img("ShieldTierFrame" + i, shields));
        inv.arrObj_ShieldTierFillIcon = Build.Many(4, i => Build.Ui("ShieldTierFill" + i, shields));
        inv.arrButtonArmorSlot = Build.Many(12, i => Build.Button("slot_Armor" + i, armors, () => inv.Click_ArmorSlot(i)));
        inv.arrImage_ArmorTierFrame = Build.Many(4, i => Img("ArmorTierFrame" + i, armors));
        inv.arrObj_ArmorTierFillIcon = Build.Many(4, i => Build.Ui("ArmorTierFill" + i, armors));
        inv.arrPet = Build.Many(5, i =>
        {
            // Each pet slot is a button carrying a UI_Pet, and its Select marker starts hidden.
            UI_Pet pet = Build.Button("slot_Pet" + i, inv.arrObj_Tab[3].transform, Click(() => inv.Click_PetSlot(i))).gameObject.AddComponent<UI_Pet>();
            pet.obj_Select = Build.Ui("Select", pet.transform, false);
            pet.text_Name = Tmp("text_Name", pet.transform);
            pet.text_Subtitle = Tmp("text_Subtitle", pet.transform);
            return pet;
        });

        // The info side: the shared part, the weapon part and the shield and armor part share one
        // group that the pet tab hides.
        Transform group = Build.Ui("InfoGroup", info).transform;
        inv.text_InfoName = Build.Text("text_InfoName", group);
        inv.text_InfoItemLevel = Build.Text("text_InfoItemLevel", group);
        inv.text_InfoType = Build.Text("text_InfoType", group);
        inv.text_InfoEnchant = Build.Text("text_InfoEnchant", group);
        inv.obj_WeaponInfo = Build.Ui("obj_WeaponInfo", group);
        inv.text_InfoDamage = Tmp("text_InfoDamage", inv.obj_WeaponInfo.transform);
        inv.text_InfoCritical = Tmp("text_InfoCritical", inv.obj_WeaponInfo.transform);
        inv.text_InfoSkill = Tmp("text_InfoSkill", inv.obj_WeaponInfo.transform);
        inv.obj_ShieldAndArmorInfo = Build.Ui("obj_ShieldAndArmorInfo", group);
        inv.text_InfoShieldAndArmorSkill = Build.Text("text_InfoShieldAndArmorSkill", inv.obj_ShieldAndArmorInfo.transform);
        inv.arrText_InfoShieldAndArmorPassiveSkill = Build.Many(3, i => Build.Text("text_InfoPassive" + i, inv.obj_ShieldAndArmorInfo.transform));
        // The pet info is a sibling of the group, not inside it, so hiding the group leaves the
        // pet info untouched.
        inv.obj_PetInfo = Build.Ui("obj_PetInfo", info);
        inv.text_Pet_Info_Name = Tmp("text_Pet_Info_Name", inv.obj_PetInfo.transform);
        inv.text_Pet_Info_Subtitle = Tmp("text_Pet_Info_Subtitle", inv.obj_PetInfo.transform);
        inv.text_Pet_Info_Discription = Tmp("text_Pet_Info_Discription", inv.obj_PetInfo.transform);
        // Devil power and the shop button sit directly on the info panel, outside both the group
        // and the pet info.
        inv.text_DevilPower = Build.Text("text_DevilPower", info);
        Build.Button("button_Inventory_Shop", info, Click(inv.BoxOpen));

        // The weapon buttons, and the box button of the shield and armor tabs (300 gold skulls).
        inv.obj_WeaponButtons = Build.Ui("obj_WeaponButtons", info);
        Transform buttons = inv.obj_WeaponButtons.transform;
        // Equip is wired without the click sound. Reinforcement, dismantle and reroll each open
        // their panel through inv and then blur the background.
        Build.Button("button_Equip", buttons, inv.Click_EquipButton);
        inv.button_Reinforcement = Build.Button("button_Reinforcement", buttons, Click(() => { inv.Click_Enchant(); pp.SetBlur(true); }));
        inv.button_Disassemble = Build.Button("button_Disassemble", buttons, Click(() => { inv.Click_Destroy(); pp.SetBlur(true); }));
        Build.Button("button_Reroll", buttons, Click(() => { inv.Click_Reroll(); pp.SetBlur(true); }));
        // The field for the shield and armor buttons holds the AddBox button's own GameObject.
        inv.obj_ShieldAndArmorButtons = Build.Button("button_AddBox", info, Click(inv.Callback_AddBox)).gameObject;

        // The enchant, dismantle and reroll panels: each shows its price text first.
        inv.obj_Blind = Build.Ui("obj_Blind", info, false);
        // Closing the blind calls DisableBlind and removes the blur that the reinforcement,
        // dismantle and reroll buttons turned on.
        Build.Button("button_Blind_Close", inv.obj_Blind.transform, Click(() => { inv.DisableBlind(); pp.SetBlur(false); }));
        inv.obj_Title = Build.Ui("obj_Title", info, false);
        inv.text_Title = Build.Text("text_Title", inv.obj_Title.transform);
        inv.obj_Enchant = Build.Ui("panel_Enchant", info, false);
        Build.Text("text_EnchantSoul", inv.obj_Enchant.transform);
        Build.Button("button_EnchantConfirm", inv.obj_Enchant.transform, inv.Callback_Enchant);
        inv.obj_Destroy = Build.Ui("panel_Destroy", info, false);
        Build.Text("text_DestroySoul", inv.obj_Destroy.transform);
        Build.Text("text_DestroySoulAD", inv.obj_Destroy.transform);
        // Both dismantle confirmations go through ShowDestroyPopup: false for the plain button and
        // true for the AD button.
        Build.Button("button_DestroyConfirm", inv.obj_Destroy.transform, () => inv.ShowDestroyPopup(false));
        Build.Button("button_DestroyAD", inv.obj_Destroy.transform, () => inv.ShowDestroyPopup(true));
        inv.image_DestroyCheckbox = Build.Button("button_DestroyCheckbox", inv.obj_Destroy.transform, inv.Click_DestroyCheckBox).GetComponent<Image>();
        inv.obj_Reroll = Build.Ui("panel_Reroll", info, false);
        Build.Text("text_RerollSkull", inv.obj_Reroll.transform);
        // The reroll handler takes a currency index: 0 for skulls and 1 for gold skulls.
        inv.button_Reroll_Skull = Build.Button("button_Reroll_Skull", inv.obj_Reroll.transform, () => inv.Callback_Reroll(0));
        inv.button_Reroll_GoldSkull = Build.Button("button_Reroll_GoldSkull", inv.obj_Reroll.transform, () => inv.Callback_Reroll(1));
        inv.text_Reroll_Damage_Max = Tmp("text_Reroll_Damage_Max", inv.obj_Reroll.transform);
        inv.text_Reroll_Critical_Max = Tmp("text_Reroll_Critical_Max", inv.obj_Reroll.transform);
        inv.obj_BigHit = Build.Ui("popup_BigHit", info, false);
        // The big-hit button only hides its own popup.
        inv.button_BigHit = Build.Button("button_BigHit", inv.obj_BigHit.transform, Click(() => inv.obj_BigHit.SetActive(false)));
        inv.text_BigHitTitle = Tmp("text_BigHitTitle", inv.obj_BigHit.transform);
        inv.text_BigHitCount = Tmp("text_BigHitCount", inv.obj_BigHit.transform);
        inv.text_BigHitDescription = Tmp("text_BigHitDescription", inv.obj_BigHit.transform);

        // The card a shield or armor box gives, shown over every panel.
        inv.boxOpen = Build.AddUi<UI_ShieldAndArmorBoxOpen>("popup_BoxOpen", root, false);
        inv.boxOpen.image_Icon = Img("image_Icon", inv.boxOpen.transform);
        inv.boxOpen.text_Name = Build.Text("text_Name", inv.boxOpen.transform);
        inv.boxOpen.text_Level = Build.Text("text_Level", inv.boxOpen.transform);
        Build.Button("button_BoxOpen_Close", inv.boxOpen.transform, Click(() => inv.boxOpen.gameObject.SetActive(false)));
    }


    static void Chest(UIManager ui, Transform root)
    {
        // The chest panel starts hidden, as does its weapon reveal part. Open and Back are wired
        // without the click sound.
        UI_Chest chest = Build.AddUi<UI_Chest>("panel_Chest", root, false);
        ui.panel_Chest = chest.gameObject;
        ui.ui_Chest = chest;
        chest.text_ChestCount = Build.Text("text_ChestCount", chest.transform);
        chest.button_Open = Build.Button("button_Chest_Open", chest.transform, chest.Click_Open);
        chest.obj_Weapon = Build.Ui("obj_Weapon", chest.transform, false);
        chest.image_WeaponIcon = Img("image_WeaponIcon", chest.obj_Weapon.transform);
        chest.text_WeaponName = Build.Text("text_WeaponName", chest.obj_Weapon.transform);
        Build.Button("button_Chest_Back", chest.transform, ui.Click_Chest_Back);
    }

    /// <summary> Shop offers answer on pointer up, so a scroll over them buys nothing. </summary>
    static Button Offer(string name, Transform parent, UnityAction action)
    {
        // No onClick listener is added; the action runs only through UI_Shop_Button's OnPressUp.
        Button b = Build.Button(name, parent);
        b.gameObject.AddComponent<UI_Shop_Button>().OnPressUp.AddListener(action);
        return b;
    }

    static void Shop(UIManager ui, Transform root)
    {
        UI_Shop shop = Build.AddUi<UI_Shop>("panel_Shop", root, false);
        ui.panel_Shop = shop.gameObject;
        // panel_Shop and obj_UI_Shop refer to the same object.
        ui.obj_UI_Shop = shop.gameObject;
        ui.uI_Shop = shop;
        Transform t = shop.transform;
        for (int i = 0; i < 3; i++)
        {
            // A for-loop variable is shared by every closure made in that loop. Without this copy,
            // each offer would see the value left after the loop ends (3 here, 5 below) instead of
            // its own index.
            int n = i;
            Offer("shop_WhiteSkull" + i, t, () => shop.Click_Buy_White_Skull(n));
        }
        for (int i = 0; i < 5; i++)
        {
            int n = i;
            // Gold skull and box offers are built in the same loop, so index n is the same tier
            // for both.
            Offer("shop_GoldSkull" + i, t, () => shop.Click_Buy_Gold_Skull(n));
            Offer("shop_Box" + i, t, () => shop.Click_Buy_Box(n));
        }
        // Only package and pet offers are stored, because their bought state is shown through the
        // children added below.
        shop.arrButton_Package = Build.Many(3, i => Offer("shop_Package" + i, t, () => shop.Click_Buy_Package(i)));
        shop.arrButton_Pet = Build.Many(5, i => Offer("shop_Pet" + i, t, () => shop.Click_Buy_Pet(i)));
        // Each stored offer gets two children: index 0 On, built active, and index 1 Bought, built
        // hidden.
        GameObject[] OnOff(Button b) { return new[] { Build.Ui("On", b.transform), Build.Ui("Bought", b.transform, false) }; }
        // The fixed indexes 0 to 2 and 0 to 4 depend on the counts of 3 and 5 passed to Build.Many
        // above.
        shop.arrObj_Package1OnOff = OnOff(shop.arrButton_Package[0]);
        shop.arrObj_Package2OnOff = OnOff(shop.arrButton_Package[1]);
        shop.arrObj_Package3OnOff = OnOff(shop.arrButton_Package[2]);
        shop.arrObj_Pet1OnOff = OnOff(shop.arrButton_Pet[0]);
        shop.arrObj_Pet2OnOff = OnOff(shop.arrButton_Pet[1]);
        shop.arrObj_Pet3OnOff = OnOff(shop.arrButton_Pet[2]);
        shop.arrObj_Pet4OnOff = OnOff(shop.arrButton_Pet[3]);
        shop.arrObj_Pet5OnOff = OnOff(shop.arrButton_Pet[4]);

        // The confirm popup is a child of the shop panel, so hiding the shop hides it too. Yes,
        // Cash and GoldSkull get no listener here.
        UI_Popup_Shop popup = Build.AddUi<UI_Popup_Shop>("popup_Shop", t, false);
        shop.popup_Shop = popup;
        popup.text_Offer = Build.Text("text_Offer", popup.transform);
        popup.button_Yes = Build.Button("button_Shop_Yes", popup.transform);
        popup.button_Cash = Build.Button("button_Shop_Cash", popup.transform);
        popup.button_GoldSkull = Build.Button("button_Shop_GoldSkull", popup.transform);
        Build.Button("button_Shop_No", popup.transform, Click(() => popup.gameObject.SetActive(false)));

        // The back button hangs from the root, not from the shop, and starts hidden.
        ui.obj_Shop_BackButton = Build.Button("button_Shop_Back", root, Click(ui.Click_Shop_Back), false).gameObject;
    }

    static void Option(UIManager ui, PostProcessingController pp, Transform root)
    {
        UI_Option option = Build.AddUi<UI_Option>("panel_Option", root, false);
        ui.panel_Option = option.gameObject;
        ui.ui_Option = option;
        option.gameObject.AddComponent<AnimationEvent>();
        Animator animator = option.gameObject.AddComponent<Animator>();
        // The Close clip carries a Deactive event at 0.3, the same value passed to AddClip. The
        // AnimationEvent component sits on the same object as the animator.
        animator.AddClip("Close", 0.3f).Event(0.3f, "Deactive");
        // This one close path calls option.Close, starts the Close animation and removes the blur.
        // Both the close button and resume use it.
        UnityAction close = () =>
        {
            option.Close();
            animator.SetTrigger("Close");
            pp.SetBlur(false);
        };
        option.obj_Credits = Build.Ui("obj_Credits", option.transform, false);
        Build.Text("text_Credits", option.obj_Credits.transform, "Tower climbing action game");
        Build.Button("button_Credits", option.transform, Click(() => option.obj_Credits.SetActive(true)));
        // The close button plays no click sound.
        Build.Button("button_Option_Close", option.transform, close);
        // Resume first calls Click_Resume and then closes the panel the same way the close button
        // does.
        Build.Button("button_Resume", option.transform, () =>
        {
            ui.Click_Resume();
            close();
        });
        Build.Button("button_ExitTower", option.transform, Click(ui.Click_ExitTower));
        // IapManager.Instance is read only when the button is pressed.
        Build.Button("button_RestorePurchases", option.transform, Click(() => IapManager.Instance.RestorePurchases()));
        Build.Button("button_Quit", option.transform, Click(ui.Exit));
    }

    static void InGame(UIManager ui, GameManager gm, PlayerController player, PostProcessingController pp, Transform root)
    {
        // The action buttons: dash and attack answer on press, defence guards while held.
        ui.panel_ActionButtons = Panel("panel_ActionButtons", root, true).gameObject;
        Transform grid = Build.AddUi<GridLayoutGroup>("ActionGrid", ui.panel_ActionButtons.transform).transform;
        // Dash and attack get their actions through UI_Button.OnPressDown; no listener is added to
        // the Button's own onClick.
        ui.button_Dash = Build.Button("button_Dash", grid);
        ui.button_Dash.gameObject.AddComponent<UI_Button>().OnPressDown.AddListener(player.Click_Dash);
        ui.button_Deffense = Build.Button("button_Deffense", grid);
        ui.sc_Button_Deffense = ui.button_Deffense.gameObject.AddComponent<Button_Deffense>();
        ui.button_Attack = Build.Button("button_Attack", grid);
        UI_Button attack = ui.button_Attack.gameObject.AddComponent<UI_Button>();
        // Only the attack button is marked as the auto button.
        attack.isAutoButton = true;
        attack.OnPressDown.AddListener(player.Click_Attack);
        // The three button images are the buttons' own Images, while the two Cooltime images are
        // separate children; attack has none.
        ui.image_DashButton = ui.button_Dash.GetComponent<Image>();
        ui.image_DeffenseButton = ui.button_Deffense.GetComponent<Image>();
        ui.image_AttackButton = ui.button_Attack.GetComponent<Image>();
        ui.image_CooltimeDashButton = Img("Cooltime", ui.button_Dash.transform);
        ui.image_CooltimeDeffenseButton = Img("Cooltime", ui.button_Deffense.transform);
        Build.Button("button_Auto", ui.panel_ActionButtons.transform, ui.Click_Auto);
        ui.text_Auto = Build.Text("text_Auto", ui.panel_ActionButtons.transform);

        ui.panel_SkillButtons = Panel("panel_SkillButtons", root, true).gameObject;
        // The two arrays and the SKILLBUTTON cast are all indexed by i, so index 0 dash, 1 defence
        // and 2 attack must line up with the enum values 0 to 2.
        UnityAction[] skills = { player.Click_DashSkill, player.Click_DeffenseSkill, player.Click_AttackSkill };
        string[] names = { "button_DashSkill", "button_DeffenseSkill", "button_AttackSkill" };
        ui.arrSkillButton = Build.Many(3, i =>
        {
            UI_SkillButton skill = Build.AddUi<UI_SkillButton>("SkillButton" + i, ui.panel_SkillButtons.transform);
            skill.type = (UI_SkillButton.SKILLBUTTON)i;
            skill.button = Build.Button(names[i], skill.transform, skills[i]);
            // Each skill gets three gauge and three bubble images; sprite 0 is the empty bubble
            // and sprite 1 the full one.
            skill.arrImage_Gage = Build.Many(3, j => Img("Gage" + j, skill.transform));
            skill.arrImage_Bubble = Build.Many(3, j => Img("Bubble" + j, skill.transform));
            skill.arrSprite_Bubble = new[] { new Sprite("bubble_empty"), new Sprite("bubble_full") };
            return skill;
        });

        UI_InGame ingame = Build.AddUi<UI_InGame>("panel_InGame", root, false);
        ui.ingame = ingame;
        // ui.ingame and obj_InGameUI refer to the same panel.
        ui.obj_InGameUI = ingame.gameObject;
        Transform t = ingame.transform;
        ui.text_InGameTitle = Build.Text("text_InGameTitle", t);
        ui.text_InGameFloorCount = Build.Text("text_InGameFloorCount", t);
        ui.text_InGameSkullCount = Build.Text("text_InGameSkullCount", t);
        ui.text_InGameChestCount = Build.Text("text_InGameChestCount", t);
        ingame.obj_NamedCount = Build.Ui("obj_NamedCount", t);
        // The counters are inactive Animator objects: 3 named icons and 54 minion icons.
        ui.arrObj_InGameNamed = Build.Many(3, i => Build.AddUi<Animator>("NamedIcon" + i, ingame.obj_NamedCount.transform, false));
        ingame.obj_MinionCount = Build.Ui("obj_MinionCount", t);
        ui.arrObj_InGameMinion = Build.Many(54, i => Build.AddUi<Animator>("MinionIcon" + i, ingame.obj_MinionCount.transform, false));
        // Pause shows the options panel and calls Click_Pause; the options resume button later
        // calls Click_Resume and closes that panel.
        ingame.button_pause = Build.Button("button_Pause", t, Click(() =>
        {
            ui.panel_Option.SetActive(true);
            ui.Click_Pause();
        }));
        ingame.obj_Result = Build.Ui("panel_Result", t, false);
        Transform result = ingame.obj_Result.transform;
        ingame.text_ResultTitle = Build.Text("text_ResultTitle", result);
        ingame.text_ResultSkull = Build.Text("text_ResultSkull", result);
        ingame.text_ResultSkullFactor = Build.Text("text_ResultSkullFactor", result);
        ingame.text_ResultSkullFactorResult = Build.Text("text_ResultSkullFactorResult", result);
        // Click_ResultButton gets false from the OK button and true from the AD button.
        ingame.button_ResultOK = Build.Button("button_ResultOK", result, () => ingame.Click_ResultButton(false));
        ingame.button_ResultAD = Build.Button("button_ResultAD", result, () => ingame.Click_ResultButton(true));
        ingame.ts_GridResultChest = Build.Ui("ResultChestGrid", result).transform;
        // The chest prefab gets a RectTransform and an Image so it can be shown inside the result
        // grid.
        ingame.pref_ResultChest = Build.Prefab("ResultChest");
        ingame.pref_ResultChest.AddComponent<RectTransform>();
        ingame.pref_ResultChest.AddComponent<Image>();
        // Four icon entries, each given as a min and max pair. The pairs rise in order and do not
        // overlap, and the first uses the negative pair -2 and -1.
        ingame.arrIcons = new[]
        {
            new UI_InGame.ChestIcon { minNum = -2, maxNum = -1, sprite = Build.Blank },
            new UI_InGame.ChestIcon { minNum = 100000, maxNum = 100009, sprite = Build.Blank },
            new UI_InGame.ChestIcon { minNum = 1000000, maxNum = 1000017, sprite = Build.Blank },
            new UI_InGame.ChestIcon { minNum = 10000000, maxNum = 10000017, sprite = Build.Blank },
        };

        // Hearts, the boss bar, the GO sign and the turn text.
        ui.arrObj_Heart = Build.Many(8, i => Build.Ui("Heart" + i, t));
        // The boss bar starts hidden, and its five children appear and disappear with it.
        ui.obj_BossHP = Build.Ui("obj_BossHP", t, false);
        ui.image_BossHP = Img("image_BossHP", ui.obj_BossHP.transform);
        ui.text_BossHP = Build.Text("text_BossHP", ui.obj_BossHP.transform);
        ui.image_BossTime = Img("image_BossTime", ui.obj_BossHP.transform);
        ui.text_BossCountDown = Build.Text("text_BossCountDown", ui.obj_BossHP.transform);
        ui.text_BossCountDownEffect = Build.Text("text_BossCountDownEffect", ui.obj_BossHP.transform);
        ui.obj_GO = Build.Ui("obj_GO", t, false);
        Build.Text("text_GO", ui.obj_GO.transform, "GO");
        // AutoOnOff on obj_GO targets the GO_Arrow child with a loopTime of 0.5; the GO text is
        // not its target.
        AutoOnOff blink = ui.obj_GO.AddComponent<AutoOnOff>();
        blink.obj_Target = Build.Ui("GO_Arrow", ui.obj_GO.transform);
        blink.loopTime = 0.5f;
        ui.text_Turn = Build.Text("text_Turn", t);
        // Build.Text is called without an active flag here, so the turn text is hidden right after
        // it is built.
        ui.text_Turn.gameObject.SetActive(false);
    }
}
