/*
 * Holds the movement curves, animation speed and sprite scale that a ChaseActorContainer reads
 * from its actor, with editor context-menu helpers for preparing those curves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChaseActor : MonoBehaviour
{
    public AnimationCurve movementX;
    public AnimationCurve movementY;
    public AnimationCurve laneMovement;
    public AnimationCurve temp;
    public float animationSpeed;
    public float animationOffset;
    public float spriteScale;

    private Animator animator;

    public float scaleToSet;

    [ContextMenu("Scale Y Curve")]
    public void scaleYCurve()
    {
        Debug.Log("Scaling Y curve to " + scaleToSet);
        AnimationCurve newMoveY = new AnimationCurve();
        for(int i = 0; i < movementY.length; i++)
        {
            newMoveY.AddKey((movementY.keys[i].time * scaleToSet), movementY.keys[i].value);
        }

        temp = newMoveY;

        newMoveY.postWrapMode = WrapMode.PingPong;
        newMoveY.preWrapMode = WrapMode.PingPong;

       
        Debug.Log(newMoveY.length);
    }

    [ContextMenu("Scale X Curve")]
    public void scaleXCurve()
    {

        for (int i = 0; i < movementX.keys.Length; i++)
        {
            movementY.keys[i].time *= scaleToSet;
        }
        
    }

    [ContextMenu("Initialize")]
    public void Initialize()
    {
        // Caches the Animator and applies animationSpeed; spriteScale is read from the x scale of
        // a child named running1 when one exists.
        animator = GetComponent<Animator>();
        if(animator != null)
        {
            animator.speed = animationSpeed;
        }

        Transform ch = transform.Find("running1");
        if (ch != null)
        {
            spriteScale = transform.Find("running1").localScale.x;
        }
        
    }

    public void StopAnimation()
    {
        if (animator != null)
        {
            Debug.Log("???");
            animator.StopPlayback();
        }
    }

    public void Copy(ChaseActor copy)
    {
        // Initializes the source first so its animator and spriteScale are filled in, then takes
        // its values; the curves are shared by reference, not copied.
        copy.Initialize();
        movementX = copy.movementX;
        movementY = copy.movementY;
        laneMovement = copy.laneMovement;
        animationSpeed = copy.animationSpeed;
        animationOffset = copy.animationOffset;
        animator = copy.animator;
        spriteScale = copy.spriteScale;
    }
}
