/*
 * Spends a point pool on raising element stats held in PlayerAttributes. Start sets FIRE, AIR,
 * WATER and EARTH to 10 and loads the pool from TEMP_ATTRIBUTE_POINTS. The add and remove methods
 * read the RAW_ prefixed value and write back under the plain stat name.
 */
using UnityEngine;

public class StatDistributer : MonoBehaviour
{
    public int total_points = 120;
    public int addAmount = 1;

    // Start is called before the first frame update
    void Start()
    {
        PlayerAttributes.Instance.SetAttribute("FIRE", 10);
        PlayerAttributes.Instance.SetAttribute("AIR", 10);
        PlayerAttributes.Instance.SetAttribute("WATER", 10);
        PlayerAttributes.Instance.SetAttribute("EARTH", 10);

        total_points = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute("TEMP_ATTRIBUTE_POINTS"));
    }

    public void AddStat(string stat){
        float raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);
        // Each step costs a tenth of the current raw value, floored, so at 25 a step costs 2.
        int points_use = Mathf.FloorToInt(raw_stat / 10);
        total_points -= points_use;
        // If the pool can't cover the charge, the charge is undone and the stat is left unchanged.
        if (total_points < 0){
            total_points += points_use;
            return;
        }

        PlayerAttributes.Instance.SetAttribute(stat, raw_stat + addAmount);
    }

    public void RemoveStat(string stat){
        float raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);

        // Raw values are never pushed below 10 from here.
        if (raw_stat - addAmount < 10){
            return;
        }
        
        PlayerAttributes.Instance.SetAttribute(stat, raw_stat - addAmount);
        raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);
        // The refund is a floored tenth of the raw value read back after the write, so it is
        // priced on the new value, while adding is priced on the old one.
        int points_use = Mathf.FloorToInt(raw_stat / 10);
        total_points += points_use;
    }

    public void AddStat(string stat, int amount){
        float raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);
        int points_use = Mathf.FloorToInt(raw_stat / 10);
        total_points -= points_use;
        if (total_points < 0){
            total_points += points_use;
            return;
        }

        PlayerAttributes.Instance.SetAttribute(stat, raw_stat + amount);
    }

    public void RemoveStat(string stat, int amount){
        float raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);

        if (raw_stat - amount < 10){
            return;
        }
        
        PlayerAttributes.Instance.SetAttribute(stat, raw_stat - amount);
        raw_stat = PlayerAttributes.Instance.GetAttribute("RAW_" + stat);
        int points_use = Mathf.FloorToInt(raw_stat / 10);
        total_points += points_use;
    }
}
