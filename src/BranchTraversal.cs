/*
 * Explores every route through the event graph breadth-first from startingLocation, carrying a
 * table of stats that the influences along the way change. TraverseBranch dequeues states from
 * openStates and looks up each location's event. It filters that event's options with ShowOption,
 * HasValidDestination and StatCheck, then enqueues a child state with a cloned stat table for each
 * chosen destination. Visited states are appended to completedStates, whose indices serve as
 * parent links for PrintPath and, through completedStatesMap, as the reference for pruning
 * repeats. When the queue empties or the iteration cap is hit, the important stats of the end
 * states are gathered into StatDigest objects and logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BranchTraversal : MonoBehaviour
{
	//importantStat to Calculate
	public Dictionary<string, StatDigest> importantStatDigest;
	//the completed states a traversal contains
	public List<TraversalState> completedStates;
	
	//The states that have yet to be visited
	public Queue<TraversalState> openStates;
	//All of the states stored by their location
	public Dictionary<string, List<int>> completedStatesMap;
	//The starting point of the traversal
	public string startingLocation;
	//The events where a traversal will be assessed that has reached it
	public List<string> terminationEvents;

	//The stats that will be calculated for
	public List<string> importantStats;
	//If we wish to ignore any requirements for the event
	public bool ignoreRequirements;
	//If we want to totally prune repeated locations.
	public bool alwaysPruneRepeatedLocations;
	//if we don't want to prune any states
	public bool neverPruneRepeatedStates;
	//The number of repeated states that have been pruned
	public int duplicateStatesCount;
	/// <summary>
	/// The ContextMenu attribute also lets Start be run from this component's context menu in the
	/// Inspector.
	/// </summary>
	[ContextMenu("Test")]
	// Start is called before the first frame update
	void Start()
	{
		// The root state has no parent, marked by -1, which is where PrintPath stops walking back,
		// and it starts with an empty stat table.
		TraversalState newState = new TraversalState();
		newState.stateLocation = startingLocation;
		newState.parentIndex = -1;
		newState.stats = new Hashtable();
		TraverseBranch(terminationEvents, newState);
	}

	/// <summary>
	/// Every call resets all traversal fields first. Locations are lower-cased before they are
	/// matched against terminationPoints, so those must be given in lower case to ever match.
	/// </summary>
	public void TraverseBranch(List<string> terminationPoints, TraversalState startingState)
	{
		
		duplicateStatesCount = 0;
		importantStatDigest = new Dictionary<string, StatDigest>();
		openStates = new Queue<TraversalState>();
		completedStates = new List<TraversalState>();
		completedStatesMap = new Dictionary<string, List<int>>();
		openStates.Enqueue(startingState);
		TraversalState current;
		int iterations = 0;
		// The 50000-iteration cap bounds the search when cycles are not collapsed by pruning, for
		// example with neverPruneRepeatedStates set; anything still queued at that point is never
		// visited.
		while(openStates.Count > 0 && iterations < 50000)
		{
			iterations += 1;
			current = openStates.Dequeue();
			
			// A state is dropped if an earlier visited state at the same location matches it on
			// every important stat, or at all with alwaysPruneRepeatedLocations. End states and
			// eventless states never enter completedStatesMap, so they never cause pruning.
			if(!neverPruneRepeatedStates && completedStatesMap.ContainsKey(current.stateLocation))
			{
				bool foundDuplicateNode = true;
				foreach(int completedStateIndex in completedStatesMap[current.stateLocation])
				{
					TraversalState comparedState = completedStates[completedStateIndex];
					// Reset for each candidate so a mismatch with one earlier state does not carry
					// over to the next.
					foundDuplicateNode = true;
					if(!alwaysPruneRepeatedLocations)
					{
						foreach(string importantStat in importantStats)
						{	
							if(GetAttribute(comparedState, importantStat) != GetAttribute(current, importantStat))
							{
								foundDuplicateNode = false;
								break;
							}
						}
					}
					if(foundDuplicateNode)
					{
						duplicateStatesCount++;
						break;
					}
				}
				if(foundDuplicateNode)
				{
					continue;
				}
				
				
				
			}
			// Termination states are recorded as end states without applying their event or
			// expanding its options.
			if(terminationPoints.Contains(current.stateLocation.ToLower()))
			{
				
				
				current.endState = true;
				
				completedStates.Add(current);
				continue;
			}
			// For a location with no event, the hunting locations branch to up to four outcomes
			// whose locations are read from stats, and any other location ends the branch.
			EventActor currentState = EventHolder.Instance.GetEventByName(current.stateLocation);
			if(currentState == null)
			{
				if(current.stateLocation.ToLower() == "huntingbase" || current.stateLocation.ToLower() == "huntingbasecombat")
				{
					TraversalState tempState = new TraversalState();
					tempState.lastTransition = "fade";	
					// The outcomes take current's parent index because current itself is never
					// added to completedStates here, so the hunting location does not appear in
					// their printed path.
					tempState.parentIndex = current.parentIndex;
					tempState.stats =  (Hashtable)current.stats.Clone();
					tempState.stateLocation = GetAttributeString(current, "HUNT_SUCCESS_LOCATION");
					// An outcome whose location stat is unset reads as empty and is not queued.
					if(tempState.stateLocation != string.Empty)
					{
						openStates.Enqueue(tempState);
					}
					tempState = new TraversalState();
					tempState.lastTransition = "fade";	
					tempState.parentIndex = current.parentIndex;
					tempState.stats =  (Hashtable)current.stats.Clone();
					tempState.stateLocation = GetAttributeString(current, "HUNT_FAIL_LOCATION");
					if(tempState.stateLocation != string.Empty)
					{
						openStates.Enqueue(tempState);
					}
					tempState = new TraversalState();
					tempState.lastTransition = "fade";	
					tempState.parentIndex = current.parentIndex;
					tempState.stats =  (Hashtable)current.stats.Clone();
					tempState.stateLocation = GetAttributeString(current, "HUNT_RETREAT_LOCATION");
					if(tempState.stateLocation != string.Empty)
					{
						openStates.Enqueue(tempState);
					}
					tempState = new TraversalState();
					tempState.lastTransition = "fade";	
					tempState.parentIndex = current.parentIndex;
					tempState.stats =  (Hashtable)current.stats.Clone();
					tempState.stateLocation = GetAttributeString(current, "HUNT_DEATH_LOCATION");
					if(tempState.stateLocation != string.Empty)
					{
						openStates.Enqueue(tempState);
					}
				}
				else
				{
					current.endState = true;
					current.nullEventTerminated = true;
					completedStates.Add(current);
				}
				continue;
			}
			
			// Continue influences are applied to the current state before options are checked, so
			// they affect which options show and are inherited by every child.
			foreach(EventOptionStatInfluence influence in currentState.stat_influence_on_continue)
			{
				ApplyInfluence(current, influence);
			}
			// Counts options that both show and have at least one reachable destination.
			int visualOptions = 0;
			foreach(EventOption option in currentState.options)
			{
				TraversalState newState = new TraversalState();
				if(ShowOption(current, option.option_appear_dependence))
				{
					
					if(!HasValidDestination(current, option))
					{
						continue;
					}
					visualOptions++;
					foreach(EventDestination destination in option.option_destinations)
					{
						if(StatCheck(current, destination))
						{
							newState = new TraversalState();
							
							// This is the index current will get when it is appended at the end of
							// this iteration, since nothing else is added to completedStates in
							// between.
							newState.parentIndex = completedStates.Count;
							// Each child gets its own cloned table, so destination influences on
							// one branch do not change current or its siblings.
							newState.stats = (Hashtable)(current.stats.Clone()); 
							foreach(EventOptionStatInfluence influence in destination.influences)
							{
								ApplyInfluence(newState, influence);
							}
							
							// A destination with no ID yields no child, and the influences just
							// applied are discarded with newState.
							if(destination.destination_ID == string.Empty)
							{
								continue;
							}
							
							newState.stateLocation = destination.destination_ID;
							
							newState.lastTransition = destination.transition_type;
							openStates.Enqueue(newState);
							// Normally only the first destination that passes its stat check is
							// followed. With ignoreRequirements, every passing destination becomes
							// its own branch.
							if(!ignoreRequirements)
							{
								break;
							}
						}
					}
					
				}
			}
			// A state none of whose options is shown with a valid destination ends its branch.
			if(visualOptions < 1)
			{
				current.endState = true;
			}
			completedStates.Add(current);
			if(!completedStatesMap.ContainsKey(current.stateLocation))
			{
				completedStatesMap.Add(current.stateLocation, new List<int>());
			}
			// The stored index is the one just appended, so completedStates[index] is this state.
			completedStatesMap[current.stateLocation].Add(completedStates.Count -1);

		}
		
		// Only end states feed the digests; intermediate states are skipped.
		int endStates = 0;
		foreach(string importantStat in importantStats)
		{
			importantStatDigest.Add(importantStat, new StatDigest());
		}
		foreach(TraversalState state in completedStates)
		{

			if(state.endState)
			{
				endStates++;
				Debug.Log("Printing State\nLocation: " + state.stateLocation + "\nTransition: " +  state.lastTransition + "\nPath: " + PrintPath(state) +  "\nisNull: " + state.nullEventTerminated + "\nHashtable: \n" + Helpers.HashToString(state.stats));
				foreach(string importantStat in importantStats)
				{
					// GetAttribute unboxes as float, so each important stat must hold a numeric
					// value on every end state that has it.
					importantStatDigest[importantStat].allValues.Add(GetAttribute(state, importantStat));
				}
				
			}
		}
		Debug.Log("Summary:");
		Debug.Log("Has " + endStates + " end states.");
		foreach(string importantStat in importantStats)
		{
			string digest = "Digest for " + importantStat + ".\n";
			digest +=  "Maximum Value: " + importantStatDigest[importantStat].max + ".\n" + 
			"Minimum Value: " + importantStatDigest[importantStat].min + ".\n" + 
			"Median Value: " + importantStatDigest[importantStat].median + ".\n";
			
			Debug.Log(digest);
		}
	}
	/// <summary>
	/// Rebuilds a route by following parentIndex links back to the root and prepending each
	/// location, giving for example start-&gt;forest-&gt;cave. It reads completedStates from the
	/// latest traversal.
	/// </summary>
	public string PrintPath(TraversalState pathEndState)
	{
		TraversalState currentState = pathEndState;
		string result = currentState.stateLocation;
		while(currentState.parentIndex != -1)
		{
			currentState = completedStates[currentState.parentIndex];
			result = currentState.stateLocation + "->" +  result;
		}
		return result;
	}
	// Update is called once per frame
	void Update()
	{
		
	}
	//Returns whether the current character state meets the appearance group
	public bool ShowOption(TraversalState state, EventOptionAppearanceGroup[] appearance)
	{
		
		// With requirements ignored and no important stats, every option shows without checks;
		// HasValidDestination and StatCheck use the same shortcut.
		if(ignoreRequirements && importantStats.Count == 0)
		{
			return true;
		}
		// Within a group, every checked dependence must pass: the first that fails ends the group;
		// an ignored dependence leaves the result unchanged. An empty appearance array means the
		// option always shows.
		bool meetDependencies = false;
		// Groups are alternatives, and the first group that passes shows the option. A group
		// passes only if at least one dependence is checked and none fails, so [A fails, B passes]
		// then [C passes] shows the option through the second group.
		foreach(EventOptionAppearanceGroup appearanceGroup in appearance)
		{
			foreach(EventOptionStatDependence dependence in appearanceGroup.dependencies)
			{

				if(ignoreRequirements && importantStats.Contains(dependence.stat))
				{
					continue;
				}
				if(!CheckDependence(state, dependence))
				{
					meetDependencies = false;
					break;
				}
				else
				{
					meetDependencies = true;
					continue;
				}
			}
			if(meetDependencies)
			{
				return true;
			}
		}
		return appearance.Length < 1;
	}
	public bool HasValidDestination(TraversalState state, EventOption opt)
	{
		if(ignoreRequirements && importantStats.Count == 0)
		{
			return true;
		}
		// An option is reachable if any destination has an ID and passes its stat check, which
		// matches what the destination loop in TraverseBranch can enqueue.
		foreach(EventDestination potentialDestination in opt.option_destinations)
		{
			if(potentialDestination.destination_ID != string.Empty && StatCheck(state, potentialDestination))
			{
				return true;
			}
		}
		return false;
	}
	public bool StatCheck(TraversalState state, EventDestination dest)
	{
		if(ignoreRequirements && importantStats.Count == 0)
		{
			return true;
		}
		// Every checked dependence must pass, so an empty stat_check list passes.
		foreach(EventOptionStatDependence dependence in dest.stat_check)
		{

			if(ignoreRequirements && importantStats.Contains(dependence.stat))
			{
				continue;
			}
			if(!CheckDependence(state, dependence))
			{
				return false;
			}
		}
		return true;
	}
	public void ApplyInfluence(TraversalState state, EventOptionStatInfluence inf)
	{
		// An influencer starting with a comma is a literal string. With Add it is appended, so
		// ",wolf" on "bear" gives "bearwolf"; otherwise it replaces the stat.
		if(inf.stat_influencer != string.Empty && inf.stat_influencer[0] == ',')
		{
			if(inf.stat_behavior == EventOptionStatInfluence.InfluenceType.Add)
			{
				SetAttribute(state, inf.stat, GetAttributeString(state, inf.stat) + inf.stat_influencer.Substring(1));
			}
			else
			{
				SetAttribute(state, inf.stat, inf.stat_influencer.Substring(1));
			}
		}
		else if(inf.stat_influencer != string.Empty && GetAttributeType(state, inf.stat_influencer) == typeof(string))
		{
			if(inf.stat_behavior == EventOptionStatInfluence.InfluenceType.Add)
			{
				SetAttribute(state, inf.stat,  GetAttributeString(state, inf.stat) + GetAttributeString(state, inf.stat_influencer));
			}
			else
			{
				SetAttribute(state, inf.stat,  GetAttributeString(state, inf.stat_influencer));
			}
			return;

		}
		else
		{
			// For example, multiplier 2, an influencer stat of 3 and an influence of 1 give 7. Add
			// puts that on top of the current value, turning 4 into 11, while any other behavior
			// sets the stat to 7.
			float toInfluence = (inf.stat_influencer == string.Empty ? 0 :  inf.stat_multiplier *  GetAttribute(state, inf.stat_influencer)) + inf.stat_influence;
			if(inf.stat_behavior == EventOptionStatInfluence.InfluenceType.Add)
			{
				SetAttribute(state, inf.stat, GetAttribute(state, inf.stat) + toInfluence);
			}
			else
			{
				SetAttribute(state, inf.stat, toInfluence);
			}
		}
	}
	public bool CheckDependence(TraversalState state, EventOptionStatDependence dependence)
	{
		// A comma-led min stat lists the allowed strings, compared without case: ",red,blue"
		// passes when the stat is "Red" or "blue".
		if(dependence.stat_min_stat != string.Empty && dependence.stat_min_stat[0] == ',')
		{
			string[] possibleValues = dependence.stat_min_stat.Substring(1).Split(',');
			bool found = false; 
			for(int i = 0; i < possibleValues.Length;  i++)
			{
				if(GetAttributeString(state, dependence.stat).ToLower() == possibleValues[i].ToLower())
				{
					found = true;
				}
			}
			return found;
		}
		float curStatValue = GetAttribute(state, dependence.stat);
		// Each bound is the flat limit plus a multiple of the RAW_-prefixed stat. For example, min
		// 2 with multiplier 0.5 on a RAW_ value of 10 gives 7.
		float max = dependence.stat_dependence_max + (dependence.stat_max_stat == string.Empty ? 0 : dependence.stat_max_multiplier * GetAttribute(state, "RAW_" + dependence.stat_max_stat));
        float min = dependence.stat_dependence_min + (dependence.stat_min_stat == string.Empty ? 0 : dependence.stat_min_multiplier * GetAttribute(state, "RAW_" + dependence.stat_min_stat));
        // When no max is given, a positive min would leave an empty range, so the upper bound is
        // lifted. Min 5 and max 0 become 5 to int.MaxValue, while min 0 and max 0 still require
        // exactly 0.
        if (min > max && dependence.stat_dependence_max == 0 && dependence.stat_max_stat == string.Empty)
        {
            max = int.MaxValue;
        }
		return curStatValue >= min && curStatValue <= max;
	}
	public void SetAttribute(TraversalState state, string flagName, float value)
	{
		if(state.stats.ContainsKey(flagName))
		{
			state.stats[flagName] = value;
		}
		else
		{
			state.stats.Add(flagName, value);
		}
	}
	public void SetAttribute(TraversalState state, string flagName, string value)
	{
		if(state.stats.ContainsKey(flagName))
		{
			state.stats[flagName] = value;
		}
		else
		{
			state.stats.Add(flagName, value);
		}
	}
	/// <summary>
	/// A missing stat reads as 0. A present value is unboxed as float, so it must have been stored
	/// through the float overload of SetAttribute.
	/// </summary>
	public float GetAttribute(TraversalState state, string flagName)
	{
		if(state.stats.ContainsKey(flagName))
		{
			return (float)state.stats[flagName];
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// A missing stat reads as an empty string, which callers treat as unset.
	/// </summary>
	public string GetAttributeString(TraversalState state, string flagName)
	{
		if(state.stats.ContainsKey(flagName))
		{
			return (string)state.stats[flagName];
		}
		else
		{
			return string.Empty;
		}
	}
	/// <summary>
	/// Returns null for a missing stat, so ApplyInfluence treats an unknown influencer as numeric.
	/// </summary>
	public System.Type GetAttributeType(TraversalState state, string flagName)
	{
		if(state.stats.ContainsKey(flagName))
		{
			return state.stats[flagName].GetType();
		}
		else
		{
			return null;
		}
	}
	/// <summary>
	/// Logs queued locations in dequeue order between two marker lines, reading an array copy so
	/// the queue itself is untouched.
	/// </summary>
	public void PrintQueue(Queue<TraversalState> queueToPrint)
	{
		Debug.Log("Yeet Start");
		foreach(TraversalState state in queueToPrint.ToArray())
		{
			Debug.Log(state.stateLocation);
		}
		Debug.Log("Yeet end");
	}

	[System.Serializable]
	public class TraversalState
	{
		//The location in the branch at this state
		public string stateLocation;

		/// <summary>
		/// Index in completedStates of the state whose options produced this one, or -1 for the
		/// root.
		/// </summary>
		public int parentIndex;
		//The stats accumulated through traversal
		public Hashtable stats; //In order to use cloning on attri;
		
		/// <summary>
		/// Marks where a branch stops; only these states are logged and feed the digests.
		/// </summary>
		public bool endState;
		/// <summary>
		/// Set only when the location had no event and was not a hunting location.
		/// </summary>
		public bool nullEventTerminated;
		/// <summary>
		/// Transition type of the destination that led here, or "fade" for hunting outcomes.
		/// </summary>
		public string lastTransition;
	}
	[System.Serializable]
	public class StatDigest
	{
		/// <summary>
		/// Not set by the traversal, which keys digests by stat name instead.
		/// </summary>
		public string statName;
		/// <summary>
		/// Computed from allValues on every read, like max and median.
		/// </summary>
		public float min
		{
			get
			{
				return Helpers.Min(allValues);
			}
		}
		public float max
		{
			get
			{
				return Helpers.Max(allValues);
			}
		}
		public float median
		{
			get
			{
				// The middle value, or the average of the two middle values; no values give NaN.
				List<float> sorted = new List<float>(allValues);
				sorted.Sort();
				// For example, 3,1,2 sorts to 1,2,3 and index 1 gives 2, while four values average
				// indices 1 and 2.
				int middle = sorted.Count / 2;
				if(sorted.Count % 2 == 1)
				{
					return sorted[middle];
				}
				return sorted.Count == 0 ? float.NaN : (sorted[middle - 1] + sorted[middle]) / 2f;
			}
		}
		/// <summary>
		/// Holds one value per end state, in the order the states were completed.
		/// </summary>
		public List<float> allValues;
		public StatDigest()
		{
			allValues = new List<float>();
		}
	}
}
