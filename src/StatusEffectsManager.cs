using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Holds the status effect definitions, keyed by ID, and the list of effects active on this
/// character, along with their ticking, removal and effects.
/// </summary>
public class StatusEffectsManager : MonoBehaviour 
{
	///<summary>Used in XMLParser for importing and exporting status effects.</summary>
	public StatusEffect[] allPossibleEffects;

	///<summary>The list of effects that are currently active on the player.</summary>
	public List<ActiveEffect> effects;

    [System.Serializable]
    public class SpecialEffectCaller : UnityEngine.Events.UnityEvent<string> {}

	[System.Serializable]
	public class StatusEffect
	{
		///<summary>The unique ID string that references the status effect's gameplay aspects.</summary>
		public string effectID;
		///<summary>
        ///This text is displayed whenever selecting an event.
        ///
        ///It is not a locale ID so it cannot be translated, but the text of an event can be translated.
        ///</summary>
		[TextArea]
		public string descriptionText;
		///<summary>Whether this status effect modifies given stats in the PlayerAttributes.</summary>
		public bool affectsAttributes;
        /// <summary>
        /// A stat modifier: multipliers from all active effects are multiplied together, then
        /// additive values are summed on top.
        /// </summary>
        [System.Serializable]
        public struct StatAndEffect
        {
            ///<value>Which stat this should affect, such as "STAMINA" or "SPEED".</value>
            public string stat;
            ///<value>How much the stat value should be multiplied by (or added, if additive).</value>
            public float effect;
            ///<value>If this stat boost is additive (or false, if multiplicative)</value>
            public bool isAdditive;
        }
        ///<summary>List of all stat boosts and their values to describe how this status effect modifies stats.</summary>
        public StatAndEffect[] statEffects;
        ///<summary>Whether this status effect is an injury or sickness.</summary>
        public bool injuryState;
		///<summary>Whether this status effect affects the player's health.</summary>
		public bool affectsHealth;

		///<summary>How much damage of what type occurs to player's health per turn this status effect is active.</summary>
		public ActionManager.Damage damage;

		///<summary>Whether this triggers an event on a tick.</summary>
		public bool special;
		///<summary>The event to trigger on tick.</summary>
		public EventDestination[] specialEffectsDest;

		///<summary>Event destinations to call if this status effect is applied.</summary>
		public EventDestination[] onApplyDest;
		///<summary>Event destinations to call if this status effect is removed.</summary>
		public EventDestination[] onRemoveDest;

		/// <summary>
		/// Arrays start empty so effects built in code can be iterated without null checks.
		/// </summary>
		public StatusEffect()
		{
			specialEffectsDest = new EventDestination[0];
			onApplyDest = new EventDestination[0];
			onRemoveDest = new EventDestination[0];
            statEffects = new StatAndEffect[0];
		}
	}

	/// <summary>
	/// An active effect ends once statToCheck passes finalCheckValue, crossing upward when
	/// checkAbove is set and downward otherwise.
	/// </summary>
	[System.Serializable]
	public struct ActiveEffect
	{
		///<summary>Which status effect in the manager to use for this action.</summary>
		public string effectName;
		///<summary>Which stat will watch that must reach a certain value.</summary>
		public string statToCheck;
		///<summary>This will be the target value it has to reach to clear.</summary>
		public float finalCheckValue;
		///<summary>The inputs to use for descriptive text when they have [ARGUMENTS n] markers in the description.</summary>
		public string arguments;
		public bool checkAbove;
	}

	///<summary>This is a static because the status effects must persist between scenes.</summary>
    public static Dictionary<string, StatusEffect> effectsDictionary;

	private PlayerAttributes player;

	///<summary>The possible audio and visual effects that can play when these status effects begin.</summary>
	public ActiveEffectFX[] effectFX;

	[System.Serializable]
	public struct ActiveEffectFX
	{
		///<summary>Status effect identification to use.</summary>
		public string effectId;
		///<summary>The corresponding FX.</summary>
		public GameObject effect;

		public AssetDonate reference;
	}

	///<summary>Creates the active effect list and fills the status effect dictionary.</summary>
	void Awake()
	{
		// The definitions are loaded here in Awake, before any Start, so the dictionary is ready
		// for other components.
		effects = new List<ActiveEffect>();
		allPossibleEffects = XMLParser.GetStatusEffectsList();
		UpdateDictionary();
	}

	void Start()
	{
		player = GetComponent<PlayerAttributes>();
        prey = GetComponentInChildren<PreyInformation>();
	}

    public void UpdatePrey(PreyInformation p)
    {
        prey = p;
    }

