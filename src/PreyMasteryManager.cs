/*
 * Tracks one mastery stat per prey in PlayerAttributes, under the key
 * "<mastery_to_check>_MASTERY", and loads the mastery list from XMLParser in Awake.
 * CacheInitialValues copies the current levels into lastState. CheckMasteryLevelChanged then
 * compares against those cached values and posts a message when a level crosses 5, 10, 15 or 20.
 * CheckMasteriesCompleted picks the first entry at or above the complete level but still below the
 * played level, applies its influences and marks it played. The remaining methods query or
 * bulk-adjust these stats, and the context-menu commands fill texts, save the data or build XML in
 * the editor.
 */
using UnityEngine;
using TMPro;

public class PreyMasteryManager : MonoBehaviour
{
    [System.Serializable]
    public struct mastery{
        public string mastery_to_check;
        public string prey_name;
        public string event_to_load;
        /// <summary>
        /// Holds the level last seen, stored as an int, so a cached stat of 4.9 becomes 4.
        /// </summary>
        public int lastState;
        public EventOptionStatInfluence[] influences;
        [TextArea]
        public string text;
    }

    /// <summary>
    /// Every "[PREY_NAME]" in this template is replaced with the entry's prey_name when a threshold
    /// is crossed.
    /// </summary>
    public string base_message;

    public mastery[] masteries = null;

    public static PreyMasteryManager Instance = null;

    [TextArea]
    public string output;

    /// <summary>
    /// Only the complete and played levels are read by the methods below; CheckMasteryLevelChanged
    /// compares against literal 5, 10, 15 and 20.
    /// </summary>
    public int mastery_history_level = 5;
    public int mastery_stats_level = 10;
    public int mastery_sequence_level = 15;
    public int mastery_complete_level = 20;
    public int mastery_played_level = 100;

    /// <summary>
    /// The first instance becomes Instance and any later one destroys only this component, yet the
    /// mastery data load below runs in both cases.
    /// </summary>
    void Awake(){
        if(Instance == null){
            Instance = this;
        }else{
            Destroy(this);
        }

        // Get mastery Data
        masteries = XMLParser.GetMasteryData();
    }

    /// <summary>
    /// Call this before CheckMasteryLevelChanged so the first comparison starts from the current
    /// levels rather than whatever lastState held.
    /// </summary>
    public void CacheInitialValues(){
        for(int i  = 0; i < masteries.Length; i++){
            string statMastery = masteries[i].mastery_to_check+"_MASTERY";
            float statLevel = PlayerAttributes.Instance.GetAttribute(statMastery);
            masteries[i].lastState = (int)statLevel;
        }
    }

