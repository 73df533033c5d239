/*
 * Drives one creature's combat sprite by cross-fading two sprite groups, an attack pose and an
 * idle pose, through the alpha of their SpriteRenderers. A creature can own several stances, each
 * with its own attack and idle objects. StartCombat appends a stance named base built from the
 * top-level fields, gathers every stance's renderers and shows the base idle pose. SetStance
 * switches the visible pose at once, while TellStance records intendedStance, which AnimateAttack
 * and AnimateIdle adopt when called with changeStance. Each transition has to be driven from
 * exactly 0 to exactly 1, since the trigger, the capture of the starting alpha and the object
 * swaps happen only at those two values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
public class CombatAnimationElement : MonoBehaviour
{
    /// <summary>
    /// One named pose set. name may hold several comma-separated aliases that SetStance and
    /// TellStance match case-insensitively and without trimming, so "fire,air" matches air but
    /// "fire, air" does not.
    /// </summary>
    [System.Serializable]
    public class Stance
    {
        public string name;
        public GameObject stanceAttackObject;
        public GameObject stanceIdleObject;
        public AnimationCurve stanceAttackCurve;
        public AnimationCurve stanceIdleCurve;
        public SpriteRenderer[] stanceAttackRenderers;
        public SpriteRenderer[] stanceIdleRenderers;
        /// <summary>
        /// When non-empty, SetColor tints only these, otherwise it tints all of the stance's attack
        /// and idle renderers.
        /// </summary>
        public SpriteRenderer[] stanceRecolorRenderers;
    }

    /// <summary>
    /// These start as the base stance, but AnimateAttack and AnimateIdle overwrite the objects,
    /// renderers and curves with the intended stance's, so after a stance change they describe the
    /// current stance.
    /// </summary>
    public GameObject attackObject;
    public GameObject idleObject;
    /// <summary>
    /// Each curve maps transition progress 0..1 to the incoming pose's alpha, and Animate evaluates
    /// it.
    /// </summary>
    public AnimationCurve attackCurve;
    public AnimationCurve idleCurve;
    /// <summary>
    /// Invoked once per transition, when AnimateAttack or AnimateIdle receives percent 0.
    /// </summary>
    public UnityEvent attackTrigger;
    public UnityEvent idleTrigger;
    public SpriteRenderer[] attackRenderers;
    public SpriteRenderer[] idleRenderers;
    public SpriteRenderer[] recolorRenderers;
    public SpriteRenderer[] attackAura;
    public SpriteRenderer[] idleAura;
    /// <summary>
    /// Awake starts this at AfterIdle, and TellStance sets it to Null after an immediate swap or to
    /// ToIdle otherwise.
    /// </summary>
    public StanceTransition nextStanceTransition;
    public enum StanceTransition
    {
        BeforeAttack,
        ToAttack,
        ToIdle,
        AfterIdle,
        Null,
        Immediate
    }
    public Stance[] stances;
    public string intendedStance;
    /// <summary>
    /// Holds the curve value and the raw percent of the most recent Animate call.
    /// </summary>
    public Vector2 percents;
    /// <summary>
    /// StartCombat or NonCombatInit captures these scales and SetScale multiplies them; until one
    /// of those runs they are zero vectors.
    /// </summary>
    private Vector3 idleScale;
    private Vector3 attackScale;

    private PreyInformation info;
    /// <summary>
    /// This is the outgoing pose's alpha when a transition starts. Animate subtracts the curve
    /// value from it, so the outgoing pose fades from where it was rather than from 1.
    /// </summary>
    private float initialFromPercent;

    void Awake()
    {
        info = GetComponent<PreyInformation>();
        attackObject.SetActive(false);
        idleObject.SetActive(false);
        initialFromPercent = 0; 

        // Every stance must have both objects assigned, because each one is hidden here. Nothing
        // shows until StartCombat or NonCombatInit activates it.
        for (int i = 0; i < stances.Length; i++)
        {
            stances[i].stanceAttackObject.SetActive(false);
            stances[i].stanceIdleObject.SetActive(false);
        }

        intendedStance = "base";
        nextStanceTransition = StanceTransition.AfterIdle;
    }
    public void StartCombat(bool fadeIn = false)
    {
        // The base stance shares the top-level objects and curves. Stance is a class, so the array
        // entry and this local are one object.
        Stance baseStance = new Stance();
        baseStance.name = "base";
        baseStance.stanceAttackObject = attackObject;
        baseStance.stanceIdleObject = idleObject;
        baseStance.stanceAttackCurve = attackCurve;
        baseStance.stanceIdleCurve = idleCurve;
        baseStance.stanceAttackRenderers = attackRenderers;
        baseStance.stanceIdleRenderers = idleRenderers;
        baseStance.stanceRecolorRenderers = recolorRenderers;

        if (this.stances.Length == 0)
        {
            stances = new Stance[1];
            stances[0] = baseStance;
        }
        else if(this.stances[this.stances.Length - 1].name != "base")
        {
            Stance[] newStances = new Stance[this.stances.Length + 1];
            this.stances.CopyTo(newStances, 0);
            newStances[this.stances.Length] = baseStance;
            this.stances = newStances;
        }

        if (info != null)
        {
            info.suspicious.SetActive(false);
            info.oblivious.SetActive(false);
            
            info.CombatResize();
        }

        // Each stance's renderer arrays are rebuilt from its objects' children, inactive ones
        // included, which replaces any arrays assigned in the inspector. Both objects stay active
        // from here on, and visibility is handled by alpha alone.
        for(int s = 0; s < stances.Length; s++)
        {
            InitializeRenderers(stances[s].stanceAttackObject, ref stances[s].stanceAttackRenderers);
            InitializeRenderers(stances[s].stanceIdleObject, ref stances[s].stanceIdleRenderers);
            stances[s].stanceAttackObject.SetActive(true);
            stances[s].stanceIdleObject.SetActive(true);
        }

        // This shows the base idle pose and hides every other pose. It also points attackRenderers
        // and idleRenderers at the base stance's fresh arrays, which AnimateDead below works on.
        SetStance("base");

        if (fadeIn)
        {
            // AnimateDead(1) caps every base renderer at alpha 0, so the creature starts invisible
            // instead of showing its idle pose.
            AnimateDead(1f);
        }
        // The scales are captured last, after any CombatResize call, so SetScale works from the
        // scale these objects have at this point.
        idleScale = idleObject.transform.localScale;
        attackScale = attackObject.transform.localScale;
    }
    public void SetStance(ActionManager.Action action)
    {
        // The element name is tried first (air, fire or water, with any other attribute mapping to
        // base), then actionID, then actionName. Each later lookup runs only while intendedStance
        // still reads base after the previous call.
        string stance = "base";
        switch (action.attackAttribute)
        {
            case ActionManager.Action.attributeType.Air: stance = "air"; break;
            case ActionManager.Action.attributeType.Fire: stance = "fire"; break;
            case ActionManager.Action.attributeType.Water: stance = "water"; break;
            default: stance = "base"; break;
        }

        SetStance(stance);
        if(intendedStance.ToLower() == "base") SetStance(action.actionID.ToLower());
        if (intendedStance.ToLower() == "base") SetStance(action.actionName.ToLower());
    }
    /// <summary>
    /// Shows the idle pose of the stance whose aliases include stance, and hides every attack pose
    /// and every other idle pose at once, with no fade.
    /// </summary>
    public void SetStance(string stance = "base")
    {
        bool stanceExists = false;
        int foundStance = -1;
        // If several stances list the alias, the last one wins, because break only leaves the
        // alias loop. Example: with stances "fire" and "fire,water" and stance "fire", foundStance
        // ends at 1.
        for(int s = 0; s < stances.Length; s++)
        {
            string[] stanceSet = stances[s].name.Split(new char[] { ',' });

            for (int w = 0; w < stanceSet.Length; w++)
            {
                if (stanceSet[w].ToLower() == stance.ToLower())
                {
                    stanceExists = true;
                    foundStance = s;
            
                    break;
                }
            }
        }
        // With no match, foundStance stays -1. Every idle renderer is then hidden below, and
        // attackRenderers and idleRenderers keep their previous arrays.
        if(!stanceExists)
        {
            intendedStance = "base";
        }             
        for(int s = 0; s < stances.Length; s++)
        {
            // Only the working renderer arrays move here. attackObject, idleObject and the curves
            // keep pointing at the earlier stance.
            if(s == foundStance)
            {
                attackRenderers = stances[s].stanceAttackRenderers;
                idleRenderers = stances[s].stanceIdleRenderers;
            }
            foreach(SpriteRenderer attackRender in stances[s].stanceAttackRenderers)
            {
                Color orig = attackRender.color;
                orig.a = 0;
                attackRender.color = orig;
            }
            if (s != foundStance)
            {
                foreach (SpriteRenderer idleRender in stances[s].stanceIdleRenderers)
                {
                    Color orig = idleRender.color;
                    orig.a = 0;
                    idleRender.color = orig;
                }
            }
            else
            {
                foreach (SpriteRenderer idleRender in stances[s].stanceIdleRenderers)
                {
                    Color orig = idleRender.color;
                    orig.a = 1;
                    idleRender.color = orig;
                }
            }
        }
    }
    /// <summary>
    /// Announces the stance for the next transition. Only when nextStanceTransition is Immediate
    /// does it swap the visible pose now. Otherwise it stores the matched stance's name for
    /// AnimateAttack or AnimateIdle with changeStance to pick up.
    /// </summary>
    public void TellStance(string stance)
    {
        bool stanceExists = false;
        // This starts at 0 rather than -1, but it is read only after a match.
        int foundStance = 0;

        for (int s = 0; s < stances.Length; s++)
        {
            string[] stanceSet = stances[s].name.Split(new char[] { ',' });

            for (int w = 0; w < stanceSet.Length; w++)
            {
                if (stanceSet[w].ToLower() == stance.ToLower())
                {
                    stanceExists = true;
                    foundStance = s;

                    break;
                }
            }
        }
        if(!stanceExists)
        {
            // An unknown name resets the stance to base and still schedules ToIdle.
            intendedStance = "base";
            nextStanceTransition = StanceTransition.ToIdle;
        }
        else
        {
            if(nextStanceTransition == StanceTransition.Immediate)
            {
                // The full name, aliases included, is stored, which is what the whole-name
                // comparison in AnimateAttack and AnimateIdle needs.
                intendedStance = stances[foundStance].name;
                nextStanceTransition = StanceTransition.Null;
                // This is the same visible swap as SetStance, so Immediate takes effect without
                // waiting for a transition.
                for (int s = 0; s < stances.Length; s++)
                {
                    if (s == foundStance)
                    {
                        attackRenderers = stances[s].stanceAttackRenderers;
                        idleRenderers = stances[s].stanceIdleRenderers;
                    }
                    foreach (SpriteRenderer attackRender in stances[s].stanceAttackRenderers)
                    {
                        Color orig = attackRender.color;
                        orig.a = 0;
                        attackRender.color = orig;
                    }
                    foreach (SpriteRenderer idleRender in stances[s].stanceIdleRenderers)
                    {
                        Color orig = idleRender.color;
                        if (s != foundStance)
                            orig.a = 0;
                        else orig.a = 1;
                        idleRender.color = orig;
                    }
                }
            }
            else
            {
                intendedStance = stances[foundStance].name;
                nextStanceTransition = StanceTransition.ToIdle;
            }
        }
    }
    public void TellStance(ActionManager.Action action)
    {
        // This uses the same fallback as SetStance(Action), but TellStance writes the matched
        // stance's name into intendedStance. The actionID and actionName lookups therefore run
        // only when the element matched nothing or matched a stance named exactly base. Example: a
        // Fire action stops at a stance named fire, and without one, actionID is tried next.
        string stance = "base";
        switch (action.attackAttribute)
        {
            case ActionManager.Action.attributeType.Air: stance = "air"; break;
            case ActionManager.Action.attributeType.Fire: stance = "fire"; break;
            case ActionManager.Action.attributeType.Water: stance = "water"; break;
            default: stance = "base"; break;
        }

        TellStance(stance);
        if (intendedStance.ToLower() == "base") TellStance(action.actionID.ToLower());
        if (intendedStance.ToLower() == "base") TellStance(action.actionName.ToLower());
    }

    /// <summary>
    /// Prepares only the base objects: both are activated, their renderers are collected and the
    /// attack pose is hidden, so the idle pose shows at its current alpha. The stances array is
    /// left as it is, so no base stance is appended.
    /// </summary>
    public void NonCombatInit(){
        idleObject.SetActive(true);
        attackObject.SetActive(true);
        
        InitializeRenderers(attackObject, ref attackRenderers); 
        InitializeRenderers(idleObject, ref idleRenderers);  

        foreach (SpriteRenderer re in attackRenderers) {
            Color orig = re.color;
            orig.a = 0;
            re.color = orig;
        }  

        idleScale = idleObject.transform.localScale;
        attackScale = attackObject.transform.localScale;
    }
    
    /// <summary>
    /// Every stance gets the base objects' captured scale times scale. Example: attackScale (2,2,1)
    /// with scale 0.5 gives (1,1,0.5) on each stance's attack object, whatever size that object
    /// had.
    /// </summary>
    public void SetScale(float scale)
    {
        for(int s = 0; s < this.stances.Length; s++)
        {
            stances[s].stanceAttackObject.transform.localScale = attackScale * scale;
            stances[s].stanceIdleObject.transform.localScale = idleScale * scale;
        }        
    }
    /// <summary>
    /// RGB is replaced but each renderer keeps its alpha, so the current cross-fade state survives
    /// a recolor.
    /// </summary>
    public void SetColor(Color color)
    {
        for(int s = 0; s < this.stances.Length; s++)
        {
            if (stances[s].stanceRecolorRenderers == null || stances[s].stanceRecolorRenderers.Length == 0)
            {
                foreach (SpriteRenderer ren in stances[s].stanceAttackRenderers)
                {
                    ren.color = new Color(color.r, color.g, color.b, ren.color.a);
                }
                foreach (SpriteRenderer ren in stances[s].stanceIdleRenderers)
                {
                    ren.color = new Color(color.r, color.g, color.b, ren.color.a);
                }
                continue;
            }
            foreach (SpriteRenderer ren in stances[s].stanceRecolorRenderers)
            {
                ren.color = new Color(color.r, color.g, color.b, ren.color.a);
            }
        }
    }
    public void InitializeRenderers(GameObject obj, ref SpriteRenderer[] renderers)
    {
        // The true argument includes inactive children. This matters because Awake deactivates
        // these objects and StartCombat collects before activating them.
        renderers = obj.GetComponentsInChildren<SpriteRenderer>(true);
    }
    public void SetAura(ActionManager.Action.attributeType elementAttribute)
    {

    }
    public void SetSpiritLine(float percent)
    {
    }
    /// <summary>
    /// Cross-fades from the idle pose to the attack pose along attackCurve. At percent 0 it fires
    /// attackTrigger and records the idle pose's starting alpha. At percent 1 with changeStance, it
    /// switches the idle side to the intended stance.
    /// </summary>
    public void AnimateAttack(float percent, bool changeStance = false)
    {
        if(percent == 0) 
        {
            attackTrigger.Invoke();
            // This is taken from the first idle renderer's material color, and Animate subtracts
            // the curve value from it for every idle renderer.
            initialFromPercent = idleRenderers[0].material.color.a;
            if(changeStance)
            {
                // The attack side switches before the fade, so the new stance's attack pose is the
                // one that appears. Names are compared whole, not split into aliases.
                for(int a = 0; a < stances.Length; a++)
                {
                    if(this.stances[a].name.ToLower() == this.intendedStance.ToLower())
                    {
                        this.attackObject = stances[a].stanceAttackObject;
                        this.attackRenderers = stances[a].stanceAttackRenderers;
                        this.attackCurve = stances[a].stanceAttackCurve;                       
                    }
                }
            }
        }
        Animate(idleObject, ref idleRenderers, attackObject, ref attackRenderers, attackCurve, percent);
        // The idle side switches only at the end, so the next AnimateIdle fades into the new
        // stance's idle pose.
        if(percent == 1 && changeStance)
        {
            for(int a = 0; a < stances.Length; a++)
            {
                if(this.stances[a].name.ToLower() == this.intendedStance.ToLower())
                {
                    this.idleObject = stances[a].stanceIdleObject;
                    this.idleRenderers = stances[a].stanceIdleRenderers;
                    this.idleCurve = stances[a].stanceIdleCurve;                       
                }
            }
        }
    }
    /// <summary>
    /// Mirrors AnimateAttack: the attack pose fades out and the idle pose fades in along idleCurve.
    /// Example: with initialFromPercent 1 and idleCurve(0.5) = 0.7, attack renderers get alpha 0.3
    /// and idle renderers get 0.7.
    /// </summary>
    public void AnimateIdle(float percent, bool changeStance = false)
    {
        if(percent == 0) 
        {
            idleTrigger.Invoke();
            initialFromPercent = attackRenderers[0].color.a; 
            if(changeStance)
            {
                for(int a = 0; a < stances.Length; a++)
                {
                    if(this.stances[a].name.ToLower() == this.intendedStance.ToLower())
                    {
                        this.idleObject = stances[a].stanceIdleObject;
                        this.idleRenderers = stances[a].stanceIdleRenderers;
                        this.idleCurve = stances[a].stanceIdleCurve;                       
                    }
                }
            }
        }
        Animate(attackObject, ref attackRenderers, idleObject, ref idleRenderers, idleCurve, percent);
        if(percent == 1 && changeStance)
        {
            for(int a = 0; a < stances.Length; a++)
            {
                if(this.stances[a].name.ToLower() == this.intendedStance.ToLower())
                {
                    this.attackObject = stances[a].stanceAttackObject;
                    this.attackRenderers = stances[a].stanceAttackRenderers;
                    this.attackCurve = stances[a].stanceAttackCurve;                       
                }
            }
        }
    }
    /// <summary>
    /// Lowers alpha only, capping the current attack and idle renderers at 1 - percent. Example:
    /// percent 0.3 caps at 0.7, so a renderer at 1 drops to 0.7 while one at 0.2 is left alone.
    /// Other stances' renderers are not touched.
    /// </summary>
    public void AnimateDead(float percent)
    {
        float alpha = 1 - percent;
        foreach(SpriteRenderer ren in attackRenderers)
        {
            Color orig = ren.color;
            if(orig.a > alpha)
            {
                orig.a = alpha;
                ren.color = orig;
            }
        }
        foreach(SpriteRenderer ren in idleRenderers)
        {
            Color orig = ren.color;
            if(orig.a > alpha)
            {
                orig.a = alpha;
                ren.color = orig;
            }
        }
    }
    /// <summary>
    /// The incoming renderers get curve(percent) as alpha and the outgoing ones get
    /// initialFromPercent minus that, with RGB kept. A null object skips its side, and the ref
    /// arrays are only read. Example: initialFromPercent 0.8 and a curve value of 0.5 give 0.3
    /// outgoing and 0.5 incoming.
    /// </summary>
    public void Animate(GameObject from, ref SpriteRenderer[] fromRen, GameObject to, ref SpriteRenderer[] toRen, AnimationCurve curve, float percent)
    {
        float toPercent = curve.Evaluate(percent);
        percents = new Vector2(toPercent, percent);
        if(from != null)
        {
            foreach(SpriteRenderer ren in fromRen)
            {
                Color color = ren.color;
                color = new Color(color.r, color.g, color.b, initialFromPercent - toPercent);
                ren.color = color;
            }
        }

        if(to != null)
        {
            foreach(SpriteRenderer ren in toRen)
            {
                Color color = ren.color;
                color = new Color(color.r, color.g, color.b, toPercent);
                ren.color = color;
            }
        }
    }
}
