using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using TMPro;


/// <summary>
/// Attaches to a GameObject on the world map. On start, it stores the bounds of the collider attached to this GameObject in
/// world coordinates for access later. It holds a chunk of UI elements that can be 
/// activated or deactivated as appropriate, such as the background that provides a level of detail without adding much 
/// computational complexity, as well as the map icon that will act as the visual element for clicking purposes.
/// 
/// <para>Seealso MapManager.cs and MapZoneManager.cs</para>
/// </summary>
public class ZoneManager : MonoBehaviour
{
    /// <summary>
    /// The zone ID corresponds to the index in the maps list of world positions held by MapManager.cs
    /// </summary>
    public int zone_num;

    /// <summary>
    /// This zone's boundaries expressed as a list of points to be calculated based on the collider attached to the dame 
    /// GameObject as added in the editor
    /// </summary>
    public List<Vector3> boundPoints;
    public Vector2 maxBound, minBound;   //stored so we can normalize things later

    public float move_threshold = 0.25f;

    public Camera[] Cameras;
    
    private Vector3 cached_center;
    private float cached_zoom;

    public bool isRevealed = false;
    public bool isZoomed = false;

    public float fadeSpeed;

    private bool firstTimeEnter;
    public bool hideText = false;
    
    public bool fading;

    public GameObject interactables;

    private Collider2D clickAwayCollider;

    public MapCoverage coverage;
    public float popinDelay;

    /// <summary>
    /// Denotes the IDs of locations that are connected to this location on the map and are viewable by the player
    /// </summary>
    [Tooltip("a list of the IDs of locations that are adjacent to this location. If one of these locations is activated and its " +
        "stage is high enough, the first choice button of those locations will be activated. For example, if stage 1 is active, a " +
        "stage 3 level location may send you to stage 2 first, so completing the choice on stage 2 will activate the 'continue'" +
        "button on the stage 3 location, allwoing you to visit it directly")]
    public int[] adjacent_locations;
    
    /// <summary>
    /// These will be applied when the location is newly visited by the player
    /// </summary>
    [Tooltip("These will be applied when the location is newly visited by the player")]
    public EventOptionStatInfluence[] influences_on_explore;

    public EventOptionStatDependence[] requirements_to_explore;

    [TextArea]
    public string revealText;

    public GameObject blockedDarken;

    [HeaderAttribute("Zoom in Data")]
    public float zoom_multiplier = 1; //allows a zone to bring itself closer than allowed by the bounds held by other GameObjects in the zone
    public string returnLocation = "LairUI";
    public Vector3 zoom_offset;


	[Header("FMOD Audio Integration")]
	[Tooltip("FMOD emitter for map reveal sound")]
	public FMODUnity.StudioEventEmitter reveal;
    
    // Use this for initialization
    void Start()
    {
        // Starts from extremes that any collider point inside plus or minus 100 will replace;
        // points beyond that range leave the bound wrong.
        maxBound = Vector2.one * -100;
        minBound = Vector2.one * 100;
        Vector2[] points = gameObject.GetComponent<PolygonCollider2D>().points;

        //Store max and min for height and width of this zone.
        //Since the polygon collider points are relative to the gameObject,
        //find minimum and maximum points and transform those into world coordinates
        foreach (Vector2 p in points)
        {
            if (maxBound.x < p.x)
            {
                maxBound.x = p.x;
            }
            if (maxBound.y < p.y)
            {
                maxBound.y = p.y;
            }
            if (minBound.x > p.x)
            {
                minBound.x = p.x;
            }
            if (minBound.y > p.y)
            {
                minBound.y = p.y;
            }
        }

        // The collider points are local, so both corners go to world space; rotation or negative
        // scale can swap them.
        maxBound = transform.TransformPoint(maxBound);
        minBound = transform.TransformPoint(minBound);

        if (MapManager.Instance != null)
        {
            cached_center = MapManager.Instance.transform.localPosition;
        }
        
        // Replaces any cameras set in the inspector with the main camera only.
        Cameras = new Camera[1];
        Cameras[0] = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        clickAwayCollider = interactables.GetComponent<Collider2D>();

        // The click-away collider stays off until the zone is zoomed in.
        clickAwayCollider.enabled = false;

        hideText = false;

        if (isRevealed)
        {
            StartCoroutine(RevealMap());
        }
    }

