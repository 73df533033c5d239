/*
 * Copies player attribute values into Animator parameters every frame. IndexParameters matches
 * each entry's parameterName against the Animator's parameter list and stores the index and type
 * it finds. Update then writes each attribute through the setter for that type.
 */
using UnityEngine;

//Simple script that links some number of component animator parameters to player attributes.
public class AnimatorParameterAttributes : MonoBehaviour
{
    public Animator animatorController;

    [System.Serializable]
    public class ParameterAttribute
    {
        public string parameterName;
        public int parameterIndex;
        public string attributeName;
        public AnimatorControllerParameterType type;
    }

    public ParameterAttribute[] parameters;

    void Start()
    {
        animatorController = gameObject.GetComponent<Animator>();
        IndexParameters();
    }

    void Update()
    {
        // Entries with a positive parameterIndex are skipped, so each match is looked up only
        // once. A parameter found at index 0 keeps parameterIndex 0 and is looked up again every
        // frame.
        IndexParameters();
        if (animatorController != null)
        {
            foreach (ParameterAttribute pair in parameters)
            {
                float attributeValue = PlayerAttributes.Instance.GetAttribute(pair.attributeName);
                string parameterString = pair.parameterName;

                switch (pair.type)
                {
                    case AnimatorControllerParameterType.Float:
                        animatorController.SetFloat(parameterString, attributeValue);
                        break;
                    case AnimatorControllerParameterType.Int:
                        // Int parameters take the rounded attribute, and Mathf.RoundToInt rounds a
                        // value ending in .5 to the even integer, so 2.5 becomes 2.
                        animatorController.SetInteger(parameterString, Mathf.RoundToInt(attributeValue));
                        break;
                    case AnimatorControllerParameterType.Bool:
                        // Bool parameters are true only for values above zero; zero and negative
                        // values give false.
                        animatorController.SetBool(parameterString, attributeValue > 0 ? true : false);
                        break;
                    // Trigger parameters, and any other type, are not written.
                    default:
                        break;
                }
            }
        }
    }

    void IndexParameters()
    {
        if(animatorController != null)
        {
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].parameterIndex <= 0)
                {
                    for (int j = 0; j < animatorController.parameterCount; j++)
                    {
                        if (parameters[i].parameterName == animatorController.parameters[j].name)
                        {
                            parameters[i].parameterIndex = j;
                            parameters[i].type = animatorController.parameters[j].type;
                            break;
                        }
                    }
                }
            }
        }
    }
}
