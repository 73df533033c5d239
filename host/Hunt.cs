// The hunt's screens, as their prefab files would hold them: stalking (`HuntingBase`) with its
// turn timer and the prey's attention, and the effects the hunt starts.
using TMPro;
using UnityEngine;

public static class HuntScreens
{
    public static void Register()
    {
        EngineHost.RegisterPrefab("HuntingBase", BuildHuntingBase);
        EngineHost.RegisterPrefab("Effects/PreyDeleter", () => {
            GameObject go = Scene.Make("PreyDeleter");
            go.AddComponent<PreyDelete>().onStart = true;
            return go;
        });
    }

    static EventDestination Destination(string id, string transition, params EventOptionStatInfluence[] influences)
    {
        EventDestination d = new EventDestination();
        d.destination_ID = id;
        d.transition_type = transition;
        d.influences = influences;
        return d;
    }

    static EventOptionStatInfluence Add(string stat, float value)
    {
        return new EventOptionStatInfluence(stat, value, EventOptionStatInfluence.InfluenceType.Add);
    }

    static EventOptionStatInfluence Set(string stat, float value)
    {
        return new EventOptionStatInfluence(stat, value, EventOptionStatInfluence.InfluenceType.Set);
    }

    static EventOption Option(string text, params EventDestination[] destinations)
    {
        EventOption option = new EventOption();
        option.option_text = text;
        option.option_destinations = destinations;
        return option;
    }

    /// <summary>Watching: the generator sets the alertness change (0) and the mastery stat (1).</summary>
    static EventOption Watch(string text, string here)
    {
        return Option(text, Destination(here, "", Add("PREY_ALERTNESS", 0f), Add("MASTERY", 1f), Add("TEMP_HUNT_COVER", 1f)));
    }

    /// <summary>Giving up: the generator points it at HUNT_FAIL_LOCATION; the prey is let go.</summary>
    static EventOption GiveUp()
    {
        EventDestination leave = Destination("DayTransition", "fade");
        FXEffect deleter = new FXEffect();
        deleter.effect_name = "PreyDeleter";
        leave.effects_to_apply = new[] { deleter };
        return Option("Give up the hunt.", leave);
    }

    /// <summary>Clicking the prey shows or hides its gems through these key options.</summary>
    static EventOption[] GemOptions()
    {
        return new[] {
            Option("[HUNT_PREY_GEMS_SHOW]", Destination("", "", Set("TEMP_PREY_GEMS_SHOWN", 1f))),
            Option("[HUNT_PREY_GEMS_HIDE]", Destination("", "", Set("TEMP_PREY_GEMS_SHOWN", 0f)))
        };
    }

    /// <summary>
    /// A distance's template as StalkingPhaseEventGenerator indexes it: 0 watch, 1 creep closer (a WATER
    /// check, then a fallback that alerts the prey), 2 charge, 3 give up, then the gem options.
    /// </summary>
    static EventActor Approach(string here, string closer)
    {
        EventActor actor = new EventActor();
        EventDestination sneak = Destination(closer, "", Add("PREY_DISTANCE", -1f));
        EventOptionStatDependence check = new EventOptionStatDependence();
        check.stat = "WATER";
        // The generator writes only the lower bound (the sneak's difficulty, below 0 from far).
        check.stat_dependence_max = 1000f;
        sneak.stat_check = new[] { check };
        actor.options = new[] {
            Watch("Keep still and watch it.", here),
            Option("Creep closer.", sneak, Destination(closer, "", Add("PREY_ALERTNESS", 1f), Add("PREY_DISTANCE", -1f))),
            Option("Charge at it!", Destination(here, "", Set("PREY_ALERTNESS", 3f))),
            GiveUp(),
            GemOptions()[0], GemOptions()[1]
        };
        return actor;
    }

    /// <summary>Stalking: the generator, the turn timer and the prey's attention on one object.</summary>
    static GameObject BuildHuntingBase()
    {
        GameObject root = Scene.Make("HuntingBase", null, "HuntingUI");
        StalkingPhaseEventGenerator gen = root.AddComponent<StalkingPhaseEventGenerator>();
        gen.far_base = Approach("Far", "Near");
        gen.near_base = Approach("Near", "Immediate");
        gen.immediate_base = new EventActor();
        gen.immediate_base.options = new[] {
            Watch("Hold your breath.", "Immediate"),
            Option("Strike!", Destination("Immediate", "", Set("AMBUSH_ACTIVE", 1f))),
            GiveUp(),
            GemOptions()[0], GemOptions()[1]
        };
        gen.suspColor = Color.white;
        gen.alphaDistCurve = AnimationCurve.Linear(1f, 1f, 3f, 0.3f);
        gen.prey_list = new[] { "Treetail", "Reedhopper", "Stonehide" };
        gen.stalkTransition = "STALK_TRANSITION";
        gen.heartbeatName = gen.heartbeatEffectName = "Heartbeat";

        StalkingTimerElement timer = root.AddComponent<StalkingTimerElement>();
        timer.time_per_turn = 10f;
        timer.base_time = 60f;
        timer.timer = Scene.Text("Timer", root.transform);
        timer.timer.transform.localPosition = new Vector3(7f, 4f, 0f);
        timer.timer.fontSize = 5f;

        StalkingAttentionElement attention = root.AddComponent<StalkingAttentionElement>();
        attention.cycle_time = 6f;
        attention.prey_attention_start = 4f;
        attention.prey_attention_duration = 1.5f;
        attention.attentive_during_duration = true;
        attention.attribute_name = "TEMP_PREY_ATTENTIVE";
        attention.transition_duration = 0.3f;
        attention.spriteIndicator = Scene.Make("Attention", root.transform).AddComponent<SpriteRenderer>();
        return root;
    }
}
