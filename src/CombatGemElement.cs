/*
 * Shows one element gem with an action icon on it, and lets callers fade and shake it. SetGem
 * activates the gem that matches an element and stores that gem's renderer in ren, which SetAlpha
 * fades together with the icon. Update applies the public alpha field whenever it changes, and
 * jitters the shaker object while shake is set. A non-None element needs ren set, by SetGem or the
 * inspector, before any alpha is applied.
 */
using UnityEngine;

public class CombatGemElement : MonoBehaviour
{
    public ActionManager.Action.attributeType element;
    public GameObject fireGem;
    public GameObject waterGem;
    public GameObject earthGem;
    public GameObject airGem;
    public GameObject shaker;
    public GameObject combatIcon;
    public bool shake;
    public float shakeDist;
    public SpriteRenderer ren;
    public SpriteRenderer iconRen; 
    public float alpha;
    /// <summary>
    /// This is the last alpha applied by Update. It starts at 0, so an alpha of 0 is not pushed
    /// until the field has first changed.
    /// </summary>
    private float alphaSnap;

    public void Awake()
    {
        iconRen = combatIcon.GetComponent<SpriteRenderer>();
        shake = false;
        // Every gem and the icon start fully transparent through their materials, so nothing shows
        // until an alpha above 0 is applied.
        this.fireGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        this.earthGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        this.airGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        this.waterGem.GetComponent<SpriteRenderer>().material.color = new Color(1, 1, 1, 0);
        this.iconRen.material.color = new Color(1, 1, 1, 0);
    }
    // Update is called once per frame
    void Update()
    {
        // Setting the field is enough to fade the gem, and SetAlpha runs only on frames where the
        // value differs from the last one applied.
        if(alphaSnap != alpha)
        {
            SetAlpha(alpha);
            alphaSnap = alpha;
        }
        if(shake)
        {
            // Each frame picks a fresh random offset within plus or minus shakeDist on x and y,
            // with z kept at 0.
            shaker.transform.localPosition = new Vector3(Random.Range(-shakeDist, shakeDist), Random.Range(-shakeDist, shakeDist), 0);
        }
        else
        {
            // The position resets once when shaking stops; it is written only while it is still
            // off zero.
            if(shaker.transform.localPosition != Vector3.zero)
            {
                shaker.transform.localPosition = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// The icon takes the gem's RGB and alpha squared, so it fades faster than the gem: alpha 0.5
    /// gives the gem 0.5 and the icon 0.25. With element None, the icon is cleared to transparent
    /// black and no gem is touched.
    /// </summary>
    public void SetAlpha(float alpha)
    {
        if(element != ActionManager.Action.attributeType.None)
        {
            Color originalColor = ren.material.color;
            this.ren.material.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha);
            this.iconRen.material.color = new Color(originalColor.r, originalColor.g, originalColor.b, alpha*alpha);
        }
        else
        {
            this.iconRen.material.color = new Color(0, 0, 0, 0);
        }
    }
    /// <summary>
    /// None is handled together with Earth. When the requested gem is unassigned, default tries
    /// fire, water, earth and air in that order and takes the first assigned one. Each goto is
    /// guarded by a non-null check, so the jumps end, and with no gem assigned element becomes
    /// None.
    /// </summary>
    public void SetGem(ActionManager.Action.attributeType setElement = ActionManager.Action.attributeType.None)
    {
        this.fireGem.SetActive(false);
        this.waterGem.SetActive(false);
        this.earthGem.SetActive(false);
        this.airGem.SetActive(false);

        switch(setElement)
        {
            case ActionManager.Action.attributeType.Fire:
                if(fireGem != null)
                {
                    fireGem.SetActive(true);
                    element = ActionManager.Action.attributeType.Fire;
                    ren = this.fireGem.GetComponent<SpriteRenderer>();
                    // Only the fire case moves the icon, to (0, 0.75). Other cases leave it where
                    // an earlier call put it.
                    iconRen.transform.localPosition = new Vector3(0, .75f);
                }
                else goto default;
                break;
            case ActionManager.Action.attributeType.Water:
                if(waterGem != null)
                {
                    waterGem.SetActive(true);
                    element = ActionManager.Action.attributeType.Water;
                    ren = this.waterGem.GetComponent<SpriteRenderer>();
                }
                else goto default;
                break;
            case ActionManager.Action.attributeType.Earth:
            case ActionManager.Action.attributeType.None:
                if(earthGem != null)
                {
                    earthGem.SetActive(true);
                    element = ActionManager.Action.attributeType.Earth;
                    ren = this.earthGem.GetComponent<SpriteRenderer>();
                }
                else goto default;
                break;
            case ActionManager.Action.attributeType.Air:
                if(airGem != null)
                {
                    this.airGem.SetActive(true);
                    element = ActionManager.Action.attributeType.Air;
                    ren = this.airGem.GetComponent<SpriteRenderer>();
                }
                else goto default;
                break;
            default:
                if(fireGem != null) goto case ActionManager.Action.attributeType.Fire;
                if(waterGem != null) goto case ActionManager.Action.attributeType.Water;
                if(earthGem != null) goto case ActionManager.Action.attributeType.Earth;
                if(airGem != null) goto case ActionManager.Action.attributeType.Air;
                element = ActionManager.Action.attributeType.None; 
                break;
        }
    }    
    /// <summary>
    /// Icon scale changes accumulate. Each TREASURE call multiplies the current scale by
    /// treasureIconScale, and each swap call flips x again, so two swapped calls restore the
    /// original facing.
    /// </summary>
    public void SetGem(ActionManager.Action sentAction, bool swap = false)
    {
        ActionManager.Action.attributeType elem = ActionManager.Action.attributeType.None;
        if(sentAction != null)
        {
            elem = sentAction.attackAttribute;
        }
        SetGem(elem);
        if(sentAction.tags.Contains("TREASURE"))
        {
            iconRen.sprite = ActionManager.Instance.treasureIcon;
            iconRen.transform.localScale = iconRen.transform.localScale * ActionManager.Instance.treasureIconScale;
        }
        else
        {
            iconRen.sprite = sentAction.icon;
        }
        if(swap)
        {
            iconRen.transform.localScale = Vector3.Scale(iconRen.transform.localScale, new Vector3(-1, 1, 1));
        }
    }
}
