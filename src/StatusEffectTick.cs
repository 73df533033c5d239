/*
 * On start, ticks each listed effect type, then clears each listed type, then destroys its
 * GameObject.
 */
using UnityEngine;

public class StatusEffectTick : MonoBehaviour
{
    public string[] applyTick;
    public string[] clearTick;
    
	void Start ()
    {
        foreach(string s in applyTick)
        {
            PlayerAttributes.Instance.statusEffects.ApplyEffectsOnTick(s);
        }
        foreach(string s in clearTick)
        {
            PlayerAttributes.Instance.statusEffects.RemoveEffectsWithTick(s);
        }
        Destroy(gameObject);
	}
}
