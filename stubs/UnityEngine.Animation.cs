// Stand-in for UnityEngine's Animator, written for this project. There are no controllers or
// clips: an Animator keeps the parameters it is given and the speed set on it, plays nothing, and
// its current state has length 0.
using System.Collections.Generic;

namespace UnityEngine {

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    // A parameter keeps its latest value in the default field of its type.
    public class AnimatorControllerParameter {
        public string name;
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
    }

    public struct AnimatorStateInfo {
        public float length;
    }

    public class Animator : Behaviour {
        List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();

        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters => parameterList.ToArray();
        public int parameterCount => parameterList.Count;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        public void Play(string stateName) { }
        public void Play(string stateName, int layer, float normalizedTime) { }
        public void StopPlayback() { }

        public void SetFloat(string name, float value) { Parameter(name, AnimatorControllerParameterType.Float).defaultFloat = value; }
        public void SetInteger(string name, int value) { Parameter(name, AnimatorControllerParameterType.Int).defaultInt = value; }
        public void SetBool(string name, bool value) { Parameter(name, AnimatorControllerParameterType.Bool).defaultBool = value; }

        AnimatorControllerParameter Parameter(string name, AnimatorControllerParameterType type) {
            AnimatorControllerParameter p = parameterList.Find(x => x.name == name);
            if (p == null) {
                p = new AnimatorControllerParameter { name = name, type = type };
                parameterList.Add(p);
            }
            return p;
        }
    }
}
