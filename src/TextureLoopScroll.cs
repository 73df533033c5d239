/*
 * Scrolls the material's main texture endlessly, adding the x components of horSpeeds and
 * vertSpeeds times deltaTime to the offset each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextureLoopScroll : MonoBehaviour
{
    Renderer ren;

    public float horRate;

    public float vertRate;

    public Vector2 horSpeeds = new Vector2(0f, 0f);

    public Vector2 vertSpeeds = new Vector2(0f, 0f);

    public bool useNoise;

    void Start()
    {
        ren = GetComponent<Renderer>();
        StartCoroutine(BeginLoop());
    }

    IEnumerator BeginLoop()
    {
        Vector2 offset = new Vector2 (horSpeeds.x, vertSpeeds.x);
        while (true)
        {
            offset = new Vector2(horSpeeds.x, vertSpeeds.x);
            offset *= Time.deltaTime;
            // Adding to the current offset accumulates movement, so 0.5 moves half a texture tile
            // each second.
            ren.material.SetTextureOffset("_MainTex", offset + ren.material.GetTextureOffset("_MainTex"));
            yield return new WaitForEndOfFrame();

        }
    }
}
