/*
 * Keeps a SpriteMask's sprite matched to a SpriteRenderer's sprite, copying it at Start and every
 * frame so that sprite changes are followed. The renderer defaults to one on the same object.
 */
using UnityEngine;

public class SpriteMaskController : MonoBehaviour {

    public SpriteRenderer ren;
    SpriteMask mask;

    public bool matchSpriteMaskToSpriteRenderer = true;

	// Use this for initialization
	void Start () {
        mask = GetComponent<SpriteMask>();

        if (ren == null)
        {
            ren = GetComponent<SpriteRenderer>();
        }

        // Unity objects convert to false when missing or destroyed, so copying is skipped if
        // either component is absent.
        if (matchSpriteMaskToSpriteRenderer && ren && mask)
        {
            mask.sprite = ren.sprite;
        }
	}

    // Update is called once per frame
    void Update()
    {
        if (matchSpriteMaskToSpriteRenderer && ren && mask)
        {
            mask.sprite = ren.sprite;
        }
    }
}
