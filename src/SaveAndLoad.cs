/*
 * Persists game progress to binary files under Unity's persistent data folder and restores it into
 * the game's singleton managers. LoadGame must run first: it reads one save file into the shared
 * currentSave and currentSavePath, and falls back to a blank SaveFile whenever the file is
 * missing, unreadable or of an older layout. SaveGame snapshots the managers into a SavedGame,
 * stores it under one or more state names in currentSave and rewrites the whole file, while
 * LoadGameState pushes a named snapshot back into the managers. Global attributes and user
 * settings live in two separate files with their own load and save pairs, and every read goes
 * through SaveFileBinder, which rejects types outside a fixed set.
 */
using System;
using System.IO;
using UnityEngine;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Generic;

public static class SaveAndLoad
{

    /// <summary>
    /// Each path is appended directly to Application.persistentDataPath, so each begins with a
    /// slash.
    /// </summary>
    public const string DEFAULT_SAVE_PATH = "/savedGame.gt";
    public const string DEFAULT_GLOBAL_PATH = "/globalSave.gt";
    public const string DEFAULT_SETTINGS_PATH = "/usr.gt";
    /// <summary>
    /// Key under which a state is stored and looked up when no name is given.
    /// </summary>
    public const string DEFAULT_STATE_ID = "CURRENT_STATE";
    /// <summary>
    /// Written into the metadata on every save and into new blank save files.
    /// </summary>
    public const string VERSION_ID = "2.0";

    /// <summary>
    /// Time.time of the latest save or state load; it stays 0 until one happens, so
    /// TimeSinceLastSave then returns the time since the game started.
    /// </summary>
    public static float timeOfLastSave;

    /// <summary>
    /// Set only by LoadGame and DeleteSave, and always kept with a leading slash so it can be
    /// appended to the data folder path.
    /// </summary>
    public static string currentSavePath;
    /// <summary>
    /// The in-memory save that SaveGame, LoadGameState and DeleteSaveState read and modify; null
    /// until LoadGame runs.
    /// </summary>
    public static SaveFile currentSave;

    /// <summary>
    /// Makes the given file the current save. Every path through it leaves currentSave non-null and
    /// currentSavePath set, so later saves go to that file even when it did not exist yet.
    /// </summary>
    public static void LoadGame(string saveFilePath = DEFAULT_SAVE_PATH, bool loadState = false, string stateName = DEFAULT_STATE_ID)
    {

        CheckForSavesFolder();

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = null;

        // A name such as savedGame2.gt becomes /savedGame2.gt, so the concatenation below forms a
        // path inside the data folder.
        if (saveFilePath[0] != '/')
        {
            saveFilePath = "/" + saveFilePath;
        }

        // With no file, file stays null and the final else below creates a blank save for this
        // path.
        if (File.Exists(Application.persistentDataPath + saveFilePath))
        {
            file = File.Open(Application.persistentDataPath + saveFilePath, FileMode.Open);
        }

        if (file != null)
        {
            object loaded = null;
            try
            {
                // The binder makes Deserialize throw on any type outside its allowed set, and the
                // catch then turns the result into a blank save.
                bf.Binder = new SaveFileBinder();
                loaded = bf.Deserialize(file);
            }
            catch
            {
                /// if this is a new version, or holds a type no save is made of, just load a blank file
                loaded = new object();
            }
            file.Close();

            // This is an exact type match, so the plain object produced by the catch falls through
            // to the last else.
            if (loaded.GetType() == typeof(SaveFile))
            {
                currentSave = (SaveFile)loaded;
                currentSavePath = saveFilePath;
            }
#pragma warning disable 618
            else if (loaded.GetType() == typeof(SavedGame))
            {
                //A first version save is replaced with an empty save file in the new format
                currentSave = new SaveFile(new SaveMeta(), new Dictionary<string, SavedGame>());
                currentSavePath = saveFilePath;
            }
#pragma warning restore 618
            else
            {
                // Reached for an unreadable file or any other deserialized type; the file on disk
                // stays as it is until the next save overwrites it.
                currentSave = new SaveFile(new SaveMeta(), new Dictionary<string, SavedGame>());
                currentSave.metaData.versionID = VERSION_ID;
                currentSavePath = saveFilePath;
            }
        }
        else
        {
            currentSave = new SaveFile(new SaveMeta(), new Dictionary<string, SavedGame>());
            currentSave.metaData.versionID = VERSION_ID;
            currentSavePath = saveFilePath;
        }

        // The state is applied only after currentSave is in place, since LoadGameState reads from
        // it.
        if (loadState)
        {
            LoadGameState(stateName);
        }

    }

