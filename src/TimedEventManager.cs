/*
 * Checks the "lair" timed events in list order and runs the first one whose stat check passes. It
 * applies that event's influences before going to its destination. If none passes, it loads the
 * event option of the EventUIOptionSelect on this object instead.
 */
using UnityEngine;

public class TimedEventManager : MonoBehaviour
{
    string id = "lair";
    
    //"Poll" funcs to apply event changes
    public void RunTimedEventCheck()
    {
        bool eventRan = false;
        var events = TimedEventHolder.Instance.GetTimedEvents(id);
        foreach (var ev in events)
        {
            if (ev.StatCheck())
            {
                eventRan = true;
                ev.ApplyAllInfluencesAndEffects();
                ev.GoToDestination();
                // At most one event runs per check.
                break;
            }
        }

        if (!eventRan)
        {
            GetComponent<EventUIOptionSelect>().event_option.LoadEvent(false);
        }
    }

    void incrementTime()
    {
        // Adds 1 to TIME through a one-off influence built here.
        EventOptionStatInfluence influence = new EventOptionStatInfluence();
        influence.stat = "TIME";
        influence.stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
        influence.stat_influence = 1f;
        influence.ApplyInfluence();
    }
}
