// Stand-in for Unity's objects and message order, with RunFrame to play one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        public string name;
        internal bool destroyed;
        internal const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Only GameObjects can be copied here; Unity's Instantiate also accepts components and
        /// assets.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion)) {
            var map = new Dictionary<Object, Object>();
            foreach (var g in GameObject.Walk((GameObject)original)) {
                map[g] = (Object)g.MemberwiseClone();
                foreach (var c in g.components) map[c] = (Object)c.MemberwiseClone();
            }
            foreach (var copy in map.Values) {
                for (var t = copy.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(Declared)) {
                        var v = f.GetValue(copy) as Object;
                        if (v != null && map.ContainsKey(v)) f.SetValue(copy, map[v]);
                    }
                var behaviour = copy as MonoBehaviour;
                if (behaviour != null) behaviour.awoken = behaviour.started = behaviour.live = false;
                var g = copy as GameObject;
                if (g != null) {
                    g.components = g.components.Select(c => (Component)map[c]).ToList();
                    GameObject.All.Add(g);
                }
            }
            var root = (GameObject)map[original];
            root.name += "(Clone)";
            root.transform.localPosition = position;
            root.transform.rotation = rotation;
            root.transform.parent = null;
            return root;
        }

        /// <summary>
        /// Destruction is immediate here and only GameObjects are accepted; Unity delays it until
        /// after the current Update loop and can also destroy a single component.
        /// </summary>
        public static void Destroy(Object o) {
            if (!o) return;
            foreach (var g in GameObject.Walk((GameObject)o).ToList()) {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
                GameObject.All.Remove(g);
            }
        }

        public static T FindObjectOfType<T>() where T : Object {
            return GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object {
        public static readonly List<GameObject> All = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        private bool _active = true;

        public GameObject(string name) {
            this.name = name;
            All.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value) {
            _active = value;
            Refresh(this);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentsInChildren<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (components.Count > 1) Refresh(this);
            return c;
        }

        public void SendMessage(string methodName, object value = null) {
            foreach (var m in components.OfType<MonoBehaviour>().ToList()) MonoBehaviour.Call(m, methodName, value);
        }

        internal static IEnumerable<GameObject> Walk(GameObject g) {
            return new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => Walk(t.gameObject)));
        }

        internal static void Refresh(GameObject root) {
            foreach (var m in Walk(root).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) {
                var on = m && m.gameObject.activeInHierarchy;
                if (on && !m.awoken) { m.awoken = true; MonoBehaviour.Call(m, "Awake"); }
                if (on && m.enabled && !m.live) { m.live = true; MonoBehaviour.Call(m, "OnEnable"); }
                // Leaving the active hierarchy only clears the flag here; Unity calls OnDisable at
                // that point.
                m.live &= on;
            }
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return GameObject.Walk(gameObject).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here, so setting it calls neither OnEnable nor OnDisable, as Unity would.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, live;
        internal static readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();

        public void Invoke(string methodName, float time) {
            pending.Add(new KeyValuePair<float, Action>(Time.time + time, () => { if (this) Call(this, methodName); }));
        }

        public static void RunFrame(float deltaTime) {
            Time.deltaTime = Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            var all = GameObject.All.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var message in new[] { "Start", "Update", "LateUpdate" })
                foreach (var m in all.Where(m => m && m.enabled && m.gameObject.activeInHierarchy).ToList()) {
                    if (message != "Start" || !m.started) Call(m, message);
                    m.started = true;
                }
            foreach (var due in pending.Where(p => p.Key <= Time.time).ToList()) {
                pending.Remove(due);
                due.Value();
            }
        }

        internal static void Call(MonoBehaviour m, string methodName, object value = null) {
            MethodInfo method = null;
            for (var t = m.GetType(); method == null && t != typeof(Behaviour); t = t.BaseType)
                method = t.GetMethod(methodName, Declared);
            // A missing method is skipped silently here, whereas Unity's SendMessage by default
            // requires a receiver and logs an error.
            if (method == null) return;
            var args = method.GetParameters().Select((p, i) => i == 0 && value != null ? Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture)
                : p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
            method.Invoke(m, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component, IEnumerable {
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation;

        /// <summary>
        /// Sums local positions and ignores rotation and scale, unlike Unity.
        /// </summary>
        public Vector3 position { get { return _parent == null ? localPosition : _parent.position + localPosition; } }

        public Transform parent {
            get { return _parent; }
            set {
                _parent = value;
                GameObject.Refresh(gameObject);
            }
        }

        public void Translate(Vector3 translation) { localPosition = localPosition + translation; }
        public IEnumerator GetEnumerator() { return GameObject.All.Where(g => g.transform._parent == this).Select(g => g.transform).GetEnumerator(); }
    }

    public class Texture : Object {
    }
}
