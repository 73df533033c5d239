/*
 * Keeps the treasure catalogue and the player's treasure state. One instance loads the catalogue
 * in Awake and indexes it by normalized id. Held counts, research and uses live in
 * PlayerAttributes under TREASURE_, TREASURE_RESEARCHED_ and TREASURE_USES_ keys, while
 * GlobalAttributes keeps TREASURE_COLLECTED_ at 0, 1 for new, or 2 once marked old. Earning,
 * removing, activating, researching and day changes run each treasure's costs of the matching
 * frequency, which check stat dependences and apply stat influences. Other methods build event
 * option arrays for the research, Darktooth and choose-one menus.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class TreasureManager : MonoBehaviour
{
	/// <summary>
	/// Keeps the first instance; a later one removes only this component, not its GameObject.
	/// Instance is assigned before the list is read, because TreasureInformation's parameterized
	/// constructor calls back through Instance.
	/// </summary>
	private void Awake()
	{
		if (TreasureManager.Instance != null)
		{
			UnityEngine.Object.Destroy(this);
			return;
		}
		TreasureManager.Instance = this;
		this.treasure_list = XMLParser.GetTreasureList();
		this.treasure_table = new Hashtable();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			// Keys are normalized, so "treasure_fang" and "FANG" both become FANG; a repeated id
			// keeps the last entry.
			this.treasure_table[this.AssertAttributeFormatting(treasureInformation.attribute_id)] = treasureInformation;
		}
	}

	/// <summary>
	/// Sets every treasure count to 1 rather than adding to it. With researched, it also marks each
	/// one researched; uses and costs are not touched.
	/// </summary>
	public void AddPlayerTreasures(bool researched)
	{
		for (int i = 0; i < this.treasure_list.Count; i++)
		{
			PlayerAttributes.Instance.SetAttribute("TREASURE_" + this.treasure_list[i].attribute_id, 1f);
			if (researched)
			{
				PlayerAttributes.Instance.SetAttribute("TREASURE_RESEARCHED_" + this.treasure_list[i].attribute_id, 1f);
			}
		}
	}

	/// <summary>
	/// Runs pickup or remove costs, plays the gain effect unless hidden, and updates collection
	/// marks. It writes no TREASURE_ count itself.
	/// </summary>
	public void EarnTreasure(string attribute_id, float amount = 1f)
	{
		// An id missing from the table gives null here, and the cost call below then throws.
		TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(attribute_id);
		// Compares the raw argument, so only the exact string "SHIN" takes the shiny branch;
		// "shin" or "TREASURE_SHIN" take the treasure branch.
		bool isShin = attribute_id == "SHIN";
		// The two checks are exclusive: a positive amount runs OnPickup costs, while zero or a
		// negative amount runs OnRemove costs.
		if (amount > 0f)
		{
			treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnPickup);
		}
		if (amount <= 0f)
		{
			treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnRemove);
		}
		if (!isShin)
		{
			// The animation is skipped while TEMP_HIDETREASURES is nonzero or the debug controller
			// hides treasure animations; the cost and save steps still run.
			if (PlayerAttributes.Instance.GetAttribute("TEMP_HIDETREASURES".ToUpper()) == 0f && (DebugController.instance == null || !DebugController.instance.hideTreasureAnimations))
			{
				TreasureGainManager treasureGain = FXManager.Instance.StartEffect("TreasureGain", string.Empty, string.Empty).GetComponent<TreasureGainManager>();
				treasureGain.info = this.GetTreasureInformation(attribute_id);
				treasureGain.amount = amount;
			}
		}
		else if (PlayerAttributes.Instance.GetAttribute("TEMP_HIDETREASURES".ToUpper()) == 0f && (DebugController.instance == null || !DebugController.instance.hideTreasureAnimations))
		{
			ShinyGainManager shinyGain = FXManager.Instance.StartEffect("ShinyGain", string.Empty, string.Empty).GetComponent<ShinyGainManager>();
			shinyGain.amount = amount;
			shinyGain.Initialize();
		}
		// Marks every treasure now held as collected in the global attributes.
		this.SaveAllPlayerTreasures();
	}

	/// <summary>
	/// Runs OnRemove costs before the count changes, so their dependences see the old count. The
	/// count is then lowered and clamped at zero: holding 2 and removing 3 leaves 0.
	/// </summary>
	public void RemoveTreasure(string attribute_id, float amount = 1f)
	{
		TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(attribute_id);
		treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnRemove);
		attribute_id = this.AssertAttributeFormatting(attribute_id);
		PlayerAttributes.Instance.SetAttribute("TREASURE_" + attribute_id, Mathf.Max(0f, this.HasTreasure(attribute_id) - amount));
	}

	/// <summary>
	/// Applies only the OnRemove costs; the held count is left unchanged.
	/// </summary>
	public void RemovePlayerTreasure(string attribute_id)
	{
		TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(attribute_id);
		treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnRemove);
	}

	/// <summary>
	/// Returns the held count, not a flag, and callers treat anything above 0 as held. The id is
	/// normalized first, so "treasure_fang" reads TREASURE_FANG.
	/// </summary>
	public float HasTreasure(string attribute_id)
	{
		attribute_id = this.AssertAttributeFormatting(attribute_id);
		return PlayerAttributes.Instance.GetAttribute("TREASURE_" + attribute_id);
	}

	/// <summary>
	/// Returns null for an id not in the table, since the Hashtable indexer gives null and the as
	/// cast keeps it.
	/// </summary>
	public TreasureManager.TreasureInformation GetTreasureInformation(string attribute_id)
	{
		attribute_id = this.AssertAttributeFormatting(attribute_id);
		return this.treasure_table[attribute_id] as TreasureManager.TreasureInformation;
	}

	/// <summary>
	/// Returns the shared entries from treasure_list, not copies, and rewrites each returned
	/// entry's attribute_id to normalized form as a side effect.
	/// </summary>
	public List<TreasureManager.TreasureInformation> GetAllPlayerTreasures()
	{
		List<TreasureManager.TreasureInformation> treasures = new List<TreasureManager.TreasureInformation>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			if (this.HasTreasure(treasureInformation.attribute_id) > 0f)
			{
				treasureInformation.attribute_id = this.AssertAttributeFormatting(treasureInformation.attribute_id);
				treasures.Add(treasureInformation);
			}
		}
		return treasures;
	}

	public void SaveAllPlayerTreasures()
	{
		List<TreasureManager.TreasureInformation> allPlayerTreasures = this.GetAllPlayerTreasures();
		foreach (TreasureManager.TreasureInformation treasureInformation in allPlayerTreasures)
		{
			// Only raises 0 to 1, so a treasure already at 2 is not made new again.
			if (GlobalAttributes.Instance.GetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id) == 0f)
			{
				GlobalAttributes.Instance.SetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id, 1f);
			}
		}
	}

	/// <summary>
	/// Turns every 1 into 2; treasures at 0 stay uncollected.
	/// </summary>
	public void SaveAllPlayerTreasuresAsOld()
	{
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			if (GlobalAttributes.Instance.GetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id) == 1f)
			{
				GlobalAttributes.Instance.SetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id, 2f);
			}
		}
	}

	public List<TreasureManager.TreasureInformation> GetAllCollectedTreasures(bool onlyNewTreasures = false)
	{
		List<TreasureManager.TreasureInformation> treasures = new List<TreasureManager.TreasureInformation>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			// Collected means 1 or 2; with onlyNewTreasures, only 1 passes.
			if (GlobalAttributes.Instance.GetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id) >= 1f && (!onlyNewTreasures || GlobalAttributes.Instance.GetAttribute("TREASURE_COLLECTED_" + treasureInformation.attribute_id) == 1f))
			{
				treasures.Add(treasureInformation);
			}
		}
		return treasures;
	}

	public List<TreasureManager.TreasureInformation> GetUsableTreasures()
	{
		List<TreasureManager.TreasureInformation> treasures = new List<TreasureManager.TreasureInformation>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			// Three checks must all pass: a count above 0; researched, or no research required;
			// and uses above 0, or maxUses of 0, which lets an unlimited treasure pass at any use
			// count. These keys use attribute_id as stored, without normalization.
			if (PlayerAttributes.Instance.GetAttribute("TREASURE_" + treasureInformation.attribute_id) > 0f && (PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + treasureInformation.attribute_id) == 1f || !treasureInformation.requiresResearchToUse) && (PlayerAttributes.Instance.GetAttribute("TREASURE_USES_" + treasureInformation.attribute_id) > 0f || treasureInformation.maxUses == 0f))
			{
				treasures.Add(treasureInformation);
			}
		}
		return treasures;
	}

	/// <summary>
	/// Builds one option per held, unresearched treasure other than SHIN, then appends a decline
	/// option. With none eligible, the array holds only the decline option.
	/// </summary>
	public EventOption[] ResearchOptions()
	{
		List<EventOption> options = new List<EventOption>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			if (treasureInformation.attribute_id != "SHIN" && this.HasTreasure(treasureInformation.attribute_id) > 0f && PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + treasureInformation.attribute_id) < 1f)
			{
				EventOption eventOption = new EventOption();
				eventOption.option_destinations = new EventDestination[1];
				eventOption.option_destinations[0] = new EventDestination();
				eventOption.option_text = "Spend a Sun researching the " + treasureInformation.name;
				eventOption.option_destinations[0].destination_ID = "DayTransition";
				eventOption.option_destinations[0].transition_type = "fade";
				// Choosing it sets TREASURE_RESEARCHED_<id> to 1 and moves to DayTransition with a
				// fade.
				eventOption.option_destinations[0].influences = new EventOptionStatInfluence[1];
				eventOption.option_destinations[0].influences[0] = new EventOptionStatInfluence();
				eventOption.option_destinations[0].influences[0].stat = "TREASURE_RESEARCHED_" + treasureInformation.attribute_id;
				eventOption.option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[0].influences[0].stat_influence = 1f;
				options.Add(eventOption);
			}
		}
		EventOption declineOption = new EventOption();
		// Two destinations: lair_treasure, guarded by ACT of at least 2, and lair_base with no
		// stat check. Both apply CloseTray.
		declineOption.option_destinations = new EventDestination[2];
		declineOption.option_destinations[0] = new EventDestination();
		declineOption.option_text = "Nothing this Sun.";
		declineOption.option_destinations[0].destination_ID = "lair_treasure";
		declineOption.option_destinations[0].transition_type = string.Empty;
		declineOption.option_destinations[0].effects_to_apply = new FXEffect[1];
		declineOption.option_destinations[0].effects_to_apply[0] = new FXEffect();
		declineOption.option_destinations[0].effects_to_apply[0].effect_id = "CloseTray";
		declineOption.option_destinations[0].stat_check = new EventOptionStatDependence[1];
		declineOption.option_destinations[0].stat_check[0] = new EventOptionStatDependence();
		declineOption.option_destinations[0].stat_check[0].stat = "ACT";
		declineOption.option_destinations[0].stat_check[0].stat_dependence_min = 2f;
		declineOption.option_destinations[1] = new EventDestination();
		declineOption.option_destinations[1].destination_ID = "lair_base";
		declineOption.option_destinations[1].transition_type = string.Empty;
		declineOption.option_destinations[1].effects_to_apply = new FXEffect[1];
		declineOption.option_destinations[1].effects_to_apply[0] = new FXEffect();
		declineOption.option_destinations[1].effects_to_apply[0].effect_id = "CloseTray";
		options.Add(declineOption);
		return options.ToArray();
	}

	/// <summary>
	/// Same selection as ResearchOptions, but each option sets researched and subtracts 5 from
	/// TREASURE_SHIN. It carries three destinations that differ only in target and ACT requirement.
	/// </summary>
	public EventOption[] DarktoothResearch()
	{
		List<EventOption> options = new List<EventOption>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			if (treasureInformation.attribute_id != "SHIN" && this.HasTreasure(treasureInformation.attribute_id) > 0f && PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + treasureInformation.attribute_id) < 1f)
			{
				EventOption eventOption = new EventOption();
				eventOption.option_destinations = new EventDestination[3];
				eventOption.option_destinations[0] = new EventDestination();
				eventOption.option_text = "Show Darktooth the " + treasureInformation.name + ". (5 treasures)";
				eventOption.option_destinations[0].destination_ID = "g016h_select";
				eventOption.option_destinations[0].influences = new EventOptionStatInfluence[2];
				eventOption.option_destinations[0].influences[0] = new EventOptionStatInfluence();
				eventOption.option_destinations[0].influences[0].stat = "TREASURE_RESEARCHED_" + treasureInformation.attribute_id;
				eventOption.option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[0].influences[0].stat_influence = 1f;
				eventOption.option_destinations[0].influences[1] = new EventOptionStatInfluence();
				eventOption.option_destinations[0].influences[1].stat = "TREASURE_SHIN";
				eventOption.option_destinations[0].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
				eventOption.option_destinations[0].influences[1].stat_influence = -5f;
				// First destination needs TREASURE_SHIN of at least 5 and ACT of at least 3.
				eventOption.option_destinations[0].stat_check = new EventOptionStatDependence[2];
				eventOption.option_destinations[0].stat_check[0] = new EventOptionStatDependence();
				eventOption.option_destinations[0].stat_check[0].stat = "TREASURE_SHIN";
				eventOption.option_destinations[0].stat_check[0].stat_dependence_min = 5f;
				eventOption.option_destinations[0].stat_check[1] = new EventOptionStatDependence();
				eventOption.option_destinations[0].stat_check[1].stat = "ACT";
				eventOption.option_destinations[0].stat_check[1].stat_dependence_min = 3f;
				eventOption.option_destinations[1] = new EventDestination();
				eventOption.option_destinations[1].destination_ID = "g016h_select";
				eventOption.option_destinations[1].influences = new EventOptionStatInfluence[2];
				eventOption.option_destinations[1].influences[0] = new EventOptionStatInfluence();
				eventOption.option_destinations[1].influences[0].stat = "TREASURE_RESEARCHED_" + treasureInformation.attribute_id;
				eventOption.option_destinations[1].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[1].influences[0].stat_influence = 1f;
				eventOption.option_destinations[1].influences[1] = new EventOptionStatInfluence();
				eventOption.option_destinations[1].influences[1].stat = "TREASURE_SHIN";
				eventOption.option_destinations[1].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
				eventOption.option_destinations[1].influences[1].stat_influence = -5f;
				// Second is the same with ACT of at least 2.
				eventOption.option_destinations[1].stat_check = new EventOptionStatDependence[2];
				eventOption.option_destinations[1].stat_check[0] = new EventOptionStatDependence();
				eventOption.option_destinations[1].stat_check[0].stat = "TREASURE_SHIN";
				eventOption.option_destinations[1].stat_check[0].stat_dependence_min = 5f;
				eventOption.option_destinations[1].stat_check[1] = new EventOptionStatDependence();
				eventOption.option_destinations[1].stat_check[1].stat = "ACT";
				eventOption.option_destinations[1].stat_check[1].stat_dependence_min = 2f;
				eventOption.option_destinations[2] = new EventDestination();
				eventOption.option_destinations[2].destination_ID = "darktoothk_select";
				eventOption.option_destinations[2].influences = new EventOptionStatInfluence[2];
				eventOption.option_destinations[2].influences[0] = new EventOptionStatInfluence();
				eventOption.option_destinations[2].influences[0].stat = "TREASURE_RESEARCHED_" + treasureInformation.attribute_id;
				eventOption.option_destinations[2].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[2].influences[0].stat_influence = 1f;
				eventOption.option_destinations[2].influences[1] = new EventOptionStatInfluence();
				eventOption.option_destinations[2].influences[1].stat = "TREASURE_SHIN";
				eventOption.option_destinations[2].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Add;
				eventOption.option_destinations[2].influences[1].stat_influence = -5f;
				// Third needs only the 5 TREASURE_SHIN and leads to darktoothk_select.
				eventOption.option_destinations[2].stat_check = new EventOptionStatDependence[1];
				eventOption.option_destinations[2].stat_check[0] = new EventOptionStatDependence();
				eventOption.option_destinations[2].stat_check[0].stat = "TREASURE_SHIN";
				eventOption.option_destinations[2].stat_check[0].stat_dependence_min = 5f;
				options.Add(eventOption);
			}
		}
		// Always appended last, after any treasure options, and it changes no stats.
		EventOption cancelOption = new EventOption();
		cancelOption.option_destinations = new EventDestination[1];
		cancelOption.option_destinations[0] = new EventDestination();
		cancelOption.option_text = "Nevermind...";
		cancelOption.option_destinations[0].destination_ID = "darktooth";
		cancelOption.option_destinations[0].start_on_break_number = 1;
		options.Add(cancelOption);
		return options.ToArray();
	}

	/// <summary>
	/// Lists every held treasure except SHIN, with no cancel option, so with none held the array is
	/// empty. Each option leads to the location stored in TEMP_TREASURE_CHOICE_LOCATION.
	/// </summary>
	public EventOption[] ChooseOneTreasure()
	{
		List<EventOption> options = new List<EventOption>();
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			if (treasureInformation.attribute_id != "SHIN" && this.HasTreasure(treasureInformation.attribute_id) > 0f)
			{
				EventOption eventOption = new EventOption();
				eventOption.option_destinations = new EventDestination[1];
				eventOption.option_destinations[0] = new EventDestination();
				eventOption.option_text = treasureInformation.name;
				eventOption.option_destinations[0].destination_ID = PlayerAttributes.Instance.GetAttributeString("TEMP_TREASURE_CHOICE_LOCATION");
				eventOption.option_destinations[0].transition_type = string.Empty;
				eventOption.option_destinations[0].influences = new EventOptionStatInfluence[2];
				eventOption.option_destinations[0].influences[0] = new EventOptionStatInfluence();
				// REMOVE_ALL_TREASURES is listed before the chosen treasure's count is set to 1.
				eventOption.option_destinations[0].influences[0].stat = "REMOVE_ALL_TREASURES";
				eventOption.option_destinations[0].influences[0].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[0].influences[0].stat_influence = 1f;
				eventOption.option_destinations[0].influences[1] = new EventOptionStatInfluence();
				eventOption.option_destinations[0].influences[1].stat = "TREASURE_" + treasureInformation.attribute_id;
				eventOption.option_destinations[0].influences[1].stat_behavior = EventOptionStatInfluence.InfluenceType.Set;
				eventOption.option_destinations[0].influences[1].stat_influence = 1f;
				options.Add(eventOption);
			}
		}
		return options.ToArray();
	}

	/// <summary>
	/// Editor context-menu helper that logs name, count, uses and researched value for each held
	/// treasure.
	/// </summary>
	[ContextMenu("Print Player Treasures")]
	public void PrintPlayerTreasures()
	{
		List<TreasureManager.TreasureInformation> allPlayerTreasures = this.GetAllPlayerTreasures();
		using (List<TreasureManager.TreasureInformation>.Enumerator enumerator = allPlayerTreasures.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TreasureManager.TreasureInformation treasureInformation = enumerator.Current;
				global::UnityEngine.Debug.Log(string.Concat(new object[]
				{
					treasureInformation.name,
					" ",
					PlayerAttributes.Instance.GetAttribute("TREASURE_" + treasureInformation.attribute_id),
					" ",
					PlayerAttributes.Instance.GetAttribute("TREASURE_USES_" + treasureInformation.attribute_id),
					" ",
					PlayerAttributes.Instance.GetAttribute("TREASURE_RESEARCHED_" + treasureInformation.attribute_id)
				}));
			}
		}
	}

	/// <summary>
	/// Runs Daily costs once for each held treasure; TriggerDailyTreasureEffects calls this from
	/// its Start.
	/// </summary>
	public void ApplyEffectsOnDayTransition()
	{
		List<TreasureManager.TreasureInformation> allPlayerTreasures = this.GetAllPlayerTreasures();
		using (List<TreasureManager.TreasureInformation>.Enumerator enumerator = allPlayerTreasures.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				TreasureManager.TreasureInformation treasureInformation = enumerator.Current;
				treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.Daily);
			}
		}
	}

	/// <summary>
	/// Does nothing unless the treasure is held. Otherwise it shows the activation text when that
	/// differs from the empty string, then runs OnActivate costs.
	/// </summary>
	public void ActivateTreasure(string attribute_id)
	{
		if (this.HasTreasure(attribute_id) > 0f)
		{
			TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(attribute_id);
			if (treasureInformation.activationMessage != string.Empty)
			{
				HiddenObjectRegistry.Instance.PriorityBarrier.ShowPriorityText(treasureInformation.activationMessage, false);
			}
			this.GetTreasureInformation(attribute_id).ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnActivate);
		}
	}

	/// <summary>
	/// Uppercases and strips one leading TREASURE_: "treasure_fang" becomes FANG and
	/// "TREASURE_TREASURE_X" becomes TREASURE_X. At least one character must follow the prefix, so
	/// the bare "TREASURE_" comes back unchanged.
	/// </summary>
	private string AssertAttributeFormatting(string s)
	{
		s = s.ToUpper();
		if (s.Length > "TREASURE_".Length && s.Substring(0, "TREASURE_".Length) == "TREASURE_")
		{
			s = s.Substring("TREASURE_".Length);
		}
		return s;
	}

	public bool IsResearchable(string attribute)
	{
		TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(attribute);
		return treasureInformation.isResearchable;
	}

	/// <summary>
	/// Runs OnResearch costs only when is_researched is true; the researched attribute itself is
	/// not written here.
	/// </summary>
	public void ResearchTreasure(string id, bool is_researched)
	{
		TreasureManager.TreasureInformation treasureInformation = this.GetTreasureInformation(id);
		if (is_researched)
		{
			treasureInformation.ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency.OnResearch);
		}
	}

	/// <summary>
	/// Editor helper that builds an event_option text block per treasure, each offering it at
	/// destination f013offer and setting TEMP_F13_SELECTED, TEMP_F13_VALUE and
	/// TEMP_F13_SELECTED_NAME. The result goes to treasure_text and to the log.
	/// </summary>
	[ContextMenu("Treasure list")]
	public void GenerateTreasureList()
	{
		string text = string.Empty;
		foreach (TreasureManager.TreasureInformation treasureInformation in this.treasure_list)
		{
			text += "<event_option>\n";
			text = text + "\t<option_text>Offer the " + treasureInformation.name + ".</option_text>\n";
			text += "\t<appearance_groups>\n";
			text += "\t\t<appearance_dependencies>\n";
			text += "\t\t\t<dependence>\n";
			text = text + "\t\t\t\t<stat>TREASURE_" + treasureInformation.attribute_id + "</stat>\n";
			text = string.Concat(new object[]
			{
				text,
				"\t\t\t\t<min>",
				1,
				"</min>"
			});
			text += "\t\t\t</dependence>\n";
			text += "\t\t</appearance_dependencies>\n";
			text += "\t</appearance_groups>\n";
			text += "\t<destinations>\n";
			text += "\t\t<destination>\n";
			text += "\t\t\t<destination_id>f013offer</destination_id>\n";
			text += "\t\t\t<influences>\n";
			text += "\t\t\t\t<influence>\n";
			text += "\t\t\t\t\t<stat>TEMP_F13_SELECTED</stat>\n";
			text += "\t\t\t\t\t<type>set</type>\n";
			text = text + "\t\t\t\t\t<influencer>,TREASURE_" + treasureInformation.attribute_id + "</influencer>\n";
			text += "\t\t\t\t</influence>\n";
			text += "\t\t\t\t<influence>\n";
			text += "\t\t\t\t\t<stat>TEMP_F13_VALUE</stat>\n";
			text += "\t\t\t\t\t<type>set</type>\n";
			text = text + "\t\t\t\t\t<offset>" + treasureInformation.value + "</offset>\n";
			text += "\t\t\t\t</influence>\n";
			text += "\t\t\t\t<influence>\n";
			text += "\t\t\t\t\t<stat>TEMP_F13_SELECTED_NAME</stat>\n";
			text += "\t\t\t\t\t<type>set</type>\n";
			text = text + "\t\t\t\t\t<offset>," + treasureInformation.name + "</offset>\n";
			text += "\t\t\t\t</influence>\n";
			text += "\t\t\t</influences>\n";
			text += "\t\t</destination>\n";
			text += "\t</destinations>\n";
			text += "</event_option>\n";
		}
		this.treasure_text = text;
		global::UnityEngine.Debug.Log(text);
	}

	/// <summary>
	/// Keys the table by attribute_id as given. GetTreasureInformation normalizes before lookup, so
	/// only an already normalized id can be found again.
	/// </summary>
	public void InsertTreasureInformation(TreasureManager.TreasureInformation treasure)
	{
		this.treasure_list.Add(treasure);
		this.treasure_table[treasure.attribute_id] = treasure;
	}

	/// <summary>
	/// Writes the current list, including entries inserted at runtime, back through XMLParser.
	/// </summary>
	[ContextMenu("Save Treasure to XML")]
	public void SaveAllTreasureToXML()
	{
		XMLParser.SaveTreasureList(this.treasure_list.ToArray());
	}

	/// <summary>
	/// Catalogue in load order; every scan and menu builder iterates it.
	/// </summary>
	public List<TreasureManager.TreasureInformation> treasure_list;

	/// <summary>
	/// Lookup from normalized attribute id to entry, filled in Awake.
	/// </summary>
	public Hashtable treasure_table;

	public static TreasureManager Instance;

	/// <summary>
	/// Last text built by GenerateTreasureList.
	/// </summary>
	public string treasure_text;

	/// <summary>
	/// Catalogue entry for one treasure; the same object is shared by treasure_list, treasure_table
	/// and every list the manager returns.
	/// </summary>
	[Serializable]
	public class TreasureInformation
	{
		/// <summary>
		/// Sets stackable to false, overriding the field's true initializer, and gives costs an
		/// empty array so ApplyCostsOn does nothing.
		/// </summary>
		public TreasureInformation()
		{
			this.attribute_id = string.Empty;
			this.attribute_id = string.Empty;
			this.name = string.Empty;
			this.image = string.Empty;
			this.description = string.Empty;
			this.value = 0f;
			this.stackable = false;
			this.is_tail_treasure = false;
			this.costs = new TreasureManager.TreasureInformation.Cost[0];
		}

		/// <summary>
		/// Normalizes the id through TreasureManager.Instance, so the manager must exist first.
		/// costs is not assigned here and must be set before ApplyCostsOn runs;
		/// requiresResearchToUse and isResearchable keep their true initializers.
		/// </summary>
		public TreasureInformation(string attribute_id, string name, string image, string description, float value, bool stackable, bool is_tail_treasure)
		{
			attribute_id = TreasureManager.Instance.AssertAttributeFormatting(attribute_id);
			this.attribute_id = attribute_id;
			this.name = name;
			this.image = image;
			this.description = description;
			this.value = value;
			this.stackable = stackable;
			this.is_tail_treasure = is_tail_treasure;
		}

		/// <summary>
		/// For each cost whose frequency matches, evaluates every dependence and, only if all hold,
		/// applies its influences in list order. A cost with no dependences always applies.
		/// </summary>
		public void ApplyCostsOn(TreasureManager.TreasureInformation.CostFrequency frequency)
		{
			foreach (TreasureManager.TreasureInformation.Cost cost in this.costs)
			{
				bool dependencesMet = true;
				if (cost.frequency == frequency)
				{
					global::UnityEngine.Debug.Log(cost.influence.Count);
					for (int j = 0; j < cost.dependences.Count; j++)
					{
						// No early exit: the remaining dependences are still evaluated after one
						// fails.
						if (!cost.dependences[j].CalculateOutcome())
						{
							dependencesMet = false;
						}
					}
					if (dependencesMet)
					{
						for (int k = 0; k < cost.influence.Count; k++)
						{
							global::UnityEngine.Debug.Log(cost.influence[k].stat);
							cost.influence[k].ApplyInfluence();
						}
					}
				}
			}
		}

		public string attribute_id;

		public string image = string.Empty;

		public string name;

		public Sprite imageSprite;

		[TextArea]
		public string description;

		[TextArea]
		public string researchedDesc;

		[TextArea]
		public string depletedDesc;

		/// <summary>
		/// GenerateTreasureList writes this as the TEMP_F13_VALUE offset.
		/// </summary>
		public float value;

		public bool stackable = true;

		public bool is_tail_treasure;

		/// <summary>
		/// When true, GetUsableTreasures also requires TREASURE_RESEARCHED_&lt;id&gt; to equal 1.
		/// </summary>
		public bool requiresResearchToUse = true;

		/// <summary>
		/// 0 means no use limit in GetUsableTreasures; otherwise TREASURE_USES_&lt;id&gt; must be
		/// above 0.
		/// </summary>
		public float maxUses;

		public bool isResearchable = true;

		public bool combatAction;

		[TextArea]
		public string activationMessage;

		public TreasureManager.TreasureInformation.Cost[] costs;

		/// <summary>
		/// Selects when a cost fires; the manager calls ApplyCostsOn with Daily, OnPickup,
		/// OnRemove, OnActivate and OnResearch.
		/// </summary>
		public enum CostFrequency
		{
			Daily,
			OnPickup,
			OnRemove,
			OnChange,
			OnActivate,
			OnResearch
		}

		[Serializable]
		public class Cost
		{
			public Cost()
			{
			}

			/// <summary>
			/// Returns the enum member's name, which SetFrequencyByString accepts back.
			/// </summary>
			public string GetFrequencyAsString()
			{
				switch (this.frequency)
				{
				case TreasureManager.TreasureInformation.CostFrequency.Daily:
					return "Daily";
				case TreasureManager.TreasureInformation.CostFrequency.OnPickup:
					return "OnPickup";
				case TreasureManager.TreasureInformation.CostFrequency.OnRemove:
					return "OnRemove";
				case TreasureManager.TreasureInformation.CostFrequency.OnChange:
					return "OnChange";
				case TreasureManager.TreasureInformation.CostFrequency.OnActivate:
					return "OnActivate";
				case TreasureManager.TreasureInformation.CostFrequency.OnResearch:
					return "OnResearch";
				default:
					return string.Empty;
				}
			}

			/// <summary>
			/// Matching is case-sensitive; an unknown string leaves frequency as it was, which is
			/// Daily for a new Cost.
			/// </summary>
			public void SetFrequencyByString(string frequency)
			{
				switch (frequency)
				{
				case "Daily":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.Daily;
					break;
				case "OnPickup":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.OnPickup;
					break;
				case "OnRemove":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.OnRemove;
					break;
				case "OnChange":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.OnChange;
					break;
				case "OnActivate":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.OnActivate;
					break;
				case "OnResearch":
					this.frequency = TreasureManager.TreasureInformation.CostFrequency.OnResearch;
					break;
				}
			}

			public List<EventOptionStatDependence> dependences;

			public List<EventOptionStatInfluence> influence;

			public TreasureManager.TreasureInformation.CostFrequency frequency;
		}
	}

	/// <summary>
	/// Serializable holder of a count, a researched flag and remaining uses, defaulting to zero and
	/// false.
	/// </summary>
	[Serializable]
	public class LocalTreasureData
	{
		public LocalTreasureData(float amt = 0f, bool researched = false, float uses = 0f)
		{
			this.amount = amt;
			this.isResearched = researched;
			this.usesRemaining = uses;
		}

		public float amount;

		public bool isResearched;

		public float usesRemaining;
	}
}
