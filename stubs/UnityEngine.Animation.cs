// Stand-in for UnityEngine's Animator, written for this project. There are no controllers or
// clips: an Animator keeps the parameters it is given and the speed set on it, draws nothing, and
// its current state has length 0. The animation events and bool transitions that the host's
// builder registers (what a clip and a controller would hold) are kept: a transition's bool set
// true plays its state, and an event is sent as a message to the object's scripts when the state
// reaches its time.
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
        public string stringParameter;
        // A curve of the clip on a script's field instead: the value the field takes at the time.
        internal string field;
        internal object value;
    }

    // A transition of the controller: setting the bool parameter true plays the state.
    public class AnimatorTransition {
        public string boolParameter;
        public string stateName;
    }

    public class Animator : Behaviour {
        List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        internal List<AnimatorTransition> transitions = new List<AnimatorTransition>();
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
                    if (!this || !m) continue;
                    else if (e.field == null && e.stringParameter != null) EngineHost.SendMessage(m, e.functionName, e.stringParameter);
                    else if (e.field == null) EngineHost.SendMessage(m, e.functionName);
                    else if (m.GetType().GetField(e.field) != null) m.GetType().GetField(e.field).SetValue(m, e.value);
        }

        internal bool EventsAhead => enabled && gameObject.activeInHierarchy && events.Any(e => e.stateName == state && e.time >= stateTime);

        public void StopPlayback() { }

        public void SetFloat(string name, float value) { Parameter(name, AnimatorControllerParameterType.Float).defaultFloat = value; }
        public void SetInteger(string name, int value) { Parameter(name, AnimatorControllerParameterType.Int).defaultInt = value; }
        public void SetBool(string name, bool value) {
            Parameter(name, AnimatorControllerParameterType.Bool).defaultBool = value;
            AnimatorTransition next = transitions.Find(t => t.boolParameter == name);
            if (value && next != null && state != next.stateName) Play(next.stateName);
        }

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
        public static void AddAnimationEvent(Animator animator, string functionName, float time, string stateName = "", string stringParameter = null) {
            animator.events.Add(new AnimationEvent { stateName = stateName, time = time, functionName = functionName, stringParameter = stringParameter });
        }

        /// <summary>Registers a curve of the state's clip on a public field of the object's scripts: the field takes the value at the time.</summary>
        public static void AddAnimatedValue(Animator animator, string field, object value, float time, string stateName = "") {
            animator.events.Add(new AnimationEvent { stateName = stateName, time = time, field = field, value = value });
        }

        /// <summary>Registers a transition of the Animator's controller: setting the bool parameter true plays the state.</summary>
        public static void AddAnimatorTransition(Animator animator, string boolParameter, string stateName) {
            animator.transitions.Add(new AnimatorTransition { boolParameter = boolParameter, stateName = stateName });
        }

        /// <summary>Whether an active Animator's state still has an event to send.</summary>
        public static bool AnimationsPlaying() {
            return SceneObjects().Any(go => go.activeInHierarchy && go.GetComponents<Animator>().Any(a => a.EventsAhead));
        }
    }
}
