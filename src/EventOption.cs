using UnityEngine;
using System;

[Serializable]
public class EventOption
{
    [Header("Option Parameters")]
    [TextArea(2, 8)]
    public string option_text;                  // What will the option say on the screen

    /// <summary>
    /// The option shows if any one group passes, as an OR of groups, and each group is an AND of
    /// its dependencies.
    /// </summary>
    public EventOptionAppearanceGroup[] option_appear_dependence;       // Conditions under which this choice will not be visible to the player for whatever reason.

    [Header("Destinations")]
    public EventDestination[] option_destinations;   // Conditions that have to be met to travel down these paths

    /// <summary>
    /// Hidden from the inspector but still serialized and copied.
    /// </summary>
    [HideInInspector]
    public bool hasEnergyChange;
    public float energyChangeAmount;

    [Header("Appearance Dependence")]
    //* Given default value because all options should have some message to render
    public string hidden_message_text = string.Empty;    // The message that will appear if the option fails to appear due to appear conditions.      

    // Constructors
    public EventOption()
    {
        option_text = string.Empty;
        option_appear_dependence = new EventOptionAppearanceGroup[0];
        option_destinations = new EventDestination[0];
        energyChangeAmount = 0;
        hasEnergyChange = false;
    }

    public EventOption(EventOption e)
    {
        option_text = e.option_text;

        option_appear_dependence = new EventOptionAppearanceGroup[e.option_appear_dependence.Length];
        for (int i = 0; i < e.option_appear_dependence.Length; i++)
            option_appear_dependence[i] = new EventOptionAppearanceGroup(e.option_appear_dependence[i]);

        option_destinations = new EventDestination[e.option_destinations.Length];
        for (int i = 0; i < e.option_destinations.Length; i++)
            option_destinations[i] = new EventDestination(e.option_destinations[i]);

        energyChangeAmount = e.energyChangeAmount;
        hasEnergyChange = e.hasEnergyChange;
        hidden_message_text = e.hidden_message_text;
    }

    /// <summary>
    /// Null arrays stay null here, so the Add helpers and LoadEvent need non-null arrays to be
    /// passed in.
    /// </summary>
    public EventOption(string text, EventDestination[] option_destinations = null, EventOptionAppearanceGroup[] appear_dependence = null, string hidden_message = "")
    {
        option_text = text;
        this.option_destinations = option_destinations;
        option_appear_dependence = appear_dependence;
        hidden_message_text = hidden_message;
    }

    // Helper Functions
    public void AddDestination(EventDestination e)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (option_destinations.Length == 0)
        {
            option_destinations = new EventDestination[1];
            option_destinations[0] = e;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            int size = option_destinations.Length;
            EventDestination[] temp = new EventDestination[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = option_destinations[i];
            }
            temp[size] = e;
            option_destinations = temp;
        }
    }

    public void AddAppearanceDependence(EventOptionAppearanceGroup e)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (option_appear_dependence.Length == 0)
        {
            option_appear_dependence = new EventOptionAppearanceGroup[1];
            option_appear_dependence[0] = e;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            int size = option_appear_dependence.Length;
            EventOptionAppearanceGroup[] temp = new EventOptionAppearanceGroup[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = option_appear_dependence[i];
            }
            temp[size] = e;
            option_appear_dependence = temp;
        }
    }


    // The actor calls bottom up checks and applies all influences when this event loads in.
    // This determines what event will play afterwards
    public bool LoadEvent(bool clearMessageManager = false)
    {
        // A single destination whose check passes but whose ID is blank still applies its
        // influences and returns false, meaning the current event goes on. If that destination
        // fails its check, the loop below runs and also finds nothing.
        if(option_destinations.Length == 1 && option_destinations[0].StatCheck())
        {
            // First apply all influences stated in the destination
            option_destinations[0].ApplyAllInfluencesAndEffects();

            // Show any stat gains on this link
            HiddenObjectRegistry.Instance.StatGainManager.DisplayStatGains(true, null);

            if (option_destinations[0].destination_ID.Trim() != string.Empty)
            {
                if (clearMessageManager)
                {
                    MessageManager.Instance.RemoveMessages(false);
                    MessageManager.Instance.RemoveAllContinues();
                }

                option_destinations[0].GoToDestination();
                return true;
            }
            else
            {

                return false;
            }
        }
        else
        {
            // Considered going through the destinations in reverse, to scrap the default (first) destination and do it later,
            // then ignored for logical consistency (that is that the default destination always has the lower priority)
            foreach (EventDestination e in option_destinations)
            {
                if (e.StatCheck())
                {
                    // First apply all influences stated in the destination
                    e.ApplyAllInfluencesAndEffects();

                    HiddenObjectRegistry.Instance.StatGainManager.DisplayStatGains(true, null);

                    if (e.destination_ID.Trim() != string.Empty)
                    {
                        if (clearMessageManager)
                        {
                            MessageManager.Instance.RemoveMessages(false);
                            MessageManager.Instance.RemoveAllContinues();
                        }

                        e.GoToDestination();
                        return true;
                    }
                }
            }
        }

        return false;
    }

    // This function exists only to check and see if there are any legitimate options before rendering the option box.
    // Should ideally be the exact same exact function as LoadEvent() without the applying influences and loading events.
    // * If you do adjust one of these functions, you should adjust the other exact same bit of code to ensure relevant functionality
    public bool LoadEventCheck()
    {
        if (option_destinations.Length == 1 && option_destinations[0].StatCheck())
        {
            if (option_destinations[0].destination_ID.Trim() != string.Empty)
            {
                return true;
            }
            else
            {

                return false;
            }
        }
        else
        {
            foreach (EventDestination e in option_destinations)
            {
                if (e.StatCheck())
                {
                    {
                        if (e.destination_ID.Trim() != string.Empty)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    // Determine if the option should appear visible or not
    public bool ShowOptionCheck()
    {
        // Ignoring requirements means that the option will be visible to the player no matter what
        foreach (EventOptionAppearanceGroup g in option_appear_dependence)
        {
            if (g.StatCheck())
                return true;
        }

        return (option_appear_dependence.Length == 0);
    }
}
