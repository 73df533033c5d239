/*
 * Reads event definitions from XML files in the Events folder under the main folder and turns them
 * into EventActor objects. The first ParseFromFile call builds a static table mapping each
 * event_name text to the file that holds it, and later calls reuse that table, so files added
 * afterwards are not indexed until LoadEventListFromFiles runs again. ParseFromFile returns the
 * event EventHolder already gives for the name when that is non-null; otherwise it finds the
 * matching event element and hands it to LoadEvent. LoadEvent descends through LoadOption,
 * LoadDestination, LoadDependence, LoadInfluence and LoadEffect. Each loader starts from a new
 * object, sets one field per recognised child element, and keeps the defaults for unknown elements
 * or numbers that fail to parse.
 */
using System.Collections;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Globalization;

public class EventXMLParser {

    /// <summary>
    /// Maps event_name text, exactly as written in the files, to a file name relative to the Events
    /// folder. It stays null until the first load, and a later LoadEventListFromFiles call replaces
    /// it with a new table.
    /// </summary>
    private static Hashtable manifest_table = null;


    public static EventActor ParseFromFile(string event_name) {

        // The table is built lazily, so the first lookup pays for opening every XML file in the
        // Events folder.
        if (manifest_table == null)
        {
            LoadEventListFromFiles();
        }

        //Clean the name to make sure we don't have problematic character.
        event_name = event_name.ToLower().Replace("event_", string.Empty);

        // The cleaned name is the key for EventHolder, the manifest and the element search below.
        // For example, "Event_Storm" becomes "storm", so an event is only found when its
        // event_name text in the file is written in that lowercase form without the prefix.
        if (EventHolder.Instance.GetEventByName(event_name) != null)
        {
            return EventHolder.Instance.GetEventByName(event_name);
        }

        // A name missing from the manifest makes the Hashtable indexer return null, which
        // concatenates as nothing. The path then ends in "/Events/", a directory, so File.Exists
        // is false and the method logs and returns null.
        string file_path = XMLParser.GetMainFolder() + "/Events/" + manifest_table[event_name];
        if (!File.Exists(file_path))
        {
            Debug.LogWarning("Event to Load: " + event_name);
            Debug.LogWarning("File not found: " + file_path);
            return null;
        }


        XmlDocument xmlDoc = new XmlDocument();
        // Load throws on malformed XML, and nothing here catches it, so the exception reaches the
        // caller.
        xmlDoc.Load(file_path);

        XmlNode event_stats = null;

        XmlNodeList event_management = xmlDoc.GetElementsByTagName("event");

        // An event matches when any direct child's full text equals the cleaned name, not only its
        // event_name child. The search keeps going after a hit, so when several events match, the
        // last one in the document wins.
        foreach (XmlNode XMLevent in event_management) {
            
            XmlNodeList items = XMLevent.ChildNodes;
            foreach (XmlNode XMLeventData in items)
            {
                if (XMLeventData.InnerText == event_name) {
                    event_stats = XMLevent;
                }
            }
        }

        if (event_stats == null)
        {
            Debug.LogWarning("Event name " + event_name + " not found in file: " + file_path + "\n");

            return null;
        }

        return LoadEvent(event_stats);


    }

