/*
 * Places and scales a background sprite for three stalking distances, and for combat at a size
 * passed in. Each time a stalking or combat view is shown it writes the province type to
 * TEMP_PROVINCE and starts the ambient audio effect. OnDestroy removes that effect and destroys
 * the foliage. InstantiateFoliage fills loadedFoliage with FoliageScreen copies, which
 * ClearFoliage later removes or destroys. GetPosition gives prey spots per distance, optionally
 * from a named alternate set. CombatImage keeps currentSize between calls, so its result depends
 * on the size it was given before.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HuntingBackground : MonoBehaviour
{
    /// <summary>
    /// One named alternate set of prey spots, one spot per distance; GetPosition picks a set by
    /// positionID, ignoring case.
    /// </summary>
    [Serializable]
    public class PreyPosition
    {
        public Vector3 far_position;
        public Vector3 near_position;
        public Vector3 immediate_position;
        public string positionID = string.Empty;
    }
    public Vector3 bgObjectMult = Vector3.one;
    public Vector3 preyLocation_far;
    public Vector3 preyLocation_near;
    public Vector3 preyLocation_immediate;
    public List<PreyPosition> alternatePositions;
    public GameObject stalkingFoliage;
    public GameObject[] loadedFoliage;
    /// <summary>
    /// Layer count used when InstantiateFoliage gets no positive count, as with the
    /// InstantiateFoliage(0) call in the event generator.
    /// </summary>
    public int foliageLayers;
    public StalkingPhaseEventGenerator.ProvinceType type;

    public Vector3 far_scale;
    public Vector3 far_position;
    public Sprite far_hunting;
    public Vector3 near_scale;
    public Vector3 near_position;
    public Sprite near_hunting;
    public Vector3 immediate_scale;
    public Vector3 immediate_position;
    public Sprite immediate_hunting;

    public SpriteRenderer overlay;
    public Sprite far_overlay;
    public Sprite near_overlay;
    public Sprite immediate_overlay;

    [Header("Pursuit Data")]
    public Sprite backgroundImage;
    public Sprite[] backgroundTrees;
    public GameObject[] foliage;
    public float[] foliageWeights;
    public GameObject[] clutter;
    public float[] clutterWeights;
    public GameObject obstaclePrefab;
    public Sprite[] obstacles;
    public Material leftTexture;
    public Material middleTexture;
    public Material rightTexture;
    public float detailScaleOffset;

    [Header("Combat Data")]
	public Vector3 combat_scale_max;
	public Vector3 combat_scale_min;
	public Vector3 combat_position_max;
    public Vector3 combat_position_min;
	public Sprite img_combat;

	public Vector3 playerCombatLocation;
    public Vector3 playerIdleLocation;
	public Vector3 enemyCombatLocation;
    public Vector3 enemyIdleLocation;

    /// <summary>
    /// Size at which the combat frame starts to shrink; below it the full combat_scale_max frame is
    /// kept.
    /// </summary>
    public int sizeThreshold;
	/// <summary>
	/// Cap for the size passed to CombatImage; CombatImage raises it to sizeThreshold if it is set
	/// lower.
	/// </summary>
	public int maxAllowedSize;
	/// <summary>
	/// Share of objectScales removed at the largest size; left at 0, CombatImage derives it once
	/// from the x scales and keeps it.
	/// </summary>
	public float scaleChange;

	[Header("Info For other Objects")]
	public Vector3 firePosition;
	public Vector3 earthPosition;
	public Vector3 waterPosition;
	public Vector3 airPosition;
	public float objectScales;
	/// <summary>
	/// Size given to the last CombatImage call, which the next call reads to decide whether to
	/// rescale.
	/// </summary>
	public int currentSize;
    public Color bkgNightTint;
    public Color bkgActorColor;
    public bool isNight = false;


	/// <summary>
	/// ambName is the audio resource under Audio/; ambEffectName, when not empty, is the effect
	/// name that is started and later removed, otherwise ambName is used for both.
	/// </summary>
	[Header("FMOD Studio Emitter Parameters")]
	public string ambName;
	public string ambEffectName;

	//Drawing Gizmo values
	public bool showCombatPositions;
	public bool showPreyPositionFar;
	public bool showPreyPositionNear;
	public bool showPreyPositionImmediate;
	
	/// <summary>
	/// Editor markers only: red for idle spots, blue for combat spots, green for the default prey
	/// spot and smaller blue spheres for each alternate set at an enabled distance.
	/// </summary>
	void OnDrawGizmos(){
		if( showCombatPositions ){
			Gizmos.color = Color.red;
			Gizmos.DrawSphere( playerIdleLocation, 0.2f );
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere( playerCombatLocation, 0.2f );
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(enemyIdleLocation, 0.2f);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(enemyCombatLocation, 0.2f);
        }

		if( showPreyPositionFar ){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere( preyLocation_far, 0.2f );
			Gizmos.color = Color.blue;
			foreach( PreyPosition alt in alternatePositions){
				Gizmos.DrawSphere( alt.far_position, 0.15f );
			}
		}

		if( showPreyPositionNear ){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere( preyLocation_near, 0.2f );
			Gizmos.color = Color.blue;
			foreach( PreyPosition alt in alternatePositions){
				Gizmos.DrawSphere( alt.near_position, 0.15f );
			}
		}

		if( showPreyPositionImmediate ){
			Gizmos.color = Color.green;
			Gizmos.DrawSphere( preyLocation_immediate, 0.2f );
			Gizmos.color = Color.blue;
			foreach( PreyPosition alt in alternatePositions){
				Gizmos.DrawSphere( alt.immediate_position, 0.15f );
			}
		}
	}
	
	
	/// <summary>
	/// Example: sizeThreshold 3, maxAllowedSize 5 and maxSize 4 give multiplier 2 and denominator
	/// 3, so scale and position move two thirds of the way from the max frame to the min frame;
	/// maxSize 5 reaches the min frame, while maxSize 3 moves only one third of the way.
	/// </summary>
	public void CombatImage( int maxSize ) {

        PlayerAttributes.Instance.SetAttribute( "TEMP_PROVINCE", (int) type );

        //Manage ambient down effect
        if ( ambName != string.Empty ){
            if ( ambEffectName != string.Empty ){
                FXManager.Instance.StartEffect("Audio/" + ambName, ambEffectName );
            }
            else{
                FXManager.Instance.StartEffect("Audio/" + ambName, ambName);
            }
            
        }
        //End manage ambient down effect
        if ( overlay != null ) {
            overlay.gameObject.SetActive( false );
        }

		// Keeps the denominator below at least 1, so the cap that follows cannot pull a size at or
		// above the threshold back under it.
		if( maxAllowedSize < sizeThreshold ){
			maxAllowedSize = sizeThreshold;
		}
		if( maxSize > maxAllowedSize ){
			maxSize = maxAllowedSize;
		}

		// Rescales only while the last size was below the threshold; once currentSize reaches it,
		// later calls leave the transform unchanged whichever way maxSize moves.
		if( maxSize >= sizeThreshold && currentSize < sizeThreshold ) {
			float multiplier = maxSize - sizeThreshold + 1; 
			float denominator = maxAllowedSize - sizeThreshold + 1; 

			Vector3 scaleDiff = combat_scale_max - combat_scale_min;
			Vector3 positionDiff = combat_position_max - combat_position_min;
			transform.localScale = combat_scale_max  - (scaleDiff * ( multiplier / denominator ));
			// The position moves from combat_position_max toward combat_position_min, while the scale
			// shrinks from combat_scale_max toward combat_scale_min.
			transform.localPosition = combat_position_max - (positionDiff * ( multiplier / denominator ));
			// Example: combat_scale_max.x 2 and combat_scale_min.x 1 give scaleChange 0.5; with
			// the two-thirds step objectScales becomes 1 - 0.5 * 2/3, about 0.67.
			if( scaleChange == 0 ){
				scaleChange = scaleDiff.x / combat_scale_max.x;
			}

			objectScales = 1 - (scaleChange * (multiplier / denominator));
		} else if( maxSize < sizeThreshold && currentSize < maxSize ) {
			// Below the threshold, only a size larger than the last one restores the full frame;
			// an equal or smaller size keeps the current transform.
			transform.localScale = combat_scale_max;
			transform.localPosition = combat_position_max;
			objectScales = 1.0f;
		}

		currentSize = maxSize;
		GetComponent<SpriteRenderer>().sprite = img_combat;

        // Tints only when isNight is set; a day call leaves the renderer color unchanged,
        // including an earlier night tint.
        if (isNight)
        {
            GetComponent<SpriteRenderer>().color = bkgNightTint;
        }
    }

	/// <summary>
	/// dist 3 is far, 2 near and 1 immediate; any other value uses the far frame, sprite and
	/// overlay.
	/// </summary>
	public void StalkingImage( int dist ) {

        PlayerAttributes.Instance.SetAttribute( "TEMP_PROVINCE", (int) type );

        //Manage ambient down effect
        if (ambName != string.Empty)
        {
            if (ambEffectName != string.Empty)
            {
                FXManager.Instance.StartEffect("Audio/" + ambName, ambEffectName);
            }
            else
            {
                FXManager.Instance.StartEffect("Audio/" + ambName, ambName);
            }

        }
        //End manage ambient down effect

        switch ( dist ) 
		{
		    case 3: // Far
			    transform.localScale = far_scale;
			    transform.localPosition = far_position;
			    GetComponent<SpriteRenderer>().sprite = far_hunting;

                if ( overlay != null ) {
                    overlay.sprite   = far_overlay;
                }
                if (isNight)
                {
                    GetComponent<SpriteRenderer>().color = bkgNightTint;
                }
                break;
		    case 2: // Near
			    transform.localScale = near_scale;
			    transform.localPosition = near_position;
			    GetComponent<SpriteRenderer>().sprite = near_hunting;

                if ( overlay != null ) {
                    overlay.sprite = near_overlay;
                }
                if (isNight)
                {
                    GetComponent<SpriteRenderer>().color = bkgNightTint;
                }
                break;
		    case 1: // Immediate
			    transform.localScale = immediate_scale;
			    transform.localPosition = immediate_position;
			    GetComponent<SpriteRenderer>().sprite = immediate_hunting;

                if ( overlay != null ) {
                    overlay.sprite = immediate_overlay;
                }
                if (isNight)
                {
                    GetComponent<SpriteRenderer>().color = bkgNightTint;
                }
                break;
		    default:
			    transform.localScale = far_scale;
			    transform.localPosition = far_position;
			    GetComponent<SpriteRenderer>().sprite = far_hunting;

                if (overlay != null)
                {
                    overlay.sprite = far_overlay;
                }
                if (isNight)
                {
                    GetComponent<SpriteRenderer>().color = bkgNightTint;
                }
                break;
		}
	}

	/// <summary>
	/// Removes the effect under the same name the views passed as the effect name, then destroys
	/// the foliage objects rather than only removing their screens.
	/// </summary>
	void OnDestroy(){
        //Manage ambient down effect
        if ( ambName != string.Empty )
        {
            if (ambEffectName != string.Empty)
            {
                FXManager.Instance.RemoveEffect(ambEffectName);
            }
            else
            {
                FXManager.Instance.RemoveEffect(ambName);
            }
            
        }
        //End manage ambient down effect

        //Clear foliage if we still have effects up
        ClearFoliage(true);
    }

    #region Stalking Foliage Management

    /// <summary>
    /// Rebuilds only when the wanted count differs from the loaded count or clear is true; with
    /// layers 0 and clear false, any non-empty array counts as different. Each new FoliageScreen
    /// gets the total level count before Populate receives its index, so 3 layers give indexes 0, 1
    /// and 2 with foliageLevels 3.
    /// </summary>
    [ContextMenu("Load Foliage")]
    public void InstantiateFoliage( int layers = 0, bool clear = true ){
        if( stalkingFoliage != null ){
            if( loadedFoliage.Length != layers || clear) {
                if( loadedFoliage.Length > 0 ){
                    ClearFoliage(false);
                }
                //Use the passed layer count when it is given, otherwise foliageLayers
                if ( layers > 0 ) {
                    loadedFoliage = new GameObject[layers];
                }
                else {
                    loadedFoliage = new GameObject[foliageLayers];
                }

                for(int i = 0; i < loadedFoliage.Length; i++){
                    loadedFoliage[i] = Instantiate( stalkingFoliage );
                    loadedFoliage[i].GetComponent<FoliageScreen>().foliageLevels = loadedFoliage.Length;
                    loadedFoliage[i].GetComponent<FoliageScreen>().Populate( i );
                    if ( isNight )
                    {
                        loadedFoliage[i].GetComponent<FoliageScreen>().SetTintColor( bkgNightTint );
                    }
                }
            }
        }
    }

    /// <summary>
    /// With an ID, the first alternate set whose ID matches wins; if that set matches but dist is
    /// not 1, 2 or 3, the scan goes on and then falls back to the defaults. An unknown distance
    /// yields the zero vector.
    /// </summary>
    public Vector3 GetPosition( int dist, string alternatePositionID = "" ){
        //If alternatePositions exist
        if( alternatePositionID != string.Empty ){
            foreach( PreyPosition p in alternatePositions ){
                if( p.positionID.ToLower() == alternatePositionID.ToLower() ){
                    switch(dist){
                        case 1: // Immediate
                            return p.immediate_position;
                        case 2: // Near
                            return p.near_position;
                        case 3: // Far
                            return p.far_position;
                    }
                }
            }
        }
        //Fall back to the default prey locations
        switch(dist){
            case 1: // Immediate
                return preyLocation_immediate;
            case 2: // Near
                return preyLocation_near;
            case 3: // Far
                return preyLocation_far;
        }

        return new Vector3( 0, 0, 0 );
    }

    /// <summary>
    /// destroy true deletes the objects, as OnDestroy does; false calls RemoveScreen on each one
    /// and leaves the array in place for InstantiateFoliage to replace.
    /// </summary>
    public void ClearFoliage(bool destroy = false){
        for(int i = 0; i < loadedFoliage.Length; i++){
            if( destroy){
                Destroy( loadedFoliage[i] );
            }
            else {
                loadedFoliage[i].GetComponent<FoliageScreen>().RemoveScreen();
            }
        }
    }


    #endregion
}
