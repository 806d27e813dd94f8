using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The defence button: the player guards while it is held. A press made while the button cools
/// down guards as soon as UIManager releases it (isClickInCooltime).
/// </summary>
public class Button_Deffense : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool isClickInCooltime;

    bool isPressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        Guard();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        GameManager.instance.playerController.isGaurd = false;
        GameManager.instance.playerController.animator.SetBool("Guard", false);
    }

    void Update()
    {
        if (isClickInCooltime)
        {
            isClickInCooltime = false;
            if (isPressed)
                Guard();
        }
    }

    void Guard()
    {
        if (!GetComponent<Button>().interactable)
            return;

        PlayerController player = GameManager.instance.playerController;
        player.isGaurd = true;
        player.animator.SetBool("Guard", true);
        player.Click_Deffense();

        if (UIManager.instance.ts_Tutorial.gameObject.activeSelf)
            UIManager.instance.NextTutorial();
    }
}
