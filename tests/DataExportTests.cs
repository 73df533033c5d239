/*
 * Checks that the editor's save items and the XMLParser loaders agree. Each data set is flattened
 * to text with Dump, saved through a menu command or a direct Save call, read back, and flattened
 * again, and the two texts must match. Every test that writes first calls CopyTheData, so the
 * saves land in a copy whose path the test can inspect. The last two tests read hand-written
 * status XML and check that PlugIntoHolder fills in a labyrinth's mute names.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The editor's data export: each saver writes what its loader reads, into a copy of the shipped data.</summary>
public class DataExportTests : HostTest
{
    /// <summary>Every field, as the inspector would show it: a null text or list reads as an empty one.</summary>
    static string Dump(object o, int depth = 0)
    {
        // Null and string both come back as text, with null as empty. A null list and an empty
        // list therefore both dump as "", since joining no elements also gives "".
        if (o == null || o is string) return (string)o ?? "";
        // Unity objects are compared by name only.
        if (o is UnityEngine.Object) return ((UnityEngine.Object)o).name;
        Type t = o.GetType();
        // Invariant culture keeps number formatting the same on both sides whatever the machine's
        // locale is.
        if (t.IsPrimitive || t.IsEnum) return Convert.ToString(o, CultureInfo.InvariantCulture);
        // Collections are handled before the depth check. Each element is bracketed, so [1],[2]
        // cannot be mistaken for [1,2].
        if (o is IEnumerable) return string.Join(",", ((IEnumerable)o).Cast<object>().Select(x => "[" + Dump(x, depth + 1) + "]"));
        // Beyond ten levels of nesting an object prints as "...", which stops a cycle of
        // references from recursing without end.
        if (depth > 10) return "...";
        // Every instance field, public or private, prints as name=value. Both sides are of the
        // same type, so reflection lists their fields alike.
        return "{" + string.Join(",", t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Select(f => f.Name + "=" + Dump(f.GetValue(o), depth + 1))) + "}";
    }

    /// <summary>Runs the export item, then checks that the file's loader gives back what was loaded.</summary>
    static void ExportAndReload(GameHost host, string menu, Func<object> loaded, Func<object> reload)
    {
        // The loaded data is dumped before the menu command runs, so the comparison is against the
        // state as it stood before the save.
        string before = Dump(loaded());
        // The menu command must be found and must run. The reload then reads the written file
        // back.
        Assert.True(host.Command("menu " + menu));
        Assert.Equal(before, Dump(reload()));
    }

    [Fact]
    public void EachExportFollowedByALoadGivesBackWhatWasLoaded()
    {
        // data is the copy's folder, kept so the end of the test can look for stray folders.
        string data = CopyTheData();
        GameHost host = Run();
        ExportAndReload(host, "Managers Save Treasure to XML", () => TreasureManager.Instance.treasure_list, () => XMLParser.GetTreasureList());
        ExportAndReload(host, "Managers Save Abilities To XML", () => AbilityManager.Instance.abilities, () => XMLParser.GetAbilityList());
        ExportAndReload(host, "Managers Save Mastery Data", () => PreyMasteryManager.Instance.masteries, () => XMLParser.GetMasteryData());
        ExportAndReload(host, "Managers Save Hunting Ground Data to XML", () => HuntingGroundDataHolder.Instance.huntingGroundData, () => XMLParser.GetHuntingGroundData());
        ExportAndReload(host, "Managers Save all Prey Data", () => PreyDataHolder.Instance.prey_data, () => XMLParser.GetPreyDataList());
        ExportAndReload(host, "Player Save Status Effects as XML", () => PlayerAttributes.Instance.statusEffects.allPossibleEffects, () => XMLParser.GetStatusEffectsList());
        string labyrinths = Dump(LabyrinthDataHolder.Instance.labyrinths);
        // The labyrinth export is read back through its ImportData item, which replaces the
        // holder's list. For that reason the before-text is taken into labyrinths first.
        ExportAndReload(host, "Managers ExportData", () => labyrinths, () => { host.Command("menu Managers ImportData"); return Dump(LabyrinthDataHolder.Instance.labyrinths); });

        string actions = Dump(CombatActionHolder.Instance.actions);
        // Combat actions and gallery entries are saved by calling XMLParser directly rather than
        // through a menu item.
        XMLParser.SaveCombatActions(CombatActionHolder.Instance.actions);
        Assert.Equal(actions, Dump(XMLParser.GetActionList()));
        string gallery = Dump(GalleryDataHolder.Instance.galleryEntries);
        XMLParser.SaveGalleryData(GalleryDataHolder.Instance.galleryEntries);
        Assert.Equal(gallery, Dump(XMLParser.GetGalleryEntries()));
        // Saving gallery data must not create a Gallery folder under Resources/Main in the copy.
        Assert.Empty(Directory.GetDirectories(Path.Combine(data, "Resources/Main"), "Gallery"));
    }

    [Fact]
    public void SavedThenLoadedDataKeepsDestinationsOffsetsNullListsMuteNamesAndRequirements()
    {
        CopyTheData();
        GameHost host = Run();
        // One dependence of FIRE relative to EARTH is reused for the status effect's destination
        // and for the gallery entry's requirements.
        EventOptionStatDependence fireAtLeastEarth = new EventOptionStatDependence("FIRE", 1f, 5f, "EARTH", 0.5f);
        StatusEffectsManager.StatusEffect effect = PlayerAttributes.Instance.statusEffects.allPossibleEffects[0];
        effect.onApplyDest = new[] { new EventDestination("lair_base", "fadewhite", 2, new[] { fireAtLeastEarth }, new EventOptionStatInfluence[0], new FXEffect[0]) };
        ExportAndReload(host, "Player Save Status Effects as XML", () => PlayerAttributes.Instance.statusEffects.allPossibleEffects, () => XMLParser.GetStatusEffectsList());
        Assert.Equal("lair_base", XMLParser.GetStatusEffectsList()[0].onApplyDest[0].destination_ID);

        PreyDataHolder.PreyData prey = PreyDataHolder.Instance.prey_data[0];
        prey.ambush_offset = new Vector3(1.5f, -2f, 0f);
        // All three lists are null. Dump shows null as empty, so a reload that reads them as empty
        // lists still matches.
        prey.abilities = prey.opener = prey.phase_2_actions = null;
        ExportAndReload(host, "Managers Save all Prey Data", () => PreyDataHolder.Instance.prey_data, () => XMLParser.GetPreyDataList());

        LabyrinthDataHolder.Instance.labyrinths[0].muteAmbName = "LAB_AMB_MUTED";
        LabyrinthDataHolder.Instance.labyrinths[0].muteMusName = "LAB_MUSIC_MUTED";
        ExportAndReload(host, "Managers ExportData", () => LabyrinthDataHolder.Instance.labyrinths, () => XMLParser.GetLabyrinthData(true));

        GalleryDataHolder.Instance.galleryEntries[0].requirementsToAppear = new[] { fireAtLeastEarth };
        string gallery = Dump(GalleryDataHolder.Instance.galleryEntries);
        XMLParser.SaveGalleryData(GalleryDataHolder.Instance.galleryEntries);
        Assert.Equal(gallery, Dump(XMLParser.GetGalleryEntries()));
    }

    [Fact]
    public void StatusMessagesAreReadIntoGroupsAndEntries()
    {
        string data = CopyTheData();
        // One group with its own requirement holds two statuses, and only the second status has a
        // requirement of its own.
        File.WriteAllText(Path.Combine(data, "Resources/Main/Data/status_messages.xml"),
            "<status_messages><status_group><name>HURT</name><requirements><dependence><stat>HEALTH</stat><max>3</max></dependence></requirements>" +
            "<statuses><status><message>You limp.</message></status><status><message>You bleed.</message><requirements><dependence><stat>BLEEDING</stat><min>1</min></dependence></requirements></status></statuses>" +
            "</status_group></status_messages>");
        // Single fails unless exactly one group is read.
        StatusMessageGroup group = XMLParser.GetStatusMessages().Single();
        Assert.Equal("HURT", group.name);
        Assert.Equal(3f, group.requirements.Single().stat_dependence_max);
        Assert.Equal(new[] { "You limp.", "You bleed." }, group.entries.Select(e => e.message));
        Assert.Equal("BLEEDING", group.entries[1].requirements.Single().stat);
    }

    [Fact]
    public void PlugIntoHolderKeepsTheLabyrinthsMuteNames()
    {
        GameHost host = LabyrinthTests.IntoTheLabyrinth();
        LabyrinthDataHolder.Instance.labyrinths[0].muteAmbName = LabyrinthDataHolder.Instance.labyrinths[0].muteMusName = null;
        // With both mute names cleared, PlugIntoHolder writes the prefab's names back into the
        // holder's first labyrinth.
        Assert.True(host.Command("menu heartbonevalley(Clone) PlugIntoHolder"));
        Assert.Equal("LAB_MUTE_AMB", LabyrinthDataHolder.Instance.labyrinths[0].muteAmbName);
        Assert.Equal("LAB_MUTE_MUSIC", LabyrinthDataHolder.Instance.labyrinths[0].muteMusName);
    }
}
