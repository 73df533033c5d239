/*
 * Disables the Animator on the object tagged ParallaxFloater while this component exists and
 * re-enables it when the component is destroyed.
 */
using UnityEngine;

public class StopParallax : MonoBehaviour
{
    GameObject floater;
    Animator anim;

	void Start()
	{
		floater = GameObject.FindGameObjectWithTag("ParallaxFloater");
		if (floater != null)
		{
			anim = floater.GetComponent<Animator>();
			if (anim != null)
			{
				anim.enabled = false;
            }
        }
	}

	void Update()
	{
		
	}

	private void OnDestroy()
	{
        if (floater != null && anim != null)
        {
            anim.enabled = true;
        }
	}
}
