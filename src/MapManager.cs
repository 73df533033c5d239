/*
 * Controls a province map. It seeds and reads semicolon-separated lists of explored and blocked
 * zone numbers from PlayerAttributes, shows or darkens the zone objects to match, and runs the
 * yes/no prompt for exploring a zone. A zone calls RevealLocation, which caches it so the
 * YesSelected and NoSelected callbacks know which zone to act on. Yes appends that zone's number
 * to the explored list. OnUpdate rebuilds the whole map from the attributes and is rerun after
 * zooms to restore zone objects.
 */
using UnityEngine;

[System.Serializable]
public class MapManager : MonoBehaviour
{
    // enter the province name
    public string province_name;

    // enter the zones
    public GameObject[] zones;

    /// <summary>
    /// Set in Awake to the most recently awakened instance.
    /// </summary>
    public static MapManager Instance;

    /// <summary>
    /// Caches the last location touched by the player
    /// </summary>
    private ZoneManager cached_location;

    /// <summary>
    /// Caches the last event the MapArea calls
    /// </summary>
    private EventUIOptionSelect cached_event_call;

    // cache the center and zoom values
    public Vector3 cached_center;
    public Vector3 cached_zoom;

    public Vector2 zoom_box;

    public MapRevealManager revealManager;

    // default value if not set in PlayerAttributes
    public string defaultZones = "1;"; // ex, for Fen Graywood's forest, we can set this to 1;3;7;

    [TextArea]
    public string BaseMessage;

    private EventChanger changer;
    float delay = 2.0f;
    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        changer = GameObject.FindGameObjectWithTag("EventBase").GetComponent<EventChanger>();
        cached_center = transform.position;
        cached_zoom = transform.localScale;

        // Attribute keys are the province name uppercased with spaces turned to underscores, so
        // North Wood gives NORTH_WOOD_EXPLORED. A numeric value of 0 seeds the string list with
        // defaultZones.
        if (PlayerAttributes.Instance.GetAttribute(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED") == 0)
        {
            PlayerAttributes.Instance.SetAttribute(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED", PlayerAttributes.Instance.GetAttributeString(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED") + defaultZones);
        }
        if (PlayerAttributes.Instance.GetAttribute(province_name.ToUpper().Replace(" ", "_") + "_BLOCKED") == 0)
        {
            // The blocked list is seeded with 0, which OnUpdate ignores because zone numbers must
            // be at least 1.
            PlayerAttributes.Instance.SetAttribute(province_name.ToUpper().Replace(" ", "_") + "_BLOCKED", PlayerAttributes.Instance.GetAttributeString(province_name.ToUpper().Replace(" ", "_") + "_BLOCKED") + "0;");
        }

        revealManager = GetComponentInChildren<MapRevealManager>();
        if (revealManager)
        {
            revealManager.Initialize();
        }
        BaseEvent();

        OnUpdate();
        PreyEnvironmentManager.Instance.AddMap(this);
        PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", string.Empty);
    }

    public void BaseEvent()
    {
        MessageManager.Instance.RemoveMessages(false);
        MessageManager.Instance.AddMessage(new MessageManager.MessageType(BaseMessage, delay), false, false, false);
        // Only the first call after load passes the delay of 2.0; later calls pass 0.
        delay = 0;
    }

    [ContextMenu("ForceUpdate")]
    public void ForceUpdate()
    {
        OnUpdate();
    }

