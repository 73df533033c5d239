/*
 * Holds the catalog of prey animals and fills a menu page whose content grows with the player's
 * mastery of the chosen animal. Awake indexes the serialized list by upper-cased attribute id
 * before OnEnable initializes the sibling MiddleManager. SendToMiddleManager then writes the name,
 * image, silhouette ratio and a description built against PreyMasteryManager's thresholds. It also
 * sets the gem stats and refreshes child MasteryGoldifier components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class KnowledgeManager : MonoBehaviour {

	[System.Serializable]
	public class AnimalInformation {
		public string attribute_id;
		public string mastery_id;
		public string name;
		public string image = string.Empty;
		public Sprite img;
		public Sprite spiritLine;
		public string color = "FFFFFF";
		public string description; 	// If sufficently mastered
		public string baseDescription;
		public float fire;
		public float water;
		public float earth;
		public float air;
		public string[] attackPattern;
	}

	public static KnowledgeManager Instance;

	public List<AnimalInformation> animal_list;

	[TextArea]
	public string defaultDescription;

	// Tracking data
	public string current_prey = string.Empty;
	/// <summary>
	/// Keyed by upper-cased attribute_id; a missing key yields null.
	/// </summary>
	public Hashtable animal_table;
	public PreyGemUIUpdater gemUIUpdater;
	public float currentPreyMastery;

	void Awake() {
		Instance = this;
		animal_table = new Hashtable();
		foreach (AnimalInformation animal in animal_list) {
			// Keyed as lookups format it, and before OnEnable asks MiddleManager for a page.
			animal_table[AssertAttributeFormatting(animal.attribute_id)] = animal;
		}
	}

	void OnEnable() {
		GetComponent<MiddleManager>().Initialize();
	}

	public AnimalInformation GetAnimalInformation(string attribute_id) {
		attribute_id = AssertAttributeFormatting(attribute_id);
		return animal_table[attribute_id] as AnimalInformation;
	}

	/// <summary>
	/// Linear scan comparing the upper-cased input with each mastery_id as stored; returns null
	/// when none matches.
	/// </summary>
	public AnimalInformation GetAnimalInformationMastery(String mastery_id) {
		mastery_id = AssertAttributeFormatting(mastery_id);
		foreach (AnimalInformation animal in animal_table.Values) {
			if (animal.mastery_id == mastery_id) {
				return animal;
			}
		}
		return null;
	}

	public string AssertAttributeFormatting(string s) {
		s = s.ToUpper();
		return s;
	}

	public void SendToMiddleManager(string input) {
		if (animal_table[AssertAttributeFormatting(input)] == null) {
			Debug.LogError("I don't know what a " + AssertAttributeFormatting(input) + " is.");
			return;
		}
		MiddleManager mm = GetComponent<MiddleManager>();
		AnimalInformation animal = GetAnimalInformation(input);
		float mastery = PlayerAttributes.Instance.GetAttribute(animal.mastery_id + "_MASTERY");
		float all = PlayerAttributes.Instance.GetAttribute("ALL_MASTERY");
		// Own mastery 3 and ALL_MASTERY 5 give 5.
		currentPreyMastery = Mathf.Max(mastery, all);
		current_prey = input;

		string desc = animal.baseDescription;
		// Mastery 5 with a complete level of 10 gives 0.5; nothing caps it at 1.
		float mvalue = currentPreyMastery / PreyMasteryManager.Instance.mastery_complete_level;

		// It's done, it's unlocked!!!
		if (currentPreyMastery >= PreyMasteryManager.Instance.mastery_complete_level) {
			mm.additionalSprite = animal.spiritLine;
		} else {
			mm.additionalSprite = null;
		}

		// Attack Pattern
		if (currentPreyMastery >= PreyMasteryManager.Instance.mastery_sequence_level 
		&& animal.attackPattern.Length > 0) {
			// Shown only past the sequence level and when the entry lists at least one attack.
			desc += "<center>Attack Pattern\n";
			desc += ("<size 400>" 
			+ PreyCombatPatternDisplay.GenerateAttackPattern(animal.attackPattern, 4, false) 
			+ "</size>");
			desc += "\n</center>";
		}

		if (currentPreyMastery >= PreyMasteryManager.Instance.mastery_stats_level) {
			gemUIUpdater.SetGemStats(true, animal.fire, animal.water, animal.earth, animal.air);
		} else {
			gemUIUpdater.SetGemStats(false, 0f, 0f, 0f, 0f);
		}
		
		if (currentPreyMastery >= PreyMasteryManager.Instance.mastery_history_level) {
			desc += (animal.description);
		} else {
			desc += (defaultDescription);
		}

		mm.imageSilhouette = mvalue;
		mm.itemName = animal.name;
		mm.description = desc;
		// An assigned sprite wins and clears the path; otherwise the page loads by path.
		if (animal.img != null) {
			mm.imagePath = string.Empty;
			mm.image = animal.img;
		} else {
			mm.imagePath = "MenuPrey/" + animal.image;
			mm.image = null;
		}

		Component[] goldifiers = GetComponentsInChildren(typeof(MasteryGoldifier));
		if (goldifiers != null) {
			foreach (MasteryGoldifier g in goldifiers) {
				g.UpdateColor();
			}
		}
	}

	public void InsertAnimalInformation(AnimalInformation animal) {
		// Lookups read animal_table, not this list, which Awake indexed once.
		animal_list.Add(animal);
		// The table is written as given; it exists once Awake has run.
		animal_table[animal.attribute_id] = animal;
	}
}
