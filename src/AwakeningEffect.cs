/*
 * Plays a sequence that shows one icon per unit of a lives attribute alongside a death title. It
 * then removes the last icon, and finally clears the current save and loads a follow-up event.
 * Start spawns the icons and schedules DoFadeIn. Each step then schedules the next by method name
 * through Invoke: DoFadeIn, DoFadeOutLast, FadeOutRest, EffectComplete. With zero icons, it jumps
 * straight to EffectComplete.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class AwakeningEffect : MonoBehaviour
{
    public GameObject healthIcon;
    public TextMeshPro deathText;
    public string awakeningSFX;

    [Space]
    public string numIconsAttribute = "LIVES";
    public float fadeInDelay = 1.2f;
    public float fadeOutLastOneDelay = 1.5f;
    public float fadeOutRestDelay = 4f;
    public float maxLivesThatFit = 5;
    public float iconsSpread = 14;
    public float iconYOffset = 0.5f;

	List<GameObject> icons = new List<GameObject>();
	// Start is called before the first frame update
	void Start()
    {
    	float numIcons = PlayerAttributes.Instance.GetAttribute(numIconsAttribute);
    	for (int i = 0; i < numIcons; i++)
    	{
    		// Centres the icons on this object. For example, 3 icons with spread 14 and 5 that fit
    		// land at x -2.8, 0 and 2.8.
    		icons.Add(Instantiate(healthIcon, new Vector3((i - (numIcons-1)/2) * iconsSpread/maxLivesThatFit, iconYOffset, 0), Quaternion.identity));
    		var icon = icons[i];
    		icon.transform.parent = transform;
    		icon.SetActive(true);
            // Later icons open more slowly: with 4 icons the speeds are 1, 0.875, 0.75 and 0.625.
            icon.GetComponent<UI_Element>().open_speed = 1f - i / numIcons * 0.5f;
            // The particles stay stopped until DoFadeOutLast plays them on the last icon.
            icon.GetComponentInChildren<ParticleSystem>().Stop();
    	}
    	deathText.text = MeritScreenManager.GetDeathTitleMessage(XMLParser.GetDeathInformation());
        if (numIcons == 0)
        {
            EffectComplete();
            return;
        }
        Invoke("DoFadeIn", fadeInDelay);
    }

    void DoFadeIn()
    {
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].GetComponent<UI_Element>().isActive = true;
        }

        deathText.gameObject.GetComponent<UI_Element>().isActive = true;

        Invoke("DoFadeOutLast", fadeOutLastOneDelay);
    }

    void DoFadeOutLast()
    {
        // Only the last icon is taken away: its smear mask is turned off and the UI element on its
        // particle system's parent is activated.
        icons[icons.Count - 1].GetComponent<SmearMaskController>().SetOn(false);
        icons[icons.Count - 1].GetComponentInChildren<ParticleSystem>().transform.parent.GetComponent<UI_Element>().isActive = true;
        
        var main = icons[icons.Count - 1].GetComponentInChildren<ParticleSystem>().main;
        // The duration is set before Play, while the system is still stopped from Start.
        main.duration = 1.5f;
        icons[icons.Count - 1].GetComponentInChildren<ParticleSystem>().Play();

        FXManager.Instance.StartEffect("Audio/"+awakeningSFX, string.Empty, string.Empty);


        Invoke("FadeOutRest", fadeOutRestDelay);
    }

    void FadeOutRest()
    {
        UI_Element element;
        float maxSpeed = 0f;
        for (int i = 0; i < icons.Count; i++)
        {
            element = icons[i].GetComponent<UI_Element>();
            if (element != null)
            {
                element.isActive = false;
                // The wait before EffectComplete is the slowest element's 1/open_speed. For
                // example, speeds 1 and 0.625 give 1.6 seconds.
                maxSpeed = Mathf.Max(maxSpeed, 1f/element.open_speed );
            }

            icons[i].GetComponent<UI_Element>().isActive = false;
        }
        deathText.gameObject.GetComponent<UI_Element>().isActive = false;

        Invoke("EffectComplete", maxSpeed);
    }

    void EffectComplete()
    {
        // Deletes CURRENT_STATE first. The Complete option is looked up before RESTORE_POINT is
        // loaded (only when the temp flag is exactly 1) and loaded after it.
        SaveAndLoad.DeleteSaveState("CURRENT_STATE");

        EventOption animRoute =  EventChanger.Instance.GetActivatableOption("Complete");

        if (PlayerAttributes.Instance.GetAttribute("TEMP_REAWAKENING_RESTORE_SAVE") == 1)
        {
            SaveAndLoad.LoadGameState("RESTORE_POINT");
        }

        if (animRoute != null)
        {
            animRoute.LoadEvent(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
