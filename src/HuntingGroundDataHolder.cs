#if UNITY_EDITOR
using UnityEditor;
#endif
#pragma warning disable 0219, 0162
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HuntingGroundDataHolder : MonoBehaviour {
    [Serializable]
    public class HuntingGroundData{
        public string id;
        [TextArea]
        public string eventBody;
        [TextArea]
        public string eventBody_finished;
        public HuntingGroundEventGenerator.PreyListEntry[] possiblePreyList;
    }

    //Singleton
    public static HuntingGroundDataHolder Instance;

    public List<HuntingGroundData> huntingGroundData = new List<HuntingGroundData>();

    void Start () {
        Instance = this;
        huntingGroundData = XMLParser.GetHuntingGroundData();
    }

    public HuntingGroundData GetData(string id){
        foreach(HuntingGroundData d in huntingGroundData){
            if(d.id.Trim().ToUpper().Replace(' ', '_') == id.Trim().ToUpper().Replace(' ', '_')){
                return d;
            }
        }
        return new HuntingGroundData();
    }

    [ContextMenu( "Store HG Data" )]
    public void StoreAllHuntingGroundData() {
        UnityEngine.Object[] allResources = Resources.LoadAll("/");
        StartCoroutine( LoadAllData( allResources ) );
    }

    public IEnumerator LoadAllData( UnityEngine.Object[] allResources ) {
        int counter = 0;
        foreach(UnityEngine.Object o in allResources) {
            try {
                GameObject g = (GameObject)o;
                var generator = g.GetComponent<HuntingGroundEventGenerator>();
                if ( generator ) {
                
                    huntingGroundData.Add(new HuntingGroundData());
                    huntingGroundData[huntingGroundData.Count-1].id = g.name;

                    huntingGroundData[huntingGroundData.Count-1].eventBody = generator.eventBody;
                    huntingGroundData[huntingGroundData.Count-1].eventBody_finished = generator.eventBody_finished;
                    huntingGroundData[huntingGroundData.Count-1].possiblePreyList = generator.possiblePreyList;
                }
            

            }
            catch {

            }
            Debug.Log( counter );
            counter++;
            yield return new WaitForEndOfFrame();
        }
    }

    [ContextMenu("Save Hunting Ground Data to XML")]
    public void SaveHuntingGroundData() {
        XMLParser.SaveHuntingGroundData( huntingGroundData.ToArray() );
    }
}
