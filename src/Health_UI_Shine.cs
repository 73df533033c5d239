/*
 * Sweeps a shine across a material by moving _ShineLocation from 0 to 1 over 1 / speed seconds,
 * then restarts it after a random wait of one to two times time_between.
 */
using UnityEngine;

public class Health_UI_Shine : MonoBehaviour {

    public Material mat;
    public float currentShine;
    public float speed;
    public float time_between;
    public float random_start;
    public float time;
    void Start()
    {
        mat = GetComponent<Renderer>().material;
        mat.SetFloat("_ShineLocation", 0);
        currentShine = 1;
    }
	// Update is called once per frame
	void Update () {
        time += Time.deltaTime;
        if (currentShine > 0)
        {
            mat.SetFloat("_ShineLocation", 1 - currentShine);
            // The wait counts from the previous restart rather than from the end of the sweep, so
            // a wait shorter than the sweep cuts the sweep off.
            currentShine -= (Time.deltaTime * speed);
            if (currentShine <= 0)
            {
                mat.SetFloat("_ShineLocation", 0);
            }
        }
        if (time >= random_start)
        {
            currentShine = 1;
            random_start = UnityEngine.Random.Range(time_between, time_between * 2);
            time = 0;
        }
	}

    void OnEnable()
    {
        if (mat != null)
        {
            // Resets the shine to its start whenever the object is enabled or disabled.
            mat.SetFloat("_ShineLocation", 0);
        }
    }

    void OnDisable()
    {
        if (mat != null)
        {
            mat.SetFloat("_ShineLocation", 0);
        }
    }

}
