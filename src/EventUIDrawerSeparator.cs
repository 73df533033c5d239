/*
 * Handles a click on a drawer control in one of three ways: switching a UI_Manager tab, animating
 * a UI_Element, or toggling the AnimationQueue on a parent. It fires onOpen or onClose to match.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventUIDrawerSeparator : MonoBehaviour
{
    public bool isToggle = false;
    public GameObject ui_element;
    public UnityEvent onOpen;
    public UnityEvent onClose;

    public float speed = 0.5f;

    public UI_Manager.MenuTab uiSet = UI_Manager.MenuTab.Null;

    public string attributeLock = "";

    void OnMouseUpAsButton() {
        // A non-empty attributeLock blocks clicks while that attribute is nonzero.
        if (attributeLock != "" && PlayerAttributes.Instance.GetAttribute(attributeLock) != 0) {
            return;
        }
        if (ui_element != null) {
            if (uiSet != UI_Manager.MenuTab.Null) {
                // Clicking the active tab closes the menu only when isToggle is set; otherwise the
                // click does nothing.
                if (isToggle && ui_element.GetComponent<UI_Manager>().currentTab == uiSet) {
                    ui_element.GetComponent<UI_Manager>().Animate(UI_Manager.MenuTab.Off, false);
                    onClose.Invoke();
                } else if (ui_element.GetComponent<UI_Manager>().currentTab != uiSet) {
                    ui_element.GetComponent<UI_Manager>().Animate(uiSet, false);
                    onOpen.Invoke();
                }
            } else {
                ui_element.GetComponent<UI_Element>().Animate();
            }
        } else if(!GetComponentInParent<AnimationQueue>().isMoving) {
            if (GetComponentInParent<AnimationQueue>().isEntered) {
                onClose.Invoke();
            } else {
                onOpen.Invoke();
            }
            GetComponentInParent<AnimationQueue>().ClearQueue().Toggle(speed);
        }
    }
}
