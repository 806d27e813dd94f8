using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary> A pet slot of the inventory's pet tab; an owned pet shows in full colour. </summary>
public class UI_Pet : MonoBehaviour
{
    public GameObject obj_Select;
    public Image image_Icon;
    public TextMeshProUGUI text_Name;
    public TextMeshProUGUI text_Subtitle;

    public void Select(bool isSelect)
    {
        obj_Select.SetActive(isSelect);
    }

    public void SetText(string name, string subtitle)
    {
        text_Name.text = name;
        text_Subtitle.text = subtitle;
    }

    public void SetColor(int pet)
    {
        image_Icon.color = ObscuredPrefs.GetBool(string.Format("Pet{0}", pet), false) ? Color.white : Color.gray;
    }
}
