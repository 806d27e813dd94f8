/*
 * Runs the game's screen layer through one scene-wide instance. It covers the main menu panels,
 * the in-game HUD counters and hearts, the action and skill button states, popups, a two-stage
 * first-run tutorial, the shop's drag-scrolled background camera and the boss package purchase
 * flow. Awake publishes the instance and converts the drag threshold to pixels. Start subscribes
 * to GameManager start and turn events, so GameManager.instance must already exist when Start
 * runs. Several timed effects run as coroutines whose IEnumerator is kept in a field; a new
 * request stops the old one, and a null field means "not running", which the cooldown and
 * button-lock coroutines check on each other. Tutorial progress, the chest list, auto-play end
 * time and package purchases persist in ObscuredPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using Percent.Event;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only while empty, so the first UIManager to wake keeps the slot. Update
    /// and the purchase callback reach their own panels through this field rather than through
    /// this.
    /// </summary>
    public static UIManager instance;

    public Camera cam_UI;
    public Camera cam_BG;
    public Camera cam_Popup;

    public Animator ani_Main;

    [Header("EventSystem")]
    [SerializeField]
    private EventSystem eventSystem;
    /// <summary>
    /// Drag threshold as a physical distance, so the event system's pixel threshold scales with
    /// screen density instead of staying a fixed pixel count.
    /// </summary>
    [SerializeField]
    private float dragThresholdCM = 0.5f;
    /// <summary>
    /// Centimetres per inch, used to turn the dpi-based inch count into centimetres.
    /// </summary>
    private const float inchToCm = 2.54f;

    [Header("Panel")]
    public GameObject panel_Background;
    public GameObject panel_Menu;
    public GameObject panel_Worldmap;
    public UI_WorldMap ui_Worldmap;
    public GameObject panel_Inventory;
    public GameObject panel_InventoryInfo;
    public UI_Inventory uI_Inventory;
    public GameObject panel_Chest;
    public UI_Chest ui_Chest;
    public GameObject panel_Collection;
    public GameObject panel_Shop;
    public GameObject panel_ActionButtons;
    public GameObject panel_SkillButtons;
    public GameObject panel_Option;
    public UI_Option ui_Option;

    [Header("Main")]
    public Button button_Main_World;
    public Button button_Main_Continue;
    public Button button_Main_Inventory;
    public Button button_Main_Chest;
    /// <summary>
    /// Badge and count text are refreshed from the stored chest list by SetMainMenu and again by
    /// ChestCoroutine after the chest screen closes.
    /// </summary>
    public GameObject obj_Main_Chest_Badge;
    public Text text_BadgeCount;
    public Button button_Main_Shop;
    public Button button_Main_Option;

    [Header("Text")]
    public Text text_Turn;
    public Text text_Auto;

    [Header("GO")]
    public GameObject obj_GO;

    [Header("HP")]
    public GameObject[] arrObj_Heart;
    public GameObject obj_BossHP;
    public Image image_BossHP;
    public Text text_BossHP;
    public Image image_BossTime;
    public Text text_BossCountDown;
    public Text text_BossCountDownEffect;

    [Header("Gradation")]
    public Image image_GradationTop;
    public Image image_GradationBottom;

    [Header("Skill Buttons")]
    public UI_SkillButton[] arrSkillButton;
    public float dashSkillMaxGage;
    public float deffenseSkillMaxGage;
    public float attackSkillMaxGage;
    [HideInInspector]
    public int dashSkillBubbleCount;
    [HideInInspector]
    public int deffenseSkillBubbleCount;
    [HideInInspector]
    public int attackSkillBubbleCount;

    [Header("Basic Buttons")]
    public Button button_Dash;
    public Button button_Deffense;
    public Button button_Attack;
    /// <summary>
    /// Lengths the dash and defense cooldown fills run for, measured in floor-scaled seconds
    /// (deltaTime multiplied by the floor's timeFactor), not in raw real time.
    /// </summary>
    public float dashCooltime = 0.5f;
    public float deffenseCooltime = 1.5f;
    public Image image_DashButton;
    public Image image_DeffenseButton;
    public Image image_AttackButton;
    public Image image_CooltimeDashButton;
    public Image image_CooltimeDeffenseButton;
    /// <summary>
    /// Its isClickInCooltime flag is set to true when the defense cooldown finishes without a
    /// button lock pending.
    /// </summary>
    public Button_Deffense sc_Button_Deffense;
    public Sprite sprite_Attack_Normal;
    public Sprite sprite_Attack_Normal_Prs;
    public Sprite sprite_Attack_Auto;
    public Sprite sprite_Attack_Auto_Prs;

    [Header("Skull")]
    public Image image_SkullIcon;
    public Text text_SkullCount;
    public Image image_GoldSkullIcon;
    public Text text_GoldSkullCount;
    public Image image_SoulIcon;
    public Text text_SoulCount;
    public Image image_ChestIcon;
    public Text text_ChestCount;
    public Animator ani_Soul;
    public Animator ani_GoldSkull;
    public Animator ani_Skull;
    public Animator ani_chest;
    public Sprite sprite_Skull;
    public Sprite sprite_GoldSkull;
    public Sprite sprite_Soul;
    public Text text_SkullGet;
    public Text text_GoldSkullGet;
    public Text text_SoulGet;

    [Header("Popup")]
    public GameObject panel_Popup;
    public Text text_Popup;
    public Button button_PopupYes;
    public GameObject obj_Popup_YesOrNo;
    public GameObject obj_Popup_Ok;

    /// <summary>
    /// Handles of the running cooldown coroutines. Each is null while that button is not cooling
    /// down, and SkillButtonsEnableCoroutine reads this to leave a cooling button grey and
    /// non-interactive.
    /// </summary>
    public IEnumerator iEnumeratorDashCooltime;
    public IEnumerator iEnumeratorDeffenseCooltime;

    [Header("InGame UI")]
    public UI_InGame ingame;
    public GameObject obj_InGameUI;
    public Text text_InGameTitle;
    public Text text_InGameFloorCount;
    public Animator ani_InGameChest;
    public Animator ani_InGameSkull;
    public Text text_InGameChestCount;
    public Text text_InGameSkullCount;
    public Image image_InGameChestIcon;
    public Image image_InGameSkullIcon;
    public Animator[] arrObj_InGameNamed;
    public Animator[] arrObj_InGameMinion;

    /// <summary>
    /// Result-screen inputs that ShowResult passes on unchanged. The list is created in Awake, so
    /// ToArray works even when no chest was recorded.
    /// </summary>
    public int resultSkullCount;
    public List<int> listResultChestNum;

    public Animator ani_Character;
    public ParticleSystem ps_WeaponAura;

    [Header("Shop")]
    public UI_Shop uI_Shop;
    public Transform ts_Background_Camera;
    public GameObject obj_Background_Shop;
    public GameObject obj_UI_Shop;
    public GameObject obj_Shop_BackButton;
    public Transform ts_Character;
    /// <summary>
    /// Y positions the shop background camera settles on, ordered from top [0] to bottom [4]. A
    /// drag is clamped between [4] and [0], and on release the camera snaps to one of the two
    /// entries around it.
    /// </summary>
    private readonly float[] arrShopHeight = new float[] { -39.89f, -44f, -48.09f, -52.17f, -56.26f };
    public GameObject obj_InApp_Loading;

    [Header("Tutorial")]
    public Transform ts_Tutorial;
    public RectTransform rtts_TutorialFinger;
    public TextMeshProUGUI text_Tutorial;

    [Header("Boss Package")]
    public GameObject[] arrObj_BossPackageButton;
    public GameObject obj_BossPackage;
    public GameObject[] arrObj_TopIcon;
    public TextMeshProUGUI text_BossPackageTitle;
    public GameObject[] arrObj_WeaponIcon;
    public TextMeshProUGUI text_BossPackageWeaponName;
    public TextMeshProUGUI text_BossPackageWeaponLevel;
    public TextMeshProUGUI text_BossPackageWeaponMaxDmg;
    public TextMeshProUGUI text_BossPackageWeaponMaxCri;
    public TextMeshProUGUI text_BossPackageWeaponSkillName;
    public GameObject[] arrObj_BossPackageReward;
    public TextMeshProUGUI text_BossPackagePrice;

    [Header("Rate")]
    public GameObject obj_Rate;

    /// <summary>
    /// One-shot request consumed by the next SetMainMenu(true). That call clears it, stores
    /// PleaseRate and opens the rate prompt.
    /// </summary>
    public bool isPleaseRate;
    
    /// <summary>
    /// Read from the Pet0 pref in GameStart. While true, Update skips the auto timer, so auto mode
    /// is never switched off by timer expiry during that run.
    /// </summary>
    bool isAutoPetActive;

    /// <summary>
    /// Set by NextTutorial from button listeners and cleared by the tutorial coroutines after each
    /// step they wait on.
    /// </summary>
    public bool isNextTutorial;
    /// <summary>
    /// Suffix of the next tutorial text key, incremented once per step. Start launches at most one
    /// tutorial, so each run's keys begin at 0.
    /// </summary>
    int tutorialMessageCount;

    /// <summary>
    /// Time left until GameManager.autoTime, recomputed every frame in Update while no auto pet is
    /// active.
    /// </summary>
    TimeSpan autoTimeSpan;

    /// <summary>
    /// Handle of the short snap coroutine started on drag release. It is stopped when a new drag
    /// begins so the two don't fight over the camera.
    /// </summary>
    IEnumerator iEnumeratorBackgroundCameraMovePosition;

    /// <summary>
    /// Screen-space position of the in-game skull icon, taken from its world position through the
    /// UI camera.
    /// </summary>
    public Vector2 skullScreenPos
    {
        get
        {
            return cam_UI.WorldToScreenPoint(image_InGameSkullIcon.transform.position);
        }
    }

    public Vector2 chestScreenPos
    {
        get
        {
            return cam_UI.WorldToScreenPoint(image_InGameChestIcon.transform.position);
        }
    }

    /// <summary>
    /// Runs before any Start, so other components reading UIManager.instance in their Start find it
    /// set.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (eventSystem != null)
        {
            // Converts centimetres to pixels: pixels = cm × dpi / 2.54. For example 0.5 cm on a
            // 326 dpi screen gives 0.5 × 326 / 2.54 ≈ 64.2, truncated to 64. When Screen.dpi
            // reports 0 the threshold becomes 0.
            eventSystem.pixelDragThreshold = (int)(dragThresholdCM * Screen.dpi / inchToCm);
        }

        // Created here rather than inline so the list exists before any run adds chest numbers to
        // it.
        listResultChestNum = new List<int>();
    }

    /// <summary>
    /// Wiring happens in Start because GameManager.instance and the inventory are expected to be
    /// set up by their own Awake. Both start events share one handler, so normal and infinity runs
    /// get the same HUD setup.
    /// </summary>
    void Start()
    {
        GameManager.instance.event_GameStart += GameStart;
        GameManager.instance.event_InfinityGameStart += GameStart;
        GameManager.instance.event_AttackTurn += SetAttack;
        GameManager.instance.event_DeffenseTurn += SetDeffense;

        // The inventory is initialised before ShowMenuCoroutine later opens the main menu, whose
        // buttons depend on stored inventory data.
        uI_Inventory.Initialize();

        ani_Main.SetTrigger("Intro");

        StartCoroutine(ShowMenuCoroutine());

        SetUICharacterWeaponAura();

        // Points every pet at the menu character's transform so pets follow it on the menu screen.
        for (int i = 0; i < GameManager.instance.playerController.arrPet.Length; i++)
        {
            GameManager.instance.playerController.arrPet[i].ChangeTarget(ani_Character.transform);
        }

        // At most one tutorial runs per launch. Tutorial2 can only start once the Tutorial1 flag
        // is saved, which happens after Tutorial1's last step, so quitting midway restarts
        // Tutorial1 from its first step next launch.
        if (!ObscuredPrefs.GetBool("Tutorial1", false))
        {
            StartCoroutine(Tutorial1Coroutine());
        }
        else if (!ObscuredPrefs.GetBool("Tutorial2", false))
        {
            StartCoroutine(Tutorial2Coroutine());
        }

        // Cross-promotion ads are shown unless the NoAds flag was stored.
        if (!ObscuredPrefs.GetBool("NoAds", false))
        {
            Percent.CrossPromotion.showAds();
        }
    }

    /// <summary>
    /// Places the finger pointer slightly above the target button. The button position goes through
    /// ScreenToWorldPoint, is raised 0.003 world units, and comes back with WorldToScreenPoint.
    /// SetAsLastSibling then draws the finger over the button that was lifted into the tutorial
    /// overlay.
    /// </summary>
    void SetPositionTutorialFinger(Button btn)
    {
        Vector3 targetPos = cam_UI.ScreenToWorldPoint(btn.transform.position);
        targetPos += Vector3.up * 0.003f;
        rtts_TutorialFinger.position = cam_UI.WorldToScreenPoint(targetPos);
        rtts_TutorialFinger.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Each step repeats one pattern. The target button is reparented under ts_Tutorial so it sits
    /// above the overlay, NextTutorial is hooked to it, the finger and the next text are shown, and
    /// the coroutine polls once per frame until isNextTutorial is set. It then clears the flag,
    /// restores the parent and removes the listener, so a later click on the same button no longer
    /// advances the tutorial.
    /// </summary>
    IEnumerator Tutorial1Coroutine()
    {
        Dictionary<string, string> evenValue = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent("TowerBreaker_Tutorial_Start", evenValue);

        // An empty stored chest list gets one chest here. SetMainMenu enables the chest button
        // only when that list is non-empty, and Tutorial2 points at that button.
        if (string.IsNullOrEmpty(ObscuredPrefs.GetString("Chest", string.Empty)))
        {
            InventoryManager.instance.AddChest(-2);
        }

        yield return new WaitForSeconds(1.5f);

        ts_Tutorial.gameObject.SetActive(true);

        // Assigning transform.parent keeps the world position, so the button stays in place
        // visually while it moves into the overlay.
        Transform oldParent = button_Main_World.transform.parent;
        button_Main_World.transform.parent = ts_Tutorial;
        button_Main_World.onClick.AddListener(NextTutorial);
        SetPositionTutorialFinger(button_Main_World);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        button_Main_World.transform.parent = oldParent;
        button_Main_World.onClick.RemoveListener(NextTutorial);


        // This step waits on the first tower button, which sits in the world map opened by the
        // previous step's click.
        oldParent = ui_Worldmap.arrButton_Tower[0].transform.parent;
        ui_Worldmap.arrButton_Tower[0].transform.parent = ts_Tutorial;
        ui_Worldmap.arrButton_Tower[0].onClick.AddListener(NextTutorial);
        SetPositionTutorialFinger(ui_Worldmap.arrButton_Tower[0]);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        ui_Worldmap.arrButton_Tower[0].transform.parent = oldParent;
        ui_Worldmap.arrButton_Tower[0].onClick.RemoveListener(NextTutorial);


        // The grid layout is switched off so it stops re-laying out its children while this button
        // is pulled out of it and put back.
        ui_Worldmap.arrButton_Floor[0].GetComponentInParent<GridLayoutGroup>().enabled = false;
        oldParent = ui_Worldmap.arrButton_Floor[0].transform.parent;
        ui_Worldmap.arrButton_Floor[0].transform.parent = ts_Tutorial;
        ui_Worldmap.arrButton_Floor[0].onClick.AddListener(NextTutorial);
        SetPositionTutorialFinger(ui_Worldmap.arrButton_Floor[0]);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        AppsFlyer.trackRichEvent("TowerBreaker_Fraud_StageStart", evenValue);
        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        ui_Worldmap.arrButton_Floor[0].transform.parent = oldParent;
        ui_Worldmap.arrButton_Floor[0].onClick.RemoveListener(NextTutorial);

        // Between steps the overlay is hidden for a fixed delay before the next target is
        // highlighted.
        ts_Tutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(1.3f);
        ts_Tutorial.gameObject.SetActive(true);


        // Combat steps listen to UI_Button.OnPressDown rather than onClick, so the step advances
        // on press. PauseMonster(false) before waiting and ResumeMonster after hold the floor's
        // monsters still while the player reads.
        button_Dash.GetComponentInParent<GridLayoutGroup>().enabled = false;
        oldParent = button_Dash.transform.parent;
        button_Dash.transform.parent = ts_Tutorial;
        button_Dash.GetComponent<UI_Button>().OnPressDown.AddListener(NextTutorial);
        GameManager.instance.currentFloor.PauseMonster(false);
        SetPositionTutorialFinger(button_Dash);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        GameManager.instance.currentFloor.ResumeMonster();
        button_Dash.transform.parent = oldParent;
        button_Dash.GetComponent<UI_Button>().OnPressDown.RemoveListener(NextTutorial);

        ts_Tutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        ts_Tutorial.gameObject.SetActive(true);


        // No listener is attached in this step, so it advances only when some other caller invokes
        // NextTutorial; the monsters stay paused until then.
        button_Deffense.GetComponentInParent<GridLayoutGroup>().enabled = false;
        oldParent = button_Deffense.transform.parent;
        button_Deffense.transform.parent = ts_Tutorial;
        GameManager.instance.currentFloor.PauseMonster(false);
        SetPositionTutorialFinger(button_Deffense);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        GameManager.instance.currentFloor.ResumeMonster();
        button_Deffense.transform.parent = oldParent;

        ts_Tutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        ts_Tutorial.gameObject.SetActive(true);


        // A second dash step with the same setup as the first, shown after the defense step.
        button_Dash.GetComponentInParent<GridLayoutGroup>().enabled = false;
        oldParent = button_Dash.transform.parent;
        button_Dash.transform.parent = ts_Tutorial;
        button_Dash.GetComponent<UI_Button>().OnPressDown.AddListener(NextTutorial);
        GameManager.instance.currentFloor.PauseMonster(false);
        SetPositionTutorialFinger(button_Dash);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        GameManager.instance.currentFloor.ResumeMonster();
        button_Dash.transform.parent = oldParent;
        button_Dash.GetComponent<UI_Button>().OnPressDown.RemoveListener(NextTutorial);

        ts_Tutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.3f);
        ts_Tutorial.gameObject.SetActive(true);


        // Last step. Only after it completes is the Tutorial1 flag saved.
        button_Attack.GetComponentInParent<GridLayoutGroup>().enabled = false;
        oldParent = button_Attack.transform.parent;
        button_Attack.transform.parent = ts_Tutorial;
        button_Attack.GetComponent<UI_Button>().OnPressDown.AddListener(NextTutorial);
        GameManager.instance.currentFloor.PauseMonster(false);
        SetPositionTutorialFinger(button_Attack);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL1_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        GameManager.instance.currentFloor.ResumeMonster();
        button_Attack.transform.parent = oldParent;
        button_Attack.GetComponent<UI_Button>().OnPressDown.RemoveListener(NextTutorial);

        ts_Tutorial.gameObject.SetActive(false);

        ObscuredPrefs.SetBool("Tutorial1", true);
    }

    /// <summary>
    /// Runs on the launch after Tutorial1 finished. The first step waits on the chest button. After
    /// 0.8 s a second message is shown that advances on any mouse press, and then the completion
    /// event and the Tutorial2 flag are written.
    /// </summary>
    IEnumerator Tutorial2Coroutine()
    {
        yield return new WaitForSeconds(1.5f);
        ts_Tutorial.gameObject.SetActive(true);

        Transform oldParent = button_Main_Chest.transform.parent;
        button_Main_Chest.transform.parent = ts_Tutorial;
        button_Main_Chest.onClick.AddListener(NextTutorial);
        SetPositionTutorialFinger(button_Main_Chest);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL2_{0}", tutorialMessageCount++));

        while (!isNextTutorial)
        {
            yield return null;
        }
        isNextTutorial = false;
        button_Main_Chest.transform.parent = oldParent;
        button_Main_Chest.onClick.RemoveListener(NextTutorial);

        ts_Tutorial.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.8f);
        ts_Tutorial.gameObject.SetActive(true);

        SetPositionTutorialFinger(button_Main_Chest);
        text_Tutorial.text = JsonManager.instance.GetLanguageText(string.Format("TUTORIAL2_{0}", tutorialMessageCount++));

        // Any left press anywhere completes this step, as does a NextTutorial call.
        while (!isNextTutorial)
        {
            if (Input.GetMouseButtonDown(0))
            {
                isNextTutorial = true;
            }
            yield return null;
        }
        isNextTutorial = false;
        ts_Tutorial.gameObject.SetActive(false);

        Dictionary<string, string> evenValue = new Dictionary<string, string>();
        AppsFlyer.trackRichEvent("TowerBreaker_Tutorial_End", evenValue);

        ObscuredPrefs.SetBool("Tutorial2", true);
    }

    public void NextTutorial()
    {
        isNextTutorial = true;
    }

    /// <summary>
    /// Shows the weapon aura from enchant 5 upward and colours it by band of five: 5–9 blue, 10–14
    /// purple, 15–19 orange, 20 and above green. Below 5 the particle emitter component is
    /// disabled. For example enchant 12 falls in the purple band.
    /// </summary>
    public void SetUICharacterWeaponAura()
    {
        int enchant = InventoryManager.instance.equipedWeapon.enchant;

        if (enchant >= 5)
        {
            ps_WeaponAura.GetComponent<SpriteToParticlesAsset.SpriteToParticles>().enabled = true;

            if (enchant < 10)
            {
                ps_WeaponAura.startColor = new Color(0f, 0.5f, 1f, 1f);
            }
            else if (enchant < 15)
            {
                ps_WeaponAura.startColor = new Color(0.65f, 0f, 1f, 1f);
            }
            else if (enchant < 20)
            {
                ps_WeaponAura.startColor = new Color(1f, 0.51f, 0f, 1f);
            }
            else
            {
                ps_WeaponAura.startColor = new Color(0.08f, 0.75f, 0f, 1f);
            }

        }
        else
        {
            ps_WeaponAura.GetComponent<SpriteToParticlesAsset.SpriteToParticles>().enabled = false;
        }
    }

    /// <summary>
    /// Keeps the combat button panels hidden and opens the main menu 1.5 s after the intro trigger
    /// set in Start.
    /// </summary>
    IEnumerator ShowMenuCoroutine()
    {
        panel_ActionButtons.SetActive(false);
        panel_SkillButtons.SetActive(false);

        yield return new WaitForSeconds(1.5f);

        SetMainMenu();
    }

    /// <summary>
    /// SetMainAnimator_Inventory(false) starts the close animation and panel hide; the menu is then
    /// opened again here.
    /// </summary>
    public void Click_Inventory_Back()
    {
        SetMainAnimator_Inventory(false);

        SetMainMenu();

        SoundManager.instance.Play("ui_btn_click");
    }

    public void Click_Chest_Back()
    {
        SetMainAnimator_Chest(false);

        SoundManager.instance.Play("ui_btn_click");
    }

    /// <summary>
    /// Passed as the Yes callback of the quit popup opened from Update.
    /// </summary>
    public void EXIT()
    {
        Debug.Log("Quit game");

        Application.Quit();
    }

    /// <summary>
    /// Handles three independent things each frame: the Escape/back key, the auto-play countdown,
    /// and drag scrolling of the shop.
    /// </summary>
    void Update()
    {
        // Escape closes the topmost open layer, checked in priority order: popup, inventory
        // sub-dialogs, inventory, shop, tower detail, world map, chest, credits, options. Only
        // from the bare main menu does it ask to quit. One branch runs per press.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (instance.panel_Popup.activeSelf)
            {
                instance.HidePopup();
            }
            else if (uI_Inventory.obj_Reroll.activeSelf ||
                     uI_Inventory.obj_Destroy.activeSelf ||
                     uI_Inventory.obj_Enchant.activeSelf)
            {
                uI_Inventory.DisableBlind();
                GameManager.instance.playerController.PPController.SetBlur(false);
            }
            else if (uI_Inventory.gameObject.activeSelf)
            {
                instance.Click_Inventory_Back();
            }
            else if (isShopping)
            {
                Click_Shop_Back();
            }
            else if (ui_Worldmap.obj_Tower.activeSelf)
            {
                ui_Worldmap.obj_Tower.SetActive(false);
                GameManager.instance.playerController.PPController.SetBlur(false);
                GameManager.instance.cameraController.cam_Boss.enabled = false;
                SoundManager.instance.Play("ui_btn_click");
            }
            else if (ui_Worldmap.gameObject.activeSelf)
            {
                instance.SetMainMenu();
                SoundManager.instance.Play("ui_btn_click");
                ui_Worldmap.gameObject.SetActive(false);
            }
            else if (panel_Chest.activeSelf)
            {
                Click_Chest_Back();
            }
            else if (ui_Option.obj_Credits.activeSelf)
            {
                ui_Option.obj_Credits.SetActive(false);
            }
            else if (ui_Option.gameObject.activeSelf)
            {
                ui_Option.Close();
                ui_Option.GetComponent<Animator>().SetTrigger("Close");
                GameManager.instance.playerController.PPController.SetBlur(false);
            }
            else if (panel_Menu.activeSelf)
            {
                ShowPopup(JsonManager.instance.GetLanguageText("QUIT"), EXIT);
            }
        }

        // Auto mode is driven by the stored end time unless an auto pet owns it. For a remaining 1
        // h 5 m 3 s the label reads "1:05:03"; for 4 m 9 s it reads "04:09".
        if (!isAutoPetActive)
        {
            autoTimeSpan = GameManager.instance.autoTime.Subtract(DateTime.Now);

            if (autoTimeSpan.TotalSeconds > 0)
            {
                if (autoTimeSpan.Hours > 0)
                {
                    text_Auto.text = string.Format("{0}:{1:D2}:{2:D2}", autoTimeSpan.Hours, autoTimeSpan.Minutes, autoTimeSpan.Seconds);
                }
                else
                {
                    text_Auto.text = string.Format("{0:D2}:{1:D2}", autoTimeSpan.Minutes, autoTimeSpan.Seconds);
                }

                GameManager.instance.isAuto = true;
            }
            else
            {
                // The isAuto check makes the sprite and label reset run once, on the first frame
                // after expiry, rather than every frame.
                if (GameManager.instance.isAuto)
                {
                    button_Attack.GetComponent<Image>().sprite = sprite_Attack_Normal;
                    SpriteState spriteState = button_Attack.spriteState;
                    spriteState.highlightedSprite = sprite_Attack_Normal;
                    spriteState.pressedSprite = sprite_Attack_Normal_Prs;
                    spriteState.disabledSprite = sprite_Attack_Normal_Prs;
                    button_Attack.spriteState = spriteState;
                    text_Auto.text = string.Empty;
                    GameManager.instance.isAuto = false;
                }
            }
        }

        // Drag scrolling is active only in the idle shop state, and not while a shop popup is
        // open.
        if (isShopping && !uI_Shop.popup_Shop.gameObject.activeSelf)
        {
            if (!isScrolling)
            {
                // Press: remembers pointer and camera heights, cancels any running snap so the
                // camera follows the finger, and clears isOut for this drag.
                if (Input.GetMouseButtonDown(0))
                {
                    isScrolling = true;
                    scrollStartHeight = Input.mousePosition.y;
                    camShopStartHeight = ts_Background_Camera.position.y;

                    if (iEnumeratorBackgroundCameraMovePosition != null)
                    {
                        StopCoroutine(iEnumeratorBackgroundCameraMovePosition);
                        iEnumeratorBackgroundCameraMovePosition = null;
                    }

                    isOut = false;
                }
            }

            if (isScrolling && !isOut)
            {
                if (Input.GetMouseButton(0))
                {
                    // A vertical move of more than 5 pixels from the press point counts as a drag.
                    // The character walks out once, and isOut blocks repeat triggers for the rest
                    // of the drag.
                    if (scrollStartHeight >= Input.mousePosition.y + 5f ||
                        scrollStartHeight <= Input.mousePosition.y - 5f)
                    {
                        if (iEnumeratorMoveCharacterInShop != null)
                        {
                            StopCoroutine(iEnumeratorMoveCharacterInShop);
                        }
                        iEnumeratorMoveCharacterInShop = MoveCharacterInShop(false, 0f);
                        StartCoroutine(iEnumeratorMoveCharacterInShop);
                        isOut = true;
                    }
                }
            }

            // Release: the camera snaps to the upper of the two heights around it when within 2
            // units of that upper height, otherwise to the lower one. At y -41.0, which lies
            // between -39.89 and -44, -41.0 - (-39.89) = -1.11 > -2, so it snaps to -39.89. At
            // -42.5 the difference is -2.61, so it snaps to -44.
            if (isScrolling)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    isScrolling = false;

                    float newHeight = 0f;

                    Vector3 targetPos = ts_Background_Camera.position;

                    if (ts_Background_Camera.position.y <= arrShopHeight[0] &&
                            ts_Background_Camera.position.y >= arrShopHeight[1])
                    {
                        newHeight = targetPos.y - arrShopHeight[0] > -2f ? arrShopHeight[0] : arrShopHeight[1];
                        targetPos.y = newHeight;
                    }
                    else
                    {
                        if (ts_Background_Camera.position.y <= arrShopHeight[1] &&
                            ts_Background_Camera.position.y >= arrShopHeight[2])
                        {
                            newHeight = targetPos.y - arrShopHeight[1] > -2f ? arrShopHeight[1] : arrShopHeight[2];
                            targetPos.y = newHeight;
                        }
                        else
                        {
                            if (ts_Background_Camera.position.y <= arrShopHeight[2] &&
                            ts_Background_Camera.position.y >= arrShopHeight[3])
                            {
                                newHeight = targetPos.y - arrShopHeight[2] > -2f ? arrShopHeight[2] : arrShopHeight[3];
                                targetPos.y = newHeight;
                            }
                            else
                            {
                                if (ts_Background_Camera.position.y <= arrShopHeight[3] &&
                            ts_Background_Camera.position.y >= arrShopHeight[4])
                                {
                                    newHeight = targetPos.y - arrShopHeight[3] > -2f ? arrShopHeight[3] : arrShopHeight[4];
                                    targetPos.y = newHeight;
                                }
                            }
                        }
                    }

                    iEnumeratorBackgroundCameraMovePosition = BackgroundCameraMovePositionCoroutine(targetPos);
                    StartCoroutine(iEnumeratorBackgroundCameraMovePosition);

                    // The character walks back in at the snapped height, but only if this drag had
                    // walked it out.
                    if (isOut)
                    {
                        if (iEnumeratorMoveCharacterInShop != null)
                        {
                            StopCoroutine(iEnumeratorMoveCharacterInShop);
                        }
                        iEnumeratorMoveCharacterInShop = MoveCharacterInShop(true, newHeight);
                        StartCoroutine(iEnumeratorMoveCharacterInShop);
                    }
                }
            }

            // While dragging, the camera moves 0.01 units per pixel of vertical pointer travel,
            // clamped to the snap range. Starting at -44 and moving the pointer up 150 px gives
            // -44 - 1.5 = -45.5.
            if (isScrolling)
            {
                Vector3 pos = ts_Background_Camera.position;
                pos.y = Mathf.Clamp(camShopStartHeight + (scrollStartHeight - Input.mousePosition.y) * 0.01f, arrShopHeight[4], arrShopHeight[0]);
                ts_Background_Camera.position = pos;
            }
        }
    }

    /// <summary>
    /// Eases the camera toward the target for 0.5 s by lerping from its current position with a
    /// factor that grows to about 1. The handle is cleared at the end so Update knows no snap is
    /// running.
    /// </summary>
    IEnumerator BackgroundCameraMovePositionCoroutine(Vector3 targetPos)
    {
        float t = 0f;

        while (t < 0.5f)
        {
            // Each frame lerps from where the camera already is, so the motion starts slowly and
            // closes in fast near the end of the half second.
            ts_Background_Camera.position = Vector3.Lerp(ts_Background_Camera.position, targetPos, t * 2f);
            t += Time.deltaTime;
            yield return null;
        }

        iEnumeratorBackgroundCameraMovePosition = null;
    }

    /// <summary>
    /// Runs for both normal and infinity starts. It hides the menu layers and locks all buttons for
    /// 2 s (SetSkillButtonsEnable unlocks them after the delay), then shows the combat panels. Auto
    /// mode is on when the auto timer has time left or the auto pet flag is set.
    /// </summary>
    void GameStart()
    {
        panel_Background.SetActive(false);
        SetMainMenu(false);
        obj_BossHP.SetActive(false);
        SetSkillButtonsEnable(false, 2f);
        panel_ActionButtons.SetActive(true);
        panel_SkillButtons.SetActive(true);

        // Read before the next Update, so owners of the auto pet skip the timer branch from the
        // first frame of the run.
        isAutoPetActive = ObscuredPrefs.GetBool("Pet0", false);
        autoTimeSpan = GameManager.instance.autoTime.Subtract(DateTime.Now);
        GameManager.instance.isAuto = autoTimeSpan.TotalSeconds > 0 || isAutoPetActive;

        if (GameManager.instance.isAuto)
        {
            button_Attack.GetComponent<Image>().sprite = sprite_Attack_Auto;
            SpriteState spriteState = button_Attack.spriteState;
            spriteState.highlightedSprite = sprite_Attack_Auto;
            spriteState.pressedSprite = sprite_Attack_Auto_Prs;
            spriteState.disabledSprite = sprite_Attack_Auto_Prs;
            button_Attack.spriteState = spriteState;
        }

        SetInGameUI(true);

        // The three skill buttons start disabled; the 2 s lock coroutine sets all three enabled
        // when its delay ends.
        DisableSkillButton(SKILL.DASH);
        DisableSkillButton(SKILL.DEFFENSE);
        DisableSkillButton(SKILL.ATTACK);
    }

    /// <summary>
    /// Shows or hides the in-game block and hides the menu's skull counter while it is shown. It
    /// then refreshes the title from the tower index, the floor number, and the chest and skull
    /// counts.
    /// </summary>
    public void SetInGameUI(bool isShow)
    {
        obj_InGameUI.SetActive(isShow);
        text_SkullCount.gameObject.SetActive(!isShow);

        text_InGameTitle.text = JsonManager.instance.GetLanguageText("TOWER_NAME_" + GameManager.instance.towerCount);
        // floorCount is zero-based here, so 0 is displayed as "1".
        text_InGameFloorCount.text = (GameManager.instance.floorCount + 1).ToString();
        text_InGameChestCount.text = GameManager.instance.chestCount.ToString();
        text_InGameSkullCount.text = GameManager.instance.skullCount.ToString();
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Handler for the attack-turn event: shows the turn label in red.
    /// </summary>
    public void SetAttack()
    {
        text_Turn.text = "Attack";
        text_Turn.color = Color.red;
        text_Turn.gameObject.SetActive(true);
    }

    public void SetDeffense()
    {
        text_Turn.text = "Deffense";
        text_Turn.color = new Color(0, 0.74f, 1f);
        text_Turn.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the main menu state from stored prefs each time it is shown or hidden. It also
    /// drives the boss package buttons and the one-shot rate prompt.
    /// </summary>
    public void SetMainMenu(bool isShow = true)
    {
        panel_Menu.SetActive(isShow);

        // Continue is usable only when a saved LastFloorCount above 0 exists.
        button_Main_Continue.interactable = ObscuredPrefs.GetInt("LastFloorCount", 0) > 0;

        if (!button_Main_Continue.interactable)
        {
            button_Main_Continue.GetComponent<Image>().color = Color.gray;
        }

        // The chest list is stored as one '|'-separated string. An empty string hides the badge
        // and disables the chest button.
        string getChest = ObscuredPrefs.GetString("Chest", string.Empty);
        if (string.IsNullOrEmpty(getChest))
        {
            obj_Main_Chest_Badge.SetActive(false);
            button_Main_Chest.interactable = false;
        }
        else
        {
            obj_Main_Chest_Badge.SetActive(true);
            string[] arrRewardChestStr = getChest.Split(new char[] { '|' });
            // The badge shows the piece count minus one, so "a|b|" splits into 3 pieces and shows
            // "2". Above 100 pieces it shows "99+"; exactly 100 pieces shows "99".
            text_BadgeCount.text = arrRewardChestStr.Length > 100 ? "99+" : (arrRewardChestStr.Length - 1).ToString();
            button_Main_Chest.interactable = true;
        }

        button_Main_Chest.GetComponent<Image>().color = button_Main_Chest.interactable ? Color.white : Color.gray;

        SetBossPackageButtons(isShow);

        // The rate prompt only appears when the menu is being shown, and isPleaseRate is cleared
        // so it appears once.
        if (isShow && isPleaseRate)
        {
            isPleaseRate = false;
            ObscuredPrefs.SetBool("PleaseRate", true);
            obj_Rate.SetActive(true);
        }
    }


    /// <summary>
    /// Shows at most one package button, scanning from the highest index down. A package qualifies
    /// when its stored BossPackageTime is less than 24 h ago (or in the future) and its
    /// BossPackageBuyed flag is not set. When several qualify, the highest index wins. Hiding the
    /// menu hides them all.
    /// </summary>
    public void SetBossPackageButtons(bool isShow)
    {
        if (isShow)
        {
            bool isInActiveNow = false;
            for (int i = arrObj_BossPackageButton.Length - 1; i >= 0; i--)
            {
                string packageBuyTimePref = string.Format("BossPackageTime{0}", i);
                // A missing time pref parses DateTime.MinValue, which is far in the past, so that
                // package stays hidden. For a time stored 10 h ago, now - (stored + 24 h) = -14 h
                // < 0, so it can be shown.
                DateTime nowTime = DateTime.Parse(ObscuredPrefs.GetString(packageBuyTimePref, DateTime.MinValue.ToString()));
                TimeSpan spawnTime = DateTime.Now.Subtract(nowTime.AddHours(24));

                if (!isInActiveNow && spawnTime.TotalSeconds < 0f &&
                    !ObscuredPrefs.GetBool(string.Format("BossPackageBuyed{0}", i), false))
                {
                    isInActiveNow = true;
                    arrObj_BossPackageButton[i].SetActive(true);
                }
                else
                {
                    arrObj_BossPackageButton[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < arrObj_BossPackageButton.Length; i++)
            {
                arrObj_BossPackageButton[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Set when the popup opens; read by the buy call and its callback to choose product, restore
    /// handler and reward.
    /// </summary>
    int selectedBossPackageNum;

    /// <summary>
    /// Indexed by epic number in AddEpicWeapon. Its min and max damage fields are overwritten there
    /// from DataManager.
    /// </summary>
    public WeaponData[] epicData;

    /// <summary>
    /// bossPackageNum indexes the local tables, so only 0–2 are valid; other values throw
    /// IndexOutOfRangeException. Icon and reward objects are toggled so only the matching index
    /// stays active.
    /// </summary>
    public void ShowBossPackagePopup(int bossPackageNum)
    {
        selectedBossPackageNum = bossPackageNum;

        string[] arrWeaponName = { "SWORD_NAME_EPIC_T0", "SPEAR_NAME_EPIC_T1", "CLAW_NAME_EPIC_T2" };
        int[] arrDamage = { 86, 181, 194 };
        float[] arrCritic = { 12.4f, 14.2f, 16f };
        string[] arrPrice = { "$8.99", "$9.99", "$10.99" };

        for (int i = 0; i < arrObj_TopIcon.Length; i++)
        {
            arrObj_TopIcon[i].SetActive(i == bossPackageNum);
        }

        for (int i = 0; i < arrObj_BossPackageReward.Length; i++)
        {
            arrObj_BossPackageReward[i].SetActive(i == bossPackageNum);
        }

        for (int i = 0; i < arrObj_WeaponIcon.Length; i++)
        {
            arrObj_WeaponIcon[i].SetActive(i == bossPackageNum);
        }

        text_BossPackageTitle.text = JsonManager.instance.GetLanguageText(string.Format("BOSS_PACKAGE{0}", bossPackageNum));
        text_BossPackageWeaponName.text = JsonManager.instance.GetLanguageText(arrWeaponName[bossPackageNum]);
        // Level is (n + 1) × 6: 6, 12 or 18. For package 1 the popup shows "Lv.12", MAX DMG 181,
        // MAX CRI "14.2%", skill key EPIC_SKILL_2 and "$9.99".
        text_BossPackageWeaponLevel.text = string.Format("<color=white>Lv.{0}</color> {1}", (bossPackageNum + 1) * 6, JsonManager.instance.GetLanguageText("EPIC"));
        text_BossPackageWeaponMaxDmg.text = string.Format("<color=white>MAX DMG</color> {0}", arrDamage[bossPackageNum]);
        text_BossPackageWeaponMaxCri.text = string.Format("<color=white>MAX CRI</color> {0:F1}%", arrCritic[bossPackageNum]);
        text_BossPackageWeaponSkillName.text = JsonManager.instance.GetLanguageText(string.Format("EPIC_SKILL_{0}", bossPackageNum + 1));
        // The price label comes from the fixed table above, not from the store.
        text_BossPackagePrice.text = arrPrice[bossPackageNum];

        obj_BossPackage.SetActive(true);
    }

    /// <summary>
    /// Builds one bool event carrying the selected package's restore handler and then
    /// Callback_BuyBossPackage, and hands it to the purchase call for product boss_package_N. The
    /// loading overlay stays up until the callback hides it.
    /// </summary>
    public void Click_BuyBossPakcage()
    {
        Percent.BoolEvent ev = new Percent.BoolEvent();

        // For a selection outside 0–2 no restore handler is attached; only the callback is.
        switch (selectedBossPackageNum)
        {
            case 0:
                ev.AddListener(RestoreManager.instance.Restore_Boss_Pack_0);
                break;
            case 1:
                ev.AddListener(RestoreManager.instance.Restore_Boss_Pack_1);
                break;
            case 2:
                ev.AddListener(RestoreManager.instance.Restore_Boss_Pack_2);
                break;
        }

        ev.AddListener(Callback_BuyBossPackage);
        IapManager.Instance.buy(string.Format("boss_package_{0}", selectedBossPackageNum), ev);

        obj_InApp_Loading.SetActive(true);
    }

    /// <summary>
    /// Hides the loading overlay whatever the result. On success it plays the sound, runs the gold
    /// skull fly-in for 600, 700 or 800 by package, and records the purchase with analytics. It
    /// then refreshes the package buttons and the menu.
    /// </summary>
    public void Callback_BuyBossPackage(bool isComplete)
    {
        obj_InApp_Loading.SetActive(false);

        if (isComplete)
        {
            Dictionary<string, string> evenValue = new Dictionary<string, string>();

            SoundManager.instance.Play("ui_inapp_buy");

            // A new tracker component is added to this GameObject on each successful purchase.
            switch (selectedBossPackageNum)
            {
                case 0:
                    instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 600);
                    PercentTracker pt = gameObject.AddComponent<Percent.Event.PercentTracker>();
                    pt.triggerInAppPurchase("boss_package_0");

                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_1 Boss Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_1 Boss Pack", new Dictionary<string, string>());
                    break;
                case 1:
                    instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 700);
                    pt = gameObject.AddComponent<Percent.Event.PercentTracker>();
                    pt.triggerInAppPurchase("boss_package_1");

                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_2 Boss Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_2 Boss Pack", new Dictionary<string, string>());
                    break;
                case 2:
                    instance.ShowGoldSkullEffect(MONEY.GOLDSKULL, 800);
                    pt = gameObject.AddComponent<Percent.Event.PercentTracker>();
                    pt.triggerInAppPurchase("boss_package_2");

                    M_AppsFlyer.Instance.ValidateReceipt("TowerBreaker_buy_3 Boss Pack", string.Empty, string.Empty);
                    AppsFlyer.trackRichEvent("TowerBreaker_buy_3 Boss Pack", new Dictionary<string, string>());
                    break;
            }

            AppsFlyer.trackRichEvent("TowerBreaker_buy_PurchaseCount", evenValue);

            SetBossPackageButtons(true);
            SetMainMenu();
        }
    }

    /// <summary>
    /// Builds an epic weapon for package epicNum, adds it to the inventory and marks the package
    /// bought. Level is (epicNum + 1) × 6. The name key's tier is (level - 1) / 6 with integer
    /// division, so epicNum 2 gives level 18 and "…_NAME_EPIC_T2".
    /// </summary>
    public void AddEpicWeapon(int epicNum)
    {
        // Only index 3 of each table is read below.
        float[] arrMinCritPer = { 0, 0.01f, 0.03f, 0.05f };
        float[] arrMaxCritPer = { 0.02f, 0.04f, 0.07f, 0.1f };

        Weapon newWeapon = new Weapon();

        newWeapon.type = ITEM_TYPE.WEAPON;
        newWeapon.grade = ITEM_GRADE.EPIC;
        WeaponData data = epicData[epicNum];

        newWeapon.weapon_type = data.type;
        newWeapon.itemLevel = (epicNum + 1) * 6;
        newWeapon.name = string.Format("{0}_NAME_{1}_T{2}", newWeapon.weapon_type, newWeapon.grade, (newWeapon.itemLevel - 1) / 6);

        // The base damage for the weapon type is written onto the epicData entry itself before
        // use. A type outside the three keeps the entry's own values.
        switch (data.type)
        {
            case WEAPON_TYPE.SWORD:
                data.minDamage = DataManager.instance.WEAPON_MIN_DAMAGE_SWORD;
                data.maxDamage = DataManager.instance.WEAPON_MAX_DAMAGE_SWORD;
                break;
            case WEAPON_TYPE.CLAW:
                data.minDamage = DataManager.instance.WEAPON_MIN_DAMAGE_CLAW;
                data.maxDamage = DataManager.instance.WEAPON_MAX_DAMAGE_CLAW;
                break;
            case WEAPON_TYPE.SPEAR:
                data.minDamage = DataManager.instance.WEAPON_MIN_DAMAGE_SPEAR;
                data.maxDamage = DataManager.instance.WEAPON_MAX_DAMAGE_SPEAR;
                break;
        }

        // Damage = base × (level + 2) × grade factor[3] × towerFactor^((level + 1) / 6), rounded
        // to one decimal. The exponent uses integer division, so level 12 gives (13) / 6 = 2.
        newWeapon.minDamage = (float)Math.Round(data.minDamage * (newWeapon.itemLevel + 2) * DataManager.instance.WEAPON_DAMAGE_GRADE_FACTOR[3] *
            Mathf.Pow(DataManager.instance.WEAPON_TOWER_FACTOR, (newWeapon.itemLevel + 1) / 6), 1);

        newWeapon.maxDamage = (float)Math.Round(data.maxDamage * (newWeapon.itemLevel + 2) * DataManager.instance.WEAPON_DAMAGE_GRADE_FACTOR[3] *
            Mathf.Pow(DataManager.instance.WEAPON_TOWER_FACTOR, (newWeapon.itemLevel + 1) / 6), 1);

        newWeapon.damage = (float)Math.Round(UnityEngine.Random.Range(newWeapon.minDamage, newWeapon.maxDamage),1);

        // Critical range grows with level: at level 6 it is 0.05 + 8 × 0.0015 = 0.062 to 0.1 + 8 ×
        // 0.003 = 0.124. The popup's MAX CRI values 12.4, 14.2 and 16 equal maxCritical × 100 at
        // levels 6, 12 and 18.
        newWeapon.minCritical = arrMinCritPer[3] + (newWeapon.itemLevel + 2) * 0.0015f;
        newWeapon.maxCritical = arrMaxCritPer[3] + (newWeapon.itemLevel + 2) * 0.003f;

        newWeapon.critical = UnityEngine.Random.Range(newWeapon.minCritical, newWeapon.maxCritical);

        InventoryManager.instance.AddItem(newWeapon);

        // Setting this flag makes SetBossPackageButtons hide this package from now on.
        ObscuredPrefs.SetBool(string.Format("BossPackageBuyed{0}", epicNum), true);
    }

    /// <summary>
    /// Shows the first currentHP hearts. With 3 hearts and currentHP 2, hearts 0 and 1 are shown
    /// and heart 2 is hidden. Values at or above the array length show all hearts.
    /// </summary>
    public void SetHP(int currentHP, int maxHP)
    {
        for (int i = 0; i < arrObj_Heart.Length; i++)
        {
            arrObj_Heart[i].SetActive(i < currentHP);
        }
    }

    public void ShowTopGradation(bool isShow)
    {
        // The exact 0 or 1 alpha checks work because the fade coroutine writes those exact values
        // at its end.
        if ((isShow && image_GradationTop.color.a == 1f) ||
            (!isShow && image_GradationTop.color.a == 0f))
        {
            return;
        }

        StartCoroutine(ShowTopGradationCoroutine(isShow));
    }

    /// <summary>
    /// Fades both gradient images together over 1 s of scaled time, using white with a changing
    /// alpha.
    /// </summary>
    IEnumerator ShowTopGradationCoroutine(bool isShow)
    {
        float t = 0f;

        Color color = Color.white;
        color.a = isShow ? 0f : 1f;

        while (t < 1f)
        {
            color.a = Mathf.Lerp(isShow ? 0f : 1f, isShow ? 1f : 0f, t);
            image_GradationTop.color = color;
            image_GradationBottom.color = color;
            t += Time.deltaTime;
            yield return null;
        }

        // Sets the final alpha exactly, since the loop's last Lerp factor stays below 1.
        color.a = isShow ? 1f : 0f;
        image_GradationTop.color = color;
        image_GradationBottom.color = color;
    }

    /// <summary>
    /// Restarts the dash cooldown: a running one is stopped first so two fills never run at once.
    /// </summary>
    public void SetCooltimeDashButton(float time)
    {
        if (iEnumeratorDashCooltime != null)
        {
            StopCoroutine(iEnumeratorDashCooltime);
        }

        iEnumeratorDashCooltime = CooltimeDashButtonCoroutine(time);
        StartCoroutine(iEnumeratorDashCooltime);
    }

    public void SetCooltimeDeffenseButton(float time)
    {
        if (iEnumeratorDeffenseCooltime != null)
        {
            StopCoroutine(iEnumeratorDeffenseCooltime);
        }
        iEnumeratorDeffenseCooltime = CooltimeDeffenseButtonCoroutine(time);
        StartCoroutine(iEnumeratorDeffenseCooltime);
    }

    /// <summary>
    /// Greys and disables the dash button and fills its cooldown image from 0 to 1. Time advances
    /// by deltaTime × the floor's timeFactor, so with dashCooltime 0.5 and timeFactor 0.5 the fill
    /// takes about 1 real second. A timeFactor of 0 holds it in place.
    /// </summary>
    IEnumerator CooltimeDashButtonCoroutine(float time)
    {
        float t = 0f;

        button_Dash.interactable = false;

        image_DashButton.color = Color.gray;

        image_CooltimeDashButton.enabled = true;
        image_CooltimeDashButton.fillAmount = 0f;

        while (t < dashCooltime)
        {
            image_CooltimeDashButton.fillAmount = t / dashCooltime;
            t += Time.deltaTime * GameManager.instance.currentFloor.timeFactor;
            yield return null;
        }
        image_CooltimeDashButton.fillAmount = 1f;

        // If a button lock is pending, the button stays grey and disabled and the lock coroutine
        // decides its final state.
        if (iEnumeratorSkillButtonsEnable == null)
        {
            image_DashButton.color = Color.white;
            button_Dash.interactable = true;
            image_CooltimeDashButton.enabled = false;
        }

        // Clearing the handle tells SkillButtonsEnableCoroutine that dash is no longer cooling
        // down.
        iEnumeratorDashCooltime = null;
    }

    /// <summary>
    /// Same scheme as the dash cooldown. On completion without a pending lock it also sets
    /// isClickInCooltime on the defense button component.
    /// </summary>
    IEnumerator CooltimeDeffenseButtonCoroutine(float time)
    {
        float t = 0f;

        button_Deffense.interactable = false;

        image_DeffenseButton.color = Color.gray;

        image_CooltimeDeffenseButton.enabled = true;
        image_CooltimeDeffenseButton.fillAmount = 0f;

        while (t < deffenseCooltime)
        {
            image_CooltimeDeffenseButton.fillAmount = t / deffenseCooltime;
            t += Time.deltaTime * GameManager.instance.currentFloor.timeFactor;
            yield return null;
        }
        image_CooltimeDeffenseButton.fillAmount = 1f;

        if (iEnumeratorSkillButtonsEnable == null)
        {
            image_DeffenseButton.color = Color.white;
            button_Deffense.interactable = true;
            image_CooltimeDeffenseButton.enabled = false;
            sc_Button_Deffense.isClickInCooltime = true;
        }

        iEnumeratorDeffenseCooltime = null;
    }

    /// <summary>
    /// Handle of the pending button lock or unlock. The cooldown coroutines check it before
    /// re-enabling their buttons.
    /// </summary>
    IEnumerator iEnumeratorSkillButtonsEnable;

    /// <summary>
    /// Replaces any pending lock: the new state applies at once and, when time &gt; 0, flips to the
    /// opposite state after that delay.
    /// </summary>
    public void SetSkillButtonsEnable(bool enable, float time = 0f, bool resetCooltime = false, bool isWallHit = false)
    {
        if (iEnumeratorSkillButtonsEnable != null)
        {
            StopCoroutine(iEnumeratorSkillButtonsEnable);
        }

        iEnumeratorSkillButtonsEnable = SkillButtonsEnableCoroutine(enable, time, resetCooltime, isWallHit);
        StartCoroutine(iEnumeratorSkillButtonsEnable);
    }

    /// <summary>
    /// When enabling, dash and defense are left alone while their cooldown runs. When disabling,
    /// they are forced off regardless. The same rule is applied to colours below.
    /// </summary>
    IEnumerator SkillButtonsEnableCoroutine(bool enable, float time = 0f, bool resetCooltime = false, bool isWallHit = false)
    {
        if (enable)
        {
            if (iEnumeratorDashCooltime == null)
            {
                button_Dash.interactable = enable;
            }

            if (iEnumeratorDeffenseCooltime == null)
            {
                button_Deffense.interactable = enable;
            }
        }
        else
        {
            button_Dash.interactable = enable;
            button_Deffense.interactable = enable;
        }

        button_Attack.interactable = enable;

        // Stops both cooldowns and hides their fill images. This runs after the interactable step
        // and before the colour step.
        if (resetCooltime)
        {
            if (iEnumeratorDeffenseCooltime != null)
            {
                StopCoroutine(iEnumeratorDeffenseCooltime);
                iEnumeratorDeffenseCooltime = null;
                image_CooltimeDeffenseButton.enabled = false;
            }

            if (iEnumeratorDashCooltime != null)
            {
                StopCoroutine(iEnumeratorDashCooltime);
                iEnumeratorDashCooltime = null;
                image_CooltimeDashButton.enabled = false;
            }
        }

        if (enable)
        {
            if (iEnumeratorDashCooltime == null)
            {
                image_DashButton.color = enable ? Color.white : Color.gray;
            }

            if (iEnumeratorDeffenseCooltime == null)
            {
                image_DeffenseButton.color = enable ? Color.white : Color.gray;
            }
        }
        else
        {
            image_DashButton.color = enable ? Color.white : Color.gray;
            image_DeffenseButton.color = enable ? Color.white : Color.gray;
        }

        image_AttackButton.color = enable ? Color.white : Color.gray;

        // The three skill buttons take the requested state immediately.
        arrSkillButton[0].SetEnable(enable);
        arrSkillButton[1].SetEnable(enable);
        arrSkillButton[2].SetEnable(enable);

        // Delayed flip. Buttons that are not cooling take the opposite interactability and colour,
        // and their cooldown fill images are shown when enable was true. All three skill buttons
        // are enabled whichever way the flip goes. GameStart's (false, 2 s) call thus leaves
        // everything grey for 2 s and then active.
        if (time > 0)
        {
            yield return new WaitForSeconds(time);

            if (iEnumeratorDashCooltime == null)
            {
                button_Dash.interactable = !enable;
            }

            if (iEnumeratorDeffenseCooltime == null)
            {
                button_Deffense.interactable = !enable;
            }

            button_Attack.interactable = !enable;

            if (iEnumeratorDashCooltime == null)
            {
                image_DashButton.color = enable ? Color.gray : Color.white;
                image_CooltimeDashButton.enabled = enable;
            }

            if (iEnumeratorDeffenseCooltime == null)
            {
                image_DeffenseButton.color = enable ? Color.gray : Color.white;
                image_CooltimeDeffenseButton.enabled = enable;
            }

            image_AttackButton.color = enable ? Color.gray : Color.white;

            arrSkillButton[0].SetEnable(true);
            arrSkillButton[1].SetEnable(true);
            arrSkillButton[2].SetEnable(true);
        }

        // Cleared so cooldowns finishing later can re-enable their buttons themselves.
        iEnumeratorSkillButtonsEnable = null;
    }

    /// <summary>
    /// Shows the boss bar and fills it by ratio. A maxHP or maxTime of 0 makes the division produce
    /// infinity or NaN.
    /// </summary>
    public void SetBossHP(float currentHP, float maxHP, float currentTime, float maxTime)
    {
        obj_BossHP.SetActive(true);
        // Text truncates both values, so 1234.7 of 5000 reads "1234/5000".
        image_BossHP.fillAmount = currentHP / maxHP;
        text_BossHP.text = string.Format("{0}/{1}", (int)currentHP, (int)maxHP);
        image_BossTime.fillAmount = currentTime / maxTime;
    }

    /// <summary>
    /// Shows the boss time left and starts the flash once it reaches 5 s or less.
    /// </summary>
    public void BossCountDownEffect(float leftTime)
    {
        // Negative time is shown as 0.
        if (leftTime < 0f)
        {
            leftTime = 0f;
        }

        // From 5 s up, whole seconds rounded with F0 (7.6 shows "8"); below 5 s, two decimals
        // ("3.47").
        if (leftTime >= 5f)
        {
            text_BossCountDown.text = string.Format("{0:F0}", leftTime);
        }
        else
        {
            text_BossCountDown.text = string.Format("{0:F2}", leftTime);
        }

        // At exactly 5 s the text is already red.
        text_BossCountDown.color = leftTime > 5f ? Color.white : Color.red;

        // The last 5 seconds flash the countdown; the boss's death stops the flash.
        if (leftTime <= 5f && iEnumeratorBossCountDownFlashEffect == null)
        {
            iEnumeratorBossCountDownFlashEffect = BossCountDownFlashEffectCoroutine();
            StartCoroutine(iEnumeratorBossCountDownFlashEffect);
        }
    }

    /// <summary>
    /// A 0.3 s pop: alpha falls from 1 toward 0 (factor t × 3.33 ≈ 1 at 0.3 s) while scale grows
    /// toward 1.9 (0.3 × 3 + 1), then alpha is set to 0.
    /// </summary>
    public IEnumerator BossCountDownEffectCoroutine()
    {
        float t = 0f;

        text_BossCountDownEffect.transform.localScale = Vector3.one;
        Color color = text_BossCountDownEffect.color;
        color.a = 1f;
        text_BossCountDownEffect.color = color;

        while (t < 0.3f)
        {
            color.a = Mathf.Lerp(1f, 0f, t * 3.33f);
            text_BossCountDownEffect.color = color;
            text_BossCountDownEffect.transform.localScale = Vector3.one * (t * 3f + 1f);
            t += Time.deltaTime;
            yield return null;
        }

        color.a = 0f;
        text_BossCountDownEffect.color = color;
    }

    /// <summary>
    /// Non-null while the flash runs, which keeps BossCountDownEffect from starting a second one.
    /// </summary>
    public IEnumerator iEnumeratorBossCountDownFlashEffect;

    /// <summary>
    /// Toggles the countdown's visibility for up to 5 s of its own timer, independent of the
    /// leftTime values passed in. It stops early once the floor's first named monster is paused,
    /// which requires listNamed to hold at least one entry.
    /// </summary>
    IEnumerator BossCountDownFlashEffectCoroutine()
    {
        bool isEnable = true;
        float t = 5f;
        float timeSinceToggle = 0f;
        float flashTime = 0.5f;

        while (t >= 0f && !GameManager.instance.currentFloor.listNamed[0].isPause)
        {
            if (timeSinceToggle >= flashTime)
            {
                isEnable = !isEnable;
                text_BossCountDown.gameObject.SetActive(isEnable);
                // Shortens the flash interval after each toggle. At 60 fps it moves 10 × 1/60 ≈
                // 17% of the way to 0.02, so 0.5 becomes about 0.42, then 0.34, and the flashing
                // speeds up.
                flashTime = Mathf.Lerp(flashTime, 0.02f, Time.deltaTime * 10f);
                timeSinceToggle = 0f;
            }

            t -= Time.deltaTime;
            timeSinceToggle += Time.deltaTime;

            yield return null;
        }

        // The countdown object ends hidden after the loop.
        text_BossCountDown.gameObject.SetActive(false);

        iEnumeratorBossCountDownFlashEffect = null;
    }

    /// <summary>
    /// Writes a one-based floor label: floorCount 4 shows "5F", and a Korean system language uses a
    /// Korean-format string instead.
    /// </summary>
    public void SetFloorCount()
    {
        if (Application.systemLanguage == SystemLanguage.Korean)
        {
            text_InGameFloorCount.text = string.Format("제 {0} 층", GameManager.instance.floorCount + 1);
        }
        else
        {
            text_InGameFloorCount.text = string.Format("{0}F", GameManager.instance.floorCount + 1);
        }
    }

    public void SetEnemyCount(bool isShow)
    {
        StartCoroutine(SetEnemyCountCoroutine(isShow));
    }

    /// <summary>
    /// Named slots per floor type, checked in this order: 3 on a save floor, 2 on a middle floor, 0
    /// on a chest floor, 1 otherwise. Named icons are revealed first, then one minion icon per
    /// slot, each 0.02 s apart, active while the index is below the total.
    /// </summary>
    IEnumerator SetEnemyCountCoroutine(bool isShow)
    {
        int totalMinionCount = GameManager.instance.currentFloor.arrMonster.Length;
        int currentMinionCount = GameManager.instance.currentFloor.currentMonsterCount;

        int totalNamedCount = 0;
        if (GameManager.instance.currentFloor.isSaveFloor)
        {
            totalNamedCount = 3;
        }
        else if (GameManager.instance.currentFloor.isMiddleFloor)
        {
            totalNamedCount = 2;
        }
        else if (!GameManager.instance.currentFloor.isChestFloor)
        {
            totalNamedCount = 1;
        }
        int currentNamedCount = GameManager.instance.currentFloor.currentNamedCount;

        // One cached wait object is reused for every step. With isShow false, no icon changes but
        // the coroutine still waits through every slot.
        WaitForSeconds wait = new WaitForSeconds(0.02f);

        for (int i = 0; i < arrObj_InGameNamed.Length; i++)
        {
            if (isShow)
            {
                arrObj_InGameNamed[i].gameObject.SetActive(i < totalNamedCount);
            }
            yield return wait;
        }
        for (int i = 0; i < arrObj_InGameMinion.Length; i++)
        {
            if (isShow)
            {
                arrObj_InGameMinion[i].gameObject.SetActive(i < totalMinionCount);
            }
            yield return wait;
        }
    }

    /// <summary>
    /// Updates both the menu and in-game skull counters. The pulse animation plays on both unless
    /// the caller suppresses it.
    /// </summary>
    public void SetSkullText(bool isSkullAnimationTriggerOn = true)
    {
        text_SkullCount.text = string.Format("{0}", GameManager.instance.skullCount);
        text_InGameSkullCount.text = string.Format("{0}", GameManager.instance.skullCount);

        if (isSkullAnimationTriggerOn)
        {
            ani_Skull.SetTrigger("Skull");
            ani_InGameSkull.SetTrigger("Skull");
        }
    }

    public void SetGoldSkullText(bool isSkullAnimationTriggerOn = true)
    {
        text_GoldSkullCount.text = string.Format("{0}", GameManager.instance.goldSkullCount);
        if (isSkullAnimationTriggerOn)
        {
            ani_GoldSkull.SetTrigger("Skull");
        }
    }

    public void SetSoulText(bool isSkullAnimationTriggerOn = true)
    {
        text_SoulCount.text = string.Format("{0}", GameManager.instance.soulCount);
        if (isSkullAnimationTriggerOn)
        {
            ani_Soul.SetTrigger("Skull");
        }
    }

    /// <summary>
    /// Chest counters use the same "Skull" trigger name on their own animators.
    /// </summary>
    public void SetChestText(bool isAnimationTriggerOn = true)
    {
        text_ChestCount.text = string.Format("{0}", GameManager.instance.chestCount);
        text_InGameChestCount.text = string.Format("{0}", GameManager.instance.chestCount);

        if (isAnimationTriggerOn)
        {
            ani_chest.SetTrigger("Skull");
            ani_InGameChest.SetTrigger("Skull");
        }
    }

    /// <summary>
    /// Counts the label from startCount to endCount. t only advances on every other frame, so 0.25
    /// s of counted time takes about 0.5 s of real time. Counting 100 to 200, at t = 0.125 the
    /// factor is 0.5 and the label reads "150".
    /// </summary>
    public IEnumerator TextCountCoroutine(Text text, int startCount, int endCount)
    {
        float t = 0f;
        bool isSkip = false;
        while (t < 0.25f)
        {
            // When counting up, the soul counter's animator pulses on each updating frame,
            // whichever Text is passed in.
            if (!isSkip)
            {
                text.text = Mathf.Round(Mathf.Lerp(startCount, endCount, t * 4f)).ToString();
                t += Time.deltaTime;

                if (startCount < endCount)
                {
                    ani_Soul.SetTrigger("Skull");
                }
            }
            isSkip = !isSkip;
            yield return null;
        }
        text.text = endCount.ToString();
    }

    /// <summary>
    /// Maps the skill to button 0, 1 or 2 and passes the fill ratio: gage 30 of maxGage 120 gives
    /// 0.25. A maxGage of 0 yields infinity or NaN.
    /// </summary>
    public void AddSkillGage(SKILL skill, int bubbleCount, float gage, float maxGage)
    {
        switch (skill)
        {
            case SKILL.DASH:
                arrSkillButton[0].SetBubbleAndGage(bubbleCount, gage / maxGage);
                break;

            case SKILL.DEFFENSE:
                arrSkillButton[1].SetBubbleAndGage(bubbleCount, gage / maxGage);
                break;

            case SKILL.ATTACK:
                arrSkillButton[2].SetBubbleAndGage(bubbleCount, gage / maxGage);
                break;
        }
    }

    /// <summary>
    /// Same skill-to-index mapping as AddSkillGage: dash 0, defense 1, attack 2.
    /// </summary>
    public void DisableSkillButton(SKILL skill)
    {
        switch (skill)
        {
            case SKILL.DASH:
                arrSkillButton[0].SetEnable(false);
                break;

            case SKILL.DEFFENSE:
                arrSkillButton[1].SetEnable(false);
                break;

            case SKILL.ATTACK:
                arrSkillButton[2].SetEnable(false);
                break;
        }
    }

    /// <summary>
    /// The options panel's animator is switched off and its scale fixed at 0.8 (z 0) before time
    /// stops, so the panel keeps that size while frozen.
    /// </summary>
    public void Click_Pause()
    {
        panel_Option.GetComponent<Animator>().enabled = false;
        panel_Option.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0);
        // A timeScale of 0 also halts every WaitForSeconds and deltaTime-driven coroutine in this
        // class until Click_Resume or Click_ExitTower restores it.
        Time.timeScale = 0;
    }

    public void Click_Resume()
    {
        panel_Option.GetComponent<Animator>().enabled = true;
        Time.timeScale = 1;
    }

    /// <summary>
    /// timeScale is global and survives scene loads, so it is reset before loading "Main".
    /// </summary>
    public void Click_ExitTower()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// Yes/No popup. Old Yes listeners are cleared so earlier callbacks cannot fire again.
    /// HidePopup is added first, so the popup closes before the callback runs. A null callback just
    /// closes.
    /// </summary>
    public void ShowPopup(string text, UnityAction callback_Yes)
    {
        SoundManager.instance.Play("ui_popup_open");
        text_Popup.text = text;

        button_PopupYes.onClick.RemoveAllListeners();
        button_PopupYes.onClick.AddListener(HidePopup);

        if (callback_Yes != null)
        {
            button_PopupYes.onClick.AddListener(callback_Yes);
        }

        obj_Popup_YesOrNo.SetActive(true);
        obj_Popup_Ok.SetActive(false);
        panel_Popup.SetActive(true);
    }

    /// <summary>
    /// OK-only variant. It leaves button_PopupYes's listeners untouched, since that button's group
    /// is hidden here.
    /// </summary>
    public void ShowPopupMessage(string text)
    {
        SoundManager.instance.Play("ui_popup_open");
        text_Popup.text = text;

        obj_Popup_YesOrNo.SetActive(false);
        obj_Popup_Ok.SetActive(true);
        panel_Popup.SetActive(true);
    }

    public void HidePopup()
    {
        panel_Popup.SetActive(false);
        SoundManager.instance.Play("ui_popup_close");
    }

    /// <summary>
    /// The animator bool changes at once. Opening activates the panels after 0.5 s; closing
    /// deactivates them right away. The main menu is shown exactly when the inventory closes.
    /// </summary>
    public void SetMainAnimator_Inventory(bool isShow)
    {
        ani_Main.SetBool("Inventory", isShow);
        StartCoroutine(InventoryCoroutine(isShow));

        SetMainMenu(!isShow);
    }

    IEnumerator InventoryCoroutine(bool isShow)
    {
        yield return new WaitForSeconds(isShow ? 0.5f : 0f);
        panel_Inventory.SetActive(isShow);
        panel_InventoryInfo.SetActive(isShow);
    }

    /// <summary>
    /// Opening hides the main menu immediately. On close, ChestCoroutine reopens the menu after its
    /// delay.
    /// </summary>
    public void SetMainAnimator_Chest(bool isShow)
    {
        ani_Main.SetBool("Chest", isShow);
        StartCoroutine(ChestCoroutine(isShow));

        if (isShow)
        {
            SetMainMenu(false);
        }
    }

    public void ShowMainMenu()
    {
        SetMainMenu();
    }

    public void SetMainAnimator_Shop(bool isShow)
    {
    }

    /// <summary>
    /// On close, waits a further 0.5 s, then refreshes the chest badge from the stored list and
    /// reopens the main menu.
    /// </summary>
    IEnumerator ChestCoroutine(bool isShow)
    {
        yield return new WaitForSeconds(isShow ? 0.5f : 0f);
        panel_Chest.SetActive(isShow);

        if (!isShow)
        {
            yield return new WaitForSeconds(0.5f);
            string getChest = ObscuredPrefs.GetString("Chest", string.Empty);

            if (string.IsNullOrEmpty(getChest))
            {
                obj_Main_Chest_Badge.SetActive(false);
                button_Main_Chest.interactable = false;
            }
            else
            {
                obj_Main_Chest_Badge.SetActive(true);
                string[] arrRewardChestStr = getChest.Split(new char[] { '|' });
                text_BadgeCount.text = (arrRewardChestStr.Length - 1).ToString();
                button_Main_Chest.interactable = true;
            }
            button_Main_Chest.GetComponent<Image>().color = button_Main_Chest.interactable ? Color.white : Color.gray;

            SetMainMenu();
        }
    }

    /// <summary>
    /// Adds 10 minutes of auto play and sets isAuto at once.
    /// </summary>
    public void Click_Auto()
    {
        GameManager.instance.isAuto = true;
        // A missing Auto pref parses as DateTime.MinValue, which counts as expired.
        DateTime dt = DateTime.Parse(ObscuredPrefs.GetString("Auto", DateTime.MinValue.ToString()));

        // If the stored end time has passed, the new end is now + 10 min. Otherwise the current
        // end is extended, so 3 min left becomes 13 min.
        if (dt.Subtract(DateTime.Now).TotalSeconds < 0f)
        {
            GameManager.instance.autoTime = DateTime.Now.AddMinutes(10);
        }
        else
        {
            GameManager.instance.autoTime = GameManager.instance.autoTime.AddMinutes(10);
        }

        ObscuredPrefs.SetString("Auto", GameManager.instance.autoTime.ToString());
    }

    /// <summary>
    /// Handle of the 1.5 s camera move into or out of the shop.
    /// </summary>
    IEnumerator iEnumeratorMoveBackgroundPosition;

    /// <summary>
    /// Hides the menu, shows the shop and moves the camera to the top snap height while the
    /// character walks out. isShopping is set only when the camera move finishes, so dragging stays
    /// off during the transition.
    /// </summary>
    public void Click_Shop()
    {
        SetMainMenu(false);
        obj_Background_Shop.SetActive(true);
        obj_UI_Shop.SetActive(true);
        uI_Shop.Initialize();
        obj_Shop_BackButton.SetActive(true);

        // Resets drag state so a release left over from before cannot trigger a snap.
        camShopStartHeight = 0f;
        isScrolling = false;
        if (iEnumeratorMoveBackgroundPosition != null)
        {
            StopCoroutine(iEnumeratorMoveBackgroundPosition);
            iEnumeratorMoveBackgroundPosition = null;
        }
        iEnumeratorMoveBackgroundPosition = MoveBackgroundCamPosition(arrShopHeight[0]);
        StartCoroutine(iEnumeratorMoveBackgroundPosition);

        if (iEnumeratorMoveCharacterInShop != null)
        {
            StopCoroutine(iEnumeratorMoveCharacterInShop);
        }
        iEnumeratorMoveCharacterInShop = MoveCharacterInShop(false, 0);
        StartCoroutine(iEnumeratorMoveCharacterInShop);
    }

    public void Click_Shop_In_Inventory()
    {
        SetMainMenu(false);
        obj_Background_Shop.SetActive(true);
        obj_UI_Shop.SetActive(true);
        uI_Shop.Initialize();
        obj_Shop_BackButton.SetActive(true);

        camShopStartHeight = 0f;
        isScrolling = false;
        // From the inventory the shop opens at snap height [2], or at [1] when the inventory is in
        // its pet state.
        float height = arrShopHeight[2];
        if (uI_Inventory.state == INVENTORY_STATE.PET)
        {
            height = arrShopHeight[1];
        }
        if (iEnumeratorMoveBackgroundPosition != null)
        {
            StopCoroutine(iEnumeratorMoveBackgroundPosition);
            iEnumeratorMoveBackgroundPosition = null;
        }
        iEnumeratorMoveBackgroundPosition = MoveBackgroundCamPosition(height);
        StartCoroutine(iEnumeratorMoveBackgroundPosition);

        if (iEnumeratorMoveCharacterInShop != null)
        {
            StopCoroutine(iEnumeratorMoveCharacterInShop);
        }
        iEnumeratorMoveCharacterInShop = MoveCharacterInShop(false, height);
        StartCoroutine(iEnumeratorMoveCharacterInShop);
    }

    /// <summary>
    /// Easing curve for the 1.5 s camera move, sampled at t / 1.5 from 0 to 1.
    /// </summary>
    public AnimationCurve curveBackgroundCamMove;

    public void Click_Shop_Back()
    {
        obj_Shop_BackButton.SetActive(false);
        // Turning isShopping off at once stops Update's drag handling during the exit move.
        isShopping = false;

        isScrolling = false;
        if (iEnumeratorMoveBackgroundPosition != null)
        {
            StopCoroutine(iEnumeratorMoveBackgroundPosition);
            iEnumeratorMoveBackgroundPosition = null;
        }
        iEnumeratorMoveBackgroundPosition = MoveBackgroundCamPosition(0f);
        StartCoroutine(iEnumeratorMoveBackgroundPosition);

        if (iEnumeratorMoveCharacterInShop != null)
        {
            StopCoroutine(iEnumeratorMoveCharacterInShop);
        }
        iEnumeratorMoveCharacterInShop = MoveCharacterInShop(false, 0);
        StartCoroutine(iEnumeratorMoveCharacterInShop);
    }

    /// <summary>
    /// Moves the camera from its current spot to the target height along the easing curve over 1.5
    /// s of scaled time.
    /// </summary>
    IEnumerator MoveBackgroundCamPosition(float height)
    {
        Vector3 startPos = ts_Background_Camera.position;
        Vector3 targetPos = ts_Background_Camera.position;
        targetPos.y = height;

        float t = 0f;

        while (t < 1.5f)
        {
            ts_Background_Camera.position = Vector3.Lerp(startPos, targetPos, curveBackgroundCamMove.Evaluate(t / 1.5f));
            t += Time.deltaTime;
            yield return null;
        }

        // A target of exactly 0 means leaving the shop: the shop layers are hidden and the menu
        // returns. Any other height enters the idle shop state and walks the character in at that
        // height.
        if (height == 0)
        {
            obj_Background_Shop.SetActive(false);
            obj_UI_Shop.SetActive(false);
            SetMainMenu();
        }
        else
        {
            isShopping = true;

            if (iEnumeratorMoveCharacterInShop != null)
            {
                StopCoroutine(iEnumeratorMoveCharacterInShop);
            }
            iEnumeratorMoveCharacterInShop = MoveCharacterInShop(true, height);
            StartCoroutine(iEnumeratorMoveCharacterInShop);
        }
    }

    IEnumerator iEnumeratorMoveCharacterInShop;

    /// <summary>
    /// Walks the shop character in or out. The handle is cleared at the end so Update and the shop
    /// entry points know no walk is running.
    /// </summary>
    IEnumerator MoveCharacterInShop(bool isIn, float height)
    {
        Vector3 pos = ts_Character.position;
        Vector3 scale = ts_Character.localScale;

        // Walking in: faces right, teleports to x 76 at the given height and walks toward 77.5.
        // The factor t × 1.8 reaches about 0.9 when the loop ends at 0.5 s, so it stops near x
        // 77.35.
        if (isIn) //Go->Shop
        {
            scale.x = 1f;
            ts_Character.localScale = scale;

            pos.x = 76f;
            pos.y = height;
            ts_Character.position = pos;
            Vector3 targetPos = pos;
            targetPos.x = 77.5f;

            float t = 0f;
            ani_Character.SetBool("Move", true);
            while (t < 0.5f)
            {
                ts_Character.position = Vector3.Lerp(pos, targetPos, t * 1.8f);
                t += Time.deltaTime;

                yield return null;
            }
            ani_Character.SetBool("Move", false);
        }
        else //Shop -> Go
        {
            // Walking out: faces left and walks from its current x toward 76 over 0.5 s.
            scale.x = -1f;
            ts_Character.localScale = scale;

            Vector3 targetPos = pos;
            targetPos.x = 76f;

            float t = 0f;
            ani_Character.SetBool("Move", true);
            while (t < 0.5f)
            {
                ts_Character.position = Vector3.Lerp(pos, targetPos, t * 1.8f);
                t += Time.deltaTime;

                yield return null;
            }
            ani_Character.SetBool("Move", false);

            // After walking out, the character turns to face right again and is placed back at a
            // fixed local offset under its parent.
            scale.x *= -1f;
            ts_Character.localScale = scale;

            ts_Character.localPosition = Vector3.up * 0.163116f;
        }

        iEnumeratorMoveCharacterInShop = null;
    }

    /// <summary>
    /// Set once the current drag has walked the character out, so the release knows to walk it back
    /// in.
    /// </summary>
    bool isOut;
    /// <summary>
    /// True only in the idle shop state after the entry camera move; Update's drag handling
    /// requires it.
    /// </summary>
    public bool isShopping;
    public bool isScrolling;
    /// <summary>
    /// Pointer and camera heights captured at press; the drag offset is measured from both.
    /// </summary>
    public float scrollStartHeight;
    public float camShopStartHeight;

    /// <summary>
    /// Picks the result score at random: values below 0.1 give 4 (10%), below 0.4 give 3 (30%),
    /// otherwise 2 (60%).
    /// </summary>
    public void ShowResult(bool isComplete)
    {
        int score = 2;
        float random = UnityEngine.Random.value;

        if (random < 0.1f)
        {
            score = 4;
        }
        else if (random < 0.4f)
        {
            score = 3;
        }

        ingame.ShowResult(isComplete, resultSkullCount, score, listResultChestNum.ToArray());
    }

    /// <summary>
    /// Cancels any pending lock so its delayed flip cannot undo this state. Dash and defense are
    /// enabled and white, attack is disabled, and all three skill buttons are disabled.
    /// </summary>
    public void SetOnlyDeffenseButton()
    {
        if (iEnumeratorSkillButtonsEnable != null)
        {
            StopCoroutine(iEnumeratorSkillButtonsEnable);
            iEnumeratorSkillButtonsEnable = null;
        }

        button_Dash.interactable = true;
        image_DashButton.color = Color.white;
        button_Deffense.interactable = true;
        image_DeffenseButton.color = Color.white;
        button_Attack.interactable = false;

        DisableSkillButton(SKILL.DASH);
        DisableSkillButton(SKILL.DEFFENSE);
        DisableSkillButton(SKILL.ATTACK);
    }

    public void ShowGoldSkullEffect(MONEY type, int count)
    {
        StartCoroutine(ShowGoldSkullEffectCoroutine(type, count));
    }

    /// <summary>
    /// Shows "+count" beside the target currency icon and sends flying icons to it. After 2 s all
    /// three "+" labels are cleared, including any set by another call still running. A type
    /// outside the three leaves the target at the origin.
    /// </summary>
    IEnumerator ShowGoldSkullEffectCoroutine(MONEY type, int count)
    {
        WaitForSeconds wait = new WaitForSeconds(0.02f);

        Vector3 startPos = new Vector3();
        Vector3 targetPos = new Vector3();

        switch (type)
        {
            case MONEY.SKULL:
                targetPos = image_SkullIcon.transform.position;
                text_SkullGet.text = string.Format("+{0}", count);
                break;
            case MONEY.GOLDSKULL:
                targetPos = image_GoldSkullIcon.transform.position;
                text_GoldSkullGet.text = string.Format("+{0}", count);
                break;
            case MONEY.SOUL:
                targetPos = image_SoulIcon.transform.position;
                text_SoulGet.text = string.Format("+{0}", count);
                break;
        }

        // At most 15 flying icons: a count of 600 spawns 15, a count of 3 spawns 3, and a negative
        // count spawns none.
        int objectCount = Mathf.Clamp(count, 0, 15);
        for (int i = 0; i < objectCount; i++)
        {
            // Start points are random within the middle 60% of the screen, converted to world
            // space at depth 1 through the popup camera.
            startPos.x = UnityEngine.Random.Range(Screen.width * 0.2f, Screen.width * 0.8f);
            startPos.y = UnityEngine.Random.Range(Screen.height * 0.2f, Screen.height * 0.8f);
            startPos.z = 1f;
            startPos = cam_Popup.ScreenToWorldPoint(startPos);

            StartCoroutine(GoldSkullMoveCoroutine(type, startPos, targetPos));
        }

        yield return new WaitForSeconds(2f);

        text_SkullGet.text = string.Empty;
        text_GoldSkullGet.text = string.Empty;
        text_SoulGet.text = string.Empty;
    }

    /// <summary>
    /// Takes a pooled "GoldSkull" object. An empty pool ends the coroutine after the start sound
    /// has already played.
    /// </summary>
    IEnumerator GoldSkullMoveCoroutine(MONEY type, Vector3 startPos, Vector3 targetPos)
    {
        SoundManager.instance.Play("ui_looting_start");
        Transform t = PoolManager.instance.ActivateObject("GoldSkull");

        if (t == null)
        {
            yield break;
        }

        switch (type)
        {
            case MONEY.SKULL:
                t.GetComponent<SpriteRenderer>().sprite = sprite_Skull;
                break;
            case MONEY.GOLDSKULL:
                t.GetComponent<SpriteRenderer>().sprite = sprite_GoldSkull;
                break;
            case MONEY.SOUL:
                t.GetComponent<SpriteRenderer>().sprite = sprite_Soul;
                break;
        }

        t.position = startPos;

        float time = 0f;

        // Each icon rests at its start point for 0.5 s before moving.
        yield return new WaitForSeconds(0.5f);

        // Moves 7 × deltaTime of the remaining distance each frame. After 0.5 s about e^-3.5 ≈ 3%
        // of the start distance remains when the icon is returned to the pool.
        while (time < 0.5f)
        {
            t.position = Vector3.Lerp(t.position, targetPos, Time.deltaTime * 7f);
            time += Time.deltaTime;

            yield return null;
        }

        SoundManager.instance.Play("ui_looting_laning");
        // Returned to the pool by object name, after the landing sound.
        PoolManager.instance.DeactivateObject("GoldSkull", t.gameObject.name);
    }
}
