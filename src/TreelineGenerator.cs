/*
 * Sets the first child SpriteRenderer to ChaseManager's background image and spawns treeNum tree
 * objects under this object. It then initializes every TreeLine child with staggered animation
 * start points.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreelineGenerator : MonoBehaviour {

    public Sprite[] trees;
    public int treeNum;
    public List<TreeLine> children;
    public float playSpeed;
    public GameObject treeObj;
    public float deadRadius;

    public Vector3 bgObjResize;

    void Start () {

        GetComponentInChildren<SpriteRenderer>().sprite = ChaseManager.instance.background.backgroundImage;

        for(int i=0; i < treeNum; i++)
        {
            GameObject tree = Instantiate(treeObj);
            tree.transform.parent = this.transform;
        }

        children.AddRange(GetComponentsInChildren<TreeLine>());

        float offset = 0;
        foreach(TreeLine tree in children)
        {
            tree.deadRadius = deadRadius;
            tree.Resize = bgObjResize;
            // offset/Count spreads the start points evenly: 4 trees get 0, .25, .5 and .75.
            tree.Initialize(trees, playSpeed, offset/children.Count);
            offset++;
        }
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
