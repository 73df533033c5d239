/*
 * Runs the stalking-phase countdown and shows the whole seconds left in TextMeshPro. Start picks a
 * wind direction and turn count on the sibling StalkingPhaseEventGenerator if none is set yet,
 * then sizes total_time from the turns. Each new event load adds half a turn of elapsed time. When
 * time runs out, Update sets turns_until_failure to -1 and disables the component.
 */
using UnityEngine;

using TMPro;

public class StalkingTimerElement : MonoBehaviour
{
    [Header("Time Data")]
    public float total_time;
    public float current_time;
    public float time_per_turn;
    public float base_time;

    [Header("Visual Indication")]
    public TextMeshPro timer;

    private StalkingPhaseEventGenerator gen;

    void Start()
    {
        gen = GetComponent<StalkingPhaseEventGenerator>();

        if (gen.wind_direction == -1)
        {
            Debug.Log("Setting wind direction and time until failure");
            float result = UnityEngine.Random.Range(0f, 1f);
            // Roughly equal thirds: below .34 gives 3 turns, below .67 gives 5, otherwise 7, with
            // 2 more if the Camouflage ability is held.
            if (result < .34)
            {
                gen.wind_direction = 1;
                gen.turns_until_failure = 3;
            }
            else if (result < .67)
            {
                gen.wind_direction = 2;
                gen.turns_until_failure = 5;
            }
            else
            {
                gen.wind_direction = 3;
                gen.turns_until_failure = 7;
            }

            if (AbilityManager.Instance.HasAbility("Camouflage")) {
                gen.turns_until_failure += 2;
            }
        }
        
        gen.onNewEventLoad.AddListener(() => { UpdateTimeAfterLoad(); });
        
        // Example: 5 turns with time_per_turn 4 and base_time 10 give 30 seconds.
        total_time = gen.turns_until_failure * time_per_turn + base_time;
    }

    void Update()
    {
        if (current_time >= total_time)
        {
            gen.turns_until_failure = -1;
            this.enabled = false;
        }
        
        int display_time = Mathf.Max(Mathf.CeilToInt(total_time - current_time), 0);
        timer.text = display_time.ToString();

        if (display_time < 5) {
            // The font grows as the count drops below 5: a count of 4 gives size 7, and 0 gives
            // 11.
            timer.fontSize = 5 + 1f * (6 - display_time);
        }

        current_time += Time.deltaTime;
    }

    public bool TimesUp()
    {
        return current_time > total_time;
    }

    public void UpdateTimeAfterLoad()
    {
        
        current_time += time_per_turn / 2; 
    }
}