    /// <summary>
    /// Pushes the named snapshot into the player, effect, treasure, population and event managers,
    /// and needs LoadGame first. The stored collections are assigned as they are, so the managers
    /// hold the very objects kept in currentSave rather than copies.
    /// </summary>
    public static void LoadGameState(string stateName = DEFAULT_STATE_ID)
    {
        if(currentSave == null || currentSavePath == string.Empty)
        {
            Debug.LogWarning("Cannot load a game state without a save file loaded. Please use LoadGame first.");
            return;
        }

        SavedGame state;

        // A missing name makes the indexer throw KeyNotFoundException; the catch logs every stored
        // name and returns before anything is changed.
        try
        {
            state = currentSave.gameStates[stateName];
        } catch
        {
            Debug.Log("Failed to load game state: " + stateName);
            Debug.Log("Game states are as follows: ");
            foreach(string key in currentSave.gameStates.Keys)
            {
                Debug.Log(key);
            }
            return;
        }

        PlayerAttributes.Instance.temporary_attributes = state.playertempattr;
        PlayerAttributes.Instance.attributes = state.playerattr;

        PlayerTemporaryEffectsManager.Instance.attribute_effects = state.tempAttributeEffects;

        PlayerAttributes.Instance.player_treasures = state.treasures;

        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().effects = state.playerStatusEffects;
        // Called after the effects list is replaced, so it works on the loaded entries.
        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().AddAllStatusEffectFX();

        // A snapshot without population data leaves the manager's current population in place.
        if (state.populationInfo != null)
        {
            PreyEnvironmentManager.Instance.MapPopulation = state.populationInfo;
        }

        // Called only once the loaded attributes and population are in place.
        PreyMasteryManager.Instance.CacheInitialValues();

        // The scene change comes last, once every manager holds the loaded data; it carries the
        // saved text position, messages, effects and background.
        EventChanger.Instance.LoadNewEvent(state.lastLocation, "fade", state.start_break, state.messageManager, state.effectState, state.currentBackground);
        // Loading a state counts as a save for TimeSinceLastSave.
        timeOfLastSave = Time.time;
    }

    /// <summary>
    /// Stores one snapshot under every name in stateNames and rewrites the save file. The same
    /// SavedGame object is shared by all those keys, so {"CURRENT_STATE", "AUTO"} gives two entries
    /// pointing at one snapshot. An empty array still rewrites the file with fresh metadata.
    /// </summary>
    public static void SaveGame(string sceneName, string[] stateNames, bool saveMessageState = true, bool saveEffectState = true)
    {
        if (currentSave == null || currentSavePath == string.Empty)
        {
            Debug.LogWarning("Cannot save a game without having a game loaded first. Please call LoadGame before saving");
            return;
        }

        // With the flag off an empty list is stored, so loading this state restores no messages;
        // the effect flag below works the same way.
        List<MessageManager.MessageState> new_state = saveMessageState ? MessageManager.Instance.ExportMessageState() : new List<MessageManager.MessageState>();
        List<FXEffect> new_effects = saveEffectState ? FXManager.Instance.ExportState() : new List<FXEffect>();
        // The SavedGame constructor copies each collection, so later changes in the live managers
        // do not alter this snapshot.
        SavedGame state = new SavedGame(PlayerAttributes.Instance.attributes, PlayerAttributes.Instance.temporary_attributes, PlayerAttributes.Instance.player_treasures, PlayerTemporaryEffectsManager.Instance.attribute_effects, PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().effects, sceneName, PreyEnvironmentManager.Instance.MapPopulation, new_state, EventChanger.Instance.GetCurrentBackground(), new_effects, EventChanger.Instance.GetTextBreakStartNum());

        BinaryFormatter bf = new BinaryFormatter();
        // File.Create empties the existing file; the whole SaveFile, with every other stored
        // state, is written back below.
        FileStream file = File.Create(Application.persistentDataPath + currentSavePath);

        foreach (string name in stateNames)
        {
            // A name repeated in stateNames just overwrites the same entry again.
            if (currentSave.gameStates.ContainsKey(name))
            {
                currentSave.gameStates[name] = state;
            }
            else
            {
                currentSave.gameStates.Add(name, state);
            }
        }

        currentSave.metaData.versionID = VERSION_ID;
        // Local clock time of this save.
        currentSave.metaData.currentTime = DateTime.Now;
        // The creation version is filled in only when it is exactly an empty string.
        if (currentSave.metaData.createdVersionID == string.Empty)
        {
            currentSave.metaData.createdVersionID = VERSION_ID;
        }

        // The complete dictionary is written, not just the new state.
        bf.Serialize(file, currentSave);
        file.Close();

        timeOfLastSave = Time.time;
    }