    // send r.n event if they advance masteery level
    public void CheckMasteryLevelChanged(){
        for(int i  = 0; i < masteries.Length; i++){
            string statMastery = masteries[i].mastery_to_check+"_MASTERY";
            float statLevel = PlayerAttributes.Instance.GetAttribute(statMastery);
            // Only the first matching branch fires, so a jump from 3 to 16 in one check sends a
            // single message; a drop in level matches no branch.
            if(statLevel != masteries[i].lastState){
                if(masteries[i].lastState < 5 && statLevel >= 5){
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(base_message.Replace("[PREY_NAME]", masteries[i].prey_name)), false, false, true);
                }else
                if(masteries[i].lastState < 10 && statLevel >= 10){
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(base_message.Replace("[PREY_NAME]", masteries[i].prey_name)), false, false, true);
                }else
                if(masteries[i].lastState < 15 && statLevel >= 15){
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(base_message.Replace("[PREY_NAME]", masteries[i].prey_name)), false, false, true);
                }else
                if(masteries[i].lastState < 20 && statLevel >= 20){
                    MessageManager.Instance.AddMessage(new MessageManager.MessageType(base_message.Replace("[PREY_NAME]", masteries[i].prey_name)), false, false, true);
                }
            }
            // Updating lastState on every pass means each crossing is reported once.
            masteries[i].lastState = (int)statLevel;
        }
    }

    /// <summary>
    /// Handles at most one mastery per call because of the break, and returns its mastery_to_check,
    /// or an empty string if none qualifies.
    /// </summary>
    public string CheckMasteriesCompleted(){
        string completedMasteryEvent = string.Empty;
        for(int i = 0; i < masteries.Length; i++){
            string statMastery = masteries[i].mastery_to_check+"_MASTERY";
            // DEBUG FLAG
            bool ignore = PlayerAttributes.Instance.GetAttribute("DEBUG_IGNORE_MASTERY_REQUIREMENTS") == 1;
            float masteryStat = PlayerAttributes.Instance.GetAttribute(statMastery);
            if( ignore || masteryStat >=  mastery_complete_level ){
                if(masteryStat < mastery_played_level){
                    completedMasteryEvent = masteries[i].mastery_to_check;
                    // An entry with an empty key is skipped without applying influences, and the
                    // loop moves on to later entries.
                    if(masteries[i].mastery_to_check == string.Empty)
                        continue;
                    Debug.Log(statMastery);
                    foreach(EventOptionStatInfluence influence in masteries[i].influences){
                        influence.ApplyInfluence();
                    }
                    // Example: with complete 20 and played 100, a stat of 23 qualifies and is set
                    // to 100, so on the next call 100 < 100 fails.
                    PlayerAttributes.Instance.SetAttribute(statMastery, mastery_played_level);
                    break;
                }
            }
        }
        return completedMasteryEvent;
    }

    /// <summary>
    /// Returns "NONE_MASTERY" when no entry matches the event name.
    /// </summary>
    public string GetMasteryStatForEvent(string e){
        foreach(mastery m in masteries){
            if(m.mastery_to_check == e)
                return m.mastery_to_check+"_MASTERY";
        }
        return "NONE_MASTERY";
    }

    /// <summary>
    /// Counts entries whose stat has reached the played level, the value CheckMasteriesCompleted
    /// writes.
    /// </summary>
    public int GetTotalMasteriesAchieved(){
        int count = 0;
        foreach(mastery m in masteries){
            if(PlayerAttributes.Instance.GetAttribute(m.mastery_to_check+"_MASTERY") >= mastery_played_level){
                count++;
            }
        }
        return count;
    }

    public string GetMasteryText(string name){
        foreach(mastery m in masteries){
            if(m.mastery_to_check == name){
                return m.text;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Only raises values: with base_level 10, a stat of 7 becomes 10 and a stat of 12 is left as
    /// it is.
    /// </summary>
    public void SetBaseMasteryLevel(int base_level){
        int oldAmt = 0;
        foreach(mastery m in masteries){
            oldAmt = (int)PlayerAttributes.Instance.GetAttribute(m.mastery_to_check+"_MASTERY");
            if(oldAmt < base_level){
                PlayerAttributes.Instance.SetAttribute(m.mastery_to_check+"_MASTERY", base_level);
            }
        }
    }

    /// <summary>
    /// The old value is truncated to an int before the amount is added, so any fraction is lost;
    /// lastState is not touched, so the next level check may report crossings.
    /// </summary>
    public void AddToAllMasteries(int amount){
        int oldAmt = 0;
        foreach(mastery m in masteries){
            oldAmt = (int)PlayerAttributes.Instance.GetAttribute(m.mastery_to_check+"_MASTERY");
            PlayerAttributes.Instance.SetAttribute(m.mastery_to_check+"_MASTERY", oldAmt+amount);
        }
    }

    [ContextMenu("Get Mastery Poems from Resources")]
    public void GetAllMasteryPoems(){
        for(int i = 0;i < masteries.Length; i++){
            // Loads the prefab named through ResourceCalls from each entry's event_to_load and
            // copies its TextData text into the entry.
            GameObject instance = Resources.Load(ResourceCalls.MasteryText(masteries[i].event_to_load)) as GameObject;
            TextData tData = instance.GetComponent<TextData>();
            masteries[i].text = tData.text;
        }
    }

    [ContextMenu("Save Mastery Data")]
    public void SaveMasteryData(){
        // Writes the whole array, including texts filled by the command above, back through
        // XMLParser.
        XMLParser.SaveMasteryData(masteries);
    }

    [ContextMenu("Generate String stuff")]
    public void GenerateString(){
        // Builds one destination block per entry: a dependence on the stat in the range 0 to 10
        // and a set influence with offset 10. The result is stored in output and logged.
        string finalString = string.Empty;
        foreach(mastery m in masteries){
            
            finalString += "<destination>\n";
            finalString += "\t"+"<destination_id> </destination_id>\n";
            finalString += "\t"+"<dependencies>\n";
            finalString += "\t\t"+"<dependence>\n";
            finalString += "\t\t\t"+"<stat>"+m.mastery_to_check+"_MASTERY</stat>\n\t\t\t"+"<min>"+0+"</min>\n\t\t\t"+"<max>"+10+"</max>\n\t\t\t"+"<min_multiplier>"+0+"</min_multiplier>\n\t\t\t"+"<max_multiplier>"+0+"</max_multiplier>\n\t\t\t"+"<min_stat></min_stat>\n\t\t\t"+"<max_stat></max_stat>\n";
            finalString += "\t\t"+"</dependence>\n";
            finalString += "\t"+"</dependencies>\n";
            finalString += "\t"+"<influences>\n";
            finalString += "\t\t"+"<influence>\n";
            finalString += "\t\t\t"+"<stat>"+m.mastery_to_check+"_MASTERY</stat>\n";
            finalString += "\t\t\t"+"<type>set</type>\n";
            finalString += "\t\t\t"+"<offset>"+10+"</offset>\n";
            finalString += "\t\t\t"+"<multiplier>"+0+"</multiplier>\n";
            finalString += "\t\t\t"+"<influencer></influencer>\n";
            finalString += "\t\t"+"</influence>\n";
            finalString += "\t"+"</influences>\n";

            finalString += "</destination>\n";
        }
        output = finalString;
        Debug.Log(finalString);
    }
}
