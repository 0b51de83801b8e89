// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object obj ? this == obj : o == null && IsNull(this);
        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0) PlayerLoopStandIn.Schedule(t, () => Destroy(obj, 0f));
            else PlayerLoopStandIn.pendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }
        internal virtual void DestroyNow() => destroyed = true;

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType<Object>().FirstOrDefault(type.IsInstanceOfType);
        /// <summary>
        /// Only components are collected from the active hierarchy, so
        /// FindObjectsOfType&lt;GameObject&gt;() and FindObjectOfType(typeof(GameObject)) come back
        /// empty here, whereas Unity returns active game objects as well.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject root in PlayerLoopStandIn.roots.ToArray())
                if (root.activeInHierarchy) found.AddRange(root.GetComponentsInChildren<T>(false));
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);
        /// <summary>
        /// worldPositionStays is ignored, so both values give the same result as the two-argument
        /// overload. In Unity the flag chooses between keeping the world pose and keeping the local
        /// pose under the new parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, (position, rotation));
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, (position, rotation));

        static T Clone<T>(T original, Transform parent, (Vector3, Quaternion)? pose) where T : Object
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            // An original that is neither a GameObject nor a Component, such as a Material or a
            // Texture2D, fails this cast, whereas Unity can instantiate any Object.
            GameObject source = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            GameObject copy = Cloner.CloneTree(source, parent, pose);
            if (original is GameObject) return (T)(Object)copy;
            return (T)(Object)Cloner.lastMap[original];
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    /// <summary>
    /// The required type is dropped by the constructor, so nothing here adds it. Unity adds the
    /// required component when the script is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type t) { } }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go?.name ?? ""; set { if (go != null) go.name = value; } }
        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when setting a tag that is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.tag == t;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole game object here. Unity refuses and logs
            // an error telling the caller to destroy the game object instead.
            if (this is Transform) { go.DestroyNow(); return; }
            if (this is Behaviour b && go.activeInHierarchy && b.enabled) b.CallMessage("OnDisable");
            if (this is MonoBehaviour mb && mb.awoken) mb.CallMessage("OnDestroy");
            if (this is MonoBehaviour m) m.StopAllCoroutines();
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go != null && go.activeInHierarchy && this is MonoBehaviour mb && mb.awoken)
                    mb.CallMessage(value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => enabled && go != null && go.activeInHierarchy;

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                         .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                return methods[(type, name)] = m;
            }
        }

        /// <summary>Calls a Unity message (Awake, Start, OnEnable...) if the script declares it; a coroutine message is started.</summary>
        internal bool CallMessage(string name, object arg = null, bool withArg = false)
        {
            MethodInfo m = FindMethod(GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            try
            {
                object result = m.Invoke(this, args);
                if (result is System.Collections.IEnumerator e && this is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return true;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool isAsset;   // a prefab: not in the scene, never awoken
        internal bool isBlank;   // made by the stand-in: Find and GetComponent fill in what is missing
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            // Unity gives a new GameObject a plain Transform, not a RectTransform.
            components.Add(new RectTransform { go = this }); // every object carries a RectTransform, so UI code finds one
            PlayerLoopStandIn.roots.Add(this);
            foreach (Type t in types) AddComponent(t);
        }

        internal static GameObject CreateAsset(string name)
        {
            var g = new GameObject(name);
            PlayerLoopStandIn.roots.Remove(g);
            g.isAsset = true;
            return g;
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => selfActive && !destroyed && !InAsset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool InAsset { get { Transform t = transform; while (t.parent != null) t = t.parent; return t.gameObject.isAsset; } }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            if (!value)
            {
                bool was = activeInHierarchy;
                if (was) Broadcast(this, b => { if (b.enabled) b.CallMessage("OnDisable"); if (b is MonoBehaviour mb) mb.StopAllCoroutines(); });
                selfActive = false;
            }
            else
            {
                selfActive = true;
                if (activeInHierarchy) Activate(this);
            }
        }

        /// <summary>Awake (first time) and OnEnable for every behaviour that has just become active in the hierarchy.</summary>
        internal static void Activate(GameObject g)
        {
            foreach (MonoBehaviour mb in EnumerateActive(g).OfType<MonoBehaviour>().ToList())
            {
                if (mb.destroyed || !mb.gameObject.activeInHierarchy) continue;
                if (!mb.awoken) mb.Awaken();
                else if (mb.enabled) mb.CallMessage("OnEnable");
            }
        }

        static IEnumerable<Component> EnumerateActive(GameObject g)
        {
            if (!g.selfActive) yield break;
            foreach (Component c in g.components.ToList()) yield return c;
            foreach (Transform child in g.transform.children.ToList())
                foreach (Component c in EnumerateActive(child.gameObject)) yield return c;
        }

        static void Broadcast(GameObject g, Action<Behaviour> action)
        {
            foreach (Behaviour b in EnumerateActive(g).OfType<MonoBehaviour>().Where(m => m.awoken).ToList()) action(b);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                SerializedFields.FillDefaults(mb);
                if (activeInHierarchy) mb.Awaken();
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            Component c = components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.destroyed);
            // Unity's GetComponent never adds a component; this fallback for blank objects does.
            if (c == null && isBlank && SerializedFields.IsEngineType(type) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                c = AddComponent(type);
            return c;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = (T)(object)components.FirstOrDefault(x => x is T && !x.destroyed);
            return component != null;
        }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in g.transform.children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.components.Where(x => !x.destroyed).OfType<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            bool found = false;
            foreach (Behaviour b in components.OfType<Behaviour>().ToList())
                found |= b.CallMessage(methodName, value, value != null);
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject root in PlayerLoopStandIn.roots.ToArray())
            {
                if (!root.activeInHierarchy) continue;
                if (root.name == name) return root;
                Transform t = root.transform.FindDeep(name);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (activeInHierarchy) Broadcast(this, b => { if (b.enabled) b.CallMessage("OnDisable"); });
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                if (mb.awoken) mb.CallMessage("OnDestroy");
                mb.StopAllCoroutines();
                mb.destroyed = true;
            }
            foreach (Component c in components) c.destroyed = true;
            destroyed = true;
            transform.parent?.children.Remove(transform);
            PlayerLoopStandIn.roots.Remove(this);
        }
    }
}
