/*
 * Raises OnPressUp only when a press is released while the pointer is still over this object and
 * its Button is interactable, so dragging off before release cancels the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class UI_Shop_Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler {

    public UnityEvent OnPressUp;

    bool isPointerEntered;

    public void OnPointerDown(PointerEventData eventData) {
        
    }

    public void OnPointerUp(PointerEventData eventData) {
        
        if(isPointerEntered && GetComponent<Button>().interactable) {
            OnPressUp.Invoke();
        }
    }

    public void OnPointerEnter(PointerEventData eventData) {
        isPointerEntered = true;
    }

    public void OnPointerExit(PointerEventData eventData) {
        isPointerEntered = false;
    }

    
}
