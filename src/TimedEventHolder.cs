/*
 * Holds two arrays of destinations and returns one by key, "day" or "lair"; any other key gets an
 * empty array. The first holder to wake becomes Instance, and later ones leave it unchanged.
 */
using UnityEngine;

public class TimedEventHolder : MonoBehaviour
{
    public EventDestination[] dayTransitionEvents = new EventDestination[0];
    public EventDestination[] exitLairEvents = new EventDestination[0];

    public static TimedEventHolder Instance;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public EventDestination[] GetTimedEvents(string type)
    {
        switch (type)
        {
            case "day":
                return dayTransitionEvents;
            case "lair":
                return exitLairEvents;
            default:
                return new EventDestination[]{ };
        }
    }
}
