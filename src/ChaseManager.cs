/*
 * Runs the pursuit minigame: Start reads player attributes and the prey's stats to derive distance
 * bands, click tolerances and speeds, then sets up the prey, background, camera, terrain and
 * audio, and holds stateChange true for startDelay. Each frame, Update turns quick clicks near the
 * prey into a pull on the prey container's destination toward distanceMin and a boost to speedMod,
 * which decays over time and scales the terrain's scroll rate. The prey actor's z position decides
 * the outcome: reaching distanceMax fails the chase, and reaching distanceMin in the camera's lane
 * starts the end sequence. PursuitSuccess and PursuitFail pick the next event and update mastery,
 * and OnDestroy restores the camera, cursor and audio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChaseManager : MonoBehaviour
{
	public int heightScale = 5;
	public float detailScale = 5f;
	public float parabolicScale = 1f;
	public float maxTerrainLoop = 10f;
	
	public bool tutorial;
	public GameObject tutorialHolder;

	public bool debug;
	public enum ClickMode { Accuracy, Rapid }
	public ClickMode clickMode;
	public int totalClicks;

	public GameObject prey;
	public HuntingBackground background;
	
	/// <summary>
	/// Assigned in Start, so it refers to the most recently started manager.
	/// </summary>
	public static ChaseManager instance;
	public Light lightSource;
	public Vector3 lightPosition;
	public AnimationCurve clickValueCurve;
	/// <summary>
	/// Read once in Start; AIR drives movement rate and click pull, and WATER, against the prey's
	/// air, widens or narrows click tolerances and slash time.
	/// </summary>
	private float airAttribute;
	private float waterAttribute;
	/// <summary>
	/// Clamp range for the AIR difference in Start; y also divides the clamped value, so it must
	/// not be zero.
	/// </summary>
	public Vector2 attributeDelta;

	public float startDelay;
	public bool swipeActive;
	/// <summary>
	/// While true, clicks are ignored, the terrain rate is not updated and the fail and success
	/// checks are skipped; StateChanging and every outcome path set it.
	/// </summary>
	public bool stateChange;
	public int stateChangeLock;

	[Header("Terrain Settings")]
	public TerrainManager terrainManager;
	public float tutorialTimeOutLimit = 30f;

	public float movementRateMin;
	public float movementRateMax;
	public float minTerrainLoop;

	public int population;
	public int clutterPop;

	/// <summary>
	/// Set to 100 in Start and multiplied by distanceMax to place effects and the cursor above the
	/// chase's sorting orders.
	/// </summary>
	public static float CHASE_GRAINULARITY;

	[Header("Prey Settings and Objects")]
	public Vector2 preyScale;
	public float camHeight;
	public ChaseActorContainer preyContainer;
	public PreyInformation preyInfo;
	public GameObject preyObj;
	public ChaseActorContainer cameraContainer;

	public float preyContainerSpeed;
	public AnimationCurve velocityCurve;
	public AnimationCurve tutorialVelocityCurve;
	public float cameraContainerSpeed;
	public float pursuitAttackDamage;

	public float preySlashTime;
	public float preySlashMod;

	public Vector3 finalPosition;
	public float finalPositionPercent;

	public float camShakeAmount;
	public float camShakePercent;

	public float preyObstacleDistance;

	public ParticleSystem[] slashParticles;

	[Header("Lane Settings")]
	public Vector3[] lanePos;
	public int centerLane;

	[Header("Chasing and Clicking Settings")]
	public int distanceIndex;
	private int currentIndex;
	public float distanceMax, distanceMin;
	/// <summary>
	/// Width of one band in world z, e.g. min 5, max 15, 5 bands gives 2.
	/// </summary>
	private float indexSize;
	/// <summary>
	/// Multiplies the prey's on-screen width to give the hit radius in pixels.
	/// </summary>
	public float clkSuccessRange;
	public float clkSuccessRangeMod;
	/// <summary>
	/// World z distance a click pulls the prey's destination, before the hit or miss multiplier.
	/// </summary>
	public float clkSuccessDist;
	public float clkFailRange;
	public float clkFailRangeMod;
	public float clkFailDelta;
	/// <summary>
	/// A release counts as a click only if the button was held for less than this many seconds.
	/// </summary>
	public float clkTime;

	public float speedModMax;
	public float speedModMin;
	public float speedModIncrement;
	public float speedModResetTime;

	private float movementRate;
	/// <summary>
	/// Fraction added to movementRate, e.g. 0.2 makes the terrain scroll 20% faster; raised by
	/// clicks and decayed in Update.
	/// </summary>
	private float speedMod;
	private float speedModResetTimer;

	public float elapsedTime;
	public float preyDistance;
	public float slowDownSetting;
	public int tutorialClicksToStart;

	public bool opening;

	[Header("End of Sequence Effects")]
	public bool sequenceEnd;
	public bool timeStopped;
	public float maxPulseRate, minPulseRate;
	public SpriteRenderer spotlight;
	public ParticleSystem slashSystem;
	public ParticleSystem explosionSystem;
	ParticleSystem cloud;
	public Sprite cursorChange;
	private Sprite oldSprite;
	/// <summary>
	/// Seconds the left button has been held in the current press.
	/// </summary>
	private float timeSinceClickStarted = 0f;

	[Header("FMOD Audio Integration")]
	[Tooltip("Effect name for hunting pursuit sfx")]
	public string chaseName;
	[Tooltip("Name for deletion")]
	public string chaseEffectName;

	[Tooltip("Effect name for the hunting pursuit music")]
	public string musicName;
	[Tooltip("Name for deletion")]
	public string musicEffectName;

	[Tooltip("FMOD audio paramter for pursuit intensity")]
	public string fmodIntensityName;
	private float fmodIntensityValue;
	[Tooltip("FMOD audio parameter for the end scene")]
	public string fmodEndName;
	private float fmodEndValue;
	[Tooltip("FMOD audio parameter for the province")]
	public string fmodProvinceName;
	private float fmodProvinceValue;

	/// <summary>
	/// Seconds the tutorial has run without the skip dialog being opened.
	/// </summary>
	private float tutorialTimeOut;
	private bool tutorialTimeOutPause = false;
	private bool tutorialPause = false;

	/// <summary>
	/// Cursor sorting order saved by ChangeMouse(true) and put back by ChangeMouse(false).
	/// </summary>
	private int originalMouseSortingOrder;

	
	void Start()
	{

		// Effects are keyed by chaseEffectName and musicEffectName so RemoveChaseAudio can stop
		// them later.
		StartChaseAudio();
		this.opening = true;

		CHASE_GRAINULARITY = 100;

		var bgRenderers = spotlight.GetComponentsInChildren<SpriteRenderer>();
		for (var i = 0; i < bgRenderers.Length; i++){
			// Uses distanceMax as it stands before the act scaling below; e.g. 12.5 gives order
			// 1252, and slash particles get 1253.
			bgRenderers[i].sortingOrder = Mathf.FloorToInt(distanceMax * CHASE_GRAINULARITY) + 2;
		}

		for (var i = 0; i < slashParticles.Length; i++){
			slashParticles[i].GetComponent<ParticleSystemRenderer>().sortingOrder = Mathf.FloorToInt(distanceMax*CHASE_GRAINULARITY)+3;
		}

		if (DebugController.instance != null)
		{
			this.debug = DebugController.instance.chaseDebugMode;
		}
		else
		{
			this.debug = false;
		}
		
		// Zeroing these before the derivations below keeps the derived click values at zero too,
		// since each is a linear function of these fields or a reading of the flat curve.
		if (this.debug)
		{
			clkSuccessRange = 0f;
			clkSuccessRangeMod = 0f;
			clkSuccessDist = 0f;
			clkFailRange = 0f;
			clkFailRangeMod = 0f;
			clkFailDelta = 0f;
			
			velocityCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
			clickValueCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
		}

		// The act number drives the difficulty scaling of distances and camera height.
		int act = (int)PlayerAttributes.Instance.GetAttribute("act");

		slowDownSetting = 1f;

        instance = this;
		swipeActive = false;
		stateChange = true;
		timeSinceClickStarted = 0f;

		stateChangeLock = 0;

		elapsedTime = 0f;
		totalClicks = 0;

		// Middle lane index: 5 lanes give 2, 4 lanes give 1.
		centerLane = (lanePos.Length - 1) / 2;

		// Difficulty Scaling
		if (act == 2)
		{
			// Shifting both bounds by the same amount moves the chase farther out without changing
			// the band width.
			this.distanceMin += 5;
			this.distanceMax += 5;
		}
		else if (act == 3)
		{
			this.distanceMin += 10;
			this.distanceMax += 10;
		}
		// E.g. act 2 with min 5 and max 15 becomes 10 and 20; with 5 bands indexSize stays 2.
		indexSize = (distanceMax - distanceMin) / distanceIndex;

		airAttribute = PlayerAttributes.Instance.GetAttribute("AIR");
		waterAttribute = PlayerAttributes.Instance.GetAttribute("WATER");

		if (!tutorial)
		{
			bool makeObjs = false;
			// Finds prey in scene or loads it
			prey = GameObject.FindGameObjectWithTag("Prey");
			if (prey == null)
			{
				// Only the first ';'-separated field of CURRENT_PREY names the prey resource.
				prey = Instantiate(Resources.Load(ResourceCalls.Prey(PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY").Split(';')[0]))) as GameObject;
				makeObjs = true;
			}

			preyInfo = prey.GetComponent<PreyInformation>();
			if (makeObjs)
			{
                int dist = Mathf.RoundToInt(PlayerAttributes.Instance.GetAttribute("HUNTING_DISTANCE"));
				// A missing or zero stored distance starts the prey in band 2.
				if (dist == 0)
				{
					dist = 2;
				}
				preyInfo.distance = dist;
                // Cleared after use so the next hunt does not inherit this distance; a prey
                // already in the scene keeps its own distance.
                PlayerAttributes.Instance.SetAttribute("HUNTING_DISTANCE", 0);



			}
			if (background == null)
			{
				Object backgroundPrefab = Resources.Load(ResourceCalls.HuntingBackground(PlayerAttributes.Instance.GetAttributeString("HUNTING_GROUND")));
				// Falls back to the default background when the named hunting ground has no
				// resource.
				if (backgroundPrefab == null)
				{
					backgroundPrefab = Resources.Load(ResourceCalls.HuntingBackground("HeartboneValleyBkg"));

				}

				GameObject backgroundObject = Instantiate(backgroundPrefab) as GameObject;

				background = backgroundObject.GetComponent<HuntingBackground>();
			}
		}
		else
		{
			// The tutorial always chases the same prey from band 1 on the default background.
			prey = Instantiate(Resources.Load(ResourceCalls.Prey("treetail"))) as GameObject;
            preyInfo = prey.GetComponent<PreyInformation>();
            preyInfo.distance = 1;
            PlayerAttributes.Instance.SetAttribute("HUNTING_DISTANCE", 0);
            Object backgroundPrefab = Resources.Load(ResourceCalls.HuntingBackground("HeartboneValleyBkg"));
			GameObject backgroundObject = Instantiate(backgroundPrefab) as GameObject;
			background = backgroundObject.GetComponent<HuntingBackground>();
		}

        camHeight += preyInfo.chaseHeightOffset;
		if(act == 2)
		{
			camHeight += 3f;
		}
		else if(act == 3)
		{
			camHeight += 6f;
		}
		finalPosition.y += preyInfo.chaseHeightOffset / 2;
		tutorialHolder.SetActive(tutorial);
		ChangeCameraType(true);
		// Prey object creation and settings
		preyObj = Instantiate<GameObject>((GameObject)Resources.Load(ResourceCalls.Prey((preyInfo.name).Replace("(Clone)", string.Empty)) + "_Chase"));
		preyObj.transform.parent = preyContainer.chaseActor.transform;

		// Initialize Chase Actor
		preyContainer.chaseActor.GetComponent<ChaseActor>().Copy(preyObj.GetComponent<ChaseActor>());
		this.cloud = preyContainer.chaseActor.GetComponent<ParticleSystem>();

		// Calculate modified time to slash
		this.preySlashTime = (waterAttribute - preyInfo.air) / 100f * preySlashMod + preySlashTime;

		// Initialize Prey Container (x,z)
		preyContainer.Initialize(this.preyScale, new Vector3(0f, 0f, preyInfo.distance * indexSize - indexSize / 2f + distanceMin), preyContainerSpeed, 0f, preySlashTime);
		prey.transform.parent = null;
		// Detaches the stalking prey and background and moves both 100 units back on z from this
		// manager.
		prey.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 100f);
		background.transform.parent = null;
		background.transform.position = prey.transform.position;

		// Initialize Clicking Settings

		this.clkSuccessRange = (waterAttribute - preyInfo.air) / 100f * this.clkSuccessRangeMod + this.clkSuccessRange;
		this.clkFailRange = (waterAttribute - preyInfo.air) / 100f * this.clkFailRangeMod + this.clkFailRange;
		// E.g. attributeDelta (-50, 50), AIR 70 and prey air 40 give 30 / 50 = 0.6 as the curve
		// input; a weaker AIR can feed negative inputs.
		clkSuccessDist = clickValueCurve.Evaluate(Mathf.Clamp(airAttribute - preyInfo.air,attributeDelta.x, attributeDelta.y) / attributeDelta.y);

		// Initilzed Rate Settings
		float rangeRate = movementRateMax - movementRateMin;
		// E.g. AIR 50 with rates 2 to 6 gives 2 + 0.5 * 4 = 4.
		movementRate = ((airAttribute / 100f) * rangeRate) + movementRateMin;
		terrainManager = this.GetComponentInChildren<TerrainManager>();

		//add offset from preyInfo
		detailScale += background.detailScaleOffset;
		// The terrain gets the same base rate as movementRate.
		terrainManager.SetTerrainManager(heightScale, detailScale, parabolicScale, (((airAttribute / 100) * rangeRate) + movementRateMin), minTerrainLoop, maxTerrainLoop, population, clutterPop);
		finalPositionPercent = 0;

		// Set background values from the hunting background
		this.GetComponentInChildren<TreelineGenerator>().trees = background.backgroundTrees;
		this.GetComponentInChildren<TreelineGenerator>().bgObjResize = background.bgObjectMult;


		// Keeps stateChange true for startDelay seconds, so no input or outcome check runs until
		// the chase has settled.
		StartCoroutine(StateChanging(startDelay, true));
	}
	/// <summary>
	/// Called with the skip dialog's response: "GO" wins with an ambush hit, and any other answer
	/// resumes the paused tutorial with the chase cursor back.
	/// </summary>
	public void SkipTutorialPursuit(string result)
	{
		if (result == "GO")
		{
			PursuitSuccess(true);
		}
		else
		{
			tutorialPause = false;
			ChangeMouse(true);
		}
	}
	// Update is called once per frame
	void Update()
	{
		// Skip Pursuit When Enabled
		if(SettingsManager.Instance.GetUserPref("SKIP_PURSUIT") == 1f && !stateChange)
		{
			// Checked only while stateChange is false, so the skip resolves once and blocks
			// further clicks and checks.
			stateChange = true;
			// Settled by Air, as the stalking phase settles a skipped pursuit; the tutorial's
			// chase is always won.
			if (!tutorial && preyInfo.air > PlayerAttributes.Instance.GetAttribute("AIR"))
			{
				PursuitFail();
			}
			else
			{
				PursuitSuccess(true);
			}
		}
		// While the skip dialog is open, the tutorial chase freezes entirely.
		if(tutorial && tutorialPause == true)
		{
			return;
		}
		// Open Skip Dialog After Timeout
		if (tutorial && tutorialTimeOutPause == false)
		{
			// Once tutorialTimeOutPause is set it stays set in this class, so the dialog opens at
			// most once per chase.
			this.tutorialTimeOut += Time.deltaTime;
			if(this.tutorialTimeOut > tutorialTimeOutLimit)
			{
				// Autoclick On The Dialog If Player Already Skips
				if(SettingsManager.Instance.GetUserPref("SKIP_PURSUIT") == 1f)
				{
					SkipTutorialPursuit("GO");
				}
				// Opens the skip dialog by triggering the settings checkbox, then routes its
				// answer to SkipTutorialPursuit.
				Camera.main.GetComponent<SettingsManager>().skipPursuitCheckbox.GetComponent<UI_Button>().OnClickTrigger();
				HiddenObjectRegistry.Instance.PriorityBarrier.AddResponseCallback((string response) => {
					SkipTutorialPursuit(response);
				});
				// Restores the normal cursor while the dialog is up; SkipTutorialPursuit switches
				// it back.
				ChangeMouse(false);
				tutorialTimeOutPause = true;
				tutorialPause = true;
				this.tutorialTimeOut = 0f;
			}
		}
		// SpeedMod Checks 
		this.speedModResetTimer += Time.deltaTime;

		// Clicking Checks --> Varies based on clicking mode
		if (Input.GetMouseButtonDown(0))
		{
			// A new press restarts the hold timer, which measures the press length checked on
			// release.
			timeSinceClickStarted = 0f;
		}

		if(Input.GetMouseButton(0))
		{

			timeSinceClickStarted += Time.deltaTime;
		}
		
		// E.g. with clkTime 0.3 a 0.5 second hold is ignored, and so is any release while
		// stateChange is set.
		if (Input.GetMouseButtonUp(0) && !stateChange && timeSinceClickStarted < this.clkTime )
		{
			timeSinceClickStarted = 0f;

			Vector3 preyPosition = Camera.main.WorldToScreenPoint(preyObj.transform.position);
			Vector2 clickPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			float difference = (clickPosition - new Vector2(preyPosition.x, preyPosition.y)).magnitude;

			// Screen-space length of the prey sprite's scaled width, measured leftward from its
			// centre, so the hit radius follows the prey's on-screen size.
			float sDistance = (Camera.main.WorldToScreenPoint(preyObj.transform.position + Vector3.left * (preyObj.GetComponent<SpriteRenderer>().bounds.size.x * preyObj.transform.localScale.x)) - preyPosition).magnitude;
			float gMod = 0f;
			// E.g. sDistance 80 pixels and clkSuccessRange 0.5: clicks within 40 pixels of the
			// prey's centre hit.
			if (difference <= sDistance * clkSuccessRange)
			{
				var main = this.cloud.main;
				main.startColor = Color.green;
				// SUCCESSFUL CLICK
				CursorChanger.Instance.StartAnimation(CursorChanger.CursorAnimationType.Shrink);
				CursorChanger.Instance.StartColorChange(Color.green);
				preyContainer.clicks++;
				// A hit pulls 1.25 times clkSuccessDist and a miss 0.35 times, so misses still
				// make slow progress; with 0.4 that is 0.5 or 0.14.
				gMod = 1.25f;
			}
			else
			{
				var main = this.cloud.main;
				main.startColor = Color.white;
				// Unsuccessful click behave differently based on player input window
				CursorChanger.Instance.StartAnimation(CursorChanger.CursorAnimationType.Grow);
				CursorChanger.Instance.StartColorChange(Color.white);
				gMod = 0.35f;
			}
			// The pull stops once the destination is at or before distanceMin.
			if (preyContainer.containerDestination.z >= this.distanceMin)
			{
				preyContainer.containerDestination -= new Vector3(0f, 0f, this.clkSuccessDist) * gMod;
			}

			ApplySpeedChange(gMod);
			// Equality fires the tutorial's next phase once, on the click that reaches the count.
			if (tutorial && preyContainer.clicks == preyContainer.clicksToContinue)
			{
				tutorialHolder.GetComponent<TutorialChaseText>().SetPhase(1);
			}
		}
		
		// Speed Reset
		if (speedModResetTimer > speedModResetTime)
		{
			speedModResetTimer = 0f;

			// Every speedModResetTime seconds speedMod steps one increment toward zero, snapping
			// to zero when closer than a step; e.g. 0.25 with increment 0.1 becomes 0.15.
			if (Mathf.Abs(speedMod) < speedModIncrement)
			{
				this.speedMod = 0f;
			}
			else
			{
				this.speedMod -= Mathf.Clamp(speedModIncrement * Mathf.Sign(speedMod), speedModMin, speedModMax);
			}

		}

		// Terrain Movement
		if (!stateChange)
		{
			// E.g. movementRate 4 and speedMod 0.2 scroll the terrain at 4.8.
			terrainManager.UpdateMovementRate(movementRate + speedMod * movementRate);
		}

		// Percent Values
		if (preyContainer.chaseActor.transform.position.z - this.distanceMin < indexSize)
		{
			// Once the actor is within one band of distanceMin, the destination's place in that
			// band maps to 0..1; e.g. indexSize 2 and a destination 1 past distanceMin give 0.5.
			finalPositionPercent = 1f - (preyContainer.containerDestination.z - this.distanceMin) / indexSize;
		}
		
		// State checks
		if (!stateChange)
		{
			// Closer to Fail
			if (preyContainer.chaseActor.transform.position.z >= distanceMax && !tutorial)
			{
				// The tutorial chase cannot fail by distance.
				stateChange = true;
				PursuitFail();
			}
			// Closer to Success
			if (preyContainer.chaseActor.transform.position.z <= this.distanceMin && preyContainer.currentLane == cameraContainer.currentLane)
			{
				PlayerAttributes.Instance.SetAttribute(fmodEndName, 1f);
				finalPositionPercent = 1f;

				swipeActive = true;
				stateChange = true;

				// Slows the terrain to a tenth and freezes the prey's animation for the end
				// sequence.
				this.slowDownSetting = 0.1f;

				preyContainer.BeginEndSequence();

				// End Sequence Flag set for Chase Manager and Reference
				this.sequenceEnd = true;

				// Slow Prey Down
 				preyContainer.chaseActor.GetComponentInChildren<Animator>().speed = 0f;
				terrainManager.UpdateMovementRate(movementRate*slowDownSetting);

				// Resize Dissolve (Scare Spotlight)
				DissolveFadeTransition dissolveFade = spotlight.GetComponent<DissolveFadeTransition>();
				if (dissolveFade != null) {
					dissolveFade.SetOn(true);
				} 
			}
		}


		// Pursuit Sound Loop Intensity Calc
		PlayerAttributes.Instance.SetAttribute(fmodIntensityName, (10 + speedMod * movementRate) / preyContainer.chaseActor.transform.position.z);
	}
	/// <summary>
	/// Adds amount increments to speedMod, clamped to speedModMin..speedModMax; e.g. 0.1 increment
	/// and a hit's 1.25 add 0.125.
	/// </summary>
	public void ApplySpeedChange(float amount)
	{
		// Clamp SpeedMod between min and max amounts
		speedMod = Mathf.Clamp(speedMod + speedModIncrement * amount, speedModMin, speedModMax);
	}
	/// <summary>
	/// A negative count records its size as misclicks; unlike ApplySpeedChange, speedMod is not
	/// clamped here, e.g. -2 subtracts two increments.
	/// </summary>
	public void AddClicks(float clickNum)
	{
		if (clickNum < 0)
		{
			preyContainer.misClick += -clickNum;
		}
		speedMod += speedModIncrement * clickNum;
	}
	/// <summary>
	/// Holds stateChange at startingState for time seconds counted by frame deltas, then flips it
	/// after the end of a frame; a zero time still waits that frame.
	/// </summary>
	IEnumerator StateChanging(float time, bool startingState)
	{
		stateChange = startingState;

		while (time > 0f)
		{
			time -= Time.deltaTime;
			yield return null;
		}

		yield return new WaitForEndOfFrame();

		stateChange = !startingState;
	}
	public void UpdateQTE(float percentOfTime)
	{
		// Intended for changing the UI QTE bar -- plan updated
	}
	#region DEFAULT METHODS
	/// <summary>
	/// The chase mode switches to a perspective camera carried by cameraContainer and hangs the
	/// spotlight and particle effects on it; the other mode restores a 2D camera and destroys those
	/// effects.
	/// </summary>
	public void ChangeCameraType(bool is_chase = false) {
		ChangeMouse(is_chase);
		if (is_chase) {
			Camera.main.orthographic = false;
			Camera.main.fieldOfView = 80;
			Camera.main.clearFlags = CameraClearFlags.Skybox;

			// The camera becomes the container's actor, starting at z -10 with preyScale.x and the
			// act-adjusted camHeight.
			cameraContainer.chaseActor = Camera.main.gameObject;
			cameraContainer.Initialize(new Vector2(preyScale.x, camHeight), new Vector3(0, 0, -10), cameraContainerSpeed, 0f, 0f);

			lightSource.transform.parent = cameraContainer.transform;
			lightSource.transform.localPosition = lightPosition;

			Camera.main.transform.parent = null;
			spotlight.transform.parent = Camera.main.transform;
			slashSystem.transform.parent = Camera.main.transform;
			explosionSystem.transform.parent = Camera.main.transform;
		} else {
			Camera.main.orthographic = true;
			Camera.main.orthographicSize = 5; // Default Size
			Camera.main.clearFlags = CameraClearFlags.Color;
			Camera.main.transform.rotation = Quaternion.identity;
			Camera.main.enabled = true;
			// Destroying these objects means ChangeCameraType(true) cannot run again on this
			// manager afterwards.
			Destroy(spotlight.gameObject);
			Destroy(slashSystem.gameObject);
			Destroy(explosionSystem.gameObject);
		}
	}
	/// <summary>
	/// Calls must alternate: a second true in a row would overwrite the saved sprite and sorting
	/// order with the chase values.
	/// </summary>
	public void ChangeMouse(bool isChase = false) {
		SpriteRenderer mouseSprite = CursorChanger.Instance.GetComponent<SpriteRenderer>();
		if (isChase) {
			// ChangeSprite returns the sprite it replaces, which is kept to restore later.
			oldSprite = CursorChanger.Instance.ChangeSprite(cursorChange);
			Cursor.lockState = CursorLockMode.Confined;
			if (mouseSprite != null) {
				originalMouseSortingOrder = mouseSprite.sortingOrder;
				// Puts the cursor level with the slash particles, above the chase's depth-based
				// sorting orders.
				mouseSprite.sortingOrder = (Mathf.FloorToInt(distanceMax * CHASE_GRAINULARITY) + 3);
			}

		}
		else {
			CursorChanger.Instance.ChangeSprite(oldSprite);
			Cursor.lockState = CursorLockMode.None;
			if (mouseSprite != null) {
				mouseSprite.sortingOrder = originalMouseSortingOrder;
			}
		}
	}

	//EVENT CHANGERS
	public void PursuitSuccess(bool ambush) {
		// Setting stateChange first stops Update from starting any other outcome.
		stateChange = true;
		RemoveChaseAudio();
		if (ambush) {
			slashSystem.Play();
			// An ambush hit deals FIRE times pursuitAttackDamage as physical damage before health
			// is checked.
			preyInfo.CalculateDamage(PlayerAttributes.Instance.GetAttribute("FIRE") * pursuitAttackDamage, "Physical");
		}
		// A killed prey goes to HUNT_SUCCESS_LOCATION, or DayTransition when that is empty.
		if (preyInfo.health <= 0) {
			explosionSystem.Play();
			Destroy(preyInfo.gameObject);
			string loc = PlayerAttributes.Instance.GetAttributeString("HUNT_SUCCESS_LOCATION");
			if (loc == string.Empty) {
				loc = "DayTransition";
			}
			EventChanger.Instance.LoadNewEvent(loc, "whiteout", 0, null, null, null);
		}
		else {
			if (preyInfo.HasActiveAbility("TAILBREAK"))
			{
				float tail_stat_check = UnityEngine.Random.Range(0, 1f);
				// Escape chance falls by 0.1 per mastery level: mastery 3 gives 0.7, and 10 or
				// more means the prey never escapes.
				float tail_stat_given = 1 - 0.1f * PlayerAttributes.Instance.GetAttribute(preyInfo.mastery + "_MASTERY");

				if (tail_stat_check < tail_stat_given)
				{
					PlayerAttributes.Instance.SetAttribute("PREY_NAME", preyInfo.prey_name);
					PlayerAttributes.Instance.SetAttribute(preyInfo.mastery + "_MASTERY", PlayerAttributes.Instance.GetAttribute(preyInfo.mastery + "_MASTERY") + 1);
					// An escape records the prey's name and raises its mastery before loading the
					// escape event.
					EventChanger.Instance.LoadNewEvent("hunt_tailbreak_escape", "fade", 0, null, null, null);
				}
				else
				{
					EventChanger.Instance.LoadNewEvent("HuntingBaseCombat", "fadewhite", 0, null, null, null);
				}
			}
			else
			{
				EventChanger.Instance.LoadNewEvent("HuntingBaseCombat","fadewhite", 0, null, null, null);
			}
		}
	}
	public void PursuitFail() {
		RemoveChaseAudio();
		// A failed chase still raises the player's mastery of this prey by one.
		PlayerAttributes.Instance.SetAttribute(preyInfo.mastery + "_MASTERY", PlayerAttributes.Instance.GetAttribute(preyInfo.mastery + "_MASTERY") + 1);
		string loc = PlayerAttributes.Instance.GetAttributeString("HUNT_FAIL_LOCATION");
		if (loc == string.Empty) {
			loc = "DayTransition";
		}
		EventChanger.Instance.LoadNewEvent(loc,"fade", 0, null, null, null);
		Destroy(preyInfo.gameObject);
		Destroy(background.gameObject);
	}
	/// <summary>
	/// Fraction of the band range the prey container is past distanceMin, from its local z: min 5,
	/// max 15 and z 8 give 0.3.
	/// </summary>
	public float PercentDistance() {
		float perDist = 1;
		float dist = distanceMax - distanceMin;
		float td = this.preyContainer.transform.localPosition.z - distanceMin;
		perDist = td / dist;
		return perDist;
	}
	//A scene reload causes audio issues, so some objects need to have thier own clean up methods
	private void OnDestroy() {
		// Restoring the camera also destroys the spotlight and particle effects and puts the
		// cursor back.
		RemoveChaseAudio();
		ChangeCameraType(false);

		if (tutorial)
			Destroy(tutorialHolder);

		Debug.Log("Destroying background");
		// The null check covers a background already destroyed by PursuitFail.
		if (background != null)
		{
			DestroyImmediate(background.gameObject);
		}
	}
	/// <summary>
	/// Removes effects by the same keys StartChaseAudio used and resets the end-scene parameter to
	/// 0.
	/// </summary>
	public void RemoveChaseAudio() {
		if (chaseEffectName != string.Empty) {
			FXManager.Instance.RemoveEffect(chaseEffectName);
		}
		else {
			Debug.Log("Chase Footstep UID not set in ChaseManager!");
		}
		if(musicEffectName != string.Empty) {
			//stop whatever music is playing
			FXManager.Instance.RemoveEffect(musicEffectName);
		}
		else {
			Debug.Log("Chase Music UID not set in ChaseManager!");
		}
		PlayerAttributes.Instance.SetAttribute(fmodEndName, 0);
	}
	public void StartChaseAudio() {
		if (chaseEffectName != string.Empty) {
			// Effects load from the "Audio/" path under their name and are keyed by the effect
			// name for later removal.
			FXManager.Instance.StartEffect("Audio/" + chaseName, chaseEffectName, string.Empty);
		}
		else {
			Debug.Log("Chase Footstep UID not set in ChaseManager!");
		}
		if (musicEffectName != string.Empty) {
			FXManager.Instance.StartEffect("Audio/" + musicName, musicEffectName, string.Empty);
		}
		else {
			Debug.Log("Chase Music UID not set in ChaseManager!");
		}
	}
	#endregion
	#region custom methods 
	public int GetCameraLane()
	{
		return cameraContainer.currentLane;
	}
	#endregion

}
