using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// This is a copy of the zone manager but is used specifically for the tutiorial map that only has one location on it that says click me
/// Similar to the zone manager, it will hold all the information that is specific for a zone. On start, it will check if 
/// this zone should be revealed and if so, reveal it. More functionality listed 
/// can be added later.
/// 
/// <para>Also see: <see cref="ZoneManager"/>. The basic difference is zones can be closed after being opened.</para>
/// </summary>
public class TutorialZoneManager : MonoBehaviour
{
    public int zone_num;

    public Vector2[] colliderBoundPoints;
    public List<Vector3> boundPoints;
    public Vector2 maxBound, minBound;

    public float move_threshold = 0.25f;
    public GameObject map_image;
    
    public Camera[] Cameras;
    
    public Vector3 center;
    public Vector3 zoom;
    public Vector3 initial_center;
    public Vector3 initial_zoom;

    public bool particle_on = false;
    public bool isZoomed = false;

    public int current_particle_point = 0;
    public float particle_speed = 0;

    public float fadeSpeed;
    private bool firstTimeEnter;

    public bool clickable;

    public bool fading;
    public MapCoverage coverage;
    public float popinDelay;

    public UI_Element mapHighlight;

    public GameObject interactables;

    public int[] adjacent_locations; //a list of the IDs of locations that are adjacent to this location. 
    // If one of these locations is activated and its stage is high enough, the first choice button of those locations will
    // be activated. For example, if stage 1 is active, a stage 3 level location may send you to stage 2 first, so completing 
    // the choice on stage 2 will activate the "continue" button on the stage 3 location, allwoing you to visit it directly

    public EventOptionStatInfluence[] influences_on_explore; //These will be applied when the location is newly visited by the player

    /// <summary>
    /// Use with caution. If true, this location will be given to the player on scene load if they don't already have it
    /// </summary>
    public bool startsExplored;
	
	[Header("FMOD Audio Integration")]
	[Tooltip("FMOD emitter for map reveal sound")]
	public FMODUnity.StudioEventEmitter reveal;

    // Use this for initialization
    void Start ()
    {
        // Copies the inspector points into the Vector3 list; the list is appended to, not cleared,
        // so it must start empty.
        for (int i = 0; i < colliderBoundPoints.Length; i++)
        {
            boundPoints.Add(colliderBoundPoints[i]);
        }

        // Zone 1 is the only zone revealed on load; zone 5 reveals only when it starts explored.
        if (zone_num == 1)
            RevealMap();

        if(zone_num == 5 && startsExplored)
        {
            // Marks zone 5 as zoomed so the tutorial Update step for stage 7 never makes it
            // clickable again.
            isZoomed = true;
            RevealMap();
        }

        // Only zone 1 starts clickable; zone 5 becomes clickable at tutorial stage 7.
        if (zone_num != 1)
        {
            clickable = false;
        }

    }

	void OnMouseClick()
	{
		if(!isZoomed && clickable)
		{
			isZoomed = true;
			StartCoroutine(ZoomInOnZone());
			// Clearing clickable lets the zone be entered by click only once, even after zooming
			// out.
			clickable = false;
		}
	}

    public void RevealMap()
    {
        // The zone number is re-read from the GameObject name, so the name must be an integer or
        // zone_num becomes 0 and picks the wrong "_Reveal" shader property.
        int.TryParse(gameObject.name, out zone_num);
        
        // Each zone owns a shader property named "_Reveal" plus its number, for example
        // "_Reveal5"; 1 shows it.
        map_image.GetComponent<Renderer>().material.SetFloat("_Reveal"+zone_num, 1.0f);
        StartCoroutine(FadeMap());

        EventChanger.Instance.ActivateOption("TUTORIAL_EXPLORE_TRIGGER", false);
    }

