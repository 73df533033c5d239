/*
 * Shows a newly won tarot card once. If the card's TAROT_ attribute is already set, Start removes
 * the object at once. Otherwise Start records the card as owned, applies its stats, sends the
 * drawer out and holds effects by raising FXManager's effectHolders. Once canContinue is true, a
 * click plays the collect animation. ClearEffectHold releases the hold, brings the drawer back and
 * destroys the object, and OnDestroy calls it so the hold is released however the object goes.
 */
using UnityEngine;

public class TarotCardGet : MonoBehaviour 
{
	public string attributeName;
	public Animator anim;
	public float playbackSpeed;
	
	private AnimationQueue drawer;
    private bool hasClearedHold;
    public bool canContinue;


    public SpriteRenderer darken;
	public float percent;
	public float darkenAlpha = .8f;


	void Start()
	{
        hasClearedHold = false;


        GameObject drawerGO = GameObject.FindGameObjectWithTag("DrawerBase");
        if (drawerGO)
        {
            drawer = drawerGO.GetComponent<AnimationQueue>();
        }



        if (GlobalAttributes.Instance.GetAttribute("TAROT_" + attributeName) >= 1)
		{
			// Marked as cleared first so that the OnDestroy call to ClearEffectHold does not
			// decrement a hold this object never added.
			hasClearedHold = true;
			DestroyImmediate(this.gameObject);
			return;
		}
        if (drawer)
        {
            drawer.Exit(.5f);
        }
        anim = GetComponent<Animator>();
		anim.speed = playbackSpeed;
        canContinue = false;

        FXManager.Instance.effectHolders++;
        GlobalAttributes.Instance.SetAttribute("TAROT_" + attributeName, 1);
        TarotManager.Instance.ApplyStats(attributeName);
	}
	
	public void Update()
	{
        // Example: percent 0.5 with darkenAlpha 0.8 gives black at alpha 0.4.
        if(darken != null)
		    darken.color = new Color(0f,0f,0f,percent * darkenAlpha);






		if (Input.GetMouseButtonDown(0))
		{
			OnMouseDown();
		}
	}

	public void OnMouseDown()
	{
		if (canContinue)
		{
			anim.Play("Tarot_Collect");
            anim.speed = playbackSpeed;
		}
    }
	
	public void ClearEffectHold()
	{
        if (!hasClearedHold)
        {
            if (drawer)
            {
                drawer.Enter(.5f);
            }
            FXManager.Instance.effectHolders--;
            hasClearedHold = true;
            Destroy(this.gameObject, 1f);
        }
	}

    public void OnDestroy()
    {
        ClearEffectHold();
    }

    public void StartDraw()
    {
        StartTarotEffect("Draw");
    }

    public void StartPlace()
    {
        StartTarotEffect("Place");
    }

    public void StartShimmer()
    {
        StartTarotEffect("Shimmer");
    }

    public void StartTarotEffect(string name)
    {
        FXManager.Instance.StartEffect("Audio/Tarot_" + name, string.Empty,string.Empty);
    }

}
