using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A buff that lasts until a given turn number, applied through the attribute's "_BUFF"
/// counterpart.
/// </summary>
[System.Serializable]
public struct TemporaryAttributeEffect
{
    public string attribute_name; // Name of the attribute that will have the effect, such as "STRENGTH"
    public float effect_amount; // Amount the value will change (can be negative)
    public int effect_end_turn; // The turn value that the effect will be removed afterwards

    public TemporaryAttributeEffect(string name, float amount, int turn_duration)
    {
        attribute_name = name;
        effect_amount = amount;
        // The end turn is absolute: at TURN 5 with a duration of 3, the effect ends when TURN
        // reads 8.
        effect_end_turn = (int)PlayerAttributes.Instance.GetAttribute("TURN") + turn_duration;
    }
}

/// <summary>
/// Owns the list of timed buffs and keeps each "&lt;name&gt;_BUFF" attribute equal to the sum of
/// its live entries.
/// </summary>
public class PlayerTemporaryEffectsManager : MonoBehaviour 
{

    public List<TemporaryAttributeEffect> attribute_effects;
    public static PlayerTemporaryEffectsManager Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Adds to the existing buff total rather than replacing it, so stacked buffs with the same
    /// name accumulate.
    /// </summary>
    public void AddTemporaryEffect(string flag_name, float amount, int turn_duration)
    {
        attribute_effects.Add(new TemporaryAttributeEffect(flag_name, amount, turn_duration));
        PlayerAttributes.Instance.SetAttribute(flag_name + "_BUFF", PlayerAttributes.Instance.GetAttribute(flag_name + "_BUFF") + amount);
    }

    public void UpdateTemporaryEffects() 
    {
        // Go through all attribute effects to check if they should expire
        for(int i = 0; i < attribute_effects.Count; i++)
        {
            // Uses equality, so an effect only expires if this runs while TURN is exactly its end
            // turn; a skipped turn leaves it in place.
            if(attribute_effects[i].effect_end_turn == (int)PlayerAttributes.Instance.GetAttribute("TURN"))
            {
                PlayerAttributes.Instance.SetAttribute(attribute_effects[i].attribute_name + "_BUFF", PlayerAttributes.Instance.GetAttribute(attribute_effects[i].attribute_name + "_BUFF") - attribute_effects[i].effect_amount);
                // Remove deletes the first equal struct, which is interchangeable with index i;
                // i-- keeps the next element from being skipped.
                attribute_effects.Remove(attribute_effects[i]);
                i--;
            }
        }
    }

}
