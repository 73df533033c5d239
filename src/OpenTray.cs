/*
 * Shortly after starting, finds the object tagged DrawerBase, clears its animation queue, and
 * opens it or keeps it closed according to behaviour, then removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OpenTray : MonoBehaviour {

    public enum DrawBehaviour {
        Open, RemainClosed
    }

    public DrawBehaviour behaviour;
    public bool destroyScript;


    // Use this for initialization
    void Start () {
        StartCoroutine(WaitAndClose());

    }

    IEnumerator WaitAndClose() {

        yield return new WaitForSeconds(.01f);

        GameObject drawer = GameObject.FindGameObjectWithTag("DrawerBase");
        if (drawer != null) {
            // This assumes the drawer carries an AnimationQueue.
            AnimationQueue anims = drawer.GetComponent<AnimationQueue>();

            MessageManager.Instance.RemoveDelay();

            if (anims.hasQueue) {
                anims.ClearQueue();
            }

            if (behaviour == DrawBehaviour.Open) {
                // Enter and Exit run only when the drawer is not already in that state and not
                // moving.
                if (!anims.isEntered && !anims.isMoving) {
                    anims.Enter(.5f);
                }
            } else if (behaviour == DrawBehaviour.RemainClosed) {
                if (anims.isEntered && !anims.isMoving) {
                    anims.Exit(.5f);
                }
            }
        }


        

        // When destroyScript is false, the whole GameObject is destroyed; when true, only this
        // component is.
        if (!destroyScript) {
            Destroy(gameObject);
        } else {
            Destroy(this);
        }



    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
