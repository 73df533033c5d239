/*
 * Moves the player between chase lanes from swipes, on-screen buttons or the horizontal axis. Each
 * input sets a flag and calls SwipeEnd. SwipeEnd steps laneIndex by one (direction reversed by
 * swap), clamps it, slides every lane holder sideways with MoveLanes and sends ChaseActorContainer
 * to the new lane position. It also greys the arrow on the side the lane lies on. Moving and
 * cooldown block further changes until the slide and the timer finish. Lane positions come from
 * ChaseManager at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SwipeMovement : MonoBehaviour
{

    public static SwipeMovement instance;
    public SwipeCheck leftSwipe;
    public SwipeCheck rightSwipe;
    public GameObject leftArrowObject;
    public GameObject rightArrowObject;
    public ChaseActorContainer container;
    public List<GameObject> laneHolders;
    public Vector3[] lanePositions;

    public float cooldown = 0.35f;
    public bool swap;

    public float swipeDist;
    public float moveDist;
    public float laneDist;
    public float laneSpeed;
    public int laneIndex;
    int centerLane;
    int lastIndex;

    bool Moving;
    bool rightButton;
    bool leftButton;
    bool keyDownLeft;
    bool keyDownRight;
    float cooldownOrig;

    void Awake()
    {
        instance = this;
        // Replaces the list on every Awake, so any entries set in the Inspector are dropped.
        laneHolders = new List<GameObject>();
    }

    // Use this for initialization
    void Start()
    {

        leftSwipe.success = false;
        rightSwipe.success = false;
        leftButton = false;
        rightButton = false;
        leftSwipe.minimum_length = swipeDist;
        rightSwipe.minimum_length = swipeDist;
        Moving = false;
        lanePositions = ChaseManager.instance.lanePos;
        // Middle index, rounding down: 3 lanes give 1, and 4 lanes also give 1.
        centerLane = (lanePositions.Length - 1)/2;
        laneIndex = centerLane;
        lastIndex = centerLane;
        cooldownOrig = cooldown;
    }

    public void Update()
    {
        if (cooldown > 0)
        {
            cooldown -= Time.deltaTime;
        }
        if(cooldown < 0)
        {
            cooldown = 0;
        }

        // Edge detection: holding the axis fires only one lane change, and the axis must leave
        // that side before it fires again.
        if (Input.GetAxis("Horizontal") < 0)
        {
            if(keyDownLeft == false)
            {
                ButtonLeft();
            }
            keyDownLeft = true;
        }
        else
        {
            keyDownLeft = false;
        }
        if (Input.GetAxis("Horizontal") > 0)
        {
            if (keyDownRight == false)
            {
                ButtonRight();
            }
            keyDownRight = true;
        }
		else
        {
            keyDownRight = false;
        }
    }

    public void SwipeEnd()
    {
        // Input is ignored while a slide runs, while ChaseManager's swipe is active or during
        // cooldown. The else branch still clears the button flags so they cannot fire later.
        if (!Moving && !ChaseManager.instance.swipeActive && cooldown == 0) {
            // If left and right are both set in one call, the two steps cancel out.
            if (leftSwipe.success || leftButton)
            {
                leftSwipe.success = false;
                if (swap)
                {
                    laneIndex--;
                }
                else
                {
                    laneIndex++;
                }
            }
            if (rightSwipe.success || rightButton)
            {
                rightSwipe.success = false;
                if (swap)
                {
                    laneIndex++;
                }
                else
                {
					laneIndex--;
                }

            }
            if (leftButton || rightButton)
            {
                leftButton = false;
                rightButton = false;
            }



            // At an edge, the clamp brings the index back to lastIndex, so nothing moves and the
            // cooldown is not restarted.
            laneIndex = Mathf.Clamp(laneIndex, 0, lanePositions.Length-1);
            if (laneIndex != lastIndex)
            {
                Moving = true;
                //move middle
                StartCoroutine(MoveLanes( new Vector3(-laneDist * (laneIndex - centerLane), 0, 0), new Vector3(-laneDist * (lastIndex - centerLane), 0, 0)));
                lastIndex = laneIndex;
                container.containerDestination = lanePositions[laneIndex];
                container.currentLane = laneIndex;
                cooldown = cooldownOrig;

                //arrows
                if(laneIndex == centerLane)
                {
                    leftArrowObject.GetComponent<SpriteRenderer>().color = Color.white;
                    rightArrowObject.GetComponent<SpriteRenderer>().color = Color.white;

                    rightArrowObject.transform.GetChild(0).gameObject.SetActive(true);
                    leftArrowObject.transform.GetChild(0).gameObject.SetActive(true);
                }
                if(laneIndex > centerLane)
                {
                    rightArrowObject.GetComponent<SpriteRenderer>().color = new Color(.25f, .25f, .25f);
                    rightArrowObject.transform.GetChild(0).gameObject.SetActive(false);
                }
                if(laneIndex < centerLane)
                {
                    leftArrowObject.GetComponent<SpriteRenderer>().color = new Color(.25f, .25f, .25f);
                    leftArrowObject.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
        else if (leftButton || rightButton)
        {
            leftButton = false;
            rightButton = false;
        }
    }

    public void ButtonSwipe(bool isLeft) {
        if (isLeft)
        {
            leftButton = true;
        }
        else
        {
            rightButton = true;
        }
        SwipeEnd();
    }

    public void ButtonLeft()
    {
        ButtonSwipe(true);

    }

    public void ButtonRight()
    {
        ButtonSwipe(false);

    }

    IEnumerator MoveLanes(Vector3 to, Vector3 from) {
        float timeElapsed = 0;
        // The clamp makes timeElapsed exactly 1, which ends the loop. laneSpeed 4 gives a slide of
        // about a quarter second.
        while (timeElapsed != 1)
        {
            timeElapsed += Time.deltaTime * laneSpeed;
            if(timeElapsed > 1)
            {
                timeElapsed = 1;
            }
            foreach (GameObject go in laneHolders)
            {
                go.transform.localPosition = Vector3.Lerp(from, to, timeElapsed);
            }
            yield return new WaitForEndOfFrame();
        }
        Moving = false;
    }
}
