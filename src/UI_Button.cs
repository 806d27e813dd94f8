using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Fires OnPressDown when an interactable button is pressed. With isAutoButton set and auto on,
/// holding the button fires it again every autoInterval seconds.
/// </summary>
public class UI_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent OnPressDown;
    public bool isAutoButton;
    public float autoInterval = 0.3f;

    bool isPressed;
    float pressTime;

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        pressTime = 0f;
        if (GetComponent<Button>().interactable)
            OnPressDown.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
    }

    void Update()
    {
        if (isPressed && isAutoButton && GameManager.instance.isAuto)
        {
            pressTime += Time.deltaTime;
            if (pressTime >= autoInterval)
            {
                pressTime = 0f;
                if (GetComponent<Button>().interactable)
                    OnPressDown.Invoke();
            }
        }
    }
}
