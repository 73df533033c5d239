/*
 * Cycles a prey between attentive and inattentive windows, writing attribute_name as 1 or 0 in
 * PlayerAttributes and tinting spriteIndicator red or white. Start first prepends a destination to
 * chosen options of the generator's far, near and immediate bases. It then converts times to
 * fractions of cycle_time if asked and starts CheckAttention. Each CheckAttention run plays one
 * cycle, draws fresh random times if enabled, and then starts a new run. Transition calls
 * SwitchAlertness on the prey at the window's edges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StalkingAttentionElement : MonoBehaviour
{
    [Header("Base Options")]
    public float cycle_time;
    public float prey_attention_start;
    public float prey_attention_duration;

    public bool apply_times_as_percents_of_cycle_time = false;
    
    public bool attentive_during_duration;
    [Header("Randomization Options")]
    
    public bool apply_random_offsets = false;
    public Vector2 start_range;
    public Vector2 duration_range;
    public bool random_cycle_time = false;
    public Vector2 cycle_range;
    [Header("Desired Results")]
    bool fail_on_any_action = false;
    float set_alertness_at;
    [Header("External Use Flags")]
    public bool isAttentive = false;

    public string attribute_name;

    [Header("References")]
    public StalkingPhaseEventGenerator stGens;
    public SpriteRenderer spriteIndicator;

    [Header("Transition Options")]
    public float transition_duration;

    [Header("Exposed Variables")]
    public float current_time_value;
    public float current_start_time;
    public float current_duration;

    // Start is called before the first frame update
    void Start()
    {
        stGens = GetComponent<StalkingPhaseEventGenerator>();
        
        for(int i = 0; i < stGens.far_base.options.Length; i ++){
            // Since && binds tighter than ||, option 1 is always patched, and option 0 only when
            // fail_on_any_action is set.
            if(i == 1 || fail_on_any_action && i == 0){
                stGens.far_base.options[i].option_destinations = GetUpdatedDestinations(stGens.far_base.options[i].option_destinations, "Far");
            }
        }
        for(int i = 0; i < stGens.near_base.options.Length; i ++){
            if(i == 1 || fail_on_any_action && i == 0){
                stGens.near_base.options[i].option_destinations = GetUpdatedDestinations(stGens.near_base.options[i].option_destinations, "Near");
            }
        }
        for(int i = 0; i < stGens.immediate_base.options.Length; i ++){
            if(i == 1 || fail_on_any_action && i == 0){
                stGens.immediate_base.options[i].option_destinations = GetUpdatedDestinations(stGens.immediate_base.options[i].option_destinations, "Immediate");
            }
        }

        // Values above 1 are taken as seconds and divided into fractions: with cycle_time 10, a
        // start of 3 becomes 0.3, while 0.5 stays as it is. CheckAttention multiplies them back by
        // whatever cycle_time holds then.
        if(apply_times_as_percents_of_cycle_time){
            if(prey_attention_start > 1){
                prey_attention_start /= cycle_time;
            }
            if(prey_attention_duration > 1){
                prey_attention_duration /= cycle_time;
            }
            if(Mathf.Abs(start_range.x)>1){
                start_range.x /= cycle_time;
            }
            if(Mathf.Abs(start_range.y)>1){
                start_range.y /= cycle_time;
            }
            if(Mathf.Abs(duration_range.x)>1){
                duration_range.x /= cycle_time;
            }
            if(Mathf.Abs(duration_range.y)>1){
                duration_range.y /= cycle_time;
            }
        }

        StartCoroutine(CheckAttention());
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// Returns a copy one element longer: index 0 is a new destination to nextLocation that
    /// requires attribute_name to be at least 1 and sets PREY_ALERTNESS to 3, and the originals
    /// shift up by one.
    /// </summary>
    EventDestination[] GetUpdatedDestinations(EventDestination[] ogDest, string nextLocation=""){
        EventDestination[] output = null;

        output = new EventDestination[ogDest.Length+1];

        output[0] = new EventDestination();
        output[0].destination_ID = nextLocation;
        output[0].stat_check = new EventOptionStatDependence[1];
        output[0].stat_check[0] = new EventOptionStatDependence();
        output[0].stat_check[0].stat = attribute_name;
        output[0].stat_check[0].stat_dependence_min = 1;
        output[0].influences = new EventOptionStatInfluence[1];
        output[0].influences[0] = new EventOptionStatInfluence();
        output[0].influences[0].stat = "PREY_ALERTNESS";
        output[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
        output[0].influences[0].stat_influence = 3;

        for(int i = 0; i < ogDest.Length; i++){
            output[i+1] = ogDest[i];
        }

        return output;
    }

    IEnumerator CheckAttention(){
        // cycle time
        if(random_cycle_time){
            // Overwrites the cycle_time field each cycle, so fractional times scale to the newly
            // drawn length.
            cycle_time = Random.Range(cycle_range.x, cycle_range.y);
        }
        float time = 0; // time since the most recent cycle began
        float startTime;
        float duration;
        
        // prey attention times
        if(apply_times_as_percents_of_cycle_time){
            startTime = apply_random_offsets ? Random.Range(start_range.x, start_range.y) : prey_attention_start;
            startTime *= cycle_time;
            duration = apply_random_offsets? Random.Range(duration_range.x, duration_range.y) : prey_attention_duration;
            duration *= cycle_time;
        }else{
            startTime = apply_random_offsets ? Random.Range(start_range.x, start_range.y) : prey_attention_start;
            
            duration = apply_random_offsets? Random.Range(duration_range.x, duration_range.y) : prey_attention_duration;
        }
        current_start_time = startTime;
        current_duration = duration;
        // transtions 
        bool didTransition = false;

        // The window is startTime to startTime+duration. Example: start 2, duration 3,
        // transition_duration 0.5 gives a window from 2 to 5, with the end transition starting
        // once time passes 4.5.
        while(time < cycle_time){
            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
            current_time_value = time;
            // if we're in the window
            if(time >= startTime && time - startTime <= duration){
                // first frame
                if(time-Time.deltaTime < startTime){
                    StartCoroutine(Transition(true));
                }
                // last frame pre transition
                if(!didTransition && time- startTime + transition_duration > duration){
                    // didTransition keeps the end transition to one per cycle; if duration is
                    // shorter than transition_duration, it starts on the same frame as the start
                    // transition.
                    didTransition = true;
                    StartCoroutine(Transition(false));
                }
                // active frames
                SetAttention(true);
            }else{
                SetAttention(false);
            }
        }
        // Clears only the flag; the attribute and sprite keep their last values until the next
        // cycle writes them.
        isAttentive = false;
        yield return new WaitForEndOfFrame();
        // Each cycle runs as a new coroutine, and this one ends after starting it.
        StartCoroutine(CheckAttention());
    }
    void SetAttention(bool attentive){
        // The XOR inverts the meaning when attentive_during_duration is false, so the prey is
        // attentive outside the window instead.
        if(attentive ^ attentive_during_duration){
            isAttentive = false;
            if(attribute_name != string.Empty)
                PlayerAttributes.Instance.SetAttribute(attribute_name, 0);
            spriteIndicator.color = Color.white;
        }else{
            isAttentive = true;
            if(attribute_name != string.Empty)
                PlayerAttributes.Instance.SetAttribute(attribute_name, 1);
           spriteIndicator.color = Color.red;
        }
    }
    IEnumerator Transition(bool attentive){

        // Uses the same XOR as SetAttention, so with attentive_during_duration false the start and
        // end calls swap. All the work happens on the coroutine's first step.
        if(!(attentive ^ attentive_during_duration)){
            // start
            stGens.prey_info.SwitchAlertness(2, 0.5f);
        }else{
            // end
            stGens.prey_info.SwitchAlertness(1, 0.5f);
        }
        yield break;
    }
}
