/*
 * Builds a scrolling list of buttons from an event parsed from XML, with one button for each
 * option that passes both its show and load checks. The buttons are stacked downward and each is
 * sized to its text, and clicking one loads that option's event. ShowNewLife skips the list
 * entirely when fewer than two options qualify, loading the single one if there is one. Otherwise
 * it applies the event's continue influences and activates the UI elements. Whether a save exists
 * decides if the confirmation prompts stay on the buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class NewLifeSelectScreen : MonoBehaviour
{
    // Use this for initialization

    public bool isEnabled = false;

    public string eventNameToPullFrom;
    private EventActor newLifeSelect;

    public GameObject elementPrefab, prompt;
    public List<GameObject> elements;

    public GameObject elementHolder;

    public UI_Element[] ui_elements;

    public float padding, elementWidth, elementHeight;

    public UI_MenuScroll scrollBar;

    void Start()
    {
        elements = new List<GameObject>();
        newLifeSelect = EventXMLParser.ParseFromFile(eventNameToPullFrom);
        prompt.GetComponent<TextMeshPro>().text = newLifeSelect.event_body;
        
        GlobalLoader loader = GetComponentInParent<GlobalLoader>();
        // Without a GlobalLoader parent, the screen assumes a save exists, which keeps the
        // confirmation on every option.
        bool hasSave = true;
        if (loader)
        {
            hasSave = loader.hasSave;
        }

        float y = 0;
        int numbOfLoadOptions = 0;
        
        foreach (EventOption opt in newLifeSelect.options)
        {
            if (opt.ShowOptionCheck() && opt.LoadEventCheck())
            {
                numbOfLoadOptions++;
                GameObject newObj = Instantiate<GameObject>(elementPrefab, Vector3.zero, Quaternion.identity);

                newObj.transform.parent = elementHolder.transform;
                
                newObj.transform.localPosition = new Vector3(0, y, 0);

                elements.Add(newObj);
                
                TextMeshPro[] allClosedTexts = newObj.GetComponentsInChildren<TextMeshPro>();

                UI_Button btn = newObj.GetComponentInChildren<UI_Button>();

                btn.OnClick.AddListener(() =>
                {
                    //start Start event
                    opt.LoadEvent();

                });
                
                BoxCollider2D bound = newObj.GetComponentInChildren<BoxCollider2D>();
                if (!hasSave)
                {
                    // With no save, the confirmation component is removed, so a click goes
                    // straight to the option's event.
                    Destroy(newObj.GetComponentInChildren<RequiresConfirmation>());
                }
                if (allClosedTexts.Length > 0)
                { 
                    // Iterate through all 
                    foreach (TextMeshPro text in allClosedTexts)
                    {
                        text.gameObject.GetComponent<TextParser>().ParseAngleBrackets(opt.option_text);
                        text.margin = new Vector4(0, padding, -elementWidth, -elementHeight + padding * 2);

                        // In this first pass, the text is laid out so that ForceMeshUpdate yields
                        // its real bounds. Because elementHeight is a field, each option starts
                        // from the height measured for the option before it.
                        text.transform.localPosition = new Vector3(0,  elementHeight/2 + padding, transform.position.z);
                        text.ForceMeshUpdate();
                    }

                    // The element's height becomes the first text's measured height plus padding.
                    // The collider is sized from that height, with its offset set so the box
                    // extends right and down from the element's origin.
                    float myNum = allClosedTexts[0].textBounds.size.y + padding;
                    elementHeight = myNum;

                    bound.size = new Vector2(elementWidth, elementHeight);
                    bound.offset = new Vector2(elementWidth / 2, -elementHeight / 2);


                    foreach (TextMeshPro text in allClosedTexts)
                    {
                        text.margin = new Vector4(0, padding, -elementWidth, -elementHeight);
                        text.transform.localPosition = new Vector3(0, 0, transform.position.z);
                    }
                }

                // Each element sits below the last by its height plus padding, so y never rises
                // above zero. For example, heights 1 and 2 with padding 0.5 end at y = -4.
                y -= elementHeight + padding;
            }
            
        }

        // When more than one option can load, the new game button no longer asks for confirmation.
        if (numbOfLoadOptions > 1 && loader)
        {
            Destroy(loader.newGameButton.GetComponent<RequiresConfirmation>());
        }
        
        y = Mathf.Abs(y);

        // The holder's collider spans the whole stacked list. For y = 4, it is 9 wide and 4 tall,
        // centred at (-4, -2).
        elementHolder.GetComponent<BoxCollider>().size = new Vector3(9, y, 1);
        elementHolder.GetComponent<BoxCollider>().center = new Vector2(-4,-y/2);

        scrollBar.SetValues();

        if (isEnabled)
        {
            ShowNewLife();
        }
        else
        {
            HideNewLife();
        }
    }

    public void ShowNewLife()
    {
        // If there's only one option, Skip these options, as they add nothing to the game
        int loadingOptions = 0;
        EventOption firstOption = null;
        foreach(EventOption opt in newLifeSelect.options)
        {
            if(opt.ShowOptionCheck() && opt.LoadEventCheck())
            {
                loadingOptions++;
                firstOption = opt;
            }
        }
        if(loadingOptions < 2)
        {
            if(firstOption != null)
            {
                firstOption.LoadEvent();
            }
            return;
        }
        //Apply all influences on the continue button
        foreach(EventOptionStatInfluence influence in newLifeSelect.stat_influence_on_continue)
        {
            // Influences that start at a later text break are not applied by this screen.
            if (influence.start_from_text_break_number == 0) {
                influence.ApplyInfluence();
            }
        }

        //And Display all
        foreach (UI_Element ele in ui_elements) {
            ele.Activate(true);
        }

        isEnabled = true;
    }

    public void HideNewLife()
    {
        foreach(UI_Element ele in ui_elements)
        {
            ele.Activate(false);
        }
        isEnabled = false;
    }
}
