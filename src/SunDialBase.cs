/*
 * Renders a sundial whose shadow and background dissolve as days pass. Start selects a state from
 * SunDialData and applies its plate and background sprites. Each frame the day attribute plus
 * dayOffset, divided by the state's maxDays, goes through each object's DissolveFadeController
 * curve into its material's _Value.
 */
using TMPro;
using UnityEngine;

public class SunDialBase : MonoBehaviour
{
    [Header("Setup")]
    public GameObject plateObject;
    public GameObject backgroundObject;
    public GameObject shadowObject;

    [Header("State information")]
    public float dayOffset;
    SunDialState currentState;

    // Use this for initialization
    void Start()
    {
        UpdateState();
    }

    // Update is called once per frame
    void Update()
    {
        // For example, a day attribute of 3 with dayOffset 1 and maxDays 8 evaluates both curves
        // at 0.5.
        float days = PlayerAttributes.Instance.GetAttribute(currentState.currentDayAttribute) + dayOffset;
        shadowObject.GetComponent<SpriteRenderer>().material.SetFloat("_Value", shadowObject.GetComponent<DissolveFadeController>().valueCurve.Evaluate(days / currentState.maxDays));
        backgroundObject.GetComponent<SpriteRenderer>().material.SetFloat("_Value", backgroundObject.GetComponent<DissolveFadeController>().valueCurve.Evaluate(days / currentState.maxDays));
    }

    void UpdateState()
    {
        // States are checked in list order and the first whose requirements all pass wins; state 0
        // is the fallback if none pass.
        currentState = SunDialData.Instance.states[0];
        foreach (SunDialState state in SunDialData.Instance.states)
        {
            bool allow = true;
            foreach (EventOptionStatDependence req in state.requirements)
            {
                if (!req.CalculateOutcome())
                {
                    allow = false;
                    break;
                }
            }
            if (allow)
            {
                currentState = state;
                break;
            }
        }

        plateObject.GetComponent<SpriteRenderer>().sprite = currentState.dialPlateTexture;
        shadowObject.GetComponent<SpriteRenderer>().sprite = currentState.dialPlateTexture;
        backgroundObject.GetComponent<SpriteRenderer>().sprite = currentState.dialBackgroundTexture;
    }
}
