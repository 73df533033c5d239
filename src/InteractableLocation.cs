/*
 * Decides once at Start whether a clickable map object is shown, shown but locked, dimmed or
 * hidden. The decision comes from the event option found by triggerID or, when triggerID is empty,
 * from the EventUIOptionSelect on the same object. SelectLocation then fires whichever of the two
 * was used.
 */
using UnityEngine;
/// <summary>
///     Class that is applied to clickable objects in locations that are supposed to show and hide options.
/// </summary>
[RequireComponent(typeof(LocationDisplayElement))]
public class InteractableLocation : MonoBehaviour
{
    EventUIOptionSelect temp_cache;
    public string triggerID;
    private bool initialized;

    private void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        temp_cache = GetComponent<EventUIOptionSelect>();
        var option = EventChanger.Instance.GetActivatableOption(triggerID);

        // With no trigger, the element is active when at least one destination of the local option
        // passes its stat check.
        if (triggerID == string.Empty && temp_cache != null)
        {
            bool barrier = false;
            foreach(EventDestination dest in temp_cache.event_option.option_destinations)
            {
                if(dest.StatCheck())
                {
                    barrier = true;
                    break;
                }
            }
            if (barrier == false)
            {
                GetComponent<LocationDisplayElement>().Deactivate();
                return;
            }
            else
            { 
                GetComponent<LocationDisplayElement>().Activate();
                return;
            }
        }

        if (option == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (!option.ShowOptionCheck())
        {
            // ParseCurlyBraces rewrites the option's hidden text in place before it is tested and
            // shown.
            TextParser.ParseCurlyBraces(ref option.hidden_message_text);
            RequiresConfirmation rc = GetComponent<RequiresConfirmation>();
            // A hidden option with a message stays visible as a barrier: the confirmation shows
            // the message and its yes choice is disabled.
            if (option.hidden_message_text != string.Empty && rc != null)
            {
               rc.barrierText = option.hidden_message_text;
               rc.disableYesOption = true;
               GetComponent<LocationDisplayElement>().Activate();
            }
            else
            {
                gameObject.SetActive(false); 
            }
            return;
        }

        if (option.LoadEventCheck()) GetComponent<LocationDisplayElement>().Activate();
        else GetComponent<LocationDisplayElement>().Deactivate();
    }

    public void SelectLocation()
    {
        EventChanger.Instance.ActivateOption(triggerID, true);

        // An empty triggerID is still passed to ActivateOption above before the local option loads
        // its event.
        if (triggerID == string.Empty && temp_cache != null)
        {
            temp_cache.event_option.LoadEvent(false);
        }
    }
}