    /// <summary>
    /// Builds one EventActor from an event element by walking its direct children in document
    /// order. Elements it does not recognise are ignored, and a repeated element overwrites what an
    /// earlier one set.
    /// </summary>
    public static EventActor LoadEvent(XmlNode event_stats) {

        XmlNodeList event_data = event_stats.ChildNodes;

        EventActor return_event = new EventActor();

        foreach (XmlNode eData in event_data)
        {

            if (eData.Name == "event_name")
            {
                return_event.event_title = CleanString(eData.InnerText);
            }
            else if (eData.Name == "event_body")
            {
                return_event.event_body = CleanString(eData.InnerText);
            }
            else if (eData.Name == "event_image")
            {
                return_event.image_prefab_name = eData.InnerText;
            }
            else if (eData.Name == "event_options")
            {
                XmlNodeList option_data = eData.ChildNodes;
                
                int option_count = 0;

                // The array is sized from the child count, and each child node becomes one option
                // in order. For example, three option elements give indices 0 to 2, and a second
                // event_options element replaces the whole array.
                return_event.options = new EventOption[option_data.Count];

                foreach (XmlNode oData in option_data)
                {
                    return_event.options[option_count] = LoadOption(oData);
                    option_count++;
                }
            }
            else if (eData.Name == "effects_on_continue")
            {
                XmlNodeList effect_node = eData.ChildNodes;

                // Each child is loaded as one effect, run when the event is continued rather than
                // through an option's destination.
                return_event.effects_on_continue = new FXEffect[effect_node.Count];

                int effect_count = 0;
                foreach (XmlNode eData_node in effect_node)
                {
                    return_event.effects_on_continue[effect_count] = LoadEffect(eData_node);
                    effect_count++;
                }

            }
            else if (eData.Name == "stats_on_continue")
            {
                XmlNodeList influence_data = eData.ChildNodes;
                // Same pattern as the options: one influence per child, in document order.
                return_event.stat_influence_on_continue = new EventOptionStatInfluence[influence_data.Count];

                int s_count = 0;

                foreach (XmlNode xData in influence_data)
                {
                    return_event.stat_influence_on_continue[s_count] = LoadInfluence(xData);
                    s_count++;

                }
            }
            else if (eData.Name == "initial_drawer_delay") {
                // Read with the invariant culture's decimal separator. Malformed text keeps the
                // default.
                float delay;
                if (float.TryParse(eData.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out delay))
                {
                    return_event.drawer_delay = delay;
                }
            }
        }

        return return_event;
    }

    /// <summary>
    /// Builds one option from its children. The text fields pass through CleanString, while
    /// destinations and appearance groups become arrays filled in document order.
    /// </summary>
    public static EventOption LoadOption(XmlNode event_option)
    {
        EventOption returnOption = new EventOption();

        XmlNodeList event_option_node = event_option.ChildNodes;

        foreach (XmlNode node in event_option_node)
        {
            if (node.Name == "option_text")
            {
                returnOption.option_text = CleanString(node.InnerText);
            }
            else if (node.Name == "hidden_message_text")
            {
                returnOption.hidden_message_text = CleanString(node.InnerText);
            }
            else if (node.Name == "destinations")
            {
                XmlNodeList destinations = node.ChildNodes;
                int d_count = 0;

                returnOption.option_destinations = new EventDestination[destinations.Count];

                foreach (XmlNode dest in destinations)
                {
                    returnOption.option_destinations[d_count] = LoadDestination(dest);
                    d_count++;
                }
            }
            else if (node.Name == "appearance_groups")
            {
                XmlNodeList conditional_groups = node.ChildNodes;

                // Each group element holds its own list of dependence elements, which gives an
                // array of arrays. For example, two groups with two and one dependence give
                // lengths 2 and 1.
                returnOption.option_appear_dependence = new EventOptionAppearanceGroup[conditional_groups.Count];

                int cg_count = 0;
                foreach (XmlNode group in conditional_groups)
                {
                    XmlNodeList CG_dependencies = group.ChildNodes;
                    returnOption.option_appear_dependence[cg_count] = new EventOptionAppearanceGroup();

                    returnOption.option_appear_dependence[cg_count].dependencies = new EventOptionStatDependence[CG_dependencies.Count];
                    
                    int est_count = 0;
                    foreach (XmlNode cg_d in CG_dependencies) {
                        returnOption.option_appear_dependence[cg_count].dependencies[est_count] = LoadDependence(cg_d);
                        est_count++;
                    }
                    cg_count++;
                }



            }

        }


        return returnOption;
    }

