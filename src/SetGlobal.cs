/*
 * Writes each configured stat value into the global attributes once at start, then removes itself.
 */
using UnityEngine;

public class SetGlobal : MonoBehaviour 
{
    public EventOptionStatInfluence[] globalInfluence;

    void Start()
    {
        for(int i = 0; i < globalInfluence.Length; i ++)
        {
            // Entries whose influencer begins with a comma are left unset.
            if(globalInfluence[i].stat_influencer.StartsWith(",") == true)
            {
                continue;
            }
            GlobalAttributes.Instance.SetAttribute(globalInfluence[i].stat, globalInfluence[i].stat_influence);
        }

        Destroy(this);
    }

    void Update()
    {

    }
}
