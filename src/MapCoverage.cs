/*
 * Holds the coverage layer over one map zone and plays its reveal. Particle emitters are stopped,
 * then distortion effects fade in over revealTime[0] and fade out over revealTime[1]. After that,
 * any assigned zone manager has its fading flag cleared. revealTime must hold at least two entries
 * and is handed in by MapRevealManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapCoverage : MonoBehaviour {

    public List<GameObject> childObjects;
    public ZoneManager zoneManager;
    public TutorialZoneManager tzManager;
    public float[] revealTime;

    public GameObject revealParticle;

	void Awake () {
        // GetComponentsInChildren includes this object's own Transform, so childObjects also
        // contains this GameObject.
        Transform[] childTransforms = GetComponentsInChildren<Transform>();
        childObjects = new List<GameObject>();
        for (int i = 0; i < childTransforms.Length; ++i)
        {
            childObjects.Add(childTransforms[i].gameObject);
        }
        // The managers are cleared here, so the fading flags at the end are only reset if
        // something assigns them after Awake, as the zones do in their Start.
        zoneManager = null;
        tzManager = null;
	}

    public Coroutine RevealLocation()
    {
        return StartCoroutine(RevealLocationCoroutine());
    }

    IEnumerator RevealLocationCoroutine()
    {
        var revealObjects = new List<GameObject>();
        var distortionEffects = new List<GameObject>();

        foreach (GameObject obj in childObjects)
        {
            var ps = obj.GetComponent<ParticleSystem>();
            // The reveal particle is left emitting; every other particle system stops spawning new
            // particles.
            if(ps != null && obj != revealParticle)
            {
                var em = ps.emission;
                em.rateOverTime = 0f;
            }
            else
            {
                DistortionInitialize dist = obj.GetComponent<DistortionInitialize>();
                if (dist != null)
                {
                    distortionEffects.Add(obj);
                }
                else
                {
                    revealObjects.Add(obj);
                }
            }
        }
        float t = revealTime[0];
        float offset = 0;

        while(t > 0)
        {
            foreach(var effect in distortionEffects)
            {
                var dist = effect.GetComponent<DistortionInitialize>();
                float mult = (1 - t / revealTime[0]);

                // mult rises from 0 to 1 across the first phase, and fadeRange components are only
                // ever raised to it, never lowered.
                if (dist.fadeRange.x < mult)
                    dist.fadeRange.x = mult;
                if (dist.fadeRange.y < mult)
                    dist.fadeRange.y = mult;

                // Color.grey is (0.5, 0.5, 0.5, 1), so the tint goes from (0.5, 0.5, 0.5, 0) at
                // mult 0 to opaque white at mult 1.
                dist.tint = new Color(.5f, .5f, .5f, 0) + Color.grey * mult;
            }
            yield return new WaitForEndOfFrame();
            offset = Time.deltaTime;
            t -= offset;
        }
      
        t = revealTime[1];

        while (t > 0)
        {
            foreach (var effect in distortionEffects)
            {
                var dist = effect.GetComponent<DistortionInitialize>();
                // The second phase drives both fadeRange components together from 1 down toward 0.
                dist.fadeRange = Vector2.one * (t/ revealTime[1]);
            }
            yield return new WaitForEndOfFrame();
            offset = Time.deltaTime;
            t -= offset;
        }

        if (zoneManager != null)
        {
            zoneManager.fading = false;
        }
        if (tzManager != null)
        {
            tzManager.fading = false;
        }
    }
}
