/*
 * Can destroy its object after a delay and spawn a click blocker for that time. It can also fade
 * the renderer's _TintColor alpha to zero on request. EndEffect reads the current tint, schedules
 * the destroy again if enabled and starts the fade. OnDestroy raises onDestroy and destroys the
 * blocker.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class DestroyAfterSeconds : MonoBehaviour
{

    public bool prevent_transition = true;
    public float seconds;
    public float rate;
    public bool destroy_after_seconds;
    public bool block_player_actions;
    private Color curA;
    GameObject clickBlocker;
    public UnityEvent onDestroy;

    // Use this for initialization
    void Start()
    {
        if (destroy_after_seconds) { Destroy(this.gameObject, seconds); }
        // The blocker only exists when a timed destroy is scheduled; OnDestroy removes it along
        // with this object.
        if (block_player_actions && destroy_after_seconds)
        {
            clickBlocker = Instantiate(Resources.Load("ClickBlocker")) as GameObject;
        }
    }

    [ContextMenu("Well I never.")]
    public void EndEffect()
    {
        curA = GetComponent<Renderer>().material.GetColor("_TintColor");
        if (destroy_after_seconds) { Destroy(this.gameObject, seconds); }
        StartCoroutine(EffectEnd());
    }

    // Update is called once per frame
    void Update()
    {
    }

    IEnumerator DestroyTimer()
    {
        yield return new WaitForSeconds(seconds);
        Destroy(gameObject);
    }

    IEnumerator EffectEnd()
    {
        // Alpha drops by rate per second; for example, alpha 1 at rate 2 fades in about half a
        // second. Each frame writes the value from before that frame's decrement.
        while (curA.a > 0)
        {
            GetComponent<Renderer>().material.SetColor("_TintColor", curA);
            curA.a -= rate * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        curA.a = 0;
        yield return null;
    }

    void OnDestroy()
    {
        onDestroy.Invoke();
        Destroy(clickBlocker);
    }
}
