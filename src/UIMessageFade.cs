/*
 * Tints and fades a message built from a background sprite, a TextMeshPro text and an image
 * sprite. The colour setters keep each part's current alpha, while SetOpacity sets that alpha on
 * all three and makes the message clickable only when it is fully opaque.
 */
using UnityEngine;
using TMPro;

public class UIMessageFade : MonoBehaviour {
	
	public GameObject background;
	public TextMeshPro text;
	public SpriteRenderer image;

	public SpriteRenderer highlight;

	public BoxCollider2D col;

	public void SetColor(Color? color = null)
	{
		Color newColor = color ?? Color.white;
		// Only the RGB channels change here, so recolouring during a fade keeps the background at
		// its current transparency.
		background.GetComponent<SpriteRenderer>().color = (Color)new Vector4(newColor.r, newColor.g, newColor.b, background.GetComponent<SpriteRenderer>().color.a);
	}

	public void SetTextColor(Color? color = null)
	{
		Color newColor = color ?? Color.white;
		text.faceColor = new Color(newColor.r, newColor.g, newColor.b, text.faceColor.a / 255f);
	}
	
	public void SetOpacity (float percent)
	{
		
		MeshRenderer[] tempMeshes = text.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer mesh in tempMeshes)
		{
			Material material = mesh.material;
			material.SetColor("_FaceColor", new Color(material.GetColor("_FaceColor").r, material.GetColor("_FaceColor").g, material.GetColor("_FaceColor").b, percent));
		}
		background.GetComponent<SpriteRenderer>().color = new Color(background.GetComponent<SpriteRenderer>().color.r, background.GetComponent<SpriteRenderer>().color.g, background.GetComponent<SpriteRenderer>().color.b, percent);
		image.color = new Color(image.color.r, image.color.g, image.color.b, percent);
		// This is an exact comparison, so a value such as 0.99 still leaves the collider off.
		if (percent == 1)
			col.enabled = true;
		else
			col.enabled = false;
	}
}
