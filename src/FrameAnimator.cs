/*
 * Flips a SpriteRenderer through lists of sprites, one list per named animation, advancing a frame
 * each time frameDuration seconds have built up. The selected set and frame are plain public
 * indices. Update clamps the set to the last list and wraps the frame to 0 before drawing, so
 * setters may pass indices past the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class FrameAnimator : MonoBehaviour
{
    public float frameDuration = 0.5f;
    public List<AnimationFrames> animations;

    public int animationSet;
    float timer;
    public int animationFrame;

    SpriteRenderer spriteRenderer;

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (animations.Count == 0)
        {
            return;
        }

        if (frameDuration != 0 && timer > frameDuration)
        {
            // At most one frame advances per Update; e.g. timer 1.3 with duration 0.5 becomes 0.3
            // and moves one frame, not two. A duration of 0 freezes the frame.
            timer = timer % frameDuration;

            animationFrame++;
        }

        if (animationSet > animations.Count - 1)
        {
            animationSet = animations.Count - 1;
        }

        if (animationFrame > animations[animationSet].sprites.Count - 1)
        {
            animationFrame = 0;
        }

        spriteRenderer.sprite = animations[animationSet].sprites[animationFrame];
    }

    public void SetAnimationByString(string animationName)
    {
        for (int i = 0; i < animations.Count; i++)
        {
            // Matching ignores case. If two sets share a name the last one wins, and an unknown
            // name leaves the set unchanged.
            if (animations[i].name.ToLower() == animationName.ToLower())
            {
                animationSet = i;
            }
        }
    }

    public void SetAnimation(int animationNumber)
    {
        animationSet = animationNumber;
    }


    public void SetFrameDuration(float frameDuration)
    {
        this.frameDuration = frameDuration;
    }

    public void SetFrame(int animationFrame)
    {
        this.animationFrame = animationFrame;
    }

    [System.Serializable]
    public struct AnimationFrames
    {
        public string name;
        public List<Sprite> sprites;

        public AnimationFrames(string name, List<Sprite> sprites)
        {
            this.name = name;
            this.sprites = sprites;
        }
    }
}
