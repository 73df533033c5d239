/*
 * Makes the emission rate of the particle systems on this object and its children follow a named
 * player attribute. Start puts the two rates in order, caches each system's emission module, can
 * hold the systems stopped until the attribute first changes, and replaces their bursts with the
 * configured ones. Each frame Update compares the attribute with cachedValue. On a change it maps
 * the new value through lerpCurve into the min–max range and starts a TriggerChange ramp, stopping
 * any ramp already running. With deleteOnZero, a value of zero or below ramps to zero and destroys
 * the object once the longest particle lifetime has passed.
 */
using System.Collections;
using UnityEngine;

public class ParticleTrigger : MonoBehaviour {
	[Header ("Rate over Time")]
	public float maxRateOverTime; //The higher of the two rates
	public float minRateOverTime; //The lower of the two rates
	private float delta; //How far the two numbers are away from each other
	/// <summary>
	/// The curve is evaluated at the raw attribute value, not a normalised one, so its time axis
	/// has to cover the attribute's range. An output of 0 gives minRateOverTime and 1 gives
	/// maxRateOverTime.
	/// </summary>
	public AnimationCurve lerpCurve; //Method to distribute values in between the two numbers. Linear is a straight change in value.
	public float changeTime; //Time it takes in seconds for particle system to switch

	[Header ("Burst")]
	public short[] burstCount;
	public float[] burstDelay;

	[Header ("Trigger")]
	public string playerAttribute;
	public bool startOnTrigger;
	public bool deleteOnZero = true;

	public PlayerAttributes Attributes; //Connects to playerattributes and finds matching value
	/// <summary>
	/// Last attribute value acted on. Any read that differs from it counts as a change, including
	/// the first read when it differs from the serialized value.
	/// </summary>
	public float cachedValue;

	ParticleSystem[] particleSystems;
	ParticleSystem.EmissionModule[] emissionModules;
	/// <summary>
	/// Holds the running TriggerChange so that a new change can stop it before starting another.
	/// </summary>
	private Coroutine effect;

	private void Start () {
		Attributes = PlayerAttributes.Instance;

		// The swap keeps delta non-negative, so the curve output maps onto an ordered range.
		if (maxRateOverTime < minRateOverTime) {
			float holder = maxRateOverTime;
			maxRateOverTime = minRateOverTime;
			minRateOverTime = holder;
		}
		delta = maxRateOverTime - minRateOverTime;

		particleSystems = GetComponentsInChildren<ParticleSystem> ();
		emissionModules = new ParticleSystem.EmissionModule[particleSystems.Length];
		for (int i = 0; i < particleSystems.Length; i++) {
			// The EmissionModule copy still refers to its particle system, so later writes through
			// this array change the live systems.
			emissionModules[i] = particleSystems[i].emission;
			if (startOnTrigger)
				particleSystems[i].Stop ();

			if (burstCount.Length > 0) {
				// An array of default bursts sizes the burst list to burstCount.Length and drops
				// any bursts set up in the editor; each slot is then overwritten below.
				emissionModules[i].SetBursts (new ParticleSystem.Burst[burstCount.Length]);
				for (int j = 0; j < burstCount.Length; j++) {
					if (j >= burstDelay.Length) {
						emissionModules[i].SetBurst (j, new ParticleSystem.Burst (0f, burstCount[j]));
					} else {
						emissionModules[i].SetBurst (j, new ParticleSystem.Burst (burstDelay[j], burstCount[j]));
					}
				}
			}
		}
	}

	private void Update () {
		if (PlayerAttributes.Instance.GetAttribute (playerAttribute) != cachedValue) {
			// startOnTrigger is cleared after the first Play, so the systems are started only
			// once.
			if (startOnTrigger) {
				for (int i = 0; i < particleSystems.Length; i++) {
					particleSystems[i].Play ();
				}
				startOnTrigger = false;
			}

			cachedValue = Attributes.GetAttribute (playerAttribute);
			if (cachedValue <= 0 && deleteOnZero) {
				if (effect != null)
					StopCoroutine (effect);
				effect = StartCoroutine (TriggerChange (0, true));
				return;
			}

			// Example: min 5, max 20 and a curve output of 0.5 give 5 + 15 × 0.5 = 12.5 particles
			// per second.
			float percent = lerpCurve.Evaluate (cachedValue);
			float rateOverTime = minRateOverTime + (delta * percent);

			// The stopped ramp leaves the rate partway. The new ramp reads that current rate as
			// its start, so the change carries on without a jump.
			if (effect != null)
				StopCoroutine (effect);
			effect = StartCoroutine (TriggerChange (rateOverTime));
		}
	}

	private IEnumerator WatchForChange () {
		while (PlayerAttributes.Instance.GetAttribute (playerAttribute) == cachedValue) { //While no value
			yield return new WaitForEndOfFrame ();
		}

		if (startOnTrigger) {
			for (int i = 0; i < particleSystems.Length; i++) {
				particleSystems[i].Play ();
			}
		}

		while (true) {
			cachedValue = Attributes.GetAttribute (playerAttribute);
			if (cachedValue <= 0 && deleteOnZero) {
				StartCoroutine (TriggerChange (0, true));
				break;
			}

			float percent = lerpCurve.Evaluate (cachedValue);
			float rateOverTime = minRateOverTime + (delta * percent);

			Coroutine effect = StartCoroutine (TriggerChange (rateOverTime));

			while (PlayerAttributes.Instance.GetAttribute (playerAttribute) == cachedValue) { //Wait till end of change
				yield return new WaitForEndOfFrame ();
			}
			if (effect != null)
				StopCoroutine (effect);
		}
	}

	/// <summary>
	/// Ramps every module's constant rate from its current value to toRate over changeTime seconds.
	/// If changeTime is zero or below, the loop is skipped and the rate is set at once.
	/// </summary>
	private IEnumerator TriggerChange (float toRate, bool end = false) {
		float elapsedTime = 0;
		float[] cachedBase = new float[emissionModules.Length];
		for (int i = 0; i < emissionModules.Length; i++) {
			cachedBase[i] = emissionModules[i].rateOverTime.constant;
		}

		if (end)
			toRate = 0;

		while (elapsedTime < changeTime) {
			for (int i = 0; i < emissionModules.Length; i++) {
				// Example: with changeTime 2, after 0.5 s the rate has covered a quarter of the
				// distance.
				emissionModules[i].rateOverTime = Mathf.Lerp (cachedBase[i], toRate, elapsedTime / changeTime);
			}

			yield return new WaitForEndOfFrame ();

			elapsedTime += Time.deltaTime;
		}

		// The loop exits before the fraction reaches 1, so the exact target is written here.
		for (int i = 0; i < emissionModules.Length; i++) {
			emissionModules[i].rateOverTime = toRate;
		}

		if (end) {
			for (int i = 0; i < emissionModules.Length; i++) {
				emissionModules[i].rateOverTime = 0f;
			}

			// The object is destroyed after the longest maximum start lifetime, so particles
			// already emitted can finish. Turning loop off stops new cycles.
			float timeToDelete = 0f;
			for (int i = 0; i < particleSystems.Length; i++) {
				var main = particleSystems[i].main;
				main.loop = false;
				float lifetime = main.startLifetime.constantMax;
				if (lifetime > timeToDelete)
					timeToDelete = lifetime;
			}
			Destroy (gameObject, timeToDelete);
		}
	}
}
