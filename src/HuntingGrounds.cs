/*
 * Shows a hunting ground on a map and colours it by how depleted its prey is. When selected, it
 * either hands off to an activatable event option or stores the hunt settings in PlayerAttributes
 * and loads the hunting prefab. Start decides visibility and clickability from the option named
 * groundName (when useEvent is set) and from the depletion level. GoToHuntingLocation repeats the
 * depletion check, so a ground at level 3 or above does nothing even if clicked.
 */
using UnityEngine;

/// <summary>
///     Class used for an object that will load an event, storing all relevant values beforehand.
/// </summary>
public class HuntingGrounds : MonoBehaviour
{
    public EventOptionStatDependence[] checkToShow;

    /// <summary>
    /// Only postTransitionLocation has an initializer here; the other three strings get no default
    /// from this declaration.
    /// </summary>
    public string prefabName, huntingGroundID, successLocation, postTransitionLocation = "LairUI";
    public bool differentSuccessLocation;

    public string preyID, failLocation;
    public int cycleTime = -1, maxHunts, scents, ZoneId;

    public string groundName;
    public string huntingTableID;

    public bool useEvent;

    /// <summary>
    ///     Start method that sets the initial color of the object based on data in various EventOption attributes.
    /// </summary>
    public void Start()
    {
        // Looked up even when useEvent is false; in that case it is never dereferenced, because
        // the checks below short-circuit on useEvent.
        EventOption activate = EventChanger.Instance.GetActivatableOption(groundName);

        if (useEvent)
        {
            if (activate == null || !activate.ShowOptionCheck())
            {
                gameObject.SetActive(false);
                return;
            }
        }

        if (!useEvent || activate.LoadEventCheck())
        {
            int depletion = PreyEnvironmentManager.Instance.GetDepletionLevel(groundName, string.Empty);
            
            Color col = Color.gray;

            // Depletion 0, 1 and 2 map to green, yellow and red and stay clickable. A value of 3,
            // or any other value, turns gray and disables the collider, matching the cutoff in
            // GoToHuntingLocation.
            switch (depletion)
            {
                case 0:
                    col = Color.green;
                    break;
                case 1:
                    col = Color.yellow;
                    break;
                case 2:
                    col = Color.red;
                    break;
                case 3:
                    col = Color.gray;

                    if (GetComponent<LocationDisplayElement>()) GetComponent<LocationDisplayElement>().Deactivate();
                    GetComponent<BoxCollider2D>().enabled = false;
                    break;
                default:
                    col = Color.gray;
                    if (GetComponent<LocationDisplayElement>()) GetComponent<LocationDisplayElement>().Deactivate();
                    GetComponent<BoxCollider2D>().enabled = false;
                    break;
            }

            GetComponent<SpriteRenderer>().color = col;
        }
        else
        {
            if (GetComponent<LocationDisplayElement>()) GetComponent<LocationDisplayElement>().Deactivate();
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    public void GoToHuntingLocation()
    {
        int depletion = PreyEnvironmentManager.Instance.GetDepletionLevel(groundName, string.Empty);

        if (depletion >= 3) return;
       
        // Temporary attributes are cleared before the option hand-off too, so an activated option
        // starts without leftover TEMP_ values.
        PlayerAttributes.Instance.SetAttribute("CLEAR_ALL_TEMPORARY_ATTRIBUTES", 1f);

        if (EventChanger.Instance.HasActivatableOption(groundName))
        {
            EventChanger.Instance.ActivateOption(groundName, false);
            return;
        }

        PlayerAttributes.Instance.SetAttribute("TEMP_SCENTS", (float)scents);
        PlayerAttributes.Instance.SetAttribute("TEMP_BASE_PREY", preyID);

        // Hunts left shrink with depletion: maxHunts 5 at depletion 2 stores 3.
        PlayerAttributes.Instance.SetAttribute("TEMP_MAX_HUNTS", (float)(maxHunts - depletion));

        PlayerAttributes.Instance.SetAttribute("HUNT_FAIL_LOCATION", failLocation);
        PlayerAttributes.Instance.SetAttribute("HUNTING_GROUND", huntingGroundID);
        PlayerAttributes.Instance.SetAttribute("TEMP_HUNTING_PREFAB", differentSuccessLocation ? successLocation : prefabName);
        
        PlayerAttributes.Instance.SetAttribute("CURRENT_HUNTING_GROUND", groundName);
        PlayerAttributes.Instance.SetAttribute("TEMP_HUNTING_TABLE", huntingTableID);

        // transition using the location where we were before
        PlayerAttributes.Instance.SetAttribute("LAST_LOCATION", (postTransitionLocation != string.Empty) ? postTransitionLocation : EventChanger.Instance.event_prefab_name_cache);

        EventChanger.Instance.LoadNewEvent(prefabName, "fade");
    }
}
