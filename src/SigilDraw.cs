/*
 * Blits each rendered frame through this object's renderer material; OnRenderImage is called only
 * when the component sits on a camera.
 */
using UnityEngine;

public class SigilDraw : MonoBehaviour {

	public Material drawMaterial;

	// Use this for initialization
	[ExecuteInEditMode]
	void Start () {
		drawMaterial = GetComponent<Renderer>().material;

	}

	void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		if (drawMaterial != null)
		{
			Graphics.Blit(src, dst, drawMaterial);
		}

	}
}
