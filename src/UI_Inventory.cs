/*
 * Drives the inventory screen. It shows the weapon, shield, armor and pet tabs, fills slot grids
 * and an info panel from the InventoryManager lists, and runs the weapon enchant, dismantle and
 * stat-reroll flows. Selected and equipped indices live in fields, and the equipped ones are
 * persisted through ObscuredPrefs; Initialize runs on every enable and after each dismantle,
 * reloads them and rebuilds the whole view. SetEnchantNeedSoul, SetDestroyGetSoul and
 * SetRerollNeedSkull compute cached costs from selectedItem, so they must run after the selection
 * changes and before a panel shows or spends those costs. A dismantle goes through an optional
 * popup, then an optional rewarded video, then Callback_AD_Destroy, with the ad choice carried in
 * isWithAD.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using TMPro;

/// <summary>
/// Reads every item from InventoryManager.instance and moves currency through GameManager.instance,
/// so both singletons must exist before the component is enabled.
/// </summary>
public class UI_Inventory : MonoBehaviour
{
    [Header("Tab")]
    public GameObject[] arrObj_Tab;
    /// <summary>
    /// Tab background images, one per tab; SetTabBG gives the chosen one sprite_TabOn and all the
    /// others sprite_TabOff.
    /// </summary>
    public Image[] arrImage_Tab;
    public Sprite sprite_TabOn;
    public Sprite sprite_TabOff;

    [Header("-- Bottom Button")]
    public Button button_Reinforcement;
    public Button button_Disassemble;
    public GameObject obj_WeaponButtons;
    /// <summary>
    /// Shown on the shield and armor tabs; its Button component is interactable only while
    /// goldSkullCount is at least 300, the price Callback_AddBox charges.
    /// </summary>
    public GameObject obj_ShieldAndArmorButtons;

    [Space]
    public Color[] arrColor_Grade;

    /// <summary>
    /// Item whose details the info panel shows and whose weapon costs are cached; the cost methods
    /// cast it to Weapon, so it must hold a weapon whenever they run.
    /// </summary>
    private Item selectedItem;

    /// <summary>
    /// Slot indices into listItem, listShield and listArmor under the cursor; a second click on the
    /// same index equips that item.
    /// </summary>
    private int selectedWeaponNum;
    private int selectedShieldNum;
    private int selectedArmorNum;

    [SerializeField]
    private int equipedWeaponNum;
    private int equipedShieldNum;
    private int equipedArmorNum;

    /// <summary>
    /// Cached amounts: soul price of the next enchant, souls gained by the pending dismantle before
    /// any ad doubling, and skull price of a skull reroll.
    /// </summary>
    private int enchantNeedSoul;
    private int destroyGetSoul;
    private int rerollNeedSkull;

    /// <summary>
    /// Current tab, set by Click_Tab from the tab index; equip, enchant, dismantle and the panel
    /// visibility in SetInfo all branch on it.
    /// </summary>
    public INVENTORY_STATE state;

    public GameObject obj_Blind;

    public GameObject obj_Info;
    [Header("Info")]
    public Text text_InfoName;
    public Image image_InfoIcon;
    public Text text_InfoEnchant;
    public Text text_InfoType;
    public TextMeshProUGUI text_InfoDamage;
    public Text text_InfoItemLevel;
    public TextMeshProUGUI text_InfoSkill;
    public TextMeshProUGUI text_InfoCritical;
    public RectTransform ts_equiped;
    public Image image_InfoIconBG;
    public Text text_InfoShieldAndArmorSkill;
    public Text[] arrText_InfoShieldAndArmorPassiveSkill;

    public GameObject obj_WeaponInfo;
    public GameObject obj_ShieldAndArmorInfo;
    public GameObject obj_PetInfo;
    public Image image_Pet_Info_Icon_Left;
    public Image image_Pet_Info_Icon_Left_Frame;
    public TextMeshProUGUI text_Pet_Info_Name;
    public TextMeshProUGUI text_Pet_Info_Subtitle;
    public TextMeshProUGUI text_Pet_Info_Discription;
    public Image image_Pet_Info_Icon_Right;
    public Sprite[] arrSprite_Pet_Icon;
    public Sprite[] arrSprite_Pet_Icon_Frame;
    public Sprite[] arrSprite_Pet_Icon_Right;
    public Text text_DevilPower;

    [Header("Weapon")]
    public Button[] arrButtonWeaponSlot;
    public Image[] arrImageWeaponSlotIcon;
    public Image[] arrImageWeaponSlotIconBG;
    public Sprite[] arrSprite_WeaponSlotIconBG;
    public Text[] arrText_WeaponEnchant;

    [Header("Shield")]
    public Button[] arrButtonShieldSlot;
    /// <summary>
    /// Tier frames indexed by grade value; each fillAmount is the share of that grade's shields
    /// owned.
    /// </summary>
    public Image[] arrImage_ShieldTierFrame;
    /// <summary>
    /// Each icon is shown only while the frame at the same index is full.
    /// </summary>
    public GameObject[] arrObj_ShieldTierFillIcon;

    [Header("Armor")]
    public Button[] arrButtonArmorSlot;
    public Image[] arrImage_ArmorTierFrame;
    public GameObject[] arrObj_ArmorTierFillIcon;

    [Header("Pet")]
    public UI_Pet[] arrPet;
    /// <summary>
    /// Pet shown when the pet tab opens; Initialize resets it to 0 and Click_PetSlot changes it.
    /// </summary>
    private int currentSelectPetNum;

    [Header("Character Parts")]
    public GameObject obj_Character;
    public SpriteRenderer srWeapon;
    public SpriteRenderer srShield;
    public SpriteRenderer srHead;
    public SpriteRenderer srBody;
    public SpriteRenderer srLegL;
    public SpriteRenderer srLegR;

    [Header("In Inventory")]
    public GameObject obj_blind;
    public GameObject obj_Enchant;
    public GameObject obj_Destroy;
    public GameObject obj_Reroll;
    public GameObject obj_Title;
    public Text text_Title;

    [Header("Destroy Checkbox")]
    public Image image_DestroyCheckbox;
    public Sprite[] arrSprite_DestroyCheckbox;
    /// <summary>
    /// When true, a dismantle targets every unequipped weapon of the selected grade rather than
    /// only the selected one; Click_Destroy sets it back to false each time the overlay opens.
    /// </summary>
    private bool isDestroyCheckboxOn;

    public UI_ShieldAndArmorBoxOpen boxOpen;

    [Header("Reroll Guage")]
    public Image image_DamageGuage;
    public Image image_CriticalGuage;
    public Button button_Reroll_Skull;
    public Button button_Reroll_GoldSkull;
    public GameObject obj_Reroll_Damage_Effect;
    public GameObject obj_Reroll_Critical_Effect;
    public TextMeshProUGUI text_Reroll_Damage_Max;
    public TextMeshProUGUI text_Reroll_Critical_Max;

    [Header("BigHit")]
    public Image image_BigHitBackground;
    public GameObject obj_BigHit;
    public Button button_BigHit;
    public Image image_BigHit;
    public Sprite sprite_BigHit_Destroy;
    public Sprite sprite_BigHit_Enchant;
    public TextMeshProUGUI text_BigHitTitle;
    public TextMeshProUGUI text_BigHitCount;
    public TextMeshProUGUI text_BigHitDescription;

    /// <summary>
    /// Multiplier per grade value, five entries, used for the skull reroll price.
    /// </summary>
    private readonly float[] arrGradeFactor = new float[] { 1f, 1.2f, 1.5f, 2f, 3f };
    /// <summary>
    /// Color tags per grade value, wrapped around localized grade names in the item level line and
    /// in the dismantle popups.
    /// </summary>
    private readonly string[] arrGradeColorHex = new string[] { "#0088FFFF", "#A600FFFF", "#FF8400FF", "#E91000FF", "#16BD00FF" };
    /// <summary>
    /// Armor passive percents: the row is the armor num minus 1 and the column is the passive's
    /// position in that armor's listPassive. SetInfo formats them into the localized passive text.
    /// </summary>
    private readonly int[,] arrArmorPassivePercent = new int[,]{ {10, 0, 0}
                                                               , {10, 0, 0}
                                                               , {10, 0, 0}
                                                               , {15, 0, 0}
                                                               , {25, 0, 0}
                                                               , {25, 0, 0}
                                                               , {25, 0, 0}
                                                               , {50,10, 0}
                                                               , {50,10, 0}
                                                               , {50,10, 0}
                                                               , {100, 10, 0} };
    /// <summary>
    /// Same layout as the armor table, for shields: the row is num minus 1 and the column is the
    /// passive's position.
    /// </summary>
    private readonly int[,] arrShieldPassivePercent = new int[,]{ {50 , 0, 0}
                                                                , {10 , 0, 0}
                                                                , {3  , 0, 0}
                                                                , {10 , 0, 0}
                                                                , {100, 0, 0}
                                                                , {20 , 0, 0}
                                                                , {6  , 0, 0}
                                                                , {200,10, 0}
                                                                , {30 ,10, 0}
                                                                , {10, 10, 0}      
                                                                , {300, 40, 15} };

    /// <summary>
    /// RefreshShieldAndArmorTab invokes the two Initialize events together after refilling the
    /// frames, so listeners set in the Inspector can rebuild the shield and armor slot buttons.
    /// </summary>
    public UnityEngine.Events.UnityEvent event_InitializeShieldButtons;
    public UnityEngine.Events.UnityEvent event_NonSelectShieldButtons;
    public UnityEngine.Events.UnityEvent event_InitializeArmorButtons;
    public UnityEngine.Events.UnityEvent event_NonSelectArmorButtons;

    /// <summary>
    /// Set by ShowDestroyPopup and read by Callback_Destroy and Callback_AD_Destroy, because the
    /// popup callback takes no arguments. When it is true the reward is doubled and, unless the
    /// NoAds pref is set, a video is shown first.
    /// </summary>
    private bool isWithAD;

    /// <summary>
    /// Entry of listItem at the equipped index; the as-cast gives null if that entry isn't a
    /// Weapon. It is read anew on each access, so it follows equipedWeaponNum as that field
    /// changes.
    /// </summary>
    private Weapon equipedWeapon
    {
        get
        {
            return InventoryManager.instance.listItem[equipedWeaponNum] as Weapon;
        }
    }

    /// <summary>
    /// Rebuilds the screen each time it becomes active, so slots, markers and costs reflect any
    /// changes made while it was hidden.
    /// </summary>
    private void OnEnable()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Selection starts on the equipped item of each kind, which is why the disassemble button
        // starts disabled below.
        equipedWeaponNum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("EquipedWeaponNum", 0);
        selectedWeaponNum = equipedWeaponNum;
        equipedShieldNum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("EquipedShieldNum", 0);
        selectedShieldNum = equipedShieldNum;
        equipedArmorNum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("EquipedArmorNum", 0);
        selectedArmorNum = equipedArmorNum;

        currentSelectPetNum = 0;

        // Opening the weapon tab first sets state, which SetInfo below uses to choose the visible
        // panel.
        Click_Tab(0);

        obj_Blind.SetActive(false);
        obj_Enchant.SetActive(false);
        obj_Destroy.SetActive(false);
        obj_Reroll.SetActive(false);
        obj_Title.SetActive(false);

        // selectedItem must be a Weapon before the cost methods at the end run, because they cast
        // it.
        selectedItem = equipedWeapon;
        SelectSlot(ITEM_TYPE.WEAPON, selectedWeaponNum);
        // EquipedSlot persists the index, marks the slot, updates InventoryManager.equipedWeapon
        // and redraws the character parts.
        EquipedSlot(ITEM_TYPE.WEAPON, equipedWeaponNum);
        SelectSlot(ITEM_TYPE.SHIELD, selectedShieldNum);
        EquipedSlot(ITEM_TYPE.SHIELD, equipedShieldNum);
       
        SetInfo(selectedItem);
        


        // Slots past the list length are shown empty and can't be clicked. Each listItem entry up
        // to the slot count is read as a Weapon, and its grade value picks the background sprite.
        for (int i = 0; i < arrButtonWeaponSlot.Length; ++i)
        {
            if (i < InventoryManager.instance.listItem.Count)
            {
                Weapon weapon = InventoryManager.instance.listItem[i] as Weapon;
                arrImageWeaponSlotIconBG[i].enabled = true;
                arrImageWeaponSlotIconBG[i].sprite = arrSprite_WeaponSlotIconBG[(int)weapon.grade];
                arrImageWeaponSlotIcon[i].sprite = weapon.icon;
                arrImageWeaponSlotIcon[i].SetNativeSize();
                arrButtonWeaponSlot[i].interactable = true;
                arrImageWeaponSlotIcon[i].enabled = true;

                // An enchant of 0 shows no label; an enchant of 3 shows "+3".
                if (weapon.enchant > 0)
                {
                    arrText_WeaponEnchant[i].text = string.Format("+{0}", weapon.enchant);
                }
                else
                {
                    arrText_WeaponEnchant[i].text = string.Empty;
                }
            }
            else
            {
                arrImageWeaponSlotIconBG[i].enabled = false;
                arrButtonWeaponSlot[i].interactable = false;
                arrImageWeaponSlotIcon[i].enabled = false;
                arrText_WeaponEnchant[i].text = string.Empty;
            }
        }

        ShieldFrameFill();
        ArmorFrameFill();

        for (int i = 0; i < arrPet.Length; ++i)
        {
            arrPet[i].Select(i == 0);
            arrPet[i].SetText(JsonManager.instance.GetLanguageText($"PET_NAME_{i}"), JsonManager.instance.GetLanguageText($"PET_SUBTITLE_{i}"));
            arrPet[i].SetColor(i);
        }

        // The selection equals the equipped weapon at this point, and the equipped weapon can't be
        // dismantled.
        button_Disassemble.interactable = false;

        obj_Blind.SetActive(false);
        obj_Character.SetActive(true);

        // Costs are computed from the equipped weapon, which is now selectedItem.
        SetEnchantNeedSoul();
        SetDestroyGetSoul();
        SetRerollNeedSkull();

        SetDevilPower();
    }

    /// <summary>
    /// Formats devilPower times 100 into the localized DEVIL_POWER text; a devilPower of 0.25 gives
    /// 25.
    /// </summary>
    public void SetDevilPower()
    {
        text_DevilPower.text = string.Format(JsonManager.instance.GetLanguageText("DEVIL_POWER"), InventoryManager.instance.devilPower * 100);
    }

    public void ShieldFrameFill()
    {
        // Clears every frame but the last one before summing.
        for (int i = 0; i < arrImage_ShieldTierFrame.Length - 1; ++i)
        {
            arrImage_ShieldTierFrame[i].fillAmount = 0;
        }

        // The last list entry's frame 3 is set again below, from its hell pieces.
        for (int i = 0; i < arrButtonShieldSlot.Length; ++i)
        {
            // Only shields with a level above 0 are clickable.
            arrButtonShieldSlot[i].interactable = (InventoryManager.instance.listShield[i] as Shield).level > 0;

            // Each owned shield adds 1 / (number of shields of its grade) to that grade's frame;
            // with 4 shields of a grade and 3 of them owned, the frame reaches 0.75.
            arrImage_ShieldTierFrame[(int)InventoryManager.instance.listShield[i].grade].fillAmount += (InventoryManager.instance.listShield[i] as Shield).level > 0 ? 1f / InventoryManager.instance.GetGradeTotalCount(ITEM_TYPE.SHIELD, InventoryManager.instance.listShield[i].grade) : 0;
        }

        // The hell frame is full once the last item is owned. Otherwise it shows collected pieces
        // out of 3. Example: 2 pieces gives 0.667.
        if ((InventoryManager.instance.listShield[InventoryManager.instance.listShield.Count - 1] as Shield).level > 0)
        {
            arrImage_ShieldTierFrame[(int)ITEM_GRADE.HELL].fillAmount = 1;
        }
        else
        {
            int pieceCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("ShieldPieceCount11", 0);
            arrImage_ShieldTierFrame[(int)ITEM_GRADE.HELL].fillAmount = pieceCount / 3f;
        }

        // A frame whose fill reaches 1 shows its fill icon.
        for (int i = 0; i < arrObj_ShieldTierFillIcon.Length; ++i)
        {
            arrObj_ShieldTierFillIcon[i].SetActive(arrImage_ShieldTierFrame[i].fillAmount >= 1);
        }
    }

    /// <summary>
    /// Same computation as ShieldFrameFill but for armor: every frame is zeroed first, and the hell
    /// frame uses the ArmorPieceCount11 pref.
    /// </summary>
    public void ArmorFrameFill()
    {
        for (int i = 0; i < arrImage_ArmorTierFrame.Length; ++i)
        {
            arrImage_ArmorTierFrame[i].fillAmount = 0;
        }
        
        for (int i = 0; i < arrButtonArmorSlot.Length; ++i)
        {
            arrButtonArmorSlot[i].interactable = (InventoryManager.instance.listArmor[i] as Armor).level > 0;

            // Example: 2 armors of a grade with 1 owned leave that frame at 0.5.
            arrImage_ArmorTierFrame[(int)InventoryManager.instance.listArmor[i].grade].fillAmount += (InventoryManager.instance.listArmor[i] as Armor).level > 0 ? 1f / InventoryManager.instance.GetGradeTotalCount(ITEM_TYPE.ARMOR, InventoryManager.instance.listArmor[i].grade) : 0;
        }

        // The hell frame is full when the last armor is owned; otherwise it shows the saved pieces
        // out of 3, so 1 piece gives 0.333.
        if ((InventoryManager.instance.listArmor[InventoryManager.instance.listArmor.Count - 1] as Armor).level > 0)
        {
            arrImage_ArmorTierFrame[(int)ITEM_GRADE.HELL].fillAmount = 1;
        }
        else
        {
            int pieceCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("ArmorPieceCount11", 0);
            arrImage_ArmorTierFrame[(int)ITEM_GRADE.HELL].fillAmount = pieceCount / 3f;
        }

        for (int i = 0; i < arrObj_ArmorTierFillIcon.Length; ++i)
        {
            arrObj_ArmorTierFillIcon[i].SetActive(arrImage_ArmorTierFrame[i].fillAmount >= 1);
        }
    }

    public void Click_WeaponSlot(int num)
    {
        // A second click on the selected slot equips it. Click_EquipButton reads state, so this
        // relies on the weapon tab being the active one.
        if (selectedWeaponNum == num)
        {
            SoundManager.instance.Play("ui_inventory_equip");
            
            Click_EquipButton();
        }
        else
        {
            SoundManager.instance.Play("ui_looting_laning");

            selectedWeaponNum = num;
            selectedItem = InventoryManager.instance.listItem[selectedWeaponNum] as Weapon;
            SelectSlot(ITEM_TYPE.WEAPON, selectedWeaponNum);
            SetInfo(selectedItem);

            // Disassemble is offered only for a weapon that is not equipped.
            button_Disassemble.interactable = selectedWeaponNum != equipedWeaponNum;

            // Costs follow the new selection, so the enchant, dismantle and reroll panels show its
            // prices.
            SetEnchantNeedSoul();
            SetDestroyGetSoul();
            SetRerollNeedSkull();
        }
    }

    /// <summary>
    /// Selecting a shield updates only the marker and the info panel; the costs aren't recomputed
    /// because they need a Weapon.
    /// </summary>
    public void Click_SheildSlot(int num)
    {
        if (selectedShieldNum == num)
        {
            SoundManager.instance.Play("ui_inventory_equip");

            Click_EquipButton();
        }
        else
        {
            SoundManager.instance.Play("ui_looting_laning");

            selectedShieldNum = num;
            selectedItem = InventoryManager.instance.listShield[selectedShieldNum];
            SelectSlot(ITEM_TYPE.SHIELD, selectedShieldNum);
            SetInfo(selectedItem);

            button_Disassemble.interactable = selectedWeaponNum != equipedWeaponNum;
        }
    }

    /// <summary>
    /// Works like the shield handler but for armor, with no SelectSlot call; SelectSlot does
    /// nothing for armor anyway.
    /// </summary>
    public void Click_ArmorSlot(int num)
    {
        if (selectedArmorNum == num)
        {
            SoundManager.instance.Play("ui_inventory_equip");

            Click_EquipButton();
        }
        else
        {
            SoundManager.instance.Play("ui_looting_laning");

            selectedArmorNum = num;
            selectedItem = InventoryManager.instance.listArmor[selectedArmorNum];
            SetInfo(selectedItem);
        }
    }

    /// <summary>
    /// Soul price of the next enchant: round(itemLevel × gradeFactor × (0.5 + (enchant + 1) ×
    /// levelFactor^(itemLevel + 1))). The grade index is clamped to 0..3, so grades above index 3
    /// reuse the index-3 factor. selectedItem must be a Weapon.
    /// </summary>
    public void SetEnchantNeedSoul()
    {
        Weapon weapon = selectedItem as Weapon;
        enchantNeedSoul = Mathf.RoundToInt(weapon.itemLevel * DataManager.instance.WEAPON_DAMAGE_GRADE_FACTOR[Mathf.Clamp((int)weapon.grade, 0, 3)] * (0.5f + (weapon.enchant + 1f) * Mathf.Pow(DataManager.instance.WEAPON_ENCHANT_ITEM_LEVEL_FACTOR, weapon.itemLevel + 1)));
    }

    /// <summary>
    /// Each dismantled weapon yields floor(itemLevel × gradeFactor + getSoul), and at least 1. With
    /// a grade factor of 2, a level-5 weapon with getSoul 3 gives 13.
    /// </summary>
    public void SetDestroyGetSoul()
    {
        Weapon weapon = selectedItem as Weapon;

        // Dismantle-all sums that yield over every weapon of the selected grade except the
        // equipped one, so a grade with no other weapons yields 0.
        if (isDestroyCheckboxOn)
        {
            destroyGetSoul = 0;

            for (int i = 0; i < InventoryManager.instance.listItem.Count; ++i)
            {
                if (weapon.grade == InventoryManager.instance.listItem[i].grade && InventoryManager.instance.equipedWeapon != InventoryManager.instance.listItem[i])
                {
                    // weapon is rebound to each matching item; every match shares the grade, so
                    // the grade test for the items that follow is unchanged.
                    weapon = InventoryManager.instance.listItem[i] as Weapon;

                    float maxGetSoul = weapon.itemLevel;
                    maxGetSoul *= DataManager.instance.WEAPON_DESTROY_GRADE_FACTOR[Mathf.Clamp((int)weapon.grade, 0, 3)];
                    maxGetSoul += weapon.getSoul;
                    destroyGetSoul += Mathf.Clamp(Mathf.FloorToInt(maxGetSoul), 1, int.MaxValue);
                }
            }
        }
        else
        {
            float maxGetSoul = weapon.itemLevel;
            maxGetSoul *= DataManager.instance.WEAPON_DESTROY_GRADE_FACTOR[Mathf.Clamp((int)weapon.grade, 0, 3)];
            maxGetSoul += weapon.getSoul;
            destroyGetSoul = Mathf.Clamp(Mathf.FloorToInt(maxGetSoul), 1, int.MaxValue);
        }        
    }

    /// <summary>
    /// The price grows by a quarter of the base for each skull reroll already done. A grade-index-2
    /// weapon (factor 1.5) with 2 rerolls costs round(1.5 × 200 × 1.5) = 450.
    /// </summary>
    public void SetRerollNeedSkull()
    {
        Weapon weapon = selectedItem as Weapon;

        rerollNeedSkull = Mathf.RoundToInt(arrGradeFactor[(int)weapon.grade] * 200 * (1 + (weapon.rerollCount / 4f)));
    }

    /// <summary>
    /// Closes any enchant, dismantle or reroll overlay and restores the character and the info
    /// panel, replacing the preview text written by Click_Enchant.
    /// </summary>
    public void DisableBlind()
    {
        obj_Character.SetActive(true);
        obj_Blind.SetActive(false);
        obj_Enchant.SetActive(false);
        obj_Destroy.SetActive(false);
        obj_Reroll.SetActive(false);
        obj_Title.SetActive(false);
        SetInfo(selectedItem);
    }

    /// <summary>
    /// Equips the selection of the active tab; in any other state it does nothing. For weapons the
    /// aura is refreshed after EquipedSlot has updated InventoryManager.equipedWeapon.
    /// </summary>
    public void Click_EquipButton()
    {
        switch(state)
        {
            case INVENTORY_STATE.WEAPON:
                equipedWeaponNum = selectedWeaponNum;
                EquipedSlot(ITEM_TYPE.WEAPON, equipedWeaponNum);
                UIManager.instance.SetUICharacterWeaponAura();
                break;
            case INVENTORY_STATE.ARMOR:
                equipedArmorNum = selectedArmorNum;
                EquipedSlot(ITEM_TYPE.ARMOR, equipedArmorNum);
                break;
            case INVENTORY_STATE.SHIELD:
                equipedShieldNum = selectedShieldNum;
                EquipedSlot(ITEM_TYPE.SHIELD, equipedShieldNum);
                break;
        }
    }

    /// <summary>
    /// Opens the enchant overlay on the weapon tab only, and only previews the result. The enchant
    /// label shows the next level and the bonus is damage × 0.1 × (enchant + 1), so damage 50 at
    /// enchant 3 shows "+4" and "50.0+20.0".
    /// </summary>
    public void Click_Enchant()
    {
        switch(state)
        {
            case INVENTORY_STATE.WEAPON:
                obj_Character.SetActive(false);
                obj_Blind.SetActive(true);
                obj_Enchant.SetActive(true);
                obj_Title.SetActive(true);
                text_Title.text = JsonManager.instance.GetLanguageText("ENCHANT");
                obj_Enchant.GetComponentInChildren<Text>().text = enchantNeedSoul.ToString();
                Button enchantButton = obj_Enchant.GetComponentInChildren<Button>();
                // The button is grayed and disabled unless soulCount covers the cached price.
                enchantButton.interactable = GameManager.instance.soulCount >= enchantNeedSoul;
                enchantButton.GetComponent<Image>().color = enchantButton.interactable ? Color.white : Color.gray;

                Weapon weapon = (Weapon)selectedItem;

                text_InfoEnchant.text = string.Format("<color=#00FF00FF>+{0}</color>", weapon.enchant + 1);

                StringBuilder damageInfo = new StringBuilder();

                // Values below 100 keep one decimal and larger ones are shown whole.
                if (weapon.damage < 100)
                {
                    damageInfo.Append($"{weapon.damage:F1}");
                }
                else
                {
                    damageInfo.Append($"{weapon.damage:F0}");
                }

                if (weapon.damage * 0.1f * weapon.enchant < 100)
                {
                    damageInfo.Append($"<color=#00FF00FF>+{weapon.damage * 0.1f * (weapon.enchant + 1):F1}</color>");
                }
                else
                {
                    damageInfo.Append($"<color=#00FF00FF>+{weapon.damage * 0.1f * (weapon.enchant + 1):F0}</color>");
                }

                text_InfoDamage.text = damageInfo.ToString();
                break;
        }

    }

    /// <summary>
    /// Enchants through InventoryManager and takes the cost, then recomputes all cached costs and
    /// refreshes the open overlay so it shows the following enchant.
    /// </summary>
    public void Callback_Enchant()
    {
        InventoryManager.instance.EnchantWeapon(selectedWeaponNum, enchantNeedSoul);
        SetInfo(selectedItem);
        GameManager.instance.AddSoul(-enchantNeedSoul);

        // Based on the price just paid, before SetEnchantNeedSoul replaces it with the next price.
        int bigHitSoul = Mathf.RoundToInt(enchantNeedSoul * DataManager.instance.WEAPON_ENCHANT_BIGHIT_FACTOR);

        SetEnchantNeedSoul();
        SetDestroyGetSoul();
        SetRerollNeedSkull();
        obj_Enchant.GetComponentInChildren<Text>().text = enchantNeedSoul.ToString();
        Button enchantButton = obj_Enchant.GetComponentInChildren<Button>();
        enchantButton.interactable = GameManager.instance.soulCount >= enchantNeedSoul;
        enchantButton.GetComponent<Image>().color = enchantButton.interactable ? Color.white : Color.gray;

        Weapon weapon = (Weapon)selectedItem;

        text_InfoEnchant.text = string.Format("<color=#00FF00FF>+{0}</color>", weapon.enchant + 1);
        // The slot label shows the level now reached, while the info text previews the level after
        // it.
        arrText_WeaponEnchant[selectedWeaponNum].text = string.Format("+{0}", weapon.enchant);

        StringBuilder damageInfo = new StringBuilder();

        if (weapon.damage < 100)
        {
            damageInfo.Append($"{weapon.damage:F1}");
        }
        else
        {
            damageInfo.Append($"{weapon.damage:F0}");
        }

        if (weapon.damage * 0.1f * weapon.enchant < 100)
        {
            damageInfo.Append($"<color=#00FF00FF>+{weapon.damage * 0.1f * (weapon.enchant + 1):F1}</color>");
        }
        else
        {
            damageInfo.Append($"<color=#00FF00FF>+{weapon.damage * 0.1f * (weapon.enchant + 1):F0}</color>");
        }

        text_InfoDamage.text = damageInfo.ToString();

        UIManager.instance.SetUICharacterWeaponAura();

        // On a big hit, ShowBigHitCoroutine later grants bigHitSoul extra souls, and the rate
        // prompt flag is set unless the PleaseRate pref is already true.
        if (Random.value < DataManager.instance.WEAPON_ENCHANT_BIGHIT_PERCENT)
        {
            SoundManager.instance.Play("ui_inventory_bighit");
            StartCoroutine(ShowBigHitCoroutine(true, bigHitSoul, enchantButton));

            if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("PleaseRate", false) == false)
            {
                UIManager.instance.isPleaseRate = true;
            }
        }
        else
        {
            SoundManager.instance.Play("ui_inventory_upgrade");
        }
    }

    /// <summary>
    /// Opens the dismantle overlay on the weapon tab with dismantle-all off. The first Text child
    /// gets the plain reward and the second the doubled reward, so 13 gives "+13" and "+26".
    /// </summary>
    public void Click_Destroy()
    {
        switch (state)
        {
            case INVENTORY_STATE.WEAPON:
                obj_Character.SetActive(false);
                obj_Blind.SetActive(true);
                obj_Destroy.SetActive(true);
                obj_Title.SetActive(true);
                text_Title.text = JsonManager.instance.GetLanguageText("DISMANTLE");

                isDestroyCheckboxOn = false;
                SetDestroyGetSoul();
                SetDestroyCheckbox();

                Text[] txt_destroyCounts = obj_Destroy.GetComponentsInChildren<Text>();

                txt_destroyCounts[0].text = string.Format("+{0}", destroyGetSoul);
                txt_destroyCounts[1].text = string.Format("+{0}", destroyGetSoul * 2);
                break;
        }
    }

    public void ShowDestroyPopup(bool isWithAD)
    {
        // Stored for the callbacks below, which the popup calls without arguments.
        this.isWithAD = isWithAD;

        if (isDestroyCheckboxOn)
        {
            // With dismantle-all on, a confirmation naming the grade in its color is always shown
            // first.
            UIManager.instance.ShowPopup(string.Format(JsonManager.instance.GetLanguageText("POPUP_DESTROY_ALL"), string.Format("<color={0}>{1}</color>", arrGradeColorHex[(int)selectedItem.grade], JsonManager.instance.GetLanguageText(selectedItem.grade.ToString()))), Callback_Destroy);
        }
        else
        {
            // Normal and rare items are dismantled without a confirmation popup. Higher grades, and
            // every dismantle-all, go through a popup.
            if (selectedItem.grade > ITEM_GRADE.RARE)
            {
                UIManager.instance.ShowPopup(string.Format(JsonManager.instance.GetLanguageText("POPUP_DESTROY"), string.Format("<color={0}>{1}</color>", arrGradeColorHex[(int)selectedItem.grade], JsonManager.instance.GetLanguageText(selectedItem.grade.ToString()))), Callback_Destroy);
            }
            else
            {
                Callback_Destroy();
            }
        }
    }

    /// <summary>
    /// Grants the reward at once when no ad is involved or when the NoAds pref is true. Otherwise
    /// it logs the watch events, counts ads in AD_Count and shows a video with Callback_AD_Destroy
    /// as its callback.
    /// </summary>
    public void Callback_Destroy()
    {
        SoundManager.instance.Play("ui_btn_click");

        if (isWithAD)
        {
            if (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("NoAds", false))
            {
                Callback_AD_Destroy();
            }
            else
            {
                var eventValues = new Dictionary<string, string>();
                AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_RV", eventValues);
                AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_AD", eventValues);

                int ad_count = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("AD_Count", 0);
                // The count stops at 3, so the three-times event is logged only on the call that
                // brings the saved count to 3.
                if (ad_count < 3)
                {
                    ad_count++;
                    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("AD_Count", ad_count);
                    if (ad_count >= 3)
                    {
                        AppsFlyer.trackRichEvent("TowerBreaker_ADS_Watch_3time", eventValues);
                    }
                }

                MopubCommunicator.Instance.showVideo(new MopubCallback(Callback_AD_Destroy));
            }            
        }
        else
        {
            Callback_AD_Destroy();
        }
    }

    /// <summary>
    /// Grants the reward (doubled when isWithAD is set), removes the weapons, then rebuilds the
    /// screen through Initialize.
    /// </summary>
    public void Callback_AD_Destroy()
    {   
        GameManager.instance.AddSoul(isWithAD ? destroyGetSoul * 2 : destroyGetSoul);
        UIManager.instance.ShowGoldSkullEffect(MONEY.SOUL, isWithAD ? destroyGetSoul * 2 : destroyGetSoul);
        // The big-hit bonus is the granted reward times a factor, rounded and at least 1.
        int bigHitSoul = Mathf.Clamp(Mathf.RoundToInt((isWithAD ? destroyGetSoul * 2 : destroyGetSoul) * DataManager.instance.WEAPON_DESTROY_BIGHIT_FACTOR), 1, int.MaxValue);

        if(isDestroyCheckboxOn)
        {
            ITEM_GRADE grade = selectedItem.grade;

            // After a removal, i-- makes the loop revisit the index that the next item has shifted
            // into.
            for(int i = 0; i < InventoryManager.instance.listItem.Count; ++i)
            {
                if(InventoryManager.instance.listItem[i].grade == grade && InventoryManager.instance.listItem[i] != equipedWeapon)
                {
                    // Removing an entry ahead of the equipped one shifts it down, so the saved
                    // index drops as well; with the equipped weapon at 5, removing index 2 makes
                    // it 4.
                    if(i < equipedWeaponNum)
                    {
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("EquipedWeaponNum", --equipedWeaponNum);
                    }

                    selectedWeaponNum = equipedWeaponNum;
                    InventoryManager.instance.RemoveWeapon(i--);
                }
            }
        }
        else
        {
            // The selection can't be the equipped weapon here, since the disassemble button is
            // disabled for it.
            InventoryManager.instance.RemoveWeapon(selectedWeaponNum);

            if (selectedWeaponNum < equipedWeaponNum)
            {
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("EquipedWeaponNum", --equipedWeaponNum);
            }

            selectedWeaponNum = equipedWeaponNum;
        }

        GameManager.instance.playerController.PPController.SetBlur(false);

        // Rebuilds slots, markers and costs from the changed list, and resets the selection to the
        // equipped weapon.
        Initialize();

        if (Random.value < DataManager.instance.WEAPON_DESTROY_BIGHIT_PERCENT)
        {
            SoundManager.instance.Play("ui_inventory_bighit");
            StartCoroutine(ShowBigHitCoroutine(false, bigHitSoul));
        }
        else
        {
            SoundManager.instance.Play("ui_inventory_break");
        }

    }

    /// <summary>
    /// Shows the big-hit panel, waits 0.3 s and fades the background over about 2 s, then unlocks
    /// the panel button and grants count souls. Each frame alpha moves toward 0 by the fraction
    /// deltaTime × 2, so it decays rather than reaching exactly 0.
    /// </summary>
    private IEnumerator ShowBigHitCoroutine(bool isEnchant, int count, Button btn = null)
    {
        button_BigHit.interactable = false;

        image_BigHit.sprite = isEnchant ? sprite_BigHit_Enchant : sprite_BigHit_Destroy;
        text_BigHitTitle.text = JsonManager.instance.GetLanguageText(isEnchant ? "BIGHIT_ENCHANT" : "BIGHIT_DESTROY");
        text_BigHitCount.text = string.Format("+{0}", count);
        text_BigHitDescription.text = JsonManager.instance.GetLanguageText(isEnchant ? "BIGHIT_ENCHANT_DESCRIPTION" : "BIGHIT_DESTROY_DESCRIPTION");
        
        obj_BigHit.SetActive(true);
        image_BigHitBackground.gameObject.SetActive(true);
        
        Color color = Color.white;
        float t = 0;
        float a = 1;

        image_BigHitBackground.color = color;

        yield return new WaitForSeconds(0.3f);

        while (t < 2)
        {
            // The color is applied before alpha is updated, so the first looped frame still shows
            // full alpha.
            image_BigHitBackground.color = color;
            t += Time.deltaTime;
            a = Mathf.Lerp(a, 0, Time.deltaTime * 2);
            color.a = a;
            yield return null;
        }

        button_BigHit.interactable = true;

        GameManager.instance.AddSoul(count);

        // The grant can make the next enchant affordable, so the passed enchant button is checked
        // again.
        if(isEnchant && btn != null)
        {
            SetEnchantNeedSoul();

            btn.interactable = GameManager.instance.soulCount >= enchantNeedSoul;
            btn.GetComponent<Image>().color = btn.interactable ? Color.white : Color.gray;
        }

        UIManager.instance.ShowGoldSkullEffect(MONEY.SOUL, count);

        yield return null;
    }

    /// <summary>
    /// Opens the reroll overlay. A skull reroll costs rerollNeedSkull skulls and a gold skull
    /// reroll a fixed 10. Each gauge shows where the current value sits between its min and max, so
    /// damage 15 in the range 10..20 fills 0.5.
    /// </summary>
    public void Click_Reroll()
    {
        obj_Character.SetActive(false);
        obj_Blind.SetActive(true);
        obj_Reroll.SetActive(true);
        obj_Title.SetActive(true);
        text_Title.text = JsonManager.instance.GetLanguageText("STATUS_DICE");

        button_Reroll_Skull.interactable = GameManager.instance.skullCount >= rerollNeedSkull;
        button_Reroll_Skull.GetComponent<Image>().color = button_Reroll_Skull.interactable ? Color.white : Color.gray;
        button_Reroll_GoldSkull.interactable = GameManager.instance.goldSkullCount >= 10;
        button_Reroll_GoldSkull.GetComponent<Image>().color = button_Reroll_GoldSkull.interactable ? Color.white : Color.gray;

        obj_Reroll.GetComponentInChildren<Text>().text = rerollNeedSkull.ToString();

        Weapon weapon = (Weapon)selectedItem;

        if(weapon.maxDamage >= 100)
        {
            text_Reroll_Damage_Max.text = Mathf.RoundToInt(weapon.maxDamage).ToString();
        }
        else
        {
            text_Reroll_Damage_Max.text = string.Format("{0:F1}", weapon.maxDamage);
        }

        image_DamageGuage.fillAmount = (weapon.damage - weapon.minDamage) / (weapon.maxDamage - weapon.minDamage);

        text_Reroll_Critical_Max.text = string.Format("{0:F1}%", weapon.maxCritical * 100);
        image_CriticalGuage.fillAmount = (weapon.critical - weapon.minCritical) / (weapon.maxCritical - weapon.minCritical);

        // Values at or above 0.77 of their range show the highlight effect.
        obj_Reroll_Damage_Effect.SetActive(image_DamageGuage.fillAmount >= 0.77f);
        obj_Reroll_Critical_Effect.SetActive(image_CriticalGuage.fillAmount >= 0.77f);
    }

    /// <summary>
    /// Type 0 spends skulls and type 1 spends 10 gold skulls; type 2 changes nothing. Every type
    /// then refreshes the skull price and animates the gauges. Affordability is enforced only by
    /// the button states set in Click_Reroll and the gauge coroutine.
    /// </summary>
    public void Callback_Reroll(int type)
    {
        SoundManager.instance.Play("ui_inventory_dice");

        switch (type)
        {
            case 0: // 해골로 재설정
                GoogleAnalyticsV3.instance.LogEvent("Game", "_Dice", "_Skull", 1);

                GameManager.instance.skullCount -= rerollNeedSkull;
                Reroll(type);
                break;
            case 1: // 황금해골로 재설정
                GoogleAnalyticsV3.instance.LogEvent("Game", "_Dice", "_GoldSkull", 1);

                GameManager.instance.goldSkullCount -= 10;
                Reroll(type);
                break;
            case 2:

                break;
        }

        SetRerollNeedSkull();
        obj_Reroll.GetComponentInChildren<Text>().text = rerollNeedSkull.ToString();

        StartCoroutine(RerollGuageCoroutine());
    }

    /// <summary>
    /// Eases both gauges toward the new values for 0.3 s, then snaps to them. Both reroll buttons
    /// stay disabled meanwhile and are re-enabled afterwards according to what the player can
    /// afford.
    /// </summary>
    private IEnumerator RerollGuageCoroutine()
    {
        float startDamage = image_DamageGuage.fillAmount;
        float startCritical = image_CriticalGuage.fillAmount;
        Weapon w = (Weapon)selectedItem;
        float targetDamage = (w.damage - w.minDamage) / (w.maxDamage - w.minDamage);
        float targetCritical = (w.critical - w.minCritical) / (w.maxCritical - w.minCritical);
        
        float t = 0;

        button_Reroll_Skull.interactable = false;
        button_Reroll_Skull.GetComponent<Image>().color = Color.gray;
        button_Reroll_GoldSkull.interactable = false;
        button_Reroll_GoldSkull.GetComponent<Image>().color = Color.gray;

        while (t < 0.3f)
        {
            image_DamageGuage.fillAmount = Mathf.Lerp(image_DamageGuage.fillAmount, targetDamage, Time.deltaTime * 10);
            image_CriticalGuage.fillAmount = Mathf.Lerp(image_CriticalGuage.fillAmount, targetCritical, Time.deltaTime * 10);
            t += Time.deltaTime;
            yield return null;
        }

        image_DamageGuage.fillAmount = targetDamage;
        image_CriticalGuage.fillAmount = targetCritical;

        // The dice big-hit sound plays if either new value reaches 0.77 of its range.
        if(targetDamage >= 0.77f || targetCritical >= 0.77f)
        {
            SoundManager.instance.Play("ui_inventory_dice_bighit");
        }

        obj_Reroll_Damage_Effect.SetActive(image_DamageGuage.fillAmount >= 0.77f);
        obj_Reroll_Critical_Effect.SetActive(image_CriticalGuage.fillAmount >= 0.77f);

        button_Reroll_Skull.interactable = GameManager.instance.skullCount >= rerollNeedSkull;
        button_Reroll_Skull.GetComponent<Image>().color = button_Reroll_Skull.interactable ? Color.white : Color.gray;
        button_Reroll_GoldSkull.interactable = GameManager.instance.goldSkullCount >= 10;
        button_Reroll_GoldSkull.GetComponent<Image>().color = button_Reroll_GoldSkull.interactable ? Color.white : Color.gray;
    }

    /// <summary>
    /// Draws new damage and critical values uniformly between the weapon's min and max, then saves
    /// through InventoryManager. Only skull rerolls (type 0) raise rerollCount, so only they raise
    /// the next skull price.
    /// </summary>
    private void Reroll(int type)
    {
        Weapon weapon = selectedItem as Weapon;
        weapon.damage = Random.Range(weapon.minDamage, weapon.maxDamage);
        weapon.critical = Random.Range(weapon.minCritical, weapon.maxCritical);

        if (type == 0)
        {
            weapon.rerollCount++;
        }

        SetInfo(selectedItem);

        InventoryManager.instance.Save();
    }

    /// <summary>
    /// Fills the info panel for a weapon, shield or armor, then shows the panel that matches state
    /// rather than the item's type.
    /// </summary>
    public void SetInfo(Item item)
    {
        image_InfoIconBG.sprite = arrSprite_WeaponSlotIconBG[(int)item.grade];
        text_InfoName.color = arrColor_Grade[(int)item.grade];

        switch (item.type)
        {
            case ITEM_TYPE.WEAPON:
                Weapon weapon = item as Weapon;

                image_InfoIcon.sprite = weapon.icon;
                // Weapon icons are tilted 45 degrees; the shield and armor cases reset the
                // rotation.
                image_InfoIcon.transform.localRotation = Quaternion.Euler(0f, 0f, 45f);
                image_InfoIcon.SetNativeSize();
                text_InfoName.text = JsonManager.instance.GetLanguageText(weapon.name);

                if (weapon.weapon_type == WEAPON_TYPE.SWORD)
                {
                    text_InfoType.text = JsonManager.instance.GetLanguageText("NORMAL_ATTACK");
                }
                else if(weapon.weapon_type == WEAPON_TYPE.SPEAR)
                {
                    text_InfoType.text = JsonManager.instance.GetLanguageText("LONG_ATTACK");
                }
                else
                {
                    text_InfoType.text = JsonManager.instance.GetLanguageText("DOUBLE_ATTACK");
                }

                StringBuilder damageInfo = new StringBuilder();

                if (weapon.damage < 100)
                {
                    damageInfo.Append($"{weapon.damage:F1}");
                }
                else
                {
                    damageInfo.Append($"{weapon.damage:F0}");
                }

                // The bonus is damage × 0.1 × enchant, so damage 50 at enchant 3 shows
                // "50.0+15.0".
                if (weapon.damage * 0.1f * weapon.enchant < 100)
                {
                    damageInfo.Append($"+{weapon.damage * 0.1f * weapon.enchant:F1}");
                }
                else
                {
                    damageInfo.Append($"+{weapon.damage * 0.1f * weapon.enchant:F0}");
                }

                text_InfoDamage.text = damageInfo.ToString();
                text_InfoItemLevel.text = string.Format("Lv.{0} <color={1}>{2}</color>", weapon.itemLevel, arrGradeColorHex[(int)weapon.grade], JsonManager.instance.GetLanguageText(weapon.grade.ToString()));
                text_InfoSkill.text = JsonManager.instance.GetLanguageText("SKILL_NONE");

                // The epic skill index is (itemLevel − 1) / 6 in integer math: levels 1 to 6 use
                // entry 0 and level 7 uses entry 1.
                if (weapon.grade == ITEM_GRADE.EPIC)
                {
                    text_InfoSkill.text = JsonManager.instance.GetLanguageText(InventoryManager.instance.arrEpicSkillData[(weapon.itemLevel - 1) / 6].name);
                }
                else
                {
                    switch (weapon.weapon_type)
                    {
                        case WEAPON_TYPE.SWORD:
                            // The skill enums start with NONE, hence the index minus 1; the shown
                            // level is the grade's integer value.
                            if (weapon.swordSkill != SWORD_SKILL.NONE)
                            {
                                text_InfoSkill.text = JsonManager.instance.GetLanguageText(InventoryManager.instance.arrSwordSkillData[(int)weapon.swordSkill - 1].name) + string.Format(" Lv.{0}", (int)weapon.grade);
                            }
                            break;
                        case WEAPON_TYPE.SPEAR:
                            if (weapon.spearSkill != SPEAR_SKILL.NONE)
                            {
                                text_InfoSkill.text = JsonManager.instance.GetLanguageText(InventoryManager.instance.arrSpearSkillData[(int)weapon.spearSkill - 1].name) + string.Format(" Lv.{0}", (int)weapon.grade);
                            }
                            break;
                        case WEAPON_TYPE.CLAW:
                            if (weapon.clawSkill != CLAW_SKILL.NONE)
                            {
                                text_InfoSkill.text = JsonManager.instance.GetLanguageText(InventoryManager.instance.arrClawSkillData[(int)weapon.clawSkill - 1].name) + string.Format(" Lv.{0}", (int)weapon.grade);
                            }
                            break;
                    }
                }

                text_InfoCritical.text = string.Format("{0:F1}%", weapon.critical * 100);
                text_InfoEnchant.text = weapon.enchant > 0 ? string.Format("+{0}", weapon.enchant) : string.Empty;
                break;
            case ITEM_TYPE.SHIELD:
                Shield shield = item as Shield;

                image_InfoIcon.sprite = shield.icon;
                image_InfoIcon.transform.localRotation = Quaternion.identity;
                text_InfoName.text = JsonManager.instance.GetLanguageText(shield.name);
                image_InfoIcon.SetNativeSize();
                text_InfoItemLevel.text = string.Format("Lv.{0} <color={1}>{2}</color>", shield.level, arrGradeColorHex[(int)shield.grade], JsonManager.instance.GetLanguageText(shield.grade.ToString()));
                text_InfoType.text = string.Format(JsonManager.instance.GetLanguageText("DEVIL_POWER"), shield.devilPower * 100);

                // All passive lines are hidden, then one is shown per passive, so the shield's
                // listPassive must be no longer than the text array or the table's 3 columns.
                for (int i = 0; i < arrText_InfoShieldAndArmorPassiveSkill.Length; ++i)
                {
                    arrText_InfoShieldAndArmorPassiveSkill[i].gameObject.SetActive(false); 
                }

                if (InventoryManager.instance.arrShieldPassiveSkillData[shield.num].listPassive.Count == 0)
                {
                    text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("SKILL_NONE");
                }
                else
                {
                    for (int i = 0; i < InventoryManager.instance.arrShieldPassiveSkillData[shield.num].listPassive.Count; ++i)
                    {
                        arrText_InfoShieldAndArmorPassiveSkill[i].gameObject.SetActive(true);                       
                        // The percent comes from row num − 1 of the shield table, so shield num 1
                        // uses row 0.
                        arrText_InfoShieldAndArmorPassiveSkill[i].text = string.Format(JsonManager.instance.GetLanguageText(InventoryManager.instance.arrShieldPassiveSkillData[shield.num].listPassive[i].ToString()), arrShieldPassivePercent[shield.num - 1, i]);
                    }

                    // Normal-grade shields with passives still show no shield skill.
                    if (shield.grade != ITEM_GRADE.NORMAL)
                    {
                        text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("SHIELD_SKILL") + string.Format(" Lv.{0}", (int)shield.grade);
                    }
                    else
                    {
                        text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("SKILL_NONE");
                    }
                }
                break;

            case ITEM_TYPE.ARMOR:
                Armor armor = item as Armor;

                image_InfoIcon.sprite = armor.icon;
                image_InfoIcon.transform.localRotation = Quaternion.identity;
                text_InfoName.text = JsonManager.instance.GetLanguageText(armor.name);
                image_InfoIcon.SetNativeSize();
                text_InfoItemLevel.text = string.Format("Lv.{0} <color={1}>{2}</color>", armor.level, arrGradeColorHex[(int)armor.grade], JsonManager.instance.GetLanguageText(armor.grade.ToString()));
                // Armor power is rounded to a whole percent before formatting, unlike shield
                // power.
                text_InfoType.text = string.Format(JsonManager.instance.GetLanguageText("DEVIL_POWER"), Mathf.RoundToInt(armor.devilPower * 100));

                for (int i = 0; i < arrText_InfoShieldAndArmorPassiveSkill.Length; ++i)
                {
                    arrText_InfoShieldAndArmorPassiveSkill[i].gameObject.SetActive(false);
                }

                if (InventoryManager.instance.arrArmorPassiveSkillData[armor.num].listPassive.Count == 0)
                {
                    text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("SKILL_NONE");
                }
                else
                {
                    for (int i = 0; i < InventoryManager.instance.arrArmorPassiveSkillData[armor.num].listPassive.Count; ++i)
                    {
                        arrText_InfoShieldAndArmorPassiveSkill[i].gameObject.SetActive(true);
                        arrText_InfoShieldAndArmorPassiveSkill[i].text = string.Format(JsonManager.instance.GetLanguageText(InventoryManager.instance.arrArmorPassiveSkillData[armor.num].listPassive[i].ToString()), arrArmorPassivePercent[armor.num - 1, i]);
                    }

                    if (armor.grade != ITEM_GRADE.NORMAL)
                    {
                        text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("ARMOR_SKILL") + string.Format(" Lv.{0}", (int)armor.grade);
                    }
                    else
                    {
                        text_InfoShieldAndArmorSkill.text = JsonManager.instance.GetLanguageText("SKILL_NONE");
                    }
                }
                break;
        }

        // The parent is hidden on the pet tab, and exactly one child panel is shown for the
        // current state.
        obj_WeaponInfo.transform.parent.gameObject.SetActive(state != INVENTORY_STATE.PET);
        obj_WeaponInfo.SetActive(state == INVENTORY_STATE.WEAPON);
        obj_ShieldAndArmorInfo.SetActive(state == INVENTORY_STATE.SHIELD || state == INVENTORY_STATE.ARMOR);
        obj_PetInfo.SetActive(state == INVENTORY_STATE.PET);
    }

    /// <summary>
    /// Shows pet petNum. The left icon appears only when the Pet{petNum} pref is true; the frame,
    /// the right icon and the texts are set in either case.
    /// </summary>
    public void SetPetInfo(int petNum)
    {
        if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool($"Pet{petNum}"))
        {
            image_Pet_Info_Icon_Left.enabled = true;
            image_Pet_Info_Icon_Left.sprite = arrSprite_Pet_Icon[petNum];
        }
        else
        {
            image_Pet_Info_Icon_Left.enabled = false;
        }
        
        image_Pet_Info_Icon_Left_Frame.sprite = arrSprite_Pet_Icon_Frame[petNum];
        image_Pet_Info_Icon_Right.sprite = arrSprite_Pet_Icon_Right[petNum];

        text_Pet_Info_Name.text = JsonManager.instance.GetLanguageText($"PET_NAME_{petNum}");
        text_Pet_Info_Subtitle.text = JsonManager.instance.GetLanguageText($"PET_SUBTITLE_{petNum}");
        text_Pet_Info_Discription.text = JsonManager.instance.GetLanguageText($"PET_DISCRIPTION_{petNum}");

        obj_WeaponInfo.transform.parent.gameObject.SetActive(state != INVENTORY_STATE.PET);
        obj_WeaponInfo.SetActive(state == INVENTORY_STATE.WEAPON);
        obj_ShieldAndArmorInfo.SetActive(state == INVENTORY_STATE.SHIELD || state == INVENTORY_STATE.ARMOR);
        obj_PetInfo.SetActive(state == INVENTORY_STATE.PET);
    }

    /// <summary>
    /// Only weapons have a selection marker: child 1 of each weapon slot is on just for num, and
    /// the shield and armor cases do nothing.
    /// </summary>
    public void SelectSlot(ITEM_TYPE type, int num)
    {
        switch (type)
        {
            case ITEM_TYPE.WEAPON:
                for (int i = 0; i < arrButtonWeaponSlot.Length; ++i)
                {
                    arrButtonWeaponSlot[i].transform.GetChild(1).gameObject.SetActive(i == num);
                }
                break;
            case ITEM_TYPE.SHIELD:
                break;
            case ITEM_TYPE.ARMOR:
                break;
        }
    }

    /// <summary>
    /// Persists the equipped index under the pref key for its kind, then redraws the character
    /// parts from the prefs.
    /// </summary>
    public void EquipedSlot(ITEM_TYPE type, int num)
    {
        switch (type)
        {
            case ITEM_TYPE.WEAPON:
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("EquipedWeaponNum", num);
                // InventoryManager.equipedWeapon is read by the dismantle reward loop, so it must
                // follow every weapon equip.
                InventoryManager.instance.equipedWeapon = equipedWeapon;

                for (int i = 0; i < arrButtonWeaponSlot.Length; ++i)
                {
                    arrButtonWeaponSlot[i].transform.GetChild(3).gameObject.SetActive(i == num);
                }

                SetInfo(equipedWeapon);
                button_Disassemble.interactable = false;
                break;
            case ITEM_TYPE.SHIELD:
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("EquipedShieldNum", num);
                break;
            case ITEM_TYPE.ARMOR:
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("EquipedArmorNum", num);
                break;
        }

        // Reads the prefs written just above, so the write has to come first.
        SetInventoryCharacterParts();
    }

    /// <summary>
    /// The weapon sprite comes from the equipped weapon; the shield and armor parts come from the
    /// saved indices, and both legs share one sprite.
    /// </summary>
    public void SetInventoryCharacterParts()
    {
        srWeapon.sprite = equipedWeapon.sprite;
        srShield.sprite = InventoryManager.instance.arrSprite_Shield[CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("EquipedShieldNum", 0)];

        int armorNum = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("EquipedArmorNum", 0);

        srHead.sprite = InventoryManager.instance.arrSprite_Head[armorNum];
        srBody.sprite = InventoryManager.instance.arrSprite_Body[armorNum];
        srLegL.sprite = InventoryManager.instance.arrSprite_Leg[armorNum];
        srLegR.sprite = InventoryManager.instance.arrSprite_Leg[armorNum];
    }

    public void Click_Tab(int state)
    {
        // Sets state before any panel update, since SetInfo and SetPetInfo read it.
        this.state = (INVENTORY_STATE)state;

        SetTabBG(state);

        for (int i = 0; i < arrObj_Tab.Length; ++i)
        {
            arrObj_Tab[i].SetActive(i == state);

            if (i == state)
            {
                arrObj_Tab[i].BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);
            }
        }

        obj_WeaponButtons.SetActive(state == (int)INVENTORY_STATE.WEAPON);
        // The shield and armor tabs show the shield/armor chest button.
        obj_ShieldAndArmorButtons.SetActive(state == (int)INVENTORY_STATE.SHIELD || state == (int)INVENTORY_STATE.ARMOR);

        text_InfoEnchant.enabled = state == (int)INVENTORY_STATE.WEAPON;

        // Relies on enum order: every state valued above WEAPON refreshes the chest button.
        if (state > (int)INVENTORY_STATE.WEAPON)
        {
            obj_ShieldAndArmorButtons.GetComponent<Button>().interactable = GameManager.instance.goldSkullCount >= 300;
        }

        // The shield and armor tabs don't refresh the info panel here; it changes when a slot is
        // clicked.
        if (state == (int)INVENTORY_STATE.WEAPON)
        {
            SetInfo(InventoryManager.instance.listItem[selectedWeaponNum]);
        }
        else if(this.state == INVENTORY_STATE.PET)
        {
            SetPetInfo(currentSelectPetNum);
        }
    }

    public void SetTabBG(int enableNum)
    {
        for (int i = 0; i < arrImage_Tab.Length; ++i)
        {
            arrImage_Tab[i].sprite = i == enableNum ? sprite_TabOn : sprite_TabOff;
        }
    }

    public void SetInfoButtons()
    {
       
    }

    /// <summary>
    /// Takes 300 gold skulls without checking, relying on the chest button being interactable only
    /// at 300 or more. It then adds a chest with id -1 on the shield tab and -2 on the armor tab.
    /// </summary>
    public void Callback_AddBox()
    {
        GameManager.instance.goldSkullCount -= 300;
        obj_ShieldAndArmorButtons.GetComponent<Button>().interactable = GameManager.instance.goldSkullCount >= 300;

        if (state == INVENTORY_STATE.SHIELD)
        {
            InventoryManager.instance.AddChest(-1, true);
        }
        else if (state == INVENTORY_STATE.ARMOR)
        {
            InventoryManager.instance.AddChest(-2, true);
        }
    }

    /// <summary>
    /// Same purchase as the armor branch of Callback_AddBox, but checks the balance before
    /// charging.
    /// </summary>
    public void AddArmorBox()
    {
        if (GameManager.instance.goldSkullCount >= 300)
        {
            GameManager.instance.goldSkullCount -= 300;
            InventoryManager.instance.AddChest(-2, true);
        }
    }

    public void AddShieldBox()
    {
        if (GameManager.instance.goldSkullCount >= 300)
        {
            GameManager.instance.goldSkullCount -= 300;
            InventoryManager.instance.AddChest(-1, true);
        }
    }

    /// <summary>
    /// Tier comes from saved progress as towerCount × 6 + (floorCount mod 111) / 20 in integer
    /// math, clamped to 0..17; towerCount 1 and floorCount 245 give 6 + 23 / 20 = 7. The chest id
    /// adds 1000000 or 10000000 to the tier.
    /// </summary>
    public void AddWeaponBox(int caseNum, bool isBuy = true)
    {
        int floorCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("LastFloorCount", 0);
        int towerCount = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("LastTowerCount", 0);
        int tier = towerCount * 6 + (floorCount % 111) / 20;
        tier = Mathf.Clamp(tier, 0, 17);

        switch (caseNum)
        {
            case 0:
                // With isBuy false, one chest is added at no cost.
                if (isBuy)
                {
                    if (GameManager.instance.skullCount >= 500)
                    {
                        GameManager.instance.skullCount -= 500;
                        InventoryManager.instance.AddChest(tier + 1000000, true);
                    }
                }
                else
                {
                    InventoryManager.instance.AddChest(tier + 1000000, true);
                }

                break;
            case 1:
                if (GameManager.instance.skullCount >= 5000)
                {
                    GameManager.instance.skullCount -= 5000;

                    // One 5000-skull payment adds 11 chests in a row.
                    for (int i = 0; i < 11; ++i)
                    {
                        InventoryManager.instance.AddChest(tier + 1000000, true);
                    }
                }
                break;
            case 2:
                if (GameManager.instance.goldSkullCount >= 100)
                {
                    GameManager.instance.goldSkullCount -= 100;
                    InventoryManager.instance.AddChest(tier + 10000000, true);
                }
                break;
        }
    }

    /// <summary>
    /// Starts the inventory close animation and opens the shop half a second later through a
    /// delayed Invoke on UIManager.
    /// </summary>
    public void BoxOpen()
    {
        UIManager.instance.SetMainAnimator_Inventory(false);
        UIManager.instance.Invoke("Click_Shop_In_Inventory", 0.5f);
    }

    /// <summary>
    /// Run after shield or armor ownership changes: it rebuilds both views, refills the tier
    /// frames, fires the button events and updates the devil power text.
    /// </summary>
    public void RefreshShieldAndArmorTab()
    {
        // Both the shield and armor views are refreshed, whichever one is visible.
        arrObj_Tab[(int)INVENTORY_STATE.SHIELD].BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);
        arrObj_Tab[(int)INVENTORY_STATE.ARMOR].BroadcastMessage("Initialize", SendMessageOptions.DontRequireReceiver);

        ShieldFrameFill();
        ArmorFrameFill();

        event_InitializeShieldButtons.Invoke();
        event_InitializeArmorButtons.Invoke();

        SetDevilPower();
    }

    /// <summary>
    /// Toggles dismantle-all, recomputes the reward and rewrites the plain and doubled texts in the
    /// same order as Click_Destroy.
    /// </summary>
    public void Click_DestroyCheckBox()
    {
        SoundManager.instance.Play("ui_btn_click");

        isDestroyCheckboxOn = !isDestroyCheckboxOn;

        SetDestroyGetSoul();
        SetDestroyCheckbox();

        Text[] txt_destroyCounts = obj_Destroy.GetComponentsInChildren<Text>();

        txt_destroyCounts[0].text = string.Format("+{0}", destroyGetSoul);
        txt_destroyCounts[1].text = string.Format("+{0}", destroyGetSoul * 2);
    }

    public void SetDestroyCheckbox()
    {
        // Sprite 0 shows the off state and sprite 1 the on state.
        image_DestroyCheckbox.sprite = arrSprite_DestroyCheckbox[isDestroyCheckboxOn ? 1 : 0];
    }

    /// <summary>
    /// Marks only the chosen pet slot and shows its info; the choice is kept for the next time the
    /// pet tab opens.
    /// </summary>
    public void Click_PetSlot(int slotNum)
    {
        currentSelectPetNum = slotNum;

        for (int i = 0; i < arrPet.Length; ++i)
        {
            arrPet[i].Select(i == slotNum);
        }

        SetPetInfo(slotNum);
    }
}
