using UnityEngine;

/// <summary>
/// This will call the EventChanger end option function with whatever option ID you've set.
/// </summary>
public class ActivateOption : MonoBehaviour
{
    /// <summary>
    /// The option ID to activate, or "Continue" to advance dialogue.
    /// </summary>
    public string optionID;

    /// <summary>
    /// Activates the given option. Calls EventChanger.Instance.ActivateOption, except if you pass in "Continue", it'll call the message manager's continue instead.
    /// </summary>
    public void Activate()
    {
        // "Continue" is a reserved option ID, so a real option with that ID can never reach
        // EventChanger. Nothing happens when no MessageManager exists.
        if(optionID == "Continue")
        {
            if(MessageManager.Instance != null)
                MessageManager.Instance.DoContinue();
        }
        else
            EventChanger.Instance.ActivateOption(optionID);
    }
}
