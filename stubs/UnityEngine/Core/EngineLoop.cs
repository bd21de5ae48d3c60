// Part of the Unity engine stand-in: the scene's objects and the player loop. One Frame() runs
// Unity's order: Start for new scripts, the physics step with contact messages, Update,
// Invoke and coroutines, LateUpdate, the cameras' render messages, end-of-frame coroutines and
// the deferred destroys. Time advances a fixed 1/60 s a frame. Own implementation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();

        class InvokeEntry { public MonoBehaviour mb; public string method; public float at; public float repeat; public bool dead; }

        /// <summary>Set by Application.Quit; the runner stops when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Clears the scene and the clocks, for a new run.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Roots.ToArray()) if (!go.m_Destroyed) go.DestroyNow();
            s_Roots.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear();
            s_Invokes.Clear(); s_DestroyQueue.Clear();
            QuitRequested = false;
            Time.ResetClock();
            Input.ResetAll();
            Resources.ClearCache();
            AssetBundle.UnloadAllAssetBundles(true);
            Physics.Reset();
            RenderSettings.Reset();
            // Random is reseeded with a fixed 0 on every reset, so runs repeat the same numbers,
            // while Unity's player starts from a different seed each launch.
            Random.InitState(0);
        }

        /// <summary>Loads a scene file (the prefab format; its root's children are the scene's root objects), as the player loads the first scene.</summary>
        public static void LoadScene(string path)
        {
            GameObject tpl = (GameObject)PrefabReader.ReadFile(path);
            tpl.m_ActiveSelf = false;
            GameObject container = SceneCloner.Clone(tpl, null, false, out _);
            foreach (Transform root in container.m_Transform.m_Children.ToArray()) root.SetParent(null, false);
            container.DestroyNow();
        }

        internal static void RegisterRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void UnregisterRoot(GameObject go) { s_Roots.Remove(go); }
        public static IEnumerable<GameObject> AllRoots() { return s_Roots.ToArray(); }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject root in s_Roots.ToArray())
                foreach (Object o in Walk(root.m_Transform, type, includeInactive)) yield return o;
        }
        static IEnumerable<Object> Walk(Transform t, Type type, bool includeInactive)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf)) yield break;
            if (type.IsInstanceOfType(go)) yield return go;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            foreach (Transform ch in t.m_Children.ToArray())
                foreach (Object o in Walk(ch, type, includeInactive)) yield return o;
        }

        // ---- activation and messages ----
        internal static void AwakeComponent(Component c)
        {
            c.OnEngineActivate(true);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                s_Behaviours.Add(mb);
                Messages.Call(mb, "Awake", null);
                if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.m_Enabled) Enable(mb);
        }
        static void Enable(MonoBehaviour mb)
        {
            mb.m_Enabled = true;
            Messages.Call(mb, "OnEnable", null);
            if (!mb.m_Started && !mb.m_StartPending) { mb.m_StartPending = true; s_StartQueue.Add(mb); }
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_Enabled) return;
            mb.m_Enabled = false;
            Messages.Call(mb, "OnDisable", null);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset) return;
            if (active) ActivateTree(go.m_Transform);
            else DeactivateTree(go.m_Transform);
        }
        static void ActivateTree(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !go.activeInHierarchy) continue;
                AwakeComponent(c);
            }
            foreach (Transform ch in t.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) ActivateTree(ch);
        }
        static void DeactivateTree(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed) continue;
                c.OnEngineActivate(false);
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb, null);
                }
            }
            foreach (Transform ch in t.m_Children.ToArray())
                if (ch.m_GameObject.m_ActiveSelf) DeactivateTree(ch);
        }
        internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (enabled) { if (mb.m_Awoken) Enable(mb); else AwakeComponent(mb); }
            else Disable(mb);
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_DestroyQueue.Add((obj, Time.time + Mathf.Max(0f, t)));
        }
        internal static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            DestroyTree(go.m_Transform, active);
            Transform t = go.m_Transform;
            if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); t.m_Parent = null; }
            s_Roots.Remove(go);
        }
        static void DestroyTree(Transform t, bool active)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed) return;
            active = active && go.m_ActiveSelf;
            foreach (Component c in go.m_Components.ToArray())
                if (!c.m_Destroyed && !(c is Transform)) DestroyComponentInner(c, active);
            foreach (Transform ch in t.m_Children.ToArray()) DestroyTree(ch, active);
            go.m_Destroyed = true;
            t.m_Destroyed = true;
        }
        internal static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            DestroyComponentInner(c, c.m_GameObject != null && c.m_GameObject.activeInHierarchy);
            if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
        }
        static void DestroyComponentInner(Component c, bool active)
        {
            if (active) c.OnEngineActivate(false);
            if (c is MonoBehaviour mb)
            {
                if (active) Disable(mb);
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null);
                s_Behaviours.Remove(mb);
                s_StartQueue.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines and invoke ----
        internal static void AddCoroutine(Coroutine c) { s_Coroutines.Add(c); }
        internal static void StopCoroutines(MonoBehaviour mb, System.Collections.IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines)
                if (ReferenceEquals(c.m_Owner, mb) && (routine == null || ReferenceEquals(c.m_Routine, routine))) c.Stop();
        }
        internal static void AddInvoke(MonoBehaviour mb, string method, float t, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.time + t, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.mb, mb) && (method == null || e.method == method)) e.dead = true;
        }

        // ---- the frame ----
        static void Each(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Enabled || !mb.m_Started || !mb.isActiveAndEnabled) continue;
                Messages.Call(mb, message, null);
                if (QuitRequested) return;
            }
        }
        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                MonoBehaviour[] batch = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.m_StartPending = false;
                    if (mb.m_Destroyed || mb.m_Started) continue;
                    if (!mb.isActiveAndEnabled) continue;
                    mb.m_Started = true;
                    object r = Messages.Call(mb, "Start", null);
                    if (r is System.Collections.IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
                }
            }
        }
        static void RunCoroutines(int phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (c.m_Owner.m_Destroyed) { c.Stop(); continue; }
                if (c.m_Wait is Coroutine && !((Coroutine)c.m_Wait).m_Done) continue;
                if (c.Ready(phase)) c.Step();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.dead || e.at > Time.time) continue;
                if (e.mb.m_Destroyed) { e.dead = true; continue; }
                if (e.repeat > 0f) e.at += e.repeat; else e.dead = true;
                if (e.mb.isActiveAndEnabled || e.repeat <= 0f) Messages.Call(e.mb, e.method, null);
            }
            s_Invokes.RemoveAll(e => e.dead);
        }
        static void RunDestroys()
        {
            List<(Object obj, float at)> due = s_DestroyQueue.FindAll(d => d.at <= Time.time + 1e-6f);
            s_DestroyQueue.RemoveAll(d => d.at <= Time.time + 1e-6f);
            foreach (var d in due) if (!ReferenceEquals(d.obj, null) && !d.obj.m_Destroyed) d.obj.DestroyNow();
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            RunStarts();
            Physics.Step();
            Each("Update");
            RunInvokes();
            RunCoroutines(0);
            Each("LateUpdate");
            AudioSource.Tick(Time.unscaledDeltaTime);
            Camera.RenderAll();
            RunCoroutines(1);
            // Due destroys run here, after the cameras have rendered and the end-of-frame
            // coroutines have run, while Unity carries out deferred destroys before rendering.
            RunDestroys();
            Input.EndFrame();
        }
    }
}
