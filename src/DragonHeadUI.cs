/*
 * Opens and closes a group of child UI objects when this object is clicked, and fills a status
 * text for them. Every step is gated by the TUTORIAL player attribute. Its value filters clicks,
 * closing at step 6 loads an event and moves it to 7, and UpdateStatusText advances it as each
 * intro text is shown. Start hides the children and hooks their exit animations, OnMouseUpAsButton
 * toggles them, and UpdateStatusText builds the text for the TextParser on status_text. That text
 * is either a general summary or, given a stat name, that element's description and grade.
 */
using UnityEngine;

public class DragonHeadUI : MonoBehaviour
{
    public GameObject dragon_head_ui;
    public GameObject status_text;
    /// <summary>
    /// Tracks whether the children are currently shown; it flips at the end of each accepted click.
    /// </summary>
    bool active = false;

    // Start is called before the first frame update
    void Start()
    {
        active = false;
        foreach(Transform t in dragon_head_ui.transform) {
            t.gameObject.SetActive(false);
            // The delegate closes over this child, so each exit listener deactivates its own
            // object.
            GameObject GameObjectCache = t.gameObject;
            if(t.GetComponent<AnimationQueue>()) {
                    t.GetComponent<AnimationQueue>().on_exit.AddListener(
                    delegate {
                        GameObjectCache.SetActive(false);
                    }
                ); // this is an animation queue specific utility method that ensures the object is deactivated after the exit animation completes (otherwise, it disappears instantly)
            }
        }
    }