    /// <summary>
    /// Builds a destination from its id, transition, break number, stat checks, influences and
    /// effects. Fields whose elements are absent keep the EventDestination defaults.
    /// </summary>
    public static EventDestination LoadDestination(XmlNode destination)
    {
        EventDestination returnDest = new EventDestination();

        XmlNodeList dest_node = destination.ChildNodes;
        foreach (XmlNode node in dest_node)
        {
            if (node.Name == "destination_id")
            {
                returnDest.destination_ID = node.InnerText;
            }
            else if (node.Name == "transition")
            {
                returnDest.transition_type = node.InnerText;
            }
            else if (node.Name == "start_on_break")
            {
                int break_num = 0;
                // A value that is not an integer, such as "2.5", fails the parse and leaves the
                // default break number in place.
                if (int.TryParse(node.InnerText, out break_num))
                {
                    returnDest.start_on_break_number = break_num;
                }
            }
            else if (node.Name == "dependencies")
            {
                XmlNodeList dependence = node.ChildNodes;
                returnDest.stat_check = new EventOptionStatDependence[dependence.Count];

                int est_count = 0;
                foreach (XmlNode estat in dependence)
                {
                    returnDest.stat_check[est_count] = LoadDependence(estat);
                    est_count++;
                }
            }
            else if (node.Name == "influences")
            {
                XmlNodeList influences = node.ChildNodes;
                returnDest.influences = new EventOptionStatInfluence[influences.Count];
                int i_count = 0;

                foreach (XmlNode influence in influences)
                {
                    returnDest.influences[i_count] = LoadInfluence(influence);
                    i_count++;
                }
            }
            else if (node.Name == "effects")
            {
                XmlNodeList effects = node.ChildNodes;
                returnDest.effects_to_apply = new FXEffect[effects.Count];
                int e_count = 0;

                foreach (XmlNode effect in effects)
                {
                    returnDest.effects_to_apply[e_count] = LoadEffect(effect);
                    e_count++;
                }
            }
        }

        return returnDest;
    }

    /// <summary>
    /// Reads one stat condition. The float fields are parsed with the current culture's number
    /// format, unlike initial_drawer_delay, and text that fails to parse leaves the default value.
    /// </summary>
    public static EventOptionStatDependence LoadDependence(XmlNode dependence)
    {
        EventOptionStatDependence stat_dependence = new EventOptionStatDependence();

        XmlNodeList dependence_nodes = dependence.ChildNodes;
        foreach (XmlNode dependence_data in dependence_nodes)
        {
            if (dependence_data.Name == "stat")
            {
                stat_dependence.stat = dependence_data.InnerText;
            }
            else if (dependence_data.Name == "max")
            {
                float max;
                if (float.TryParse(dependence_data.InnerText, out max))
                {
                    stat_dependence.stat_dependence_max = max;
                }
            }
            else if (dependence_data.Name == "min")
            {
                float min;
                if (float.TryParse(dependence_data.InnerText, out min))
                {
                    stat_dependence.stat_dependence_min = min;
                }
            }
            else if (dependence_data.Name == "max_multiplier")
            {
                float max_m;
                if (float.TryParse(dependence_data.InnerText, out max_m))
                {
                    stat_dependence.stat_max_multiplier = max_m;
                }

            }
            else if (dependence_data.Name == "min_multiplier")
            {
                float min_m;
                if (float.TryParse(dependence_data.InnerText, out min_m))
                {
                    stat_dependence.stat_min_multiplier = min_m;
                }

            }
            else if (dependence_data.Name == "max_stat")
            {
                // The max_stat and min_stat text is stored as given, without being checked against
                // any stat list here.
                stat_dependence.stat_max_stat = dependence_data.InnerText;
            }
            else if (dependence_data.Name == "min_stat")
            {
                stat_dependence.stat_min_stat = dependence_data.InnerText;
            }
        }

        return stat_dependence;
    }

    /// <summary>
    /// Reads one stat change. The offset element is stored in stat_influence and multiplier in
    /// stat_multiplier, so the element names and field names differ.
    /// </summary>
    public static EventOptionStatInfluence LoadInfluence(XmlNode influence)
    {
        EventOptionStatInfluence returnInfluence = new EventOptionStatInfluence();

        XmlNodeList influence_node = influence.ChildNodes;
        foreach (XmlNode inf in influence_node)
        {
            if (inf.Name == "stat")
            {
                returnInfluence.stat = inf.InnerText;
            }
            else if (inf.Name == "influencer")
            {
                returnInfluence.stat_influencer = inf.InnerText;
            }
            else if (inf.Name == "type")
            {

                // Only the exact text "add" gives Add. Anything else, including "Add" or an empty
                // value, gives Set.
                returnInfluence.stat_behavior = inf.InnerText == "add" ? EventOptionStatInfluence.InfluenceType.Add : EventOptionStatInfluence.InfluenceType.Set;
            }else if (inf.Name == "mirror_as_temporary") {
                // Only the exact lowercase text "true" sets the flag; "True" or "1" gives false.
                returnInfluence.mirror_as_temporary = inf.InnerText == "true";
            }
            else if (inf.Name == "multiplier")
            {
                float multiplier;

                if (float.TryParse(inf.InnerText, out multiplier))
                {
                    returnInfluence.stat_multiplier = multiplier;
                }
            }else if (inf.Name == "offset") {
                float offset;

                if (float.TryParse(inf.InnerText, out offset)) {
                    returnInfluence.stat_influence = offset;
                }
            }
            else if (inf.Name == "start_from_text_break_number")
            {
                int break_num;
                if (int.TryParse(inf.InnerText, out break_num))
                {
                    returnInfluence.start_from_text_break_number = break_num;
                }
            }
        }


        return returnInfluence;
    }

