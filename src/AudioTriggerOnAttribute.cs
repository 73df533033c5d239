/*
 * Plays or stops an FMOD emitter each frame, depending on how a player attribute compares with
 * attributeAmount. CheckAttribute reduces the attribute to an integer. Update plays the emitter
 * while that integer equals attributeAmount, or while it differs when equalNotEqual is set.
 */
using UnityEngine;
using FMODUnity;

public class AudioTriggerOnAttribute : MonoBehaviour
{
    private PlayerAttributes playerAttributes;
    public float attributeAmount;

    public string attributeTrigger = string.Empty;
    public bool equalNotEqual;
    public bool checkEqual;

    [Header("FMOD Audio Integration")]
    [Tooltip("FMOD emitter")]
    public StudioEventEmitter em;

    // Start is called before the first frame update
    void Start()
    {
        playerAttributes = PlayerAttributes.Instance;
    }

    // Update is called once per frame
    void Update()
    {
        if (this.equalNotEqual)
        {
            if (this.CheckAttribute(this.attributeTrigger) != attributeAmount)
            {
                if (!em.IsPlaying()) em.Play();
            }
            else
            {
                em.Stop();
            }
        }
        else if (this.CheckAttribute(this.attributeTrigger) == attributeAmount)
        {
            if (!em.IsPlaying()) em.Play();
        }
        else
        {
            em.Stop();
        }
    }

    private int CheckAttribute(string attributeName)
    {
        float attributeValue = this.playerAttributes.GetAttribute(attributeName);
        string attributeString = this.playerAttributes.GetAttributeString(attributeName);
        bool isFloat = this.playerAttributes.GetAttributeType(attributeName) == typeof(float);
        // Only a float attribute at or above attributeAmount, or a non-float one with a non-empty
        // string, gets scored; anything else gives -1.
        if ((attributeValue >= this.attributeAmount && isFloat) || (attributeString != string.Empty && !isFloat))
        {
            if (this.checkEqual)
            {
                // Example: with checkEqual, an attribute equal to attributeAmount 0 returns 0,
                // which Update then finds equal to 0 and plays.
                if (attributeValue == this.attributeAmount)
                {
                    return 0;
                }
                return -1;
            }
            else
            {
                // Example: attributeAmount 2 and a value of 4.7 give FloorToInt(2.7) = 2. Update
                // compares that 2 with attributeAmount 2 and finds them equal.
                return Mathf.FloorToInt(attributeValue - this.attributeAmount);
            }
        }
        else
        {
            return -1;
        }
    }
}
