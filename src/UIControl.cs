using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the battle's buttons. While one is held down, the touch controllers ignore the screen
/// touch, so pressing a button does not also aim or shoot.
/// </summary>
public class UIControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public void OnPointerDown(PointerEventData eventData) {
        TouchController.uiControlIsTouchDowned = true;
        GuideController.uiControlIsTouchDowned = true;
    }

    public void OnPointerUp(PointerEventData eventData) {
        TouchController.uiControlIsTouchDowned = false;
        GuideController.uiControlIsTouchDowned = false;
    }
}
