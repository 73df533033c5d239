using System.Collections.Generic;

// A named group of status messages, read from status_messages.xml; the group applies when its
// requirements are met.
public class StatusMessageGroup
{
    public string name;
    public List<EventOptionStatDependence> requirements;
    public List<StatusMessageEntry> entries;

    public StatusMessageGroup()
    {
        requirements = new List<EventOptionStatDependence>();
        entries = new List<StatusMessageEntry>();
    }
}
