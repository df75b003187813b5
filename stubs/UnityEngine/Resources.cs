// Stand-in for the Unity engine's scripting API (UnityEngine.Resources): loads the package's text prefabs (Resources/PATH.prefab) as assets kept out of the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Sprites never come from disk: each path gets one cached blank 4x4 sprite, never
            // null, even where Unity would find no asset and return null.
            if (typeof(Sprite).IsAssignableFrom(systemTypeInstance))
            {
                Object s;
                if (!s_cache.TryGetValue("sprite:" + path, out s)) s_cache["sprite:" + path] = s = Sprite.Blank(Path.GetFileName(path));
                return s;
            }
            Object o;
            if (!s_cache.TryGetValue(path, out o) || o.m_destroyed)
            {
                var file = Application.dataPath + "/Resources/" + path + ".prefab";
                // The asset is a text .prefab under dataPath/Resources, not an imported engine
                // asset; a missing one gives null as in Unity, but with a logged warning.
                if (!File.Exists(file)) { Debug.LogWarning("Resources.Load: no asset at " + file); return null; }
                s_cache[path] = o = Parse(file);
            }
            var go = (GameObject)o;
            if (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)) return go;
            if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
            // Only GameObject and component requests are served; any other asset type, such as a
            // TextAsset, gives null here, where Unity loads it.
            return null;
        }

        /// <summary>
        /// Nothing is unloaded; the returned operation is already finished.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        internal static void Clear()
        {
            foreach (var o in s_cache.Values) { var go = o as GameObject; if (go != null) Host.Kill(go); else o.m_destroyed = true; }
            s_cache.Clear();
        }

        // ---- the text prefab format (see STANDIN.md, Prefabs) ----
        static GameObject Parse(string file)
        {
            var nodes = new List<GameObject>();          // by depth
            var members = new List<string[]>();          // node index, member, value, line
            var all = new List<GameObject>();
            var listed = new Dictionary<GameObject, List<object>>();   // each node's components in the order the file names them
            GameObject root = null;
            int n = 0;
            foreach (var raw in File.ReadAllLines(file))
            {
                n++;
                var line = raw.TrimEnd('\r');
                var t = line.Trim();
                if (t.Length == 0 || t.StartsWith("#")) continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                if (t.StartsWith("."))
                {
                    int eq = t.IndexOf('=');
                    if (eq < 0 || all.Count == 0) { Debug.LogError(file + ":" + n + ": bad member line"); continue; }
                    members.Add(new[] { (all.Count - 1).ToString(), t.Substring(1, eq - 1).Trim(), t.Substring(eq + 1).Trim(), n.ToString() });
                    continue;
                }
                int colon = t.IndexOf(':');
                var name = colon < 0 ? t : t.Substring(0, colon).Trim();
                var go = new GameObject(name, true);
                if (depth == 0 || root == null) { if (root != null) { Debug.LogError(file + ":" + n + ": second root"); continue; } root = go; depth = 0; }
                else
                {
                    depth = Math.Min(depth, nodes.Count);
                    go.transform.AttachTo(nodes[depth - 1].transform, -1);
                }
                if (nodes.Count > depth) nodes.RemoveRange(depth, nodes.Count - depth);
                nodes.Add(go);
                all.Add(go);
                listed[go] = new List<object>();
                if (colon >= 0)
                    foreach (var tn in t.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var type = FindType(tn);
                        if (type == null) Debug.LogError(file + ":" + n + ": unknown component type " + tn);
                        else listed[go].Add(go.AddComponent(type));
                    }
            }
            foreach (var m in members)
            {
                var go = all[int.Parse(m[0])];
                try { SetMember(go, listed[go], m[1], m[2], root); }
                catch (Exception e) { Debug.LogError(file + ":" + m[3] + ": ." + m[1] + ": " + e.Message); }
            }
            return root;
        }

        static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found)) return found;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (var t in types)
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                        if (found == null || t.Namespace == "UnityEngine" || t.Namespace == "UnityEngine.UI") found = t;
            }
            if (found != null) s_types[name] = found;
            return found;
        }

        static void SetMember(GameObject go, List<object> listed, string member, string value, GameObject root)
        {
            if (member == "active") { go.m_active = bool.Parse(value); return; }
            var targets = new List<object>(listed);
            for (int i = 1; i < go.m_comps.Count; i++) if (!targets.Contains(go.m_comps[i])) targets.Add(go.m_comps[i]);
            targets.Add(go.transform);
            targets.Add(go);
            foreach (var target in targets)
            {
                var type = target.GetType();
                var f = type.GetField(member, BindingFlags.Public | BindingFlags.Instance);
                var p = f == null ? type.GetProperty(member, BindingFlags.Public | BindingFlags.Instance) : null;
                if (f == null && (p == null || !p.CanWrite)) continue;
                var decl = f != null ? f.DeclaringType : p.DeclaringType;
                if (!(target is Transform) && target != go && (decl == typeof(Object) || decl == typeof(Component))) continue;
                var mt = f != null ? f.FieldType : p.PropertyType;
                var v = Convert(value, mt, root);
                if (f != null) f.SetValue(target, v); else p.SetValue(target, v, null);
                return;
            }
            throw new Exception("no component of " + go.name + " has a public member " + member);
        }

        static float F(string s) { return float.Parse(s.Trim(), CultureInfo.InvariantCulture); }

        static object Convert(string value, Type t, GameObject root)
        {
            if (t == typeof(string)) return value.Replace("\\n", "\n").Replace("\\t", "\t");
            if (t == typeof(bool)) return bool.Parse(value);
            if (t.IsEnum) return Enum.Parse(t, value, true);
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
            var parts = value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (t == typeof(Vector3)) return parts.Length == 1 ? Vector3.one * F(parts[0]) : new Vector3(F(parts[0]), F(parts[1]), parts.Length > 2 ? F(parts[2]) : 0);
            if (t == typeof(Vector2)) return parts.Length == 1 ? Vector2.one * F(parts[0]) : new Vector2(F(parts[0]), F(parts[1]));
            if (t == typeof(Color)) return new Color(F(parts[0]), F(parts[1]), F(parts[2]), parts.Length > 3 ? F(parts[3]) : 1);
            if (t == typeof(Sprite)) return Sprite.Blank(value);
            var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (elem != null)
            {
                var items = new List<object>();
                int count;
                if (elem == typeof(Sprite) && int.TryParse(value, out count))
                    for (int i = 0; i < count; i++) items.Add(Sprite.Blank("sprite" + i));
                else if (value.Length > 0)
                    foreach (var s in value.Split('|')) items.Add(Convert(s.Trim(), elem, root));
                if (t.IsArray) { var a = Array.CreateInstance(elem, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var o in items) l.Add(o);
                return l;
            }
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                var node = value == "." ? root.transform : root.transform.Find(value);
                if (node == null) throw new Exception("no node at path " + value);
                if (t == typeof(GameObject)) return node.gameObject;
                var c = node.gameObject.GetComponent(t);
                if (c == null) throw new Exception("no " + t.Name + " on " + value);
                return c;
            }
            throw new Exception("cannot set a " + t.Name + " from text");
        }
    }
}
