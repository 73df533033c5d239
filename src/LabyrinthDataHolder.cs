/*
 * Holds the labyrinth definitions in a static Instance and loads them through XMLParser on Awake.
 * Editor context-menu commands write the array back or reload it. Each LabyrinthData holds one
 * labyrinth's rooms, steps per day, encounter tuning, transition and effect names, base text, and
 * music, ambience and FMOD parameter names.
 */
using System.Collections.Generic;
using System.Xml.Schema;

using UnityEngine;
using System;

public class LabyrinthDataHolder : MonoBehaviour
{
    public static LabyrinthDataHolder Instance;

    public LabyrinthData[] labyrinths;
    public DateTime lastWriteTime = DateTime.MinValue;

    public void Awake()
    {
        // Instance ends up pointing at whichever holder ran Awake last.
        Instance = this;
        labyrinths = XMLParser.GetLabyrinthData(false);
    }

    [ContextMenu("ExportData")]
    public void ExportData()
    {
        // Writes the current in-memory array, so edits made to the serialized fields since loading
        // are included.
        XMLParser.SaveLabyrinthData(labyrinths);     
    }

    public void ImportData()
    {
        labyrinths = XMLParser.GetLabyrinthData(false);
    }

    /// <summary>
    /// The "ImportData" menu entry runs this method, not ImportData, and passes true where Awake
    /// and ImportData pass false.
    /// </summary>
    [ContextMenu("ImportData")]
    public void ImportInEditor()
    {
        labyrinths = XMLParser.GetLabyrinthData(true);
    }

    /// <summary>
    /// Serializable so Unity can store and show these fields as elements of the labyrinths array.
    /// </summary>
    [System.Serializable]
    public class LabyrinthData
    {
        // Room List
        public string name;
        public List<LabyrinthRoom> rooms;

        public int steps_in_day;
        public string defaultRoom;
        public string labyrinthRoomPrefix;
        
        [Header("Combat and Encounter Settings")]
        public string combatBkgName;
        public string combatNamePrefix;
        public float baseEncounterRate;
        public float encounterIncreaseRate;
        public int maxEncounterLevel;
        public AnimationCurve encounterFXIntensity;
        public LabyrinthManager.EncounterTable[] encounterTables;

        [Header("Transition and Load Information")]
        public string newDay;
        public string newDayText;
        public string bgpath;
        public string effectRoot;
        public string fleeLocation;
        public string regularTransition;
        public string combatTransition;
        
        [TextArea]
        public string[] baseText;
        
        [Header("Music Name")]
        public string musicName;
        public string musicEffectName;

        [Header("Base Ambience Name")]
        public string baseAmbName;
        public string baseAmbEffectName;

        [Header("Move Name")]
        public string moveName;
        public string moveEffectName;

        [Header("FMOD Traversal Parameter Name")]
        public string fName;
        public string muteAmbName;
        public string muteMusName;
    }
}