    /// <summary>
    /// Single-name form of the overload above, with the same snapshot, metadata and file rewrite
    /// steps.
    /// </summary>
    public static void SaveGame(string sceneName, string stateName = DEFAULT_STATE_ID, bool saveMessageState = true, bool saveEffectState = true)
    {
        if (currentSave == null || currentSavePath == string.Empty)
        {
            Debug.LogWarning("Cannot save a game without having a game loaded first. Please call LoadGame before saving");
            return;
        }

        List<MessageManager.MessageState> new_state = saveMessageState ? MessageManager.Instance.ExportMessageState() : new List<MessageManager.MessageState>();
        List<FXEffect> new_effects = saveEffectState ? FXManager.Instance.ExportState() : new List<FXEffect>();
        SavedGame state = new SavedGame(PlayerAttributes.Instance.attributes, PlayerAttributes.Instance.temporary_attributes, PlayerAttributes.Instance.player_treasures, PlayerTemporaryEffectsManager.Instance.attribute_effects, PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().effects, sceneName, PreyEnvironmentManager.Instance.MapPopulation, new_state,  EventChanger.Instance.GetCurrentBackground(), new_effects, EventChanger.Instance.GetTextBreakStartNum());

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + currentSavePath);

        if (currentSave.gameStates.ContainsKey(stateName))
        {
            currentSave.gameStates[stateName] = state;
        }
        else
        {
            currentSave.gameStates.Add(stateName, state);
        }

        currentSave.metaData.versionID = VERSION_ID;
        currentSave.metaData.currentTime = DateTime.Now;
        if(currentSave.metaData.createdVersionID == string.Empty)
        {
            currentSave.metaData.createdVersionID = VERSION_ID;
        }

        bf.Serialize(file, currentSave);
        file.Close();