    /// <summary>
    /// Builds one effect description. delay_time must be an integer, so "1.5" fails the parse and
    /// keeps the default start delay.
    /// </summary>
    public static FXEffect LoadEffect(XmlNode effect) {

        FXEffect returnEffect = new FXEffect();

        XmlNodeList effect_node = effect.ChildNodes;
        foreach (XmlNode effect_data in effect_node)
        {
            if (effect_data.Name == "effect_name")
            {
                returnEffect.effect_name = effect_data.InnerText;
            }else if (effect_data.Name == "delay_time")
            {
                int delay;

                if (int.TryParse(effect_data.InnerText, out delay))
                {
                    returnEffect.start_delay = delay;
                }


            }else if (effect_data.Name == "effect_id") {
                returnEffect.effect_id = effect_data.InnerText;

            }else if (effect_data.Name == "destroy_effect") {
                // As with the other flags, only the exact text "true" counts as true.
                returnEffect.destroy_effect = effect_data.InnerText == "true";
            }else if (effect_data.Name == "start_from_text_break_number")
            {
                int break_num;
                if (int.TryParse(effect_data.InnerText, out break_num))
                {
                    returnEffect.start_from_text_break_number = break_num;
                }
            }
        }

        return returnEffect;
    }

    /// <summary>
    /// Replaces the five characters XML reserves with their entities. For example, a&lt;b &amp; "c"
    /// becomes a&amp;lt;b &amp;amp; &amp;quot;c&amp;quot;.
    /// </summary>
    public static string EscapeCharacters(string s)
    {
        // The ampersand must be replaced first. Otherwise the "&" in each entity added later would
        // be escaped again, turning "<" into "&amp;lt;".
        return (s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("\'", "&apos;"));
    }

    /// <summary>
    /// Swaps typographic quotes, the ellipsis and the em dash for plain ASCII. For example, “Wait…”
    /// becomes "Wait...", with straight quotes.
    /// </summary>
    public static string CleanString(string s)
    {
        return (s.Replace('‘', '\'').Replace('’', '\'').Replace("“", "\"").Replace("”", "\"").Replace("…", "...").Replace("—", "-"));
    }

    public static void LoadEventListFromFiles()
    {
        // The table is replaced rather than cleared, and one XmlDocument is reused, since each
        // Load discards the previous file's contents.
        manifest_table = new Hashtable();
        XmlDocument xmlDoc = new XmlDocument();

        DirectoryInfo dir = new DirectoryInfo(XMLParser.GetMainFolder() + "/Events");
        // Only the top level of the Events folder is scanned. Which file counts as first for a
        // duplicate name depends on the order GetFiles returns.
        FileInfo[] info = dir.GetFiles("*.xml");
        foreach (FileInfo f in info)
        {
            if (!File.Exists(XMLParser.GetMainFolder() + "/Events/" + f.Name))
            {
                // This exits the whole loop, so if a listed file has disappeared, every file after
                // it goes unindexed.
                break;
            }

            xmlDoc.Load(XMLParser.GetMainFolder() + "/Events/" + f.Name);
            // This matches event_name elements at any depth in the file. The keys keep their
            // original case, while ParseFromFile looks names up in lowercase.
            XmlNodeList eventNames = xmlDoc.GetElementsByTagName("event_name");

            foreach (XmlNode eName in eventNames)
            {
                // The first file to claim a name keeps it, and later files only produce a warning
                // naming both files.
                if (!manifest_table.Contains(eName.InnerText))
                {
                    manifest_table.Add(eName.InnerText, f.Name);
                }
                else {
                    Debug.LogWarning("Duplicate event name found. Event " + eName.InnerText + " is found both in file " + f.Name + " and file " + manifest_table[eName.InnerText]);
                }
            }
        }
    }

}
