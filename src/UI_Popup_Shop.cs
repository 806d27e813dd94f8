using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The shop's confirmation popup. It shows the offer and runs the chosen callback; a pet offer has
/// two buttons, cash and gold skulls. UI_Shop hides it again.
/// </summary>
public class UI_Popup_Shop : MonoBehaviour
{
    public Text text_Offer;
    public Button button_Yes;
    public Button button_Cash;
    public Button button_GoldSkull;

    readonly int[] arrSkullCount = { 3000, 16500, 34500 };
    readonly int[] arrSkullPrice = { 100, 500, 1000 };

    public void ShowSkullPopup(int num, UnityAction yes)
    {
        Show(string.Format(JsonManager.instance.GetLanguageText("POPUP_SHOP_SKULL"), arrSkullCount[num], arrSkullPrice[num]), yes, null);
    }

    /// <summary> caseNum 0 to 2 are weapon boxes, 3 the armor box and 4 the shield box. </summary>
    public void ShowWeaponPopup(int caseNum, UnityAction yes)
    {
        Show(JsonManager.instance.GetLanguageText("POPUP_SHOP_BOX" + caseNum), yes, null);
    }

    public void ShowPetPopup(int num, UnityAction cash, UnityAction goldSkull)
    {
        Show(string.Format(JsonManager.instance.GetLanguageText("POPUP_SHOP_PET"), JsonManager.instance.GetLanguageText("PET_NAME_" + num)), cash, goldSkull);
    }

    void Show(string text, UnityAction yes, UnityAction goldSkull)
    {
        SoundManager.instance.Play("ui_popup_open");
        text_Offer.text = text;

        button_Yes.gameObject.SetActive(goldSkull == null);
        button_Cash.gameObject.SetActive(goldSkull != null);
        button_GoldSkull.gameObject.SetActive(goldSkull != null);

        Button button = goldSkull == null ? button_Yes : button_Cash;
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(yes);
        button_GoldSkull.onClick.RemoveAllListeners();
        if (goldSkull != null)
            button_GoldSkull.onClick.AddListener(goldSkull);

        gameObject.SetActive(true);
    }
}
