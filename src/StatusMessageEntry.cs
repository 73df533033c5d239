using System.Collections.Generic;

// One message of a status group, with the conditions under which it applies.
public class StatusMessageEntry
{
    public string message;
    public List<EventOptionStatDependence> requirements;

    public StatusMessageEntry()
    {
        requirements = new List<EventOptionStatDependence>();
    }
}