    void OnMouseUpAsButton() {
        // Clicks are accepted at tutorial step 0, 1, or 6 and above.
        if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") != 0 && PlayerAttributes.Instance.GetAttribute("TUTORIAL") != 1 && PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
            return;
        }
        // Clicks during any child's enter or exit animation are ignored, so a toggle never starts
        // mid-transition.
        foreach(Transform t in dragon_head_ui.transform) {
            if(t.GetComponent<AnimationQueue>() && t.GetComponent<AnimationQueue>().isMoving) {
                return;
            }
        }
        if(!active) {
            foreach(Transform t in dragon_head_ui.transform) {
                t.gameObject.SetActive(true);
                if(t.GetComponent<AnimationQueue>()) {
                    // Children are activated before ForceEnter so their enter animations can play.
                    t.GetComponent<AnimationQueue>().ForceEnter(0.5f);
                }
            }
            UpdateStatusText();
        } else {
            // Closing is refused while TUTORIAL is 1 through 5, which keeps the panel open during
            // those steps.
            if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") != 0 && PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
                return;
            } else if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") == 6) {
                // At step 6, closing the panel loads event p8a and moves the tutorial to step 7.
                EventChanger.Instance.LoadNewEvent("p8a", string.Empty);
                PlayerAttributes.Instance.SetAttribute("TUTORIAL", 7);
            }
            foreach(Transform t in dragon_head_ui.transform) {
                // Children with an AnimationQueue animate out and are hidden later by the exit
                // listener set in Start; others are hidden at once.
                if(t.GetComponent<AnimationQueue>()) {
                    t.GetComponent<AnimationQueue>().ForceExit(0.5f);
                } else {
                    t.gameObject.SetActive(false);
                }
            }
        }
        // The early returns above skip this line, so a rejected click leaves the state unchanged.
        active = !active;
    }

    /// <summary>
    /// An empty stat builds the general summary; a stat name such as FIRE builds that element's
    /// text instead.
    /// </summary>
    public void UpdateStatusText(string stat = "") {
        string displayText = "";

        if (stat == "") {
            if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") > 0) {
                displayText += "A moment of reflection will make your current feelings and thoughts clear. Here you can also see the depth of your relationship with the Four Elements, the basis of all power.";
                // Opening at step 1 shows the intro and moves the tutorial to step 2.
                if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 2) {
                    PlayerAttributes.Instance.SetAttribute("TUTORIAL", PlayerAttributes.Instance.GetAttribute("TUTORIAL") + 1);
                }
            } else {
                displayText += "You are feeling perfectly <color FF00FF>PebbleIsASphere</color>.";
                displayText += "\nYou are neither starving nor satiated. Never too full to eat a <color FF00FF>PebbleIsASphere</color> though!";
            }
        }

        // The poison notice is appended in both modes.
        if (PlayerAttributes.Instance.GetAttribute("POISONED") > 0) {
            displayText += "\n<color 44FF33>Your Body is suffering from the effects of a terrible poison. This will heal slowly on its own, given time, or much faster if you Rest.</color>";
        }
            
        if (stat != "") {
            string statName = stat.ToLower();
            // Lower-cases the name, then capitalizes the first letter, so "FIRE" becomes "Fire";
            // stat is non-empty here, so index 0 exists.
            string statNameFull = statName[0].ToString().ToUpper() + statName.Substring(1);
            
            // The attribute key is upper-cased, but the switch below matches stat as given, so
            // only upper-case names pick a color and description; other names stay white.
            float statValue = PlayerAttributes.Instance.GetAttribute(stat.ToUpper());
            string color = "FFFFFF";

            switch (stat) {
                case "FIRE":
                    color = "DD3333";
                    // Each element's text needs a minimum step and advances the counter by one
                    // while it is below 6. At step 2 only Fire qualifies (moving it to 3), then
                    // Water at 3, Air at 4 and Earth at 5 each move it on, ending at 6, where
                    // closing is allowed. An element whose threshold is already passed also
                    // advances it.
                    if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") > 1) {
                        displayText += "The Fire element governs your physical strength and ferocity as well as the power of your fiery breath.";
                        if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
                            PlayerAttributes.Instance.SetAttribute("TUTORIAL", PlayerAttributes.Instance.GetAttribute("TUTORIAL") + 1);
                        }
                    }
                    break;
                case "AIR":
                    color = "CCCCCC";
                    if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") > 3) {
                        displayText += "The Air element governs quickness and intellect. Agility of both body and mind belong to this sphere.";
                        if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
                            PlayerAttributes.Instance.SetAttribute("TUTORIAL", PlayerAttributes.Instance.GetAttribute("TUTORIAL") + 1);
                        }
                    }
                    break;
                case "EARTH":
                    color = "33DD33";
                    if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") > 4) {
                        displayText += "The Earth element governs patience, endurance, health and fortitude.";
                        if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
                            PlayerAttributes.Instance.SetAttribute("TUTORIAL", PlayerAttributes.Instance.GetAttribute("TUTORIAL") + 1);
                        }
                    }
                    break;
                case "WATER":
                    color = "3377DD";
                    if(PlayerAttributes.Instance.GetAttribute("TUTORIAL") > 2) {
                        displayText += "The Water element governs your perception, empathy and your ability to sense and channel the flowing subtle energies of the world.";
                        if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") < 6) {
                            PlayerAttributes.Instance.SetAttribute("TUTORIAL", PlayerAttributes.Instance.GetAttribute("TUTORIAL") + 1);
                        }
                    }
                    break;
            }

            // Grades appear only when the tutorial counter is 0. For example, statValue 37 floors
            // to 3 and shows "third"; anything at 100 or above clamps to "ultimate".
            if (PlayerAttributes.Instance.GetAttribute("TUTORIAL") == 0) {
                if (statValue < 10) {
                    displayText += "<color " + color + ">You have <bold>not yet achieved</bold> the first degree of enlightenment in the element of " + statNameFull + ".</color>";
                } else {
                    string[] romanNumerals = { "lowest", "first", "second", "third", "fourth", "fifth", "sixth", "seventh", "eighth", "nineth", "ultimate" };
                    displayText += "<color " + color + ">You have reached the <bold>" + romanNumerals[Mathf.Clamp(Mathf.FloorToInt(statValue / 10), 0, 10)] + "</bold> grade of enlightenment in " + statNameFull + ".</color>";
                }
            }
        }

        

        // Tags such as color and bold in displayText are left for TextParser to interpret.
        status_text.GetComponent<TextParser>().Parse(displayText);
    }
}
