using UnityEngine;

/// <summary>
/// This class handles the transitions between "days".
/// </summary>
public class DayTransition : MonoBehaviour
{
    /// <summary>
    /// The event holder that we'll use to load in new events. When we use ActivateOption function on it, it'll load the event based on what destinations are available/valid (that is to say, the stat checks line up).
    /// </summary>
    public EventUIOptionSelect load;

    /// <summary>
    /// Setup the scene animation to be active.
    /// </summary>
    void Awake()
    {
        // The animator is enabled here so the transition animation plays and, presumably through
        // an animation event, ends by calling EndTransition.
        GetComponent<Animator>().enabled = true;
    }

    /// <summary>
    /// This function will extend out to check if events should load. Lots happening here. Let's break it down.
    /// </summary>
    public void EndTransition()
    {
        //Complete the current event; whatever it was doing, we're done now.
        EventChanger.Instance.ActivateOption("COMPLETE");
        
        string transition = "fade"; //Backup values, just in case.
        string end = "{LAST_LOCATION}"; //Set to LAST_LOCATION so that we always come back to the previous scene.

        // Treasure effects are applied before any destination stat check, so those checks see the
        // treasure changes.
        TreasureManager.Instance.ApplyEffectsOnDayTransition();

        // Ensures "{LAST_LOCATION}" has a scene to resolve to when no destination or timed event
        // matches.
        if(PlayerAttributes.Instance.GetAttributeString("LAST_LOCATION") == string.Empty)
        {
            PlayerAttributes.Instance.SetAttribute("LAST_LOCATION","LairUI");
        }
        
        // The first destination whose check passes wins, and only its influences and effects are
        // applied.
        foreach(EventDestination e in load.event_option.option_destinations) //Should only be destinations that are available.
        {
            if(e.StatCheck())
            {
                transition = e.transition_type;
                end = e.destination_ID;
                e.ApplyAllInfluencesAndEffects();
                break;
            }
        }

        // Set after the option destinations have run, so it reflects LAST_LOCATION including any
        // change they made, and timed events can test it. The value is 1 only for LairUI or
        // MainLair.
        PlayerAttributes.Instance.SetAttribute("GOING_TO_LAIR",PlayerAttributes.Instance.GetAttributeString("LAST_LOCATION") == "LairUI" || PlayerAttributes.Instance.GetAttributeString("LAST_LOCATION") == "MainLair" ? 1f : 0f);
        
        // A passing timed day event overrides the destination chosen above, and both sets of
        // influences end up applied.
        foreach(EventDestination e in TimedEventHolder.Instance.dayTransitionEvents)
        {
            if(e.StatCheck())
            {
                end = e.destination_ID;
                transition = e.transition_type;
                e.ApplyAllInfluencesAndEffects();
                break;
            }
        }

        // Any transition chosen above is discarded; every day change loads with "fadeIn".
        transition = "fadeIn"; //We'll assume that if folks want to do a different transition, they'll override the scene preload.
        PreyEnvironmentManager.Instance.CheckDepletions(string.Empty); //Do this before the load. This'll let events know how much is left.
        // The load is queued before the tick effects run below, so stat changes land after the new
        // event is requested.
        EventChanger.Instance.LoadNewEvent(end, transition, 0, null, null, null);
        Debug.Log("Calling the stat changes");
        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().ApplyEffectsOnTick("TIME");
        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().ApplyEffectsOnTick("EFFECT_TICK");
        // Effects are ticked on TIME and EFFECT_TICK first, then the ones tagged ALL are removed;
        // reversing the order would tick already-removed effects.
        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().RemoveEffectsWithTick("ALL");
        Debug.Log("Returning from the stat diffs");
        //Just as a reminder: if we have an event scene load here, we do this after all effects are applied, because the scene load has already been queued up. However, we do it before
        //the sceneLoad is called so anything that needs to happen because of scene animations does it at the right time.

        foreach(EventOptionStatInfluence e in influencesOnDayPassing)
        {
            e.ApplyInfluence();
        }

        foreach(DependentInfluence dep in dependentInfluencesOnDayPassing)
        {
            if(dep.StatCheck())
            {
                dep.ApplyInfluences();
            }
        }
    }

    /// <summary>
    /// A class detailing influences that are dependent on the requirements being met first. Just a set of structs if you want to put it that way.
    /// </summary>
    [System.Serializable]
    public class DependentInfluence
    {
        /// <summary>
        /// The name of this influence -- useful for debugging purposes, is all.
        /// </summary>
        public string name;
        
        /// <summary>
        /// The requirements necessary to apply the listed influences.
        /// </summary>
        public EventOptionStatDependence [] requirements;

        /// <summary>
        /// The influences to apply.
        /// </summary>
        public EventOptionStatInfluence [] influences;

        /// <summary>
        /// Check the stat requirements. Returns true if all are met, false otherwise.
        /// </summary>
        public bool StatCheck()
        {
            // Every requirement must pass. An empty array passes, and a null array throws.
            foreach(EventOptionStatDependence e in requirements)
            {
                if(!e.CalculateOutcome())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Apply all influences.
        /// </summary>
        public void ApplyInfluences()
        {
            foreach(EventOptionStatInfluence e in influences)
            {
                e.ApplyInfluence();
            }
        }
    }

    /// <summary>
    /// A list of dependent influences.
    /// </summary>
    public DependentInfluence [] dependentInfluencesOnDayPassing;

    /// <summary>
    /// Influences to apply/call when the day is completely done being passed.
    /// </summary>
    public EventOptionStatInfluence[] influencesOnDayPassing;
}
