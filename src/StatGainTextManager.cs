/*
 * Reports gains in a configured set of player attributes as text messages. At Start it caches the
 * current value of each watched attribute and subscribes to the player's attribute change event,
 * whose handler only records which watched names changed. DisplayStatGains later compares every
 * watched attribute against the cache and turns each difference into a message through the stat's
 * level thresholds and descriptors. It queues the messages on MessageManager, starts an effect
 * when any were added, and recaches so the next call measures from that point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatGainTextManager : MonoBehaviour {

    /// <summary>
    /// Names recorded by GetChangedStats since the last display; DisplayStatGains clears it.
    /// </summary>
    public List<string> changedAttributes;
    /// <summary>
    /// Last seen value per watched statName, refreshed by CacheAllAttributes and compared in
    /// DisplayStatGains.
    /// </summary>
    public Hashtable miniPlayerAttributes;

    /// <summary>
    /// Editable entry whose levels and descriptors are read in parallel by ReplaceDescriptor, so
    /// descriptors needs at least as many entries as levels.
    /// </summary>
    [System.Serializable]
    public class WatchStat {
        public string statName;
        public string message;
        public int[] levels;
        public string[] descriptors;

        public WatchStat(string name, string message) {
            this.statName = name;
            this.message = message;
        }

        /// <summary>
        /// Two entries are equal when their statName matches, whatever their message or thresholds;
        /// GetHashCode follows the same rule.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            WatchStat test_obj = obj as WatchStat;
            if (test_obj == null) {
                return false;
            }
            return Equals(test_obj);
        }

        public override int GetHashCode() {
            return statName.GetHashCode();
        }

        public bool Equals(WatchStat other) {
            if (other == null) {
                return false;
            }

            return this.statName == other.statName;
        }
    }

    public List<WatchStat> statsToWatch;

    // Use this for initialization
    void Start () {
        changedAttributes = new List<string>();
        miniPlayerAttributes = new Hashtable();
        // Without a PlayerAttributes instance only this component is destroyed, not its
        // GameObject.
        if (PlayerAttributes.Instance != null) {
            CacheAllAttributes();
            PlayerAttributes.Instance.attributesChangedEvent.AddListener(this.GetChangedStats);
        } else {
            Debug.LogWarning("Cannot find PlayerAttributes, destroying the stat text checker.");
            Destroy(this);
        }
    }


    /// <summary>
    /// Adds or refreshes one cache entry per watched stat, reading the current value from
    /// PlayerAttributes.
    /// </summary>
    public void CacheAllAttributes() {
        foreach(WatchStat stat in statsToWatch) {
            if (miniPlayerAttributes.Contains(stat.statName)) {
                miniPlayerAttributes[stat.statName] = PlayerAttributes.Instance.GetAttribute(stat.statName);
            } else {
                miniPlayerAttributes.Add(stat.statName, PlayerAttributes.Instance.GetAttribute(stat.statName));
            }
        }
    }

    /// <summary>
    /// Receives the names from attributesChangedEvent. For a changed STR it records STR if STR is
    /// watched and RAW_STR if a watch entry carries that prefixed name; each name is stored once.
    /// </summary>
    public void GetChangedStats(string[] stats) {

        string[] changed_stats = stats;

        for (int a = 0; a < changed_stats.Length; a++) {

            /// Check the list if the attribute is being watched
            if (statsToWatch.Find(x => x.statName == changed_stats[a]) != null) {
                /// If the attribute changed is already in the list, then there's no need to log it as it has already been considered for a gain
                if (!changedAttributes.Contains(changed_stats[a])) {
                    changedAttributes.Add(changed_stats[a]);
                }
            }

            /// Check the list if the attribute is being watched
            if (statsToWatch.Find(x => x.statName == "RAW_" + changed_stats[a]) != null) {
                /// If the attribute changed is already in the list, then there's no need to log it as it has already been considered for a gain
                if (!changedAttributes.Contains("RAW_" + changed_stats[a])) {
                    changedAttributes.Add("RAW_" + changed_stats[a]);
                }
            }

        }

    }

    /// <summary>
    /// Picks the descriptor for a gain and puts it into the message. Levels are searched from the
    /// last index down, so with levels {1, 5, 10} a diff of 7 stops at 5 and takes descriptors[1].
    /// </summary>
    public string ReplaceDescriptor(WatchStat original, int diff) {
        string return_descriptor = string.Empty;
        /// Go from the highest threshold to the lowest to find the correct descriptor
        for (int a = original.levels.Length - 1; a >= 0; a--) {
            if (diff >= original.levels[a]) {
                return_descriptor = original.descriptors[a];
                break;
            }
        }

        // When no level is reached, as with a diff of 0 for those levels, or the matched
        // descriptor is empty, the last descriptor is used.
        if (return_descriptor == string.Empty) {
            return_descriptor = original.descriptors[original.descriptors.Length - 1];
        }

        return original.message.Replace("[DESCRIPTOR]", return_descriptor);
    }


    /// <summary>
    /// This method is designed to be called either during an event to show the updated numbers, or at the end of the event to have the gain messages be shown after the last event text is shown.
    /// </summary>
    public void DisplayStatGains(bool checkPlayerAttributes = true, Dictionary<string, int> extraGains = null) {

        // Returning here leaves the cache and changedAttributes as they are, so gains keep adding
        // up until a call made while both objects are active.
        if (!gameObject.activeInHierarchy) {
            return;
        }

        if (MessageManager.Instance == null || !MessageManager.Instance.gameObject.activeInHierarchy) {
            return;
        }

        List<MessageManager.MessageType> messages = new List<MessageManager.MessageType>();

        // Only stats with a RAW_ watch entry are handled. Their cached value is lowered by the
        // extra amount, so a cached 10 with an extra 3 becomes 7, and a current value of 10 then
        // shows a gain of 3.
        if (extraGains != null) {
            foreach (string stat in extraGains.Keys) {
                if (statsToWatch.Find(x => x.statName == "RAW_" + stat) != null) {
                    changedAttributes.Add(stat);
                    if (miniPlayerAttributes.Contains(stat)) {
                        float current_value = (float)miniPlayerAttributes[stat];
                        miniPlayerAttributes[stat] = current_value - extraGains[stat];
                    }
                }
            }
        }

        if (checkPlayerAttributes) {
            /// Update the state of the gains list and a modified player attributes cache
            foreach (WatchStat stat in statsToWatch) {
                string key = stat.statName;

                if ((float)miniPlayerAttributes[key] != PlayerAttributes.Instance.GetAttribute(key)) {
                    /// log the potential message
                    float difference = PlayerAttributes.Instance.GetAttribute(key) - (float)miniPlayerAttributes[key];

                    /// add this potential gain message
                    WatchStat original = statsToWatch.Find(x => x.statName == key);
                    // A nonzero DISABLE_STAT_GAIN_MESSAGES suppresses the message, yet the cache
                    // is still refreshed at the end, so the gain is not shown later either.
                    if (original != null && PlayerAttributes.Instance.GetAttribute("DISABLE_STAT_GAIN_MESSAGES") == 0.0f) {
                        messages.Add(new MessageManager.MessageType(ReplaceDescriptor(original, (int)difference), 0.0f, null, false, null, null, null, null, null));
                    }
                }
            }
        }

        // Cleared whether or not attributes were checked.
        changedAttributes = new List<string>();

        AddMessages(messages);

        /// for potential stat gains that were found, add a waiter to display them all
        if (messages.Count > 0) {
            // Started only when at least one message was queued.
            FXManager.Instance.StartEffect("ShortStatGainWaiter", string.Empty, string.Empty);
        }

        // Recaching last makes the next call measure gains from this moment.
        CacheAllAttributes();
    }

    /// <summary>
    /// Hands the messages to MessageManager one at a time, keeping their order.
    /// </summary>
    public void AddMessages(List<MessageManager.MessageType> messages) {

        for (int a = 0; a < messages.Count; a++) {
            MessageManager.Instance.AddMessage(messages[a], false, false, true);
        }

    }
}
