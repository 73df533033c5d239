/*
 * Serializable description of an effect, which ApplyEffect adds to the FXManager singleton's
 * queue. Effects that are not destroy requests also clear the manager's completed flag.
 */
using UnityEngine;

[System.Serializable]
public class FXEffect {
	[Header("Effect Parameters")]
	public bool destroy_effect;
	public string effect_name;
	public float start_delay;
	public string effect_id = string.Empty;
	public int start_from_text_break_number;
	/// <summary>
	/// A call with no arguments uses this constructor rather than the one whose parameters all have
	/// defaults.
	/// </summary>
	public FXEffect(){
		effect_name = string.Empty;
		start_delay = 0;
		effect_id = string.Empty;
		destroy_effect = false;
	}

	public FXEffect(FXEffect e){
		this.effect_name = e.effect_name;
		this.effect_id = e.effect_id;
		this.start_delay = e.start_delay;
		this.destroy_effect = e.destroy_effect;
		this.start_from_text_break_number = e.start_from_text_break_number;
	}

	/// <summary>
	/// start_from_text_break_number keeps its default of 0 here.
	/// </summary>
	public FXEffect(string effect_name = "", float start_delay = 0, string effect_id = "", bool destroy_effect = false){
		this.effect_name = effect_name;
		this.start_delay = start_delay;
		this.effect_id = effect_id;
		this.destroy_effect = destroy_effect;
	}

	public void ApplyEffect(){
		if(destroy_effect){
			FXManager.Instance.effect_queue.Add(this);
		}
		else{
			FXManager.Instance.effect_queue.Add(this);
			FXManager.Instance.effects_completed = false;
		}
	}
}
