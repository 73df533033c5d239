/*
 * Runs timed visual and audio effects, with Instance pointing at the last FXManager to wake. Other
 * code either queues FXEffect entries or calls StartEffect directly. Effects are prefabs loaded
 * from the Resources "Effects/" folder and tracked in a table keyed by effect id. Update counts
 * down each queued entry's start delay, then either starts that entry or removes the effect with
 * that id. effects_completed stays false while a transition-blocking timer runs, queued starts
 * remain or effectHolders is positive. The collections are created in Start, so they are null
 * until it has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXManager : MonoBehaviour
{
	private void Awake()
	{
		FXManager.Instance = this;
	}

	private void Start()
	{
		this.run_effects = true;
		this.effect_queue = new List<FXEffect>();
		this.time_until_effect_ends = 0f;
		this.effects_completed = false;
		this.open_drawer_on_completion = false;
		this.effect_references = new Hashtable();
		this.effectHolders = 0;
	}

	public bool effects_completed
	{
		get
		{
			// Reads true only when the stored flag is set and no holders remain, so a positive
			// effectHolders count holds completion off whatever the flag says.
			return this.effectHolders <= 0 && this._effects_completed;
		}
		set
		{
			this._effects_completed = value;
		}
	}

	public void Update()
	{
		// While paused, queued entries neither count down nor start, but the end timer below keeps
		// running.
		if (this.run_effects)
		{
			// Ids of due removal entries are gathered and removed after the loop, because
			// RemoveEffect also deletes from effect_queue and would shift indexes mid-loop.
			List<string> list = new List<string>();
			for (int i = 0; i < this.effect_queue.Count; i++)
			{
				if (this.effect_queue[i].start_delay <= 0f)
				{
					if (this.effect_queue[i].destroy_effect)
					{
						list.Add(this.effect_queue[i].effect_id);
					}
					else
					{
						this.StartEffect(this.effect_queue[i].effect_name, this.effect_queue[i].effect_id, string.Empty);
					}
					this.effect_queue.RemoveAt(i);
					// Stepping i back after RemoveAt keeps the next entry, which slid into slot i,
					// from being skipped.
					i--;
				}
				else
				{
					this.effect_queue[i].start_delay -= Time.deltaTime;
				}
			}
			foreach (string effect_id in list)
			{
				// A delay of 0 makes RemoveEffect act at once rather than through RemoveWaiter.
				this.RemoveEffect(new FXEffect(string.Empty, 0f, effect_id, false));
			}
		}
		this.time_until_effect_ends -= Time.deltaTime;
		// Done when the end timer has run out, the queue is empty and no holder remains; the
		// drawer opens only once, since the flag is cleared after use.
		if (this.time_until_effect_ends <= 0f && this.effect_queue.Count == 0 && this.effectHolders <= 0)
		{
			this.effects_completed = true;
			if (this.open_drawer_on_completion)
			{
				GameObject.FindGameObjectWithTag("DrawerBase").GetComponent<AnimationQueue>().Enter(0.5f);
				this.open_drawer_on_completion = false;
			}
		}
		else if (this.time_until_effect_ends <= 0f && this.effectHolders <= 0)
		{
			// With only removal entries left in the queue the manager still counts as completed;
			// any pending start keeps it false.
			bool anyEffectToStart = false;
			foreach (FXEffect fxeffect in this.effect_queue)
			{
				if (!fxeffect.destroy_effect)
				{
					anyEffectToStart = true;
				}
			}
			this.effects_completed = !anyEffectToStart;
		}
		else
		{
			this.effects_completed = false;
		}
		// A negative holder count is clamped back to zero at the end of each frame.
		if (this.effectHolders < 0)
		{
			this.effectHolders = 0;
		}
	}

	public GameObject StartEffect(string effect_prefab_name, string effect_id = "", string overwrite_layer = "")
	{
		// A blank id gets a fresh GUID, so such calls create a new instance each time.
		if (effect_id == string.Empty)
		{
			effect_id = Guid.NewGuid().ToString();
		}
		else if (this.effect_references.Contains(effect_id))
		{
			// A reused id returns the live object instead of making a second one; if that object
			// was destroyed, Unity's null comparison drops the entry and the effect is made again.
			if ((GameObject)this.effect_references[effect_id] != null)
			{
				return (GameObject)this.effect_references[effect_id];
			}
			this.effect_references.Remove(effect_id);
		}
		GameObject effect = null;
		try
		{
			// A missing prefab makes this line throw, and the catch turns that into a warning and
			// a null return.
			effect = (UnityEngine.Object.Instantiate(Resources.Load("Effects/" + effect_prefab_name)) as GameObject);
			effect.name = effect_prefab_name;
		}
		catch
		{
			Debug.LogWarning("Error loading " + effect_prefab_name);
			return null;
		}
		if (overwrite_layer != string.Empty)
		{
			effect.layer = LayerMask.NameToLayer(overwrite_layer);
		}
		// Only a self-destroying effect flagged prevent_transition that outlasts the remaining
		// time extends the end timer: with 2 s left, a 5 s effect sets it to 5, while a 1 s effect
		// leaves it at 2.
		if (effect.GetComponent<DestroyAfterSeconds>() != null && effect.GetComponent<DestroyAfterSeconds>().seconds > this.time_until_effect_ends && effect.GetComponent<DestroyAfterSeconds>().destroy_after_seconds && effect.GetComponent<DestroyAfterSeconds>().prevent_transition)
		{
			this.time_until_effect_ends = effect.GetComponent<DestroyAfterSeconds>().seconds;
			if (this.time_until_effect_ends > 0f)
			{
				this.effects_completed = false;
			}
		}
		// Hashtable.Add throws on an existing key; by this point the id was absent or its stale
		// entry was just removed.
		this.effect_references.Add(effect_id, effect);
		return effect;
	}

	public void PauseforSeconds(float seconds)
	{
		// run_effects turns back on when the coroutine's wait ends, whatever setPause did in the
		// meantime.
		this.run_effects = false;
		base.StartCoroutine(this.PauseForSecondsWaiter(seconds));
	}

	private IEnumerator PauseForSecondsWaiter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		this.run_effects = true;
		yield break;
	}

	public bool isRunning()
	{
		return this.run_effects;
	}

	public void setPause(bool new_pause_value)
	{
		this.run_effects = !new_pause_value;
	}

	public void RemoveAllActiveEffects()
	{
		foreach (GameObject temporaryEffect in GameObject.FindGameObjectsWithTag("TemporaryEffect"))
		{
			// Removing ends the enumeration at once, so the table is not read again after it changes.
			foreach (object key in this.effect_references.Keys)
			{
				if (this.effect_references[key] == temporaryEffect)
				{
					this.effect_references.Remove(key);
					break;
				}
			}
			UnityEngine.Object.Destroy(temporaryEffect);
		}
	}

	public void RemoveAllEffects()
	{
		// Keys are copied first so entries can be removed without editing the table being
		// enumerated; tagged TemporaryEffect objects are then swept too.
		List<string> keys = new List<string>();
		foreach (string key in this.effect_references.Keys)
		{
			keys.Add(key);
		}
		foreach (string key in keys)
		{
			UnityEngine.Object.Destroy(this.effect_references[key] as GameObject);
			this.effect_references.Remove(key);
		}
		this.RemoveAllActiveEffects();
	}

	public void RemoveEffect(FXEffect fx)
	{
		// A positive delay defers the removal through RemoveWaiter; otherwise it happens now.
		if (fx.start_delay > 0f)
		{
			base.StartCoroutine(this.RemoveWaiter(fx.start_delay, fx.effect_id));
		}
		else
		{
			this.RemoveEffect(fx.effect_id);
		}
	}

	public void RemoveEffect(string effect_id)
	{
		if (effect_id == string.Empty)
		{
			return;
		}
		// Indexing a Hashtable with an absent key yields null, so unknown ids skip the destroy
		// step and only the queue is searched.
		if (this.effect_references[effect_id] != null)
		{
			UnityEngine.Object.Destroy(this.effect_references[effect_id] as GameObject);
			this.effect_references.Remove(effect_id);
		}
		// Only the first queued entry with this id is dropped.
		for (int i = 0; i < this.effect_queue.Count; i++)
		{
			if (this.effect_queue[i].effect_id == effect_id)
			{
				this.effect_queue.RemoveAt(i);
				return;
			}
		}
	}

	private IEnumerator RemoveWaiter(float waitTime, string effect_name)
	{
		yield return new WaitForSeconds(waitTime);
		this.RemoveEffect(effect_name);
		yield break;
	}

	public void ClearEffects()
	{
		// DestroyImmediate removes objects within this call; both collections are then replaced
		// rather than edited, so the table is not changed while it is enumerated.
		foreach (string key in this.effect_references.Keys)
		{
			object effect = this.effect_references[key];
			if (effect != null)
			{
				if (effect.GetType() == typeof(GameObject))
				{
					UnityEngine.Object.DestroyImmediate((GameObject)effect);
				}
			}
		}
		this.effect_references = new Hashtable();
		this.effect_queue = new List<FXEffect>();
	}

	public void CleanHashtable()
	{
		List<string> staleKeys = new List<string>();
		foreach (string key in this.effect_references.Keys)
		{
			object effect = this.effect_references[key];
			if (effect == null)
			{
				staleKeys.Add(key);
			}
			else if (effect.GetType() == typeof(GameObject) && (GameObject)effect == null)
			{
				staleKeys.Add(key);
			}
		}
		foreach (string key in staleKeys)
		{
			this.effect_references.Remove(key);
		}
	}

	public List<FXEffect> ExportState()
	{
		List<FXEffect> savedEffects = new List<FXEffect>();
		// Stale entries are dropped first so destroyed objects are not read.
		this.CleanHashtable();
		foreach (string key in this.effect_references.Keys)
		{
			object effect = this.effect_references[key];
			if (effect != null)
			{
				// Live objects without a DestroyAfterSeconds component are saved as immediate
				// starts under their id, with "(Clone)" stripped from the name; timed effects are
				// left out.
				if (effect.GetType() == typeof(GameObject) && !((GameObject)effect).GetComponent<DestroyAfterSeconds>())
				{
					savedEffects.Add(new FXEffect(((GameObject)effect).name.Replace("(Clone)", string.Empty), 0f, key, false));
				}
			}
		}
		// Queued removals cancel a matching saved live effect, and queued starts are kept with
		// whatever delay they have left.
		foreach (FXEffect fxeffect in this.effect_queue)
		{
			if (fxeffect.destroy_effect)
			{
				int savedIndex = savedEffects.FindIndex((FXEffect e) => e.effect_id == fxeffect.effect_id);
				if (savedIndex >= 0)
				{
					savedEffects.RemoveAt(savedIndex);
				}
			}
			else
			{
				savedEffects.Add(fxeffect);
			}
		}
		return savedEffects;
	}

	public void ImportState(List<FXEffect> state)
	{
		// Every current effect is destroyed, then the saved entries are requeued so Update starts
		// them after their delays.
		this.ClearEffects();
		this.effect_queue = new List<FXEffect>();
		foreach (FXEffect item in state)
		{
			this.effect_queue.Add(item);
		}
	}

	/// <summary>
	/// This and LoadState are run from the component's context menu in the editor; the snapshot
	/// lives only in the private state field.
	/// </summary>
	[ContextMenu("Record State")]
	public void RecordState()
	{
		this.state = this.ExportState();
	}

	[ContextMenu("Load Recorded State")]
	public void LoadState()
	{
		this.ImportState(this.state);
	}

	public List<FXEffect> effect_queue;

	/// <summary>
	/// Keys are effect id strings; values are the GameObjects made by StartEffect.
	/// </summary>
	public Hashtable effect_references;

	public static FXManager Instance;

	private bool run_effects;

	public bool open_drawer_on_completion;

	/// <summary>
	/// Seconds until the longest transition-blocking effect ends; it keeps falling below zero as
	/// Update subtracts frame time.
	/// </summary>
	public float time_until_effect_ends;

	private bool _effects_completed;

	/// <summary>
	/// A count other code raises to hold off completion.
	/// </summary>
	public int effectHolders;

	private List<FXEffect> state;
}
