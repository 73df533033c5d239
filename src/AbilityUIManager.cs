/*
 * Builds a fixed pool of list rows under this object and fills it with the abilities tied to one
 * stat. The first row is a header, and a "None yet." row appears when the list is empty. Clicking
 * an ability row hands that row to the MiddleManager and animates the parent menu's Sub1 tab.
 * SendToMiddleManager fills the MiddleManager with an ability's text and an activation callback.
 * Start must run before Enable, because PopulateList writes into the rows Start creates. Each fill
 * resizes the box collider and then refreshes the scroll.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using FMODUnity;

public class AbilityUIManager : MonoBehaviour
{
    #region Data
    public string stat;
    public TextMeshPro text;
    public MessageResizer mr;
    public GameObject container;
    public float colliderVerticalStart;

    public float center;
    public float verticalStart;
    public float verticalSeparation;

    public Vector2 boxSize;
    public GameObject listElement;
    /// <summary>
    /// Pool of rows created once in Start and reused by every PopulateList call; index 0 is always
    /// the header.
    /// </summary>
    private List<GameObject> elements;

    public MiddleManager steve;

    private List<Ability> playerAbilities;
    public string textColor;

    // Added to adjust the scroll
    public UI_MenuScroll scroll;

    public UI_Manager parent;
    #endregion

    private void Start()
    {
        elements = new List<GameObject>();
        parent = GetComponentInParent<UI_Manager>();

        int maxElements = 15;
        for (int i = 0; i < maxElements; i++)
        {
            int val = i;
            // Rows stack downward from verticalStart. Example: verticalStart 2 and
            // verticalSeparation 0.5 put row 3 at y 0.5.
            Vector3 newPos = new Vector3(center, verticalStart - verticalSeparation * val, 0f);
            GameObject listElementInstance = Instantiate<GameObject>(listElement, Vector3.zero, Quaternion.identity);
              listElementInstance.transform.SetParent(base.transform);
            listElementInstance.transform.localPosition = newPos;
            elements.Add(listElementInstance);

            // listElementInstance is declared inside the loop, so each listener captures its own
            // row.
            listElementInstance.GetComponent<UI_Button>().OnClick.AddListener(delegate
            {
                this.steve.Display(listElementInstance);
                parent.Animate(UI_Manager.MenuTab.Sub1, false);
            });

            // Rows stay hidden until PopulateList shows the ones it fills.
            listElementInstance.SetActive(false);
        }
    }

    public void Enable()
    {
        PopulateList();
    }

    public void SendToMiddleManager(string input)
    {
        Ability ability = AbilityManager.Instance.GetAbilityById(input);
        if (ability == null)
        {
            return;
        }
        this.steve.description = ability.description;
        this.steve.itemName = "<color " + textColor + "><bold><underline>" + ability.abilityName;
        // The activate button shows only when the ability is activatable and its costs can be paid
        // right now.
        this.steve.hasButton = (ability.isActivatable && AbilityManager.Instance.CanActivate(ability.abilityID));
        MiddleManager middleManager = this.steve;
        // The delegate captures this ability and calls UseAbility with its ID when the
        // MiddleManager activates it.
        middleManager.onActivate = new FocusFiller.ActivateFunction(delegate
        {
            AbilityManager.Instance.UseAbility(ability.abilityID);
        });
    }

    private void PopulateList()
    {
        if (AbilityManager.Instance == null)
        {
            return;
        }
        // Passing "RAW_" plus the stat lets RequiresStat match requirements written with or
        // without the prefix.
        List<Ability> availableAbilities = AbilityManager.Instance.GetActiveAbilities("RAW_" + this.stat);
        int i = 0;
        elements[0].SetActive(true);
        elements[0].GetComponent<UI_Object>().objectName = "none";
        // The header row loses its button so it cannot be clicked.
        Destroy(elements[0].GetComponent<UI_Button>());
        TextMeshPro headerText = elements[0].GetComponent<TextMeshPro>();
        headerText.text = "<color " + textColor + "><bold><underline><size 110>Abilities\n";
        headerText.ForceMeshUpdate();
        if (elements[0].GetComponent<TextParser>())
        {
            elements[0].GetComponent<TextParser>().Parse(headerText.text);
        }
        // The height is read after ForceMeshUpdate, so textBounds reflects the new header text.
        float height = headerText.textBounds.size.y;
        i++;
        foreach (Ability ability in availableAbilities)
        {
            // Abilities past the pool's last row are not listed.
            if (i == elements.Count)
            {
                break;
            }
            elements[i].SetActive(true);
            elements[i].GetComponent<UI_Object>().objectName = ability.abilityID;
            elements[i].GetComponent<UI_Button>().SetEnabled(true);
            TextMeshPro abilityText = elements[i].GetComponent<TextMeshPro>();
            abilityText.text = "<color " + textColor + ">" + ability.abilityName;
            if (elements[i].GetComponent<TextParser>())
            {
                elements[i].GetComponent<TextParser>().Parse(abilityText.text);
            }
            i++;
        }
        // i is still 1 only when no ability was listed, so row 1 becomes a disabled placeholder.
        if (i == 1)
        {
            elements[1].SetActive(true);
            elements[1].GetComponent<UI_Object>().objectName = "none";
            elements[1].GetComponent<UI_Button>().SetEnabled(false);
            TextMeshPro noneYetText = elements[1].GetComponent<TextMeshPro>();
            noneYetText.text = "<italic><size 85>None yet.";
            noneYetText.ForceMeshUpdate();
            if (elements[1].GetComponent<TextParser>())
            {
                elements[1].GetComponent<TextParser>().Parse(noneYetText.text);
            }
            i++;
        }
        // Every remaining pool row is hidden and reset, so a shorter list leaves no stale entries
        // behind.
        while (i < elements.Count)
        {
            elements[i].SetActive(false);
            elements[i].GetComponent<UI_Object>().objectName = "Empty Gameobject";
            TextMeshPro emptyRowText = elements[i].GetComponent<TextMeshPro>();
            emptyRowText.text = "Empty";
            i++;
        }
        BoxCollider listCollider = GetComponent<BoxCollider>();
        // Example: 3 abilities, verticalSeparation 0.5 and a header height of 0.6 give (3 + 1) ×
        // 0.5 + 0.6 = 2.6.
        listCollider.size = new Vector2(listCollider.size.x, (availableAbilities.Count + 1) * verticalSeparation + height);
        // Centering at colliderVerticalStart minus half the height keeps the collider's top edge
        // at colliderVerticalStart, so it grows downward.
        listCollider.center = new Vector2(listCollider.center.x, colliderVerticalStart - listCollider.size.y / 2f);
        // The scroll values are refreshed only after the collider has been resized.
        scroll.SetValues();

    }
}
