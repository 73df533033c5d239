/*
 * Mirrors one player attribute onto an FMOD emitter parameter. It sends the starting value in
 * Start and afterwards sends only on frames where the value changed.
 */
using UnityEngine;
using FMODUnity;

public class AudioEffect : MonoBehaviour
{
    [Tooltip("Name of the audio Parameter that will be called from the event creator")]
    public string paramName;
    public string fmodParamName;
    /// <summary>
    /// When true, the emitter parameter is named by fmodParamName; otherwise paramName is used.
    /// </summary>
    public bool seperateParamName;

    float paramVal;
    float paramVal_last;

    [Tooltip("FMOD Event emitter that this script will be effecting")]
    public StudioEventEmitter em;

    void Start()
    {
        paramVal = PlayerAttributes.Instance.GetAttribute(paramName);//Get start value
        paramVal_last = paramVal;
        if(em == null)
        {
            // An unassigned emitter falls back to one on this object; if none is found, sending is
            // skipped.
            em = GetComponent<StudioEventEmitter>();
        }
        if (em != null)
        {
            em.SetParameter(seperateParamName ? fmodParamName : paramName, paramVal);//Passes starting param value to the emitter
        }
    }

    void Update()
    {
        paramVal = PlayerAttributes.Instance.GetAttribute(paramName);//Update start value

        if (em != null && paramVal != paramVal_last)
        {
            em.SetParameter(seperateParamName ? fmodParamName : paramName, paramVal);
        }

        paramVal_last = paramVal;
    }

}
