/*
 * Moves each child layer in response to the position of the object tagged ParallaxFloater, with
 * each child index moving by a different amount. It also adds a random shake offset while a shake
 * curve runs. Awake collects the children and finds the floater. Start registers this layer with
 * BackgroundParallaxObjectList and starts a coroutine that runs at the end of every frame.
 * TriggerScreenshakeCurve, reached through that list, starts the shake timer, and OnDestroy
 * unregisters the layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Handles moving and parallax. Controls screenshaking

public class BackgroundLayerParallax : MonoBehaviour
{
	[Header("Parallax")]
	public float moveSpeed;
	public bool invert; // inverts how the moveSpeed is applied for the child layers
	[Range(0, 1)]
	public float invertLerpSlider;	//lerps between non-invert child behaviour and invert child behaviour
	public GameObject cursor;
	/// <summary>
	/// The weighted floater position from the last move; layers shift by the change in it, not by
	/// the absolute position.
	/// </summary>
	private Vector3 cursorMoveDistance;
	private Vector3 cursorCachedDistance;

    private float screenshakeTimer;

	[Range(0,2)]
	public float xWeight = 1; // scales cursor movement in each dimension
	[Range(0,2)]
	public float yWeight = 1;

	private List<Transform> childLayers = new List<Transform>();

    [Header("Screenshake")]
    public AnimationCurve screenshakeCurve = AnimationCurve.Linear(0, 1, 1, 0);
    /// <summary>
    /// The shake offset applied last time, subtracted so successive shakes don't pile up.
    /// </summary>
    Vector2 screenshakeCache = new Vector2(0f, 0f);

	void Awake()
	{
		foreach(Transform child in transform) {
            childLayers.Add(child);
        }
        cursor = GameObject.FindGameObjectWithTag ("ParallaxFloater");
	}

	void Start ()
	{
        screenshakeTimer = 0f;
		StartCoroutine(Parallax());
        BackgroundParallaxObjectList.Instance.backgroundParallaxList.Add(this);
    }

	IEnumerator Parallax()
	{
		while (true)
		{
            // The offset is a random point in a circle of radius curve(timer)/20; a timer of 0
            // means no shake.
            Vector2 screenshotOffset = screenshakeTimer == 0 ? new Vector2(0, 0) : Random.insideUnitCircle * screenshakeCurve.Evaluate(screenshakeTimer) / 20f;

            cursorMoveDistance = new Vector3(cursor.transform.position.x * xWeight, cursor.transform.position.y * yWeight, 0);

            // Layers, and therefore shake offsets, only update on frames where the floater moved.
            if (cursorMoveDistance != cursorCachedDistance)
            {
                for (int i = 0; i < childLayers.Count; i++)
                {
                    // Normal mode moves term a with moveSpeed and term b against it at 0.2 times.
                    // Invert makes a move against at 5 times, makes b move with moveSpeed, and
                    // mirrors the slider.
                    float mul1 = moveSpeed;
                    float mul2 = -0.2f * moveSpeed;
                    float lerp = invertLerpSlider;

                    if (invert) {
                    	mul1 = -5f * moveSpeed;
                    	mul2 = moveSpeed;
                        lerp = 1f - lerp;
                    } 
                    // a divides the movement by depth and b multiplies it; for the third child (i
                    // = 2), a uses a third of the delta and b three times it. deltaTime is capped
                    // at 0.05 so a long frame can't fling the layers.
                    Vector3 a = (cursorMoveDistance / (float)(i + 1) - cursorCachedDistance / (float)(i + 1)) * mul1 * Mathf.Min(Time.deltaTime, 0.05f);
                    Vector3 b = (cursorMoveDistance * (float)(i + 1) - cursorCachedDistance * (float)(i + 1)) * mul2 * Mathf.Min(Time.deltaTime, 0.05f);
                    childLayers[i].transform.position += a * (1f - lerp) + b * lerp;

                    //Screenshake
                    //update screenshake pos
                    childLayers[i].transform.position += new Vector3(screenshotOffset.x - screenshakeCache.x, screenshotOffset.y - screenshakeCache.y, 0f);
                }
                // Stored after the loop so every child uses the same delta this frame.
                cursorCachedDistance = new Vector3(cursor.transform.position.x * xWeight, cursor.transform.position.y * yWeight, 0);

                screenshakeCache = screenshotOffset;
            }

            //Screenshake
            //update timer of shake
            if (screenshakeTimer > 0)
            {
                // Once started, the timer runs on frame time; it stays at 0 until
                // TriggerScreenshakeCurve sets it.
                screenshakeTimer += Time.deltaTime;
            }
            //turn off shake if past curve
            if (screenshakeTimer > screenshakeCurve[screenshakeCurve.length-1].time)
            {
                // Past the curve's last key the timer drops to 0, which ends the shake.
                screenshakeTimer = 0;
            }

            yield return new WaitForEndOfFrame();
		}
	}

    public void TriggerScreenshakeCurve()
    {
        Debug.Log("Started screenshake curve");
        screenshakeTimer = Time.deltaTime; //give it a tiny head-start so it doesn't get negated when checked..
    }

    private void OnDestroy()
    {
        BackgroundParallaxObjectList.Instance.backgroundParallaxList.Remove(this);
    }
}
