/*
 * Drives one up or down arrow for a stat on StatDistributionHandler. Each frame it greys itself
 * out when the handler forbids the change. A click makes one change at once, and holding repeats
 * changes ever faster, pausing whenever the stat reaches a multiple of 10.
 */
using UnityEngine;

public class StatDistributionArrow : MonoBehaviour{
    public enum ArrowDirection{UP, DOWN}
    public ArrowDirection arrowDirection;

    public StatDistributionHandler handler;
    public string statName;

    float timeSinceStatChange;

    bool isMouseDown;
    float mouseDownTime;
    UI_Element uiElement;

    float inputCooldown;

    public string audioEffectName = "UI_GemClick";

    void Start() {
        uiElement = GetComponent<UI_Element>();
        inputCooldown = 0;
    }
    
    void Update(){
        if (arrowDirection == ArrowDirection.UP){
            if (handler.CanIncreaseStat(statName))
                uiElement.isActive = true;
            else
                uiElement.isActive = false;
        }else {
            if (handler.CanDecreaseStat(statName))
                uiElement.isActive = true;
            else
                uiElement.isActive = false;
        }




        // Held time stops accumulating during the cooldown, so the speed-up resumes where it left
        // off.
        if (isMouseDown && inputCooldown <= 0) {
            mouseDownTime += Time.deltaTime;
            timeSinceStatChange += Time.deltaTime;

            float decay_rate = 1/handler.mouseHoldSensitivity;
            // The repeat delay is d/(d + held time) × mouseHoldDelay, with d = 1/sensitivity. At
            // 0.3 and 0.5 s, the first repeat waits 0.5 s, and after about 3.3 s held the delay is
            // 0.25 s.
            if (timeSinceStatChange > ((decay_rate/(decay_rate + mouseDownTime)) * handler.mouseHoldDelay)) {
                if (arrowDirection == ArrowDirection.UP)
                    handler.IncreaseStat(statName);
                else
                    handler.DecreaseStat(statName);

                if(handler.GetStat(statName) % 10 == 0) {
                    inputCooldown = handler.mouseHoldPauseAfterReachingLevel;
                    timeSinceStatChange =0 ;
                } else {
                    timeSinceStatChange = 0;
                }
            }
        }

        if (inputCooldown > 0) {
            inputCooldown -= Time.deltaTime;
        }
    }

    void OnMouseDown() {
        isMouseDown = true;
        if (inputCooldown <= 0) {
            if (arrowDirection == ArrowDirection.UP)
                    handler.IncreaseStat(statName);
                else
                    handler.DecreaseStat(statName);

            if(handler.GetStat(statName) % 10 == 0) {
                inputCooldown = handler.mouseHoldPauseAfterReachingLevel;
            }

            // The click sound plays only when a further increase is still allowed, for either
            // arrow.
            if (handler.CanIncreaseStat(statName)) {
                FXManager.Instance.StartEffect("Audio/" + audioEffectName, "");
            }
        }
    }

    void OnMouseUp() {
        isMouseDown = false;
        mouseDownTime = 0;
        timeSinceStatChange = 0;
    }    
}
