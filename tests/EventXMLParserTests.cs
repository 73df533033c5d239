/*
 * Writes a one-event XML file into a new temporary folder, loads it through an EventHolder
 * component and checks the parsed body, options, destinations, stat dependency and stat influence,
 * then looks up an unknown name.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EventXMLParserTests
{
    [Fact]
    public void EventHolderReadsAnEventWithItsOptionsFromAFile()
    {
        // Engine state is shared and static (persistentDataPath is set here), which is why the
        // assembly attribute below turns off parallel test runs.
        EngineHost.Reset();
        // A random folder name keeps this run's file apart from any other; the folder is deleted
        // recursively at the end.
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Application.persistentDataPath = folder;
        string file = Path.Combine(folder, "events.xml");
        File.WriteAllText(file, @"<events><event>
  <event_name>cave_mouth</event_name>
  <event_body>The cave breathes out cold air./cYou step closer.</event_body>
  <event_options>
    <option><option_text>Go in</option_text><destinations><destination>
      <destination_id>cave_inside</destination_id><transition>fade</transition>
      <dependencies><dependence><stat>FIRE</stat><min>3</min></dependence></dependencies>
      <influences><influence><stat>HEALTH</stat><type>add</type><offset>-2</offset></influence></influences>
    </destination></destinations></option>
    <option><option_text>Turn back</option_text><destinations><destination><destination_id>forest</destination_id></destination></destinations></option>
  </event_options>
</event></events>");

        EventHolder holder = new GameObject("EventHolder").AddComponent<EventHolder>();
        holder.LoadAllEventsFromFile(file);
        // The name differs from the file's cave_mouth only in case, so the assertions below
        // require the lookup to ignore case.
        EventActor e = holder.GetEventByName("Cave_Mouth");

        // The body comes back exactly as written, the /c sequence included.
        Assert.Equal("The cave breathes out cold air./cYou step closer.", e.event_body);
        Assert.Equal(new[] { "Go in", "Turn back" }, System.Array.ConvertAll(e.options, o => o.option_text));
        EventDestination inside = e.options[0].option_destinations[0];
        Assert.Equal("cave_inside", inside.destination_ID);
        Assert.Equal("FIRE", inside.stat_check[0].stat);
        Assert.Equal(3f, inside.stat_check[0].stat_dependence_min);
        // The lowercase "add" in the file maps to the Add member of the enum.
        Assert.Equal(EventOptionStatInfluence.InfluenceType.Add, inside.influences[0].stat_behavior);
        Assert.Equal(-2f, inside.influences[0].stat_influence);
        Assert.Equal("forest", e.options[1].option_destinations[0].destination_ID);
        // An unknown name gives null rather than an exception.
        Assert.Null(holder.GetEventByName("nowhere"));
        Directory.Delete(folder, true);
    }
}
