/*
 * Reveals the object's children one at a time. Start collects and hides every child, then a
 * coroutine activates them in order, pausing only after children that carry a TextFade, and
 * finally invokes onRevealComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TextReveal : MonoBehaviour {

    public List<GameObject> text_to_show = new List<GameObject>();
    public float delay;
    public float finalDelay;
    public string transition_to;

    public FXEffect effect;


    public UnityEvent onRevealComplete;

    // Start is called before the first frame update
    void Start()
    {
        // Children are appended after any entries already in the list, and are hidden so they
        // start invisible.
        foreach(Transform child in transform) {
            text_to_show.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }
        StartCoroutine(LineByLine());
    }

    IEnumerator LineByLine() {
        yield return new WaitForSeconds(delay/2f);
        for(int i = 0; i < text_to_show.Count; i++) {
            text_to_show[i].SetActive(true);

            if(text_to_show[i].GetComponent<TextFade>() != null) {
                text_to_show[i].GetComponent<TextFade>().can_fade = true;
                // The last faded line holds for 1.5 times the delay, so a delay of 2 gives a
                // 3-second pause before finalDelay starts.
                if(i == text_to_show.Count-1) {
                    yield return new WaitForSeconds(delay*1.5f);
                }else {
                    yield return new WaitForSeconds(delay);
                }                
            }
        }   

        yield return new WaitForSeconds(finalDelay);

        onRevealComplete.Invoke();
    }
}
