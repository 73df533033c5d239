using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

// This monobehaviour loads all events from the XML files and hands out copies of them by name.
public class EventHolder : MonoBehaviour
{
    /// <summary>
    /// Single instance per game: a second holder destroys itself in Awake.
    /// </summary>
    public static EventHolder Instance;

    /// <summary>
    /// Maps a lower-cased event title to its index in allLoadedEvents, so lookups ignore case.
    /// </summary>
    Dictionary<string, int> eventMap;
    public List<EventActor> allLoadedEvents;

    [ContextMenu("Fake the start of the game")]
    // awake only starts at the beginning of game
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;
        eventMap = new Dictionary<string, int>();
        allLoadedEvents = new List<EventActor>();
    }

    void Start()
    {
        LoadAllEvents();
    }

    public EventActor GetEventByName(string name)
    {
        // A copy is returned, so callers may change the event without touching the loaded one.
        // Unknown names give null.
        if(eventMap.ContainsKey(name.ToLower()))
            return new EventActor(allLoadedEvents[eventMap[name.ToLower()]]);

        return null;
    }

    [ContextMenu("Load All Events")]
    public void LoadAllEvents()
    {
        // Both collections are rebuilt, so running this again from the context menu replaces the
        // loaded events instead of adding to them.
        eventMap = new Dictionary<string, int>();
        allLoadedEvents = new List<EventActor>();

        // A failed checksum only schedules the error scene and does not stop loading. The scene
        // change waits a frame so it runs after this load finishes.
        if (ChecksumXML.Instance && !ChecksumXML.Instance.VerifyChecksum())
        {
            Debug.LogError("Awh pine nuts, the checksum failed!");
            StartCoroutine(WaitToLoadWrongGameFilesScene());
        }

        System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(XMLParser.GetMainFolder() + "/");

        // Recurse through all subsequent folders
        System.IO.FileInfo[] infos = dir.GetFiles("*.xml", System.IO.SearchOption.AllDirectories);

        foreach (System.IO.FileInfo f in infos)
        {
            LoadAllEventsFromFile(f.FullName);
        }
    }

    System.Collections.IEnumerator WaitToLoadWrongGameFilesScene()
    {
        yield return new WaitForEndOfFrame();
        EventChanger.Instance.LoadNewEvent("WrongGameFiles", "fadein", 0);
    }

    public void LoadAllEventsFromFile(string filename)
    {
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // With no resolver, external entities and DTDs in the event files are not fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(filename);
        System.Xml.XmlNodeList events = xmlDoc.GetElementsByTagName("event");


        foreach (System.Xml.XmlNode e in events)
        {
            EventActor loaded = EventXMLParser.LoadEvent(e);
            // A duplicate title, even one that differs only in case, is skipped and the event
            // loaded first under that title is kept.
            string key = loaded.event_title.ToLower();
            if (eventMap.ContainsKey(key))
            {
                Debug.LogWarning("Duplicate event title skipped: " + loaded.event_title + " in " + filename);
                continue;
            }
            allLoadedEvents.Add(loaded);
            eventMap.Add(key, allLoadedEvents.Count - 1);
        }
    }
}
