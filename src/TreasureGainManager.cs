/*
 * Plays a treasure pop-up. Initialize destroys it when there is no attribute id or the amount is
 * not positive. Otherwise it sends the tagged drawer out, counts itself in FXManager's
 * effectHolders and plays TreasureEnter. SpawnSprite loads the image, fits it to a square, fills
 * the parsed title and description and enables skipping. A click then brings the drawer back and
 * plays TreasureCollect and the FMOD sound. End restores the drawer, releases the counter and
 * destroys the object after one second.
 */
using FMODUnity;
using TMPro;
using UnityEngine;

public class TreasureGainManager : MonoBehaviour
{
    public TreasureManager.TreasureInformation info;
    public float amount;
    public Color Tint;
    
    public GameObject imageObject;
    SpriteRenderer ren;
    public TextMeshPro Title, Description;

    AnimationQueue drawer;
    
    public float targetSquareLength;

    public void Initialize()
    {
        if (info.attribute_id == string.Empty || amount <= 0)
        {
            Destroy(gameObject);
        }
        else
        {
            if (GameObject.FindGameObjectWithTag("DrawerBase"))
            {
                drawer = GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>();
                drawer.Exit(0.5f);
            }

            canSkip = false;
            ren = imageObject.GetComponent<SpriteRenderer>();
            FXManager.Instance.effectHolders++;
            GetComponent<Animator>().Play("TreasureEnter");
        }
    }

    void Start()
    {
        Initialize();
    }

	void Update()
	{
        if (ren != null)
		    ren.color = Tint;

		// Polling in Update sends any left click to OnMouseDown, where canSkip ignores clicks
		// until SpawnSprite has run.
		if (Input.GetMouseButtonDown(0))
		{
			OnMouseDown();
		}
	}

	public void SpawnSprite()
	{
        if (info.imageSprite)
        {
            ren.sprite = info.imageSprite;
        }
		else
        {
            ren.sprite = Resources.Load<Sprite>("Treasures/" + info.image);
        }
		// Scales by the longer side to fit a targetSquareLength square: a 4 x 2 size with length 1
		// gives ratio 0.25 and a result of 1 x 0.5.
		Vector2 size = ren.size;
        float ratio = 1f;
		if (size.x > size.y)
        {
            ratio = targetSquareLength / size.x;
        }
        else 
        {
            ratio = targetSquareLength / size.y;
        }
        ren.size = size * ratio;
        Title.text = info.name;
        Title.GetComponent<TextParser>().Parse(info.name);
        Description.text = info.description;
        Description.GetComponent<TextParser>().Parse(info.description);
        CanSkip();
    }

    [Header("FMOD Audio Integration")]
    [Tooltip("FMOD emitter")]
    public StudioEventEmitter em;
    bool canSkip;
    void OnMouseDown()
	{
		if (canSkip)
		{
			canSkip = false;
			if (drawer != null)
            {
                drawer.Enter(0.5f);
            }
            GetComponent<Animator>().Play("TreasureCollect");
            em.Play();
        }
    }

    public void CanSkip()
	{
		canSkip = true;
	}

    public void End()
	{
        if (drawer != null)
        {
            drawer.Enter(0.5f);
            
        }
        FXManager.Instance.effectHolders--;
        Destroy(gameObject, 1f);
    }
}
