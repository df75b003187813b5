// Stand-in for the Unity engine's scripting API (UnityEngine.Object): destroyed-is-null comparisons, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name = "";
        static int s_ids;
        readonly int m_id = ++s_ids;

        public virtual string name { get { return m_name; } set { m_name = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_id; }
        public override bool Equals(object other)
        {
            if (other == null) return m_destroyed;
            return ReferenceEquals(this, other) || (other is Object && (Object)other == this);
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null, Vector3.zero, Quaternion.identity, false); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
        /// <summary>
        /// instantiateInWorldSpace is ignored, so the clone keeps the local pose copied from the
        /// original; Unity, when it is true, keeps the clone's world pose under the new parent.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Clone(original, parent, Vector3.zero, Quaternion.identity, false); }
        /// <summary>
        /// Position and rotation are written to localPosition and localRotation, also under a
        /// parent, while Unity treats them as world-space values.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, position, rotation, true); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Cloner.Clone(original, parent, position, rotation, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.DeferDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and any object is destroyed; Unity refuses to destroy
        /// an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            var go = obj as GameObject;
            if (go != null) { go.DestroyNow(); return; }
            var c = obj as Component;
            if (c != null)
            {
                if (c is Transform && c.gameObject != null) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
                c.DestroyNow();
                return;
            }
            obj.m_destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
            if (IsNull(go)) return;
            go.transform.root.gameObject.m_keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in Host.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                foreach (var c in go.m_comps)
                    if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }
    }

    // Clones a hierarchy for Instantiate: components' fields copied (all instance fields above MonoBehaviour),
    // references inside the hierarchy re-pointed (also in List<T> and arrays); UnityEvents, dictionaries and
    // [NonSerialized] fields keep the clone's own freshly constructed value.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3 pos, Quaternion rot, bool setPose)
        {
            if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            // Unlike Unity, which makes a copy of any Object it instantiates, this returns the
            // same instance.
            if (srcGo == null) return original; // plain assets (Sprite, ...) are shared
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            if (parent != null) root.transform.AttachTo(parent, -1);
            if (setPose) { root.transform.localPosition = pos; root.transform.localRotation = rot; }
            if (root.activeInHierarchy) GameObject.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            go.m_active = src.m_active;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            for (int i = 1; i < src.m_comps.Count; i++)
            {
                var sc = src.m_comps[i];
                var c = (Component)Activator.CreateInstance(sc.GetType(), true);
                c.m_go = go;
                go.m_comps.Add(c);
                map[sc] = c;
                pairs.Add(new KeyValuePair<Component, Component>(sc, c));
            }
            foreach (var child in src.transform.m_children)
                CloneTree(child.gameObject, map, pairs).transform.AttachTo(go.transform, -1);
            return go;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour) ((Behaviour)dst).m_enabled = ((Behaviour)src).m_enabled;
            for (var t = src.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Private fields are copied even without [SerializeField]; Unity copies only
                    // serialized fields (public, or marked [SerializeField]).
                    if (f.IsLiteral || f.IsNotSerialized) continue;   // [NonSerialized]: the clone keeps its own value
                    object v = f.GetValue(src), r;
                    if (Map(v, map, out r)) f.SetValue(dst, r);
                    else if (f.GetValue(dst) == null && v != null && v.GetType().GetConstructor(Type.EmptyTypes) != null)
                        f.SetValue(dst, Activator.CreateInstance(v.GetType()));
                }
        }

        // false: keep the clone's own fresh value (UnityEvents, dictionaries and other containers).
        static bool Map(object v, Dictionary<Object, Object> map, out object r)
        {
            r = v;
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return true;
            if (v is Events.UnityEventBase) return false;
            var o = v as Object;
            if (!ReferenceEquals(o, null)) { Object m; if (map.TryGetValue(o, out m)) r = m; return true; }
            var arr = v as Array;
            if (arr != null)
            {
                var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { object e; Map(arr.GetValue(i), map, out e); na.SetValue(e, i); }
                r = na; return true;
            }
            var vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(vt);
                foreach (var e in (IList)v) { object m; Map(e, map, out m); nl.Add(m); }
                r = nl; return true;
            }
            if (v is IEnumerable) return false;
            return true;
        }
    }
}
