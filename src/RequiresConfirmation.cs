using UnityEngine;

/// <summary>
/// Sits beside a UI_Button. While enabled, the button's click opens the priority barrier with
/// barrierText instead of running; "yes" there runs the click. With disableYesOption the barrier
/// offers only the way back.
/// </summary>
public class RequiresConfirmation : MonoBehaviour
{
    public string barrierText;
    public bool disableYesOption;

    public void SetConfirmationText(string text)
    {
        barrierText = text;
    }

    public void OpenBarrier()
    {
        HiddenObjectRegistry.Instance.PriorityBarrier.SetBarrier(GetComponent<UI_Button>(), barrierText, !disableYesOption);
    }
}
