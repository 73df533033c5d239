/*
 * Drives the emission rates of two particle systems from a named player attribute. Trails get
 * (attribute - baselineValue) * mul, and motes get the same value times moteMult. The rates are
 * set in Start and rewritten only when the attribute value changes.
 */
using UnityEngine;

public class ApplyAttributeToParticleMoteHatch : MonoBehaviour
{
	public float currentStat;
	public string statToInfluence;
	public ParticleSystem trails;
	public ParticleSystem motes;
	public float mul = 0;
	public float moteMult = 0;
	public float baselineValue = 0;

	// Start is called before the first frame update
	void Start()
    {
    	currentStat = PlayerAttributes.Instance.GetAttribute(statToInfluence);
        var emission = trails.emission;
        // For example, stat 7, baseline 5 and mul 10 give trails 20; moteMult 0.5 then gives motes
        // 10. A stat below baseline gives a negative product.
        emission.rateOverTimeMultiplier = (currentStat - baselineValue) * mul;
        var motesemission = motes.emission;
        motesemission.rateOverTimeMultiplier = (currentStat - baselineValue) * mul * moteMult;
    }

    // Update is called once per frame
    void Update()
    {
    	// The attribute is polled every frame, but emission is only touched when the value differs
    	// from the cached one.
    	if (currentStat != PlayerAttributes.Instance.GetAttribute(statToInfluence))
    	{
    		currentStat = PlayerAttributes.Instance.GetAttribute(statToInfluence);
            var emission = trails.emission;
            emission.rateOverTimeMultiplier = (currentStat - baselineValue) * mul;

            var motesemission = motes.emission;
            motesemission.rateOverTimeMultiplier = (currentStat - baselineValue) * mul * moteMult;
        }
    }
}
