/*
 * Shows a skill button's charge as up to three bubbles and three gauge images, and the button is
 * usable only while at least one bubble is filled. Initialize runs on each game start and hides
 * bubbles beyond the equipped item's grade. SetBubbleAndGage then updates the charge, and
 * SetEnable can force the button off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_SkillButton : MonoBehaviour {

    public enum SKILLBUTTON {
        DASH,
        DEFFENSE,
        ATTACK,
    };
    public SKILLBUTTON type;

    [Header("Button")]
    public Button button;
    [Header("Gage")]
    public Image[] arrImage_Gage;
    public Sprite[] arrSprite_Gage;
    [Header("Icon")]
    public Image image_Icon;
    public Sprite[] arrSprite_Icon;
    [Header("Bubble")]
    public Image[] arrImage_Bubble;
    public Sprite[] arrSprite_Bubble;
    [Header("Lock")]
    public GameObject obj_Lock;

    int bubbleCount;

    /// <summary>
    /// Subscribes in Awake, so GameManager.instance must already exist when this object wakes.
    /// </summary>
    void Awake () {
        GameManager.instance.event_GameStart += Initialize;
        GameManager.instance.event_InfinityGameStart += Initialize;
    }

    public void Initialize () {
        bubbleCount = 0;
        button.interactable = false;
        arrImage_Gage[0].fillAmount = 0;
        arrImage_Gage[1].fillAmount = 0;
        arrImage_Gage[2].fillAmount = 0;

        arrImage_Bubble[0].sprite = arrSprite_Bubble[0];
        arrImage_Bubble[1].sprite = arrSprite_Bubble[0];
        arrImage_Bubble[2].sprite = arrSprite_Bubble[0];

        switch (type) {
            case SKILLBUTTON.DASH:
                for (int i = 0; i < arrImage_Bubble.Length; i++) {
                    // The grade's integer value is the number of visible bubbles, so a grade worth
                    // 2 shows bubbles 0 and 1 and hides 2. The lock appears only at NORMAL grade.
                    arrImage_Bubble[i].enabled = i < (int)InventoryManager.instance.equipedArmor.grade;
                }
                obj_Lock.SetActive(InventoryManager.instance.equipedArmor.grade == ITEM_GRADE.NORMAL);
                break;
            case SKILLBUTTON.DEFFENSE:
                for (int i = 0; i < arrImage_Bubble.Length; i++) {
                    arrImage_Bubble[i].enabled = i < (int)InventoryManager.instance.equipedShield.grade;
                }
                obj_Lock.SetActive(InventoryManager.instance.equipedShield.grade == ITEM_GRADE.NORMAL);
                break;
            case SKILLBUTTON.ATTACK:
                for (int i = 0; i < arrImage_Bubble.Length; i++) {
                    arrImage_Bubble[i].enabled = i < (int)InventoryManager.instance.equipedWeapon.grade;
                }
                obj_Lock.SetActive(InventoryManager.instance.equipedWeapon.grade == ITEM_GRADE.NORMAL);
                break;
            
        }

    }

    /// <summary>
    /// Filled bubbles use sprite 1 and empty ones sprite 0. Below three bubbles, the gauge at the
    /// bubble count shows gage: bubbleCount 1 with gage 0.4 sets gauge 1 to 0.4 and gauge 0 to
    /// full. At three or more, only gauge 2 is set full, and a negative count throws on the gauge
    /// index.
    /// </summary>
    public void SetBubbleAndGage (int bubbleCount, float gage) {
        this.bubbleCount = bubbleCount;
        for (int i = 0; i < arrImage_Bubble.Length; i++) {
            arrImage_Bubble[i].sprite = arrSprite_Bubble[i < bubbleCount ? 1 : 0];
        }

        if (bubbleCount < 3) {
            arrImage_Gage[bubbleCount].fillAmount = gage;

            if (bubbleCount == 0) {
                arrImage_Gage[1].fillAmount = 0;
                arrImage_Gage[2].fillAmount = 0;
            } else if (bubbleCount == 1) {           
                arrImage_Gage[0].fillAmount = 1;
            } else if (bubbleCount == 2) {
                arrImage_Gage[0].fillAmount = 0;
                arrImage_Gage[1].fillAmount = 1;
            }

        } else {
            arrImage_Gage[2].fillAmount = 1;
        }

        button.interactable = bubbleCount > 0;
        
    }

    /// <summary>
    /// Turning on restores the state from the last stored bubble count instead of enabling the
    /// button outright.
    /// </summary>
    public void SetEnable (bool enable) {
        if (enable) {
            button.interactable = bubbleCount > 0;
        } else {
            button.interactable = false;
        }
    }
}
