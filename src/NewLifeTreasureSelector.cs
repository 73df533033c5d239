/*
 * Lets the player spend a pool on collected treasures before moving on. Start marks each child
 * element as available when its treasure_id matches a collected treasure, and clamps the pool.
 * TreasureSelected then toggles a choice, moves the pool by the treasure's floored value or by 1,
 * and refreshes colliders, highlights and the finish button. CheckFinished either finishes at once
 * or raises a warning barrier whose GO answer finishes. FinishSelection grants each choice in turn
 * as a TREASURE_ attribute before loading next_location. ShowMessage and the fade coroutines share
 * next_text_value, inTransition and halfway to cross-fade the textbox.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using TMPro;

public class NewLifeTreasureSelector : MonoBehaviour{
    [Header("Elements loaded by script")]
    public List<NewLifeTreasureSelectorElement> elements;
    public List<TreasureManager.TreasureInformation> available_treasures;

    [Header("Treasure Selection Parameters")]
    public int spending_pool;
    public bool weight_by_treasure_value;
    [Header("Transition Parameters")]
    public string next_location;

    [Header("Warning Message"), TextArea]
    public string warning_message;

    [Header("Text Data"), TextArea]
    public string base_message;

    public TextMeshPro textbox;
    public List<string> selected_treasures;
    public UI_Element finish_button;

    /// <summary>
    /// Cheapest floored value among the unselected available treasures, with its index in
    /// available_treasures.
    /// </summary>
    private int lowest_valued_treasure;
    private int lowest_valued_treasure_index;

    // Start is called before the first frame update
    void Start(){
        elements = new List<NewLifeTreasureSelectorElement>(GetComponentsInChildren<NewLifeTreasureSelectorElement>());

        available_treasures = TreasureManager.Instance.GetAllCollectedTreasures(false);

        foreach(NewLifeTreasureSelectorElement e in elements){
            if (available_treasures.FindIndex(x => x.attribute_id == e.treasure_id) == -1) {
                e.SetAvailableToSelect(false);
            }
            else {
                e.SetAvailableToSelect(true);
            }

            e.SetParent(this);
        }



        // Clamps by count, not by value: a pool of 3 with 2 collected treasures becomes 2.
        if (available_treasures.Count < spending_pool)
        {
            spending_pool = available_treasures.Count;
        }
        CalculateLowestValue();

        // start up different stuff here based on different statuses
        if(spending_pool <= 0)
        {
            finish_button.Activate( true);
        } else
        {
            finish_button.Activate( false);
        }

        ShowMessage();
        HighlightPurchasableTreasures();
    }

    /// <summary>
    /// Rescans the unselected treasures for the cheapest one.
    /// </summary>
    public void CalculateLowestValue()
    {
        // Reset before the scan, so an all-selected list leaves int.MaxValue, which makes
        // isFinished true in weighted mode.
        lowest_valued_treasure = int.MaxValue;
        for (int i = 0; i < available_treasures.Count; i += 1)
        {
            TreasureManager.TreasureInformation t = available_treasures[i];
            if (!selected_treasures.Contains(t.attribute_id) && t.value < lowest_valued_treasure)
            {
                lowest_valued_treasure = Mathf.FloorToInt(t.value);
                lowest_valued_treasure_index = i;
            }
        }
    }

    public void HighlightPurchasableTreasures()
    {
        int index = -1;
        foreach (NewLifeTreasureSelectorElement e in elements){
            index = available_treasures.FindIndex(x => x.attribute_id == e.treasure_id);
            // Available elements are clickable only while affordable. In weighted mode that means
            // the value is at most the pool; otherwise it means the pool is above 0.
            if (index != -1)
            {
                if (weight_by_treasure_value)
                {
                    if (available_treasures[index].value > (float)spending_pool)
                    {
                        e.SetCollider( false);
                    }
                    else
                    {
                        e.SetCollider( true);
                    }
                }
                else
                {
                    if (spending_pool > 0)
                    {
                        e.SetCollider( true);
                    }
                    else
                    {
                        e.SetCollider( false);
                    }
                }
            }
            else
            {
                // Unavailable elements stay clickable so that TreasureSelected can show their
                // where_to_find hint.
                e.SetCollider( true);
            }

            if (selected_treasures.Contains(e.treasure_id))
            {
                e.SetSelected(true);
                // A chosen treasure keeps its collider even when unaffordable, so it can always be
                // clicked again to refund it.
                e.SetCollider( true);
            } else
            {
                e.SetSelected(false);
            }

        }
    }

    public void TreasureSelected(string treasure_id)
    {
        int index = available_treasures.FindIndex(x => x.attribute_id == treasure_id);
        if (index != -1)
        {
            // A second click on a chosen treasure deselects it and refunds what selecting it cost.
            if (selected_treasures.Contains(treasure_id))
            {
                selected_treasures.Remove(treasure_id);
                if (weight_by_treasure_value)
                {
                    spending_pool += Mathf.FloorToInt(available_treasures[index].value);
                }
                else
                {
                    spending_pool += 1;
                }


                // A refunded treasure that is cheaper than the tracked minimum becomes the new
                // minimum without a rescan.
                if (available_treasures[index].value < (float)lowest_valued_treasure)
                {
                    lowest_valued_treasure = Mathf.FloorToInt(available_treasures[index].value);
                    lowest_valued_treasure_index = index;
                }
            }
            else
            {
                selected_treasures.Add(treasure_id);
                if (weight_by_treasure_value)
                {
                    spending_pool -= Mathf.FloorToInt(available_treasures[index].value);
                }
                else
                {
                    spending_pool -= 1;
                }

                // Only taking the tracked minimum needs a rescan. With values 2, 3 and 4 and a
                // pool of 5, choosing the 2 leaves 3 with minimum 3; choosing the 3 then leaves 0
                // with minimum 4.
                if (index == lowest_valued_treasure_index)
                {
                    CalculateLowestValue();
                }
            }

            

            // The button lights only at 0 or below, although in weighted mode isFinished can
            // already be true earlier.
            if (spending_pool <= 0)
            {
                finish_button.Activate(true);
            }
            else
            {
                finish_button.Activate(false);
            }

            HighlightPurchasableTreasures();
        }
        else
        {
            index = elements.FindIndex(x => x.treasure_id == treasure_id);
            if (index != -1)
            {
                ShowMessage(elements[index].where_to_find);
            }
        }
    }

    public bool isFinished()
    {
        if (weight_by_treasure_value)
        {
            // Done once nothing left is affordable, e.g. a pool of 1 against a cheapest remaining
            // value of 2.
            return ( spending_pool < lowest_valued_treasure);
        }
        else
        {
            return (spending_pool < 1);
        }
    }

    public void CheckFinished() {
        if (isFinished())
        {
            FinishSelection();
        }
        else
        {
            // [number] becomes the remaining pool, and [s] becomes "s" only when more than one is
            // left; the barrier answers through BarrierResponse.
            HiddenObjectRegistry.Instance.PriorityBarrier.SetBarrier(BarrierResponse, warning_message.Replace("[number]", spending_pool.ToString()).Replace("[s]", spending_pool > 1 ? "s" : ""), true);
        }
    }

    private void BarrierResponse(string res)
    {
        if (res == "GO")
        {
            FinishSelection();
        }
        else
        {
            return;
        }
    }

    public void FinishSelection(){
        StartCoroutine(WaitAndPlayTreasureGainAnimation());

    }

    public void ShowMessage(string message = "")
    {
        string text = textbox.text;
        if (message != string.Empty){
            // An empty argument falls back to base_message, with [number] filled in from the pool.
            next_text_value = message;
        } else
        {
            next_text_value = base_message.Replace("[number]", spending_pool.ToString());
        }

        // No fade running starts one, and a fade past its text swap queues another. A fade that is
        // still fading out needs nothing more, because it reads next_text_value at the swap.
        if (text == next_text_value){
            return;
        }
        else if (!inTransition)
        {
            StartCoroutine(FadeToNewText());
        }
        else if(halfway)
        {
            StartCoroutine(QueueUpFade());
        }
    }

    float fadeTime = 0.15f;
    string next_text_value = "";
    bool inTransition;
    bool halfway;
    /// <summary>
    /// Fades the textbox from white to clear over fadeTime, swaps in next_text_value, then fades
    /// back; halfway marks the swap.
    /// </summary>
    IEnumerator FadeToNewText() {
        
        float time = 0f;
        Color startColor = Color.white;
        Color intermediateColor = startColor;
        intermediateColor.a = 0f;
        inTransition = true;
        halfway = false;

        while(time < fadeTime)
        {
            time += Time.deltaTime;
            textbox.color = Color.Lerp(startColor, intermediateColor, time / fadeTime);
            yield return new WaitForEndOfFrame();
        }

        textbox.text = next_text_value;
        halfway = true;
        
        time = 0f;

        while(time < fadeTime)
        {
            time += Time.deltaTime;
            textbox.color = Color.Lerp(intermediateColor,startColor, time / fadeTime);

            yield return new WaitForEndOfFrame();
        }
        inTransition = false;
    }

    IEnumerator QueueUpFade()
    {
        // Clearing halfway means further ShowMessage calls during this fade only update
        // next_text_value, which this one queued fade then picks up.
        halfway = false;
        yield return new WaitUntil(() => !inTransition);
        StartCoroutine(FadeToNewText());
    }

    IEnumerator WaitAndPlayTreasureGainAnimation()
    {
        finish_button.transform.parent.gameObject.SetActive(false);
        textbox.gameObject.SetActive(false);
        GameObject treasureGainEffect = null;
        // Grants treasures one at a time. After each attribute is set it waits 0.1 s, finds the
        // object named TreasureGain, and waits until that object is gone or was never found.
        foreach(string s in selected_treasures){
            PlayerAttributes.Instance.SetAttribute("TREASURE_" + s, 1);
            yield return new WaitForSeconds(0.1f);
            treasureGainEffect = GameObject.Find("TreasureGain");
            yield return new WaitUntil(() => treasureGainEffect == null);
            yield return new WaitForSeconds(0.05f);
        }
        yield return null;
        EventChanger.Instance.LoadNewEvent(next_location, "fade");
    }
}
