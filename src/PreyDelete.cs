/*
 * Removes every object tagged Prey: at Start when onStart is set, after which it destroys itself,
 * and again whenever this component is destroyed.
 */
using UnityEngine;

public class PreyDelete : MonoBehaviour
{

    public bool onStart = true;
	// Use this for initialization
	void Start ()
    {
        if(onStart)
        {
            GameObject[] prey = GameObject.FindGameObjectsWithTag("Prey");
            foreach (GameObject g in prey)
            {
                Destroy(g);
            }
            Destroy(gameObject);
        }
	}
    void OnDestroy()
    {
        GameObject[] prey = GameObject.FindGameObjectsWithTag("Prey");
        foreach (GameObject g in prey)
        {
            Destroy(g);
        }
    }
}
