/*
 * Holds the data for one text event: a title, a body, an image prefab name, its options, and the
 * FX effects and stat influences used on continue. The parameterless constructor starts every
 * array empty, which the Add methods rely on when they read Length. The copy constructor builds
 * new arrays whose entries come from each element type's own copy constructor. The three Add
 * methods each grow one array by a single slot, copying the old entries across and putting the new
 * item last.
 */
using UnityEngine;
using System;

[System.Serializable]
public class EventActor
{
    [Header("IF Event")]
    public string event_title;

    public string image_prefab_name;

    [TextArea(2,8)]
    public string event_body;

    public EventOption [] options;

    public FXEffect[] effects_on_continue;

    public EventOptionStatInfluence [] stat_influence_on_continue;

    public float drawer_delay;
    public bool showContinueButton = true;

    public EventActor()
    {
        // Arrays start empty rather than null so AddOption, AddEffectOnContinue, AddStatOnContinue
        // and the copy constructor can read Length directly.
        options = new EventOption[0];
        effects_on_continue = new FXEffect[0];
        stat_influence_on_continue = new EventOptionStatInfluence[0];
        event_body = string.Empty;
        image_prefab_name = string.Empty;
    }

    public EventActor(EventActor e)
    {
        // Each array is rebuilt at the source's length and filled through the element's copy
        // constructor, so this actor never holds e's arrays. A null e, or a null array on e,
        // throws NullReferenceException here.
        options = new EventOption[e.options.Length];
        for(int i = 0; i < e.options.Length; i++)
        {
            options[i] = new EventOption(e.options[i]);
        }

        effects_on_continue = new FXEffect[e.effects_on_continue.Length];
        for(int i = 0; i < e.effects_on_continue.Length; i++)
        {
            effects_on_continue[i] = new FXEffect(e.effects_on_continue[i]);
        }

        stat_influence_on_continue = new EventOptionStatInfluence[e.stat_influence_on_continue.Length];
        for(int i = 0; i < e.stat_influence_on_continue.Length; i++)
        {
            stat_influence_on_continue[i] = new EventOptionStatInfluence(e.stat_influence_on_continue[i]);
        }

        event_body = e.event_body;
        image_prefab_name = e.image_prefab_name;
        drawer_delay = e.drawer_delay;
        event_title = e.event_title;
        showContinueButton = e.showContinueButton;
    }

    /// <summary>
    /// Grows options by one on each call: with 2 options, a length-3 array is made, entries 0 and 1
    /// are copied over and e goes to index 2.
    /// </summary>
    public void AddOption(EventOption e)
    {
        if(options.Length == 0)
        {
            options = new EventOption[1];
            options[0] = e;
        }
        else
        {
            int len = options.Length;
            EventOption [] newOpts = new EventOption[len+1];
            for(int i = 0; i < len; i++)
            {
                newOpts[i] = options[i];
            }
            newOpts[len] = e;
            options = newOpts;
        }
    }

    public void AddEffectOnContinue(FXEffect e)
    {
        if(effects_on_continue.Length == 0)
        {
            effects_on_continue = new FXEffect[1];
            effects_on_continue[0] = e;
        }
        else
        {
            int len = effects_on_continue.Length;
            FXEffect[] newEffects = new FXEffect[len+1];
            for(int i = 0; i < len; i++)
            {
                newEffects[i] = effects_on_continue[i];
            }
            newEffects[len] = e;
            effects_on_continue = newEffects;
        }
    }

    public void AddStatOnContinue(EventOptionStatInfluence e)
    {
        if(stat_influence_on_continue.Length == 0)
        {
            stat_influence_on_continue = new EventOptionStatInfluence[1];
            stat_influence_on_continue[0] = e;
        }
        else
        {
            int len = stat_influence_on_continue.Length;
            EventOptionStatInfluence[] newStats = new EventOptionStatInfluence[len+1];
            for(int i = 0; i < len; i++)
            {
                newStats[i] = stat_influence_on_continue[i];
            }
            newStats[len] = e;
            stat_influence_on_continue = newStats;
        }
    }
}
