/*
 * Fills a detail panel with a title, a description, an image and an optional action button, then
 * raises onUpdate. The string overload loads the image from Resources and hands it to the Sprite
 * overload. That overload sets both texts, resizes the message and scales the image to fit a box.
 * Depending on silhouette, it shows a black silhouette in place of or over the image, fits
 * additionalImage to the image, and rewires the button.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class FocusFiller : MonoBehaviour
{
    public SpriteRenderer image;
    public GameObject highlight;
    public SpriteRenderer silhouetteImage;
    public SpriteRenderer additionalImage;
    public TextMeshPro title;
    public TextMeshPro desc;
    public UI_Button btnScript;
    public Vector3 imageBounds;
    public bool resizeImage = true;
    [Space]
    public UnityEvent onUpdate;




    /// <summary>
    /// Callback run by the panel button when hasButton is true.
    /// </summary>
    public delegate void ActivateFunction();


    public void UpdateInformation(string imgName, string itemName, string description, bool hasButton = false, ActivateFunction f = null, float silhouette = 0, Sprite additionalSprite = null) {
        Sprite img = Resources.Load<Sprite>(imgName);
        UpdateInformation(img, itemName, description, hasButton, f, silhouette, additionalSprite);
    }

    public void UpdateInformation(Sprite img, string itemName, string description, bool hasButton = false, ActivateFunction f = null, float silhouette = 0, Sprite additionalSprite = null)
    {
        title.text = itemName;
        if (title.gameObject.GetComponent<TextParser>())
        {
            title.GetComponent<TextParser>().Parse(itemName);
        }
        // Meshes are rebuilt at once so the resizer below measures the new text.
        title.ForceMeshUpdate();
        desc.text = description;
        if (desc.GetComponent<TextParser>())
        {
            desc.GetComponent<TextParser>().Parse(description);
        }
        desc.ForceMeshUpdate();

        // The title's parent must carry a MessageResizer.
        title.transform.parent.GetComponent<MessageResizer>().UpdateMessageSize();

        // Without an image renderer, the highlight is hidden and all image handling is skipped.
        if (image == null)
        {
            if (highlight != null)
            {
                highlight.SetActive(false);
            }
        }
        else
        {
            if (highlight != null)
            {
                highlight.SetActive(true);
            }
            SpriteRenderer sprite = image;
            sprite.gameObject.SetActive(true);
            sprite.sprite = img;
            if (sprite.sprite != null)
            {
                if(additionalImage != null)
                {
                    additionalImage.sprite = additionalSprite;
                }
                if (silhouetteImage != null)
                {
                    // A silhouette of 0 or below shows only an opaque black silhouette. Values
                    // between 0 and 1 overlay it on the image with alpha 1 - silhouette (0.25
                    // gives 0.75), and 1 or above shows only the image.
                    if (silhouette <= 0)
                    {
                        silhouetteImage.sprite = sprite.sprite;
                        silhouetteImage.gameObject.SetActive(true);
                        sprite.gameObject.SetActive(false);
                        // toColor is assigned on the silhouette's UI_Object rather than set on the
                        // renderer color directly.
                        silhouetteImage.GetComponent<UI_Object>().toColor = new Color(0, 0, 0, 1);
                    }
                    else if (silhouette < 1)
                    {
                        silhouetteImage.sprite = sprite.sprite;
                        silhouetteImage.gameObject.SetActive(true);
                        sprite.gameObject.SetActive(true);
                        silhouetteImage.GetComponent<UI_Object>().toColor = new Color(0, 0, 0, 1 - silhouette);
                    }
                    else
                    {
                        sprite.gameObject.SetActive(true);
                        silhouetteImage.gameObject.SetActive(false);
                    }
                }
                // resizeImage can be turned off to display images without
                // scaling them down to the size of the collider
                if (resizeImage != false)
                {
                    Vector3 worldScaleToFit;
                    if (sprite.GetComponentInParent<BoxCollider>() != null)
                    {
                        // The fit box comes from the nearest BoxCollider in the parents, falling
                        // back to imageBounds.
                        worldScaleToFit = sprite.GetComponentInParent<BoxCollider>().bounds.size;
                    }
                    else
                    {
                        worldScaleToFit = imageBounds;
                    }
                    // World size is measured with the current lossyScale and made positive for
                    // mirrored scales, so repeated calls rescale to the same fit instead of
                    // compounding.
                    Vector2 size = Vector3.Scale(sprite.sprite.bounds.size, sprite.transform.lossyScale);
                    size = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));
                    // Fits along the longer side: a 4 by 2 image in a 1 by 1 box scales by 0.25
                    // and ends up 1 by 0.5.
                    if (size.y < size.x)
                    {
                        float scale = worldScaleToFit.x / size.x;
                        sprite.transform.localScale *= scale;
                    }
                    else
                    {
                        float scale = worldScaleToFit.y / size.y;
                        sprite.transform.localScale *= scale;
                    }
                }
                if (silhouetteImage != null)
                {
                    silhouetteImage.transform.localScale = sprite.transform.localScale;
                }

                if (additionalImage != null)
                {
                    if(additionalImage.sprite != null)
                    {
                        // The extra image starts at the main image's scale, then is fitted to the
                        // main image's rendered bounds along its own longer side.
                        additionalImage.transform.localScale = sprite.transform.localScale;
                        Vector2 element_size = sprite.bounds.size;
                        Vector2 add_size = additionalImage.bounds.size;
                        if (add_size.y < add_size.x)
                        {
                            float scale = element_size.x / add_size.x;
                            additionalImage.transform.localScale *= scale;
                        }
                        else
                        {
                            float scale = element_size.y / add_size.y;
                            additionalImage.transform.localScale *= scale;
                        }
                    }
                }
            }
        }
        if (btnScript != null)
        {
            if(hasButton)
            { btnScript.gameObject.SetActive(true);
                // Listeners are cleared first so repeated updates leave only the newest callback
                // attached.
                btnScript.OnClick.RemoveAllListeners();
                btnScript.OnClick.AddListener(delegate { f(); });
                }
            else
            { btnScript.gameObject.SetActive(false);
                btnScript.OnClick.RemoveAllListeners();
                }
        }
        onUpdate.Invoke();
    }
}
