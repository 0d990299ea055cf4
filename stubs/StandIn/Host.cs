// The host's side of the engine stand-in (no Unity counterpart type): what a person's touches, keys and the
// inspector do - tap a button, drag through an EventTrigger, add a component, set a field - and the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static partial class Engine
    {
        static readonly List<string> s_gui_presses = new List<string>();
        static readonly Dictionary<string, int> s_gui_seen = new Dictionary<string, int>();
        static bool s_gui_pressed;
        static readonly List<string> s_gui_labels = new List<string>();   // OnGUI buttons of the last frame

        /// <summary>GUILayout.Button asks whether the host pressed the button with that label this frame
        /// ("label#k" presses the k-th button of that label).</summary>
        public static bool ConsumeGuiPress(string label)
        {
            s_gui_seen.TryGetValue(label, out int n);
            s_gui_seen[label] = ++n;
            s_gui_labels.Add(n > 1 ? label + "#" + n : label);
            if (!s_gui_presses.Remove(label + "#" + n) && !(n == 1 && s_gui_presses.Remove(label))) return false;
            s_gui_pressed = true;
            return true;
        }

        /// <summary>The object's name; "name#k" for the k-th of several siblings sharing that name.</summary>
        static string DisplayName(GameObject g)
        {
            List<Transform> sib = g.transform.Siblings();
            int count = 0, k = 0;
            foreach (Transform t in sib) if (t.m_go.name == g.name) { count++; if (t == g.transform) k = count; }
            return count > 1 ? g.name + "#" + k : g.name;
        }

        static string PathOf(GameObject g)
        {
            var parts = new List<string>();
            for (Transform t = g.transform; t != null; t = t.m_parent) parts.Insert(0, DisplayName(t.m_go));
            return string.Join("/", parts);
        }

        /// <summary>NAME is the object's name, or the end of its path (with "#k" picking one of same-named siblings).</summary>
        static bool Matches(GameObject g, string name)
        {
            if (g.name == name) return true;
            string path = "/" + PathOf(g);
            return path.EndsWith("/" + name);
        }

        /// <summary>Clicks the active, enabled Button whose object is NAME (or whose path ends with NAME), the topmost
        /// when several; otherwise presses the OnGUI button with that label during the next frame. Either way the tap
        /// is a touch: Input.touchCount is 1 during that frame. Returns whether anything was pressed.</summary>
        public static bool Tap(string name)
        {
            Button target = null;
            foreach (GameObject g in Objects.AllActive())
                if (Matches(g, name))
                    foreach (Button b in g.GetComponents<Button>()) if (b.isActiveAndEnabled) target = b;
            s_gui_pressed = target != null && target.Press();
            if (target == null) s_gui_presses.Add(name);
            Input.s_touches = 1;
            Step();
            Input.s_touches = 0;
            return s_gui_pressed;
        }

        /// <summary>Presses on the object, drags to the world point (x, y) and releases, through the EventTrigger on
        /// the object or its parents; Input.touchCount is 1 while held. Returns whether a trigger received it.</summary>
        public static bool Drag(string name, float x, float y)
        {
            GameObject obj = null;
            foreach (GameObject g in Objects.AllActive()) if (Matches(g, name) && g.GetComponentInParent<EventTrigger>() != null) obj = g;
            if (obj == null) return false;
            EventTrigger trigger = obj.GetComponentInParent<EventTrigger>();
            Vector2 start = obj.transform.position, end = new Vector2(x, y);
            var data = new PointerEventData(null) { position = start };
            Input.s_touches = 1;
            trigger.Fire(EventTriggerType.PointerDown, data);
            Step();
            const int STEPS = 6;
            for (int i = 1; i <= STEPS; i++)
            {
                data.position = Vector2.Lerp(start, end, i / (float)STEPS);
                trigger.Fire(EventTriggerType.Drag, data);
                Step();
            }
            trigger.Fire(EventTriggerType.PointerUp, data);
            Input.s_touches = 0;
            Step();
            return true;
        }

        /// <summary>An object carrying the MonoBehaviour TYPE joins the current scene, as a scene would hold it.</summary>
        public static Component Add(string typeName)
        {
            Type type = Objects.FindBehaviourType(typeName);
            if (type == null) return null;
            GameObject go = Objects.Build(typeName, type, typeName);
            Objects.BringToLife(go, null);
            return go.GetComponent(type);
        }

        /// <summary>The inspector: sets FIELD of a component on the object NAME (bool: true/false/toggle; numbers;
        /// strings; enums). Returns the value set, or null when no such object or field.</summary>
        public static object Set(string objName, string field, string value)
        {
            foreach (Transform r in s_roots.ToArray())
                foreach (GameObject g in Objects.Subtree(r.m_go, false).AsEnumerable().Reverse())
                {
                    if (!Matches(g, objName)) continue;
                    foreach (Component c in g.m_components)
                    {
                        MemberInfo m = Objects.Member(c, field);
                        if (m == null) continue;
                        Type mt = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                        object cur = m is FieldInfo f1 ? f1.GetValue(c) : ((PropertyInfo)m).GetValue(c);
                        object v = Convert(value, mt, cur);
                        if (m is FieldInfo f2) f2.SetValue(c, v); else ((PropertyInfo)m).SetValue(c, v);
                        return v;
                    }
                }
            return null;
        }

        static object Convert(string value, Type type, object current)
        {
            if (type == typeof(bool))
                return value == "toggle" ? !(bool)current : value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(string)) return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The screen as text: every active object (indented path) with its world position, its rotation when
        /// turned, Text contents, Image sprite name, scroll position and whether it is a button.</summary>
        public static string Show()
        {
            var sb = new StringBuilder();
            sb.AppendLine($"[frame {Frame}, time {Time.time:F2}s, scene {SceneName}]");
            foreach (Transform r in s_roots.ToArray())
                foreach (GameObject g in Objects.Walk(r.m_go, false))
                {
                    int depth = 0;
                    for (Transform t = g.transform.m_parent; t != null; t = t.m_parent) depth++;
                    Vector3 p = g.transform.position;
                    sb.Append(' ', depth * 2).Append(DisplayName(g)).Append(FormattableString.Invariant($" ({p.x:0.#},{p.y:0.#})"));
                    Vector3 turn = g.transform.localEulerAngles;
                    if (turn != Vector3.zero) sb.Append(FormattableString.Invariant($" rotation=({turn.x:0.#},{turn.y:0.#},{turn.z:0.#})"));
                    foreach (Component c in g.m_components)
                    {
                        if (c is Text t && t.isActiveAndEnabled) sb.Append(" text=\"").Append(t.text?.Replace("\n", "\\n")).Append('"');
                        else if (c is Image i && i.isActiveAndEnabled && i.sprite != null) sb.Append(" sprite=").Append(i.sprite.name);
                        else if (c is Button b && b.isActiveAndEnabled) sb.Append(" [button]");
                        else if (c is ScrollRect sr) sb.Append(FormattableString.Invariant($" scroll={sr.verticalNormalizedPosition:0.###}"));
                        else if (c is LoopScrollRect lr) sb.Append(FormattableString.Invariant($" scroll={lr.verticalNormalizedPosition:0.###}"));
                    }
                    sb.AppendLine();
                }
            if (s_gui_labels.Count > 0) sb.AppendLine("OnGUI buttons: " + string.Join(", ", s_gui_labels));
            return sb.ToString();
        }
    }
}
