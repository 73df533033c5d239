/*
 * Drives the player's side of the combat menu. It moves between a message log, an
 * element/treasure/retreat category screen, a scrolling list of actions, and an element-picker
 * screen, tracking which one is showing in the scene string. Each round, BeginRound turns the
 * player's status effects into blocked categories and tags, shows the log, and queues a continue
 * that opens the category screen. Buttons are greyed out by SetButtonEnabled, and their click
 * listeners are cleared and rebuilt on every screen switch. Clicking an enabled action either bids
 * it, performs it as a free action, or first opens the element picker. Update runs each frame to
 * keep the continue button and the description panel in step with the slidebar.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

using TMPro;


/// <summary>
/// The scene-switching methods each set the back button, the continue button, tooltips and the
/// elemental buttons themselves, so they can be called in any order without leftover state from the
/// previous screen.
/// </summary>
public class PlayerActionController : MonoBehaviour
{
    /// <summary>
    /// One of the element buttons set up in the inspector; the whole struct is copied in each
    /// foreach, but the fields are references, so changes reach the real components.
    /// </summary>
    [System.Serializable]
    public struct ElementalButton
    {
        /// <summary>
        /// Matched against category strings such as "FIRE" or "EARTH", and appended to
        /// "DISABLE_COMBAT_CATEGORY_" to form an attribute name.
        /// </summary>
        public string type;
        /// <summary>
        /// Sprites whose RGB is dimmed to 0.3 when the button is disabled.
        /// </summary>
        public List<GameObject> icons;
        public UI_Element uiElement;
        /// <summary>
        /// Enabled or disabled to allow clicks; its GameObject also carries the UI_Button whose
        /// OnClick listeners are replaced on each screen.
        /// </summary>
        public BoxCollider collider;
        /// <summary>
        /// Its percentage is reset to 0 only when the button was hidden; it is disabled on the
        /// category and picker screens and enabled on the action list.
        /// </summary>
        public ToggleTransformation transformation;
    }

    // Update by force the message display and the bid content. Use if you need to update the display right now.
    public bool forceUpdate;
    /// <summary>
    /// Set back to 0 only when BeginRound runs with firstRound true.
    /// </summary>
    public int lastMessages;
    /// <summary>
    /// SwitchToCategories picks one at random as the prompt, so the array needs at least one entry.
    /// </summary>
    public string[] introMessages;
    public CombatAnimationElement animationElement;
    public StatusEffectsManager statusEffects;
    public HealthManager hp;
    /// <summary>
    /// Maps a tag to a reason; a key starting with "NON_" instead blocks every tagged action
    /// lacking the rest of the key, as worked through in IsActionDisabledReason.
    /// </summary>
    public Dictionary<string, string> disallowedTags;
    /// <summary>
    /// Action ID to the text shown in place of the action name; recreated empty in Load and in
    /// every BeginRound.
    /// </summary>
    public Dictionary<string, string> disallowedActions;

    /// <summary>
    /// Rebuilt by each BeginRound and not created by Load, so the category and action-choice
    /// screens need a round to have begun; the entry "ALL" blocks every element on the category
    /// screen.
    /// </summary>
    public List<string> disallowedCategories;
    /// <summary>
    /// Action ID to a reason string, checked after disallowedActions; created empty by Load.
    /// </summary>
    public Dictionary<string, string> removedActions;
    /// <summary>
    /// Checked for "TREASURE", "RETREAT" and each element type when buttons are enabled.
    /// </summary>
    public List<string> removedCategories;

    /// <summary>
    /// Set by Load so Start only loads once.
    /// </summary>
    bool loaded = false;

    /// <summary>
    /// Holds action IDs in the same order the buttons were added to the slidebar, so
    /// slidebar.selectedButton indexes it directly.
    /// </summary>
    public List<string> actionsSelectedById;

    // The parent element for all UI elements.
    [SerializeField] public GameObject combatUI;

    [SerializeField] public UI_SlideBar actionSlidebar;
    [SerializeField] public GameObject backButton;
    [SerializeField] public GameObject retreatButton;
    [SerializeField] public GameObject treasureButton;

    [SerializeField] public GameObject continueButton;
    ElementalButton fireButton;
    ElementalButton waterButton;
    ElementalButton earthButton;
    ElementalButton airButton;

    /// <summary>
    /// Current screen: "log", "categories", "actions", "elementalChoice" or "actionChoice"; the
    /// back button chooses its target from this, and the automatic continue only appears in "log".
    /// </summary>
    string scene = "log";
    /// <summary>
    /// SwitchToActions returns early when asked for this category again; every other screen clears
    /// it so the list can be reopened.
    /// </summary>
    string currentCategory = "";
    /// <summary>
    /// Set to the chosen element type when an element-picker button is clicked.
    /// </summary>
    public string lastQualifierID = "";
    /// <summary>
    /// When equal to "THOUGHTSPEED", every cost is doubled in the disabled check; cleared by
    /// backing out of the element picker.
    /// </summary>
    public string lastActionsQualifierID = "";
    /// <summary>
    /// Cleared each round and set when an action button is clicked; the back button uses it to
    /// reopen that action's category.
    /// </summary>
    string lastActionSelected = "";

    /// <summary>
    /// Elements iterated on every screen switch; all of them share the same enable, listener and
    /// visibility handling.
    /// </summary>
    [SerializeField] public List<ElementalButton> elementalButtons = new List<ElementalButton>();

    [SerializeField] public GameObject categoryTooltip;
    [SerializeField] public GameObject categoryPrompt;

    /// <summary>
    /// Source of panelFader and panelElement, which OnUILoad overwrites from its children.
    /// </summary>
    [SerializeField] public  GameObject tooltipPanel;
    [SerializeField] public TooltipFader panelFader;
    [SerializeField] public UI_Element panelElement;

    /// <summary>
    /// OnUILoad runs first so the UI is parented and the button listeners exist before any round
    /// starts.
    /// </summary>
    public void Start()
    {
        // Called when it's just the scene loaded.
        OnUILoad();
        if(!loaded)
        {
            Load();
        }
    }

    /// <summary>
    /// Fresh dictionaries are created here so IsActionDisabledReason can query them even before the
    /// first BeginRound.
    /// </summary>
    public void Load()
    {
        disallowedActions = new Dictionary<string, string>();
        disallowedTags = new Dictionary<string, string>();
        removedActions = new Dictionary<string, string>();

        // Both components are read from the shared player attributes object and are used
        // throughout the round.
        statusEffects = PlayerAttributes.Instance.GetComponent<StatusEffectsManager>();
        hp = PlayerAttributes.Instance.GetComponent<HealthManager>();

        loaded = true;
    }

    /// <summary>
    /// Spawns the player's combat sprite as a child of this object, falling back to a dragon form
    /// by story act when the named visual has no resource.
    /// </summary>
    public void LoadAnimationElement()
    {
        string visuals = PlayerAttributes.Instance.GetAttributeString("PLAYER_VISUALS");
        // Resources.Load returns null when no asset exists at the path, which triggers the
        // fallback below.
        Object animationElementResourceInstance = Resources.Load(ResourceCalls.Prey(visuals));
        if(animationElementResourceInstance == null)
        {
            // ACT below 2 gives the hatchling, 2 the child, 3 the adolescent; any higher act keeps
            // the original PLAYER_VISUALS string, which already failed to load.
            int act = (int)PlayerAttributes.Instance.GetAttribute("ACT");
            if(act < 2)
            {
                visuals = "dragonhatchling";
            }
            else if(act == 2)
            {
                visuals = "dragonchild";
            }
            else if(act == 3)
            {
                visuals = "dragonadolescent";
            }

            // The underwater suffix is only added on the fallback path, e.g. act 2 underwater
            // gives "dragonchild_underwater".
            if(ActionManager.Instance.hunting.type == StalkingPhaseEventGenerator.ProvinceType.UNDERWATER)
            {
                visuals += "_underwater";
            }

            animationElementResourceInstance = Resources.Load(ResourceCalls.Prey(visuals));
        }
        // The instance is parented to this transform so GetComponentInChildren below can find its
        // animation component.
        GameObject animationElementGameObject = GameObject.Instantiate((GameObject)animationElementResourceInstance, this.transform);
        
        // Prefabs tagged "Prey" are adjusted through PreyInformation and then untagged so they no
        // longer carry the Prey tag.
        if(animationElementGameObject.tag == "Prey")
        {
            PreyInformation animationElementInformation = animationElementGameObject.GetComponent<PreyInformation>();
            // Manual adjustments for animation element to be in the combat UI! We also don't want to display dialogue from the prey...
            animationElementInformation.initialScaleCache = new Vector3(-1,1,1);
            animationElementInformation.CombatResize();
            animationElementInformation.allowGemViewing = false;
            animationElementGameObject.tag = "Untagged";
        }
        else
        {
            // Just flip it and call it a day, lol! Works on small prefabs.
            animationElementGameObject.transform.localScale = Vector3.Scale(animationElementGameObject.transform.localScale, new Vector3(-1, 1, 1));
        }

        // GetComponentInChildren returns the first match in this object or its children, including
        // the instance just spawned.
        animationElement = GetComponentInChildren<CombatAnimationElement>();
        animationElement.StartCombat(false);
    }


    /// <summary>
    /// Recomputes every per-round restriction from status effects, then shows the log with a
    /// continue that leads to the category screen.
    /// </summary>
    public void BeginRound(bool firstRound = false, bool turnPassed = true)
    {
        // Cleared first so Update does not call this again on the next frame.
        forceUpdate = false;
        lastActionSelected = "";
        // Queues the health-state message before the log is shown.
        StatusText();
        // Only reset the message count if it is the first round of combat.
        if (firstRound)
        {
            lastMessages = 0;
        }

        // Identify the disabled actions from status conditions.
        disallowedActions = new Dictionary<string, string>();
        disallowedTags = new Dictionary<string, string>();
        disallowedCategories = new List<string>();

        if(statusEffects.HasEffect("HYPNOTIZED"))
        {
            // The argument names the one element left usable, e.g. "FIRE" leaves WATER, EARTH and
            // AIR blocked.
            string exclude_category = statusEffects.GetEffectArguments("HYPNOTIZED");

            disallowedCategories.Add("FIRE");
            disallowedCategories.Add("WATER");
            disallowedCategories.Add("EARTH");
            disallowedCategories.Add("AIR");

            // List.Remove drops only the first match and does nothing if the argument is not one
            // of the four, in which case all four stay blocked.
            disallowedCategories.Remove(exclude_category);
        }

        // Only FIRE stays open here, unless another effect blocks it too; duplicate entries are
        // harmless because the list is only queried with Contains.
        if(statusEffects.HasEffect("ENRAGED"))
        {
            disallowedCategories.Add("WATER");
            disallowedCategories.Add("EARTH");
            disallowedCategories.Add("AIR");
        }

        if(statusEffects.HasEffect("NEGATED"))
        {
            // Blocks the single category given as the effect's argument.
            disallowedCategories.Add(statusEffects.GetEffectArguments("NEGATED"));
        }

        if(statusEffects.HasEffect("STUNNED"))
        {
            // "ALL" greys out every element category.
            disallowedCategories.Add("ALL");
        }

        if(statusEffects.HasEffect("STRANGLED"))
        {

            // Dictionary.Add throws on a duplicate key; each key here is added at most once into a
            // freshly created dictionary.
            disallowedTags.Add("BREATH", "[Placeholder].");
            disallowedTags.Add("SONG", "[Placeholder]");
        }   

        if(statusEffects.HasEffect("UNDERWATER"))
        {
            disallowedTags.Add("FIRE", "[Placeholder]");
        }   

        if(statusEffects.HasEffect("BLINDED"))
        {
            // Clear the damage mod in case the sword strike was used.
            ActionManager.Instance.damageModPhysicalPlayer = 0;
        }

        if(statusEffects.HasEffect("BURNED_OUT"))
        {
            disallowedCategories.Add("FIRE");
        }


        // The log is shown first; the category screen only opens when the queued continue is used.
        SwitchToLog();
        // While DISABLE_COMBAT_UI is nonzero no continue is queued and the player stays on the
        // log.
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_COMBAT_UI") == 0)
        {
            MessageManager.Instance.AddContinue(() => {
                SwitchToCategories();
            });
        }
    }

    /// <summary>
    /// Runs each frame: honours forceUpdate, keeps a continue queued on the log, toggles combat
    /// text and syncs the description panel with the selected action.
    /// </summary>
    public void Update()
    {
        // Sometimes this updates message visibility to true, which causes the opener to appear after the UI.
        if(forceUpdate)
        {
            // Clears the current messages and restarts the round as a first round, which also
            // resets lastMessages.
            MessageManager.Instance.RemoveMessages(false);
            BeginRound(true);
        }

        UpdateCombatContinueButton();

        // Only the exact value 1 hides the texts; any other value shows them again each frame.
        if(PlayerAttributes.Instance.GetAttribute("REMOVE_COMBAT_TEXT") == 1)
        {
            categoryTooltip.SetActive(false);
            categoryPrompt.SetActive(false);
            actionSlidebar.textDisplay.gameObject.SetActive(false);
        }
        else
        {
            categoryTooltip.SetActive(true);
            categoryPrompt.SetActive(true);
            actionSlidebar.textDisplay.gameObject.SetActive(true);
        }

        // The panel fader follows the slidebar's text display, so the description shows only while
        // the action text does.
        if(actionSlidebar.textDisplay.isEnabled != panelFader.isEnabled)
        {
            panelFader.isEnabled = actionSlidebar.textDisplay.isEnabled;
        }

        if(panelFader.isEnabled)
        {
            // Null when no action list has been built yet, in which case the previous panel text
            // is left as it is.
            ActionManager.Action actionSelected = GetSelectedAction();
            if(actionSelected != null)
            {
                panelFader.SetText(actionSelected.description);
            }
        }
        else
        {
            panelFader.SetText("");
        }

        // The panel element is active exactly while the fader holds non-empty text.
        if(panelFader.text != "")
        {
            panelElement.isActive = true;
        }
        else
        {
            panelElement.isActive = false;
        }
    }


    /// <summary>
    /// Adds one health message by fraction of max health; e.g. with max 100, health 60 is below 75
    /// but at least 50, so the Battered message is queued.
    /// </summary>
    public void StatusText()
    {
        // 50 percent left for batterer
        // 25 percent left for injured
        // 1 percent left for crippled
        float currentHealth = PlayerAttributes.Instance.GetAttribute("HEALTH");
        // RAW_EARTH is used as the maximum health for the thresholds.
        float maxHealth = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");

        // At 75 percent or more nothing is added.
        if(currentHealth >= maxHealth * 0.75f)
        {

        }
        else if(currentHealth >= maxHealth * 0.50f)
        {
            MessageManager.Instance.AddMessage(new MessageManager.MessageType("<color ffff00>You are Battered... your wounds are now beginning to slow you down.</color>"));
        }
        else if(currentHealth >= maxHealth * 0.25f)
        {
            MessageManager.Instance.AddMessage(new MessageManager.MessageType("<color ff8800>Your Essence shouts crimson upon the ground... you are now truly Injured.</color>"));
        }
        else if(currentHealth > 0)
        {
            MessageManager.Instance.AddMessage(new MessageManager.MessageType("<color ff0000>Bright-burning pain sings through you with every heartbeat... you are Crippled, and near Destruction!</color>"));
        }
    }

    /// <summary>
    /// Builds the action list for a category: usable treasures for "TREASURE", otherwise the active
    /// abilities for that type.
    /// </summary>
    public List<ActionManager.Action> GetActionsByCategory(string type)
    {
        List<ActionManager.Action> actions = new List<ActionManager.Action>();

        if(type == "TREASURE")
        {
            List<TreasureManager.TreasureInformation> treasures = new List<TreasureManager.TreasureInformation>();
            treasures = TreasureManager.Instance.GetUsableTreasures();
            foreach (TreasureManager.TreasureInformation treasure in treasures)
            {
                // Treasures whose attribute ID is not a registered action are skipped.
                if(ActionManager.Instance.IsAction(treasure.attribute_id))
                {
                    bool goodToGo = true;
                    ActionManager.Action action = ActionManager.Instance.GetAction(treasure.attribute_id);
                    if(goodToGo)
                    {
                        actions.Add(action);
                    }
                }
            }
        }
        else
        {
            List<Ability> abilities = new List<Ability>();
            abilities = AbilityManager.Instance.GetActiveAbilities(type);
            foreach(Ability ability in abilities)
            {
                // Abilities without a matching registered action are skipped, so the returned list
                // can be shorter than the ability list.
                if(ActionManager.Instance.IsAction(ability.abilityID))
                {
                    bool goodToGo = true;
                    ActionManager.Action action = ActionManager.Instance.GetAction(ability.abilityID);
                    if(goodToGo)
                    {
                        actions.Add(action);
                    }
                }
            }
        }
        
        return actions;
    }

    /// <summary>
    /// Shows the four element buttons as a picker; clicking one records the element and runs the
    /// given callback.
    /// </summary>
    public void ElementalChoiceMenu(bool ignoreEarth, bool returnOption, UnityAction action)
    {
        MessageManager.Instance.HideMessages();
        AddTooltip(categoryPrompt.GetComponent<TooltipFader>(), "Which element will you choose?");
        // Cleared so the next SwitchToActions call is not skipped as a repeat.
        currentCategory = "";

        actionSlidebar.SetRunning(false);

        if(returnOption)
        {
            backButton.GetComponent<UI_Element>().Activate(true);
        }

        ExitContinueButton();

        scene = "elementalChoice";
        foreach(ElementalButton button in elementalButtons)
        {
            // The reveal animation is reset only for buttons that were hidden, so already visible
            // buttons do not restart.
            if(!button.uiElement.isActive)
            {
                button.transformation.percentage = 0f;
            }
            button.uiElement.Activate(true);
            button.transformation.isEnabled = false;
            button.collider.enabled = true;
            // Only EARTH is greyed, and only when ignoreEarth is true.
            SetButtonEnabled(!(ignoreEarth && button.type == "EARTH"), button.icons, button.collider.gameObject);

            UI_Button collider = button.collider.transform.GetComponent<UI_Button>();
            // Listeners are cleared first; otherwise each screen switch would stack another
            // callback on the same button.
            collider.OnClick.RemoveAllListeners();
            collider.OnClick.AddListener(() => {
                lastQualifierID = button.type;
                // The element is stored before the callback runs, so the callback can read
                // TEMP_COMBAT_ELEMENT.
                PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_ELEMENT", PlayerAttributes.RelaxString(button.type));
                action();
            });
        }
        backButton.GetComponent<UI_Element>().Activate(true);
    }

    /// <summary>
    /// Reuses the element buttons to pick a category of attacks for the given parent ability, with
    /// free actions blocked.
    /// </summary>
    public void ActionChoice(string abilityParent, bool returnOption, UnityAction action)
    {
        MessageManager.Instance.HideMessages();
        // The prompt names the parent ability, looked up by the ID passed in.
        AddTooltip(categoryPrompt.GetComponent<TooltipFader>(), "Which action will you use with " + AbilityManager.Instance.GetAbilityById(abilityParent).abilityName + "?");
        currentCategory = "";

        actionSlidebar.SetRunning(false);

        backButton.GetComponent<UI_Element>().Activate(true);

        ExitContinueButton();

        // Marking the scene as the picker makes SwitchToActions switch to "actionChoice" when a
        // category is clicked.
        scene = "elementalChoice";
        // The indexer adds or replaces the key, so repeated calls do not throw; this stays in
        // place until a new round or the back button resets the tags.
        disallowedTags["FREE"] = "You must select an attack.";
        foreach(ElementalButton button in elementalButtons)
        {
            if(!button.uiElement.isActive)
            {
                button.transformation.percentage = 0f;
            }
            button.uiElement.Activate(true);
            button.transformation.isEnabled = false;
            button.collider.enabled = true;
            bool goodToGO = true;
            // block out removed categoreis if attribute does exist.
            if(removedCategories.Contains(button.type) || disallowedCategories.Contains(button.type))
            {
                goodToGO = false;
            }

            // Categories with no registered actions are greyed out even when allowed.
            if(GetActionsByCategory(button.type).Count == 0)
            {
                goodToGO = false;
            }

            SetButtonEnabled(goodToGO, button.icons, button.collider.gameObject);

            UI_Button collider = button.collider.transform.GetComponent<UI_Button>();
            collider.OnClick.RemoveAllListeners();
            collider.OnClick.AddListener(() => SwitchToActions(button.type, "elementalChoice"));
        }
    }

    /// <summary>
    /// Destroying the behaviour also destroys the reparented combat UI, which would otherwise
    /// remain under the drawer base.
    /// </summary>
    public void OnDestroy()
    {
        OnUIUnload();
    }


    /// <summary>
    /// ContextMenu lets this be triggered from the inspector.
    /// </summary>
    [ContextMenu("SwitchToCategories")]
    public void SwitchToCategories()
    {
        MessageManager.Instance.HideMessages();

        // Random.Range with integers excludes the upper bound, so any index from 0 to Length - 1
        // may be chosen.
        AddTooltip(categoryPrompt.GetComponent<TooltipFader>(), introMessages[Random.Range(0, introMessages.Length)]);
        currentCategory = "";

        actionSlidebar.SetRunning(false);

        backButton.GetComponent<UI_Element>().Activate(true);

        ExitContinueButton();

        retreatButton.GetComponent<UI_Element>().Activate(true);
        treasureButton.GetComponent<UI_Element>().Activate(true);
        retreatButton.GetComponent<BoxCollider>().enabled = true;
        treasureButton.GetComponent<BoxCollider>().enabled = true;
        scene = "categories";

        // Treasure is blocked when removed, when disallowed, or when
        // DISABLE_COMBAT_CATEGORY_TREASURE is nonzero.
        bool state = !(removedCategories.Contains("TREASURE") || disallowedCategories.Contains("TREASURE") || PlayerAttributes.Instance.GetAttribute("DISABLE_COMBAT_CATEGORY_TREASURE") != 0);


        // Treasure is also greyed when no usable treasure maps to an action.
        if(GetActionsByCategory("TREASURE").Count == 0)
        {
            state = false;
        }
        // The treasure button is both the sprite to tint and the object holding the collider.
        SetButtonEnabled(state, new List<GameObject>() {treasureButton}, treasureButton);

        UI_Button collider = treasureButton.GetComponent<UI_Button>();
        collider.OnClick.RemoveAllListeners();
        collider.OnClick.AddListener(() => SwitchToActions("TREASURE", "categories"));

        // Retreat has no action-count check; only removal, disallowance or a nonzero
        // RETREAT_BLOCKED disable it.
        state = !removedCategories.Contains("RETREAT") && !disallowedCategories.Contains("RETREAT") && PlayerAttributes.Instance.GetAttribute("RETREAT_BLOCKED") == 0;
        SetButtonEnabled(state, new List<GameObject>() {retreatButton}, retreatButton);

        collider = retreatButton.GetComponent<UI_Button>();
        collider.OnClick.RemoveAllListeners();
        collider.OnClick.AddListener(() => {
            // Retreat is bid straight away and the log is shown, with no action list in between.
            ActionManager.Instance.BidAction("RETREAT", true);
            SwitchToLog();
        });

        foreach(ElementalButton button in elementalButtons)
        {
            if(!button.uiElement.isActive)
            {
                button.transformation.percentage = 0f;
            }
            button.uiElement.Activate(true);
            button.transformation.isEnabled = false;
            button.collider.enabled = true;
            // Check removed categories
            // Warning: Might break if you select a category with unusable actions, make sure category and actions are removed/not-present together.
            state = !(removedCategories.Contains(button.type) || disallowedCategories.Contains(button.type) || disallowedCategories.Contains("ALL"));

            if(GetActionsByCategory(button.type).Count == 0)
            {
                state = false;
            }
            // The attribute name is built from the type, e.g. "DISABLE_COMBAT_CATEGORY_FIRE"; any
            // nonzero value greys that element.
            if(PlayerAttributes.Instance.GetAttribute("DISABLE_COMBAT_CATEGORY_" + button.type) != 0)
            {
                state = false;
            }

            SetButtonEnabled(state, button.icons, button.collider.gameObject);

            UI_Button uiButton = button.collider.transform.GetComponent<UI_Button>();
            uiButton.OnClick.RemoveAllListeners();
            uiButton.OnClick.AddListener(() => SwitchToActions(button.type, "categories"));
        }
    }

    /// <summary>
    /// Toggles the click collider and dims each sprite; e.g. disabling a white sprite with alpha
    /// 0.8 gives (0.3, 0.3, 0.3, 0.8), and enabling restores (1, 1, 1, 0.8).
    /// </summary>
    public void SetButtonEnabled(bool state, List<GameObject> spritesGameObjects, GameObject colliderGameObject)
    {
        colliderGameObject.GetComponent<BoxCollider>().enabled = state;
        foreach(GameObject spriteGameObject in spritesGameObjects)
        {
            // The original alpha is read back and kept, so fades handled elsewhere are preserved.
            spriteGameObject.GetComponent<SpriteRenderer>().color = new Color(state ? 1f : 0.3f, state ? 1f : 0.3f, state ? 1f : 0.3f, spriteGameObject.GetComponent<SpriteRenderer>().color.a);
        }
    }

    [ContextMenu("SwitchToActions")]
    public void SwitchToActionsTest()
    {
        SwitchToActions("FIRE");
    }

    /// <summary>
    /// Opens the slidebar for one category, with one button per action, disabled ones labelled with
    /// their reason.
    /// </summary>
    public void SwitchToActions(string category, string previousScene = "categories", string startOnAction = "")
    {
        // Repeated requests for the showing category are ignored, leaving the current selection as
        // it is.
        if(category == currentCategory)
        {
            return;
        }

        // Any other previousScene value leaves scene unchanged.
        if(previousScene == "categories")
        {
            scene = "actions";
        }
        else if(previousScene == "elementalChoice")
        {
            scene = "actionChoice";
        }

        RemoveTooltip(categoryTooltip.GetComponent<TooltipFader>());
        RemoveTooltip(categoryPrompt.GetComponent<TooltipFader>());

        currentCategory = category;

        MessageManager.Instance.HideMessages();

        actionSlidebar.SetRunning(true);

        backButton.GetComponent<UI_Element>().Activate(true);


        // Retreat and treasure are hidden and made unclickable while the list shows.
        retreatButton.GetComponent<UI_Element>().Activate(false);
        treasureButton.GetComponent<UI_Element>().Activate(false);
        retreatButton.GetComponent<BoxCollider>().enabled = false;
        treasureButton.GetComponent<BoxCollider>().enabled = false;

        List<ActionManager.Action> actions = GetActionsByCategory(category);

        // Clears all buttons set on the actionSlidebar.
        actionSlidebar.RemoveAllButtons();

        // The same category background sprite is shared by every button in the list.
        Sprite recycleSprite = Resources.Load<Sprite>(ResourceCalls.CombatUIButtons(category));
        
        // Rebuilt in the same order as the buttons are added, keeping the index alignment
        // GetSelectedAction relies on.
        actionsSelectedById = new List<string>();
        foreach(ActionManager.Action action in actions)
        {
            actionsSelectedById.Add(action.actionID);

            // Generic method
            string reasonDisabled = IsActionDisabledReason(action);

            // We only disable actions if they ARE conclusively disabled... for now at least.
            string name = "";
            // A non-empty reason replaces the label, with any "[ACTION]" token swapped for the
            // action's name.
            if(reasonDisabled != "")
            {
                name = reasonDisabled.Replace("[ACTION]", action.actionName);
            }
            else
            {
                name = action.actionName;
            }

            // The arguments are the sprite layers, the label, the click callback, whether the
            // button is disabled, and the category's glow sprite.
            actionSlidebar.AddButton(new List<Sprite>() {recycleSprite, action.icon}, name, () => {
                // FREE actions are performed at once, after the element picker if they also carry
                // ELEMENTAL_CHOICE; other actions are bid, with the same picker option; without
                // INCLUDES_EARTH the picker greys Earth.
                if(action.tags.Contains("FREE"))
                {
                    if(action.tags.Contains("ELEMENTAL_CHOICE"))
                    {
                        ElementalChoiceMenu(!action.tags.Contains("INCLUDES_EARTH"), true, () => {
                            // Custom prompt
                            ActionManager.Instance.PerformFreeAction(action.actionID, true);
                        });
                    }
                    else
                    {
                        ActionManager.Instance.PerformFreeAction(action.actionID, true);
                    }
                }
                else if(action.tags.Contains("ELEMENTAL_CHOICE"))
                {
                    ElementalChoiceMenu(!action.tags.Contains("INCLUDES_EARTH"), true, () => {
                        ActionManager.Instance.BidAction(action.actionID);
                    });
                }
                else
                {
                    ActionManager.Instance.BidAction(action.actionID);
                }
                // Recorded after dispatch so the back button from the element picker can reopen
                // this action's category.
                lastActionSelected = action.actionID;
            }, reasonDisabled != "", Resources.Load<Sprite>(ResourceCalls.CombatUIButtons(category + "_GLOW")));
        }

        // Defaults to the first button; when an action was already chosen this round, the index of
        // startOnAction is used instead.
        int actionOnto = 0;
        if(lastActionSelected != "")
        {
            actionOnto = actions.FindIndex(o => {
                return o.actionID == startOnAction;
            });
        }
        // FindIndex returns -1 when startOnAction is not in the list, and then no button is
        // selected here.
        if(actionOnto != -1)
        {
            actionSlidebar.SelectButton(actionOnto, true);
        }

        // The continue button appears only when a selected, enabled action exists.
        EnterContinueButtonIfNotDisabled();
        
        // Element buttons stay visible on the list so another category can be opened directly.
        foreach(ElementalButton button in elementalButtons)
        {
            button.transformation.isEnabled = true;
            if(button.uiElement.isActive)
            {
                continue;
            }
            button.uiElement.Activate(true);
            button.collider.enabled = true;
        }
    }

    // Returns the first string found in the list, and "" if the list is empty (if all actions are possible.)
    public string IsActionDisabledReason(ActionManager.Action action)
    {
        // Checks run in a fixed order and return the first reason found: attribute override, tags,
        // disallowedActions, removedActions, then costs.
        string warning = "";
        // Only the exact value 1 on "DISABLE_ACTION_" plus the ID blocks the action.
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_ACTION_" + action.actionID) == 1)
        {
            warning = "Currently impossible.";
            return warning;
        }

        // Actions with no tags skip the whole tag check, so "NON_" keys never apply to them.
        if(disallowedTags != null && action.tags.Count > 0)
        {
            foreach(string key in disallowedTags.Keys)
            {
                // A "NON_" key blocks actions missing the rest of the key, e.g. "NON_BREATH"
                // blocks any tagged action without BREATH; the key "NON_" alone is treated as a
                // plain tag.
                if(key.Length > 4 && key.Substring(0, 4) == "NON_")
                {
                    if(!action.tags.Contains(key.Substring(4)))
                    {
                        warning = "Currently impossible.";
                        return warning;
                    }
                }
                else if(action.tags.Contains(key))
                {
                    warning = "Currently impossible.";
                    return warning;
                }
            }
        }

        // The stored reason is returned as is and may contain an "[ACTION]" token.
        if(disallowedActions.ContainsKey(action.actionID))
        {
            warning = disallowedActions[action.actionID];
            return warning;
        }

        if(removedActions.ContainsKey(action.actionID))
        {
            warning = removedActions[action.actionID];
            return warning;
        }

        // Every cost must be affordable; with THOUGHTSPEED a cost of 10 ENERGY with 15 ENERGY
        // fails because 15 < 20, giving the Energy message.
        foreach(ActionManager.Cost cost in action.costs)
        {
            if(lastActionsQualifierID == "THOUGHTSPEED")
            {
                if(PlayerAttributes.Instance.GetAttribute(cost.attribute) < cost.amount * 2)
                {
                    if(cost.attribute == "ENERGY")
                    {
                        warning = "You lack the Energy for this.";
                    }
                    else
                    {
                        warning = "Currently impossible.";
                    }
                    return warning;
                }
            }
            else
            {
                if(PlayerAttributes.Instance.GetAttribute(cost.attribute) < cost.amount)
                {
                    if(cost.attribute == "ENERGY")
                    {
                        warning = "You lack the Energy for this.";
                    }
                    else
                    {
                        warning = "Currently impossible.";
                    }
                    return warning;
                }
            }
        }
        // An empty string means the action is enabled.
        return warning;
    }

    

    /// <summary>
    /// Returns to the message log, hiding every combat button and disabling their colliders.
    /// </summary>
    [ContextMenu("SwitchToLog")]
    public void SwitchToLog()
    {
        RemoveTooltip(categoryTooltip.GetComponent<TooltipFader>());
        RemoveTooltip(categoryPrompt.GetComponent<TooltipFader>());
        // Messages hidden by the other screens are shown again here.
        MessageManager.Instance.ShowMessages();
        currentCategory = "";

        actionSlidebar.SetRunning(false);

        // The back button is hidden because the log has no previous screen.
        backButton.GetComponent<UI_Element>().Activate(false);

        ExitContinueButton();

        retreatButton.GetComponent<UI_Element>().Activate(false);
        treasureButton.GetComponent<UI_Element>().Activate(false);
        retreatButton.GetComponent<BoxCollider>().enabled = false;
        treasureButton.GetComponent<BoxCollider>().enabled = false;

        scene = "log";
        foreach(ElementalButton button in elementalButtons)
        {
            button.uiElement.Activate(false);
            button.collider.enabled = false;
        }
    }

    /// <summary>
    /// Returns a copy of the first button with that type, or null with a warning when none matches.
    /// </summary>
    ElementalButton? GetButtonByType(string type)
    {
        foreach(ElementalButton button in elementalButtons)
        {
            if(button.type == type)
            {
                return(button);
            }
        }
        Debug.LogWarning("Couldn't find " + type + " type of button.");
        return null;
    }

    /// <summary>
    /// The continue button acts like clicking the selected action, but only when no message
    /// continue is pending and that action is enabled.
    /// </summary>
    public void ContinueClicked()
    {
        if(!MessageManager.Instance.HasContinue() && !actionSlidebar.buttons[actionSlidebar.selectedButton].GetDisabled())
        {
            actionSlidebar.buttons[actionSlidebar.selectedButton].onClick.Invoke();
        }
    }

    /// <summary>
    /// Runs once from Start: finds the panel components, reparents the combat UI, hides the
    /// continue button and registers the persistent listeners.
    /// </summary>
    public void OnUILoad()
    {
        UI_Button continueButtonButton = continueButton.GetComponentInChildren<UI_Button>();
        panelElement = tooltipPanel.GetComponentInChildren<UI_Element>();
        panelFader =  tooltipPanel.GetComponentInChildren<TooltipFader>();

        // The combat UI is moved under the object tagged "DrawerBase" and placed at y 1.5, keeping
        // its own z.
        combatUI.transform.parent = GameObject.FindGameObjectWithTag("DrawerBase").transform;
        combatUI.transform.localPosition = new Vector3(0f, 1.5f, combatUI.transform.localPosition.z);

        // A zero duration hides the continue button at once.
        continueButton.GetComponent<AnimationQueue>().ForceExit(0f);
        continueButtonButton.OnClick.AddListener(() => {
            ContinueClicked();
        });

        // The back target depends on the current scene: actions go to categories; categories go to
        // the log with a fresh continue.
        backButton.GetComponent<UI_Button>().OnClick.AddListener(() => {
            if(scene == "actions")
            {
                SwitchToCategories();
            }
            else if(scene == "categories")
            {
                SwitchToLog();
                MessageManager.Instance.AddContinue(() => {
                    SwitchToCategories();
                });
            }
            else if(scene == "elementalChoice")
            {
                // Leaving the element picker drops the thoughtspeed qualifier and all tag blocks,
                // including "FREE", before reopening the categories.
                lastActionsQualifierID = "";
                disallowedTags = new Dictionary<string, string>();
                SwitchToCategories();
                if(ActionManager.Instance.IsAction(lastActionSelected))
                {
                    // The last action's stat name is used as its category, and that action is
                    // passed as startOnAction.
                    SwitchToActions(ActionManager.Instance.GetAction(lastActionSelected).GetStatName(), "categories", lastActionSelected);
                }
            }
            else if(scene == "actionChoice")
            {
                // The picker is rebuilt with the stored qualifier as the parent ability ID.
                ActionChoice(lastActionsQualifierID, true, null);
            }
        });

        // Every slidebar change shows or hides the continue button to match the new selection.
        actionSlidebar.onChange.AddListener(() => {
            EnterContinueButtonIfNotDisabled();
        });
    }

    public void OnUIUnload()
    {
        Destroy(combatUI);
    }

    public void EnterContinueButtonIfNotDisabled()
    {
        // No buttons or a disabled selection hides the continue button; otherwise it is shown.
        if(actionSlidebar.buttons.Count == 0 || actionSlidebar.buttons[actionSlidebar.selectedButton].GetDisabled())
        {
            ExitContinueButton();
        }
        else
        {
            EnterContinueButton();
        }
    }

    public void EnterContinueButton()
    {
        // If the button is already entered, the pending animations are cleared instead of entering
        // again.
        if(!continueButton.GetComponent<AnimationQueue>().isEntered)
        {
            continueButton.GetComponent<AnimationQueue>().ForceEnter(1f);
        }
        else
        {
            continueButton.GetComponent<AnimationQueue>().ClearMiddleOfQueue();
        }
        // Passing true finds the 2D collider even on an inactive child.
        continueButton.GetComponentInChildren<BoxCollider2D>(true).enabled = true;
    }

    public void ExitContinueButton()
    {
        if(continueButton.GetComponent<AnimationQueue>().isEntered)
        {
            continueButton.GetComponent<AnimationQueue>().ForceExit(1f);
        }
        else
        {
            continueButton.GetComponent<AnimationQueue>().ClearMiddleOfQueue();
        }
        continueButton.GetComponentInChildren<BoxCollider2D>(true).enabled = false;
    }

    /// <summary>
    /// Called every frame: while combat goes on, the log is showing and the UI is allowed, it
    /// queues one continue if none is pending, so continues never pile up.
    /// </summary>
    public void UpdateCombatContinueButton()
    {
        if(!ActionManager.Instance.combatOver && !MessageManager.Instance.HasContinue() && scene == "log" && PlayerAttributes.Instance.GetAttribute("DISABLE_COMBAT_UI") == 0)
        {
            MessageManager.Instance.AddContinue(() => {
                SwitchToCategories();
            });
        }
    }

    public void SetCategoryTooltip(string tooltip)
    {   
        // The tooltip is only shown on the category screen and only with non-empty text.
        if(scene != "categories" || tooltip == "")
        {
            categoryTooltip.GetComponent<TooltipFader>().SetEnabled(false);
        }
        else
        {
            categoryTooltip.GetComponent<TooltipFader>().EnableWithText(tooltip);
        }
    }

    public void AddTooltip(TooltipFader tooltip, string message)
    {
        tooltip.isEnabled = true;
        tooltip.text = message;
    }

    public void RemoveTooltip(TooltipFader tooltip)
    {
        tooltip.isEnabled = false;
    }

    /// <summary>
    /// Maps the slidebar selection back to its action through actionsSelectedById, or returns null
    /// when the list is empty.
    /// </summary>
    public ActionManager.Action GetSelectedAction()
    {
        if(actionsSelectedById.Count > 0)
        {
            return ActionManager.Instance.GetAction(actionsSelectedById[actionSlidebar.selectedButton]);
        }
        else
        {
            return null;
        }
    }
}
