// Stand-in for UnityEngine.Animator. The clips are art and are not here; what the game's code waits on is their
// animation events, and those still fire: SetTrigger (or enabling, for a default clip) starts the clips that
// AnimatorEvents.Table names, and each calls its event method a short game time later - only while the Animator is
// enabled and its object active (a trigger set while not plays nothing, and disabling it drops the clips in
// progress, as Unity resets a disabled Animator).
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        sealed class Playing { public AnimatorEvents.Entry entry; public float left; }

        readonly List<Playing> m_playing = new List<Playing>();

        public void SetTrigger(string name) { if (isActiveAndEnabled) Begin(name); }

        void OnEnable() { Begin("enable"); }
        void OnDisable() { m_playing.Clear(); }

        void Begin(string trigger)
        {
            foreach (AnimatorEvents.Entry e in AnimatorEvents.Table)
                if (e.trigger == trigger && Receivers(e.component).Count > 0) m_playing.Add(new Playing { entry = e, left = e.delay });
        }

        void Update()
        {
            foreach (Playing p in m_playing.ToArray())
            {
                if (!m_playing.Contains(p)) continue;
                p.left -= Time.deltaTime;
                if (p.left > 1e-4f) continue;
                m_playing.Remove(p);
                foreach (Component c in Receivers(p.entry.component)) Engine.Call(c, p.entry.method);
            }
        }

        /// <summary>Components of the type named (or derived from it) on this object, else on the nearest ancestor having some.</summary>
        List<Component> Receivers(string typeName)
        {
            var found = new List<Component>();
            for (Transform t = transform; t != null && found.Count == 0; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    for (System.Type ty = c.GetType(); ty != null; ty = ty.BaseType)
                        if (ty.Name == typeName) { found.Add(c); break; }
            return found;
        }

        /// <summary>An object carrying a component that a default clip ("enable") plays for gets its Animator, as its
        /// prefab would have one. Called by Engine.Step at the start of every frame for the live objects.</summary>
        internal static void AttachCompanions()
        {
            if (s_companion_types == null)
            {
                s_companion_types = new List<System.Type>();
                foreach (AnimatorEvents.Entry e in AnimatorEvents.Table)
                    if (e.trigger == "enable" && Objects.FindBehaviourType(e.component) is System.Type t) s_companion_types.Add(t);
            }
            foreach (System.Type type in s_companion_types)
                foreach (Object o in Object.FindObjectsOfType(type))
                    if (o is Component c && c.GetComponent<Animator>() == null) c.gameObject.AddComponent<Animator>();
        }

        static List<System.Type> s_companion_types;
    }
}
