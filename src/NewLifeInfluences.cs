/*
 * Runs once per life, on the first Start. It gathers stat influences from the player's tarot
 * cards, then from each prey mastery whose global attribute is 1, and applies them all in that
 * order. It then marks the player's treasures as old and the tarot cards as seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewLifeInfluences : MonoBehaviour
{

    // Use this for initialization
    void Start ()
    {
        // When the flag is already 1, the component removes itself without applying anything, so
        // starting the scene again in the same life does not stack the influences.
        if(PlayerAttributes.Instance.GetAttribute("NEW_LIFE_INFLUENCES_SET") == 1)
        {
            Destroy(this);
            return;
        }

        List<EventOptionStatInfluence> all_influences = new List<EventOptionStatInfluence>();

        PlayerAttributes.Instance.SetAttribute("NEW_LIFE_INFLUENCES_SET", 1);
        //Compiles all the influences we want to apply to one list
        List<TarotManager.TarotCard> cards = TarotManager.Instance.GetAllPlayerCards(false);
        foreach(TarotManager.TarotCard c in cards)
        {
            foreach(EventOptionStatInfluence influence in c.statEffects)
            {
                all_influences.Add(influence);
            }
        }

        foreach (PreyMasteryManager.mastery m in PreyMasteryManager.Instance.masteries)
        {
            if(GlobalAttributes.Instance.GetAttribute(m.mastery_to_check + "_MASTERY") == 1)
            {
                EventOptionStatInfluence new_influence = new EventOptionStatInfluence();
                // For each earned mastery, a Set influence of 100 on the stat of the same name is
                // queued ahead of that mastery's own influences.
                new_influence.stat = m.mastery_to_check + "_MASTERY";
                new_influence.stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
                new_influence.stat_influence = 100;
                all_influences.Add(new_influence);
                foreach(EventOptionStatInfluence influence in m.influences)
                {
                    all_influences.Add(influence);
                }
            }
        }

        foreach (EventOptionStatInfluence influence in all_influences)
        {
            influence.ApplyInfluence();
            
        }

        TreasureManager.Instance.SaveAllPlayerTreasuresAsOld();
        TarotManager.Instance.SetTarotCardsSeen();
    }

}
