/*
 * Builds two EventDestination entries in code and hands them to StatCheckGemDisplay to cycle
 * through. The first checks the stat named by TEMP_REQ_STAT, with its minimum set from
 * TEMP_STAT_REQ; the second has no stat checks. OnDestroy stops that display's animation if it is
 * still active in the hierarchy.
 */
using UnityEngine;
using TMPro;

public class CallRequirements : MonoBehaviour
{
    void Start()
    {
        EventDestination[] fake = new EventDestination[2];

        fake[0] = new EventDestination();
        fake[0].stat_check = new EventOptionStatDependence[1];
        fake[0].stat_check[0] = new EventOptionStatDependence();
        fake[0].stat_check[0].stat = PlayerAttributes.Instance.GetAttributeString("TEMP_REQ_STAT");
        fake[0].stat_check[0].stat_dependence_min = PlayerAttributes.Instance.GetAttribute("TEMP_STAT_REQ");

        fake[1] = new EventDestination();
        // An empty check array rather than null for the second entry.
        fake[1].stat_check = new EventOptionStatDependence[0];

        StartCoroutine(StatCheckGemDisplay.Instance.CycleThroughStatDisplay(fake));
    }

    private void OnDestroy()
    {
        if (StatCheckGemDisplay.Instance.gameObject.activeInHierarchy)
        {
            StatCheckGemDisplay.Instance.StopAnim();
        }
    }
}
