/*
 * Lays out the player's treasures in a scrolling grid and fills in the detail view for the one
 * picked. Start makes one hidden holder per entry in the treasure list, placed lane by lane and
 * row by row, and hooks each holder's click to steve.Display. PopulateList shows and fills one
 * holder per owned treasure, hides the rest and sizes the scroll collider to the rows used.
 * SendToMiddleManager writes a treasure's text, image and activation callback into steve, and
 * activating re-runs Enable so the grid reflects the use.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class TreasureUIManager : MonoBehaviour 
{

    public GameObject container;

    public float colliderVerticalStart;

    public float[] lanes;

    public float verticalStart;

    public float verticalSeparation;

    public Vector2 boxSize;

    public float numberOfTreasures;

    public GameObject holderPrefab;


    List<GameObject> treasureHolders;

    public MiddleManager steve;

    public UI_MenuScroll scroll;

    public TextMeshPro leftEmptyText;

    public TextMeshPro rightEmptyText;



	// Use this for initialization
	void Start ()
    {

        treasureHolders = new List<GameObject>();

        int count = TreasureManager.Instance.treasure_list.Count;
        for(int i = 0; i < count; i++)
        {

            // Example with three lanes: i = 4 gives row 1 and lane 1, at x = lanes[1] and y =
            // verticalStart - verticalSeparation.
            int verticalIndex = i / lanes.Length;
            int horizontIndex = i % lanes.Length;

            Vector3 location = new Vector3(lanes[horizontIndex], verticalStart - verticalSeparation * verticalIndex, 0);

            GameObject holderInstance = Instantiate(holderPrefab, Vector3.zero, Quaternion.identity);
            holderInstance.transform.parent = transform;
            holderInstance.transform.localPosition = location;
            treasureHolders.Add(holderInstance);
            // holderInstance is declared inside the loop, so each listener captures its own
            // holder.
            holderInstance.GetComponent<UI_Button>().OnClick.AddListener(delegate ()
            {
                steve.Display(holderInstance);
            });

            holderInstance.SetActive(false);
        }
	}
    public void Enable()
    {
        PopulateList();
        GetComponent<MiddleManager>().Initialize();
    }

    public void SendToMiddleManager(string input)
    {
        MiddleManager manager = steve;

        // An unknown ID returns early and leaves steve's current values as they were.
        TreasureManager.TreasureInformation thisTreasure = TreasureManager.Instance.GetTreasureInformation("TREASURE_" + input);
        if (thisTreasure == null)
            return;


        // The researched text is added when the treasure has been researched or cannot be
        // researched. The depleted text is added only when uses are 0 and maxUses is above 0.
        manager.description = thisTreasure.description +
          (((PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + thisTreasure.attribute_id) == 1 || !thisTreasure.isResearchable)) ? "\n\n" + thisTreasure.researchedDesc: string.Empty) +
            (PlayerAttributes.Instance.GetAttribute("TREASURE_USES_" + thisTreasure.attribute_id) == 0 && thisTreasure.maxUses > 0 ? "\n\n" + thisTreasure.depletedDesc : string.Empty);
        manager.itemName = thisTreasure.name;
        manager.imagePath = "Treasures/" + thisTreasure.image;

        manager.image = thisTreasure.imageSprite;
        // Activation needs research unless the treasure does not require it, and needs remaining
        // uses unless maxUses is 0. Every other case clears the button and the callback, so an
        // earlier treasure's callback cannot stay attached.
        if ((PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + thisTreasure.attribute_id) == 1 || !thisTreasure.requiresResearchToUse))
        {
            if (PlayerAttributes.Instance.GetAttribute("TREASURE_USES_" + thisTreasure.attribute_id) > 0 || thisTreasure.maxUses == 0)
            {
                manager.hasButton = thisTreasure.is_tail_treasure;
                manager.onActivate = delegate () {
                    TreasureManager.Instance.ActivateTreasure(thisTreasure.attribute_id);
                    Enable();
                };
            }
            else
            {
                manager.hasButton = false;
                manager.onActivate = null;
            }
        }
        else
        {
            manager.hasButton = false;
            manager.onActivate = null;
        }


    }

    public void PopulateList()
    {
        if (TreasureManager.Instance == null)
            return;

        List<TreasureManager.TreasureInformation> holder = new List<TreasureManager.TreasureInformation>();
        holder = TreasureManager.Instance.GetAllPlayerTreasures();
        int i = 0;
        leftEmptyText.gameObject.SetActive(false);
        rightEmptyText.gameObject.SetActive(false);

        if (holder.Count == 0)
        {
            leftEmptyText.gameObject.SetActive(true);
            rightEmptyText.gameObject.SetActive(true);
        }

        // Holders are indexed by position, so the owned treasures must number no more than the
        // holders made in Start.
        foreach(TreasureManager.TreasureInformation treasure in holder)
        {
            treasureHolders[i].SetActive(true);
            treasureHolders[i].GetComponent<UI_Object>().objectName = treasure.attribute_id;
            SpriteRenderer sprite = treasureHolders[i].GetComponentInChildren<SpriteRenderer>();

            if (treasure.imageSprite != null)
            {
                sprite.sprite = treasure.imageSprite;
            }
            else
            {
                sprite.sprite = Resources.Load<Sprite>("Treasures/" + treasure.image);
            }

            Vector2 targetSize = boxSize;
            Vector2 currentSize = sprite.bounds.size;
            // The longer side is fitted to boxSize: bounds of 2 by 1 in a 1.5 box scale by 0.75 to
            // 1.5 by 0.75. Because bounds already include the current scale, rebuilding the list
            // lands on the same size again.
            if (currentSize.y < currentSize.x)
            {
                float scaleUp = targetSize.x / currentSize.x;
                sprite.transform.localScale *= scaleUp;
            }
            else
            {
                float scaleUp = targetSize.y / currentSize.y;
                sprite.transform.localScale *= scaleUp;
            }

            i++;
        }

        for(int j = i; j < treasureHolders.Count; j++)
        {
            treasureHolders[j].SetActive(false);
        }

        // Example: 7 treasures in 3 lanes need 3 rows. With separation 2 the collider is 6 high
        // and centred 3 below colliderVerticalStart, so its top edge sits at
        // colliderVerticalStart.
        int verticalSize = Mathf.CeilToInt((float)holder.Count / (float)lanes.Length);

        BoxCollider collider = GetComponent<BoxCollider>();
        collider.size = new Vector2(collider.size.x, verticalSize * verticalSeparation);
        collider.center = new Vector2(collider.center.x, colliderVerticalStart - collider.size.y / 2);

        scroll.SetValues();
        
    }

}