    public void EnterHoverZone()
    {
    }

    public void ExitHoverZone()
    {
    }
    
    public void ClickZone()
    {
        if(!isZoomed)
        {
            isZoomed = true;
            if(TransitionScreen.Instance){
                TransitionScreen.Instance.clickBlocker.SetActive(true);
            }
            
            StartCoroutine(ZoomInOnZone());
        }
    }

    public bool CheckRequirements()
    {
        foreach (var dependence in requirements_to_explore)
        {
            if (dependence.CalculateOutcome() == false)
            {
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Start the coroutine to zoom out back to the map and deactivate the zoomed in components of this zone, if this zone
    /// was highlighted.
    /// Calls <see cref="ZoomOutToMap"/>
    /// </summary>
    public void ClickAway()
    {
        // Closes the tray only when hideText is set.
        ClickAway(hideText);
    }

    public void ClickAway(bool closeTray)
    {
        isZoomed = false;
        if (closeTray)
        {
            FXManager.Instance.StartEffect("CloseTray", string.Empty, string.Empty);
        }
        
        if (MapManager.Instance != null)
        {
            StartCoroutine(ZoomOutToMap());
        }
    }


    public IEnumerator RevealMap (bool justexplored = false)
    {
        // Clicks stay blocked during the fade and, for a new exploration, until the locations have
        // popped in.
        TransitionScreen.Instance.SetClickBlocker(true);
        
        yield return StartCoroutine(FadeMap (justexplored));

        if (interactables != null)
        {
            interactables.SetActive(true);
            SetInteractableColliders(false);
            if (justexplored)
            {
                yield return StartCoroutine(PlaceLocations());
            }
        }

        if (!justexplored)
        {
            TransitionScreen.Instance.SetClickBlocker(false);
        }
        else
        {
            
            // A reveal message is followed by "/EndEvent"; if that line is a text macro, finishing
            // it applies the explore influences and starts the "DayTransition" event.
            if (revealText != string.Empty)
            {
                List<string> revealLines = new List<string>();
                
                revealLines.Add(revealText);
                revealLines.Add("/EndEvent");

                // Turns off the zone collider so the zone cannot be clicked while the reveal
                // message shows.
                GetComponent<Collider2D>().enabled = false;

                PlayerAttributes.Instance.SetAttribute("LAST_LOCATION", returnLocation);
                MessageManager.Instance.RemoveMessages();
                foreach (string m in revealLines)
                {
                    MessageManager.MessageType newType;
                    if (EventChanger.Instance.textMacros.ContainsKey(m))
                    {
                        
                        newType = new MessageManager.MessageType(EventChanger.Instance.textMacros[m], 0f, null, true,
                            () => { ApplyInfluenceCaller(); EventChanger.Instance.LoadNewEvent("DayTransition", "fade", 0); });
                    }
                    else
                    {
                        newType = new MessageManager.MessageType(m);
                    }
                    MessageManager.Instance.AddMessage(newType);
                }
            }
            
            FXManager.Instance.StartEffect("OpenTray", string.Empty, string.Empty);
            TransitionScreen.Instance.SetClickBlocker(false);
        }
       
        isRevealed = true;
        
        // Tags every hunting ground under this zone with the zone id once it is revealed.
        HuntingGrounds[] allAreas = GetComponentsInChildren<HuntingGrounds>();
        foreach (HuntingGrounds ground in allAreas)
        {
            ground.ZoneId = zone_num;
        }
        
    }

    public void Explore()
    {
        // The influences are applied here at once, unless reveal text is shown and the "/EndEvent"
        // macro callback will apply them.
        StartCoroutine(RevealMap(true));
        if (revealText == string.Empty || !EventChanger.Instance.textMacros.ContainsKey("/EndEvent"))
        {
            ApplyInfluenceCaller();
        }
    }

    public void ApplyInfluenceCaller()
    {
        foreach (EventOptionStatInfluence influence in influences_on_explore)
        {
            influence.ApplyInfluence();
        }
    }

    IEnumerator FadeMap(bool fade = false)
    {
        
        // Only a new exploration fades; a zone already revealed on load returns at once.
        if (!fade)
        {
            yield break;
        }
        
        FXManager.Instance.StartEffect("CloseTray", string.Empty, string.Empty);
        
        fading = true;
        
        // MapCoverage is given this manager so it can clear fading when the reveal ends.
        coverage.zoneManager = this;
        if (coverage.gameObject.activeSelf)
        {
            coverage.RevealLocation();
            if (reveal)
            {
                reveal.Play();
            }
            else
            {
                Debug.Log("Hey, emitter not set in ZoneManager for zone " + zone_num + "!!!");
            }
        }
        else
        {
            // An inactive coverage would never clear fading, so it is cleared here to keep the
            // wait from hanging.
            fading = false;
            if (reveal)
            {
                reveal.Stop();
            }
            else
            {
                Debug.Log("Hey, emitter not set in ZoneManager for zone " + zone_num + "!!!");
            }
        }
        
        yield return new WaitUntil(() => !fading);
        
    }
    
    public void SetInteractableColliders(bool activated)
    {
        // GetComponentsInChildren skips inactive objects, so nothing changes while the
        // interactables are inactive.
        if (interactables.activeInHierarchy)
        {
            Collider2D[] allColliders = interactables.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D col in allColliders)
            {
                col.enabled = activated;
            }
        }
    }

    public IEnumerator ZoomInOnZone()
    {
        if(MapManager.Instance != null)
        {
            MapManager.Instance.DisableAllOtherColliders(this);
        }
        float time = 0;
        float zoom_speed = 2;


        // The zone's center in world space; the map is later moved by its negative to bring the
        // zone to the middle.
        Vector3 center_location = new Vector3((maxBound.x + minBound.x) / 2, (maxBound.y + minBound.y) / 2, 0);

        //the cached center is used because if this zone's location was not 0,0,x though, the zoom in will not work properly
        Vector3 cached_center = MapManager.Instance != null ? MapManager.Instance.cached_center : Cameras[0].transform.position;

        //Zoom box is how large the screen is - for screenspace, this is the full bounds of the world map, basically, and this
        //gives us an initial value to alter.
        float zoom_level = (maxBound.x - minBound.x) > (maxBound.y - minBound.y) ? 
            MapManager.Instance.zoom_box.x / (maxBound.x - minBound.x) : MapManager.Instance.zoom_box.y / (maxBound.y - minBound.y);

        zoom_level *= zoom_multiplier;
        // The center is scaled by the zoom so the offset still points at the zone after the map
        // grows.
        center_location *= zoom_level;
        center_location += zoom_offset;

        //the cached zoom is used because if this zone was 1 in scale, the zoom in would not work properly
        Vector3 cached_zoom = MapManager.Instance != null ? MapManager.Instance.transform.localScale : Vector3.one;
        Vector3 target_zoom = cached_zoom * zoom_level;
        if(clickAwayCollider != null)
        {
            clickAwayCollider.enabled = true;
        }

        // The zone collider is turned off while zoomed so clicks go to the interactables and the
        // click-away collider.
        GetComponent<Collider2D>().enabled = false;
        while (time < 1/zoom_speed)
        {
            // Time is advanced before the lerp so the last step reaches close to t = 1.
            time += Time.deltaTime;
            
            //Move the camera position based on the time we have
            float newX = Helpers.CosineLerp(cached_center.x, -center_location.x, time * zoom_speed);
            float newY = Helpers.CosineLerp(cached_center.y, -center_location.y, time * zoom_speed);

            //Zoom in the map's scale based on the time as well
            MapManager.Instance.transform.localScale = Helpers.CosineLerp(cached_zoom, target_zoom, time * zoom_speed);
            if(MapManager.Instance != null)
            {
                MapManager.Instance.transform.localPosition = new Vector3(newX, newY, cached_center.z);
            }
            yield return new WaitForEndOfFrame();
        }

        // A zone not yet revealed asks MapManager to reveal it once the zoom ends.
        if(!isRevealed && MapManager.Instance != null)
        {
            MapManager.Instance.RevealLocation(this);
        }

        isZoomed = true;
        // Moves the interactables a little toward the camera; zoom out moves them back by the same
        // 0.01.
        interactables.transform.localPosition += Vector3.back * .01f;
        SetInteractableColliders(true);
        
        if(MapManager.Instance != null)
        {
            // Colliders are turned off again after the zoom so nothing turned on during it can
            // take clicks.
            MapManager.Instance.DisableAllOtherColliders(this);
        }
        TransitionScreen.Instance.clickBlocker.SetActive(false);
    }

    /// <summary>
    /// Activates or deactivates the interactables object, setting all of its children to the opposite state
    /// </summary>
    public void SetClickawayCollider(bool set = true)
    {
        Transform[] allTransforms = interactables.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < allTransforms.Length; i++)
        {
            // The root is set to the given value and every child to the opposite.
            if (allTransforms[i].gameObject == interactables)
            {
                allTransforms[i].gameObject.SetActive(set);
            }
            else
            {
                allTransforms[i].gameObject.SetActive(!set);
            }
        }
    }

    /// <summary>
    /// Performing the inverse operation from ZoomInOnZone. This enables other GameObject colliders and moves the overlay
    /// backwards to let the map's collider work again.
    /// ZoomIn is called from <see cref="ClickZone"/>
    /// </summary>
    /// <returns>yield return object</returns>
    public IEnumerator ZoomOutToMap()
    {
        float time = 0;
        float zoom_speed = 2;

        Vector3 center_location = MapManager.Instance.transform.localPosition;
        Vector3 current_scale = MapManager.Instance.transform.localScale;
        // Zooms back to the MapManager's cached zoom, not to the scale from before the zoom in.
        Vector3 cached_zoom = MapManager.Instance != null ? MapManager.Instance.cached_zoom : Vector3.one;

        float duration = 1 / zoom_speed;

        if(clickAwayCollider != null)
        {
            clickAwayCollider.enabled = false;
        }
        
        FXManager.Instance.StartEffect("CloseTray", string.Empty, string.Empty);
        while (time < duration)
        {
            time += Time.deltaTime;

            //yes i know, its a bit of repeated code. basically i have args to pass in for lerp function and am using
            //localposition in addition to scale because im not sure if we have to distinctly interpolate between the two.
            float newX = Helpers.CosineLerp(center_location.x, MapManager.Instance.cached_center.x, time / duration);
            float newY = Helpers.CosineLerp(center_location.y, MapManager.Instance.cached_center.y, time / duration);

            MapManager.Instance.transform.localScale = Helpers.CosineLerp(
                current_scale, cached_zoom, time * zoom_speed);

            if(MapManager.Instance != null)
            {
                // The z of this ZoneManager's own cached_center is used, set in Start from the
                // map's local position.
                MapManager.Instance.transform.localPosition = new Vector3(newX, newY, cached_center.z);
            }

            yield return new WaitForEndOfFrame();
        }

        // The zone becomes clickable again only after the zoom out is done.
        GetComponent<Collider2D>().enabled = true;

        MessageManager.Instance.RemoveMessages();
        MapManager.Instance.BaseEvent();
        isZoomed = false;
        
        interactables.transform.localPosition += Vector3.forward * .01f;
        SetInteractableColliders(false);
        
        if(MapManager.Instance != null)
        {
            MapManager.Instance.ReEnableAllColliders(this);
        }
        TransitionScreen.Instance.clickBlocker.SetActive(false);
        hideText = false;
    }
    /// <summary>
    /// pops in location on map
    /// </summary>
    public IEnumerator PlaceLocations()
    {
        LocationDisplayElement[] locations = GetComponentsInChildren<LocationDisplayElement>();
        foreach(LocationDisplayElement element in locations)
        {
            element.gameObject.SetActive(false);
        }

        for(int i = 0; i < locations.Length; i++)
        {
            locations[i].gameObject.SetActive(true);
            locations[i].PlayAnimation();
            // Each location waits popinDelay times its own animation length, so a popinDelay below
            // 1 lets the pop-ins overlap.
            yield return new WaitForSeconds(popinDelay * locations[i].duration);
        }
    }
}
