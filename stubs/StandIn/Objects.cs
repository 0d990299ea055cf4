// The engine stand-in's object services (no Unity counterpart type): AddComponent, Instantiate's deep copy,
// Destroy, Find, and the blank placeholders that stand in for the scenes and prefabs that are not written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Objects
    {
        const int MAX_DEPTH = 6;          // nesting of placeholder components
        const int ARRAY_LENGTH = 32;      // default length of a placeholder array
        const BindingFlags INSTANCE = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_stubs = typeof(Object).Assembly;

        // ---------------------------------------------------------------- hierarchy walks and finds

        /// <summary>root and its descendants, parents first; with selfActiveOnly, subtrees of deactivated children are left out.</summary>
        internal static List<GameObject> Subtree(GameObject root, bool selfActiveOnly)
        {
            var l = new List<GameObject>();
            void Add(GameObject g) { l.Add(g); foreach (Transform c in g.m_transform.m_children) if (!selfActiveOnly || c.m_go.m_active_self) Add(c.m_go); }
            Add(root);
            return l;
        }

        /// <summary>root and descendants for GetComponent(s)InChildren: active objects only unless includeInactive.</summary>
        internal static List<GameObject> Walk(GameObject root, bool includeInactive)
        {
            if (!includeInactive && !root.activeInHierarchy) return new List<GameObject>();
            return Subtree(root, !includeInactive);
        }

        /// <summary>Every active object of the scene (and DontDestroyOnLoad ones) in scene order.</summary>
        internal static IEnumerable<GameObject> AllActive()
        {
            foreach (Transform r in Engine.s_roots.ToArray())
                foreach (GameObject g in Walk(r.m_go, false)) yield return g;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject g in AllActive())
            {
                if (type.IsInstanceOfType(g)) { yield return g; continue; }
                foreach (Component c in g.m_components.ToArray()) if (type.IsInstanceOfType(c) && !c.m_destroyed) yield return c;
            }
        }

        /// <summary>GameObject.Find: an active object by name, or by path "Canvas/Tutorial"; when none, the blank
        /// object that the missing scene would hold there is made.</summary>
        internal static GameObject FindByPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string[] parts = path.Trim('/').Split('/');
            if (parts.Length == 1 && !path.StartsWith("/"))
            {
                foreach (GameObject g in AllActive()) if (g.name == path) return g;
            }
            else
            {
                foreach (Transform r in Engine.s_roots.ToArray())
                {
                    if (r.m_go.name != parts[0] || !r.m_go.activeInHierarchy) continue;
                    Transform t = r.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) t = r;
                    if (t != null && t.m_go.activeInHierarchy) return t.m_go;
                }
            }
            // Unity's GameObject.Find gives null when nothing matches, but this stub builds the
            // missing chain instead. It starts from the first active root named parts[0], or a new
            // GameObject of that name. For each further part, it takes an active child of that
            // name or creates one and parents it with SetParent(cur, false). For example,
            // "Canvas/Tutorial" with an active Canvas root but no active Tutorial child gets a new
            // Tutorial object under Canvas. So a non-empty path never gives null here.
            Transform cur = Engine.s_roots.FirstOrDefault(r => r.m_go.name == parts[0] && r.m_go.activeInHierarchy)?.transform;
            if (cur == null) cur = new GameObject(parts[0]).transform;
            for (int i = 1; i < parts.Length; i++)
            {
                Transform next = null;
                foreach (Transform c in cur.m_children) if (c.m_go.name == parts[i] && c.m_go.activeInHierarchy) { next = c; break; }
                if (next == null) { next = new GameObject(parts[i]).transform; next.SetParent(cur, false); }
                cur = next;
            }
            return cur.m_go;
        }

        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        /// <summary>The MonoBehaviour type of that name in any loaded assembly (game first), or null.</summary>
        internal static Type FindBehaviourType(string name)
        {
            if (s_types.TryGetValue(name, out Type found)) return found;
            Type best = null;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            try { assemblies.Add(Assembly.Load("Game")); } catch { }
            foreach (Assembly a in assemblies.Distinct())
            {
                Type[] types;
                try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                    if ((t.Name == name || t.FullName == name) && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                        if (best == null || a.GetName().Name == "Game") best = t;
            }
            if (best != null) s_types[name] = best;
            return best;
        }

        // ---------------------------------------------------------------- components, destroy

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return go.m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError($"AddComponent: {type.Name} can't be added (abstract or not a component).");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            var children = new List<GameObject>();
            // With fill, unassigned serialized UnityEngine.Object fields of a game component get
            // placeholders, where Unity's AddComponent leaves such fields null. GameObject and
            // component references become new child objects of go, and asset references become
            // fresh objects. The children collected in the list are brought to life under go after
            // Engine.Wake, and only when go is not an asset.
            if (fill) Fill(c, 0, "", null, children);
            if (c is Behaviour b) Engine.Wake(b);
            if (!go.m_asset) foreach (GameObject child in children) BringToLife(child, go.m_transform);
            return c;
        }

        internal static void MarkDestroyed(GameObject go)
        {
            foreach (GameObject g in Subtree(go, false)) { g.m_destroyed = true; foreach (Component c in g.m_components) c.m_destroyed = true; }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go, false);
                foreach (GameObject g in tree) foreach (Component c in g.m_components.ToArray()) if (c is Behaviour b) Engine.Disable(b);
                foreach (GameObject g in tree)
                    foreach (Component c in g.m_components.ToArray())
                        if (c is Behaviour b) { Engine.Forget(b); if (b.m_awoken && !b.m_destroyed) Engine.Call(b, "OnDestroy"); }
                MarkDestroyed(go);
                go.m_transform.Siblings().Remove(go.m_transform);
                if (go.m_transform.m_parent != null) go.m_transform.m_parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component comp)
            {
                if (comp is Behaviour b) { Engine.Disable(b); Engine.Forget(b); if (b.m_awoken) Engine.Call(b, "OnDestroy"); }
                comp.m_destroyed = true;
                comp.m_go.m_components.Remove(comp);
            }
            else obj.m_destroyed = true;
        }

        // ---------------------------------------------------------------- placeholders

        /// <summary>A not-yet-alive object carrying `type` (or nothing), its serialized fields filled with blanks,
        /// then the view file's values applied.</summary>
        internal static GameObject Build(string name, Type type, string viewPath)
        {
            var go = new GameObject(name, true);
            if (type == null) return go;
            JObject view = Assets.ReadView(viewPath);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_go = go;
            go.m_components.Add(c);
            Fill(c, 0, "", view, null);
            if (view != null) ApplyView(c, view);
            return go;
        }

        /// <summary>Makes a not-yet-alive tree part of the current scene (under parent, or as a root) and wakes it.</summary>
        internal static void BringToLife(GameObject go, Transform parent)
        {
            foreach (GameObject g in Subtree(go, false)) g.m_asset = false;
            if (parent == null && go.m_transform.m_parent == null && !Engine.s_roots.Contains(go.m_transform)) Engine.s_roots.Add(go.m_transform);
            Engine.HierarchyActiveChanged(go, false);
        }

        static bool IsStub(Type t) => t.Assembly == s_stubs;
        static bool IsPlaceholderType(Type t) => typeof(Object).IsAssignableFrom(t);

        /// <summary>Serialized fields as Unity sees them: public or [SerializeField], not static, not [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != s_stubs; t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(INSTANCE))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
        }

        /// <summary>Fills unassigned serialized UnityEngine.Object fields of a game component with blanks.
        /// Stand-in components (UI etc.) start with Unity's defaults instead.</summary>
        static void Fill(Component c, int depth, string prefix, JObject view, List<GameObject> created)
        {
            if (IsStub(c.GetType())) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                Type ft = f.FieldType;
                string path = prefix + f.Name;
                object cur = f.GetValue(c);
                if (ft.IsArray && IsPlaceholderType(ft.GetElementType()))
                {
                    int len = view?[path] is JValue v && v.Type == JTokenType.Integer ? (int)v : -1;
                    if (len < 0 && cur is Array a && a.Length > 0) continue;
                    // Unity leaves an empty serialized array as it is; here an empty or null
                    // object array becomes ARRAY_LENGTH (32) blanks. If the view file has an
                    // integer at that path, that number sets the length instead. For example, a
                    // view entry "items": 3 yields three blanks named items[0], items[1] and
                    // items[2]. A non-empty array is kept unless the view gives a length.
                    if (len < 0) len = ARRAY_LENGTH;
                    Array arr = Array.CreateInstance(ft.GetElementType(), len);
                    for (int i = 0; i < len; i++) arr.SetValue(Blank(c, ft.GetElementType(), $"{f.Name}[{i}]", depth, $"{path}[{i}].", view, created), i);
                    f.SetValue(c, arr);
                }
                else if (IsPlaceholderType(ft) && !(cur is Object o && o))
                    f.SetValue(c, Blank(c, ft, f.Name, depth, path + ".", view, created));
            }
        }

        static object Blank(Component owner, Type type, string name, int depth, string prefix, JObject view, List<GameObject> created)
        {
            if (type == typeof(GameObject)) return NewChild(owner, name, created);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || depth >= MAX_DEPTH) return null;
                // A reference to a component type that an ancestor carries is that ancestor (scene wiring, no loop).
                if (!typeof(Transform).IsAssignableFrom(type))
                    for (Transform t = owner.transform; t != null; t = t.m_parent)
                        foreach (Component c in t.m_go.m_components) if (type.IsInstanceOfType(c)) return c;
                GameObject child = NewChild(owner, name, created);
                if (typeof(Transform).IsAssignableFrom(type)) return child.m_transform;
                var comp = (Component)Activator.CreateInstance(type, true);
                comp.m_go = child;
                child.m_components.Add(comp);
                Fill(comp, depth + 1, prefix, view, null);
                return comp;
            }
            // Unlike Unity, where an unassigned asset field stays null, a sprite, ScriptableObject
            // or other concrete Object type gets a new in-memory object named after the field.
            // ScriptableObjects go through ScriptableObject.CreateInstance.
            if (type == typeof(Sprite)) return new Sprite(name);
            if (type.IsAbstract) return null;
            Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static GameObject NewChild(Component owner, string name, List<GameObject> created)
        {
            var child = new GameObject(name, true);
            child.m_transform.m_parent = owner.transform;
            owner.transform.m_children.Add(child.m_transform);
            created?.Add(child);
            return child;
        }

        /// <summary>Sets the view file's values (dotted field paths from the root component) that are not array lengths.</summary>
        static void ApplyView(Component root, JObject view)
        {
            foreach (var kv in view)
            {
                object target = root;
                string[] parts = kv.Key.Split('.');
                for (int i = 0; i < parts.Length && target != null; i++)
                {
                    string part = parts[i];
                    int index = -1;
                    int br = part.IndexOf('[');
                    if (br >= 0) { index = int.Parse(part.Substring(br + 1, part.Length - br - 2)); part = part.Substring(0, br); }
                    if (target is GameObject g && Member(g, part) == null)
                        target = g.m_components.FirstOrDefault(c => Member(c, part) != null);
                    MemberInfo m = target == null ? null : Member(target, part);
                    if (m == null) { Debug.LogError($"View file: no member '{kv.Key}' on {root.GetType().Name}"); break; }
                    Type mt = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                    if (i == parts.Length - 1 && index < 0)
                    {
                        if (mt.IsArray && kv.Value.Type == JTokenType.Integer) break; // a length, used by Fill
                        object value = kv.Value.ToObject(mt);
                        if (m is FieldInfo f) f.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
                        break;
                    }
                    object next = m is FieldInfo f2 ? f2.GetValue(target) : ((PropertyInfo)m).GetValue(target);
                    if (index >= 0) next = next is IList l && index < l.Count ? l[index] : null;
                    target = next;
                }
            }
        }

        internal static MemberInfo Member(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                MemberInfo m = (MemberInfo)t.GetField(name, INSTANCE) ?? t.GetProperty(name, INSTANCE);
                if (m != null) return m;
            }
            return null;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.m_go;
            if (src == null)
            {
                Object copy = (Object)CloneMembers(original, original.GetType(), new Dictionary<object, object>(), true);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            GameObject dst = CopyTree(src, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            dst.name = src.name + "(Clone)";
            Transform st = src.m_transform, dt = dst.m_transform;
            if (parent != null) { dt.m_parent = parent; parent.m_children.Add(dt); }   // keeps the local values
            else { dt.m_local_position = st.position; dt.m_local_rotation = st.rotation; dt.m_local_scale = st.lossyScale; }
            if (parent == null || !parent.m_go.m_asset) BringToLife(dst, parent);
            return original is GameObject ? dst : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name, true) { tag = src.tag };
            dst.m_active_self = src.m_active_self;
            RectTransform s = src.m_transform, d = dst.m_transform;
            d.m_local_position = s.m_local_position; d.m_local_rotation = s.m_local_rotation; d.m_local_scale = s.m_local_scale;
            d.sizeDelta = s.sizeDelta; d.pivot = s.pivot;
            map[src] = dst; map[s] = d;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_go = dst;
                if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
                dst.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in s.m_children)
            {
                if (child.m_destroyed) continue;
                GameObject cc = CopyTree(child.m_go, map);
                cc.m_transform.m_parent = d;
                d.m_children.Add(cc.m_transform);
            }
            return dst;
        }

        /// <summary>Copies what Unity serializes (public / [SerializeField] fields; every field of a stand-in type),
        /// with references into the copied tree pointing at the copies.</summary>
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(INSTANCE))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!IsStub(t) && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)) continue;
                    if (Clone(f.GetValue(src), map, out object v)) f.SetValue(dst, v);
                }
            }
        }

        /// <summary>A copied value; false when Unity would not carry it (delegates, non-serializable classes).</summary>
        static bool Clone(object v, Dictionary<object, object> map, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType) return true;
            if (v is Object u) { if (map.TryGetValue(u, out object m)) result = m; return true; }
            if (v is Delegate) return false;
            if (map.TryGetValue(v, out object done)) { result = done; return true; }
            Type t = v.GetType();
            if (v is Array a)
            {
                Type et = t.GetElementType();
                Array na = Array.CreateInstance(et, typeof(Delegate).IsAssignableFrom(et) ? 0 : a.Length);
                map[v] = na;
                for (int i = 0; i < na.Length; i++) if (Clone(a.GetValue(i), map, out object e)) na.SetValue(e, i);
                result = na;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (object e in (IList)v) nl.Add(Clone(e, map, out object ce) ? ce : null);
                result = nl;
                return true;
            }
            if (!t.IsSerializable || t.Namespace?.StartsWith("System") == true) return false;
            result = CloneMembers(v, t, map, IsStub(t));
            return true;
        }

        static object CloneMembers(object v, Type t, Dictionary<object, object> map, bool allFields)
        {
            object n;
            try { n = Activator.CreateInstance(t, true); } catch { n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            map[v] = n;
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(INSTANCE))
                {
                    if (f.IsLiteral || f.Name == nameof(Object.m_instance_id) || f.Name == nameof(Object.m_destroyed)) continue;
                    if (!allFields && !IsStub(bt) && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)) continue;
                    if (Clone(f.GetValue(v), map, out object fv)) f.SetValue(n, fv);
                }
            return n;
        }
    }
}
