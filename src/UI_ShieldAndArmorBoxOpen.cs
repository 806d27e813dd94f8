using UnityEngine;
using UnityEngine.UI;

/// <summary> Shows the shield or armor card that a box just gave, with its level before and after. </summary>
public class UI_ShieldAndArmorBoxOpen : MonoBehaviour
{
    public Image image_Icon;
    public Text text_Name;
    public Text text_Level;

    public void Show(Shield before, Shield after)
    {
        Show(after.icon, after.name, before.level, after.level, after.count, after.needCount);
    }

    public void Show(Armor before, Armor after)
    {
        Show(after.icon, after.name, before.level, after.level, after.count, after.needCount);
    }

    void Show(Sprite icon, string name, int beforeLevel, int level, int count, int needCount)
    {
        image_Icon.sprite = icon;
        text_Name.text = JsonManager.instance.GetLanguageText(name);
        text_Level.text = string.Format("Lv.{0} > Lv.{1} ({2}/{3})", beforeLevel, level, count, needCount);
        gameObject.SetActive(true);
    }
}
