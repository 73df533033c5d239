/*
 * Fades a renderer's material alpha from startalpha to endalpha, both taken as multiples of the
 * alpha the material has at Start. FadeHelper waits either for the player attribute named by
 * attributeTrigger to pass CheckAttribute or, with no trigger, for canfade to be set, as Fade
 * does. Once released, it can set a shader float from floatChangePerAttribute using the attribute
 * result. It then waits fadeOffset seconds and lerps the alpha each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteFade : MonoBehaviour
{
    public bool canfade;

    public float endalpha;

    float basealpha;

    public float fadespeed;

    public float fadeOffset;

    public float startalpha = 1f;

    Renderer thisrenderer;

    PlayerAttributes playerAttributes;

    public string attributeTrigger = string.Empty;
    public float attributeAmount;
    public bool checkEqual;

    public AnimationCurve floatChangePerAttribute;
    public string floatID;

    public void Start()
    {
        thisrenderer = GetComponent<Renderer>();
        basealpha = thisrenderer.material.color.a;
        playerAttributes = GameObject.Find("Player").GetComponent<PlayerAttributes>();
        thisrenderer.material.color = new Color(thisrenderer.material.color.r, thisrenderer.material.color.g, thisrenderer.material.color.b, (basealpha * startalpha));
        // Start already launches a waiting FadeHelper, so a later call to Fade starts a second
        // one.
        StartCoroutine(FadeHelper());
    }

    public void Fade()
    {
        canfade = true;
        StartCoroutine(FadeHelper());
    }

    IEnumerator FadeHelper()
    {
        if (attributeTrigger != string.Empty)
        {
            yield return new WaitUntil(() => CheckAttribute(attributeTrigger) > -1);
            canfade = CheckAttribute(attributeTrigger) > -1;
        }
        else 
        yield return new WaitUntil(() => canfade);

        int val = CheckAttribute(attributeTrigger);

        if (floatID != string.Empty && floatChangePerAttribute != null && floatID != null)
        {
            float value = floatChangePerAttribute.Evaluate(val);
            thisrenderer.material.SetFloat(floatID, value);
        }
        
        float elapsedtime = 0f;
        yield return new WaitForSeconds(fadeOffset);
        while (canfade)
		{
            if (thisrenderer != null) 
            {
				// The lerp fraction is elapsedtime * fadespeed, so with fadespeed 0.5 the fade
				// spans 2 seconds, and Mathf.Lerp clamps fractions past 1.
				thisrenderer.material.color = new Color(thisrenderer.material.color.r, thisrenderer.material.color.g, thisrenderer.material.color.b, (basealpha * Mathf.Lerp(startalpha, endalpha, elapsedtime * fadespeed)));
				elapsedtime += Time.deltaTime;
                if (thisrenderer.material.color.a == endalpha)
				{
					canfade = false;
					yield break;
				}
			}
			yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Returns -1 when the attribute fails. A float attribute passes at or above attributeAmount:
    /// under checkEqual it returns 0 only on an exact match, and otherwise it returns the whole
    /// units above the amount, so 3.7 against 1 gives 2. An attribute of another type passes the
    /// first test when its string is non-empty.
    /// </summary>
    int CheckAttribute (string attributeName) 
    {
        float floatVal = playerAttributes.GetAttribute(attributeName);
        string stringVal = playerAttributes.GetAttributeString(attributeName);
        bool boolResult = (playerAttributes.GetAttributeType(attributeName) == typeof(float));

        if ( ( floatVal >= attributeAmount && boolResult ) || ( stringVal != string.Empty && !boolResult ) )
        {
            if (checkEqual)
            {
                if (floatVal == attributeAmount)
                {
                    return 0;
                }
                else 
                {
                    return -1;
                }
            }
            else return (Mathf.Max(0, Mathf.FloorToInt(floatVal - attributeAmount)));
        }
        else
        {
            return -1;
        }
    }
}
