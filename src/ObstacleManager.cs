/*
 * Places at most one obstacle per pass across a set of lanes, detects when the player runs into it
 * or the prey is about to, and plays a hit effect. Initialize copies tuning values from the
 * ChaseManager and TerrainManager singletons, then starts Populate. Populate waits for the foliage
 * manager's collider and for the chase opening to end, creates one obstacle object per lane, and
 * calls PositionObstacles. Update scans the obstacles every frame: a player hit starts
 * ObstacleHitFade and costs clicks, and a blocked prey lane makes the prey switch lanes. An
 * obstacle only takes part once its loopStage exceeds 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObstacleManager : MonoBehaviour
{

    public float[] laneLocation;
    public ObstacleElement[] obstacles;
    public GameObject obstaclePrefab;
    /// <summary>
    /// Shift read from the prefab's GroundBallFoliage component; x is added to the lane's x and y
    /// is used as the height of each placed obstacle.
    /// </summary>
    Vector2 obstacleOffset;
    public FoliageManager manager;
    public ChaseActorContainer playerContainer, preyContainer;
    public Vector3[] lanePos;
    public int centerLane;
    public Sprite[] obstacleSprites;
    /// <summary>
    /// collisionDist and collisionBoxSize bound the z window where an obstacle counts as touching
    /// the player, and onMiss is the click penalty for each hit.
    /// </summary>
    float collisionDist, collisionBoxSize, onMiss, fadeTime, camShakeMax;
    float camShakePercent, preyObstacleDistance;
    private bool tutorial;
    
    /// <summary>
    /// Must be called once the ChaseManager and TerrainManager instances exist, because every
    /// setting is read from them here; the obstacles themselves are created later by the Populate
    /// coroutine started at the end.
    /// </summary>
    public void Initialize()
    {
        lanePos = ChaseManager.instance.lanePos;
        centerLane = ChaseManager.instance.centerLane;

        camShakeMax = ChaseManager.instance.camShakeAmount;
        camShakePercent = ChaseManager.instance.camShakePercent;

        obstacleSprites = TerrainManager.instance.obstacleSprites;
        obstaclePrefab = TerrainManager.instance.obstaclePrefab;
        collisionDist = TerrainManager.instance.collisionDist;
        collisionBoxSize = TerrainManager.instance.collisionBoxSize;
        playerContainer = ChaseManager.instance.cameraContainer;
        preyContainer = ChaseManager.instance.preyContainer;
        onMiss = TerrainManager.instance.clicksOnMiss;
        fadeTime = TerrainManager.instance.fadeTime;
        preyObstacleDistance = ChaseManager.instance.preyObstacleDistance;
        obstacleOffset = obstaclePrefab.GetComponent<GroundBallFoliage>().offset;
        tutorial = ChaseManager.instance.tutorial;
        StartCoroutine(Populate());
    }

    IEnumerator Populate()
    {
        // Placement spreads obstacles over the foliage collider's z extent, so it cannot start
        // until that collider is assigned; after that it idles while the chase opening runs.
        yield return new WaitUntil(() => manager.col != null);
        while (ChaseManager.instance.opening)
        {
            yield return new WaitForEndOfFrame();
        }
        // A count of 0 places nothing on the first pass, which happens near the center lane or in
        // the tutorial; a count of -1 lets PositionObstacles pick a random count.
        int count;
        if (Vector3.Distance(transform.position, lanePos[centerLane])
            < manager.col.bounds.extents.z || ChaseManager.instance.tutorial)
        {
            count = 0;
        } else
        {
            count = -1;
        }
        // One obstacle object per lane, each parented here so it moves with this object.
        obstacles = new ObstacleElement[lanePos.Length];
        for (int i = 0; i < lanePos.Length; i++)
        {
            GameObject g = Instantiate(obstaclePrefab);
            g.transform.parent = transform;
            obstacles[i] = g.GetComponent<ObstacleElement>();
        }
        PositionObstacles(count);
    }

    private void Update()
    {
        foreach (ObstacleElement ob in obstacles)
        {
            // A hit needs z strictly inside (collisionDist - collisionBoxSize, collisionDist). For
            // example, with 5 and 1 an obstacle at z 4.5 counts, while one at 5.2 or 3.9 does not.
            if (ob.transform.position.z < collisionDist)
            {
                if (ob.transform.position.z > collisionDist - collisionBoxSize)
                {
                    // The hit flag lets each obstacle penalize at most once until
                    // PositionObstacles clears it; parked obstacles get hit = true, so they never
                    // trigger.
                    if (!ob.hit)
                    {
                        if (ob.laneIndex == playerContainer.currentLane && ob.loopStage > 1)
                        {
                            ob.hit = true;
                            StartCoroutine(ObstacleHitFade());
                            // In the tutorial the hit effect still plays, but no clicks are
                            // removed and no damage attribute is set.
                            if (!tutorial)
                            {
                                ChaseManager.instance.AddClicks(-onMiss);
                                PlayerAttributes.Instance.SetAttribute("DAMAGE_FORCED", 1f);
                            }
                            
                        }
                    }
                }
            }

            // An obstacle ahead of the prey (larger z), within preyObstacleDistance and in the
            // prey's lane, forces the prey into another lane with overrideTime 2.
            if (preyContainer != null && ob.loopStage > 1) {
                if (ob.transform.position.z > preyContainer.transform.position.z) {
                    // Too close to the prey
                    if (Mathf.Abs(ob.transform.position.z - preyContainer.transform.position.z) < preyObstacleDistance) {
                        
                        // If we're in the same lane, dodge to another lane
                        if (ob.laneIndex == preyContainer.currentLane) {
                            preyContainer.overrideTime = 2;
                            
                            if (preyContainer.currentLane == 0) {
                                preyContainer.overrideLane = preyContainer.currentLane + 1;
                            } else if (preyContainer.currentLane == ChaseManager.instance.lanePos.Length - 1) {
                                preyContainer.overrideLane = preyContainer.currentLane - 1;
                            } else {
                                // RoundToInt(Random.value) is 0 or 1, so the step is -1 or +1; the
                                // edge lanes are handled above, so the result stays in range.
                                preyContainer.overrideLane = preyContainer.currentLane + (Mathf.RoundToInt(Random.value) * 2 - 1) ;
                            }
                        }
                    }
                }

            }

        }

    }

    /// <summary>
    /// Each call repositions every obstacle. With n lanes, a negative count draws Random.Range(-n,
    /// n + 1); for n = 3 that is -3..3, and 4 of those 7 values place nothing.
    /// </summary>
    public void PositionObstacles(int count = -1)
    {
        // z positions are drawn within the foliage collider's half-depth on either side, so
        // obstacles land somewhere along that segment.
        float offset = manager.col.bounds.extents.z;
        if (count < 0)
        {
            count = Random.Range(-1 * lanePos.Length, lanePos.Length + 1);
        }
        //Need hazards to spawn somewhere in reason, since if 
        //everything is blocked, the player can't move on
        List<int> spots = new List<int>();
        for (int i = 0; i < obstacles.Length; i++)
        {
            if (i < count)
            {
                int lane = Random.Range(0, lanePos.Length);
                
                //Hacky, but okay
                lane = ChaseManager.instance.cameraContainer.currentLane;
                count = (count > 0) ? 1 : 0;

              
                bool warp = false;

                // If the lane is already taken, the loop steps down, wraps once to the last lane,
                // and gives up with -1 on a second pass below zero.
                while (spots.Contains(lane))
                {
                    lane--;
                    // Loop around
                    if (lane < 0 && !warp)
                    {
                        lane = lanePos.Length - 1;
                        warp = true;
                    }
                    else if (lane < 0 && warp)
                    {
                        lane = -1;
                        break;
                    }
                }
                // With no free lane, this obstacle is parked out of view and the loop stops, which
                // also skips the loopStage and sprite updates for this and any later obstacles.
                if (lane == -1)
                {
                    obstacles[i].transform.position = new Vector3(0, -100, 0);
                    obstacles[i].laneIndex = -1;
                    obstacles[i].hit = true;
                    break;
                }
                spots.Add(lane);
                obstacles[i].transform.position = new Vector3(lanePos[lane].x + obstacleOffset.x, obstacleOffset.y, Random.Range(-offset, offset));
                obstacles[i].laneIndex = lane;
                obstacles[i].hit = false;
                manager.SetOnMesh(obstacles[i].gameObject, true, false);
            }
            else
            {
                // Unused obstacles sit at y -100 with lane -1 and hit set, so neither the
                // collision check nor the prey check matches them.
                obstacles[i].transform.position = new Vector3(0, -100, 0);
                obstacles[i].laneIndex = -1;
                obstacles[i].hit = true;
            }
            // loopStage counts placements; Update's checks and the sprite display both wait until
            // it exceeds 1.
            obstacles[i].loopStage++;

            // A random sprite is drawn on every pass, even when the obstacle stays hidden.
            int rand = Random.Range(0, obstacleSprites.Length);
            if (obstacles[i].loopStage > 1)
            {
                obstacles[i].GetComponent<SpriteRenderer>().enabled = true;
                obstacles[i].GetComponent<SpriteRenderer>().sprite = obstacleSprites[rand];
            } else
            {
                //Make hidden on the first loop
                obstacles[i].GetComponent<SpriteRenderer>().enabled = false;
            }
        }

    }

    /// <summary>
    /// Hit feedback. The main camera needs a child named spotlight that has a child named
    /// screenflash; otherwise Find returns null and the coroutine throws.
    /// </summary>
    IEnumerator ObstacleHitFade()
    {
        
        GameObject spotlight = Camera.main.transform.Find("spotlight").gameObject;
        GameObject flash = spotlight.transform.Find("screenflash").gameObject;
        GameObject cam = Camera.main.gameObject;
        Renderer renSpot = spotlight.GetComponent<Renderer>();
        SpriteRenderer renFlash = flash.GetComponent<SpriteRenderer>();
        renSpot.material.SetFloat("_Edges", .35f);
        renSpot.material.SetFloat("_Level", 0);
        renFlash.color = Color.white;
        Quaternion angle = Quaternion.identity;

        // percent rises from 0 to 1 over fadeTime seconds and is clamped, so the last frame sets
        // exactly 1.
        float percent = 0;
        while (percent < 1)
        {
            percent += Time.deltaTime / fadeTime;
            if (percent > 1)
            {
                percent = 1;
            }
            renSpot.material.SetFloat("_Level", percent);
            // The flash runs from opaque red to clear white. When fadeTime exceeds 1, percent *
            // fadeTime reaches 1 sooner; with fadeTime 2 the flash finishes at percent 0.5.
            renFlash.color = Color.Lerp(new Color(1, 0, 0, 1), new Color(1, 1, 1, 0), Mathf.Max(percent * fadeTime, percent));
            // For the first camShakePercent of the fade the camera shakes randomly up to
            // camShakeMax degrees on each axis; after that it eases back toward no rotation.
            if (percent < camShakePercent)
            {
                cam.transform.localEulerAngles = new Vector3(Random.Range(-camShakeMax, camShakeMax),
                                                             Random.Range(-camShakeMax, camShakeMax),
                                                             Random.Range(-camShakeMax, camShakeMax));
            }
            else
            {
                cam.transform.localRotation = Quaternion.Lerp(cam.transform.localRotation, angle, percent);
            }
            yield return new WaitForEndOfFrame();
        }
        // Snaps the camera to identity in case the lerp has not fully settled.
        cam.transform.localRotation = angle;
    }
}