    //this is essentially the "tutorial plot" Update(). The challenge is to stick to this plot but still allow the player to work 
    //throug the plot conversations as denoted by Show/Hide afterchoice or whatever
    //this way the player will have some influence as to how and when the plot happens. The exact timing of the plot events isnt 
    //important, but the sequence and involvement of locations on the map is.
    void Update()
    {
        // TEMP_MAP_TUTORIAL drives the plot: stages 2 and 3 zoom into zone 1, 6 zooms it out, 7
        // opens zone 5 for clicking.
        if (!isZoomed && PlayerAttributes.Instance.GetAttribute("TEMP_MAP_TUTORIAL") == 2 && zone_num == 1)
        {
            // Set before the zoom, as OnMouseClick does, so one zoom starts.
            isZoomed = true;
            StartCoroutine(ZoomInOnZone());
        }
        if(!isZoomed && PlayerAttributes.Instance.GetAttribute("TEMP_MAP_TUTORIAL") == 3 && zone_num == 1)
        {
            isZoomed = true;
            StartCoroutine(ZoomInOnZone());
        }

        if(isZoomed && PlayerAttributes.Instance.GetAttribute("TEMP_MAP_TUTORIAL") == 6 && zone_num == 1)
        {
            // Cleared before the coroutine so the check is not met again next frame.
            isZoomed = false;
            StartCoroutine(ZoomOut());
        }
        
        if(!isZoomed && PlayerAttributes.Instance.GetAttribute("TEMP_MAP_TUTORIAL") == 7 && zone_num == 5)
        {
            clickable = true;
        }

    }

    IEnumerator FadeMap()
    {        
        
        AnimationQueue drawer = GameObject.FindWithTag("DrawerBase").GetComponent<AnimationQueue>();
        
        // MapCoverage clears fading when its reveal ends; without coverage it is cleared at once
        // so the wait below does not hang.
        fading = true;

        if (coverage != null)
        {
            coverage.tzManager = this;
            coverage.RevealLocation();
            
            drawer.Exit(0.5f);
            mapHighlight.isActive = false;
            
            if (reveal)
            {
                reveal.Play();
            }
        }
        else
        {
            fading = false;
            if (reveal)
            {
                reveal.Play();
            }
        }
        
        yield return new WaitUntil(() => !fading);

        if(interactables != null)
        {
            interactables.SetActive(true);
        }
        if(coverage != null)
        {
            // Hides every location first, then pops them in one by one.
            LocationDisplayElement[] locations = GetComponentsInChildren<LocationDisplayElement>();
            foreach(LocationDisplayElement location in locations)
            {
                location.gameObject.SetActive(false);
            }

            for(int i = 0; i < locations.Length; i++)
            {
                locations[i].gameObject.SetActive(true);
                locations[i].PlayAnimation();
                // The last location waits for its full animation so the drawer comes back only
                // after it ends; the others overlap by popinDelay.
                if(i + 1 == locations.Length){
                    yield return new WaitForSeconds(locations[i].duration);
                }
                else{
                    yield return new WaitForSeconds(popinDelay * locations[i].duration);
                }
            }

            drawer.Enter(0.5f);
        }
    }

    public IEnumerator ZoomInOnZone()
    {
        float time = 0;
        float zoom_speed = 3;

        Vector3 cached_center = transform.parent.transform.localPosition;
        Vector3 cached_zoom = transform.parent.transform.localScale;

        // With zoom_speed 3 the zoom lasts 1/3 second; time * zoom_speed runs from 0 toward 1.
        while (time < 1/zoom_speed)
        {
            // Starts from the parent's localPosition but writes world position, so the two match
            // only while the parent's parent has no offset.
            transform.parent.transform.position = Vector3.Lerp(cached_center, center, time* zoom_speed);
            transform.parent.transform.localScale = Vector3.Lerp(cached_zoom, zoom, time * zoom_speed);

            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        isZoomed = true;

        // Moves the interactables 2 units toward the camera so they sit in front of the map and
        // take clicks.
        interactables.transform.localPosition = Vector3.back*2;

        RevealMap();
    }

    public IEnumerator ZoomOut()
    {
        float time = 0;
        float zoom_speed = 2;

        Vector3 cached_center = transform.parent.transform.localPosition;
        Vector3 cached_zoom = transform.parent.transform.localScale;

        // With zoom_speed 2 the zoom out lasts half a second.
        while (time < 1 / zoom_speed)
        {
            transform.parent.transform.position = Vector3.Lerp(cached_center, initial_center, time * zoom_speed);
            transform.parent.transform.localScale = Vector3.Lerp(cached_zoom, initial_zoom, time * zoom_speed);

            yield return new WaitForEndOfFrame();
            time += Time.deltaTime;
        }

        isZoomed = false;

        // Sends the interactables back behind the map so the map takes clicks again.
        interactables.transform.localPosition = Vector3.forward*2;
    }

	void OnMouseUpAsButton()
	{
		OnMouseClick();
	}

}
