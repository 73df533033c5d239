// Stand-in for the Unity engine's core (UnityEngine: Object, GameObject, Component, Transform,
// MonoBehaviour, coroutines, Time, Input, Application, Debug, Resources, attributes), written for
// this project. It does for real the engine behaviour that the game's scripts rely on: Unity's null
// for destroyed objects, the lifecycle (Awake, OnEnable, Start, Update, coroutines, LateUpdate,
// OnDisable, OnDestroy), the serializer's copy for Instantiate, Find by name and tag. It draws
// nothing. EngineHost at the end is the small API that the console host drives; src/ never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && destroyed; }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            // Unity only honours DontDestroyOnLoad for a root object, or a component on one, and
            // warns otherwise. Here any object marks the root of its whole hierarchy as kept
            // across scene loads.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Array ret = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) ret.SetValue(found[i], i);
            return (Object[])ret;
        }

        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, false, Vector3.zero, Quaternion.identity); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineHost.Clone(original, null, true, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, true, position, rotation); }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dontDestroy;
        internal bool isAsset;
        internal bool lifecycleHeld;
        Transform transformValue;

        /// <summary>
        /// Any string is accepted here. Unity throws when a tag that is not defined in the
        /// project's tag list is set.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            isAsset = EngineHost.buildingPrefab;
            lifecycleHeld = EngineHost.holdLifecycle > 0;
            transformValue = new Transform();
            transformValue.gameObjectValue = this;
            components.Add(transformValue);
            EngineHost.Register(this);
        }

        public Transform transform { get { return transformValue; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isAsset) return false;
                for (Transform t = transformValue; t != null; t = t.parentValue)
                    if (!t.gameObjectValue.activeSelfValue) return false;
                return true;
            }
        }

        internal bool LifecycleRuns { get { return !isAsset && !lifecycleHeld && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (was != now && !lifecycleHeld) EngineHost.ActiveChanged(this, now);
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            if (type == typeof(RectTransform))
            {
                if (transformValue is RectTransform) return transformValue;
                RectTransform rect = new RectTransform();
                rect.TakeOver(transformValue);
                transformValue = rect;
                components[0] = rect;
                return rect;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectValue = this;
            components.Add(c);
            // A scene or prefab object has the serializer's defaults before the builder sets its fields, and again after.
            if (isAsset || lifecycleHeld) EngineHost.ApplySerializerDefaults(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T && !c.destroyed) return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform child in transformValue.children.ToArray())
                foreach (GameObject go in child.gameObjectValue.Subtree(includeInactive)) yield return go;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Subtree(includeInactive || isAsset))
            {
                Component c = go.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in Subtree(includeInactive || isAsset))
                foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transformValue; t != null; t = t.parentValue)
            {
                if (!t.gameObjectValue.activeInHierarchy && !isAsset) continue;
                T c = t.gameObjectValue.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = transformValue; t != null; t = t.parentValue)
                if (includeInactive || isAsset || t.gameObjectValue.activeInHierarchy) found.AddRange(t.gameObjectValue.GetComponents<T>());
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineHost.SceneObjects())
                    if (root.transform.parent == null && root.name == parts[0] && root.activeInHierarchy)
                    {
                        Transform t = root.transform.Find(parts[1]);
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return EngineHost.SceneObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// An undefined tag just finds nothing and gives null here, where Unity throws for a tag
        /// that is not in the project's list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.SceneObjects().FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.SceneObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject { get { return gameObjectValue; } }
        public Transform transform { get { return gameObjectValue.transform; } }
        public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }
        public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

        public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }
        public Component GetComponentInChildren(Type type) { return gameObjectValue.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return gameObjectValue.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return gameObjectValue.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectValue.GetComponentsInParent<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;
        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (gameObjectValue != null && gameObjectValue.LifecycleRuns && awoken) EngineHost.EnabledChanged(this, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { EngineHost.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { EngineHost.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }
        public void Invoke(string methodName, float time) { EngineHost.invokes.Add(new EngineHost.PendingInvoke { target = this, method = methodName, at = Time.time + time }); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        internal void TakeOver(Transform old)
        {
            gameObjectValue = old.gameObjectValue;
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            parentValue = old.parentValue;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(old)] = this;
            children = old.children;
            foreach (Transform child in children) child.parentValue = this;
        }

        public Transform parent { get { return parentValue; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public Vector3 position
        {
            get { return parentValue != null ? parentValue.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentValue != null ? parentValue.InverseTransformPoint(value) : value; }
        }

        public Quaternion rotation
        {
            get { return parentValue != null ? parentValue.rotation * localRotation : localRotation; }
            set { localRotation = parentValue != null ? Quaternion.Inverse(parentValue.rotation) * value : value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        /// <summary>
        /// Scales are multiplied axis by axis and parent rotation is ignored. Under a rotated
        /// parent with non-uniform scale, this gives other numbers than Unity's lossyScale.
        /// </summary>
        public Vector3 lossyScale
        {
            get { return parentValue != null ? Vector3.Scale(parentValue.lossyScale, localScale) : localScale; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentValue != null ? parentValue.localToWorldMatrix * local : local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentValue != null ? parentValue.TransformPoint(v) : v;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 v = parentValue != null ? parentValue.InverseTransformPoint(point) : point;
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
        }

        static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentValue) return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObjectValue.activeInHierarchy;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            bool isActive = gameObjectValue.activeInHierarchy;
            if (wasActive != isActive && !gameObjectValue.lifecycleHeld) EngineHost.ActiveChanged(gameObjectValue, isActive);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>
        /// Writes the size straight into sizeDelta, with no anchors or parent size. In Unity this
        /// only agrees when the anchors coincide, because otherwise the anchor spread times the
        /// parent size is subtracted first.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeAt;
        internal int resumeFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        /// <summary>
        /// These are writable fields here, where Unity's are read-only properties. EngineHost.Step
        /// advances them by the fixed FrameStep of one thirtieth of a second each frame, not by
        /// measured real time, and smoothDeltaTime is always equal to deltaTime.
        /// </summary>
        public static float deltaTime;
        public static float smoothDeltaTime;
        public static float time;
        internal static int frameCount;
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }
        public static void LogWarning(object message) { Write(message, LogType.Warning); }
        public static void LogError(object message) { Write(message, LogType.Error); }
        internal static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }
        /// <summary>
        /// Does nothing here; in the Unity editor it pauses play mode.
        /// </summary>
        public static void Break() { }

        static void Write(object message, LogType type, string stackTrace = "")
        {
            string text = message == null ? "Null" : message.ToString();
            if (EngineHost.printLog) Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.OnLog(text, stackTrace ?? "", type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// The folder the program runs from, without a trailing separator. Unity gives the Assets
        /// folder in the editor and the player's data folder in a build, so Resources are looked
        /// for in a Resources folder beside the executable.
        /// </summary>
        public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// A fixed game-save folder under the user's local application data, created if missing.
        /// Unity's path is built from the company and product names instead.
        /// </summary>
        public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-save");
        public static bool isEditor;
        public static bool runInBackground;
        public static event LogCallback logMessageReceived;

        internal static void OnLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }

        /// <summary>
        /// Ignores the URL. Unity hands it to the system to open, for example in a web browser.
        /// </summary>
        public static void OpenURL(string url) { }
        public static void Quit() { EngineHost.Quit(); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];

        public static string inputString = "";
        public static Vector3 mousePosition;

        /// <summary>Horizontal and Vertical answer from the held arrow keys (and A/D, W/S); other axes are still.</summary>
        public static float GetAxis(string axisName)
        {
            // Unity's default axes ease toward ±1 and back over several frames by their gravity
            // and sensitivity. Here the value jumps at once to -1, 0 or 1, and opposite keys held
            // together cancel to 0.
            if (axisName == "Horizontal") return (held.Contains(KeyCode.RightArrow) || held.Contains(KeyCode.D) ? 1f : 0f) - (held.Contains(KeyCode.LeftArrow) || held.Contains(KeyCode.A) ? 1f : 0f);
            if (axisName == "Vertical") return (held.Contains(KeyCode.UpArrow) || held.Contains(KeyCode.W) ? 1f : 0f) - (held.Contains(KeyCode.DownArrow) || held.Contains(KeyCode.S) ? 1f : 0f);
            return 0f;
        }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = new bool[3];
            mouseUp = new bool[3];
            inputString = "";
        }
    }

    public static class Resources
    {
        static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }
        static readonly Type[] artTypes = { typeof(Sprite), typeof(Texture2D), typeof(Texture), typeof(AudioClip), typeof(Material) };

        /// <summary>
        /// With the plain Object type, only a registered prefab, or a .prefab file turned into an
        /// empty one, comes back. An image, sound or material file gives null, where Unity would
        /// return the asset.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        internal static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (EngineHost.prefabs.TryGetValue(path, out prefab) && prefab)
            {
                if (type.IsInstanceOfType(prefab)) return prefab;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            }
            // Unity's resource paths ignore case.
            string file = FindFile(path);
            if (file != null && file.EndsWith(".prefab") && type.IsAssignableFrom(typeof(GameObject)))
                return EngineHost.RegisterPrefab(path, () => new GameObject(Path.GetFileName(path)));
            // Returns a new blank object of the asked art type, named after the path, even when no
            // file was found and on every call. Unity gives null for a missing asset and the same
            // asset each time.
            if (artTypes.Contains(type))
            {
                Object placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = Path.GetFileName(path);
                return placeholder;
            }
            return null;
        }

        static string FindFile(string path)
        {
            string dir = Folder;
            string[] parts = path.Split('/');
            for (int i = 0; i < parts.Length - 1 && dir != null; i++)
                dir = Directory.Exists(dir) ? Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase)) : null;
            if (dir == null) return null;
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase));
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> found = new List<Object>();
            string prefix = path.TrimEnd('/') + "/";
            foreach (string key in EngineHost.prefabs.Keys.ToList())
                if ((key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || string.Equals(key, path, StringComparison.OrdinalIgnoreCase)) && EngineHost.prefabs[key]) found.Add(Load(key, type));
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir))
                {
                    string key = prefix + Path.GetFileNameWithoutExtension(file);
                    if (!EngineHost.prefabs.ContainsKey(key)) found.Add(Load(key, type));
                }
            return found.Where(o => o != null).ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }

    /// <summary>
    /// What the console host drives: the player loop, input, clicks, scene and prefab building.
    /// </summary>
    public static partial class EngineHost
    {
        public const float FrameStep = 1f / 30f;
        public static bool quitRequested;
        public static bool printLog = true;
        public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        public static string activeScene = "";

        internal static bool buildingPrefab;
        internal static int holdLifecycle;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        static string sceneToLoad;
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        internal class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float at;
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        /// <summary>The live objects of the loaded scene and of DontDestroyOnLoad, in hierarchy order.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in objects.Where(go => go.transform.parentValue == null && !go.destroyed).ToList())
                foreach (GameObject go in root.Subtree(true)) if (!go.destroyed) yield return go;
        }

        // ---- lifecycle ----

        /// <summary>The script's method for a message, found by name up its classes, private ones too.</summary>
        static MethodInfo FindMessage(Component target, string message, int argCount)
        {
            Type type = target.GetType();
            string key = type.FullName + ":" + message + ":" + argCount;
            MethodInfo method;
            if (!messageCache.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
                messageCache[key] = method;
            }
            return method;
        }

        internal static object SendMessage(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target, message, args.Length);
            if (method == null) return null;
            try
            {
                object result = method.Invoke(target, args);
                if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null) return;
            behaviours.Add(b);
            if (c.gameObjectValue.LifecycleRuns) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                SendMessage(b, "Awake");
            }
            if (b.enabledValue && !b.enabledCalled && b.gameObjectValue.activeInHierarchy && !b.destroyed)
            {
                b.enabledCalled = true;
                SendMessage(b, "OnEnable");
            }
        }

        static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            SendMessage(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) Wake(b); else Disable(b);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (GameObject child in go.Subtree(true).ToList())
            {
                if (child.isAsset || child.lifecycleHeld) continue;
                foreach (Component c in child.components.ToList())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null) continue;
                    if (active && child.activeInHierarchy) Wake(b);
                    else if (!active)
                    {
                        Disable(b);
                        StopCoroutines(b as MonoBehaviour, co => true);
                    }
                }
            }
        }

        /// <summary>Holds Awake and OnEnable of the objects created until EndBuild, as a scene file's loading does.</summary>
        static void BeginBuild() { holdLifecycle++; }

        static void EndBuild()
        {
            if (--holdLifecycle > 0) return;
            List<GameObject> held = objects.Where(go => go.lifecycleHeld).ToList();
            foreach (GameObject go in held)
            {
                go.lifecycleHeld = false;
                foreach (Component c in go.components) ApplySerializerDefaults(c);
            }
            WakeAll(held);
        }

        /// <summary>Awake and OnEnable of the scripts on the active ones of newly made objects.</summary>
        static void WakeAll(List<GameObject> made)
        {
            foreach (GameObject go in made)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList()) if (c is Behaviour) Wake((Behaviour)c);
        }

        /// <summary>Builds a prefab: objects created inside build are assets, out of the scene.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            bool was = buildingPrefab;
            buildingPrefab = true;
            GameObject root = build();
            buildingPrefab = was;
            foreach (GameObject go in root.Subtree(true))
                foreach (Component c in go.components) ApplySerializerDefaults(c);
            prefabs[path] = root;
            return root;
        }

        // ---- the serializer ----

        static bool IsStub(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static IEnumerable<FieldInfo> SerializedFields(Type type, Type stopAt)
        {
            for (Type t = type; t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                bool stub = IsStub(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (stub || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
            }
        }

        static Type StopType(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t)) return typeof(Component);
            if (typeof(Behaviour).IsAssignableFrom(t)) return typeof(Behaviour);
            if (typeof(Component).IsAssignableFrom(t)) return typeof(Component);
            return typeof(object);
        }

        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t)
                && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsArray && !IsList(t) && !t.IsGenericTypeDefinition
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        /// <summary>What Unity's serializer does for a scene or prefab object: null strings, arrays,
        /// lists, UnityEvents and [Serializable] classes in serialized fields are created.</summary>
        internal static void ApplySerializerDefaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType(), StopType(target.GetType())))
            {
                if (IsStub(f.DeclaringType) && target is Component) continue;
                object value = f.GetValue(target);
                Type t = f.FieldType;
                if (value != null)
                {
                    if (IsSerializableClass(value.GetType()) && !(value is Events.UnityEventBase)) ApplySerializerDefaults(value, depth + 1);
                    else if (value is IList && !(value is string))
                        foreach (object item in (IList)value)
                            if (item != null && IsSerializableClass(item.GetType())) ApplySerializerDefaults(item, depth + 1);
                    continue;
                }
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray && t.GetArrayRank() == 1) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(target, Activator.CreateInstance(t));
                else if (IsSerializableClass(t))
                {
                    object created = Activator.CreateInstance(t, true);
                    f.SetValue(target, created);
                    ApplySerializerDefaults(created, depth + 1);
                }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(new ReferenceComparer());
            bool wasBuilding = buildingPrefab;
            buildingPrefab = false;
            holdLifecycle++;
            GameObject root = CloneTree(source, map);
            buildingPrefab = wasBuilding;
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
                if (pair.Key is Component) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (placed)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            holdLifecycle--;
            List<GameObject> made = root.Subtree(true).ToList();
            foreach (GameObject go in made) go.lifecycleHeld = holdLifecycle > 0;
            if (holdLifecycle == 0) WakeAll(made);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component made;
                if (c is Transform)
                {
                    if (c is RectTransform) copy.AddComponent(typeof(RectTransform));
                    made = copy.transform;
                }
                else
                {
                    made = (Component)Activator.CreateInstance(c.GetType(), true);
                    made.gameObjectValue = copy;
                    copy.components.Add(made);
                    if (made is Behaviour)
                    {
                        ((Behaviour)made).enabledValue = ((Behaviour)c).enabledValue;
                        behaviours.Add((Behaviour)made);
                    }
                }
                map[c] = made;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyComponent(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Transform)
            {
                Transform a = (Transform)from, b = (Transform)to;
                b.localPosition = a.localPosition;
                b.localRotation = a.localRotation;
                b.localScale = a.localScale;
                if (a is RectTransform) ((RectTransform)b).sizeDelta = ((RectTransform)a).sizeDelta;
                return;
            }
            CopyFields(from, to, map, 0);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), StopType(from.GetType())))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object asObject = value as Object;
            if (asObject != null)
            {
                Object mapped;
                return map.TryGetValue(asObject, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || depth > 7) return value;
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array src = (Array)value;
                Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return dst;
            }
            if (IsList(t))
            {
                IList src = (IList)value;
                IList dst = (IList)Activator.CreateInstance(t);
                foreach (object item in src) dst.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
                return dst;
            }
            // A [Serializable] struct of the game's is copied field by field too, its references pointed at the copy.
            bool gameStruct = t.IsValueType && !IsStub(t) && t.IsDefined(typeof(SerializableAttribute), false);
            if (gameStruct || IsSerializableClass(t) || (IsStub(t) && t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                object copy = Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        class ReferenceComparer : IEqualityComparer<Object>
        {
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToList()) DestroyComponent(c, active);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // A Transform is left in place without a message. Unity refuses too, but logs an
                // error saying the Transform cannot be destroyed.
                if (comp is Transform) return;
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (active) Disable(b);
                StopCoroutines(b as MonoBehaviour, co => true);
                if (b.awoken) SendMessage(b, "OnDestroy");
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy && !owner.gameObject.lifecycleHeld)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            if (owner == null) return;
            foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        static int advancing;

        static void Advance(Coroutine co)
        {
            advancing++;
            try { AdvanceRoutine(co); }
            finally { advancing--; }
        }

        static void AdvanceRoutine(Coroutine co)
        {
            while (!co.done)
            {
                bool more;
                try { more = co.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (!more || co.done) { Finish(co); return; }
                object current = co.routine.Current;
                co.waitingOn = current;
                co.resumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)current).seconds;
                // A WaitUntil, like a nested routine, is run at once when yielded: one already true goes on.
                // One yielded by a routine that another routine started waits for the next frame's check,
                // so a routine that restarts itself behind a true WaitUntil runs once a frame.
                else if (current is WaitUntil && advancing == 1)
                {
                    bool ready;
                    try { ready = ((WaitUntil)current).predicate(); }
                    catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                    if (ready) continue;
                }
                else if (current is IEnumerator)
                {
                    Coroutine child = StartCoroutine(co.owner, (IEnumerator)current);
                    co.waitingOn = child;
                    if (child == null || child.done) continue;
                }
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is WaitUntil) return Time.frameCount >= co.resumeFrame && ((WaitUntil)w).predicate();
            if (w is Coroutine) return ((Coroutine)w).done;
            return Time.frameCount >= co.resumeFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            bool progressed = true;
            HashSet<Coroutine> ran = new HashSet<Coroutine>();
            while (progressed)
            {
                progressed = false;
                foreach (Coroutine co in coroutines.ToList())
                {
                    if (co.done || ran.Contains(co) || !co.owner) continue;
                    bool ready;
                    try { ready = Ready(co, endOfFrame); }
                    catch (Exception e) { Debug.LogException(e); Finish(co); continue; }
                    if (!ready) continue;
                    ran.Add(co);
                    Advance(co);
                    progressed = true;
                }
            }
        }

        // ---- the player loop ----

        static readonly float[] recentDeltas = new float[5];

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step()
        {
            Time.frameCount++;
            Time.deltaTime = FrameStep;
            Time.smoothDeltaTime = Time.deltaTime;
            Time.time += Time.deltaTime;

            foreach (Behaviour b in behaviours.ToList())
            {
                if (b.destroyed || b.started || !b.enabledValue || !b.awoken || !b.gameObjectValue.LifecycleRuns) continue;
                b.started = true;
                SendMessage(b, "Start");
            }
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.started && b.enabledValue && b.gameObjectValue.LifecycleRuns) SendMessage(b, "Update");
            foreach (PendingInvoke inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (inv.target) SendMessage(inv.target, inv.method);
            }
            RunCoroutines(false);
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.started && b.enabledValue && b.gameObjectValue.LifecycleRuns) SendMessage(b, "LateUpdate");
            RunCoroutines(true);

            foreach (KeyValuePair<Object, float> pending in destroyQueue.Where(p => p.Value <= Time.time).ToList())
            {
                destroyQueue.Remove(pending);
                DestroyNow(pending.Key);
            }
            Input.EndFrame();
            if (sceneToLoad != null) LoadSceneNow();
        }

        public static void RequestScene(string name) { sceneToLoad = name; }

        /// <summary>The player quits: every script on an active object gets OnApplicationQuit, once.</summary>
        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (Behaviour b in behaviours.ToList())
                if (!b.destroyed && b.awoken && b.gameObjectValue.activeInHierarchy) SendMessage(b, "OnApplicationQuit");
        }

        static void LoadSceneNow()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (GameObject go in objects.Where(o => o.transform.parentValue == null && !o.dontDestroy).ToList()) DestroyNow(go);
            LoadScene(name);
        }

        /// <summary>Builds a scene by its registered builder.</summary>
        public static void LoadScene(string name)
        {
            activeScene = name;
            BeginBuild();
            try { sceneBuilders[name](); }
            finally { EndBuild(); }
        }

        /// <summary>Destroys every object and forgets all engine state, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            invokes.Clear();
            prefabs.Clear();
            sceneBuilders.Clear();
            sceneToLoad = null;
            quitRequested = false;
            holdLifecycle = 0;
            buildingPrefab = false;
            Time.time = 0f;
            Time.frameCount = 0;
            Input.held.Clear();
            hovered = null;
            pointed = null;
            Input.EndFrame();
        }

        // ---- input ----

        public static void PressKey(KeyCode key)
        {
            Input.down.Add(key);
            Input.held.Add(key);
            Step();
            Input.held.Remove(key);
            Input.up.Add(key);
            Step();
        }

        public static void TypeText(string text)
        {
            Input.inputString = text + "\r";
            Input.down.Add(KeyCode.Return);
            Step();
        }

        /// <summary>Whether a script on the object answers a mouse message.</summary>
        public static bool AnswersMouse(GameObject go)
        {
            string[] messages = { "OnMouseDown", "OnMouseUpAsButton", "OnMouseUp", "OnMouseEnter", "OnMouseExit", "OnMouseDrag" };
            return go.components.OfType<MonoBehaviour>().Any(m => messages.Any(msg => FindMessage(m, msg, 0) != null));
        }

        static void SendMouse(GameObject go, string message)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList())
                if (!m.destroyed && go) SendMessage(m, message);
        }

        static GameObject hovered;

        /// <summary>The mouse leaves the object it rests on, if any.</summary>
        static void Unhover()
        {
            if (hovered) SendMouse(hovered, "OnMouseExit");
            hovered = null;
            pointed = null;
        }

        /// <summary>The mouse goes to the middle of the object's collider and enters it.</summary>
        static void PointAt(GameObject go)
        {
            Unhover();
            pointed = go;
            Camera cam = Camera.main;
            Collider collider = go.GetComponents<Collider>().FirstOrDefault(c => c.enabled);
            Collider2D collider2D = go.GetComponents<Collider2D>().FirstOrDefault(c => c.enabled);
            Vector3 point = collider != null ? collider.bounds.center : collider2D != null ? collider2D.bounds.center : go.transform.position;
            Input.mousePosition = cam != null ? cam.WorldToScreenPoint(point) : point;
            SendMouse(go, "OnMouseEnter");
        }

        /// <summary>The mouse enters the object and stays there until a later input moves it.</summary>
        public static void Hover(GameObject go)
        {
            PointAt(go);
            hovered = go;
            Step();
        }

        /// <summary>The mouse moves to a screen point, over no object.</summary>
        public static void MoveMouse(float x, float y)
        {
            Unhover();
            Input.mousePosition = new Vector3(x, y, 0f);
        }

        /// <summary>The left button goes down in one frame and up in the next, where the mouse is, over no object.</summary>
        public static void Press()
        {
            Unhover();
            Input.mouseDown[0] = true;
            Input.mouseHeld[0] = true;
            Step();
            Input.mouseHeld[0] = false;
            Input.mouseUp[0] = true;
            Step();
        }

        /// <summary>A press, a move of a third of the screen's height over a few frames, and a release.</summary>
        public static void Swipe(Vector2 direction)
        {
            Unhover();
            Input.mouseDown[0] = true;
            Input.mouseHeld[0] = true;
            Step();
            for (int i = 0; i < 4; i++)
            {
                Input.mousePosition += (Vector3)(direction * (Screen.height / 12f));
                Step();
            }
            Input.mouseHeld[0] = false;
            Input.mouseUp[0] = true;
            Step();
        }

        /// <summary>A drag: the left button goes down on the object, the mouse moves to a screen point over a few
        /// frames (OnMouseDrag each frame), and the button comes up there.</summary>
        public static void Drag(GameObject go, Vector3 to)
        {
            PointAt(go);
            Input.mouseDown[0] = true;
            Input.mouseHeld[0] = true;
            SendMouse(go, "OnMouseDown");
            Step();
            Vector3 from = Input.mousePosition;
            for (int i = 1; i <= 4 && go; i++)
            {
                Input.mousePosition = Vector3.Lerp(from, to, i / 4f);
                SendMouse(go, "OnMouseDrag");
                Step();
            }
            Input.mouseHeld[0] = false;
            Input.mouseUp[0] = true;
            if (go) SendMouse(go, "OnMouseUp");
            Step();
            if (go) SendMouse(go, "OnMouseExit");
            pointed = null;
        }

        /// <summary>A key held down while the loop runs for the given time, then let go.</summary>
        public static void Hold(KeyCode key, float seconds)
        {
            Input.down.Add(key);
            Input.held.Add(key);
            float start = Time.time;
            do Step(); while (Time.time - start < seconds);
            Input.held.Remove(key);
            Input.up.Add(key);
            Step();
        }

        /// <summary>A click as the mouse gives it: enter, down, up as button, up, exit, a frame apart.</summary>
        public static void Click(GameObject go)
        {
            PointAt(go);
            Step();
            Input.mouseDown[0] = true;
            Input.mouseHeld[0] = true;
            SendMouse(go, "OnMouseDown");
            Step();
            Input.mouseHeld[0] = false;
            Input.mouseUp[0] = true;
            if (go) SendMouse(go, "OnMouseUpAsButton");
            if (go) SendMouse(go, "OnMouseUp");
            Step();
            if (go) SendMouse(go, "OnMouseExit");
            pointed = null;
        }
    }
}