        timeOfLastSave = Time.time;
    }

    /// <summary>
    /// Answers from the in-memory save only, not from the file on disk.
    /// </summary>
    public static bool HasSaveState(string stateName = DEFAULT_STATE_ID)
    {
        return currentSave.gameStates.ContainsKey(stateName);
    }

    /// <summary>
    /// Removes the current file and resets to a blank save on the default path, so a following
    /// SaveGame writes /savedGame.gt. File.Delete raises no error when the file is absent.
    /// </summary>
    public static void DeleteSave()
    {
        File.Delete(Application.persistentDataPath + currentSavePath);
        currentSave = new SaveFile(new SaveMeta(), new Dictionary<string, SavedGame>());
        currentSavePath = DEFAULT_SAVE_PATH;
    }

    /// <summary>
    /// Removing a name that is not stored changes nothing in the dictionary, but the file is still
    /// rewritten.
    /// </summary>
    public static void DeleteSaveState(string stateName = DEFAULT_STATE_ID)
    {
        if(currentSave == null || currentSavePath == string.Empty)
        {
            Debug.LogWarning("Cannot delete save state from a file that doesn't exist");
            return;
        }

        currentSave.gameStates.Remove(stateName);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + currentSavePath);

        bf.Serialize(file, currentSave);
        file.Close();
    }

    /// <summary>
    /// Restores global attributes from their own file; when the file is absent, GlobalAttributes
    /// keeps its current values. A type rejected by the binder throws out of this method, since
    /// nothing here catches it.
    /// </summary>
    public static void GlobalDataLoad()
    {
        CheckForSavesFolder();

        if (File.Exists(Application.persistentDataPath + DEFAULT_GLOBAL_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveFileBinder();
            FileStream file = File.Open(Application.persistentDataPath + DEFAULT_GLOBAL_PATH, FileMode.Open);
            GlobalData global_data = (GlobalData)bf.Deserialize(file);
            file.Close();

            GlobalAttributes.Instance.attributes = global_data.globalAttributes;
        }
    }

    /// <summary>
    /// Wraps the live attribute table without copying it and overwrites the global file.
    /// </summary>
    public static void GlobalDataSave()
    {
        GlobalData global_data = new GlobalData(GlobalAttributes.Instance.attributes);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + DEFAULT_GLOBAL_PATH);
        bf.Serialize(file, global_data);
        file.Close();
    }

    /// <summary>
    /// Unlike the global load, a missing file resets the preferences to an empty table.
    /// </summary>
    public static void UserSettingsLoad() {

        CheckForSavesFolder();

        if (File.Exists(Application.persistentDataPath + DEFAULT_SETTINGS_PATH))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveFileBinder();
            FileStream file = File.Open(Application.persistentDataPath + DEFAULT_SETTINGS_PATH, FileMode.Open);
            UserSettings userSettings = (UserSettings)bf.Deserialize(file);
            file.Close();

            SettingsManager.Instance.userprefs = userSettings.userSettings;
        } else {
            SettingsManager.Instance.userprefs = new System.Collections.Hashtable();
        }
    }

    /// <summary>
    /// Overwrites the settings file with the live preferences table.
    /// </summary>
    public static void UserSettingsSave(){

        UserSettings user_settings = new UserSettings(SettingsManager.Instance.userprefs);

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + DEFAULT_SETTINGS_PATH);
        bf.Serialize(file, user_settings);
        file.Close();
    }

    /// <summary>
    /// Called before each load so the data folder exists.
    /// </summary>
    private static void CheckForSavesFolder()
    {
        if (!Directory.Exists(Application.persistentDataPath))
        {
            Directory.CreateDirectory(Application.persistentDataPath);
        }
    }

    /// <summary>
    /// Seconds of game time since the last save or state load; a save at 120 read at 150 gives 30.
    /// </summary>
    public static float TimeSinceLastSave()
    {
        return Time.time - timeOfLastSave;
    }

    /// <summary>
    /// Only resolves types that a save file is made of.
    /// </summary>
    private sealed class SaveFileBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the type name the stream records and throws SerializationException when it
        /// cannot be found or is not allowed, which ends the Deserialize call.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type t = Type.GetType(typeName + ", " + assemblyName);
            if (t == null || !IsAllowedType(t))
            {
                throw new SerializationException("Unexpected type in save file: " + typeName);
            }
            return t;
        }

        /// <summary>
        /// Checks a type recursively. For Dictionary&lt;string, SavedGame&gt;, string passes as a
        /// built-in, SavedGame passes as a type of this assembly, and then the open
        /// Dictionary&lt;,&gt; passes the collection check.
        /// </summary>
        private static bool IsAllowedType(Type t)
        {
            // An array is judged by its element type, so SavedGame[] passes and object[] fails.
            if (t.IsArray)
            {
                return IsAllowedType(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                foreach (Type arg in t.GetGenericArguments())
                {
                    if (!IsAllowedType(arg))
                    {
                        return false;
                    }
                }
                // Once every argument passes, only the open definition is compared below, because
                // List<> and Dictionary<,> appear there in open form.
                t = t.GetGenericTypeDefinition();
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(decimal))
            {
                return true;
            }
            // Any type declared in the same assembly as SaveFile is accepted.
            if (t.Assembly == typeof(SaveFile).Assembly)
            {
                return true;
            }
            // The comparer names cover the equality comparer objects that a serialized Dictionary
            // carries along with its entries.
            return t == typeof(Hashtable) || t == typeof(List<>) || t == typeof(Dictionary<,>) || t == typeof(KeyValuePair<,>)
                || (t.Namespace == "System.Collections.Generic" && t.Name.EndsWith("EqualityComparer`1"));
        }
    }

}


