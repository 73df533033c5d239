/*
 * Runs a turn-based elemental combat encounter between the player and one AI opponent. It holds
 * the action catalog and resolves every round. Start builds lookups from the actions and from the
 * inspector effect list, places the hunting background and both combatants, then opens the first
 * round through BeginRound. Each side picks a move through BidAction; once both bids are set,
 * Resolve compares elements to grant bonus ("free") actions, runs named effect handlers through
 * InvokeAction, applies damage through ResolveAction and DealDamage, starts the Animate coroutine
 * and finishes with CombatEnd, which ticks round effects and begins the next round. The bids, stat
 * snapshots and damage multipliers are fields shared by these methods, and effect handlers such as
 * Brace or DisableDamage change them partway through a resolution.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Most combat state outside this class is read and written as named PlayerAttributes entries, such
/// as HEALTH, ROUND and the DAMAGE family, rather than kept in fields here.
/// </summary>
public class ActionManager : MonoBehaviour
{
    /// <summary>
    /// Start assigns this only while it is still null, so the first ActionManager keeps the handle
    /// and any later one destroys its own component.
    /// </summary>
    public static ActionManager Instance;

    /// <summary>
    /// Resolve applies these to the per-round damage multipliers. When only the player wins the
    /// element clash, damageModPlayer becomes 1.3 and damageModEnemy 0.75; when both sides win,
    /// each becomes 1.3 × 0.75 = 0.975. loseMult is also reused as a gradient position in
    /// SetAuraColors and as the armor scale under WEAKEN_RESISTANCES.
    /// </summary>
    public const float winMult = 1.3f;
    public const float loseMult = 0.75f;

    /// <summary>
    /// Handler event that takes one string. Every caller of InvokeAction in this class passes
    /// "Player" or "Enemy", and the handlers below branch on that value.
    /// </summary>
    [Serializable]
    public class ActionEffect : UnityEvent<string>
    { }

    /// <summary>
    /// One combat move: its element, damage and status entries, costs, narrator texts, and for each
    /// of four trigger phases (pre, core, bonus, after) a string of effect names that InvokeAction
    /// looks up in actionMap.
    /// </summary>
    [Serializable]
    public class Action
    {
        /// <summary>
        /// None marks a move with no element. GetRelevantStat returns -1 for it, GetStatName
        /// returns an empty string, and GetColor maps it to "ffffff".
        /// </summary>
        public enum attributeType
        {
            Fire,
            Water,
            Air,
            Earth,
            None
        }
        public string actionID;
        public string actionName;
        public Sprite icon;

        public attributeType attackAttribute;

        /// <summary>
        /// Matched against other tag lists by CheckTags; Resolve also checks this list directly for
        /// "NON-PHYSICAL".
        /// </summary>
        public List<string> tags;

        /// <summary>
        /// Each entry is applied by ResolveAction through DealDamage. Whether it applies on a
        /// normal or a bonus resolution depends on its isBonus and nonBonus flags.
        /// </summary>
        public Damage[] damages;
        public Influencer[] influences;
        public Cost[] costs;

        //These properties affect narrator messages
        public bool ignorePunctuation;
        public string description;
        public bool replaceWithBonusText;
        public string[] playerflavorTexts;
        public string[] enemyflavorTexts;
        public string playerBonusText;
        public string enemyBonusText;

        /// <summary>
        /// For each phase, InvokeAction reads the matching ...EffectString field, splits it on ';'
        /// and invokes the actionMap handlers it names. An empty string means that phase does
        /// nothing.
        /// </summary>
        public ActionEffect preEffect;
        public string preEffectString;
        public ActionEffect coreEffect;
        public string coreEffectString;
        public ActionEffect bonusEffect;
        public string bonusEffectString;
        public ActionEffect afterEffect;
        public string afterEffectString;

        //Returns the relevant stat to use, not the base attack stat
        public float GetRelevantStat()
        {
            // Always reads the player's live attribute for this move's element, whoever uses the
            // move. Resolve compares this value against the enemy's Earth to decide the player's
            // free action.
            if (attackAttribute == attributeType.Fire)
                return PlayerAttributes.Instance.GetAttribute("FIRE");
            if (attackAttribute == attributeType.Water)
                return PlayerAttributes.Instance.GetAttribute("WATER");
            if (attackAttribute == attributeType.Air)
                return PlayerAttributes.Instance.GetAttribute("AIR");
            if (attackAttribute == attributeType.Earth)
                return PlayerAttributes.Instance.GetAttribute("EARTH");

            return -1;
        }

        //Gets the NAME of the stat (FIRE, WATER, AIR, EARTH)
        public string GetStatName()
        {
            // Returns the upper-case key that PlayerAttributes and StatSnapshot use for the
            // element. Intuition relies on the empty result for None to say nothing.
            if (attackAttribute == attributeType.Fire)
                return "FIRE";
            if (attackAttribute == attributeType.Water)
                return "WATER";
            if (attackAttribute == attributeType.Air)
                return "AIR";
            if (attackAttribute == attributeType.Earth)
                return "EARTH";

            return String.Empty;
        }

        /// <summary>
        /// Matching is case-insensitive because the input is upper-cased first, so "fire" and
        /// "Fire" both select Fire. Any other text, including an empty string, selects None.
        /// </summary>
        public void SetAttackAttribute(string attribute)
        {
            attribute = attribute.ToUpper();
            if (attribute == "FIRE")
                attackAttribute = attributeType.Fire;
            else if (attribute == "WATER")
                attackAttribute = attributeType.Water;
            else if (attribute == "AIR")
                attackAttribute = attributeType.Air;
            else if (attribute == "EARTH")
                attackAttribute = attributeType.Earth;
            else
                attackAttribute = attributeType.None;
        }

        /// <summary>
        /// Returns true as soon as any tag in the argument is also in this action's own tags. An
        /// empty argument list returns false.
        /// </summary>
        public bool CheckTags(List<string> tags)
        {
            foreach (string t in tags)
            {
                if (this.tags.Contains(t))
                    return true;
            }
            return false;
        }
    }
 
    /// <summary>
    /// One damage component of an action. DealDamage computes it from damageAttribute and
    /// multiplier, and targetsSelf reverses the side it hits relative to the user.
    /// </summary>
    [Serializable]
    public class Damage
    {
        public enum damageType
        {
            Physical,
            Fire,
            Mind,
            Magic
        }

        /// <summary>
        /// Either a stat key read from a snapshot, "ENEMY_&lt;stat&gt;" to read the stat of the
        /// side being hit, or an empty string to use multiplier as a flat amount.
        /// </summary>
        public string damageAttribute;
        public float multiplier;
        public damageType attackType;
        /// <summary>
        /// With ResolveAction's rules: neither flag applies on both normal and bonus resolutions;
        /// isBonus alone applies only on bonus; nonBonus alone applies only on normal; both flags
        /// set apply only on bonus.
        /// </summary>
        public bool isBonus;
        public bool nonBonus;
        public bool targetsSelf;

        public DamageCap damageCap;

        /// <summary>
        /// Unrecognised text falls back to Physical, so GetDamageType always returns one of the
        /// four keys that ResolveAction's per-type dictionaries hold.
        /// </summary>
        public void SetDamageType(string type)
        {
            type = type.ToUpper();
            if (type == "PHYSICAL")
                attackType = damageType.Physical;
            else if (type == "FIRE")
                attackType = damageType.Fire;
            else if (type == "MIND")
                attackType = damageType.Mind;
            else if (type == "MAGIC")
                attackType = damageType.Magic;
            else
                attackType = damageType.Physical;
        }

        /// <summary>
        /// The returned strings are the exact keys ResolveAction uses in damageByType and
        /// damageAppliedByType, so a new damage type would need a key added there as well.
        /// </summary>
        public string GetDamageType()
        {
            if (attackType == damageType.Physical)
                return "PHYSICAL";
            if (attackType == damageType.Fire)
                return "FIRE";
            if (attackType == damageType.Mind)
                return "MIND";
            if (attackType == damageType.Magic)
                return "MAGIC";

            return "PHYSICAL";
        }

    }

    /// <summary>
    /// Upper bound for one Damage: the named stat from the attacker's snapshot times multiplier. An
    /// empty damageAttribute turns the cap off in DealDamage.
    /// </summary>
    [Serializable]
    public class DamageCap
    {
        public string damageAttribute;
        public float multiplier;
    }

    /// <summary>
    /// Element values frozen at one moment, so that damage from a move uses the stats its user had
    /// when the move started rather than values changed mid-round.
    /// </summary>
    [Serializable]
    public class StatSnapshot
    {
        public float Fire;
        public float Water;
        public float Air;
        public float Earth;

        /// <summary>
        /// Only the four element keys come from the snapshot; the comparison is case-sensitive.
        /// </summary>
        public float GetAttribute(string attribute)
        {
            switch (attribute)
            {
                case "FIRE":
                    return Fire;
                case "WATER":
                    return Water;
                case "AIR":
                    return Air;
                case "EARTH":
                    return Earth;
                default:
                    // Any other key, such as HEALTH, is read live from the player's attributes,
                    // even when this snapshot belongs to the enemy.
                    return PlayerAttributes.Instance.GetAttribute(attribute);
            }
        }
    }

    /// <summary>
    /// A status effect applied by ApplyInfluencer for duration ROUND ticks. The isBonus, nonBonus
    /// and targetsSelf flags behave as they do on Damage.
    /// </summary>
    [Serializable]
    public class Influencer
    {
        /// <summary>
        /// A "SELF_" prefix reverses the target once more and is stripped before the effect is
        /// added; see ApplyInfluencer.
        /// </summary>
        public string influenceID;
        public int duration;
        public bool isBonus;
        public bool nonBonus;
        public bool targetsSelf;

        /// <summary>
        /// Passed unchanged to StatusEffectsManager.AddEffect as the effect's argument string.
        /// </summary>
        public string arguments;
    }

    //Represents the cost to use an ability, such as stamina or health
    [Serializable]
    public class Cost
    {
        /// <summary>
        /// Attribute key that ResolveAction and ApplyCost reduce by amount for player actions.
        /// </summary>
        public string attribute;
        public float amount;
    }

    //Inspector entry linking an effect name to its handler
    [Serializable]
    public struct actionMapEntry
    {
        /// <summary>
        /// Name that effect strings refer to. Start adds each entry to actionMap with
        /// Dictionary.Add, so two entries with the same name make Start throw.
        /// </summary>
        public string actionID;
        public ActionEffect effect;
    }

    /// <summary>
    /// Start replaces any inspector value with CombatActionHolder.Instance.actions. Positions in
    /// this array are the values stored in actionDict, playerBid and targetBid.
    /// </summary>
    public ActionManager.Action[] actions;
    public GameObject gemAnimatior;
    public GameObject particleFire;
    public GameObject particleWater;
    public GameObject particleAir;
    public Gradient damageStatusColor;

    [Tooltip("Add an 'FMOD Studio Event Emitter' script to this gameobject, and drag that here")]
    public StudioEventEmitter emitter;

    /// <summary>
    /// Resolve's loop runs pass 1 and then pass 0, and a side acts in the pass equal to its
    /// priority. At the default 0 both act in pass 0, player first; after one GivePriority a side
    /// acts in pass 1, before the other.
    /// </summary>
    private int playerPriority;
    private int enemyPriority;
    /// <summary>
    /// Maps actionID to an index into actions. It is built in Start, so lookups before Start throw,
    /// and duplicate IDs make Start throw.
    /// </summary>
    public Dictionary<string, int> actionDict;

    public PlayerActionController pc;
    public AICombatController ai;

    /// <summary>
    /// Latest snapshots of each side. DealDamage reads them for ENEMY_ attributes and the ARMOR
    /// test, and the retreat methods compare their Air values. They are null until Resolve or
    /// PerformFreeAction first sets them.
    /// </summary>
    private StatSnapshot playerStats;
    private StatSnapshot aiStats;

    /// <summary>
    /// Set in BeginRound from selfInfo.article, which is 1 for "the"/"The" and anything else for
    /// none. Messages prefix the prey name with them.
    /// </summary>
    public string lowerArticle = String.Empty;
    public string capitalArticle = String.Empty;
    
    /// <summary>
    /// Indexes into actions for the move each side has picked; -1 means no pick yet. BidAction
    /// calls Resolve once both are set, and CombatEnd puts both back to -1.
    /// </summary>
    public int playerBid = -1;
    public int targetBid = -1;

    /// <summary>
    /// Tell text for the enemy's picked move, filled by BidAction only when the enemy has the TELLS
    /// ability.
    /// </summary>
    public string tell = String.Empty;
    /// <summary>
    /// Paired with damageAmounts: the first i with damage &lt;= damageAmounts[i] picks
    /// textDescriptors[i]. With amounts {5, 15, 30}, 12 damage picks index 1; 40 damage matches
    /// none and falls back to index 0. Index 0 is read unconditionally, so at least one descriptor
    /// must exist.
    /// </summary>
    public string[] textDescriptors = new string[0];
    public int[] damageAmounts = new int[0];

    /// <summary>
    /// Extra multipliers for physical damage only. The Physical...Player value scales what the
    /// player deals and the Physical...Enemy value what the enemy deals. Brace halves them, and
    /// only CombatEnd resets them to 1, so they persist through a whole Resolve.
    /// </summary>
    public float damageModPhysicalPlayer;
    public float damageModPhysicalEnemy;

    /// <summary>
    /// Multiplies every damage the player receives in DealDamage, on top of damageModEnemy and
    /// before rounding up.
    /// </summary>
    public float enemyDamageMod = 0.7f;

    /// <summary>
    /// Overall per-resolution multipliers for damage dealt by the player and by the enemy. Resolve
    /// and PerformFreeAction reset both to 1; the element rules and handlers such as DisableDamage
    /// then change them.
    /// </summary>
    public float damageModPlayer;
    public float damageModEnemy;

    /// <summary>
    /// Set by the death methods, by the round limit in CombatEnd and by a successful retreat.
    /// Resolve and PerformFreeAction check it to stop resolving once set.
    /// </summary>
    public bool combatOver;

    /// <summary>
    /// Inspector list turned into actionMap in Start; each entry links an effect name to its
    /// handler event.
    /// </summary>
    public List<actionMapEntry> actionMapList;

    public Sprite treasureIcon;
    public float treasureIconScale;

    /// <summary>
    /// Effect name to handler. InvokeAction ignores names it does not contain.
    /// </summary>
    public Dictionary<string, ActionEffect> actionMap = new Dictionary<string, ActionEffect>();

    // Use this for initialization
    void Start ()
    {
        // The index is static, so BeginRound later advances it from wherever the previous
        // encounter left it. With an empty openingTexts array, Range(0, 0) returns 0.
        openingTextRandomizer = UnityEngine.Random.Range(0, openingTexts.Length);
        actions = CombatActionHolder.Instance.actions;
        // Both lookups are built before the singleton check, so even a duplicate manager fills
        // them before it removes its own component.
        foreach (actionMapEntry entry in actionMapList)
        {
            actionMap.Add(entry.actionID, entry.effect);
        }
        endedCombat = false;
        actionDict = new Dictionary<string, int>();
        for (int i = 0; i < actions.Length; i++)
        {
            actionDict.Add(actions[i].actionID, i);
        }

        if (Instance != null)
            Destroy(this);
        else
            Instance = this;

        //Obtain images
        GameObject huntingBackground = GameObject.FindGameObjectWithTag("HuntingGround");

        // When the scene has no object tagged HuntingGround, the background prefab named by
        // HUNTING_GROUND is loaded, falling back to a fixed default prefab when that load returns
        // null.
        if (huntingBackground == null)
        {
            UnityEngine.Object backgroundPrefab = Resources.Load(ResourceCalls.HuntingBackground(PlayerAttributes.Instance.GetAttributeString("HUNTING_GROUND")));

            if (backgroundPrefab == null)
                backgroundPrefab = Resources.Load(ResourceCalls.HuntingBackground("HeartboneValleyBkg"));

            huntingBackground = Instantiate(backgroundPrefab) as GameObject;
        }

        // Parenting ties the background's lifetime to this object, because Unity destroys children
        // along with their parent.
        huntingBackground.transform.parent = gameObject.transform;

        hunting = huntingBackground.GetComponent<HuntingBackground>();
        // Night stays on if the prefab already has it set; the HUNTING_NIGHT attribute can only
        // switch it on.
        hunting.isNight = PlayerAttributes.Instance.GetAttribute("HUNTING_NIGHT") == 1 || hunting.isNight;

        // The enemy's idle and attack positions come from the background, so the background must
        // be resolved before the loads below.
        ai.groundPos = hunting.enemyIdleLocation;
        ai.atkOffset = hunting.enemyCombatLocation;

        pc.LoadAnimationElement();

        // ROUND restarts at 0 for the round-limit checks. DEATH_LOCK is set to 1 here and back to
        // 0 in OnDestroy.
        PlayerAttributes.Instance.SetAttribute("ROUND", 0);
        PlayerAttributes.Instance.SetAttribute("DEATH_LOCK", 1);
        ai.Load();
        pc.Load();
        SetAuraColors(false);
        // ForceResize reads ai.selfInfo and hunting, which are set up by the lines above.
        ForceResize();

        //Make the player take the same starting locations
        List<CombatAnimationElement> elements = new List<CombatAnimationElement>();
        // Every animation element under the player controller gets the background's player
        // positions, including nested children.
        elements.AddRange(pc.GetComponentsInChildren<CombatAnimationElement>());
        foreach (CombatAnimationElement element in elements)
        {
            element.attackObject.transform.position = hunting.playerCombatLocation;
            element.idleObject.transform.position = hunting.playerIdleLocation;
        }

        // The knowledge lookup key is the enemy object's name, lower-cased first and then stripped
        // of "(clone)", so an instantiated "Wolf(Clone)" becomes "wolf".
        PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_PREY_NAME", ai.selfInfo.prey_name);

        //Load information into the middle manager
        KnowledgeManager.Instance.GetComponent<MiddleManager>().DisplayByID(ai.selfInfo.gameObject.name.ToLower().Replace("(clone)", String.Empty));

        AddStatusMessages();

        // Opening messages and the first bids come from BeginRound(true); it runs after the status
        // messages so those appear first.
        BeginRound(true);
        animationCoroutine = null;
    }

    /// <summary>
    /// Generic opening lines; BeginRound picks one by openingTextRandomizer unless a custom start
    /// event is set.
    /// </summary>
    public string[] openingTexts;
    public static int openingTextRandomizer;

    /// <summary>
    /// actionID must be a key of actionDict, because GetAction indexes the dictionary directly.
    /// Each ';'-separated name in the phase's string is invoked with arg in order, so a name listed
    /// twice runs twice. An unknown triggerType produces no names.
    /// </summary>
    public void InvokeAction(string actionID, string triggerType, string arg)
    {
        Action action = GetAction(actionID);
        if (action == null)
            return;

        string[] actions;

        switch (triggerType)
        {
            case "pre":
                actions = action.preEffectString.Split(';');
                break;
            case "core":
                actions = action.coreEffectString.Split(';'); 
                break;
            case "bonus":
                actions = action.bonusEffectString.Split(';');
                break;
            case "after":
                actions = action.afterEffectString.Split(';');
                break;
            default:
                actions = new string[0];
                break;
        }

        // Splitting an empty string yields one empty element, so this check is what makes an empty
        // effect string a no-op.
        if (actions.Length == 0 || (actions.Length == 1 && actions[0] == string.Empty))
            return;

        foreach (string a in actions)
        {
            if (actionMap.ContainsKey(a))
                actionMap[a].Invoke(arg);
        }
    }

    /// <summary>
    /// The size is the prey's size plus 1 with STAND. With SUMMON_CREATOR and a loadable summon,
    /// the summon's size (plus 1 if it has STAND) replaces it. The larger of that and the player's
    /// SIZE picks the combat image: a size-2 prey with STAND against player SIZE 4 gives
    /// CombatImage(4).
    /// </summary>
    [ContextMenu("ForceResize")]
    public void ForceResize()
    {
        int size = ai.selfInfo.size;

        if (ai.HasAbility("STAND"))
            size++;

        if (ai.HasAbility("SUMMON_CREATOR"))
        {
            UnityEngine.Object summonObj = Resources.Load(ResourceCalls.Prey(ai.selfInfo.summonedCreatureName));
            if (summonObj != null)
            {
                PreyInformation summonPrey = ((GameObject)summonObj).GetComponent<PreyInformation>();
                if (summonPrey != null)
                {
                    size = summonPrey.size;

                    if (summonPrey.HasAbility("STAND"))
                        size++;
                }
            }
        }

        // Casting SIZE to int drops any fraction before the comparison.
        hunting.CombatImage(Mathf.Max(size, (int)PlayerAttributes.Instance.GetAttribute("SIZE")));

        // Both sides take the scale the background computed for the chosen image size, and at
        // night both take its actor tint.
        ai.animationElement.SetScale(hunting.objectScales);
        if (hunting.isNight)
            ai.animationElement.SetColor(hunting.bkgActorColor);
        ai.selfInfo.SetHuntingBackground(hunting);

        pc.animationElement.SetScale(hunting.objectScales);
        if (hunting.isNight)
            pc.animationElement.SetColor(hunting.bkgActorColor);

        // Enemy visuals load last, after scale, tint and background have been applied to its
        // element.
        ai.LoadVisuals();
    }

    void Update()
    {
    }

    public HuntingBackground hunting;

    bool endedCombat;
    /// <summary>
    /// Running Animate coroutine, kept so that Resolve can stop it before starting the next one.
    /// </summary>
    Coroutine animationCoroutine;
    /// <summary>
    /// Physical damage to the player after ReducePhysicalDamage, summed over the whole fight.
    /// EnemyDeath converts it to disease points.
    /// </summary>
    public float damageDealtToPlayer = 0f;

    /// <summary>
    /// When DISABLE_COMBAT_TEXT is 1 the message is dropped entirely. Otherwise
    /// TextParser.ParseCurlyBraces rewrites message.text in place before it is queued.
    /// </summary>
    public void AddMessage(MessageManager.MessageType message)
    {
        if (PlayerAttributes.Instance.GetAttribute("DISABLE_COMBAT_TEXT") != 1)
        {
            //Curly brackets indicate strings that could have the article inserted
            TextParser.ParseCurlyBraces(ref message.text);

            MessageManager.Instance.AddMessage(message);
        }
    }

    /// <summary>
    /// An event name that EventHolder does not find is ignored.
    /// </summary>
    public void LoadEventIntoCombat(string eventName)
    {
        EventActor combatStartEvent = EventHolder.Instance.GetEventByName(eventName);
        if (combatStartEvent != null)
            EventChanger.Instance.LoadEventIntoUI(combatStartEvent, load_image: false);
    }

    /// <summary>
    /// Check with this before GetAction or BidAction; both index actionDict directly and throw on
    /// unknown IDs.
    /// </summary>
    public bool IsAction(string actionID)
    {
        return actionDict.ContainsKey(actionID);
    }

    public Action GetAction(string actionID)
    {
        return actions[actionDict[actionID]];
    }

    /// <summary>
    /// Runs at the start of every round. It refreshes the article attributes that message text
    /// draws on, adds the opening text and FULLNEGATE effects on the first round only, then starts
    /// the AI's round before the player's.
    /// </summary>
    public void BeginRound(bool first = false)
    {
        if (ai.selfInfo.article == 1)
        {
            lowerArticle = "the ";
            capitalArticle = "The ";
        }
        else
        {
            lowerArticle = String.Empty;
            capitalArticle = String.Empty;
        }

        // These TEMP attributes let curly-brace message text insert the article; they are
        // rewritten each round.
        PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_ARTICLE", lowerArticle);
        PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_ARTICLE_CAPITAL", capitalArticle);

        if (first)
        {
            //If the encounter has a custom start, run it.
            if (PlayerAttributes.Instance.GetAttributeString("COMBAT_START_EVENT") != String.Empty)
            {
                // A non-empty COMBAT_START_EVENT replaces the generic opening line and the retreat
                // notice entirely.
                LoadEventIntoCombat(PlayerAttributes.Instance.GetAttributeString("COMBAT_START_EVENT"));
            }
            //Otherwise use the generic start
            else
            {

                // With TEMP_GENERIC_COMBAT_START empty, the index moves forward by a random 0 to
                // Length-2 and wraps: with 4 texts, index 3 and offset 2 give (3 + 2) % 4 = 1. A
                // non-empty value always picks text 0. openingTexts must not be empty, or the
                // modulo divides by zero.
                if (PlayerAttributes.Instance.GetAttributeString("TEMP_GENERIC_COMBAT_START") == String.Empty)
                    openingTextRandomizer = (openingTextRandomizer + UnityEngine.Random.Range(0, openingTexts.Length-1)) % openingTexts.Length;
                else
                    openingTextRandomizer = 0;

                AddMessage(new MessageManager.MessageType(openingTexts[openingTextRandomizer]));

                // Only announced with the generic opening; RetreatFromCombat enforces the same
                // attribute.
                if (PlayerAttributes.Instance.GetAttribute("RETREAT_BLOCKED") == 1)
                {
                    AddMessage(new MessageManager.MessageType("You cannot retreat from this fight. Stand with pride and fight with honor."));
                }
            }

            //Voidsplasher ability
            if (ai.selfInfo.HasAbility("FULLNEGATE_WATER"))
                FullNegate("WATER");
            if (ai.selfInfo.HasAbility("FULLNEGATE_FIRE"))
                FullNegate("FIRE");
            if (ai.selfInfo.HasAbility("FULLNEGATE_AIR"))
                FullNegate("AIR");
            if (ai.selfInfo.HasAbility("FULLNEGATE_EARTH"))
                FullNegate("EARTH");
        }

        // The first-round flag goes to both controllers; the enemy starts its round before the
        // player.
        ai.BeginRound(first);
        pc.BeginRound(@first);

    }

    //Converts an attribute or element type to color enumeration
    public string GetColor(string color)
    {
        // Returns the color value placed into "<color ...>" tags and TEMP_COMBAT_TEXT_COLOR.
        // Elements map to color names and other keys map to bare hex strings without '#'; unknown
        // keys get "ffffff".
        switch (color)
        {
            case "FIRE":
                return "red";
            case "AIR":
                return "grey";
            case "EARTH":
                return "green";
            case "WATER":
                return "blue";
            case "RETREAT":
                return "d2ecf2";
            default:
                return "ffffff";
        }
    }


    /// <summary>
    /// Converts an attribute or element type to color enumeration
    /// </summary>
    /// <param name="attributeType"></param>
    /// <returns></returns>
    public string GetColor(Action.attributeType attributeType)
    {
        // Forwards each element to the string overload so the mapping is kept in one place; None
        // gets "ffffff".
        switch (attributeType)
        {
            case Action.attributeType.Fire:
                return GetColor("FIRE");
            case Action.attributeType.Air:
                return GetColor("AIR");
            case Action.attributeType.Earth:
                return GetColor("EARTH");
            case Action.attributeType.Water:
                return GetColor("WATER");
            default:
                return "ffffff";
        }
    }

    /// <summary>
    /// Replaces every "{COLOR " with an opening tag in the action's element color and every "}"
    /// with "&lt;/color&gt;". For a Fire action, "{COLOR Burn}" becomes "&lt;color
    /// red&gt;Burn&lt;/color&gt;". Other closing braces in the message are converted as well.
    /// </summary>
    public string SetMessageColorTag(Action action, string message)
    {
        // Message case: <color #COLORNAME>Message</color>
        string newMessage = message;

        newMessage = newMessage.Replace("{COLOR ", ("<color " + GetColor(action.attackAttribute) + ">"));

        newMessage = newMessage.Replace("}", "</color>");


        return newMessage;
    }

    /// <summary>
    /// Add messages to the UI describing the status of the player and enemy
    /// </summary>

    public void AddStatusMessages()
    {
        // The thresholds below are applied to the opponent's health against its earth value, both
        // read from ai.selfInfo.
        float playerHp = PlayerAttributes.Instance.GetAttribute("HEALTH");
        float playerMax = PlayerAttributes.Instance.GetAttribute("RAW_EARTH");

        playerHp = ai.selfInfo.health;
        playerMax = ai.selfInfo.earth;

        // Above 75% of earth there is no message. The bands are then above 50% Battered, above 25%
        // Injured and above 0 Crippled. With earth 40 and health 18: 18 > 20 fails and 18 > 10
        // holds, so the Injured line shows. CombatEnd calls this every round, so the line repeats
        // while health stays in a band.
        if (playerHp > playerMax*loseMult)
        {
        }
        else if (playerHp > playerMax * 0.5f)
        {
            AddMessage(new MessageManager.MessageType("Your opponent is <bold><color ffff00>Battered</color></bold>, and worse for wear - your attacks are having an effect."));
        }
        else if (playerHp > playerMax * 0.25f)
        {
            AddMessage(new MessageManager.MessageType("The Air grows richer with Fear and Despair - your enemy is now <bold><color ff8800>Injured</color></bold>."));
        }
        else if (playerHp > 0)
        {
            AddMessage(new MessageManager.MessageType("The redolent Essence of " + lowerArticle + ai.selfInfo.prey_name + " dances on your tongue... it is <bold><color ff0000>Crippled</color></bold>, and stands in the very shadow of Destruction."));
        }
    }

    /// <summary>
    /// Records one side's choice as an index into actions. An unknown actionID throws from the
    /// dictionary lookup. The second side to bid triggers Resolve.
    /// </summary>
    public void BidAction(string actionID, bool playerAction = true)
    {
        if (playerAction)
        {
            // The player's stance is shown at once, so the player's choice is visible as soon as
            // it is made.
            playerBid = actionDict[actionID];

            //Tells!
            pc.animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Immediate;
            pc.animationElement.TellStance(actions[playerBid]);
        }
        else
        {
            // The enemy's stance and tell are shown only when it has TELLS; otherwise its choice
            // stays hidden.
            targetBid = actionDict[actionID];

            if (targetBid == -1)
            {
                Debug.Log(actionID);
            }

            if (ai.HasAbility("TELLS"))
            {
                ai.animationElement.TellStance(actions[targetBid]);
                if (ai.tellsManager != null)
                {
                    // Tell lookup keys use stance names; the "base" stance is looked up as
                    // "earth".
                    if (ai.animationElement.intendedStance == "base")
                        tell = ai.tellsManager.GetTell(actionID, "earth");
                    else
                        tell = ai.tellsManager.GetTell(actionID, ai.animationElement.intendedStance);
                }
                else
                    tell = String.Empty;
            }
        }

        //Automatically resolve if both have decided
        if (playerBid != -1 && targetBid != -1)
        {
            // Bids stay set until CombatEnd; if Resolve stops early because combat ended, they are
            // not cleared here.
            Resolve();
        }
    }

    //Used for options that activate free actions, like Clutch Throttle
    public void PerformFreeAction(string actionName, bool isPlayerAction)
    {
        // A free action resolves outside the round's bidding. Resetting the multipliers to 1 means
        // no element bonus applies, and ResolveAction is called with isBonus false.
        damageModEnemy = 1;
        damageModPlayer = 1;

        // Unknown names are ignored, but only after the multipliers above have already been reset.
        if (!IsAction(actionName))
            return;

        int id = actionDict[actionName];

        // The option flags let events react to the move; the same flags are set for bid actions in
        // Resolve.
        EventChanger.Instance.ActivateOption("COMBAT_PLAYER_ACTION_ANY", true);
        EventChanger.Instance.ActivateOption("COMBAT_PLAYER_ACTION_" + actions[id].actionID, true);

        //Take snapshots
        playerStats = TakeSnapshotOfPlayer();
        aiStats = TakeSnapshotOfEnemy();

        // Snapshots are taken first so that ENEMY_ damage and the retreat handlers see current
        // stats when the pre hooks run.
        InvokeAction(actions[id].actionID, "pre", isPlayerAction ? "Player" : "Enemy");

        //Early exit for some uncommon actions
        if (actions[id].actionID == "BLINK" || actions[id].actionID == "THOUGHTSPEED")
            return;

        // For BLINK and THOUGHTSPEED only the pre phase runs here; a pre hook that ends combat
        // also stops the move before any text or damage.
        if (combatOver)
            return;

        // Flavor text is one random line with a period added; an action with no lines for this
        // side shows nothing.
        string mainMessage = String.Empty;
        if (isPlayerAction)
        {
            if (actions[id].playerflavorTexts.Length > 0)
            {
                mainMessage = actions[id].playerflavorTexts[UnityEngine.Random.Range(0, actions[id].playerflavorTexts.Length)];
                mainMessage += ".";
            }
        }
        else
        {
            if (actions[id].enemyflavorTexts.Length > 0)
            {
                mainMessage = actions[id].enemyflavorTexts[UnityEngine.Random.Range(0, actions[id].enemyflavorTexts.Length)];
                mainMessage += ".";
            }
        }

        if (mainMessage != String.Empty)
        {
            PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_TEXT_COLOR", GetColor(actions[id].attackAttribute));
            AddMessage(new MessageManager.MessageType(mainMessage));
        }

        // The acting side's own snapshot scales the move.
        ResolveAction(actions[id], isPlayerAction ? playerStats : aiStats, isPlayerAction, false);

        // PlayerDeath does not return, so the enemy check still runs; the endedCombat guard keeps
        // only the first death message.
        if (PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0)
        {

            PlayerDeath();
        }

        if (ai.IsDead())
        {
            EnemyDeath();
            return;
        }

        if (isPlayerAction)
        {
            InvokeAction(actions[id].actionID, "after", "Player");

            if (actions[id].actionID == "BLINK" || actions[id].actionID == "THOUGHTSPEED")
                return;

            // The player's turn restarts with turnPassed false, so this action does not count as
            // the player's move for the round.
            pc.BeginRound(false, turnPassed: false);
        }
        else
        {
            // An enemy free action ends by restarting the AI's round.
            InvokeAction(actions[id].actionID, "after", "Enemy");
            ai.BeginRound(false);
        }
    }

    //Resolve the round here
    public void Resolve(string playerAction = "", string AIAction = "")
    {
        // Resolves one round between the two bids: element bonuses, pre hooks, priority-ordered
        // damage, SLOW_BURN, the animation, and finally the after hooks and CombatEnd.
        damageModEnemy = 1;
        damageModPlayer = 1;

        int playerBid;
        int targetBid;

        // Passing action IDs overrides the stored bids and sets allowEnd false, which skips the
        // after hooks and CombatEnd; the BLINK branch relies on this to run one extra exchange and
        // then end the round itself.
        bool allowEnd = true;
        if (playerAction == string.Empty)
        {
            playerBid = this.playerBid;
        }
        else
        {
            // These locals shadow the bid fields for the rest of the method, so the PACKTACTICS
            // swap to BRACE below never changes the stored targetBid.
            playerBid = actionDict[playerAction];
            allowEnd = false;
        }
        if (AIAction == string.Empty)
        {
            targetBid = this.targetBid;
        }
        else
        {
            targetBid = actionDict[AIAction];
            allowEnd = false;
        }

        // Option flags let events react to which moves were used this round.
        EventChanger.Instance.ActivateOption("COMBAT_PLAYER_ACTION_ANY", true);
        EventChanger.Instance.ActivateOption("COMBAT_PLAYER_ACTION_" + actions[playerBid].actionID, true);
        EventChanger.Instance.ActivateOption("COMBAT_ENEMY_ACTION_" + actions[targetBid].actionID, true);

        // The AI receives the player's move as an index into actions, not as an ID.
        ai.lastPlayerAction = playerBid;

        //Blink turns this round into an exchange against a braced foe
        if (pc.lastActionsQualifierID == "BLINK")
        {
            // The qualifier is cleared before the nested call so that call does not take this
            // branch again. The player's move is resolved against BRACE instead of the enemy's
            // bid, and CombatEnd then finishes the round. BRACE must exist in actionDict.
            pc.lastActionsQualifierID = string.Empty;
            ai.seqeuenceIndex--;
            Resolve(actions[playerBid].actionID, "BRACE");
            CombatEnd();
            return;
        }

        bool enemyFreeAction = false;
        bool playerFreeAction = false;

        Action.attributeType playerAttribute = actions[playerBid].attackAttribute;
        Action.attributeType enemyAttribute = actions[targetBid].attackAttribute;

        // Each immunity comes from the defender's checker: playerImmune means the AI's hp is
        // immune to the player's move, and enemyImmune means the player's hp is immune to the
        // enemy's move.
        bool enemyImmune;
        bool playerImmune = ai.hp.CheckImmunities(actions[playerBid]);
        enemyImmune = pc.hp.CheckImmunities(actions[targetBid]);
        //Determine Elements
        if (actions[playerBid].attackAttribute == actions[targetBid].attackAttribute || actions[playerBid].attackAttribute == Action.attributeType.Earth || actions[targetBid].attackAttribute == Action.attributeType.Earth)
        {
            // When both elements match or either side used Earth, each non-Earth side wins a free
            // action only if its element stat exceeds the other side's Earth. A player Fire of 30
            // against enemy Earth 25 earns the bonus; an Earth move never earns one here.
            if (actions[playerBid].attackAttribute != Action.attributeType.Earth && actions[playerBid].GetRelevantStat() > ai.GetAttribute(Action.attributeType.Earth))
                playerFreeAction = true;
            else
                playerFreeAction = false;
            if (actions[targetBid].attackAttribute != Action.attributeType.Earth && ai.GetAttribute(actions[targetBid].attackAttribute) > PlayerAttributes.Instance.GetAttribute("EARTH"))
                enemyFreeAction = true;
            else
                enemyFreeAction = false;
        }
        else if (actions[playerBid].attackAttribute == Action.attributeType.Fire)
        {
            // Otherwise the elements form a cycle: Fire beats Air, Water beats Fire, Air beats
            // Water. The last branch covers every remaining player element, Air and None alike; an
            // enemy None against a player Fire or Water gives neither side a bonus.
            if (actions[targetBid].attackAttribute == Action.attributeType.Air)
            {
                playerFreeAction = true;
            }
            else if (actions[targetBid].attackAttribute == Action.attributeType.Water)
            {
                enemyFreeAction = true;
            }
        }
        else if (actions[playerBid].attackAttribute == Action.attributeType.Water)
        {
            if (actions[targetBid].attackAttribute == Action.attributeType.Air)
            {
                enemyFreeAction = true;
            }
            else if (actions[targetBid].attackAttribute == Action.attributeType.Fire)
            {
                playerFreeAction = true;
            }
        }
        else
        {
            if (actions[targetBid].attackAttribute == Action.attributeType.Water)
            {
                playerFreeAction = true;
            }
            else if (actions[targetBid].attackAttribute == Action.attributeType.Fire)
            {
                enemyFreeAction = true;
            }
        }

        
        //Special cases where a leap can destroy glimmerweed
        if (actions[playerBid].actionID == "FLOWING_STRIKE" && actions[targetBid].tags.Contains("NON-PHYSICAL"))
            playerFreeAction = false;
        else if (actions[targetBid].actionID == "FLOWING_STRIKE" && actions[playerBid].tags.Contains("NON-PHYSICAL"))
            enemyFreeAction = false;

        // These overrides run after the element rules and cancel a bonus the rules granted:
        // FLOWING_STRIKE against a NON-PHYSICAL move, and TS_DESTRUCTION against a side with
        // DARKSPINE_IMMUNITY.
        if (actions[playerBid].actionID == "TS_DESTRUCTION" && ai.statusEffects.HasEffect("DARKSPINE_IMMUNITY"))
            playerFreeAction = false;
        if (actions[targetBid].actionID == "TS_DESTRUCTION" && pc.statusEffects.HasEffect("DARKSPINE_IMMUNITY"))
            enemyFreeAction = false;

        //Special logic for Pack Tactics
        if (ai.HasAbility("PACKTACTICS"))
        {
            // With PACKTACTICS, when the player's element beats the enemy's in the cycle, the
            // enemy's move becomes BRACE. The player's bonus then depends on the stat test against
            // Earth, as in the Earth rule above.
            if ((playerAttribute == Action.attributeType.Fire && enemyAttribute == Action.attributeType.Air)
                || (playerAttribute == Action.attributeType.Air && enemyAttribute == Action.attributeType.Water)
                || (playerAttribute == Action.attributeType.Water && enemyAttribute == Action.attributeType.Fire))
            {
                if (actions[playerBid].GetRelevantStat() > ai.GetAttribute(Action.attributeType.Earth))
                {
                    playerFreeAction = true;
                }
                else
                {
                    playerFreeAction = false;
                }
                // The enemy's flavor text, hooks, damage and animation all use BRACE from here on;
                // the immunity checks above have already used the original move.
                targetBid = actionDict["BRACE"];
                enemyAttribute = Action.attributeType.Earth;
            }
        }

        // Bonus hooks run with snapshots that are current at this point.
        playerStats = TakeSnapshotOfPlayer();
        aiStats = TakeSnapshotOfEnemy();

        // Bonus hooks run before the multipliers change. THOUGHTSPEED runs the player's bonus hook
        // twice, but the multipliers are applied once.
        if (playerFreeAction)
        {
            InvokeAction(actions[playerBid].actionID, "bonus", "Player");

            if (pc.lastActionsQualifierID == "THOUGHTSPEED")
            {
                InvokeAction(actions[playerBid].actionID, "bonus", "Player");
            }

            damageModPlayer *= winMult;
            damageModEnemy *= loseMult;
        }
        if (enemyFreeAction)
        {
            InvokeAction(actions[targetBid].actionID, "bonus", "Enemy");

            damageModEnemy *= winMult;
            damageModPlayer *= loseMult;
        }

        //The invoked actions may modify the damage modifiers
        //Rest point is one exception - it forces a pre-phase
        InvokeAction(actions[targetBid].actionID, "pre", "Enemy");

        // Enemy pre hooks run before the player's, and THOUGHTSPEED runs the player's pre hook an
        // extra time. Hooks such as Brace or DisableDamage change the multipliers after the
        // element bonuses, so a braced enemy winning the clash deals physical damage at 1.3 × 0.5.
        if (pc.lastActionsQualifierID == "THOUGHTSPEED")
        {
            InvokeAction(actions[playerBid].actionID, "pre", "Player");
        }

        InvokeAction(actions[playerBid].actionID, "pre", "Player");

        // A pre handler that sets combatOver, such as a successful retreat, ends the round before
        // any damage, animation or CombatEnd.
        if (combatOver)
            return;

        // The loop below runs pass 1 and then pass 0; each side acts in the pass equal to its
        // priority. Both passes take fresh snapshots, so a move made in pass 0 uses stats that
        // include changes from pass 1.
        StatSnapshot playerSnapshot = TakeSnapshotOfPlayer();
        StatSnapshot aiSnapshot = TakeSnapshotOfEnemy();

        //This loop resolves the offensive actions.
        //It copies the same code twice, I know.
        //It makes it easy to have 'priority actions' - for example, hypnosis ideally should resolve before anything else.
        for (int round = 1; round >= 0; round--)
        {
            pc.SwitchToLog();

            //Perform all actions

            //The snapshots refer to the attributes when the action started
            playerSnapshot = TakeSnapshotOfPlayer();
            playerStats = playerSnapshot;

            aiSnapshot = TakeSnapshotOfEnemy();
            aiStats = aiSnapshot;

            string mainMessage;

            float damage = 0f;
            Dictionary<Damage.damageType, float> damageByType = new Dictionary<Damage.damageType, float>();

            //Player move
            if (playerPriority == round)
            {
                // A random flavor line is chosen. A free action appends playerBonusText, after a
                // space or in place of the line when replaceWithBonusText is set; a normal move
                // adds a period unless ignorePunctuation is set.
                if (actions[playerBid].playerflavorTexts.Length > 0)
                {
                    mainMessage = actions[playerBid].playerflavorTexts[UnityEngine.Random.Range(0, actions[playerBid].playerflavorTexts.Length)];
                }
                else
                {
                    mainMessage = String.Empty;
                }



                if (playerFreeAction)
                {
                    //Replace means do not use a period
                    if (actions[playerBid].replaceWithBonusText)
                        mainMessage = string.Empty;
                    else
                        mainMessage += " ";
                    mainMessage += actions[playerBid].playerBonusText;
                }
                else if (!actions[playerBid].ignorePunctuation && mainMessage != String.Empty)
                {
                    mainMessage += ".";
                }

                // The BLINK exchange adds the BLINK action's player bonus text on a new line.
                if (pc.lastActionsQualifierID == "BLINK")
                {
                    mainMessage += "\n" + actions[actionDict["BLINK"]].playerBonusText;
                }

                // An immune defender still gets the flavor text and this note, but no damage,
                // influencers, costs or core hook are applied.
                if (playerImmune)
                {
                    mainMessage += " " + capitalArticle + ai.selfInfo.prey_name + " did not seem to be affected.";
                }

                if (mainMessage != String.Empty)
                {
                    PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_TEXT_COLOR", GetColor(actions[playerBid].attackAttribute));
                    AddMessage(new MessageManager.MessageType(mainMessage));
                }

                // Damage uses the snapshot from the start of this pass. Under THOUGHTSPEED the
                // whole move, costs included, resolves a second time with the same snapshot.
                if (!playerImmune)
                    ResolveAction(actions[playerBid], playerSnapshot, true, playerFreeAction);
                if (!playerImmune && pc.lastActionsQualifierID == "THOUGHTSPEED")
                {
                    ResolveAction(actions[playerBid], playerSnapshot, true, playerFreeAction);
                }

            }

            //Ai move
            if (enemyPriority == round)
            {
                // Enemy text works like the player's, except the bonus text is always appended
                // after a space and replaceWithBonusText is not consulted.
                if (actions[targetBid].enemyflavorTexts.Length > 0)
                    mainMessage = actions[targetBid].enemyflavorTexts[UnityEngine.Random.Range(0, actions[targetBid].enemyflavorTexts.Length)];
                else
                    mainMessage = String.Empty;

                if (enemyFreeAction)
                    mainMessage += " " + actions[targetBid].enemyBonusText;
                else if (!actions[targetBid].ignorePunctuation && mainMessage != String.Empty)
                    mainMessage += ".";

                if (enemyImmune)
                    mainMessage += " You were unaffected by your foe's attack.";

                if (mainMessage != String.Empty)
                {
                    PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_TEXT_COLOR", GetColor(actions[targetBid].attackAttribute));
                    AddMessage(new MessageManager.MessageType(mainMessage));
                }

                // continue jumps to the next pass, so when the player is immune to the enemy's
                // move the death checks and the combatOver break are skipped for this pass; the
                // checks after the loop still run.
                if (enemyImmune)
                    continue;

                ResolveAction(actions[targetBid], aiSnapshot, false, enemyFreeAction);
            }

            //Death checks
            if (PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0)
            {

                // Death is checked after each pass, so a kill in pass 1 stops the other side from
                // acting in pass 0.
                PlayerDeath();
            }

            if (ai.IsDead())
            {
                EnemyDeath();
            }

            //Leave the resolution loop if the combat is over
            if (combatOver)
                break;
        }
        
        // Fresh snapshots for the SLOW_BURN damage below.
        playerSnapshot = TakeSnapshotOfPlayer();
        aiSnapshot = TakeSnapshotOfEnemy();

        //This block is for damage-over-time attacks
        // not really generic, but fine for our purposes.
        if (ai.HasAbility("SLOW_BURN"))
        {
            // When the opponent has SLOW_BURN, the SLOW_BURN action's damages hit the opponent
            // (targetsPlayer false) scaled from the player's snapshot and damageModPlayer. The
            // result is reported as damage the player deals, and the player loses 1 ENERGY.
            float burnDamage = 0;

            Action burn = GetAction("SLOW_BURN");

            foreach (Damage d in burn.damages)
            {
                burnDamage += DealDamage(d, playerSnapshot, false);
            }

            string descriptorText = textDescriptors[0];
            for (int i = 0; i < damageAmounts.Length; i++)
            {
                if (burnDamage <= damageAmounts[i])
                {
                    descriptorText = textDescriptors[i];
                    break;
                }
            }

            AddMessage(new MessageManager.MessageType("You deal " + descriptorText + " damage to " + lowerArticle + ai.selfInfo.prey_name + "."));

            PlayerAttributes.Instance.SetAttribute("ENERGY", PlayerAttributes.Instance.GetAttribute("ENERGY") - 1);

            // SLOW_BURN must have at least one enemy flavor text, since a random index into it is
            // read.
            string enemyFlavorText = burn.enemyflavorTexts[UnityEngine.Random.Range(0, burn.enemyflavorTexts.Length)];
            PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_TEXT_COLOR", GetColor(actions[targetBid].attackAttribute));
            AddMessage(new MessageManager.MessageType(enemyFlavorText));
            
        }

        //Death checks again
        if (PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0)
        {

            PlayerDeath();
        }

        if (ai.IsDead())
        {
            EnemyDeath();
        }

        //Do the animation

        if (animationCoroutine != null)
            StopCoroutine(animationCoroutine);
        // Only one Animate runs at a time; the previous one is stopped first. It receives the
        // bonus flags and the possibly swapped enemy action.
        animationCoroutine = StartCoroutine(Animate(playerFreeAction, enemyFreeAction, actions[playerBid], actions[targetBid]));
   
        // After hooks run player first, then enemy, and CombatEnd closes the round, unless combat
        // ended or this was a forced exchange.
        if (!combatOver && allowEnd)
        {
            InvokeAction(actions[playerBid].actionID, "after", "Player");

            // THOUGHTSPEED runs the player's after hook twice and then stuns the player for 4
            // ROUND ticks.
            if (pc.lastActionsQualifierID == "THOUGHTSPEED")
            {
                InvokeAction(actions[playerBid].actionID, "after", "Player");
                pc.statusEffects.AddEffect("STUNNED", "ROUND", 4, String.Empty);
            }


            InvokeAction(actions[targetBid].actionID, "after", "Enemy");

            CombatEnd();
        }
    }

    /// <summary>
    /// Applies one action's damages and influencers, pays the player's costs, reports the summed
    /// damage and finally runs the core hook. isBonus selects which entries apply; see the flags on
    /// Damage.
    /// </summary>
    public void ResolveAction(Action action, StatSnapshot snapshot, bool isPlayerAction, bool isBonus, bool showMessages = true)
    {
        float damage = 0f;
        // Every damage type starts at 0 so the += below never misses a key; damageAppliedByType
        // marks the first entry of each type.
        Dictionary<string, float> damageByType = new Dictionary<string, float>();
        damageByType.Add("PHYSICAL",0);
        damageByType.Add("FIRE", 0);
        damageByType.Add("MIND", 0);
        damageByType.Add("MAGIC", 0);
        Dictionary<string, bool> damageAppliedByType = new Dictionary<string, bool>();
        damageAppliedByType.Add("PHYSICAL", false);
        damageAppliedByType.Add("FIRE", false);
        damageAppliedByType.Add("MIND", false);
        damageAppliedByType.Add("MAGIC", false);

        if (!isBonus)
        {
            foreach (Damage d in action.damages)
            {
                if (!d.isBonus)
                {
                    // The target is the player when targetsSelf equals isPlayerAction: a player
                    // move with targetsSelf false hits the enemy, and an enemy move with
                    // targetsSelf false hits the player. The message flag passed on is true only
                    // for the first entry of each type.
                    damageByType[d.GetDamageType()] += DealDamage(d, snapshot, (d.targetsSelf == isPlayerAction), (!damageAppliedByType[d.GetDamageType()] && showMessages));
                    damageAppliedByType[d.GetDamageType()] = true;
                }
            }
            foreach (Influencer i in action.influences)
            {
                if (!i.isBonus)
                {
                    ApplyInfluencer(i, (i.targetsSelf == isPlayerAction));
                }
            }
        }
        else
        {
            foreach (Damage d in action.damages)
            {
                //Try to find bonus damage/influences to specifically apply here.
                if (d.isBonus || !d.nonBonus)
                {
                    damageByType[d.GetDamageType()] += DealDamage(d, snapshot, (d.targetsSelf == isPlayerAction), (!damageAppliedByType[d.GetDamageType()] && showMessages));
                    damageAppliedByType[d.GetDamageType()] = true;
                }
            }
            foreach (Influencer i in action.influences)
            {
                if (i.isBonus || !i.nonBonus)
                {
                    ApplyInfluencer(i, (i.targetsSelf == isPlayerAction));
                }
            }
        }


        // Costs are paid only for player actions, once per resolution, so a THOUGHTSPEED double
        // resolve pays twice.
        if (isPlayerAction)
        {
            foreach (Cost c in action.costs)
            {
                PlayerAttributes.Instance.SetAttribute(c.attribute, PlayerAttributes.Instance.GetAttribute(c.attribute) - c.amount);
            }
        }

        //Add a descriptive damage message
        foreach (string d in damageByType.Keys)
        {
            // The total sums every entry, including damage to the user itself, and picks the
            // descriptor by the rule on textDescriptors.
            damage += damageByType[d];
        }

        string descriptorText = textDescriptors[0];
        for (int i = 0; i < damageAmounts.Length; i++)
        {
            if (damage <= damageAmounts[i])
            {
                descriptorText = textDescriptors[i];
                break;
            }
        }

        // No damage line appears for zero total, for instance when immunities or armor reduced
        // every hit to 0.
        if (showMessages && damage > 0)
        {
            if (isPlayerAction)
                AddMessage(new MessageManager.MessageType("You deal " + descriptorText + " damage to " + lowerArticle + ai.selfInfo.prey_name + "."));
            else
                AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + " deals " + descriptorText + " damage to you."));
        }

        // The core hook runs after the damage is applied, so its handlers see this move's results.
        InvokeAction(action.actionID, "core", (isPlayerAction ? "Player" : "Enemy"));
    }

    /// <summary>
    /// Closes a round: clears bids, physical multipliers and the qualifier, advances ROUND, ticks
    /// ROUND-based effects and checks for deaths and the round limit.
    /// </summary>
    public void CombatEnd()
    {
        playerBid = -1;
        targetBid = -1;
        damageModPhysicalEnemy = 1;
        damageModPhysicalPlayer = 1;
        pc.lastActionsQualifierID = string.Empty;

        //Update states
        PlayerAttributes.Instance.SetAttribute("ROUND", PlayerAttributes.Instance.GetAttribute("ROUND") + 1);
        // Player effects tick before the enemy's. HealthManager.ApplyDamage runs next, after
        // DealDamage has added this round's hits to the player's DAMAGE-family attributes, and the
        // HEALTH check follows it.
        PlayerAttributes.Instance.gameObject.GetComponent<StatusEffectsManager>().ApplyEffectsOnTick("ROUND");
        ai.statusEffects.ApplyEffectsOnTick("ROUND");

        //Lock the player condition
        PlayerAttributes.Instance.gameObject.GetComponent<HealthManager>().ApplyDamage();

        // Each end state returns here, so only a living fight reaches the round-limit check.
        if (PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0)
        {

            PlayerDeath();
            return;
        }

        if (ai.IsDead())
        {
            EnemyDeath();
            return;
        }

        // A non-zero COMBAT_ROUND_LIMIT ends combat once ROUND exceeds it: with limit 5 the sixth
        // CombatEnd raises ROUND to 6 and sets combatOver. A limit of 0 never ends combat this
        // way.
        if (PlayerAttributes.Instance.GetAttribute("ROUND") > PlayerAttributes.Instance.GetAttribute("COMBAT_ROUND_LIMIT") && PlayerAttributes.Instance.GetAttribute("COMBAT_ROUND_LIMIT") != 0)
        {
            combatOver = true;
        }
        else
        {

            AddStatusMessages();
            BeginRound();
        }
    }

    //IMPORTANT
    public void EnemyDeath()
    {
        // The guard ensures the end-of-combat message and the disease appear once, even though
        // death is checked several times in one round.
        if (endedCombat)
            return;
        // The flag is shared with PlayerDeath, so whichever death is detected first decides the
        // ending.
        endedCombat = true;

        if (ai.HasAbility("DISEASE_RIDDEN")
           && !AbilityManager.Instance.HasAbility("HYPERIMMUNE"))
        {
            // Disease is one point per ten damage taken, rounded down. For example, 25 damage
            // gives 2 points.
            int disease = (int)(damageDealtToPlayer / 10f);

            PlayerAttributes.Instance.SetAttribute("DISEASE", PlayerAttributes.Instance.GetAttribute("DISEASE") + disease);
        }

        // IsDead may hold while health is still above 0; that case shows the flight line instead
        // of the defeat line.
        if (ai.selfInfo.health <= 0)
        {
            AddMessage(new MessageManager.MessageType("Your foe lies defeated before you."));
        }
        else
        {
            AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + ", smelling its own Destruction upon the Air, decides to flee from your onslaught."));
        }
        combatOver = true;
    }

    /// <summary>
    /// Uses the same guard as EnemyDeath, so it does nothing when the enemy's death was already
    /// handled.
    /// </summary>
    public void PlayerDeath()
    {
        if (endedCombat)
            return;
        endedCombat = true;

        AddMessage(new MessageManager.MessageType("Through arduous battle, your body lies bloodied and broken. As you pass into darkness, you feel the pull of the Silence, calling you back to it."));
        combatOver = true;
    }

    /// <summary>
    /// Computes one Damage against one side, applies that side's immunities and modifiers, records
    /// or deals it, and returns the final amount for the descriptor total.
    /// </summary>
    public float DealDamage(Damage d, StatSnapshot s, bool targetsPlayer, bool showMessages = true)
    {
        // The first '_' segment selects the source: "ENEMY_FIRE" reads FIRE from the snapshot of
        // the side being hit. An empty attribute uses the multiplier as a flat amount, and
        // anything else reads snapshot s. With multiplier 0.5 and s.Fire 40, the base is 20.
        string damageString = d.damageAttribute.Split('_')[0];
        float damage = 0;
        if (damageString == "ENEMY") //Preys attack
        {
            string enemyPart = d.damageAttribute.Substring(d.damageAttribute.IndexOf("_") + 1);
            
            if (targetsPlayer)
                damage = playerStats.GetAttribute(enemyPart) * d.multiplier;
            else
                damage = aiStats.GetAttribute(enemyPart) * d.multiplier;
        }
        else if (d.damageAttribute == string.Empty)
            damage = d.multiplier;
        else //Otherwise, use the damage
            damage = s.GetAttribute(d.damageAttribute) * d.multiplier;

        // The cap also comes from snapshot s: a 20 damage hit capped by EARTH 30 × 0.5 becomes 15.
        // damageCap must not be null.
        if (d.damageCap.damageAttribute != string.Empty)
        {
            float cap = s.GetAttribute(d.damageCap.damageAttribute) * d.damageCap.multiplier;
            damage = Mathf.Min(damage, cap);
        }

        //Apply abilities like archetype 
        if (!targetsPlayer)
        {
            bool weakenResistance = AbilityManager.Instance.HasAbility("WEAKEN_RESISTANCES");
            // Damage to the AI takes damageModPlayer first; only physical damage then takes the
            // physical multiplier and is rounded up. For example, 20 × 1.3 = 26, and against a
            // bracing enemy 26 × 0.5 = 13.
            damage *= damageModPlayer;
            if (d.attackType == Damage.damageType.Physical)
            {
                damage *= damageModPhysicalPlayer;
                damage = Mathf.Ceil(damage);

                // SPIKES adds the full physical amount, before armor, to the player's DAMAGE; the
                // enemy is still hit as well.
                if (ai.HasAbility("SPIKES"))
                {
                    AddMessage(new MessageManager.MessageType("You reel back as you chomp into its spikes!"));
                    PlayerAttributes.Instance.SetAttribute("DAMAGE", PlayerAttributes.Instance.GetAttribute("DAMAGE") + damage);
                }

                if (ai.HasAbility("ARMOR"))
                {
                    // ARMOR compares the player's Fire snapshot with the enemy's Earth. When Fire
                    // is at least Earth, damage is halved, or scaled by 0.75 with
                    // WEAKEN_RESISTANCES; 13 becomes 6.5 and is rounded up to 7.
                    if (playerStats.Fire >= aiStats.Earth)
                    {
                        if (weakenResistance)
                            damage *= ActionManager.loseMult;
                        else
                            damage *= 0.5f;
                        damage = Mathf.Ceil(damage);
                        ai.DealDamage(damage, d.attackType, weakenResistance);
                        AddMessage(new MessageManager.MessageType("You feel the force of its armor pushing back against your attack!"));
                    }
                    else
                    {

                        // When Fire is below Earth, the hit does nothing, or half with
                        // WEAKEN_RESISTANCES; the zero hit is still passed to ai.DealDamage.
                        if (weakenResistance)
                            damage *= 0.5f;
                        else
                            damage = 0;
                        damage = Mathf.Ceil(damage);
                        ai.DealDamage(damage, d.attackType, weakenResistance);
                        AddMessage(new MessageManager.MessageType("You bounce off of its armor with a thud!"));
                    }
                }
                else
                {
                    ai.DealDamage(damage, d.attackType, weakenResistance);
                }
            }
            else if (d.attackType == Damage.damageType.Fire)
            {

                // Fire and Mind immunities zero the returned amount and skip ai.DealDamage;
                // non-physical damage is not rounded. Magic has no immunity check here.
                if (ai.HasAbility("IMMUNE_FIRE"))
                {
                    AddMessage(new MessageManager.MessageType("Your fire seems to have no effect!"));
                    damage = 0;
                }
                else
                {
                    ai.DealDamage(damage, d.attackType, weakenResistance);
                }
            }
            else if (d.attackType == Damage.damageType.Mind)
            {

                if (ai.HasAbility("IMMUNE_MIND"))
                {
                    AddMessage(new MessageManager.MessageType("Your foe seems unaffected by your mental attack!"));
                    damage = 0;
                }
                else
                {
                    ai.DealDamage(damage, d.attackType, weakenResistance);
                }
            }
            else
            {
                ai.DealDamage(damage, d.attackType, weakenResistance);
            }

            return damage;
        }
        //Damage to player
        else
        {

            // Damage to the player is scaled by damageModEnemy and enemyDamageMod, then rounded
            // up: 20 × 1.3 × 0.7 = 18.2 gives 19. Physical damage then takes the physical
            // multiplier and is rounded again, so a brace gives 9.5, rounded to 10.
            float fullAppliedDamage = damage * damageModEnemy * enemyDamageMod;
            fullAppliedDamage = Mathf.Ceil(fullAppliedDamage);
            switch (d.attackType)
            {
                case Damage.damageType.Physical:
                    fullAppliedDamage *= damageModPhysicalEnemy;
                    fullAppliedDamage = Mathf.Ceil(fullAppliedDamage);
                    // IGNORE_ARMOR sends physical damage to DAMAGE_FORCED instead of DAMAGE.
                    if (ai.selfInfo.HasAbility("IGNORE_ARMOR"))
                    {
                        PlayerAttributes.Instance.SetAttribute("DAMAGE_FORCED", PlayerAttributes.Instance.GetAttribute("DAMAGE_FORCED") + fullAppliedDamage);
                    }
                    else
                    {
                        PlayerAttributes.Instance.SetAttribute("DAMAGE", PlayerAttributes.Instance.GetAttribute("DAMAGE") + fullAppliedDamage);
                    }

                    //Check poison status
                    if (ai.selfInfo.HasActiveAbility("POISON") && fullAppliedDamage > 0
                        && !AbilityManager.Instance.HasAbility("HYPERIMMUNE")
                         && PlayerAttributes.Instance.GetAttribute("TREASURE_BEZOAR") == 1)
                    {
                        // Poison needs an active POISON ability, damage above 0, no HYPERIMMUNE,
                        // and TREASURE_BEZOAR equal to 1. It becomes severe when the player is not
                        // already severely poisoned and the prey's size exceeds the player's SIZE
                        // minus 1; for whole sizes, that means it is at least as large.
                        if (!PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().HasEffect("SEVERE_POISONED") && ai.selfInfo.size > PlayerAttributes.Instance.GetAttribute("SIZE") - 1)
                        {
                            AddMessage(new MessageManager.MessageType("Your precious Body screams out in painful alarm - something foreign and terrible has been injected into your Essence, and is now attacking you from the inside. The agony slowly spreads, crippling your ability to act and think."));

                            // Severe poison replaces the ordinary poison; both last 2 EFFECT_TICK
                            // ticks. A player already poisoned but not severely gets nothing new.
                            PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().RemoveEffect("POISONED");

                            PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().AddEffect("SEVERE_POISONED", "EFFECT_TICK",
                                2, String.Empty);
                        }
                        else if (!PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().HasEffect("POISONED"))
                        {
                            AddMessage(new MessageManager.MessageType("Some cold-burning substance has been injected into your Essence by your foe, and you are distracted by the pain, nausea and weakness which it brings."));

                            PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().HasEffect("SEVERE_POISONED");
                            PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().AddEffect("POISONED", "EFFECT_TICK",
                                2, String.Empty);
                        }
                        
                    }
                    if (fullAppliedDamage > 0)
                    {
                        // Only physical damage above 0 adds to the disease total, and it adds the
                        // amount ReducePhysicalDamage returns rather than fullAppliedDamage.
                        damageDealtToPlayer += pc.hp.ReducePhysicalDamage(fullAppliedDamage);
                    }


                    break;
                // Fire, Mind and Magic damage each accumulate in their own player attribute; Magic
                // goes to DAMAGE_ARCANE.
                case Damage.damageType.Fire:
                    PlayerAttributes.Instance.SetAttribute("DAMAGE_FIRE", PlayerAttributes.Instance.GetAttribute("DAMAGE_FIRE") + fullAppliedDamage);
                    break;
                case Damage.damageType.Mind:
                    PlayerAttributes.Instance.SetAttribute("DAMAGE_MIND", PlayerAttributes.Instance.GetAttribute("DAMAGE_MIND") + fullAppliedDamage);
                    break;
                case Damage.damageType.Magic:
                    PlayerAttributes.Instance.SetAttribute("DAMAGE_ARCANE", PlayerAttributes.Instance.GetAttribute("DAMAGE_ARCANE") + fullAppliedDamage);
                    break;
                default:
                    break;
            }

            // The returned amount is taken before ReducePhysicalDamage, so the damage text
            // reflects the hit before that reduction.
            return fullAppliedDamage;
        }
    }
    /// <summary>
    /// Adds a ROUND-ticked status effect to one side with the influencer's duration and arguments.
    /// </summary>
    public void ApplyInfluencer(Influencer i, bool targetsPlayer)
    {
        string id = i.influenceID;
        //Check to see if we are inverting the selected target
        if (i.influenceID.Split('_')[0] == "SELF")
        {
            // A "SELF_" prefix reverses the target and is stripped: "SELF_HASTE" with
            // targetsPlayer false adds HASTE to the player.
            targetsPlayer = !targetsPlayer;

            id = id.Substring(id.IndexOf('_') + 1);
        }

        //Add effect to target
        if (targetsPlayer)
        {
            PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().AddEffect(id, "ROUND", i.duration, i.arguments);
        }
        else
        {
            ai.statusEffects.AddEffect(id, "ROUND", i.duration, i.arguments);
        }
    }

    /// <summary>
    /// With onEnemy false, this subtracts c.amount from the named player attribute, the same update
    /// ResolveAction applies to each cost of a player action.
    /// </summary>
    public void ApplyCost(Cost c, bool onEnemy)
    {
        if (onEnemy)
        {

        }
        else
        {
            PlayerAttributes.Instance.SetAttribute(c.attribute, PlayerAttributes.Instance.GetAttribute(c.attribute) - c.amount);
        }
    }

    /// <summary>
    /// Reads the player's four live element attributes into a new snapshot.
    /// </summary>
    StatSnapshot TakeSnapshotOfPlayer()
    {
        return new StatSnapshot()
        {
            Air = PlayerAttributes.Instance.GetAttribute("AIR"),
            Earth = PlayerAttributes.Instance.GetAttribute("EARTH"),
            Fire = PlayerAttributes.Instance.GetAttribute("FIRE"),
            Water = PlayerAttributes.Instance.GetAttribute("WATER"),
        };
    }

    /// <summary>
    /// Reads the AI's four element values through ai.GetAttribute into a new snapshot.
    /// </summary>
    StatSnapshot TakeSnapshotOfEnemy()
    {
        return new StatSnapshot()
        {
            Air = ai.GetAttribute(Action.attributeType.Air),
            Water = ai.GetAttribute(Action.attributeType.Water),
            Earth = ai.GetAttribute(Action.attributeType.Earth),
            Fire = ai.GetAttribute(Action.attributeType.Fire)
        };
    }

    //Give priority resolution to an action
    public void GivePriority(string target)
    {
        // Each call adds 1, so one call moves a side from pass 0 to pass 1 in Resolve. The loop
        // has only passes 1 and 0, and a value of 2 matches neither.
        if (target == "Player")
        {
            playerPriority+=1;
        }
        else if (target == "Enemy")
        {
            enemyPriority+=1;
        }
    }

    //Remove all priority declarations (for binary code)
    public void RemovePriority(string target)
    {
        // Returns a side to priority 0, the second and shared pass.
        if (target == "Player")
        {
            playerPriority = 0;
        }
        else if (target == "Enemy")
        {
            enemyPriority = 0;
        }
    }

    /// <summary>
    /// Brace for the player halves the enemy's physical damage and raises the prey's mastery; brace
    /// for the enemy halves the player's physical damage. Repeated braces stack, 0.5 then 0.25,
    /// until CombatEnd resets them.
    /// </summary>
    public void Brace(string target)
    {
        if (target == "Player")
        {
            damageModPhysicalEnemy *= 0.5f;

            if (ai.selfInfo.mastery != null && ai.selfInfo.mastery != string.Empty)
            {
                // The stored value is cast to int before adding 1, so any fraction is dropped.
                PlayerAttributes.Instance.SetAttribute(ai.selfInfo.mastery.ToUpper() + "_MASTERY",
                    (int)PlayerAttributes.Instance.GetAttribute(ai.selfInfo.mastery.ToUpper().Replace(" ","_") + "_MASTERY") + 1);
            }
        }
        else
        {
            damageModPhysicalPlayer *= 0.5f;

            
        }
    }

    public void Hypnosis(string user)
    {
        //The hypnotized target repeats the player's last choice
        if (user == "Player")
        {
            // The AI becomes HYPNOTIZED for 2 ROUND ticks, and the player's last qualifier ID is
            // passed as the effect's argument.
            string lastAction = pc.lastQualifierID;
            ai.statusEffects.AddEffect("HYPNOTIZED", "ROUND", 2, lastAction);
        }
        else
        {
            Debug.LogWarning("Enemy used Hypnosis. In general, we should avoid this");
        }
    }

    public void TrueSongOfDominion(string user)
    {
        if (user == "Player")
        {
            // Used by the player, it only adds a resist message; used by the enemy, it does
            // nothing.
            AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + " resists your power!"));
        }
    }

    public void Negate(string user)
    {
        //Any action may apply negate
        string lastAction = pc.lastQualifierID;
        // Both sides get NEGATED for 3 ROUND ticks with the player's last qualifier ID. The AI
        // then picks a new action, and the user loses NEGATE.
        ai.statusEffects.AddEffect("NEGATED", "ROUND", 3, lastAction);
        pc.statusEffects.AddEffect("NEGATED", "ROUND", 3, lastAction);

        //Negate clears one's stance
        ai.ChooseAction();

        if (user == "Player")
        {
            pc.removedActions.Add("NEGATE", "This element is temporarily locked.");
        }
        else
        {
            ai.removedActions.Add("NEGATE");
        }
    }

    /// <summary>
    /// NEGATED for 10000 ROUND ticks on both sides, with the element as its argument; CombatEnd
    /// ticks once per round, so this lasts far beyond a normal fight.
    /// </summary>
    public void FullNegate(string element)
    {
        //Any action may apply negate
        ai.statusEffects.AddEffect("NEGATED", "ROUND", 10000, element);
        pc.statusEffects.AddEffect("NEGATED", "ROUND", 10000, element);
    }

    public void Intuition(string user)
    {
        if (user == "Player")
        {
            // Reads the stored enemy bid, so it is valid only while Resolve runs, before CombatEnd
            // resets targetBid to -1.
            string attribute = actions[targetBid].GetStatName();
            // A move with no element, such as a call for help, has none to foretell.
            if (attribute == string.Empty)
                return;
            // The article is "an" when the name after RelaxString starts with A or E in either
            // case, so a name starting with "E" reads "an E..." and one starting with "F" reads "a
            // F...".
            attribute = PlayerAttributes.RelaxString(attribute);

            //This logic is a little funny
            AddMessage(new MessageManager.MessageType("Your opponent will next use a" + ((attribute.Substring(0,1).IndexOfAny(new []{'a','A','e','E'})!=-1) ? "n " : " ") + attribute + " ability."));
        }
    }

    /// <summary>
    /// Restores full health: HEALTH is set to RAW_EARTH for the player, or health to raw_earth for
    /// the enemy, and the action is removed from the user's options.
    /// </summary>
    public void TrueSongOfHealing(string user)
    {
        if (user == "Player")
        {
            PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("RAW_EARTH"));
            pc.removedActions.Add("TS_HEALING", "Depleted.");
        }
        else
        {
            ai.selfInfo.health = ai.selfInfo.raw_earth;
            ai.removedActions.Add("TS_HEALING");
        }
    }

    /// <summary>
    /// Sets the qualifier that Resolve checks to run the player's bonus, pre, damage and after
    /// phases twice and then stun the player. The player must pick an attack next, and user is not
    /// read.
    /// </summary>
    public void ThoughtspeedSetup(string user)
    {
        pc.lastActionsQualifierID = "THOUGHTSPEED";

        pc.disallowedTags.Add("NON_ATTACK", "You must select an attack.");

        pc.ActionChoice("THOUGHTSPEED", true, null);
    }

    /// <summary>
    /// Sets the qualifier that the next Resolve turns into an exchange against BRACE, and requires
    /// the player's next choice to be an attack.
    /// </summary>
    public void BlinkSetup(string user)
    {
        pc.lastActionsQualifierID = "BLINK";

        pc.disallowedTags.Add("NON_ATTACK", "You must select an attack.");

        pc.ActionChoice("BLINK", true, null);
    }

    /// <summary>
    /// Runs as a pre hook. The retreating side's opponent gains priority so it acts first in
    /// Resolve, and the retreat succeeds on higher Air, on ALLOW_RETREAT, or for the player when
    /// the AI allows escape.
    /// </summary>
    public void PreRetreat(string target)
    {
        bool allowRetreat = PlayerAttributes.Instance.GetAttribute("ALLOW_RETREAT") == 1;
        float self=0f;
        float opponent=0f;

        //No combat challenges this time around
        if (PlayerAttributes.Instance.GetAttribute("RETREAT_BLOCKED") == 1)
            return;

        // Compares the last snapshots, which Resolve refreshes before the pre hooks. The priority
        // is raised before the success check, so it applies even when the retreat fails.
        if (target == "Player")
        {
            self = playerStats.Air;
            opponent = aiStats.Air;

            //Retreating forces the enemy to use NPR.
            enemyPriority += 1;
        }
        else if (target == "Enemy")
        {
            self = aiStats.Air;
            opponent = playerStats.Air;

            playerPriority += 1;
        }

        // The Air comparison is strict, so equal Air does not succeed without ALLOW_RETREAT.
        if (self > opponent || allowRetreat)
        {
            if (target == "Player")
            {
                AddMessage(new MessageManager.MessageType("You end the Dance and flee away."));
                PreyMasteryManager.Instance.CheckMasteryLevelChanged();
                
                // The /EndEvent message runs its callback when the message is reached: the player
                // goes to HUNT_RETREAT_LOCATION when one is set, otherwise to HUNT_FAIL_LOCATION.
                AddMessage(new MessageManager.MessageType("/EndEvent", 0f, null, true, delegate
                {
                    //The player got away
                    if (PlayerAttributes.Instance.GetAttributeString("HUNT_RETREAT_LOCATION") != string.Empty)
                        EventChanger.Instance.LoadNewEvent("{HUNT_RETREAT_LOCATION}", "fade");
                    else
                        EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", "fade");
                }));
                
                combatOver = true;
            }
            else
            {
                AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + ", smelling its own Destruction, flees. It is too swift to follow, and is soon gone."));
                PreyMasteryManager.Instance.CheckMasteryLevelChanged();

                AddMessage(new MessageManager.MessageType("/EndEvent", 0f, null, true, delegate
                {
                    EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", "fade");
                }));

                combatOver = true;
            }
        }
        else if (target == "Player" && ai.AllowEscape())
        {
            // An escape granted by the AI ends the fight like a successful retreat. An enemy that
            // fails here gets no message.
            AddMessage(new MessageManager.MessageType("You end the Dance and flee away."));
            PreyMasteryManager.Instance.CheckMasteryLevelChanged();

            //The player got away
            AddMessage(new MessageManager.MessageType("/EndEvent", 0f, null, true, delegate
            {
                if (PlayerAttributes.Instance.GetAttributeString("HUNT_RETREAT_LOCATION") != string.Empty)
                    EventChanger.Instance.LoadNewEvent("{HUNT_RETREAT_LOCATION}", "fade");
                else
                    EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", "fade");
            }));

            combatOver = true;
        }
    }

    /// <summary>
    /// A direct retreat. It announces a block, lets the retreating side escape within 15 Air of its
    /// opponent or with ALLOW_RETREAT, and otherwise announces that the fight continues.
    /// </summary>
    public void RetreatFromCombat(string target)
    {
        bool allowRetreat = PlayerAttributes.Instance.GetAttribute("ALLOW_RETREAT") == 1;
        float self = 0f;
        float opponent = 0f;

        if (PlayerAttributes.Instance.GetAttribute("RETREAT_BLOCKED") == 1)
        {
            AddMessage(new MessageManager.MessageType("You cannot flee from this fight"));
            return;
        }

        // Uses the last snapshots, so it must follow a Resolve or PerformFreeAction that set them.
        if (target == "Player")
        {
            self = playerStats.Air;
            opponent = aiStats.Air;
        }
        else if (target == "Enemy")
        {
            self = aiStats.Air;
            opponent = playerStats.Air;
        }

        //Note the -15 modifier: within fifteen points of the opponent's Air, the escape still succeeds.
        if (self > opponent - 15 || allowRetreat)
        {
            // With self Air 20 and opponent 30, 20 > 15 succeeds; with self 15 the strict
            // comparison 15 > 15 fails.
            if (target == "Player")
            {
                AddMessage(new MessageManager.MessageType("You escape the Dance, but your swift opponent strikes you once as you turn to flee."));
                PreyMasteryManager.Instance.CheckMasteryLevelChanged();
                AddMessage(new MessageManager.MessageType("/EndEvent", 0f, null, true, delegate
                {
                    //The player got away
                    if (PlayerAttributes.Instance.GetAttributeString("HUNT_RETREAT_LOCATION") != string.Empty)
                        EventChanger.Instance.LoadNewEvent("{HUNT_RETREAT_LOCATION}", "fade");
                    else
                        EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", "fade");
                }));

                combatOver = true;
            }
            else
            {
                AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + ", smelling its own Destruction, flees. It is too swift to follow, and is soon gone."));
                PreyMasteryManager.Instance.CheckMasteryLevelChanged();

                AddMessage(new MessageManager.MessageType("/EndEvent", 0f, null, true, delegate
                {
                    EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", "fade");
                }));

                combatOver = true;
            }
        }
        else
        {
            //Do a normal combat round
            if (target == "Player")
            {
                // A failed attempt only adds a message; it does not end the turn or change
                // priority.
                AddMessage(new MessageManager.MessageType("You attempt to flee, but your opponent is too quick - the Dance continues!"));
            }
            if (target == "Enemy")
            {
                AddMessage(new MessageManager.MessageType(capitalArticle + ai.selfInfo.prey_name + " attempts to flee, but is no match for your speed - the Dance continues!"));
            }
        }
    }

    /// <summary>
    /// Only the enemy summons. After the summon, each FULLNEGATE ability that ai.selfInfo has is
    /// applied again, as on the first round.
    /// </summary>
    public void SummonCreature(string user)
    {
        Debug.Log("Summoning help!");
        if (user == "Enemy")
        {
            ai.SummonCreature();

            if (ai.selfInfo.HasAbility("FULLNEGATE_WATER"))
                FullNegate("WATER");
            if (ai.selfInfo.HasAbility("FULLNEGATE_FIRE"))
                FullNegate("FIRE");
            if (ai.selfInfo.HasAbility("FULLNEGATE_AIR"))
                FullNegate("AIR");
            if (ai.selfInfo.HasAbility("FULLNEGATE_EARTH"))
                FullNegate("EARTH");
        }
        else
            Debug.LogWarning("I think the player just tried to summon its parent to help it. Dragons don't work that way, fam.");
    }

    /// <summary>
    /// Decides which element wins the visual clash from elements alone, ignoring stats. Matching
    /// elements or any Earth give None; otherwise Fire beats Air, Water beats Fire, Air beats
    /// Water, and Fire against Water gives Water. A player None gives None.
    /// </summary>
    public static Action.attributeType DetermineWinner(Action.attributeType playerAttribute, Action.attributeType enemyAttribute)
    {
        if (playerAttribute == enemyAttribute)
        {
            return Action.attributeType.None;
        }
        if (playerAttribute == Action.attributeType.Earth || enemyAttribute == Action.attributeType.Earth)
        {
            return Action.attributeType.None;
        }
        else if (playerAttribute == Action.attributeType.Fire)
        {
            if (enemyAttribute == Action.attributeType.Air)
                return playerAttribute;
            else
                return enemyAttribute;
        }
        else if (playerAttribute == Action.attributeType.Water)
        {
            if (enemyAttribute == Action.attributeType.Fire)
                return playerAttribute;
            else
                return enemyAttribute;
        }
        else if (playerAttribute == Action.attributeType.Air)
        {
            if (enemyAttribute == Action.attributeType.Water)
                return playerAttribute;
            else
                return enemyAttribute;
        }

        return Action.attributeType.None;
    }

    /// <summary>
    /// Plays the round's visuals over several frames: clears any dismissed prey, sets sound
    /// parameters, shows the gem clash, runs the attack animation, fires scene transitions at 90%
    /// of it, waits for the gem clip to finish and returns both actors to idle or death.
    /// </summary>
    public IEnumerator Animate(bool playerBonus, bool enemyBonus, Action playerAction, Action enemyAction)
    {
        Action.attributeType playerAttribute = playerAction.attackAttribute;
        Action.attributeType enemyAttribute = enemyAction.attackAttribute;

        // A gem animator left by a stopped previous run is destroyed before the new one is made.
        if (animator != null)
            Destroy(animator);

        animator = Instantiate(gemAnimatior);
        var playerGem = animator.transform.Find("PlayerGem").gameObject;
        var enemyGem = animator.transform.Find("EnemyGem").gameObject;

        // Captured at the start, so the later return-to-idle shows death only if the player was
        // already dead when the coroutine began.
        bool playerAlive = PlayerAttributes.Instance.GetAttribute("HEALTH") > 0;
        Action.attributeType winningAttribute = DetermineWinner(playerAttribute, enemyAttribute);

        // Each stance transition (BeforeAttack, ToAttack, ToIdle, AfterIdle) is read at its own
        // stage and cleared after use.
        bool doTransition = false;
        doTransition = ai.animationElement.nextStanceTransition == CombatAnimationElement.StanceTransition.BeforeAttack;

        //Dismiss a prey
        if (ai.dismissedPrey != null)
        {

            float dismissPercent = 0;
            CombatAnimationElement dismissedAnimator = ai.dismissedPrey.GetComponent<CombatAnimationElement>();
            // The progress advances by frame time and the loop ends once it passes 1, so the
            // dismissal lasts about one second; the final frame is then set at exactly 1 before
            // the prey is destroyed.
            while (dismissPercent <= 1)
            {
                ai.animationElement.AnimateIdle(dismissPercent, doTransition);
                dismissedAnimator.AnimateDead(dismissPercent);

                dismissPercent += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            ai.animationElement.AnimateIdle(1, doTransition);
            dismissedAnimator.AnimateDead(1);


            DestroyImmediate(ai.dismissedPrey.gameObject);
            ai.dismissedPrey = null;
        }

        if (doTransition)
        {
            ai.animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Null;
        }

        // Sound parameter codes for each element, with None as 0; the winner uses the same table.
        Dictionary<Action.attributeType, int> AttributeIndex = new Dictionary<Action.attributeType, int>();
        AttributeIndex.Add(Action.attributeType.None, 0);
        AttributeIndex.Add(Action.attributeType.Air, 1);
        AttributeIndex.Add(Action.attributeType.Earth, 2);
        AttributeIndex.Add(Action.attributeType.Fire, 3);
        AttributeIndex.Add(Action.attributeType.Water, 4);
        // Stopping before playing restarts the emitter's sound for every round.
        emitter.Stop();
        emitter.Play();
        emitter.SetParameter("COMBAT_PLAYER_ELEM", AttributeIndex[playerAttribute]);
        emitter.SetParameter("COMBAT_ENEMY_ELEM", AttributeIndex[enemyAttribute]);
        emitter.SetParameter("COMBAT_ELEM_WIN", AttributeIndex[winningAttribute]);

        // When an element wins the clash, a player bonus keeps the gems in place; otherwise the
        // whole animator is mirrored and the gems swap actions, so the enemy's side shows as the
        // winner.
        if (winningAttribute != Action.attributeType.None)
        {
            if (playerBonus)
            {
                playerGem.GetComponent<CombatGemElement>().SetGem(playerAction);
                enemyGem.GetComponent<CombatGemElement>().SetGem(enemyAction);
            }
            else
            {
                animator.transform.localScale = new Vector3(-1, 1, 1);
                playerGem.GetComponent<CombatGemElement>().SetGem(enemyAction, true);
                enemyGem.GetComponent<CombatGemElement>().SetGem(playerAction, true);
            }
            switch (winningAttribute)
            {
                case Action.attributeType.Fire:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");

                    break;
                case Action.attributeType.Air:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");
                    break;
                case Action.attributeType.Water:
                    animator.GetComponent<Animator>().Play("CombatGemVictory");
                    break;
                default:
                    animator.GetComponent<Animator>().Play("CombatGemNeutral");
                    break;
            }
        }
        else
        {
            // With no winning element the clip depends on the bonuses: none, both, or one. A lone
            // enemy bonus is mirrored the same way as above.
            if (!playerBonus && !enemyBonus)
            {
                playerGem.GetComponent<CombatGemElement>().SetGem(playerAction);
                enemyGem.GetComponent<CombatGemElement>().SetGem(enemyAction);

                animator.GetComponent<Animator>().Play("CombatGemNeutral");
            }
            else if (playerBonus && enemyBonus)
            {
                playerGem.GetComponent<CombatGemElement>().SetGem(playerAction);
                enemyGem.GetComponent<CombatGemElement>().SetGem(enemyAction);

                animator.GetComponent<Animator>().Play("CombatGemNeutralTwoBonus");
            }
            else
            {
                animator.GetComponent<Animator>().Play("CombatGemNeutralOneBonus");
                if (playerBonus)
                {
                    playerGem.GetComponent<CombatGemElement>().SetGem(playerAction);
                    enemyGem.GetComponent<CombatGemElement>().SetGem(enemyAction);
                }
                else
                {
                    animator.transform.localScale = new Vector3(-1, 1, 1);
                    playerGem.GetComponent<CombatGemElement>().SetGem(enemyAction, true);
                    enemyGem.GetComponent<CombatGemElement>().SetGem(playerAction, true);
                }
            }
        }


        // Player bonus particles spawn before the attack animation; the enemy's spawn after it,
        // rotated 180 degrees.
        if (playerBonus)
        {
            switch (playerAttribute)
            {
                case Action.attributeType.Fire:
                    Instantiate(particleFire);
                    break;
                case Action.attributeType.Air:
                    Instantiate(particleAir);
                    break;
                case Action.attributeType.Water:
                    Instantiate(particleWater);
                    break;
                default:
                    break;
            }
        }

        // elapsed keeps growing through the attack loop and is later compared with the gem clip's
        // length.
        float elapsed = 0f;
        float percent = 0;
        bool sentTrigger = false;
        doTransition = ai.animationElement.nextStanceTransition == CombatAnimationElement.StanceTransition.ToAttack;

        while (percent <= 1)
        {
            // Fires once, past 90% of the attack: player death first, then enemy death, then the
            // round limit.
            if (!sentTrigger && percent > 0.9f)
            {
                if (PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0)
                {

                    // DEATH is set to 2 and the death location loads; an empty HUNT_DEATH_LOCATION
                    // falls back to "death".
                    string deathLocation = PlayerAttributes.Instance.GetAttributeString("HUNT_DEATH_LOCATION");
                    if (deathLocation == string.Empty)
                        deathLocation = "death";

                    PlayerAttributes.Instance.SetAttribute("DEATH", 2f);
                    EventChanger.Instance.ActivateOption("COMBAT_PLAYER_DEATH", true);
                    EventChanger.Instance.LoadNewEvent(deathLocation, transition_type: "whiteout");
                }
                else if (ai.IsDead())
                {
                    // CURRENT_PREY holds remaining targets separated by ';'. With more than one
                    // entry the first is dropped: "a;b;c" leaves "b;c", TEMP_COMBAT_NUM goes up by
                    // one and the next combat loads. "a;" leaves an empty result, which counts as
                    // success.
                    string[] targets = PlayerAttributes.Instance.GetAttributeString("CURRENT_PREY").Split(';');
                    EventChanger.Instance.ActivateOption("COMBAT_ENEMY_DEATH", true);

                    if (targets.Length > 1)
                    {
                        //Not finished - keep going!
                        string result = string.Empty;

                        for (int i = 0; i < targets.Length; i++)
                        {
                            if (i != 0)
                            {
                                result += targets[i];
                                if (i != targets.Length - 1)
                                    result += ";";
                            }
                        }

                        if (result.Trim(' ') == string.Empty)
                        {
                            PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_NUM",0);
                            EventChanger.Instance.LoadNewEvent("{HUNT_SUCCESS_LOCATION}", transition_type: "whiteout");
                        }
                        else
                        {
                            // TEMP_COMBAT_NUM is rounded before the increment, so a fractional
                            // stored value becomes a whole count.
                            PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_NUM", Mathf.Round(PlayerAttributes.Instance.GetAttribute("TEMP_COMBAT_NUM"))+1);
                            PlayerAttributes.Instance.SetAttribute("CURRENT_PREY", result);
                            EventChanger.Instance.LoadNewEvent("HuntingBaseCombat", transition_type: "whiteout");
                        }
                    }
                    else
                    {
                        PlayerAttributes.Instance.SetAttribute("TEMP_COMBAT_NUM", 0);
                        EventChanger.Instance.LoadNewEvent("{HUNT_SUCCESS_LOCATION}", transition_type: "whiteout");
                    }
                }
                else if (PlayerAttributes.Instance.GetAttribute("ROUND") + 1 > PlayerAttributes.Instance.GetAttribute("COMBAT_ROUND_LIMIT") && PlayerAttributes.Instance.GetAttribute("COMBAT_ROUND_LIMIT") != 0)
                {
                    // Runs when a non-zero COMBAT_ROUND_LIMIT is below ROUND + 1 and neither side
                    // has died.
                    EventChanger.Instance.LoadNewEvent("{HUNT_FAIL_LOCATION}", transition_type: "fadewhite");
                }

                sentTrigger = true;
            }

            pc.animationElement.AnimateAttack(percent, true);
            ai.animationElement.AnimateAttack(percent, doTransition);

            percent += Time.deltaTime;
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Final attack frame at exactly 1, since the loop ends with the progress slightly above 1.
        sentTrigger = false;
        pc.animationElement.AnimateAttack(1, true);
        ai.animationElement.AnimateAttack(1, doTransition);

        if (enemyBonus)
        {
            switch (enemyAttribute)
            {
                case Action.attributeType.Fire:
                    GameObject pei = Instantiate(particleFire);
                    pei.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                case Action.attributeType.Air:
                    pei = Instantiate(particleAir);
                    pei.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                case Action.attributeType.Water:
                    pei = Instantiate(particleWater);
                    pei.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                default:
                    break;
            }
        }
        // Reads the length of the gem animator's current state on layer 0, then holds until the
        // total elapsed time reaches it.
        float clipLength = animator.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;

        //Hold the final animation frame until the clip has finished
        while (elapsed < clipLength)
        {
            elapsed += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        //Clear transition
        if (doTransition)
        {
            ai.animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Null;
        }

        // The gem animator is gone from here on, and auras reset with the default transparent
        // alpha.
        Destroy(animator);

        //Reset aura
        SetAuraColors();

        //Return to idle
        doTransition = ai.animationElement.nextStanceTransition == CombatAnimationElement.StanceTransition.ToIdle;
        percent = 0;
        while (percent <= 1)
        {
            // Each actor ends idle or dead over about one second, using playerAlive for the player
            // and a live IsDead check for the enemy.
            if (playerAlive)
            {
                pc.animationElement.AnimateIdle(percent);
            }
            else
            {
                pc.animationElement.AnimateDead(percent);
            }

            if (!ai.IsDead())
            {
                ai.animationElement.AnimateIdle(percent, doTransition);
            }
            else
            {
                ai.animationElement.AnimateDead(percent);
            }

            percent += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        if (playerAlive)
            pc.animationElement.AnimateIdle(1);
        else
            pc.animationElement.AnimateDead(1);

        if (!ai.IsDead())
            ai.animationElement.AnimateIdle(1, doTransition);
        else
            ai.animationElement.AnimateDead(1);

        
        if (doTransition)
        {
            ai.animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Null;
        }

        // AfterIdle has no stage of its own here; it is only cleared.
        doTransition = ai.animationElement.nextStanceTransition == CombatAnimationElement.StanceTransition.AfterIdle;
        if (doTransition)
        {
            ai.animationElement.nextStanceTransition = CombatAnimationElement.StanceTransition.Null;
        }
    }

    /// <summary>
    /// The aura color comes from the gradient at the worst status: CRIPPLED 1, INJURED 0.75,
    /// BATTERED 0.5, none 0. Start passes false so the color keeps its alpha; the default true sets
    /// alpha to 0.
    /// </summary>
    public void SetAuraColors(bool initializeAsTransparent = true)
    {
        Color color;
        if (pc.animationElement.idleAura.Length > 0)
        {
            color = damageStatusColor.Evaluate(0f);
            if (PlayerAttributes.Instance.statusEffects.HasEffect("CRIPPLED"))
            {
                color = damageStatusColor.Evaluate(1f);
            }
            else if (PlayerAttributes.Instance.statusEffects.HasEffect("INJURED"))
            {
                color = damageStatusColor.Evaluate(loseMult);
            }
            else if (PlayerAttributes.Instance.statusEffects.HasEffect("BATTERED"))
            {
                color = damageStatusColor.Evaluate(0.5f);
            }

            if (initializeAsTransparent)
                color.a = 0f;

            for (int i = 0; i < pc.animationElement.idleAura.Length; i++)
                pc.animationElement.idleAura[i].color = color;
        }
        // The enemy's aura follows the same rules from the AI's own status effects.
        if (ai.animationElement.idleAura.Length > 0)
        {
            color = damageStatusColor.Evaluate(0f);
            
            if (ai.statusEffects.HasEffect("CRIPPLED"))
                color = damageStatusColor.Evaluate(1f);
            else if (ai.statusEffects.HasEffect("INJURED"))
                color = damageStatusColor.Evaluate(loseMult);
            else if (ai.statusEffects.HasEffect("BATTERED"))
                color = damageStatusColor.Evaluate(0.5f);

            if (initializeAsTransparent)
                color.a = 0f;

            for (int i = 0; i < ai.animationElement.idleAura.Length; i++)
                ai.animationElement.idleAura[i].color = color;
        }
    }

    /// <summary>
    /// Effect handlers use this to start an FXManager effect by name.
    /// </summary>
    public void SpawnEffect(string effectName)
    {
        FXManager.Instance.StartEffect(effectName);
    }

    /// <summary>
    /// Only a player user spawns the effect; an enemy call does nothing.
    /// </summary>
    public void SpawnFire(string player)
    {
        if (player == "Player")
        {
            SpawnEffect("FirebreathEffect");
        }
    }

    /// <summary>
    /// Plays the same sound whoever uses it.
    /// </summary>
    public void ExplosionSFX(string player)
    {
        SpawnEffect("Audio/CombatExplode");
    }

    /// <summary>
    /// A player user zeroes damageModEnemy, so the player takes no damage for the rest of this
    /// resolution; an enemy user zeroes damageModPlayer. Resolve and PerformFreeAction reset both
    /// to 1.
    /// </summary>
    public void DisableDamage(string user)
    {
        if (user == "Player")
        {
            damageModEnemy = 0f;
        }
        else
        {
            damageModPlayer = 0f;
        }
    }

    /// <summary>
    /// The gem animator made by Animate; it is destroyed at the end of Animate, at the start of the
    /// next Animate or in OnDestroy.
    /// </summary>
    private GameObject animator;

    /// <summary>
    /// Undoes Start's setup: DEATH_LOCK returns to 0 and the player's ROUND-ticked effects are
    /// removed.
    /// </summary>
    void OnDestroy()
    {
        PlayerAttributes.Instance.SetAttribute("DEATH_LOCK",0);
        PlayerAttributes.Instance.GetComponent<StatusEffectsManager>().RemoveEffectsWithTick("ROUND", true);
        if (animator != null)
            Destroy(animator);
    }

    /// <summary>
    /// Editor menu command that writes the current actions array through
    /// XMLParser.SaveCombatActions.
    /// </summary>
    [ContextMenu("Save Actions to XML")]
    public void SaveActionsToXML()
    {
        XMLParser.SaveCombatActions(actions);
    }
}
