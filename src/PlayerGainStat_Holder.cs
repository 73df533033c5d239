/*
 * Watches the player's four raw element attributes and plays a gain animation for any that change.
 * Start and OnEnable record the current values, and Update compares against them every frame. On a
 * difference, Update calls PlayStatEffectCall, which fires a shared FX and starts the
 * PlayStatEffect coroutine for that element. The coroutine shows the element's object, sets its
 * sigil's shader level, may slide its mover up, waits one animation length and hides it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerGainStat_Holder : MonoBehaviour{

    /// <summary>
    /// Each element object stays inactive except while its gain animation plays; a MoveOnActivate
    /// must be found on it or one of its parents.
    /// </summary>
    public GameObject fire;
    public GameObject water;
    public GameObject earth;
    public GameObject air;
    public GameObject tray;
    /// <summary>
    /// The sigils' renderer materials take a "_Level" float set from the matching raw attribute.
    /// </summary>
    public GameObject fire_sigil;
    public GameObject water_sigil;
    public GameObject earth_sigil;
    public GameObject air_sigil;

    public static PlayerGainStat_Holder Instance;

    float playerFire;
    float playerWater;
    float playerEarth;
    float playerAir;

    /// <summary>
    /// These are the last seen raw values; Update detects a change by comparing against them.
    /// </summary>
    float currentPlayerFire;
    float currentPlayerWater;
    float currentPlayerEarth;
    float currentPlayerAir;

    public MoveOnActivate fireMove;
    public MoveOnActivate waterMove;
    public MoveOnActivate earthMove;
    public MoveOnActivate airMove;

    public UI_Element uiElement;

    void Start() 
    {
        Instance = this;
        currentPlayerFire = PlayerAttributes.Instance.GetAttribute("RAW_FIRE");
        currentPlayerWater = PlayerAttributes.Instance.GetAttribute("RAW_WATER");
        currentPlayerEarth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");
        currentPlayerAir = PlayerAttributes.Instance.GetAttribute("RAW_AIR");
        fire.SetActive(false);
        water.SetActive(false);
        earth.SetActive(false);
        air.SetActive(false);

        // GetComponentInParent starts at the element object itself, so the mover may sit there or
        // on any ancestor.
        fireMove = fire.GetComponentInParent<MoveOnActivate>();
        waterMove = water.GetComponentInParent<MoveOnActivate>();
        earthMove = earth.GetComponentInParent<MoveOnActivate>();
        airMove = air.GetComponentInParent<MoveOnActivate>();
        uiElement = GetComponentInParent<UI_Element>();
    }

    void OnEnable()
    {
        // On first activation Unity runs OnEnable before Start, so Instance is normally still null
        // here and Start records the values instead.
        if(Instance == null)
            return;

        // The values are recorded again on each later enable because Update does not run while
        // disabled; without this, changes made meanwhile would play the effect on re-enable.
        currentPlayerFire = PlayerAttributes.Instance.GetAttribute("RAW_FIRE");
        currentPlayerWater = PlayerAttributes.Instance.GetAttribute("RAW_WATER");
        currentPlayerEarth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");
        currentPlayerAir = PlayerAttributes.Instance.GetAttribute("RAW_AIR");
    }

    private void Update() 
    {
        // Any change, gain or loss, plays the effect; the cached value is refreshed right after,
        // so each change plays once.
        if(currentPlayerFire != PlayerAttributes.Instance.GetAttribute("RAW_FIRE"))
        {
            PlayStatEffectCall("FIRE");
            currentPlayerFire = PlayerAttributes.Instance.GetAttribute("RAW_FIRE");
        }
        
        if(currentPlayerWater != PlayerAttributes.Instance.GetAttribute("RAW_WATER"))
        {
            PlayStatEffectCall("WATER");
            currentPlayerWater = PlayerAttributes.Instance.GetAttribute("RAW_WATER");
        }

        if(currentPlayerEarth != PlayerAttributes.Instance.GetAttribute("RAW_EARTH"))
        {
            PlayStatEffectCall("EARTH");
            currentPlayerEarth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");   
        }

        if(currentPlayerAir != PlayerAttributes.Instance.GetAttribute("RAW_AIR"))
        {
            PlayStatEffectCall("AIR");
            currentPlayerAir = PlayerAttributes.Instance.GetAttribute("RAW_AIR");
        }
    }

    public void PlayStatEffectCall(string stat)
    {
        // The FX starts once per call even when several elements change in one frame, and each
        // call's coroutine runs alongside any still running.
        FXManager.Instance.StartEffect("GainStat_Waiter", string.Empty, string.Empty);
        StartCoroutine(PlayStatEffect(stat));
    }

    IEnumerator PlayStatEffect(string stat)
    {
        if(stat == "FIRE")
        {
            fire.SetActive(true);
            float fireMovementTime = fireMove.movementTime;
            // The mover is forced on, moving up over 1.42 seconds, only while the UI element is
            // inactive; the saved time is for undoing this.
            if(!uiElement.isActive)
            {
                fireMove.active = true;
                fireMove.ChangeMoveType(1.42f, MoveOnActivate.MoveType.Up);
                fireMove.movementTime = 1.42f;
            }
            
            // The level falls as the attribute rises: RAW_FIRE 30 gives 1 - 30/100 = 0.7, and 100
            // gives 0.
            fire_sigil.GetComponent<Renderer>().material.SetFloat("_Level", 1.0f - (PlayerAttributes.Instance.GetAttribute("RAW_FIRE")/100.0f));
            // The wait lasts as long as the animator's current layer-0 state, read in the same
            // frame the object was activated.
            yield return new WaitForSeconds(fire.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            fire.SetActive(false);
            
            // The saved time is restored only if the UI element is still inactive after the wait.
            if(!uiElement.isActive)
            {
                fireMove.movementTime = fireMovementTime;
            }
        }

        if(stat == "WATER")
        {
            water.SetActive(true);
            float waterMovementTime = waterMove.movementTime;
            if(!uiElement.isActive)
            {
                waterMove.active = true;
                waterMove.ChangeMoveType(1.42f, MoveOnActivate.MoveType.Up);
                waterMove.movementTime = 1.42f;
            }
            
            water_sigil.GetComponent<Renderer>().material.SetFloat("_Level", 1.0f - (PlayerAttributes.Instance.GetAttribute("RAW_WATER")/100.0f));
            yield return new WaitForSeconds(water.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            water.SetActive(false);

            if(!uiElement.isActive)
            {
                waterMove.movementTime = waterMovementTime;
            }
        }
        
        if (stat == "EARTH")
        {
            earth.SetActive(true);
            float earthMovementTime = earthMove.movementTime;
            if(!uiElement.isActive)
            {
                earthMove.active = true;
                earthMove.ChangeMoveType(1.42f, MoveOnActivate.MoveType.Up);
                earthMove.movementTime = 1.42f;
            }
            
            earth_sigil.GetComponent<Renderer>().material.SetFloat("_Level", 1.0f - (PlayerAttributes.Instance.GetAttribute("RAW_EARTH")/100.0f));
            yield return new WaitForSeconds(earth.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            
            if(!uiElement.isActive)
            {
                earthMove.movementTime = earthMovementTime;
            }
            earth.SetActive(false);
        }

        if (stat == "AIR")
        {
            air.SetActive(true);
            float airMovementTime = airMove.movementTime;
            if(!uiElement.isActive)
            {
                airMove.active = true;
                airMove.ChangeMoveType(1.42f, MoveOnActivate.MoveType.Up);
                airMove.movementTime = 1.42f;
            }

            air_sigil.GetComponent<Renderer>().material.SetFloat("_Level", 1.0f - (PlayerAttributes.Instance.GetAttribute("RAW_AIR")/100.0f));
            yield return new WaitForSeconds(air.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length);
            
            if(!uiElement.isActive)
            {
                airMove.movementTime = airMovementTime;
            }
            air.SetActive(false);
        }
        
        // A stat string matching no branch does nothing but this wait.
        yield return new WaitForEndOfFrame();
    }
}
