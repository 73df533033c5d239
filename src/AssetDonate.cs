/*
 * Moves a set of child objects onto tagged scene objects and later destroys them together with
 * this object. Initialize pairs children, targetTag and targetPos by index. A child whose tagged
 * target does not exist yet is hidden and handed to a coroutine that polls for the tag every half
 * second. End schedules the destruction of every child, and of this object at the longest child
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
//This will allow us to spawn effects in directed locations on the player, but also to leave them in our own ways even if the prey leaves
public class AssetDonate : MonoBehaviour
{
    public GameObject[] children;
    public string[] targetTag;
    public Vector3[] targetPos;

    public float[] deleteTime;

    [ContextMenu("Init")]
    public void Initialize()
    {
        // Nothing happens unless children and targetTag have the same length. targetPos is indexed
        // the same way and needs at least as many entries. A child with an empty tag stays where
        // it is.
        if(children.Length == targetTag.Length)
        {
            for(int i = 0; i < children.Length; i++)
            {
                if(targetTag[i] != string.Empty)
                {
                    GameObject target = GameObject.FindGameObjectWithTag(targetTag[i]);
                    if(target != null)
                    {
                        children[i].transform.parent = target.transform;
                        children[i].transform.localPosition = Vector3.zero + targetPos[i];
                    }
                    else
                    {
                        children[i].SetActive(false);
                        StartCoroutine(LookForTarget(i));
                    }
                }
            }
        }
    }

    IEnumerator LookForTarget(int childID)
    {
        

        while (GameObject.FindGameObjectWithTag(targetTag[childID]) == null)
        {
           
            yield return new WaitForSeconds(.5f);
        }

        GameObject target = GameObject.FindGameObjectWithTag(targetTag[childID]);

        if(target == null)
        {
            StartCoroutine(LookForTarget(childID));
            yield break;
        }

        children[childID].transform.parent = target.transform;
        children[childID].transform.localPosition = Vector3.zero + targetPos[childID];
        children[childID].SetActive(true);
        yield break;
    }

    [ContextMenu("Destroy")]
    public void End()
    {
        float time = 0;
        if (deleteTime.Length == 0)
        {
            deleteTime = new float[1];
            deleteTime[0] = 0;
        }

        for(int i = 0; i < children.Length; i++)
        {
            // With one delay per child, each child gets its own delay and this object waits for
            // the largest one, so {1, 3, 2} gives 3 seconds. Otherwise every child uses
            // deleteTime[0].
            if(deleteTime.Length == children.Length)
            {
                Destroy(children[i], deleteTime[i]);
                if(deleteTime[i] > time)
                {
                    time = deleteTime[i];
                }
            }
            else
            {
                Destroy(children[i], deleteTime[0]);
                time = deleteTime[0];
            }
        }

        StopAllCoroutines();
        Destroy(gameObject, time);
    }
    
}
