/*
 * Runs a screen where a shared point pool is moved into the FIRE, WATER, EARTH and AIR stats.
 * Start loads the base values, pool, cap and next room from TEMP_ attributes, adds the current
 * element values as a bonus, and records the results as per-stat minimums. Each click changes
 * resultStatValues at once and starts two delayed coroutines: one moves the pool and updates the
 * god ray and diamond visuals, and the other flies an energy mote and then writes the stat to
 * PlayerAttributes. Update eases the diamond fill toward the pool's share, and CheckFinished waits
 * until no coroutine is pending.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class StatDistributionHandler : MonoBehaviour {
    [Header("Starting values")]
    public int pointsToDistribute = 15;
    public string nextRoom;
    public int baseFire = 15;
    public int baseWater = 15;
    public int baseEarth = 15;
    public int baseAir = 15;

    [Header("Arrow behavior parameters")]
    public float pointTransferToWaitTime = 1;
    public float pointRemoveWaitTime;
    public int pointsPerClick = 1;
    public float gemAnimationTime;

    public AnimationCurve changeRate;

    //actual data
    Dictionary<string, int> resultStatValues;
    /// <summary>
    /// Starting value of each stat: CanDecreaseStat keeps stats above these, and CanIncreaseStat
    /// measures spending from them.
    /// </summary>
    Dictionary<string, int> minStatValues;

    /// <summary>
    /// Each element's value in PlayerAttributes when the screen opened; it raises both the starting
    /// value and the cap.
    /// </summary>
    Dictionary<string, int> bonusFromGlobals;
    
    StatDistributionGem[] distributionGems; 

    [Range(0.1f, 0.9f)]
    public float mouseHoldSensitivity = 0.3f;
    public float mouseHoldDelay = 0.5f;
    public float mouseHoldPauseAfterReachingLevel = 1;

    public int maximumCap = 30;
    [Header("Energy Motes")]
    public GameObject energyMote;
    public GameObject diamondObject;
    public GameObject diamondFill;

    public float fillDeltaOverTime;

    /// <summary>
    /// Pool size at start, used as the denominator of every fill and emission ratio.
    /// </summary>
    int maxPoints;

    public float percent;

    [Header("Text Data"), TextArea]
    public string warning_message;

    [Header("Object References")]
    public UI_Element end_button;

    float timeSinceStop;

    public ParticleSystem godRays;
    ParticleSystem.EmissionModule emission;

    public AnimationCurve emissionPercent;

    Vector2 emissionRate;

    List<AlphaPulse> diamondAlphas;
    List<ShinePulse> diamondShines;

    /// <summary>
    /// Number of DoStatChange and DoPointsChange coroutines still running.
    /// </summary>
    int changesTakingPlace;

    void Start(){
        
        percent = 1;
        timeSinceStop = 0;
        changesTakingPlace = 0;

        emission = godRays.emission;

        // Base emission range, which the emission curve scales later.
        emissionRate = new Vector2(emission.rateOverTime.constantMin, emission.rateOverTime.constantMax);
    
        diamondAlphas = new List<AlphaPulse>();
        diamondAlphas.AddRange(diamondObject.GetComponentsInChildren<AlphaPulse>());
        diamondShines = new List<ShinePulse>();
        diamondShines.AddRange(diamondObject.GetComponentsInChildren<ShinePulse>());

        

        baseFire = (int)PlayerAttributes.Instance.GetAttribute("TEMP_BASEFIRE");
        baseWater = (int)PlayerAttributes.Instance.GetAttribute("TEMP_BASEWATER");
        baseEarth = (int)PlayerAttributes.Instance.GetAttribute("TEMP_BASEEARTH");
        baseAir = (int)PlayerAttributes.Instance.GetAttribute("TEMP_BASEAIR");

        pointsToDistribute = (int)PlayerAttributes.Instance.GetAttribute("TEMP_PTD");
        maxPoints = pointsToDistribute;

        maximumCap = (int)PlayerAttributes.Instance.GetAttribute("TEMP_STATMAX");

        nextRoom = PlayerAttributes.Instance.GetAttributeString("TEMP_NEXTROOM");
        

        bonusFromGlobals = new Dictionary<string, int>();
        bonusFromGlobals["FIRE"] = (int) PlayerAttributes.Instance.GetAttribute("FIRE");
        bonusFromGlobals["WATER"] = (int) PlayerAttributes.Instance.GetAttribute("WATER");
        bonusFromGlobals["EARTH"] = (int) PlayerAttributes.Instance.GetAttribute("EARTH");
        bonusFromGlobals["AIR"] = (int) PlayerAttributes.Instance.GetAttribute("AIR");

        resultStatValues = new Dictionary<string, int>();

        // A base of 15 with a current FIRE of 10 starts FIRE at 25, which is also its minimum.
        resultStatValues["FIRE"] = bonusFromGlobals["FIRE"] + baseFire;
        resultStatValues["WATER"] = bonusFromGlobals["WATER"] + baseWater;
        resultStatValues["EARTH"] = bonusFromGlobals["EARTH"] + baseEarth;
        resultStatValues["AIR"] = bonusFromGlobals["AIR"] + baseAir;


        minStatValues = new Dictionary<string, int>();
        minStatValues["FIRE"] = resultStatValues["FIRE"];
        minStatValues["WATER"] = resultStatValues["WATER"];
        minStatValues["EARTH"] = resultStatValues["EARTH"];
        minStatValues["AIR"] = resultStatValues["AIR"];


        // Written out at once, so PlayerAttributes holds the combined values even if nothing is
        // changed.
        foreach(KeyValuePair<string, int> kvp in resultStatValues) {
            PlayerAttributes.Instance.SetAttribute(kvp.Key, kvp.Value);
        }

        distributionGems = GetComponentsInChildren<StatDistributionGem>();

        for(int i = 0; i < distributionGems.Length; i += 1){
            distributionGems[i].SetValue(resultStatValues[distributionGems[i].element]);
        }
    }

    public void Update() {
        // gradients value
        if (Mathf.Abs(percent - ((float)pointsToDistribute/(float)maxPoints)) > fillDeltaOverTime * Time.smoothDeltaTime) {
            if (percent > ((float)pointsToDistribute/(float)maxPoints)) {
                percent -= fillDeltaOverTime * Time.smoothDeltaTime * changeRate.Evaluate(timeSinceStop);

                if (percent < (float)pointsToDistribute/(float)maxPoints){
                    percent = ((float)pointsToDistribute/(float)maxPoints);
                }
            }
            else if (percent < ((float)pointsToDistribute/(float)maxPoints)) {
                percent += fillDeltaOverTime * Time.smoothDeltaTime * changeRate.Evaluate(timeSinceStop);

                if (percent > (float)pointsToDistribute/(float)maxPoints){
                    percent = ((float)pointsToDistribute/(float)maxPoints);
                }
            }

            timeSinceStop += Time.deltaTime;
        }
        else {
            percent = (float)pointsToDistribute/(float)maxPoints;
            timeSinceStop = 0;
        }

        // Maps percent 0 to 1 onto a shader level of -0.05 to 1.05.
        diamondFill.GetComponent<SpriteRenderer>().material.SetFloat("_Level", percent * 1.1f - .05f);

        // Shows the end button once the pool lands exactly on 0.
        if (pointsToDistribute == 0 && !end_button.isActive) {
            end_button.Activate(true);
        }
    }

    public float GetStat(string statName) {
        return resultStatValues[statName];
    }

    public void IncreaseStat(string statName) {
        if (CanIncreaseStat(statName)) {
            // The stat changes at once but the pool changes only after a delay, so
            // CanIncreaseStat counts the points already committed instead of the pool.
            resultStatValues[statName] += pointsPerClick;
           
            // An increase delays the stat write by pointTransferToWaitTime and the pool change by
            // pointRemoveWaitTime; DecreaseStat swaps the two.
            StartCoroutine(DoStatChange(statName, true, resultStatValues[statName], pointTransferToWaitTime));
            StartCoroutine(DoPointsChange(true, pointRemoveWaitTime));
        }
    }

    public void DecreaseStat(string statName) {
        if (CanDecreaseStat(statName)) {
            resultStatValues[statName] -= pointsPerClick;
            
            StartCoroutine(DoStatChange(statName, false, resultStatValues[statName], pointRemoveWaitTime));
            StartCoroutine(DoPointsChange(false, pointTransferToWaitTime));
        }

        // The button is hidden even when the decrease was refused; Update shows it again while the
        // pool is 0.
        if (end_button.isActive) {
            end_button.Activate(false);
        }
    }

    public bool CanIncreaseStat(string statName) {
        int committed = 0;
        foreach (KeyValuePair<string, int> kvp in resultStatValues) {
            committed += kvp.Value - minStatValues[kvp.Key];
        }
        // With maxPoints 15 and 14 already committed, one more point at 1 per click is allowed,
        // and the next is not.
        if (maxPoints - committed >= pointsPerClick) {
            // The cap includes the global bonus, so maximumCap 30 with a bonus of 10 stops the
            // stat at 40.
            if (resultStatValues[statName] >= maximumCap + bonusFromGlobals[statName]) {
                return false;
            }

            return true;
        }
        return false;
    }

    public bool CanDecreaseStat(string statName) {
        // A stat may fall only while it is above its starting value and at least pointsPerClick.
        if (resultStatValues[statName] >= pointsPerClick) {
            if (resultStatValues[statName] <= minStatValues[statName]) {
                return false;
            }

            return true;
        }

        return false;
    }

    

    IEnumerator DoPointsChange(bool isIncrease, float pointsTransferWaitTime = 0) {
        changesTakingPlace += 1;
        yield return new WaitForSeconds(pointsTransferWaitTime);

        if (isIncrease) {
           pointsToDistribute -= pointsPerClick;     
        }
        else {
            pointsToDistribute += pointsPerClick;
        }
        // This local percent shadows the field. It is the emission curve at the new pool share,
        // and it scales ray emission, diamond alpha and shine together.
        float percent = emissionPercent.Evaluate((float)pointsToDistribute/(float)maxPoints);

        emission.rateOverTime = new ParticleSystem.MinMaxCurve(percent * emissionRate.x, percent * emissionRate.y);

        foreach(AlphaPulse ap in diamondAlphas){
            ap.toColor = new Color(1, 1, 1, percent);
        }

        foreach(ShinePulse sp in diamondShines){
            sp.alphamax = percent;
        }
        changesTakingPlace -= 1;
    }

    IEnumerator DoStatChange(string statName, bool isIncrease, int amountToSet = 0, float pointTransferWaitTime = 0){
        changesTakingPlace += 1;
        int elementIndex = -1;
        GameObject mote = Instantiate(energyMote, transform);

        // Takes the last gem whose element matches the stat name.
        for (int i = 0; i < distributionGems.Length; i += 1) {
            if (distributionGems[i].element == statName){
                elementIndex = i;
            }
        }

        // Bails out without the change counted, so CheckFinished can still act.
        if (elementIndex == -1) {
            changesTakingPlace -= 1;
            yield break;
        }

        // An increase flies the mote from where it spawned under this object to the gem; a
        // decrease flies it from the gem to the diamond.
        if (isIncrease){
            mote.GetComponent<EffectToTarget>().target = distributionGems[elementIndex].gameObject;
        }
        else{
            mote.transform.position = distributionGems[elementIndex].transform.position;
            mote.GetComponent<EffectToTarget>().target = diamondObject;
            
        }

        mote.GetComponent<EffectToTarget>().RandomizeCurves();
        mote.GetComponent<EffectToTarget>().beginAnim = true;

        // A grade changes only when the new value is exactly a multiple of 10 going up (29 to 30)
        // or ends in 9 going down (30 to 29); a step that skips such a value changes no grade.
        if (isIncrease && (amountToSet) % 10 == 0){
            distributionGems[elementIndex].IncreaseGrade(amountToSet);
        }
        else if (!isIncrease && (amountToSet) % 10 == 9 )
        {
            distributionGems[elementIndex].DecreaseGrade(amountToSet);
        }

        // Waits counted in frame time, then writes the value captured at click time, so
        // overlapping clicks each write their own snapshot.
        float countdown = pointTransferWaitTime;
        while (countdown > 0) {
            yield return new WaitForEndOfFrame();
            countdown -= Time.deltaTime;
        }
        
        PlayerAttributes.Instance.SetAttribute(statName, amountToSet);
        changesTakingPlace -= 1;
    }

    public void GoToNextRoom() {
        EventDestination dest = new EventDestination();
        dest.destination_ID = nextRoom;
        dest.transition_type = "fade";
        dest.GoToDestination();
    }

    public void CheckFinished() {
        // Does nothing while any change is pending, so a finish click during the animations is
        // ignored.
        if (changesTakingPlace == 0){
            if(pointsToDistribute <= 0){
                GoToNextRoom();
            }
            else {
                // [number] and [s] are filled from the remaining pool, and a GO answer leaves
                // through BarrierResponse.
                HiddenObjectRegistry.Instance.PriorityBarrier.SetBarrier(BarrierResponse, warning_message.Replace("[number]", pointsToDistribute.ToString()).Replace("[s]", pointsToDistribute > 1 ? "s" : ""), true);
            }
        }
    }

    public void BarrierResponse(string res){
        if (res == "GO"){
            GoToNextRoom();
        }
    }
}
