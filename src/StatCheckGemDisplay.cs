using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the stat checks of a hovered option on the element gems: each destination's required
/// amounts light the sigils of the matching gems for displayTime, then the next destination's,
/// round and round until another option is hovered or the display is cleared.
/// </summary>
public class StatCheckGemDisplay : MonoBehaviour
{
    public static StatCheckGemDisplay Instance;

    public GemUI[] gems;
    public float displayTime = 2f;

    // Each request takes the next number; an older cycle sees that it is no longer current and
    // ends.
    int currentCycle;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Null, or no destinations, only clears the gems.
    /// </summary>
    public IEnumerator CycleThroughStatDisplay(EventDestination[] destinations)
    {
        int thisCycle = ++currentCycle;
        HideRequirements();

        if (destinations == null || destinations.Length == 0)
        {
            yield break;
        }

        while (thisCycle == currentCycle)
        {
            foreach (EventDestination destination in destinations)
            {
                if (thisCycle != currentCycle)
                {
                    yield break;
                }

                foreach (EventOptionStatDependence check in destination.stat_check)
                {
                    foreach (GemUI gem in gems)
                    {
                        if (gem.gemAttribute.ToUpper() == check.stat.ToUpper())
                        {
                            gem.DisplayRequiredElement(check.stat_dependence_min, displayTime);
                        }
                    }
                }

                // A destination without checks leaves the gems dark for its turn.
                yield return new WaitForSeconds(displayTime);
            }
        }
    }

    public void StopAnim()
    {
        currentCycle++;
        HideRequirements();
    }

    void HideRequirements()
    {
        foreach (GemUI gem in gems)
        {
            gem.DisplayRequiredElement(0f, 0f, false);
        }
    }
}