    public void OnUpdate()
    {
        string explored = PlayerAttributes.Instance.GetAttributeString(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED");
        string blocked = PlayerAttributes.Instance.GetAttributeString(province_name.ToUpper().Replace(" ", "_") + "_BLOCKED");

        // Empty pieces from a trailing semicolon fail TryParse and are skipped.
        string[] numberAsStrings = explored.Split(';');
        string[] blockedAsStrings = blocked.Split(';');

        var exploredInts = new System.Collections.Generic.List<int>();
        var blockedInts = new System.Collections.Generic.List<int>();

        foreach (string s in numberAsStrings)
        {
            if (int.TryParse(s, out int num))
            {
                // Zone numbers are 1-based: with 7 zones, 1;3;9; keeps 1 and 3 and drops 9.
                if (num - 1 < zones.Length && num > 0)
                {
                    exploredInts.Add(num); // Add the int to the list if it's within or equal to the count.
                }
            }
        }

        foreach (string s in blockedAsStrings)
        {
            if (int.TryParse(s, out int num))
            {
                if (num - 1 < zones.Length && num > 0)
                {
                    blockedInts.Add(num);
                    Debug.Log("Blocked: " + num);
                }
            }
        }

        foreach (int i in exploredInts)
        {
            if (!blockedInts.Contains(i))
            {
                zones[i - 1].SetActive(true);
                RevealLocation(zones[i - 1].GetComponent<ZoneManager>(), true);
                if (revealManager != null)
                    revealManager.hideObjects[i-1].SetActive(false);
            }
        }

        // Blocked zones are handled after explored ones. They therefore stay hidden even if listed
        // as explored or switched on as a neighbour of a revealed zone.
        foreach (int i in blockedInts)
        {
            zones[i - 1].SetActive(false);
            BlockLocation(zones[i - 1].GetComponent<ZoneManager>());
        }
    }

	public void RevealLocation(ZoneManager location_info, bool initialization_reveal = false)
    {
        if (initialization_reveal)
        {
            StartCoroutine(location_info.RevealMap(false));
            // Adjacent zone numbers are also 1-based indices into zones.
            foreach(int i in location_info.adjacent_locations)
                zones[i - 1].SetActive(true);
            return;
        }

        cached_location = location_info;
        // The zone is cached even when this check returns early and no prompt is shown.
        if (HiddenObjectRegistry.Instance.PriorityBarrier.gameObject.activeInHierarchy) return;
        cached_location.hideText = true;
        cached_location.SetClickawayCollider(true);

        FXManager.Instance.StartEffect("OpenTray");

        MessageManager.Instance.RemoveMessages(false);

        // Add all the text here
        MessageManager.Instance.AddMessage(new MessageManager.MessageType("Would you like to explore this area?"), false, false, false);
        MessageManager.Instance.AddMessage(new MessageManager.MessageType(changer.top_line), false, false, false);
        // The Yes and No options call back into this manager, which acts on cached_location.
        MessageManager.Instance.AddMessage(new MessageManager.MessageType("Yes.", is_option: true, onClick: () => YesSelected()), false, false, false);
        MessageManager.Instance.AddMessage(new MessageManager.MessageType("No.", is_option: true, onClick: () => NoSelected()), false, false, false);
        MessageManager.Instance.AddMessage(new MessageManager.MessageType(changer.bottom_line), false, false, false);
    }

    public void BlockLocation(ZoneManager location_info)
    {
        if (location_info.blockedDarken != null)
        {
            location_info.blockedDarken.SetActive(true);
            // Only zones with a blockedDarken object are changed; their coverage is hidden and the
            // darkening shown instead.
            location_info.coverage.gameObject.SetActive(false);
        }
    }

    public void StartShieldAnimation(object script_to_call, int type_of_caller)
    {
        // The object must be an EventUIOptionSelect or the cast throws; it is invoked straight
        // away through EventCall.
        cached_event_call = (EventUIOptionSelect)script_to_call;
        EventCall();
    }

    public void NoSelected()
    {
        cached_location.SetClickawayCollider(false);
        cached_location.ClickAway();
    }

    public void YesSelected()
    {
        cached_location.SetClickawayCollider(false);
        StartCoroutine(cached_location.RevealMap(true));

        // Appends to the string list, so a zone explored twice appears twice. OnUpdate accepts
        // duplicates but reveals that zone once per entry.
        PlayerAttributes.Instance.SetAttribute(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED", PlayerAttributes.Instance.GetAttributeString(province_name.ToUpper().Replace(" ", "_") + "_EXPLORED") + cached_location.zone_num + ";");
    }

    public void ExploreLocation()
    {
        cached_location.Explore();
    }

    public void EventCall()
    {
        cached_event_call.OnInvoke();
    }

    public void ResetAnimState()
    {
    }

    public void DisableAllOtherColliders(ZoneManager location)
    {
        int current_zone = location.zone_num;

        for(int i = 0; i < zones.Length; i++)
        {
            // zone_num is 1-based, hence the -1 when comparing with the array index.
            if(i != current_zone - 1)
            {
                zones[i].SetActive(false);
            }
        }
    }

    public void ReEnableAllColliders(ZoneManager location)
    {
        // Restores zones by rerunning OnUpdate. Only explored, unblocked zones and their
        // neighbours come back, not every zone switched off above.
        OnUpdate();
    }
}
