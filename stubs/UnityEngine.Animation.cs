// Stand-in for UnityEngine's Animator, written for this project. There are no controllers or
// clips: an Animator keeps the parameters it is given and the speed set on it, draws nothing, and
// its current state has length 0. The animation events that the host's builder registers (what a
// clip would hold) are sent as messages to the object's scripts when the state reaches their time.
using System.Collections.Generic;
using System.Linq;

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

    // An event of a state's clip: at a time into the state ("" is the state that plays on enable).
    public class AnimationEvent {
        public string stateName = "";
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour {
        List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        string state = "";
        float stateTime;

        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters => parameterList.ToArray();
        public int parameterCount => parameterList.Count;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

        public void Play(string stateName) { Play(stateName, 0, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; stateTime = 0f; }

        // Enabling starts the default state again, as Unity's Animator does.
        void OnEnable() { state = ""; stateTime = 0f; }

        void Update() {
            float before = stateTime;
            stateTime += Time.deltaTime * speed;
            foreach (AnimationEvent e in events.Where(e => e.stateName == state && e.time >= before && e.time < stateTime).ToList())
                foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
                    if (this && m) EngineHost.SendMessage(m, e.functionName);
        }

        internal bool EventsAhead => enabled && gameObject.activeInHierarchy && events.Any(e => e.stateName == state && e.time >= stateTime);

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

    public static partial class EngineHost {
        /// <summary>Registers an animation event on the Animator: the clip of the state calls the method at the time.</summary>
        public static void AddAnimationEvent(Animator animator, string functionName, float time, string stateName = "") {
            animator.events.Add(new AnimationEvent { stateName = stateName, time = time, functionName = functionName });
        }

        /// <summary>Whether an active Animator's state still has an event to send.</summary>
        public static bool AnimationsPlaying() {
            return SceneObjects().Any(go => go.activeInHierarchy && go.GetComponents<Animator>().Any(a => a.EventsAhead));
        }
    }
}
