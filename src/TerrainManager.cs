using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scrolls the child terrain pieces toward the camera and wraps them around within zRange, while
/// feeding an accumulated z offset into the mesh detail so each wrapped piece looks new.
/// </summary>
public class TerrainManager : MonoBehaviour
{

    public static TerrainManager instance;

    //External Variables
    public int heightScale;
    public float detailScale;
    public float parabolicScale;
    public float movementRate;
    public float zOffset;
    public Vector2 zRange;
    public GenerateTerrain[] children;

    //Foliage Variables
    public int population;
    public int clutterPopulation;
    public GameObject[] foliageObjects;
    public float[] foliageWeights;

    //Track Variables
    public GameObject[] clutterObjects;
    public float[] clutterWeights;

    //Collision variables
    public Sprite[] obstacleSprites;
    public GameObject obstaclePrefab;
    public float collisionDist;
    public float collisionBoxSize;

    public float clicksOnMiss;
    public float fadeTime;

    public void SetTerrainManager(int heightScale = 5, float detailScale = 5f, float parabolicScale = 1f, float movementRate = 0f, float zRangeMin = 0f, float zRangeMax = 10f, int population = 50, int clutterPop = 20)
    {
        this.heightScale = heightScale;
        this.detailScale = detailScale;
        this.parabolicScale = parabolicScale;
        this.movementRate = movementRate;
        this.population = population;
        this.clutterPopulation = clutterPop;
        zRange = new Vector2(zRangeMin, zRangeMax);
        Initialize();
    }

    void Initialize()
    {
        // The static instance is set only when SetTerrainManager is called, not in Awake.
        instance = this;
        zOffset = 0;

        //Get the objects with the GenerateTerrain script
        //This will include the left and right terrain objects
        children = GetComponentsInChildren<GenerateTerrain>();

        //Get game objects from the background prefab
        HuntingBackground bg = ChaseManager.instance.background;
        // The weight arrays are normalised in place below, so the arrays taken from the background
        // are changed too.
        foliageObjects = bg.foliage;
        foliageWeights = bg.foliageWeights;
        obstaclePrefab = bg.obstaclePrefab;
        obstacleSprites = bg.obstacles;
        clutterObjects = bg.clutter;
        clutterWeights = bg.clutterWeights;

        //Ensure the weights sum up to 1
        float sum = 0;
        foreach(float weight in foliageWeights)
        {
            sum += weight;
        }
        for(int i =0; i < foliageWeights.Length; i++)
        {
            foliageWeights[i] = foliageWeights[i] / sum;
        }
        sum = 0;
        foreach (float weight in clutterWeights)
        {
            sum += weight;
        }
        for (int i = 0; i < clutterWeights.Length; i++)
        {
            clutterWeights[i] = clutterWeights[i] / sum;
        }

        //Initialize each child terrain object
        foreach (GenerateTerrain child in children)
        {
            child.Initialize();

            //Create Mesh
            child.UpdateTerrain(heightScale, detailScale, parabolicScale, 0);

            //Initialize Foliage
            if(child.meshLocation == GenerateTerrain.Location.Middle)
            {
                //Initialize clutter and non-obstacle foliage on the middle path
                child.gameObject.GetComponent<FoliageManager>().Initialize(population, foliageObjects, foliageWeights, clutterPopulation, clutterObjects, clutterWeights);
            }
            else
            {
                // Only the middle piece receives clutter; the side pieces get foliage only.
                child.gameObject.GetComponent<FoliageManager>().Initialize(population, foliageObjects, foliageWeights, 0, null, null);
            }
        }

    }

    private void Update()
    {
       // The offset keeps growing for the whole run, so new terrain detail never repeats earlier
       // offsets.
       zOffset += Time.deltaTime * movementRate;
        UpdateTerrain(zOffset);
    }

    private Coroutine rateRoutine;

    public void UpdateMovementRate(float newRate)
    {
        if (rateRoutine != null)
        {
            StopCoroutine(rateRoutine);
        }
        rateRoutine = StartCoroutine(LerpRate(movementRate, newRate));
    }


    private void UpdateTerrain(float offset)
    {
        
        foreach (GenerateTerrain child in children)
        {

            //Move the terrain object towards the camera, in the z position
            Vector3 child_pos = child.transform.localPosition;
            // This uses the current movementRate directly, so it follows the eased rate set by
            // LerpRate.
            child_pos -= new Vector3(0, 0, Time.deltaTime * movementRate);

            //Check if it should loop whatsoever
            if (child_pos.z < zRange.x)
            {
                //If so, then move it towards the end of the range
                child_pos = new Vector3(child_pos.x, child_pos.y, child_pos.z + (zRange.y - zRange.x));
                child.transform.localPosition = child_pos;

                //Update the terrain with the new Z Offset since now detail should differ from previous
                child.UpdateTerrain(heightScale, detailScale, parabolicScale, offset);

                //Then move the foliage to the new terrain
                StartCoroutine(child.GetComponent<FoliageManager>().MoveFoliage());
            }
            else
            {
                child.transform.localPosition = child_pos;
            }
        }
    }

    /// <summary>
    /// Eases the rate over about one second. If UpdateMovementRate is called again before this
    /// finishes, the earlier coroutine is stopped and the new one eases from the current rate.
    /// </summary>
    IEnumerator LerpRate(float from, float to)
    {
        float elapsedTime = 0;
        // Ends because a lerp at t = 1 returns exactly the target value.
        while(movementRate != to)
        {
            elapsedTime += Time.deltaTime;
            if(elapsedTime > 1)
            {
                elapsedTime = 1;
            }
            movementRate = Mathf.Lerp(from, to, elapsedTime);
            yield return new WaitForEndOfFrame();
        }
        
    }
}
