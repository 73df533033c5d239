/*
 * Plays a stat-gain sigil. BeginAnimation hides the gem and starts Animate, which fades the full
 * sigil and the gem in and, if the stat's grade is at least 1, plays that grade's sigil part. It
 * then waits until EndAnimation sets end, stops the sparkles and the grade's particle emission,
 * fades everything out and destroys the GameObject. Calling EndAnimation early shortens the grade
 * wait, but the fade-in still completes first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerGainStat_GemSigil : MonoBehaviour {

    public float currentStat;
    public string statToInfluence;
    public GameObject fullSigil;
    public GameObject sigilGem;
    public GameObject[] sigil_parts;

    public GameObject sparkles;
    public ParticleSystem.EmissionModule[] internalEffects = new ParticleSystem.EmissionModule[0];

    public float fadePercent;

    public bool end;

    public float mult = .5f; 

    // Use this for initialization
    void Start () {
        // Set the gem renderer to invisible
        sigilGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
    }

    /// <summary>
    /// Begins the gem sigil animation
    /// </summary>
    public void BeginAnimation() {
        // Reset gem texture
        sigilGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        end = false;
        StartCoroutine(Animate());
    }

    /// <summary>
    /// Flag the animation to end
    /// </summary>
    public void EndAnimation() {
        end = true;
    }

    public IEnumerator Animate() {

        // Get the stat to represent
        currentStat = PlayerAttributes.Instance.GetAttribute(statToInfluence);
        // The grade index is floor(GRADEUP value) − 1. A value of 3.7 gives 2 and uses
        // sigil_parts[2]. Values below 1 give a negative index, which skips every grade step.
        int currentGrade = Mathf.FloorToInt(PlayerAttributes.Instance.GetAttribute("GRADEUP_" + statToInfluence)) - 1;

        fadePercent = 0;

        // Store values
        Renderer sigilRen = fullSigil.GetComponent<SpriteRenderer>();
        Renderer gemRen = sigilGem.GetComponent<SpriteRenderer>();
        Renderer sigilPart = null;
        if(currentGrade >= 0) {
            
            // Grade 2 sets _Level to 1 − 0.2 = 0.8.
            fullSigil.GetComponent<Renderer>().material.SetFloat("_Level", 1-(currentGrade/10f));
            // Get all particle systems from children
            ParticleSystem[] sets = sigil_parts[currentGrade].GetComponentsInChildren<ParticleSystem>(true);
            // The emission modules are kept so the grade's particles can be silenced later.
            internalEffects = new ParticleSystem.EmissionModule[sets.Length];
            for (int i = 0; i < internalEffects.Length; i++) {
                // Store their emissions
                internalEffects[i] = sets[i].emission;
            }
        }


        //Fade In
        while (fadePercent < 1) {

            // With mult 0.5, the fade takes about 2 seconds.
            fadePercent += Time.deltaTime * mult;

            sigilRen.material.color = new Color(1, 1, 1, fadePercent);
            gemRen.material.color = new Color(1, 1, 1, fadePercent);

            yield return new WaitForEndOfFrame();

        }

        if(currentGrade >= 0) {
            //Wait til end grade sigils
            sigil_parts[currentGrade].SetActive(true);
            sigilPart = sigil_parts[currentGrade].GetComponent<SpriteRenderer>();
            float sigilTime = sigil_parts[currentGrade].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
            // Waits roughly the length of the part's current animator state; end cuts this short.
            while (sigilTime >= 0f) {
                if (end) {
                    sigilTime = 0f;
                }

                sigilTime -= Time.deltaTime;

                yield return new WaitForEndOfFrame();

            }
        }

        // Even after the grade wait, the fade-out holds until end is set.
        yield return new WaitUntil(() => end);

        // Stop the effect sparkles
        ParticleSystem.EmissionModule emission = sparkles.GetComponent<ParticleSystem>().emission;
        // A zero rate and empty bursts stop new particles; particles already alive finish
        // normally.
        emission.rateOverTime = 0;
        for (int i = 0; i < internalEffects.Length; i++) {

            internalEffects[i].rateOverTime = 0;
            internalEffects[i].SetBursts(new ParticleSystem.Burst[0]);

        }

        // Fade-in can overshoot 1, so the fade-out restarts from exactly 1.
        fadePercent = 1;

        //Fade Out
        while (fadePercent >= 0) {

            fadePercent -= Time.deltaTime * mult;

            sigilRen.material.color = new Color(1, 1, 1, fadePercent);
            gemRen.material.color = new Color(1, 1, 1, fadePercent);
            if (sigilPart != null) {
                sigilPart.material.color = new Color(1, 1, 1, fadePercent);
            }

            yield return new WaitForEndOfFrame();

        }

        Destroy(this.gameObject);

    }


}