	///<summary>
	///Returns the actual attribute value of the stat for the player (unbuffered, non-temp)
	///accounting for status effects.
	///</summary>
	///<returns>The effects on the attribute.</returns>
	///<param name="attributeName">Attribute name as string.</param>
	///<param name="value">Unbuffered, non-temp value of the attribute.</param>
	public float GetActualAttribute(string attributeName, float value)
	{
        // With DISABLE_STATUSEFFECTS at exactly 1, the raw value is returned unchanged.
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return value;

		float actual_attribute_value = 0;
		float multiplier = 1.0f;
		float adder = 0.0f;
		foreach(var a in effects)
		{
			// Indexes the dictionary directly, so an active effect name with no definition throws
			// here.
			if(effectsDictionary[a.effectName].affectsAttributes)
			{
                
				foreach(var b in effectsDictionary[a.effectName].statEffects)
				{
					if(b.stat == attributeName)
                    {
                        if(b.isAdditive)
                        {
                            adder += b.effect;
                        }
                        else
                        {
                            float effect = b.effect;
                            // Pain resistance check
                            if(effectsDictionary[a.effectName].injuryState)
                            {
                                // With prey present, ENRAGED is checked before the pain abilities,
                                // so RESIST_PAIN can still halve the penalty; without prey,
                                // ENRAGED is checked last and wins.
                                if(prey != null)
                                {
                                    if(HasEffect("ENRAGED"))
                                        effect = 1;
                                    if(prey.HasAbility("RESIST_PAIN"))
                                        effect = 1 - ((1 - effect) / 2);
                                    else if(prey.HasAbility("IMMUNE_PAIN"))
                                        effect = 1;
                                }
                                else
                                {
                                    if(AbilityManager.Instance.HasAbility("RESIST_PAIN"))
                                        effect = 1 - ((1 - effect) / 2);
                                    if(HasEffect("ENRAGED"))
                                        effect = 1;
                                }
                            }
                            multiplier *= effect;
                        }
                    }
				}
			}
		}
        // Additive bonuses are not scaled: value 10, multipliers 0.5 and 0.8, adder 2 gives 10 *
        // 0.4 + 2 = 6.
        actual_attribute_value = value * multiplier + adder;
		return actual_attribute_value;
	}

    PreyInformation prey;

	///<summary>
	///Goes through all indicated status effects and does what they say.
	///
	///For example, if called with "DAMAGE_PER_TURN", all the effects will bleed.
	///
	///If called with "ALL" it'll tick all status effects.
	///</summary>
	/// <param name="statTick">"ALL" to tick all effects Otherwise specify effect type (not effect name) to tick.</param>
	public void ApplyEffectsOnTick(string statTick)
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return;
        