/// <summary>
/// This is one complete save log. I made it separate so I could do versions and avoid a lot of issues, since it is now a nested dictionary structure
/// </summary>
[Serializable]
public class SaveFile
{
    /// <summary>
    /// Updated with version and time on every save.
    /// </summary>
    public SaveMeta metaData;

    //This is the heavy-weight dictionary that needs to be really simple
    public Dictionary<string, SavedGame> gameStates;

    //Constructor
    public SaveFile(SaveMeta meta, Dictionary<string, SavedGame> gameStates)
    {
        // Both arguments are stored as given, not copied.
        this.metaData = meta;
        this.gameStates = gameStates;
    }
}

/// <summary>
/// This provides quick and dirty access to some information about the save file, to be used during preview situations
/// </summary>
[Serializable]
public class SaveMeta
{
    public string name;
    public string versionID;
    public DateTime currentTime;
    public string createdVersionID;
    public DateTime  creationTime;
}

/// <summary>
/// One snapshot of player and world state, stored under a name in SaveFile.gameStates.
/// </summary>
[Serializable]
public class SavedGame
{

    public Hashtable playerattr;
    public Hashtable playertempattr;
    public List<TemporaryAttributeEffect> tempAttributeEffects;
    public List<StatusEffectsManager.ActiveEffect> playerStatusEffects;
    public Dictionary<string, TreasureManager.LocalTreasureData> treasures;
    public List<PreyEnvironmentManager.MapPreyInfo> populationInfo;
    public List<MessageManager.MessageState> messageManager;
    public List<FXEffect> effectState;

    public string lastLocation;
    public string currentBackground;
    public int start_break;

    /// <summary>
    /// Defaults for a fresh game: empty collections, no background and MainMenu as the scene to
    /// return to.
    /// </summary>
    public SavedGame()
    {
        playerattr = new Hashtable();
        playertempattr = new Hashtable();
        tempAttributeEffects = new List<TemporaryAttributeEffect>();
        playerStatusEffects = new List<StatusEffectsManager.ActiveEffect>();
        lastLocation = "MainMenu";
        currentBackground = string.Empty;
        treasures = new Dictionary<string, TreasureManager.LocalTreasureData>();
        populationInfo = new List<PreyEnvironmentManager.MapPreyInfo>();
        messageManager = new List<MessageManager.MessageState>();
        effectState = new List<FXEffect>();
        start_break = 0;
    }

    /// <summary>
    /// Each collection argument is copied into a new one of the same type. The copies are shallow,
    /// so the entries inside them are still shared with the caller.
    /// </summary>
    public SavedGame(Hashtable playerAttributes, Hashtable tempAttributes, Dictionary<string, TreasureManager.LocalTreasureData> treasureData, List<TemporaryAttributeEffect> tempEffects, List<StatusEffectsManager.ActiveEffect> statusEffects, string lastScene, List<PreyEnvironmentManager.MapPreyInfo> mpi, List<MessageManager.MessageState> mm_state, string bkg, List<FXEffect> fx_state, int start_break)
    {
        playerattr = new Hashtable(playerAttributes);
        playertempattr = new Hashtable(tempAttributes);
        tempAttributeEffects = new List<TemporaryAttributeEffect>(tempEffects);
        lastLocation = lastScene;
        treasures = new Dictionary<string, TreasureManager.LocalTreasureData>(treasureData);
        playerStatusEffects = new List<StatusEffectsManager.ActiveEffect>(statusEffects);
        populationInfo = new List<PreyEnvironmentManager.MapPreyInfo>(mpi);
        messageManager = new List<MessageManager.MessageState>(mm_state);
        currentBackground = bkg;
        effectState = new List<FXEffect>(fx_state);
        this.start_break = start_break;
    }

}

/// <summary>
/// File layout for attributes kept apart from any single save.
/// </summary>
[Serializable]
public class GlobalData
{

    public Hashtable globalAttributes;

    /// <summary>
    /// Keeps the table reference as given.
    /// </summary>
    public GlobalData( Hashtable a )
    {
        globalAttributes = a;
    }

}

/// <summary>
/// File layout for the user preference table.
/// </summary>
[Serializable]
public class UserSettings
{

    public Hashtable userSettings;

    public UserSettings( Hashtable a )
    {
        userSettings = a;
    }

}
