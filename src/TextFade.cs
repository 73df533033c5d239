/*
 * Fades in child text: Start drops every alpha to zero, and while can_fade is set Update moves
 * each alpha toward 1. useTextMeshInsteadOfMaterial chooses where the alpha lives. It is either
 * each TextMeshPro's color or the "_FaceColor" property of each child Renderer's material.
 */
using UnityEngine;
using TMPro;

public class TextFade : MonoBehaviour
{
    public bool can_fade;
    public float fade_speed;
    public bool useTextMeshInsteadOfMaterial;

    Renderer[] renderers;
    TextMeshPro[] textMeshes;
    // Start is called before the first frame update
    void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();
        textMeshes = GetComponentsInChildren<TextMeshPro>();

        if (useTextMeshInsteadOfMaterial)
        {
            foreach(TextMeshPro textMesh in textMeshes)
            {
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0); // reset to nothing
            }
        }
        else
        {
            foreach (Renderer renderer in renderers)
            {
                // Reading renderer.material gives each renderer its own material copy, so other
                // objects sharing the material keep their color.
                renderer.material.SetColor("_FaceColor", new Color(renderer.material.GetColor("_FaceColor").r, renderer.material.GetColor("_FaceColor").g, renderer.material.GetColor("_FaceColor").b, 0)); // reset to nothing
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (can_fade)
        {
            if (useTextMeshInsteadOfMaterial)
            {
                foreach (TextMeshPro textMesh in textMeshes)
                {
                    // Lerping by fade_speed times frame time approaches 1 without reaching it
                    // exactly; e.g. speed 2 at 0.016 s per frame lifts 0 to 0.032, then to about
                    // 0.063.
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, Mathf.Lerp(textMesh.color.a, 1, fade_speed * Time.deltaTime));
                }
            }
            else
            {
                foreach (Renderer renderer in renderers)
                {
                    renderer.material.SetColor("_FaceColor", new Color(renderer.material.GetColor("_FaceColor").r, renderer.material.GetColor("_FaceColor").g, renderer.material.GetColor("_FaceColor").b, Mathf.Lerp(renderer.material.GetColor("_FaceColor").a, 1, fade_speed * Time.deltaTime)));
                }
            }
        }
    }
}