		List<ActiveEffect> toRemove = new List<ActiveEffect>();
		for(int i = 0; i < effects.Count; i ++)
		{
			ActiveEffect effect = effects[i];
            // Active effects whose definition no longer exists are dropped, and they skip the tick
            // logic.
            if(!effectsDictionary.ContainsKey(effect.effectName))
            {
                toRemove.Add(effect);
                continue;
            }
            // Only effects whose watched stat matches statTick are ticked, unless statTick is
            // "ALL".
            if(!(statTick == "ALL" || effect.statToCheck == statTick))
            {
                continue;
            }
			StatusEffect s = effectsDictionary[effect.effectName];
			if(s.affectsHealth)
			{
                if(player != null)
                {
                    // An empty damageAttribute means flat damage equal to the multiplier;
                    // otherwise the multiplier scales that attribute's value.
                    float damage = s.damage.multiplier * (s.damage.damageAttribute == string.Empty ? 1 : PlayerAttributes.Instance.GetAttribute(s.damage.damageAttribute));
                    switch(s.damage.attackType)
                    {
                        case ActionManager.Damage.damageType.Physical:
                            PlayerAttributes.Instance.SetAttribute("DAMAGE", PlayerAttributes.Instance.GetAttribute("DAMAGE") + damage);
                            break;
                        case ActionManager.Damage.damageType.Fire:
                            PlayerAttributes.Instance.SetAttribute("DAMAGE_FIRE", PlayerAttributes.Instance.GetAttribute("DAMAGE_FIRE") + damage);
                            break;
                        case ActionManager.Damage.damageType.Mind:
                            PlayerAttributes.Instance.SetAttribute("DAMAGE_MIND", PlayerAttributes.Instance.GetAttribute("DAMAGE_MIND") + damage);
                            break;
                        case ActionManager.Damage.damageType.Magic:
                            PlayerAttributes.Instance.SetAttribute("DAMAGE_ARCANE", PlayerAttributes.Instance.GetAttribute("DAMAGE_ARCANE") + damage);
                            break;
                        default:
                            break;
                    }
                }
                // This is independent of the player branch, so a character with both components
                // gets the damage applied twice.
                if(prey != null)
                {
                    float damage = s.damage.multiplier * (s.damage.damageAttribute == string.Empty ? 1 : PlayerAttributes.Instance.GetAttribute(s.damage.damageAttribute));
                    prey.GetComponentInParent<AICombatController>().DealDamage(damage, s.damage.attackType, false);
                }
			}
			if(s.special)
			{
				foreach(EventDestination d in s.specialEffectsDest)
				{
					if(d.StatCheck())
						d.ApplyAllInfluencesAndEffects();
				}
			}
			// The end check runs after damage and specials, so an effect still deals its damage on
			// the tick it ends.
			if(effects[i].checkAbove)
			{
				if(effects[i].finalCheckValue <= PlayerAttributes.Instance.GetAttribute(effects[i].statToCheck))
				{
					toRemove.Add(effects[i]);
					continue;
				}
			}
			if(!effects[i].checkAbove)
			{
				if(effects[i].finalCheckValue >= PlayerAttributes.Instance.GetAttribute(effects[i].statToCheck))
				{
					toRemove.Add(effects[i]);
				}
			}
		}
		// Removal is deferred so the effects list is not changed while it is being indexed.
		foreach(ActiveEffect a in toRemove)
		{
            if(effectsDictionary.ContainsKey(a.effectName))
            {
                foreach(EventDestination e in effectsDictionary[a.effectName].onRemoveDest)
                {
                    if(e.StatCheck())
                        e.ApplyAllInfluencesAndEffects();
                }
            }
            effects.Remove(a);

            EndEffectFX(a.effectName);
		}
	}

	///<summary>
	///Kills the given type of status effect(s), but keeps the stat influence.
	///
	///For example, if called with "HUNGER", the player will be well fed but not get hungry,
	///and if poisoned and the poison has long enough durations, they'll still remain poisoned.
	///</summary>
	/// <param name="statTick">"ALL" to stop ticking every effect. Specify attribute name instead to only disable one set.</param>
	public void RemoveEffectsWithTick(string statTick, bool ignoreDuration = false)
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return;
        
		List<ActiveEffect> toRemove = new List<ActiveEffect>();
		foreach(ActiveEffect a in effects)
		{
			if(statTick == "ALL" || a.statToCheck == statTick)
			{
				if(ignoreDuration)
				{
					toRemove.Add(a);
					continue;
				}
				if(a.checkAbove)
				{
					if(a.finalCheckValue <= PlayerAttributes.Instance.GetAttribute(a.statToCheck))
					{
						toRemove.Add(a);
						continue;
					}
				}
				else
				{
					if(a.finalCheckValue >= PlayerAttributes.Instance.GetAttribute(a.statToCheck))
					{
						toRemove.Add(a);
					}
				}
			}
		}
		foreach(ActiveEffect a in toRemove)
		{
            if(effectsDictionary.ContainsKey(a.effectName))
            {
                foreach(EventDestination e in effectsDictionary[a.effectName].onRemoveDest)
                {
                    if(e.StatCheck())
                        e.ApplyAllInfluencesAndEffects();
                }
            }
            effects.Remove(a);
            EndEffectFX(a.effectName);
		}
	}

	///<summary>Check if the player has a given status effect.</summary>
	public bool HasEffect(string effectName)
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return false;
        
		// Matching ignores case here, while Add and Remove match names exactly.
		return effects.Exists(x => x.effectName.ToLower() == effectName.ToLower());
	}

    ///<summary>Get the arguments of an effect by name, for use in texts.</summary>
    public string GetEffectArguments(string effectName)
    {
        if(!HasEffect(effectName))
        {
            return string.Empty;
        }
        // The name is matched the same case-insensitive way as HasEffect, so the index is never -1
        // here.
        return effects[effects.FindIndex(x => x.effectName.ToLower() == effectName.ToLower())].arguments;
    }

	///<summary>Adds a status effect active at all times.</summary>
    public void AddPermanentEffect(string effectName)
    {
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return;
        
        ActiveEffect aE = new ActiveEffect();
        if(!effectsDictionary.ContainsKey(effectName))
        {
            return;
        }
        aE.effectName = effectName;
        // The watched stat is TEMP_PERMANENT but its start value is read from RAW_TEMP_PERMANENT;
        // checkAbove is set, so the effect ends only once TEMP_PERMANENT reaches the
        // threshold.
        aE.statToCheck = "TEMP_PERMANENT";
        aE.checkAbove = true;
        aE.finalCheckValue = PlayerAttributes.Instance.GetAttribute("RAW_TEMP_PERMANENT") + 100;
        int index = effects.FindIndex(x => x.effectName == effectName);
        if(index == -1)
        {
            effects.Add(aE);
            for(int fx = 0; fx < effectFX.Length; fx ++)
            {
                if(effectFX[fx].effectId == effectName)
                {
                    // The FX are only spawned when the effect is new; refreshing an existing one
                    // keeps its current FX.
                    GameObject go = GameObject.Instantiate(effectFX[fx].effect) as GameObject;
                    AssetDonate a = go.GetComponent<AssetDonate>();
                    if(a != null)
                        a.Initialize();
                    effectFX[fx].reference = a;
                }
            }
        }
        else
        {
            // An existing effect is only replaced when the new threshold lasts at least as long,
            // so a shorter reapplication is ignored.
            if(effects[index].checkAbove && effects[index].finalCheckValue > aE.finalCheckValue)
                return;
            if(!effects[index].checkAbove && effects[index].finalCheckValue < aE.finalCheckValue)
                return;
            effects[index] = aE;
        }
    }

	///<summary>When the event destinations give a status effect, this is what they call.</summary>
	public void AddEffect(string effectName, string statWatchName, float statWatchChange, string args = "")
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return;
        
		ActiveEffect aE = new ActiveEffect();
		if(!effectsDictionary.ContainsKey(effectName))
		{
			return;
		}
        // A zero change is rejected because it would leave no direction to clear in.
        if(statWatchChange == 0)
        {
            return;
        }
		aE.effectName = effectName;
		aE.statToCheck = statWatchName;
		// The threshold comes from the raw stat plus the change: RAW_HUNGER 20 with a change of 5
		// ends the effect once HUNGER reaches 25.
		aE.finalCheckValue = PlayerAttributes.Instance.GetAttribute("RAW_" + statWatchName) + statWatchChange;
        aE.arguments = args;
		if(statWatchChange > 0)
		{
			aE.checkAbove = true;
		}
		else if(statWatchChange < 0)
		{
			aE.checkAbove = false;
		}
		int index = effects.FindIndex(x => x.effectName == effectName);
        if(player != null)
        {
            // HYPERIMMUNE blocks these four sickness effects only for a character that has
            // PlayerAttributes.
            if(AbilityManager.Instance.HasAbility("HYPERIMMUNE"))
            {
                if(effectName == "DISEASED" || effectName == "POISONED" || effectName == "SEVERE_POISONED" || effectName == "FUNGAL_DISEASE")
                    return;
            }
        }
		if(index == -1)
		{
			effects.Add(aE);
            for(int fx = 0; fx < effectFX.Length; fx ++)
            {
                if(effectFX[fx].effectId == effectName)
                {
                    GameObject go = GameObject.Instantiate(effectFX[fx].effect) as GameObject;
                    AssetDonate a = go.GetComponent<AssetDonate>();
                    if(a != null)
                        a.Initialize();
                    effectFX[fx].reference = a;
                }
            }
		}
		else
		{
			if(effects[index].checkAbove && effects[index].finalCheckValue > aE.finalCheckValue)
				return;
			if(!effects[index].checkAbove && effects[index].finalCheckValue < aE.finalCheckValue)
				return;
			effects[index] = aE;
		}
		// The onApply destinations also run when an existing effect is refreshed, not only when it
		// is new.
		foreach(EventDestination e in effectsDictionary[effectName].onApplyDest)
		{
			if(e.StatCheck())
				e.ApplyAllInfluencesAndEffects();
		}
	}

	///<summary>Kills a status effect unconditionally.</summary>
	public void RemoveEffect(string effectName)
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return;
        
		// If nothing matches, Find returns a default struct and Remove does nothing; the onRemove
		// destinations are not called on this path.
		effects.Remove(effects.Find(x => x.effectName == effectName));
        EndEffectFX(effectName);
	}

    public void EndEffectFX(string effectName)
    {
        for(int fx = 0; fx < effectFX.Length; fx ++)
        {
            // Only the most recently spawned FX for each ID is stored, so earlier instances are
            // not ended here.
            if(effectFX[fx].effectId == effectName && effectFX[fx].reference != null)
            {
                effectFX[fx].reference.End();
            }
        }
    }

	///<summary>Get a list of the formatted active effect texts.</summary>
	public List<string> GetActiveEffectTexts(string type = "ALL")
	{
        if(PlayerAttributes.Instance.GetAttribute("DISABLE_STATUSEFFECTS") == 1.0f)
            return new List<string>();
		List<string> result = new List<string>();
		foreach(ActiveEffect a in effects)
		{
            // Effects with empty description text are left out, so they stay invisible on the
            // event screen.
            if(effectsDictionary[a.effectName].descriptionText != string.Empty && AffectsStat(effectsDictionary[a.effectName], type))
            {
                result.Add(ParseEffectText(a));
            }
		}
		return result;
	}

    // is stat being affected?
    public bool AffectsStat(StatusEffect s, string stat)
    {
        if(stat == "ALL")
        {
            // For "ALL", the four health-tier effects are excluded; any other value lists only
            // effects that modify that stat.
            if(s.effectID != "Healthy" && s.effectID != "Battered" && s.effectID != "Injured" && s.effectID != "Crippled")
                return true;
            else
                return false;
        }
        else
        {
            if(!s.affectsAttributes)
                return false;
            for(int i = 0; i < s.statEffects.Length; i ++)
            {
                if(s.statEffects[i].stat == stat)
                    return true;
            }
            return false;
        }
    }

	///<summary>Singleton from the copied data from the XMLParser.</summary>
    [ContextMenu("Update the Status Effects dictionary")]
    public void UpdateDictionary()
    {
        // The dictionary is static and only ever added to, so the first definition loaded for an
        // ID is kept across scenes.
        if(effectsDictionary == null)
        {
            effectsDictionary = new Dictionary<string, StatusEffect>();
        }
        for(int i = 0; i < allPossibleEffects.Length; i ++)
        {
            if(effectsDictionary.ContainsKey(allPossibleEffects[i].effectID))
                continue;
            
            effectsDictionary.Add(allPossibleEffects[i].effectID, allPossibleEffects[i]);
        }
    }

    public void AddAllStatusEffectFX()
    {
        foreach(ActiveEffect a in effects)
        {
            for(int fx = 0; fx < effectFX.Length; fx ++)
            {
                if(effectFX[fx].effectId == a.effectName)
                {
                    GameObject go = GameObject.Instantiate(effectFX[fx].effect) as GameObject;
                    AssetDonate donor = go.GetComponent<AssetDonate>();
                    if(donor != null)
                        donor.Initialize();
                    effectFX[fx].reference = donor;
                }
            }
        }
    }

	///<summary>Used in GetActiveEffectTexts, which is used for the event screen.</summary>
	public string ParseEffectText(ActiveEffect a)
	{
		string parsedText = effectsDictionary[a.effectName].descriptionText;
		// The remaining ticks are the distance to the threshold, which is negative for effects
		// that count downward.
		float effectVal = a.finalCheckValue - PlayerAttributes.Instance.GetAttribute(a.statToCheck);

		parsedText = parsedText.Replace("[REMAINING_TICKS]", effectVal.ToString());

        parsedText = ReplaceArguments(parsedText, a.arguments);
        
		return parsedText;
	}

    ///<summary>Used with arguments to status effect descriptions.</summary>
    public string ReplaceArguments(string desc, string args)
    {
        if(string.IsNullOrEmpty(args))
            return desc;
        
        // "[ARGUMENTS n]" takes the n-th piece when split on ';', and "[ARGUMENTS]" takes the
        // whole string.
        List<string> argsList = new List<string>(args.Split(';'));
        for(int i = 0; i < argsList.Count; i ++)
        {
            desc = desc.Replace("[ARGUMENTS " + i + "]", PlayerAttributes.RelaxString(argsList[i]));
        }
        desc = desc.Replace("[ARGUMENTS]", PlayerAttributes.RelaxString(args));
        
        return desc;
    }

	///<summary>Debugging stub.</summary>
	public void Blinded(string caller)
	{
		if(caller == "Enemy")
		{
			ActionManager.Instance.damageModPhysicalEnemy = 0;
		}
		if(caller == "Player")
		{
			ActionManager.Instance.damageModPhysicalPlayer = 0;
		}
	}

	///<summary>Debugging stub.</summary>
	public void BurnedOut(string caller)
	{
		if(caller == "Enemy")
		{
			ActionManager.Instance.pc.disallowedActions.Add("FIRE", "This element is temporarily locked.");
		}
		if(caller == "Player")
		{
			ActionManager.Instance.ai.disallowedActions.Add("FIRE");
		}
	}

    [ContextMenu("Save Status Effects as XML")]
    public void SaveStatusEffectsAsXML()
    {
        XMLParser.SaveStatusEffects(allPossibleEffects);
    }
}
