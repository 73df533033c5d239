/*
 * Finds a transform named arrowName under the parent, shifts it by arrowOffset and ties its
 * UI_Element glow to hovering over the UI_Button under the child "Base". Nothing happens until
 * Initialize is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class LabyrinthBackground : MonoBehaviour
{
    public string arrowName;

    public Transform backarrow;
    public Vector3 arrowOffset;

    public void Initialize()
    {
        if (arrowName == string.Empty)
            return;

        backarrow = transform.parent.Find(arrowName);
        if (backarrow == null)
            return;

        // The offset is added to the current position, so calling Initialize twice shifts the
        // arrow twice.
        backarrow.localPosition += arrowOffset;

        UI_Button bbase = transform.Find("Base").gameObject.GetComponentInChildren<UI_Button>();
        UI_Element glowElement = backarrow.GetComponentInChildren<UI_Element>();

        bbase.OnHoverEnter.AddListener(() => {
            glowElement.Activate(true);

        });

        bbase.OnHoverExit.AddListener(() => {
            glowElement.Activate(false);
        });
    }
}
