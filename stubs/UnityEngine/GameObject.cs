// Stand-in for the Unity engine's scripting API (UnityEngine.GameObject): components, activation and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_comps = new List<Component>();
        internal bool m_active = true, m_asset, m_keep;
        /// <summary>
        /// The tag is a plain field that accepts any string, so CompareTag simply compares strings.
        /// In Unity, tag is a property, and setting it to a tag not defined in the project throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_asset = asset;
            var t = new RectTransform();
            t.m_go = this;
            m_comps.Add(t);
            if (!asset) Host.Register(this);
        }

        public Transform transform { get { return (Transform)m_comps[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t.m_parent) if (!t.gameObject.m_active) return false;
                return true;
            }
        }
        internal bool InScene { get { return !m_destroyed && !transform.root.gameObject.m_asset; } }
        internal bool LiveActive { get { return InScene && activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (!InScene || was == activeInHierarchy) return;
            if (value) Activate(this); else Deactivate(this);
        }

        // Awake/OnEnable for the behaviours of go's subtree that are now active in the hierarchy.
        internal static void Activate(GameObject go)
        {
            if (!go.m_active || go.m_destroyed) return;
            foreach (var c in go.m_comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed || !go.activeInHierarchy) continue;
                mb.Wake();
            }
            foreach (var t in go.transform.m_children.ToArray())
                if (go.activeInHierarchy && t.m_parent == go.transform) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                Host.StopCoroutines(mb);
                mb.Disable();
            }
            foreach (var t in go.transform.m_children.ToArray()) Deactivate(t.gameObject);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type)) return GetComponent(type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = this;
            m_comps.Add(c);
            var mb = c as MonoBehaviour;
            if (mb != null && LiveActive) mb.Wake();
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_comps) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_comps) if (!c.m_destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_comps) if (!c.m_destroyed && c is T) l.Add((T)(object)c);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var t in transform.m_children)
            {
                if (!includeInactive && !t.gameObject.m_active) continue;
                c = t.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l);
            return l.ToArray();
        }
        static void Collect<T>(GameObject go, bool inactive, List<T> l)
        {
            if (!inactive && !go.m_active) return;
            l.AddRange(go.GetComponents<T>());
            foreach (var t in go.transform.m_children) Collect(t.gameObject, inactive, l);
        }
        /// <summary>
        /// Every object up the parent chain is searched, whether or not it is active. Unity's
        /// parameterless GetComponentInParent only returns components on active objects unless
        /// includeInactive is passed.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.m_parent)
            {
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public static GameObject Find(string name)
        {
            bool path = name.IndexOf('/') >= 0;
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (!path) { if (go.name == name) return go; continue; }
                var p = name.TrimStart('/');
                var parts = p.Split('/');
                var t = go.transform;
                if (name.StartsWith("/") && t.m_parent != null) continue;
                if (t.name != parts[parts.Length - 1]) continue;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.m_parent; ok = t != null && t.name == parts[i]; }
                if (ok) return go;
            }
            return null;
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// The message goes out even when this object is inactive, because activity is never
        /// checked. Unity does not send messages to inactive objects.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool found = false;
            foreach (var c in m_comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed) continue;
                var m = Messages.Find(mb.GetType(), methodName);
                if (m == null) continue;
                found = true;
                var ps = m.GetParameters();
                Messages.Call(mb, m, ps.Length == 0 ? null : new[] { value });
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        internal void DestroyNow()
        {
            if (m_destroyed) return;
            bool live = LiveActive;
            foreach (var t in transform.m_children.ToArray()) t.gameObject.DestroyNow();
            foreach (var c in m_comps.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null) Host.Forget(mb);
                if (mb != null && live) { mb.Disable(); if (mb.m_awoken) Messages.Send(mb, "OnDestroy"); }
            }
            foreach (var c in m_comps) c.m_destroyed = true;
            transform.Detach();
            m_destroyed = true;
        }

        internal void Each(Action<MonoBehaviour> a)
        {
            foreach (var c in m_comps.ToArray()) { var mb = c as MonoBehaviour; if (mb != null && !mb.m_destroyed) a(mb); }
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    // Message lookup by reflection (private ones too), cached per type.
    internal static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            lock (cache)
            {
                if (cache.TryGetValue(key, out m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition) { m = mi; break; }
                cache[key] = m;
            }
            return m;
        }

        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            var m = Find(mb.GetType(), name);
            if (m != null) Call(mb, m, m.GetParameters().Length == 0 ? null : args);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, args);
                var e = r as System.Collections.IEnumerator;
                if (e != null && mb.gameObject != null) return mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            catch (Exception ex) { Debug.LogException(ex); }
            return null;
        }
    }
}
