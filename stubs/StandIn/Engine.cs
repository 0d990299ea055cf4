// The engine stand-in's runtime (no Unity counterpart type): frames with a fixed game-time step, the
// lifecycle messages found by reflection, coroutines, Invoke, the destroy queue and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Engine
    {
        /// <summary>Game time of one frame.</summary>
        public const float FrameTime = 1f / 30f;

        internal static readonly List<Transform> s_roots = new List<Transform>();
        static readonly List<Behaviour> s_behaviours = new List<Behaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float due)> s_destroy_queue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly HashSet<KeyCode> s_pending_keys = new HashSet<KeyCode>();
        static string s_pending_scene;
        static bool s_end_of_frame_phase;
        static bool s_quit_requested;

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float due; }

        public static int Frame => Time.frameCount;
        public static string SceneName { get; private set; }
        public static bool IsQuit { get; private set; }

        /// <summary>One line a person sees (analytics, OpenURL, share, purchases...).</summary>
        public static void Print(string line) => Console.Out.WriteLine(line);

        /// <summary>Fresh engine state, then the scene is loaded (Awake/OnEnable now, Start on the first Step).</summary>
        public static void Boot(string scene = "InitScene")
        {
            foreach (Transform t in s_roots.ToArray()) Objects.MarkDestroyed(t.gameObject);
            s_roots.Clear(); s_behaviours.Clear(); s_coroutines.Clear(); s_invokes.Clear(); s_destroy_queue.Clear();
            s_pending_keys.Clear(); s_gui_presses.Clear(); s_gui_labels.Clear(); s_pending_scene = null; s_end_of_frame_phase = false;
            IsQuit = false; s_quit_requested = false; SceneName = null;
            Time.Reset(); Input.Reset(); Screen.Reset(); PlayerPrefs.Reset(); Assets.Reset();
            // Random is seeded with 0 at every boot, so each run draws the same numbers, whereas
            // Unity starts from a different seed on each launch.
            UnityEngine.Random.InitState(0);
            Application.runInBackground = false;
            LoadSceneNow(scene);
        }

        /// <summary>One frame: Start, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame, destroys, scene load.</summary>
        public static void Step()
        {
            if (IsQuit) return;
            // Game time advances by exactly FrameTime every frame, however long the frame takes to
            // run, whereas Unity's Time.deltaTime follows real elapsed time.
            Time.Advance(FrameTime);
            Input.s_down.Clear();
            Input.s_down.UnionWith(s_pending_keys);
            s_pending_keys.Clear();

            Animator.AttachCompanions();
            RunStarts();
            // Behaviours get Update in the order they first awoke; Unity gives no fixed order
            // across scripts unless a script execution order is set.
            foreach (Behaviour b in s_behaviours.ToArray()) if (b.m_start_called && Live(b)) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (Behaviour b in s_behaviours.ToArray()) if (b.m_start_called && Live(b)) Call(b, "LateUpdate");
            s_gui_seen.Clear(); s_gui_labels.Clear();
            // OnGUI is called once per frame here, whereas Unity calls it once per GUI event,
            // usually several times a frame (layout, repaint and each input event).
            foreach (Behaviour b in s_behaviours.ToArray()) if (b.m_start_called && Live(b)) Call(b, "OnGUI");
            s_gui_presses.Clear();
            s_end_of_frame_phase = true;
            RunCoroutines(true);
            s_end_of_frame_phase = false;

            foreach (var d in s_destroy_queue.ToArray())
                if (d.due <= Time.time + 1e-4f) { s_destroy_queue.Remove(d); Objects.DestroyNow(d.obj); }
            if (s_pending_scene != null) { string s = s_pending_scene; s_pending_scene = null; LoadSceneNow(s); }
            if (s_quit_requested) QuitNow();
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_coroutines.RemoveAll(c => c.m_done);
            Input.s_down.Clear();
            Time.s_in_frame.Reset();
        }

        /// <summary>Runs frames for that much game time (stops early at Application.Quit).</summary>
        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4));
            for (int i = 0; i < frames && !IsQuit; i++) Step();
        }

        static bool Live(Behaviour b) => !b.m_destroyed && b.m_on_enabled && b.m_enabled && b.m_go.activeInHierarchy;

        static void RunStarts()
        {
            foreach (Behaviour b in s_behaviours.ToArray())
            {
                if (b.m_start_called || !Live(b)) continue;
                b.m_start_called = true;
                if (Call(b, "Start") is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
            }
        }

        // ---------------------------------------------------------------- lifecycle

        /// <summary>Awake (once) and OnEnable, when the object is alive and active.</summary>
        internal static void Wake(Behaviour b)
        {
            if (b.m_destroyed || b.m_go.m_asset || !b.m_go.activeInHierarchy) return;
            if (!b.m_awoken) { b.m_awoken = true; s_behaviours.Add(b); Call(b, "Awake"); }
            if (b.m_enabled && !b.m_on_enabled && !b.m_destroyed && b.m_go.activeInHierarchy) { b.m_on_enabled = true; Call(b, "OnEnable"); }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.m_on_enabled) return;
            b.m_on_enabled = false;
            Call(b, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_go == null || !b.m_go.activeInHierarchy) return;
            if (b.m_enabled) Wake(b); else Disable(b);
        }

        /// <summary>After a SetActive / SetParent: OnEnable (Awake first) or OnDisable through the subtree.</summary>
        internal static void HierarchyActiveChanged(GameObject go, bool before)
        {
            bool now = go.activeInHierarchy;
            if (before == now) return;
            foreach (GameObject g in Objects.Subtree(go, true))
            {
                foreach (Component c in g.m_components.ToArray())
                {
                    if (!(c is Behaviour b)) continue;
                    if (now) { if (g.activeInHierarchy) Wake(b); }
                    else { Disable(b); if (b is MonoBehaviour mb) StopAllCoroutines(mb); }
                }
            }
        }

        static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (s_methods.TryGetValue((type, name, args), out MethodInfo mi)) return mi;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters) { mi = m; break; }
                if (mi != null) break;
            }
            return s_methods[(type, name, args)] = mi;
        }

        /// <summary>Calls a message method (any access) if the type has it; exceptions are logged as Unity does.</summary>
        internal static object Call(object target, string name, params object[] args)
        {
            MethodInfo mi = FindMethod(target.GetType(), name, args.Length);
            if (mi == null) return null;
            try { return mi.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static object CallByName(object target, string name, object arg)
        {
            if (arg != null || FindMethod(target.GetType(), name, 0) == null)
                if (FindMethod(target.GetType(), name, 1) != null) return Call(target, name, arg);
            return Call(target, name);
        }

        internal static void SendMessage(GameObject go, string name, object value, bool require)
        {
            if (!go.activeInHierarchy) return;
            bool found = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                if (FindMethod(c.GetType(), name, 0) == null && FindMethod(c.GetType(), name, 1) == null) continue;
                found = true;
                CallByName(c, name, value);
            }
            if (!found && require) Debug.LogError($"SendMessage {name} has no receiver!");
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("Coroutine is null"); return null; }
            if (owner.m_destroyed || !owner.m_go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = owner, m_routine = routine };
            co.m_stack.Push(routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.m_resume_time = -1f; co.m_end_of_frame = false; co.m_wait_for = null;
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                co.m_resume_frame = Frame + 1;
                switch (top.Current)
                {
                    case WaitForSeconds w: co.m_resume_time = Time.time + w.m_seconds; return;
                    case WaitForEndOfFrame _: co.m_end_of_frame = true; if (!s_end_of_frame_phase) co.m_resume_frame = Frame; return;
                    case Coroutine c: if (c.m_done) continue; co.m_wait_for = c; return;
                    case IEnumerator e: co.m_stack.Push(e); continue;
                    // Anything else, including WaitForFixedUpdate or an AsyncOperation, resumes on
                    // the next frame here, whereas Unity waits for the fixed step or for the
                    // operation to finish.
                    default: return; // null and anything else: the next frame
                }
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_done) return;
            co.m_done = true;
            foreach (Coroutine w in s_coroutines.ToArray())
                if (w.m_wait_for == co && !w.m_done) Advance(w);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToArray())
            {
                if (co.m_done || co.m_end_of_frame != endOfFrame || co.m_wait_for != null) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_go.activeInHierarchy) { co.m_done = true; continue; }
                if (Frame < co.m_resume_frame || (co.m_resume_time >= 0f && Time.time + 1e-4f < co.m_resume_time)) continue;
                Advance(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == (object)owner && (c == co || (routine != null && c.m_routine == routine))) c.m_done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_coroutines) if (c.m_owner == (object)owner) c.m_done = true;
        }

        // ---------------------------------------------------------------- Invoke

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            if (FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called.");
                return;
            }
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            s_invokes.Exists(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (InvokeEntry i in s_invokes.ToArray())
            {
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                if (i.due > Time.time + 1e-4f || !s_invokes.Contains(i)) continue;
                s_invokes.Remove(i);
                Call(i.owner, i.method);
            }
        }

        // ---------------------------------------------------------------- destroy, scenes, quit, pause

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.m_destroy_queued && delay <= 0f) return;
            if (delay <= 0f) obj.m_destroy_queued = true;
            s_destroy_queue.Add((obj, Time.time + delay));
        }

        internal static void Forget(Behaviour b)
        {
            if (b is MonoBehaviour mb) { StopAllCoroutines(mb); CancelInvoke(mb, null); }
        }

        internal static void RequestScene(string name) => s_pending_scene = name;

        static void LoadSceneNow(string name)
        {
            // A scene here is only a root object named after the scene and carrying the
            // MonoBehaviour type of that name, whereas Unity loads a saved scene asset with all of
            // its objects.
            Type type = Objects.FindBehaviourType(name);
            if (type == null)
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded: no MonoBehaviour named {name}.");
                return;
            }
            foreach (Transform t in s_roots.ToArray())
                if (!t.gameObject.m_dont_destroy) Objects.DestroyNow(t.gameObject);
            SceneName = name;
            GameObject root = Objects.Build(name, type, name);
            Objects.BringToLife(root, null);
        }

        /// <summary>Application.Quit: at the end of the frame, as in Unity.</summary>
        internal static void Quit() => s_quit_requested = true;

        /// <summary>OnApplicationQuit on every active behaviour, then the objects end and the run stops (IsQuit).</summary>
        static void QuitNow()
        {
            s_quit_requested = false;
            foreach (Behaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_go.activeInHierarchy) Call(b, "OnApplicationQuit");
            foreach (Transform t in s_roots.ToArray()) Objects.DestroyNow(t.gameObject);
            IsQuit = true;
        }

        /// <summary>The app goes to the background (true) or returns (false): OnApplicationPause.</summary>
        public static void Pause(bool paused)
        {
            foreach (Behaviour b in s_behaviours.ToArray())
                if (!b.m_destroyed && b.m_go.activeInHierarchy) Call(b, "OnApplicationPause", paused);
        }
        public static void Pause() => Pause(true);
        public static void Resume() => Pause(false);

        /// <summary>The key is down during the next frame.</summary>
        public static void Key(KeyCode key) { s_pending_keys.Add(key); Step(); }
    }
}
