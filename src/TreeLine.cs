/*
 * Places one background tree sprite at a random x outside the chase lanes and moves it with the
 * main camera for parallax. Initialize reads lane positions from ChaseManager, builds a dead zone
 * of deadRadius around each lane, offsets the Animator's TreeLine clip, and uses SetTrees to
 * choose position, sprite and flip.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreeLine : MonoBehaviour {

    public Sprite[] trees;
    public SpriteRenderer treeRen;
    public Vector3[] lanePos;
    Animator anim;

    //set values:
    public float playbackSpeed;
    public Vector2 xRange;
    public Vector3 expectedPos;
    public Vector3 Resize;
    Vector3 toPos;
    public float xDist;
    public float initX;
    public float deadRadius;
    public List<Vector2> deadZones;

    public void Initialize(Sprite[] trees, float playbackSpeed, float playbackTime)
    {
        lanePos = ChaseManager.instance.lanePos;
        anim = GetComponent<Animator>();
        this.trees = trees;
        this.playbackSpeed = playbackSpeed;
        treeRen =GetComponent<SpriteRenderer>();
        SetTrees();

        anim.Play("TreeLine", 0, playbackTime * anim.GetCurrentAnimatorStateInfo(0).length);

        //set dead zones:
        deadZones = new List<Vector2>();
        foreach(Vector3 lane in lanePos)
        {
            deadZones.Add(new Vector2(lane.x - deadRadius, lane.x + deadRadius));
        }

        transform.localScale.Scale(Resize);

        // This second SetTrees runs after the dead zones exist, so the final initX avoids the
        // lanes.
        SetTrees();
    }

    public void Update() {

        //position moves with x movement
        float x = initX - Camera.main.transform.position.x;
        // Parallax example: initX 3, camera x 1 and xDist .5 give x = 3 + .5 × 2 = 4.
        transform.localPosition = new Vector3(initX + (xDist * x), expectedPos.y, expectedPos.z);

        // Resize is applied once and then reset to one, so the scale does not compound every
        // frame.
        if (Resize != Vector3.one)
        {
            transform.localScale = new Vector3(transform.localScale.x * Resize.x, transform.localScale.y * Resize.y, transform.localScale.z * Resize.z);
            Resize = Vector3.one;
        }
    }

    /* Choose random choise from trees */
    public void SetTrees() {
        //random x pos

        bool r = false;
        // Draws again until initX lies outside every open interval of lane.x ± deadRadius. xRange
        // must contain such a point, or the loop never ends.
        while (!r) {
            initX = Random.Range(xRange.x, xRange.y);
            r = true;
            foreach (Vector2 zone in deadZones) {
                if (initX > zone.x && initX < zone.y) {
                    r = false;
                }
            }
        }


        anim.speed = playbackSpeed;

        // Integer Random.Range excludes the upper bound, so any sprite can be chosen; trees must
        // not be empty.
        int idx = Random.Range(0, trees.Length);
        treeRen.sprite = trees[idx];

        treeRen.flipX = Random.value > 0.5f;
    }
}
