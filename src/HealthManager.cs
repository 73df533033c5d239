/*
 * Applies damage and enforces health limits for either the player or a prey creature, depending on
 * which component is on the same object. For the player, two coroutines restart themselves and
 * watch the shared PlayerAttributes store. One moves the pending damage attributes into HEALTH
 * through armor, immunity and friend-sharing rules; the other handles death and caps HEALTH at
 * RAW_EARTH. Prey instead take damage through direct Damage calls, with armor and immunities read
 * from PreyInformation.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HealthManager:MonoBehaviour {

	/// <summary>
	/// Only tested for null: its presence marks this object as the player, while the values
	/// themselves are read through PlayerAttributes.Instance.
	/// </summary>
	private PlayerAttributes player;
	/// <summary>
	/// Target of Damage and CheckImmunities when no PlayerAttributes is present; UpdatePrey can
	/// replace it at runtime.
	/// </summary>
	private PreyInformation prey;
	public StatusEffectsManager status;
	private ParticleRandomSpawner spawner;

	[Header ("Damage animation")]
	public ParticleRandomSpawner.AreaDefinition[] areasToSpawnSlashes;
	public GameObject slash;
	private bool hasArmor1 = false;

	void Start() {
		player = GetComponent<PlayerAttributes>();
		prey = GetComponentInChildren<PreyInformation>();

		if (player != null) {
			StartCoroutine(WatchPlayerDamage());
			StartCoroutine(WatchPlayerHealth());
		}

		spawner = GetComponent<ParticleRandomSpawner>();
	}

	public void UpdatePrey(PreyInformation p) {
		prey = p;
	}

	/// <summary>
	/// Waits for pending damage while in game, applies it, then starts a fresh copy of itself.
	/// Because ApplyDamage zeroes all five attributes, the next wait only ends when new damage is
	/// queued.
	/// </summary>
	IEnumerator WatchPlayerDamage() {
		yield return new WaitUntil(() => 
			(PlayerAttributes.Instance.GetAttribute("DAMAGE") != 0 || PlayerAttributes.Instance.GetAttribute("DAMAGE_FORCED") != 0 || PlayerAttributes.Instance.GetAttribute("DAMAGE_FIRE") != 0 || PlayerAttributes.Instance.GetAttribute("DAMAGE_ARCANE") != 0 || PlayerAttributes.Instance.GetAttribute("DAMAGE_MIND") != 0)
			&& PlayerAttributes.Instance.GetAttribute("IN_GAME") == 1);
		ApplyDamage();
		StartCoroutine(WatchPlayerDamage());
	}

	public void ApplyDamage() {
		if (status == null){
			status = GetComponent<StatusEffectsManager>();
		}
		// Each pending amount is read and reset to zero before use, so the watcher's condition
		// clears and the same damage is not applied twice.
		float tempForcedDamage = PlayerAttributes.Instance.GetAttribute("DAMAGE_FORCED");
		PlayerAttributes.Instance.SetAttribute("DAMAGE_FORCED", 0);
		float tempRawDamage = PlayerAttributes.Instance.GetAttribute("DAMAGE");
		PlayerAttributes.Instance.SetAttribute("DAMAGE", 0);
		float tempRawFire = PlayerAttributes.Instance.GetAttribute("DAMAGE_FIRE");
		PlayerAttributes.Instance.SetAttribute("DAMAGE_FIRE", 0);
		float tempRawArcane = PlayerAttributes.Instance.GetAttribute("DAMAGE_ARCANE");
		PlayerAttributes.Instance.SetAttribute("DAMAGE_ARCANE", 0);
		float tempRawMind = PlayerAttributes.Instance.GetAttribute("DAMAGE_MIND");
		PlayerAttributes.Instance.SetAttribute("DAMAGE_MIND", 0);

		float totalFriendship = PlayerAttributes.Instance.GetAttribute("FRIENDSHIP_TOTAL");
		float friendshipStrength = PlayerAttributes.Instance.GetAttribute("FRIENDSHIP_STRENGTH");
		int numOfFriends = RachelFriendshipManager.GetNumberOfFriends(totalFriendship, friendshipStrength);
		float friendshipSharing = PlayerAttributes.Instance.GetAttribute("FRIENDSHIP_SHARING");
		// Attribute determines how much will actually be shared with friends, ranging from 0 to 1.
		// 0 = none
		// 1 = total
		if (friendshipSharing > 0) {
			// Any positive setting is replaced by an even split over the player and friends: with
			// 3 friends it becomes 1 / (3 + 1) = 0.25.
			friendshipSharing = 1f / ((float) numOfFriends + 1);
		}

		tempRawDamage = ReducePhysicalDamage(tempRawDamage);
		// Forced damage skips armor and friend sharing and is subtracted as given.
		PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - tempForcedDamage);
		
		if (spawner != null) {
			spawner.RandomizeSpawning(areasToSpawnSlashes, slash, tempForcedDamage, 0.1f, true, 0);
		}

		// Friendship mechanics for physical damage
		RachelFriendshipManager.GetDamageDealtToFriends(ref tempRawDamage, ref totalFriendship, friendshipStrength, friendshipSharing);
		// The sharing call takes the damage and totalFriendship by ref, so HEALTH loses whatever
		// amount it leaves. Each damage type below repeats this with the running friendship total.
		PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - tempRawDamage);

		if (spawner != null) {
			spawner.RandomizeSpawning(areasToSpawnSlashes, slash, tempRawDamage, 0.1f, true, 0);
		}

		// Either the INNER_BLAZE ability or the DARKSPINE_IMMUNITY effect cancels all fire damage
		// before sharing.
		if (AbilityManager.Instance.HasAbility("INNER_BLAZE")) {
			tempRawFire = 0f;
		}
		if (status.HasEffect("DARKSPINE_IMMUNITY")) {
			tempRawFire = 0f;
		}
		RachelFriendshipManager.GetDamageDealtToFriends(ref tempRawFire, ref totalFriendship, friendshipStrength, friendshipSharing);
		PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - tempRawFire);

		// No resistance to arcane at the moment

		RachelFriendshipManager.GetDamageDealtToFriends(ref tempRawArcane, ref totalFriendship, friendshipStrength, friendshipSharing);
		PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - tempRawArcane);

		if (status.HasEffect("ENRAGED")) {
			tempRawMind = 0f;
		}

		RachelFriendshipManager.GetDamageDealtToFriends(ref tempRawMind, ref totalFriendship, friendshipStrength, friendshipSharing);
		PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - tempRawMind);


		// This is separate since in theory it gets healed. 
		// In later cases, healing can be akin to damaging the opposite type.
		PlayerAttributes.Instance.SetAttribute("FRIENDSHIP_TOTAL", totalFriendship);
	}

	/// <summary>
	/// Flat physical reduction by the player's best armor: 10 for ARMOR_2, 5 for ARMOR_1, otherwise
	/// 1. Positive hits never drop below 1: 8 with ARMOR_2 gives -2, raised to 1, and 8 with
	/// ARMOR_1 gives 3. Zero or negative input is returned unchanged.
	/// </summary>
	public float ReducePhysicalDamage(float damage) {
		if (AbilityManager.Instance.HasAbility("ARMOR_2")) {
			if (damage > 0) {
				damage -= 10;
				if (damage <= 0) {
					damage = 1;
				}
			}
		} else if (AbilityManager.Instance.HasAbility("ARMOR_1")) {
			if (damage > 0) {
				damage -= 5;
				if (damage <= 0) {
					damage = 1;
				}
			}
		} else {
			if (damage > 0) {
				damage -= 1;
				if (damage <= 0) {
					damage = 1;
				}
			}
		}
		return damage;
	}
	
	/// <summary>
	/// Wakes when HEALTH is at or below zero or above RAW_EARTH, but not while DEATH_LOCK is
	/// nonzero.
	/// </summary>
	IEnumerator WatchPlayerHealth() {
		yield return new WaitUntil(() => 
			(PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0 
			|| PlayerAttributes.Instance.GetAttribute("HEALTH") > PlayerAttributes.Instance.GetAttribute("RAW_EARTH")) 
			&& PlayerAttributes.Instance.GetAttribute("DEATH_LOCK") == 0);
		bool repeat = true;
		// With a nonzero RAW_EARTH, a lethal hit either hands control to the Death event option,
		// ending this watcher, or leaves the player at 1 health and keeps watching.
		if (PlayerAttributes.Instance.GetAttribute("RAW_EARTH") != 0 && PlayerAttributes.Instance.GetAttribute("HEALTH") <= 0) {
			if (EventChanger.Instance.HasActivatableOption("Death")) {
				yield return new WaitUntil(() => EventChanger.Instance.ActivateOption("Death", true));
				repeat = false;
			} else {
				PlayerAttributes.Instance.SetAttribute("HEALTH", 1);
				repeat = true;
			}
		}
		// Health above the RAW_EARTH cap is cut back to it.
		if (PlayerAttributes.Instance.GetAttribute("HEALTH") > PlayerAttributes.Instance.GetAttribute("RAW_EARTH")) {
			PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("RAW_EARTH"));
		}
		if (repeat) {
			StartCoroutine(WatchPlayerHealth());
		}
	}

	/// <summary>
	/// The player loses the amount unmodified. Prey go through type-specific rules, and
	/// IMMUNE_TO_DAMAGE then overrides everything with zero.
	/// </summary>
	public void Damage(float damage, ActionManager.Damage.damageType type, bool weakenResistances = false) {
		if (player != null) {
			PlayerAttributes.Instance.SetAttribute("HEALTH", PlayerAttributes.Instance.GetAttribute("HEALTH") - damage);
		} else if (prey != null) {
			if (type == ActionManager.Damage.damageType.Physical) {
				if (prey.HasAbility("ARMOR_2") && !weakenResistances) {
					// weakenResistances disables armor. For example, 12 physical against ARMOR_1
					// becomes 7, and 3 against ARMOR_2 becomes -7, raised to 1.
					damage -= 10;
				} else if (prey.HasAbility("ARMOR_1") && !weakenResistances) {
					damage -= 5;
				}
				damage = Mathf.Max(damage, 1);
			} else if (type == ActionManager.Damage.damageType.Fire) {
				if (prey.HasAbility("IMMUNE_TO_FIRE")) {
					damage = 0;
				}
				if (status == null) {
					status = GetComponent<StatusEffectsManager>();
				}
				if (status.HasEffect("DARKSPINE_IMMUNITY")) {
					damage = 0;
				}
				if (prey.HasAbility("RESIST_FIRE")) {
					if (weakenResistances) {
						damage *= 1.5f;
					}
					// Resistance halves and rounds up, with a floor of 1: 7 becomes 4. With
					// weakened resistances, 7 first becomes 10.5, giving 6.
					damage = Mathf.Max(Mathf.Ceil(0.5f * damage), 1);
				}
			} else if (type == ActionManager.Damage.damageType.Mind) {
				if (prey.HasAbility("IMMUNE_TO_MIND")) {
					damage = 0;
				}
			}
			if (prey.HasAbility("IMMUNE_TO_DAMAGE")) {
				damage = 0f;
			}
			prey.health -= damage;
		}
	}

	/// <summary>
	/// Returns true when the action's tags hit an immunity. Prey use their own abilities and this
	/// object's status; the player uses AbilityManager and the status component on the
	/// PlayerAttributes object, cached in the shared field.
	/// </summary>
	public bool CheckImmunities(ActionManager.Action action) {
		if (prey != null) {
			if (status == null) {
				status = GetComponent<StatusEffectsManager>();
			}
			
			if (prey.HasAbility("IMMUNE_TO_MIND") && action.tags.Contains("MENTAL")) {
				return true;
			} 
			if (prey.HasAbility("IMMUNE_TO_FIRE") && action.tags.Contains("FIRE")) {
				return true;
			}
			if (status.HasEffect("ENRAGED") && action.tags.Contains("MENTAL")) {
				return true;
			}
		} else {
			if (status == null) {
				status = PlayerAttributes.Instance.GetComponent<StatusEffectsManager>();
			}
			if (AbilityManager.Instance.HasAbility("INNER_BLAZE") && action.tags.Contains("FIRE")) {
				return true;
			}
			if (status.HasEffect("ENRAGED") && action.tags.Contains("MENTAL")) {
				return true;
			}
			if (AbilityManager.Instance.HasAbility("HYPERIMMUNE")) {
				if (action.tags.Contains("POISON") || action.tags.Contains("DISEASE")) {
					return true;
				}
			}
		}
		
		return false;
	}
}
