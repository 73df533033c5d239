/*
 * Represents one treasure slot on the selection screen. It switches its collider, sprite and
 * highlights as the parent NewLifeTreasureSelector commands and sends text back to it; SetParent
 * must run before SendDisplayInfo.
 */
using UnityEngine;


public class NewLifeTreasureSelectorElement : MonoBehaviour
{
    public string treasure_name;
    public string treasure_id;
    public Collider2D collider_reference;
    public SpriteRenderer sr;
    

    public UI_Element selection_highlight;
    public UI_Element selected_hightlight;
    public UI_Element allowed_to_select_highlight;

    public bool available;

    public string where_to_find;
    public string basic_desc;

    private NewLifeTreasureSelector parent;

    void Awake()
    {
        collider_reference = GetComponent<Collider2D>();
        sr = GetComponent<SpriteRenderer>();
    }

    public void SetHighlight(bool active)
    {
        allowed_to_select_highlight.Activate(active);
    }

    public void SetCollider(bool active)
    {
        collider_reference.enabled = active;
    }

    /// <summary>
    /// Marking a slot unavailable hides the sprite, and disables the collider only when there is no
    /// where_to_find hint; marking it available changes only the flag.
    /// </summary>
    public void SetAvailableToSelect(bool active)
    {
        available = active;
        if (!available)
        {
            sr.enabled = false;
            if (where_to_find == "")
            {
                SetCollider(false);
            }
        }
    }

    public void SetSelected(bool active)
    {
        // The selected and allowed-to-select highlights are kept opposite.
        selected_hightlight.Activate(active);
        SetHighlight(!active);
    }

    public string DisplayInfo() {
        return where_to_find;
    }

    public void SetParent(NewLifeTreasureSelector parent)
    {
        this.parent = parent;
    }

    public void SendDisplayInfo()
    {
        // Available slots describe the treasure, and the others show where to find it.
        if (available)
        {
            parent.ShowMessage(basic_desc);
        }
        else
        {
            parent.ShowMessage(where_to_find);
        }
    }
}
