/*
 * Picks an EventOption, optionally from an XML event file in Start, and acts on it when OnInvoke
 * is called. OnInvoke loads the option's event and can slide in the drawer tagged DrawerBase. It
 * also records a visited flag for the first destination whose stat check passes.
 */
using UnityEngine;

public class EventUIOptionSelect : MonoBehaviour
{
    public EventOption event_option;

    public bool getFromXml;
    public string xmlEvent;
    public string optionID;

    public bool clearMessageManagerOnClick;

    public bool storeInPlayerAttribute = true;

    EventActor e;

    public bool openTrayOnLoad;

    // Start is called before the first frame update
    public void Start()
    {
        if(getFromXml) {
            e = EventXMLParser.ParseFromFile(xmlEvent);
            // If the file has no options, the inspector-assigned event_option is kept.
            if (e.options.Length > 0) {
                if(optionID == "") {
                    event_option = e.options[0];
                } else {
                    // The loop has no break, so the last option whose text matches optionID wins;
                    // if none matches, the first option is used.
                    foreach(EventOption option in e.options) {
                        if(option.option_text == optionID) {
                            event_option = option;
                        }
                    }
                    if(event_option == null) {
                        event_option = e.options[0];
                    }
                }
            }
        }
    }

    public void OnInvoke() {
        event_option.LoadEvent(clearMessageManagerOnClick);
        if(openTrayOnLoad) {
            GameObject drawerBase = GameObject.FindGameObjectWithTag("DrawerBase");
            if(drawerBase != null) {
                AnimationQueue drawerQueue = drawerBase.GetComponent<AnimationQueue>();
                    MessageManager.Instance.RemoveDelay();
                if(drawerQueue.hasQueue) {
                    drawerQueue.ClearQueue();
                }
                // Any queued steps are cleared first, and the drawer enters only when it is
                // neither open nor already animating.
                if(!drawerQueue.isEntered && !drawerQueue.isMoving) {
                    drawerQueue.Enter(0.5f);
                }
            }
        }
        if(storeInPlayerAttribute) {
            // Only the first destination passing StatCheck is marked: an ID of cave sets
            // CAVE_VISITED to 1.
            foreach (EventDestination d in event_option.option_destinations) {
                if (d.StatCheck()) {
                    EventOptionStatInfluence esi = new EventOptionStatInfluence();
                    esi.stat = d.destination_ID.ToUpper() + "_VISITED";
                    esi.stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
                    esi.stat_influence = 1;
                    esi.ApplyInfluence();
                    break;
                }
            }
        }
    }
}
