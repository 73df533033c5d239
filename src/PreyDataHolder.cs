/*
 * Holds the list of prey records loaded from XML and copies values between those records and
 * PreyInformation components. Start registers the first instance as the static Instance and loads
 * the list through XMLParser. Editor context-menu commands can rebuild the list from prefabs under
 * Resources/Prey and save it back to XML. SetPreyData and GetPreyData look records up by
 * uppercased id and take the first match.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreyDataHolder : MonoBehaviour {
    public List<PreyData> prey_data;
    [System.Serializable]
    public class PreyData{ // Prey data in the file will reference id and show the description id defined in the prey XML.
        public string id; // must make sure this is made uppercase
        public string name;
        public float air;
        public float fire;
        public float water;
        public float earth;
        public int size;
        public int type;
        public int article;
        public string mastery;
        public string scent;
        public string mastery_sprite;
        public List<string> abilities;
        // Combat Stats
        public float end_combat_health_ratio;
        public List<string> opener;
        public bool start_at_first_action;
        public List<string> actions;
        public float health_percent_for_phase_2;
        public List<string> phase_2_actions;
        public string summoned_creature_name;
        public int combat_position;
        public float combat_size_mod;
        public float far_size_mod;
        public float near_size_mod;
        public float immediate_size_mod;
        public string alternate_location_id;
        public Vector3 ambush_offset;
        public float chase_height_offset;

        public string success_location;

        public PreyData(){}
        /// <summary>
        /// Builds a record from a prefab's component. The id is uppercased, and later lookups
        /// uppercase too, so matching ignores case.
        /// </summary>
        public PreyData(string id, PreyInformation p){
            this.id = id.ToUpper();
            this.name = p.prey_name;
            this.air = p.air;
            this.fire = p.fire;
            this.water = p.water;
            this.earth = p.earth;
            this.size = p.size;
            this.type = p.prey_type;
            this.article = p.article;
            this.mastery = p.mastery;
            this.scent = p.scent;
            // Only the sprite's name is kept. SetPreyData later loads it with Resources.Load by
            // that name, so it must be loadable under that path.
            if(p.masterySprite != null){
                this.mastery_sprite = p.masterySprite.name;
            }
            this.abilities = p.Abilities;
            this.end_combat_health_ratio = p.endCombatHealthRatio;
            // The opener, actions and phase 2 entries are copied into new lists.
            this.opener = new List<string>(p.opener);
            this.start_at_first_action = p.stableStart;
            this.actions = new List<string>(p.actions);
            this.health_percent_for_phase_2 = p.healthpercentfor2ndPhase;
            this.phase_2_actions = new List<string>(p.secondPhaseActions);
            this.summoned_creature_name = p.summonedCreatureName;
            // Stored as the enum's integer value and cast back in SetPreyData, so reordering
            // CombatPosition would change what saved numbers mean.
            this.combat_position = (int) p.combatLocation;
            this.combat_size_mod = p.combat_zoom_level;
            this.far_size_mod = p.far_zoom_level;
            this.near_size_mod = p.near_zoom_level;
            this.immediate_size_mod = p.immediate_zoom_level;
            this.alternate_location_id = p.alternate_location_id;
            this.ambush_offset = p.ambushOffset;
            this.chase_height_offset = p.chaseHeightOffset;
            this.success_location = p.success_location;
        }
    }

	public static PreyDataHolder Instance; 

    public void Start(){
        
        // Only the first instance becomes Instance, but every instance still loads its own
        // prey_data.
        if(Instance == null){
            Instance = this;
        }
        prey_data = XMLParser.GetPreyDataList();
    }

    [ContextMenu("Wait for 100 years")]
    public void GetAllPreyDataFromResources(){
        
        // Replaces the whole list with one record for each GameObject under Resources/Prey that
        // has a PreyInformation, keyed by the asset name.
        Object[] objs = Resources.LoadAll("Prey", typeof(GameObject));
        prey_data = new List<PreyData>();
        foreach (Object o in objs){
			Debug.Log(o.name);
			GameObject go = o as GameObject;
            if(go != null){
				// Get PreyInformation and add it. 
                PreyInformation p = go.GetComponent<PreyInformation>();
                if(p != null){
                    prey_data.Add(new PreyData(o.name, p));
                }
            }
        }
    }

    //DEPRECATED
    [ContextMenu("Wait for 1000 years")]
    public void SetPreyDataToLoadID(){
        Object[] objs = Resources.LoadAll("Prey", typeof(GameObject));
        foreach (Object o in objs){
            GameObject go = o as GameObject;
            if(go != null){
				// Get PreyInformation and set its load id. 
                PreyInformation p = go.GetComponent<PreyInformation>();
                if(p != null){
                    // Marks each prefab with its asset name as the id to load from.
                    p.load_from_id = o.name;
                }
            }
        }
    }

    [ContextMenu("Save all Prey Data")]
    public void SavePreyDataToXML(){
        // Writes whatever list is in memory now, such as one just rebuilt from Resources.
        XMLParser.SavePreyData(prey_data);
    }


    /// <summary>
    /// Copies a record onto a component. If no record has the id, the component is left unchanged;
    /// null lists in the record become empty arrays or lists.
    /// </summary>
    public void SetPreyData(string id, PreyInformation p){
        id = id.ToUpper(); // make sure upper


        PreyData pd = prey_data.Find(o => o.id == id);
        if(pd != null){
            KnowledgeManager.AnimalInformation info = KnowledgeManager.Instance.GetAnimalInformation(id);
            
            p.prey_name = pd.name;
            // The attack pattern comes from KnowledgeManager, not from the record, and is null
            // when KnowledgeManager has no entry for the id.
            p.attack_pattern = (info != null) ? info.attackPattern : null;
            p.air = pd.air;
            p.fire = pd.fire;
            p.water = pd.water;
            p.earth = pd.earth;
            // raw_earth gets the same value as earth.
            p.raw_earth = pd.earth;
            p.size = pd.size;
            p.prey_type = pd.type;
            p.article = pd.article;
            p.mastery = pd.mastery;
            p.masterySprite = (pd.mastery_sprite != null && pd.mastery_sprite != string.Empty)? Resources.Load<Sprite>(pd.mastery_sprite): null;
            p.scent = pd.scent;
            p.Abilities = (pd.abilities != null) ? new List<string>(pd.abilities) : new List<string>();
            // Combat Stats
            p.endCombatHealthRatio = pd.end_combat_health_ratio;
            // True only for a non-null, non-empty opener list.
            p.usesOpener = (pd.opener != null && pd.opener.Count > 0); //Will use loop instead of opener
            p.opener = (pd.opener != null) ? new List<string>(pd.opener).ToArray() : new string[0];
            p.stableStart = pd.start_at_first_action;
            p.actions = (pd.actions != null) ? new List<string>(pd.actions).ToArray() : new string[0];
            p.healthpercentfor2ndPhase = pd.health_percent_for_phase_2;
            p.secondPhaseActions = (pd.phase_2_actions != null) ? new List<string>(pd.phase_2_actions).ToArray() :new string[0];
            p.summonedCreatureName = pd.summoned_creature_name;
            p.combatLocation = (PreyInformation.CombatPosition) pd.combat_position;
            p.combat_zoom_level = pd.combat_size_mod;
            p.far_zoom_level = pd.far_size_mod;
            p.near_zoom_level = pd.near_size_mod;
            p.immediate_zoom_level = pd.immediate_size_mod;
            p.ambushOffset = pd.ambush_offset;
            // A missing alternate location becomes an empty string, not null.
            p.alternate_location_id = (pd.alternate_location_id == null) ? string.Empty : pd.alternate_location_id;
            p.chaseHeightOffset = pd.chase_height_offset;
            p.success_location = pd.success_location;
        }
    }

    /// <summary>
    /// Returns null when no record matches; a null id throws when ToUpper is called.
    /// </summary>
    public PreyData GetPreyData(string id){
        id = id.ToUpper();
        return prey_data.Find(o => o.id == id);
    }
}
