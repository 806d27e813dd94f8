using UnityEngine;

/// <summary>
/// The option panel, which is also the pause panel of a climb. Its animator's "Close" clip hides
/// it.
/// </summary>
public class UI_Option : MonoBehaviour
{
    public GameObject obj_Credits;

    public void Close()
    {
        SoundManager.instance.Play("ui_popup_close");
        obj_Credits.SetActive(false);
    }
}
