/*
 * Drives a sun-and-earth sigil scene from a numeric player attribute named by flagName. Start
 * collects every child except the sun and earth. If the flag is already set, it hides those
 * children, and it also hides the earth at flag 2 or the sun at flag 3, so a reload starts in the
 * matching pose. Each frame Update rereads the flag. At 1 and above the other children fade out.
 * At 1 the sun and earth glide toward their set positions. At 2 or 3 one body moves to the centre,
 * grows and drives the animator and bloom curve while the other fades. At 4 both fade with a
 * longer draw-out.
 */
using UnityEngine;
using System.Collections.Generic;

public class SigilSequenceController : MonoBehaviour
{
    public float currentFlagValue;
    private float lastFlag;
    public GameObject sun;
    public GameObject earth;
    public Vector3 sunPos;
    public Vector3 earthPos;
    public Vector3 centerPos;
    public float speed;
    public Vector3 scaleTo;
    public float scaleBigger;
    public string flagName;
    public List<GameObject> children = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
    {
        // Children are gathered only once, so objects parented here later are never hidden or
        // faded.
        foreach (Transform child in transform)
        {
            if (child.gameObject != sun && child.gameObject != earth)
            {
                children.Add(child.gameObject);
            }
        }
        currentFlagValue = PlayerAttributes.Instance.GetAttribute(flagName);

        if (currentFlagValue >= 1)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].SetActive(false);
            }
        }
        if (currentFlagValue == 2)
        {
            earth.SetActive(false);
        }
        if (currentFlagValue == 3)
        {
            sun.SetActive(false);
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        currentFlagValue = PlayerAttributes.Instance.GetAttribute(flagName);

        if (currentFlagValue >= 1)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].GetComponent<SigilEnterIntro>().FadeOutCall();
            }
        }

        if (currentFlagValue == 1)
        {
            if (sun.transform.position != sunPos)
            {
                // Lerp with speed * deltaTime closes that fraction of the remaining gap each
                // frame. For example, speed 2 at 60 fps moves about 3% of the gap per frame, so
                // the motion slows as it nears the target.
                sun.transform.position = Vector3.Lerp(sun.transform.position, sunPos, speed * Time.deltaTime);
                sun.transform.localScale = Vector3.Lerp(sun.transform.localScale, scaleTo, speed * Time.deltaTime);
            }

            if (earth.transform.position != earthPos)
            {
                earth.transform.position = Vector3.Lerp(earth.transform.position, earthPos, speed * Time.deltaTime);
                earth.transform.localScale = Vector3.Lerp(earth.transform.localScale, scaleTo, speed * Time.deltaTime);
            }
        }

        if (currentFlagValue == 2)
        {
            gameObject.GetComponent<Animator>().SetBool("ShouldPlaySun", true);
            gameObject.GetComponent<BloomAdjustment>().whichCurve = 1;
            sun.transform.position = Vector3.Lerp(sun.transform.position, centerPos, speed * Time.deltaTime);
            // The centred body grows toward scaleTo times scaleBigger, beyond the size both bodies
            // eased toward at flag 1.
            sun.transform.localScale = Vector3.Lerp(sun.transform.localScale, scaleTo * scaleBigger, speed * Time.deltaTime);
            earth.GetComponent<SigilEnterIntro>().FadeOutCall();
        }

        if (currentFlagValue == 3)
        {
            gameObject.GetComponent<Animator>().SetBool("ShouldPlayEarth", true);
            gameObject.GetComponent<BloomAdjustment>().whichCurve = 2;
            earth.transform.position = Vector3.Lerp(earth.transform.position, centerPos, speed * Time.deltaTime);
            earth.transform.localScale = Vector3.Lerp(earth.transform.localScale, scaleTo * scaleBigger, speed * Time.deltaTime);
            sun.GetComponent<SigilEnterIntro>().FadeOutCall();
        }

        if (currentFlagValue == 4)
        {
            sun.GetComponent<SigilEnterIntro>().drawOut = 2f;
            sun.GetComponent<SigilEnterIntro>().FadeOutCall();
            earth.GetComponent<SigilEnterIntro>().drawOut = 2f;
            earth.GetComponent<SigilEnterIntro>().FadeOutCall();
        }
    }
}
