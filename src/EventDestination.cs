using UnityEngine;
using System;

/// <summary>
/// A destination is one possible outcome of an option: it is taken only if every stat_check passes,
/// and taking it applies influences and effects before loading destination_ID.
/// </summary>
[Serializable]
public class EventDestination
{
    public string destination_ID;        // The ID of the destination this event leads to
    public string transition_type;       // Should the event have a certain animation when transitioning between a certain page?
    public int start_on_break_number;    // How many text breaks into the event should the transition take place.
    public EventOptionStatDependence[] stat_check; // All of the storylet's dependencies to be viewed
    public EventOptionStatInfluence[] influences;  // All of the storylet's influences
    public FXEffect[] effects_to_apply;

    // Constructors
    public EventDestination()
    {
        stat_check = new EventOptionStatDependence[0];
        influences = new EventOptionStatInfluence[0];
        effects_to_apply = new FXEffect[0];
        transition_type = string.Empty;
        destination_ID = string.Empty;
    }

    /// <summary>
    /// Deep copy, so changes made to a handed-out event never reach the loaded template. The source
    /// arrays must be non-null.
    /// </summary>
    public EventDestination(EventDestination e)
    {
        stat_check = new EventOptionStatDependence[e.stat_check.Length];
        for (int i = 0; i < e.stat_check.Length; i++)
            stat_check[i] = new EventOptionStatDependence(e.stat_check[i]);

        influences = new EventOptionStatInfluence[e.influences.Length];
        for (int i = 0; i < e.influences.Length; i++)
            influences[i] = new EventOptionStatInfluence(e.influences[i]);

        effects_to_apply = new FXEffect[e.effects_to_apply.Length];
        for (int i = 0; i < e.effects_to_apply.Length; i++)
            effects_to_apply[i] = new FXEffect(e.effects_to_apply[i]);

        transition_type = e.transition_type;
        destination_ID = e.destination_ID;
        start_on_break_number = e.start_on_break_number;
    }

    /// <summary>
    /// Unlike the parameterless constructor, null arguments stay null here, and StatCheck,
    /// ApplyAllInfluencesAndEffects and the Add helpers index or read Length on these arrays.
    /// </summary>
    public EventDestination(string dest_id, string transition_type = "", int start_from_break = 0,
        EventOptionStatDependence[] requirements = null,
        EventOptionStatInfluence[] influences = null,
        FXEffect[] effects = null)
    {
        this.destination_ID = dest_id;
        this.transition_type = transition_type;
        start_on_break_number = start_from_break;
        stat_check = requirements;
        this.influences = influences;
        effects_to_apply = effects;
    }

    // Helper functions
    public void AddInfluence(EventOptionStatInfluence e)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (influences.Length == 0)
        {
            influences = new EventOptionStatInfluence[1];
            influences[0] = e;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            // Each add copies the whole array and grows it by one, so building n entries costs
            // O(n^2) copies. That only matters for very large lists.
            int size = influences.Length;
            EventOptionStatInfluence[] temp = new EventOptionStatInfluence[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = influences[i];
            }
            temp[size] = e;
            influences = temp;
        }
    }

    public void AddRequirement(EventOptionStatDependence e)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (stat_check.Length == 0)
        {
            stat_check = new EventOptionStatDependence[1];
            stat_check[0] = e;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            int size = stat_check.Length;
            EventOptionStatDependence[] temp = new EventOptionStatDependence[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = stat_check[i];
            }
            temp[size] = e;
            stat_check = temp;
        }
    }

    public void AddEffect(FXEffect e)
    {
        // If currently there is no requirement, directly make a new one of size 1 to accommodate
        if (effects_to_apply.Length == 0)
        {
            effects_to_apply = new FXEffect[1];
            effects_to_apply[0] = e;
        }
        else // If there is already a requirement save them all then make a new one accordingly
        {
            int size = effects_to_apply.Length;
            FXEffect[] temp = new FXEffect[size + 1];
            for (int i = 0; i < size; i++)
            {
                temp[i] = effects_to_apply[i];
            }
            temp[size] = e;
            effects_to_apply = temp;
        }
    }

    // Return whether the player passes all of the stat checks
    public bool StatCheck()
    {
        for (int i = 0; i < stat_check.Length; i++)
        {
            if (!stat_check[i].CalculateOutcome())
                return false;
        }

        return true;
    }

    // Apply all influences that may happen when selecting this choice
    public void ApplyAllInfluencesAndEffects()
    {
        for (int i = 0; i < influences.Length; i++)
        {
            // Influences whose stat is null are logged and skipped so the other influences and all
            // effects still apply.
            if (influences[i].stat == null)
            {
                Debug.Log("Influence null in destination " + destination_ID + " on influence number " + i);
                continue;
            }

            influences[i].ApplyInfluence();
        }

        // Effects run after every influence, so an effect sees the stats as they are after this
        // choice.
        for (int i = 0; i < effects_to_apply.Length; i++)
            effects_to_apply[i].ApplyEffect();
    }

    public void GoToDestination()
    {
        // The break number is handed on so the new event can start part way through its text.
        EventChanger.Instance.LoadNewEvent(destination_ID, transition_type, start_on_break_number);
    }
}
