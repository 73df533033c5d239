/*
 * Builds plain-text debug reports of the running game and saves them, with optional screenshots,
 * under a folder in the user's Documents. Start makes the first instance the shared Instance, sets
 * filepath and subscribes HandleLog to Unity's log callback, so later messages are kept in
 * debugLogs. Update records each change of the current event name in a bounded list and, on key
 * release, writes a report or a screenshot; OnApplicationQuit can do both at exit. GenerateReport
 * creates the folders, then writes the text that GenerateReportString assembles from sections
 * reading the attribute, status effect, FX, treasure and event singletons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class TestReporting : MonoBehaviour
{
    [Header("File location")]
    [ReadOnly]
    public string filepath = string.Empty;
    /// <summary>
    /// GenerateReport replaces {TIMESTAMP} with dateToString of the write time. A name without it
    /// is overwritten by each new report.
    /// </summary>
    public string filename = "log-{TIMESTAMP}.log";

    [Header("When to log")]
    public bool logOnExit = true;
    public bool logOnKeyPress = true;
    public bool screenshotOnKeyPress = true;
    public bool makeScreenshotOnLog = true;
    public KeyCode logKeyCode;
    public KeyCode screenshotKeyCode;

    [Header("What to log")]
    public bool appendAttributes = true;
    public bool includeGlobalAttributes = true;
    public bool appendEffects = true;
    /// <summary>
    /// Update trims eventsLog to Mathf.Max(1, eventNamesToLog) names, so zero or a negative value
    /// still keeps the latest one.
    /// </summary>
    public int eventNamesToLog = 20;
    /// <summary>
    /// Used as the divisor of a modulo in GenerateEventsSection, so it must be at least 1. It sets
    /// how many event names share a line.
    /// </summary>
    public int eventNamesPerLine = 5;
    public bool collectDebugLogs = true;
    public bool appendDebugErrors = true;
    public bool appendDebugWarnings = true;
    public bool appendDebugMessages = true;
    public bool reportStack = true;

    /// <summary>
    /// HandleLog fills this for every Unity log message while collectDebugLogs is on. Nothing here
    /// clears it, so each report lists messages going back to Start.
    /// </summary>
    List<LogObject> debugLogs = new List<LogObject>();

    List<string> eventsLog = new List<string>();
    DateTime sessionStart;
    public static TestReporting Instance;

    void Start()
    {
        // Only the first TestReporting to start becomes Instance, sets filepath and subscribes to
        // the log callback. A later one returns here with filepath still empty.
        if(Instance)
            return;
        Instance = this;
        // SpecialFolderOption.Create has the Documents path created if it doesn't exist.
        // CreateLogFolder then makes the report folders beneath it.
        filepath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create) + "/" + "Golden Treasure";
        if(collectDebugLogs)
        {
            Application.logMessageReceived += HandleLog;
        }
        sessionStart = DateTime.Now;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Checked again on each message, so clearing collectDebugLogs at runtime stops collection
        // even though the handler stays subscribed.
        if(collectDebugLogs)
            debugLogs.Add(new LogObject(type, logString, stackTrace));
    }

    /// <summary>
    /// Gives year-month-day_hour-minute-second, with each field after the year padded to two
    /// digits; for example, a month of 3 becomes 03. No colons are used, so the text can go into
    /// file names.
    /// </summary>
    public string dateToString(DateTime dateTime)
    {
        return dateTime.Year + "-" + dateTime.Month.ToString("00") + "-" + dateTime.Day.ToString("00") + "_" +
                        dateTime.Hour.ToString("00") + "-" + dateTime.Minute.ToString("00") + "-" + dateTime.Second.ToString("00");
    }

    public void CreateLogFolder()
    {
        // Runs before every write. Each folder is made only when missing, so repeat calls do
        // nothing once the folders exist.
        if(!Directory.Exists(filepath))
            Directory.CreateDirectory(filepath);
        if(!Directory.Exists(filepath + "/" + "Logs"))
            Directory.CreateDirectory(filepath + "/" + "Logs");
        if(!Directory.Exists(filepath + "/" + "Screenshots"))
            Directory.CreateDirectory(filepath + "/" + "Screenshots");
        
    }

    [ContextMenu("Generate Le Report")]
    public void GenerateReport()
    {
        string logString = string.Empty;
        CreateLogFolder();
        string dateString = dateToString(DateTime.Now);
        // The timestamp only goes down to the second, so two reports with the same name in the
        // same second leave only the later file.
        string finalFilename = filename.Replace("{TIMESTAMP}",dateString);
        logString = GenerateReportString();
        File.WriteAllText(filepath + "/" + "Logs/" + finalFilename, logString);
        Debug.Log("Created log at /Logs/" + finalFilename);
    }

    public string GenerateReportString()
    {
        string filestring = string.Empty;
        string dateString = dateToString(DateTime.Now);
        filestring += "Golden Treasure: The Great Green - Version "+GameVersion.VERSION+"\r\n";
        filestring += "Log generated at: "+dateString+"\r\n";
        filestring += "Session started at: "+dateToString(sessionStart)+"\r\n\r\n\r\n\r\n\r\n";
        // Sections are appended in a fixed order; only the attributes section can be left out,
        // through appendAttributes.
        filestring += GenerateEventsSection();
        if(appendAttributes)
           filestring += GenerateAttributesSection();
        filestring += GenerateStatusEffectsSection();
        filestring += GenerateEffectsSection();
        filestring += GenerateTreasuresSection();
        filestring += GenerateComputerInformationSection();
        filestring += GenerateErrorLogSection();
        return filestring;
    }

    /// <summary>
    /// Collects the player keys, the temporary keys and, when includeGlobalAttributes is set, the
    /// global keys into float and string lists. It sorts each list alphabetically, then prints each
    /// one as its own two-column table.
    /// </summary>
    public string GenerateAttributesSection()
    {
        //Do alphabetical sort before hand; better formatting output, but in practice won't ever need the features of lists.
        List<string> floats = new List<string>();
        List<string> strings = new List<string>();
        List<string> temporaries = new List<string>();
        List<string> temp_strings = new List<string>();
        List<string> globalFloats = new List<string>();
        List<string> globalStrings = new List<string>();
        // Keys whose type reads as float go to the float lists; any other type lands in the string
        // lists.
        foreach(string key in PlayerAttributes.Instance.attributes.Keys)
        {
            if(PlayerAttributes.Instance.GetAttributeTypeAsString(key) == "float")
                floats.Add(key);
            else 
                strings.Add(key);
        }
        foreach(string key in PlayerAttributes.Instance.temporary_attributes.Keys)
        {
            // Temporary keys are looked up with a TEMP_ prefix for their type, but are listed and
            // indexed without it.
            if(PlayerAttributes.Instance.GetAttributeTypeAsString("TEMP_" + key) == "float")
                temporaries.Add(key);
            else
                temp_strings.Add(key);
        }
        if(includeGlobalAttributes)
        {
            foreach(string key in GlobalAttributes.Instance.attributes.Keys)
            {
                if(GlobalAttributes.Instance.GetAttributeTypeAsString(key) == "float")
                    globalFloats.Add(key);
                else 
                    globalStrings.Add(key);
            }
        }
        floats.Sort();
        strings.Sort();
        temporaries.Sort();
        temp_strings.Sort();
        globalFloats.Sort();
        globalStrings.Sort();
        string attributeString = "ATTRIBUTE (floats)                     | VALUE\r\n";
        attributeString += "---------------------------------------|----------------\r\n";
        foreach(string key in floats)
        {
            // Pads the key to a 39-character column: a 10-character key gets 29 spaces before the
            // bar. A key of 39 characters or more gets no padding, so its bar shifts right.
            attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| " + PlayerAttributes.Instance.attributes[key] + "\r\n";
        }
        attributeString += "\r\n";
        attributeString += "ATTRIBUTE (strings)                    | VALUE\r\n";
        attributeString += "---------------------------------------|----------------\r\n";
        foreach(string key in strings)
        {
            attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| ";
            // Each carriage return becomes a line break for splitting, so a value like a\rb prints
            // as two rows. The second row is indented by 39 spaces to line up with the value
            // column.
            string [] parts = PlayerAttributes.Instance.attributes[key].ToString().Replace("\r","\r\n").Split(new string[]{"\r\n"},StringSplitOptions.None);
            for(int i = 0; i < parts.Length; i++)
            {
                if(i != 0)
                {
                    attributeString += new string(' ', 39) + "| ";
                }
                attributeString += parts[i] + "\r\n";
            }
        }
        attributeString += "\r\n";
        attributeString += "ATTRIBUTE (temporary, floats)          | VALUE\r\n";
        attributeString += "---------------------------------------|----------------\r\n";
        foreach(string key in temporaries)
        {
            attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| " + PlayerAttributes.Instance.temporary_attributes[key] + "\r\n";
        }
        attributeString += "\r\n";
        attributeString += "ATTRIBUTE (temporary, strings)         | VALUE\r\n";
        attributeString += "---------------------------------------|----------------\r\n";
        foreach(string key in temp_strings)
        {
            attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| ";
            string [] parts = PlayerAttributes.Instance.temporary_attributes[key].ToString().Replace("\r","\r\n").Split(new string[]{"\r\n"},StringSplitOptions.None);
            for(int i = 0; i < parts.Length; i++)
            {
                if(i != 0)
                {
                    attributeString += new string(' ', 39) + "| ";
                }
                attributeString += parts[i] + "\r\n";
            }
        }
        if(includeGlobalAttributes)
        {
            attributeString += "\r\n";
            attributeString += "ATTRIBUTE (global, floats)             | VALUE\r\n";
            attributeString += "---------------------------------------|----------------\r\n";
            foreach(string key in globalFloats)
            {
                attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| " + GlobalAttributes.Instance.attributes[key] + "\r\n";
            }
            attributeString += "\r\n";
            attributeString += "ATTRIBUTE (global, strings)            | VALUE\r\n";
            attributeString += "---------------------------------------|----------------\r\n";
            foreach(string key in globalStrings)
            {
                attributeString += key + (39 - key.Length > 0 ? new string(' ', 39 - key.Length) : string.Empty) + "| ";
                // Global string values use the same row splitting and 39-space continuation as the
                // player strings.
                string [] parts = GlobalAttributes.Instance.attributes[key].ToString().Replace("\r","\r\n").Split(new string[]{"\r\n"},StringSplitOptions.None);
                for(int i = 0; i < parts.Length; i++)
                {
                    if(i != 0)
                    {
                        attributeString += new string(' ', 39) + "| ";
                    }
                    attributeString += parts[i] + "\r\n";
                }
            }
        }
        attributeString += "\r\n\r\n\r\n\r\n";
        return attributeString;
    }

    public string GenerateEventsSection()
    {
        string eventString = "Current event: " + EventChanger.Instance.event_prefab_name_cache + "\r\n\r\n";
        eventString += "Event path:\r\n";
        int c = 0;
        foreach(string e in eventsLog)
        {
            // With eventNamesPerLine at 5, entry 0 gets no prefix, and entries 1 to 4 follow it as
            // two spaces plus "->  name". At c = 5 the modulo is zero, so a line break and "->  "
            // start the second row.
            if(c % eventNamesPerLine != 0)
                eventString += "  ";
            else if(c != 0)
                eventString += "\r\n";
            if(c != 0)
                eventString += "->  ";
            eventString += e;
            c++;
        }
        eventString += "\r\n\r\n\r\n\r\n\r\n";
        return eventString;
    }
    
    public string GenerateStatusEffectsSection()
    {
        string effectString = string.Empty;
        List<string> effectNames = new List<string>();
        // Maps each effect name to its index in the effects list, so the sorted names can find
        // their effect. A second effect with the same effectName makes dict.Add throw
        // ArgumentException.
        Dictionary<string, int> dict = new Dictionary<string, int>(); //I can't trust mixing and matching my own data structures like this, but hey, I only need to build the dictionary once and then return to index.
        for(int i = 0; i < PlayerAttributes.Instance.statusEffects.effects.Count; i++)
        {
            StatusEffectsManager.ActiveEffect e = PlayerAttributes.Instance.statusEffects.effects[i];
            effectNames.Add(e.effectName);
            dict.Add(e.effectName, i);
        }
        effectNames.Sort();
        effectString = "STATUS EFFECT NAME             | DATA\r\n";
        effectString += "-------------------------------|----------------\r\n";
        foreach(string key in effectNames)
        {
            StatusEffectsManager.ActiveEffect e = PlayerAttributes.Instance.statusEffects.effects[dict[key]];
            string effectArgs = string.Empty;
            // The check part appears only for effects with a stat set, for example "(Check: STAT
            // >= 3) " ahead of the arguments.
            if(e.statToCheck != string.Empty)
            {
                effectArgs += "(Check: " + e.statToCheck + " >= " + e.finalCheckValue + ") ";
            }
            effectArgs += e.arguments;
            effectString += key + (31 - key.Length > 0 ? new string(' ', 31 - key.Length) : string.Empty) + "| " + effectArgs + "\r\n";
        }
        effectString += "\r\n\r\n\r\n\r\n";
        return effectString;
    }

    public string GenerateEffectsSection()
    {
        string effectString = string.Empty;
        effectString += "EFFECT ID                            | EFFECT NAME\r\n";
        effectString += "-------------------------------------|------------------------\r\n";
        foreach(string key in FXManager.Instance.effect_references.Keys)
        {
            // Entries that are null, not a GameObject, or destroyed fail the GameObject comparison
            // and print [DELETED] instead of a name.
            effectString += key + (37 - key.Length > 0 ? new string(' ', 37 - key.Length) : string.Empty) + "| " + 
                (FXManager.Instance.effect_references[key] as GameObject != null ? (FXManager.Instance.effect_references[key] as GameObject).name : "[DELETED]") + "\r\n";
        }
        effectString += "\r\n\r\n\r\n\r\n";
        return effectString;
    }

    public string GenerateComputerInformationSection()
    {
        string computerInfo = string.Empty;
        computerInfo += "OS:            " + SystemInfo.operatingSystem + "\r\n";
        computerInfo += "GPU Vendor:    " + SystemInfo.graphicsDeviceVendor + " (" + SystemInfo.graphicsDeviceVendorID + ")\r\n";
        computerInfo += "GPU Device:    " + SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsDeviceID + ")\r\n";
        computerInfo += "Processor:     " + SystemInfo.processorType + " (Count: " + SystemInfo.processorCount + ")\r\n";
        // GC.GetTotalMemory(true) runs a collection before measuring the managed heap. The byte
        // count is divided by 1024*1024 and floored, so 157,286,400 bytes prints as 150 MB.
        computerInfo += "Used Memory:   " + Mathf.Floor(GC.GetTotalMemory(true)/(1024.0f*1024.0f)) + " MB\r\n";
        computerInfo += "System Memory: " + SystemInfo.systemMemorySize + " MB\r\n";
        computerInfo += "\r\n\r\n\r\n\r\n";
        return computerInfo;
    }

    public string GenerateTreasuresSection()
    {
        string treasureString = string.Empty;
        List<string> ordered = new List<string>();
        foreach(string key in  PlayerAttributes.Instance.player_treasures.Keys)
        {
            string s = key;
            // Amount shows only above 1 and uses only above 0, so a single treasure with no uses
            // is listed by its key alone. Sorting runs on the finished strings.
            if(PlayerAttributes.Instance.player_treasures[key].amount > 1f)
            {
                s += " (Amount: " + PlayerAttributes.Instance.player_treasures[key].amount + ")";
            }
            if(PlayerAttributes.Instance.player_treasures[key].usesRemaining > 0)
            {
                s += " (Uses: " + PlayerAttributes.Instance.player_treasures[key].usesRemaining + ")";
            }
            if(PlayerAttributes.Instance.player_treasures[key].isResearched)
            {
                s += " (Researched)";
            }
            ordered.Add(s);
        }
        ordered.Sort();
        treasureString = "TREASURES\r\n";
        treasureString += "-------------------------------\r\n";
        foreach(string s in ordered)
        {
            treasureString += s + "\r\n";
        }
        treasureString += "\r\n\r\n\r\n\r\n";
        return treasureString;
    }

    public string GenerateErrorLogSection()
    {
        string debugString = "PRIORITY | MESSAGE\r\n";
        debugString += "---------|--------------------------------------\r\n";
        foreach(LogObject log in debugLogs)
        {
            string typeAsString = string.Empty;
            // Assert, Error and Exception all share the Error label. Each type whose flag is off
            // is skipped with continue before any line is built.
            if(log.type == LogType.Assert || log.type == LogType.Error || log.type == LogType.Exception)
            {
                if(appendDebugErrors)
                    typeAsString = "Error";
                else continue;
            }
            else if(log.type == LogType.Warning)
            {
                if(appendDebugWarnings)
                    typeAsString = "Warning";
                else continue;
            }
            else if(log.type == LogType.Log)
            {
                if(appendDebugMessages)
                    typeAsString = "Message";
                else continue;
            }
            List<string> messageLines = new List<string>();
            messageLines.AddRange(log.message.Replace("\r","\r\n").Split(new string[]{"\r\n"},StringSplitOptions.None));
            if(reportStack)
            {
                // The trimmed stack is split like the message, and each line gets a " > " prefix.
                // An empty stack still adds one bare " > " line.
                foreach(string str in log.stack.Trim().Replace("\r","\r\n").Split(new string[]{"\r\n"},StringSplitOptions.None))
                {
                    messageLines.Add(" > " + str);
                }
            }
            for(int i = 0; i < messageLines.Count; i++)
            {
                if(i == 0)
                {
                    // The label is padded to nine characters to match the PRIORITY column; for
                    // example, Error gets four spaces. Later lines of the same entry get nine
                    // blanks instead.
                    debugString += typeAsString + new string(' ', 9 - typeAsString.Length);
                }
                else
                {
                    debugString += "         ";
                }
                debugString += "| " + messageLines[i] + "\r\n";
            }
            debugString += "---------|--------------------------------------\r\n";
        }
        debugString += "\r\n\r\n\r\n\r\n";
        return debugString;
    }

    void OnApplicationQuit()
    {
        if(logOnExit)
        {
            // The screenshot and its Debug.Log run before GenerateReport, so when logs are being
            // collected that message appears in the report written at exit.
            if(makeScreenshotOnLog)
            {
                string filename = "screenshot-" + dateToString(DateTime.Now) + ".png";
                ScreenshotManager.Screenshot(filepath + "/" + "Screenshots" + "/" + filename);
                Debug.Log("Took screenshot at \\" + filename);
            }
            Debug.Log("Quitting game");
            GenerateReport();
        }
    }

    void Update()
    {
        // GetKeyUp fires once on release, so holding the key down writes only one report.
        if(logOnKeyPress && Input.GetKeyUp(logKeyCode))
        {
            if(makeScreenshotOnLog)
            {
                string filename = "screenshot-" + dateToString(DateTime.Now) + ".png";
                ScreenshotManager.Screenshot(filepath + "/" + "Screenshots" + "/" + filename);
                Debug.Log("Took screenshot at \\" + filename);
            }
            GenerateReport();
        }
        if(screenshotOnKeyPress && Input.GetKeyUp(screenshotKeyCode))
        {
            string filename = "screenshot-" + dateToString(DateTime.Now) + ".png";
            ScreenshotManager.Screenshot(filepath + "/" + "Screenshots" + "/" + filename);
            Debug.Log("Took screenshot at \\" + filename);
        }
        // A name is added only when it differs from the last entry. Staying on one event adds
        // nothing, while the sequence A, B, A adds three entries.
        if(eventsLog.Count == 0 || eventsLog[eventsLog.Count - 1] != EventChanger.Instance.event_prefab_name_cache)
        {
            eventsLog.Add(EventChanger.Instance.event_prefab_name_cache);
            // The oldest names drop off the front; with eventNamesToLog at 20, the list keeps the
            // latest 20.
            while(eventsLog.Count > Mathf.Max(1, eventNamesToLog))
                eventsLog.RemoveAt(0);
        }
    }
}
