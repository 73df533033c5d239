/*
 * Holds per-stat minimum and maximum bounds set in the inspector. Awake maps each cap's stat name
 * to its index in caps, and the getters read through that map, returning 0 for a stat with no
 * entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttributeHardCap : MonoBehaviour
{
    public HardCap[] caps;

    public Dictionary<string, int> hardCapDict;

    void Awake(){
        hardCapDict = new Dictionary<string, int>();
        for (int i = 0; i < caps.Length; i += 1) {
            // Add throws on a repeated stat name, so each stat can appear only once in caps.
            hardCapDict.Add(caps[i].stat, i);
        }
    }

    public bool HasHardcap(string stat){
        return hardCapDict.ContainsKey(stat);
    }

    public float GetMax(string stat){
        if (hardCapDict.ContainsKey(stat)) {
            return caps[hardCapDict[stat]].max;
        }

        return 0;
    }

    public float GetMin(string stat) {
        if (hardCapDict.ContainsKey(stat)) {
            return caps[hardCapDict[stat]].min;
        }

        return 0;
    }

    [Serializable]
    public class HardCap {
        public string stat;
        public float max;
        public float min;

    }

}
