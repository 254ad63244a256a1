// Stand-in for the core of the Unity engine, written for this project (internal, no Unity API): the registry
// of GameObjects, the frame loop that calls the scripts' message methods (Awake, OnEnable, Start,
// FixedUpdate, Update, OnDisable, OnDestroy), Invoke, coroutines, scaled timers, end-of-frame destruction,
// scene loading and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const float FixedStep = Time.FixedDeltaTime;
        private const double TimeEpsilon = 1e-6;
        private const BindingFlags DeclaredInstance =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // ---------------------------------------------------------------- state

        // Every GameObject not yet destroyed (compacted at frame ends), in creation order.
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        // Awoken MonoBehaviours that define Update / FixedUpdate, in wake order.
        private static readonly List<MonoBehaviour> s_Updaters = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_FixedUpdaters = new List<MonoBehaviour>();
        // Awoken MonoBehaviours whose Start has not run yet.
        private static List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        private static List<MonoBehaviour> s_PendingStartSpare = new List<MonoBehaviour>();
        private static MonoBehaviour[] s_UpdateBuffer = new MonoBehaviour[64];
        private static bool s_NeedCompact;

        // Build nesting, and the MonoBehaviours created inside it (waiting for Awake).
        private static int s_BuildDepth;
        private static readonly List<MonoBehaviour> s_BuildCreated = new List<MonoBehaviour>();

        private sealed class InvokeEntry
        {
            public MonoBehaviour target; // null for the engine's own timers (After)
            public string name;
            public Action action;
            public double due;
            public float rate; // <= 0: once
            public long seq;
            public bool done;
        }

        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();

        private enum Wait { Frame, Seconds, Operation }

        private sealed class CoroutineState
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Wait wait;
            public int resumeFrame;
            public double resumeAt;
            public AsyncOperation op;
            public bool done;
        }

        private static readonly List<CoroutineState> s_Coroutines = new List<CoroutineState>();

        private static readonly List<Object> s_DestroyQueue = new List<Object>();

        private sealed class SceneLoad
        {
            public string name;
            public AsyncOperation op;
            public int requestFrame;
            public int readyFrame = -1;
        }

        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly List<SceneLoad> s_SceneLoads = new List<SceneLoad>();
        internal static string s_SceneName = "";

        internal static int s_Frame;
        private static double s_FixedAccum;
        private static long s_Seq;
        private static bool s_InStep;

        // ---------------------------------------------------------------- message methods

        private sealed class TypeMagic
        {
            public MethodInfo awake, onEnable, start, update, fixedUpdate, onDisable, onDestroy;
        }

        /// <summary>A MonoBehaviour's message methods, bound to it (null when the class has none).</summary>
        internal sealed class Magic
        {
            public Action awake, onEnable, start, update, fixedUpdate, onDisable, onDestroy;
            public Func<IEnumerator> startCoroutine;
        }

        private static readonly Dictionary<Type, TypeMagic> s_TypeMagic = new Dictionary<Type, TypeMagic>();

        private sealed class MessageTargets
        {
            public MethodInfo zeroArg;
            public MethodInfo oneArg;
        }

        private static readonly Dictionary<Type, Dictionary<string, MessageTargets>> s_MessageTargets =
            new Dictionary<Type, Dictionary<string, MessageTargets>>();

        // The most derived declaration of a parameterless instance method of that name, any access, declared
        // in the class or a base class below MonoBehaviour (engine classes' own members are not messages).
        private static MethodInfo FindZeroArgMethod(Type type, string name)
        {
            return GetMessageTargets(type, name).zeroArg;
        }

        private static TypeMagic GetTypeMagic(Type type)
        {
            TypeMagic tm;
            if (s_TypeMagic.TryGetValue(type, out tm))
                return tm;
            tm = new TypeMagic
            {
                awake = FindZeroArgMethod(type, "Awake"),
                onEnable = FindZeroArgMethod(type, "OnEnable"),
                start = FindZeroArgMethod(type, "Start"),
                update = FindZeroArgMethod(type, "Update"),
                fixedUpdate = FindZeroArgMethod(type, "FixedUpdate"),
                onDisable = FindZeroArgMethod(type, "OnDisable"),
                onDestroy = FindZeroArgMethod(type, "OnDestroy")
            };
            s_TypeMagic[type] = tm;
            return tm;
        }

        private static Action BindAction(object target, MethodInfo mi)
        {
            if (mi == null)
                return null;
            if (mi.ReturnType == typeof(void))
                return (Action)Delegate.CreateDelegate(typeof(Action), target, mi);
            return () => InvokeUnwrapped(mi, target, null);
        }

        private static object InvokeUnwrapped(MethodInfo mi, object target, object[] args)
        {
            try
            {
                return mi.Invoke(target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static Magic BindMagic(MonoBehaviour mb)
        {
            TypeMagic tm = GetTypeMagic(mb.GetType());
            Magic m = new Magic
            {
                awake = BindAction(mb, tm.awake),
                onEnable = BindAction(mb, tm.onEnable),
                update = BindAction(mb, tm.update),
                fixedUpdate = BindAction(mb, tm.fixedUpdate),
                onDisable = BindAction(mb, tm.onDisable),
                onDestroy = BindAction(mb, tm.onDestroy)
            };
            if (tm.start != null)
            {
                if (typeof(IEnumerator).IsAssignableFrom(tm.start.ReturnType))
                {
                    MethodInfo start = tm.start;
                    if (start.ReturnType == typeof(IEnumerator))
                        m.startCoroutine = (Func<IEnumerator>)Delegate.CreateDelegate(typeof(Func<IEnumerator>), mb, start);
                    else
                        m.startCoroutine = () => (IEnumerator)InvokeUnwrapped(start, mb, null);
                }
                else
                {
                    m.start = BindAction(mb, tm.start);
                }
            }
            return m;
        }

        // ---------------------------------------------------------------- errors

        /// <summary>Logs an exception thrown by game code, as Unity does, and carries on.</summary>
        internal static void ReportException(Exception e, Object context, string where)
        {
            string who = ReferenceEquals(context, null) ? "" : " of " + context.GetType().Name + " on '" + SafeName(context) + "'";
            Debug.LogError(e.GetType().FullName + ": " + e.Message + " (in " + where + who + ")\n" + e.StackTrace);
        }

        private static string SafeName(Object o)
        {
            try
            {
                return o.name;
            }
            catch (Exception)
            {
                return "?";
            }
        }

        private static void Call(Action action, MonoBehaviour mb, string where)
        {
            if (action == null)
                return;
            try
            {
                action();
            }
            catch (Exception e)
            {
                ReportException(e, mb, where);
            }
        }

        // ---------------------------------------------------------------- registry

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static bool IsLive(GameObject go)
        {
            return !ReferenceEquals(go, null) && !go.m_Destroyed && !go.m_IsPrefab && go.activeInHierarchy;
        }

        /// <summary>Active GameObjects of the loaded scene (and those kept across loads); not prefabs.</summary>
        internal static List<GameObject> LiveGameObjects()
        {
            List<GameObject> result = new List<GameObject>();
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (IsLive(go))
                    result.Add(go);
            }
            return result;
        }

        /// <summary>GameObjects or components of the type on live objects, in creation order.</summary>
        internal static List<Object> FindLiveObjects(Type type, bool firstOnly)
        {
            List<Object> result = new List<Object>();
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                GameObject go = s_GameObjects[i];
                if (!IsLive(go))
                    continue;
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                    if (firstOnly)
                        return result;
                }
                List<Component> comps = go.m_Components;
                for (int j = 0; j < comps.Count; j++)
                {
                    Component c = comps[j];
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                        if (firstOnly)
                            return result;
                    }
                }
            }
            return result;
        }

        /// <summary>Sets the scene membership (kept across loads / prefab asset) of a whole tree.</summary>
        internal static void SetSceneFlags(GameObject go, bool dontDestroyOnLoad, bool prefab)
        {
            go.m_DontDestroyOnLoad = dontDestroyOnLoad;
            go.m_IsPrefab = prefab;
            foreach (Transform child in go.m_Transform.m_Children)
                SetSceneFlags(child.m_GameObject, dontDestroyOnLoad, prefab);
        }

        private static void CollectTree(GameObject go, List<GameObject> into, bool activeOnly)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (!activeOnly || child.m_GameObject.m_ActiveSelf)
                    CollectTree(child.m_GameObject, into, activeOnly);
            }
        }

        // ---------------------------------------------------------------- components

        internal static Component CreateComponentInstance(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static Component FindComponent(GameObject go, Type type)
        {
            foreach (Component c in go.m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNullOrDestroyed(go))
                throw new InvalidOperationException("AddComponent on a GameObject that has been destroyed.");
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type.Name + ".");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_Transform))
                    return go.m_Transform;
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type need = rc.m_Type;
                if (need == null || need.IsAbstract || typeof(Transform).IsAssignableFrom(need))
                    continue;
                if (FindComponent(go, need) == null)
                    AddComponent(go, need);
            }

            Component c = CreateComponentInstance(type);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                if (s_BuildDepth > 0)
                    s_BuildCreated.Add(mb);
                else if (IsLive(go))
                    Wake(mb);
            }
            return c;
        }

        /// <summary>Replaces go's Transform by a new one of the given Transform type (a RectTransform),
        /// keeping parent, children, place in the parent and the local position, rotation and scale.</summary>
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            Transform nt = (Transform)CreateComponentInstance(type);
            nt.m_GameObject = go;
            nt.m_LocalPosition = old.m_LocalPosition;
            nt.m_LocalRotation = old.m_LocalRotation;
            nt.m_LocalScale = old.m_LocalScale;
            nt.m_Parent = old.m_Parent;
            if (!ReferenceEquals(old.m_Parent, null))
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = nt;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = nt;
                nt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            int index = go.m_Components.IndexOf(old);
            go.m_Components[index] = nt;
            go.m_Transform = nt;
            old.m_Destroyed = true;
            return nt;
        }

        /// <summary>The components of a fresh clone: Awake now when it is live (deferred inside Build).</summary>
        internal static void OnInstantiated(GameObject root, List<Component> components)
        {
            if (s_BuildDepth > 0)
            {
                foreach (Component c in components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null))
                        s_BuildCreated.Add(mb);
                }
                return;
            }
            if (!IsLive(root))
                return;
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null) && !mb.m_Awoken && !mb.m_Destroyed && IsLive(mb.m_GameObject))
                    Wake(mb);
            }
        }

        // ---------------------------------------------------------------- lifecycle

        private static void Wake(MonoBehaviour mb)
        {
            if (mb.m_Awoken || mb.m_Destroyed)
                return;
            mb.m_Awoken = true;
            Magic m = BindMagic(mb);
            mb.m_Magic = m;
            if (m.update != null)
                s_Updaters.Add(mb);
            if (m.fixedUpdate != null)
                s_FixedUpdaters.Add(mb);
            s_PendingStart.Add(mb);
            Call(m.awake, mb, "Awake");
            if (m.onEnable != null && !mb.m_Destroyed && mb.m_Enabled && IsLive(mb.m_GameObject))
                Call(m.onEnable, mb, "OnEnable");
        }

        /// <summary>go (and its active children) became active or inactive in the hierarchy.</summary>
        internal static void OnActiveInHierarchyChanged(GameObject go, bool nowActive)
        {
            if (go.m_IsPrefab || go.m_Destroyed)
                return;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null))
                        behaviours.Add(mb);
                }
            }
            if (nowActive)
            {
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (mb.m_Destroyed || !IsLive(mb.m_GameObject))
                        continue;
                    if (!mb.m_Awoken)
                    {
                        if (s_BuildDepth == 0)
                            Wake(mb);
                    }
                    else if (mb.m_Enabled)
                    {
                        Call(mb.m_Magic.onEnable, mb, "OnEnable");
                    }
                }
            }
            else
            {
                foreach (MonoBehaviour mb in behaviours)
                {
                    if (!mb.m_Destroyed && mb.m_Awoken && mb.m_Enabled)
                        Call(mb.m_Magic.onDisable, mb, "OnDisable");
                }
                // Coroutines stop when their object is deactivated.
                foreach (CoroutineState c in s_Coroutines)
                {
                    if (!c.done && !IsLive(c.owner.m_GameObject))
                        c.done = true;
                }
            }
        }

        /// <summary>Host.MakePrefab: pending Invokes and coroutines of the tree's scripts end (an asset runs
        /// nothing).</summary>
        internal static void OnMadePrefab(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, false);
            HashSet<GameObject> set = new HashSet<GameObject>(tree, ReferenceEqualityComparer.Instance);
            foreach (InvokeEntry e in s_Invokes)
            {
                if (e.target != null && set.Contains(e.target.m_GameObject))
                    e.done = true;
            }
            foreach (CoroutineState c in s_Coroutines)
            {
                if (set.Contains(c.owner.m_GameObject))
                    c.done = true;
            }
        }

        internal static void OnEnabledChanged(MonoBehaviour mb, bool enabled)
        {
            if (!mb.m_Awoken || mb.m_Destroyed || !IsLive(mb.m_GameObject))
                return;
            Call(enabled ? mb.m_Magic.onEnable : mb.m_Magic.onDisable, mb, enabled ? "OnEnable" : "OnDisable");
        }

        private static bool IsPendingDestroy(Component c)
        {
            if (c.m_PendingDestroy)
                return true;
            for (Transform t = c.m_GameObject.m_Transform; !ReferenceEquals(t, null); t = t.m_Parent)
            {
                if (t.m_GameObject.m_PendingDestroy)
                    return true;
            }
            return false;
        }

        // Start for every awoken, enabled, live MonoBehaviour that has not started (again for those created by
        // a Start, so they too start before the next Update).
        private static void RunPendingStarts()
        {
            for (int pass = 0; pass < 100 && s_PendingStart.Count > 0; pass++)
            {
                List<MonoBehaviour> list = s_PendingStart;
                s_PendingStart = s_PendingStartSpare;
                s_PendingStart.Clear();
                bool startedAny = false;
                for (int i = 0; i < list.Count; i++)
                {
                    MonoBehaviour mb = list[i];
                    if (mb.m_Destroyed || mb.m_Started)
                        continue;
                    if (!mb.m_Enabled || !IsLive(mb.m_GameObject) || IsPendingDestroy(mb))
                    {
                        s_PendingStart.Add(mb);
                        continue;
                    }
                    mb.m_Started = true;
                    startedAny = true;
                    Magic m = mb.m_Magic;
                    if (m.startCoroutine != null)
                    {
                        IEnumerator routine = null;
                        try
                        {
                            routine = m.startCoroutine();
                        }
                        catch (Exception e)
                        {
                            ReportException(e, mb, "Start");
                        }
                        if (routine != null)
                            StartCoroutine(mb, routine, null);
                    }
                    else
                    {
                        Call(m.start, mb, "Start");
                    }
                }
                list.Clear();
                s_PendingStartSpare = list;
                if (!startedAny)
                    break;
            }
        }

        private static MonoBehaviour[] Snapshot(List<MonoBehaviour> list, ref MonoBehaviour[] buffer)
        {
            if (buffer.Length < list.Count)
                buffer = new MonoBehaviour[Math.Max(list.Count, buffer.Length * 2)];
            list.CopyTo(buffer);
            return buffer;
        }

        private static MonoBehaviour[] s_FixedBuffer = new MonoBehaviour[64];

        private static void FixedUpdatePass()
        {
            MessagePass(s_FixedUpdaters, ref s_FixedBuffer, m => m.fixedUpdate, "FixedUpdate");
        }

        private static void UpdatePass()
        {
            MessagePass(s_Updaters, ref s_UpdateBuffer, m => m.update, "Update");
        }

        /// <summary>Calls the picked message on a snapshot of the list: started, enabled, live scripts only.</summary>
        private static void MessagePass(List<MonoBehaviour> list, ref MonoBehaviour[] buffer, Func<Magic, Action> pick, string where)
        {
            int n = list.Count;
            MonoBehaviour[] buf = Snapshot(list, ref buffer);
            for (int i = 0; i < n; i++)
            {
                MonoBehaviour mb = buf[i];
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !IsLive(mb.m_GameObject))
                    continue;
                Call(pick(mb.m_Magic), mb, where);
            }
            Array.Clear(buf, 0, n);
        }

        // ---------------------------------------------------------------- Build

        /// <summary>Runs build; Awake (then OnEnable) of the MonoBehaviours created inside wait until it
        /// returns, then run in creation order for those on live objects.</summary>
        internal static void Build(Action build)
        {
            s_BuildDepth++;
            try
            {
                build();
            }
            finally
            {
                s_BuildDepth--;
                if (s_BuildDepth == 0)
                    WakeAfterBuild();
            }
        }

        private static void WakeAfterBuild()
        {
            MonoBehaviour[] created = s_BuildCreated.ToArray();
            s_BuildCreated.Clear();
            foreach (MonoBehaviour mb in created)
            {
                if (!mb.m_Awoken && !mb.m_Destroyed && IsLive(mb.m_GameObject))
                    Wake(mb);
            }
            // Older components of objects that were activated during the build.
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!IsLive(go))
                    continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && !mb.m_Awoken && !mb.m_Destroyed && IsLive(go))
                        Wake(mb);
                }
            }
        }

        // ---------------------------------------------------------------- destruction

        internal static void QueueDestroy(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj))
                return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            GameObject owner = obj as GameObject;
            if (ReferenceEquals(owner, null) && obj is Component)
                owner = ((Component)obj).m_GameObject;
            if (!ReferenceEquals(owner, null) && owner.m_IsPrefab)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss ('" + obj.name + "' is a prefab).");
                return;
            }
            if (obj.m_PendingDestroy)
                return;
            obj.m_PendingDestroy = true;
            s_DestroyQueue.Add(obj);
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_DestroyQueue.Count > 0; guard++)
            {
                Object[] list = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in list)
                    DestroyNow(o);
            }
        }

        /// <summary>Destroys now, with OnDisable / OnDestroy for the MonoBehaviours that were awoken.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj))
                return;
            GameObject go = obj as GameObject;
            if (!ReferenceEquals(go, null))
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (!ReferenceEquals(c, null))
            {
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            bool live = IsLive(go);
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, false);
            if (live)
            {
                foreach (GameObject g in tree)
                {
                    if (!IsLive(g))
                        continue;
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (!ReferenceEquals(mb, null) && mb.m_Awoken && !mb.m_Destroyed && mb.m_Enabled)
                            Call(mb.m_Magic.onDisable, mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && mb.m_Awoken && !mb.m_Destroyed)
                        Call(mb.m_Magic.onDestroy, mb, "OnDestroy");
                }
            }
            // The tree may have changed in those calls.
            tree.Clear();
            CollectTree(go, tree, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                    c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            Transform t = go.m_Transform;
            if (!ReferenceEquals(t.m_Parent, null))
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            s_NeedCompact = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Transform)
                return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null) && mb.m_Awoken)
            {
                if (mb.m_Enabled && IsLive(mb.m_GameObject))
                    Call(mb.m_Magic.onDisable, mb, "OnDisable");
                if (!mb.m_Destroyed)
                    Call(mb.m_Magic.onDestroy, mb, "OnDestroy");
            }
            c.m_Destroyed = true;
            if (!ReferenceEquals(c.m_GameObject, null))
                c.m_GameObject.m_Components.Remove(c);
            s_NeedCompact = true;
        }

        private static void Compact()
        {
            if (!s_NeedCompact)
                return;
            s_NeedCompact = false;
            s_GameObjects.RemoveAll(g => g.m_Destroyed);
            s_Updaters.RemoveAll(m => m.m_Destroyed);
            s_FixedUpdaters.RemoveAll(m => m.m_Destroyed);
            s_PendingStart.RemoveAll(m => m.m_Destroyed);
            s_Invokes.RemoveAll(e => e.done || (e.target != null && e.target.m_Destroyed));
            s_Coroutines.RemoveAll(c => c.done || c.owner.m_Destroyed);
        }

        // ---------------------------------------------------------------- Invoke

        internal static void ScheduleInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate)
        {
            if (mb.m_Destroyed)
                return;
            MethodInfo mi = methodName == null ? null : FindZeroArgMethod(mb.GetType(), methodName);
            if (mi == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            bool repeating = repeatRate >= 0f;
            if (repeating && repeatRate <= 0.00001f)
            {
                Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
                return;
            }
            s_Invokes.Add(new InvokeEntry
            {
                target = mb,
                name = methodName,
                action = BindAction(mb, mi),
                due = Time.s_Time + Math.Max(0f, time),
                rate = repeating ? repeatRate : -1f,
                seq = ++s_Seq
            });
        }

        internal static void CancelInvokes(MonoBehaviour mb)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.target, mb))
                    e.done = true;
            }
        }

        private static void InvokePass()
        {
            if (s_Invokes.Count == 0)
                return;
            double now = Time.s_Time + TimeEpsilon;
            List<InvokeEntry> due = null;
            foreach (InvokeEntry e in s_Invokes)
            {
                if (!e.done && e.due <= now)
                {
                    if (due == null)
                        due = new List<InvokeEntry>();
                    due.Add(e);
                }
            }
            if (due != null)
            {
                due.Sort((a, b) => a.due != b.due ? a.due.CompareTo(b.due) : a.seq.CompareTo(b.seq));
                foreach (InvokeEntry e in due)
                {
                    if (e.done)
                        continue;
                    if (e.target != null && e.target.m_Destroyed)
                    {
                        e.done = true;
                        continue;
                    }
                    if (e.rate > 0f)
                        e.due += e.rate;
                    else
                        e.done = true;
                    Call(e.action, e.target, "Invoke(\"" + e.name + "\")");
                }
            }
            s_Invokes.RemoveAll(e => e.done || (e.target != null && e.target.m_Destroyed));
        }

        // ---------------------------------------------------------------- coroutines

        internal static void StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (mb.m_Destroyed)
                return;
            if (methodName != null)
            {
                MethodInfo mi = FindZeroArgMethod(mb.GetType(), methodName);
                if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
                {
                    Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                    return;
                }
                routine = (IEnumerator)InvokeUnwrapped(mi, mb, null);
            }
            if (routine == null)
                throw new ArgumentNullException("routine");
            if (!IsLive(mb.m_GameObject))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return;
            }
            CoroutineState c = new CoroutineState { owner = mb };
            c.stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
        }

        // Runs the coroutine until it waits or ends.
        private static void Advance(CoroutineState c)
        {
            for (int guard = 0; guard < 100000; guard++)
            {
                if (c.owner.m_Destroyed || !IsLive(c.owner.m_GameObject))
                {
                    c.done = true;
                    return;
                }
                IEnumerator top = c.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    ReportException(e, c.owner, "coroutine");
                    c.done = true;
                    return;
                }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                c.resumeFrame = s_Frame + 1;
                c.op = null;
                if (y == null)
                {
                    c.wait = Wait.Frame;
                    return;
                }
                WaitForSeconds ws = y as WaitForSeconds;
                if (ws != null)
                {
                    c.wait = Wait.Seconds;
                    c.resumeAt = Time.s_Time + ws.m_Seconds;
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    c.wait = Wait.Operation;
                    c.op = op;
                    return;
                }
                // Any value not matched above resumes on the next frame, after Update. In Unity,
                // WaitForEndOfFrame and WaitForFixedUpdate instead wait for the end of the current
                // frame or for the next fixed step.
                c.wait = Wait.Frame;
                return;
            }
            Debug.LogError("A coroutine of " + c.owner.GetType().Name + " never yields; it was stopped.");
            c.done = true;
        }

        private static void CoroutinePass()
        {
            if (s_Coroutines.Count == 0)
                return;
            CoroutineState[] list = s_Coroutines.ToArray();
            foreach (CoroutineState c in list)
            {
                if (c.done)
                    continue;
                if (c.owner.m_Destroyed || !IsLive(c.owner.m_GameObject))
                {
                    c.done = true;
                    continue;
                }
                if (s_Frame < c.resumeFrame)
                    continue;
                if (c.wait == Wait.Seconds && Time.s_Time + TimeEpsilon < c.resumeAt)
                    continue;
                if (c.wait == Wait.Operation && !c.op.isDone)
                    continue;
                Advance(c);
            }
            s_Coroutines.RemoveAll(c => c.done);
        }

        // ---------------------------------------------------------------- timers

        /// <summary>Runs action after scaledDelay seconds of scaled time, with the Invokes of that frame.
        /// Host.Reset clears pending timers.</summary>
        internal static void After(float scaledDelay, Action action)
        {
            s_Invokes.Add(new InvokeEntry { name = "a timed engine callback", action = action,
                due = Time.s_Time + Math.Max(0f, scaledDelay), seq = ++s_Seq });
        }

        private static readonly List<KeyValuePair<int, Action>> s_NextFrame = new List<KeyValuePair<int, Action>>();

        /// <summary>Runs action on a later frame than this one, whatever the time scale (the services'
        /// answers). Host.Reset clears pending ones.</summary>
        internal static void Later(Action action)
        {
            s_NextFrame.Add(new KeyValuePair<int, Action>(s_Frame, action));
        }

        private static void LaterPass()
        {
            List<KeyValuePair<int, Action>> due = s_NextFrame.FindAll(p => p.Key < s_Frame);
            s_NextFrame.RemoveAll(p => p.Key < s_Frame);
            foreach (KeyValuePair<int, Action> p in due)
            {
                try
                {
                    p.Value();
                }
                catch (Exception e)
                {
                    ReportException(e, null, "a service's answer");
                }
            }
        }

        // ---------------------------------------------------------------- messages

        private static MessageTargets GetMessageTargets(Type type, string name)
        {
            Dictionary<string, MessageTargets> byName;
            if (!s_MessageTargets.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MessageTargets>();
                s_MessageTargets[type] = byName;
            }
            MessageTargets mt;
            if (byName.TryGetValue(name, out mt))
                return mt;
            mt = new MessageTargets();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(DeclaredInstance))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition || m.IsAbstract)
                        continue;
                    int n = m.GetParameters().Length;
                    if (n == 0 && mt.zeroArg == null)
                        mt.zeroArg = m;
                    else if (n == 1 && mt.oneArg == null)
                        mt.oneArg = m;
                }
            }
            byName[name] = mt;
            return mt;
        }

        private static bool Accepts(Type parameterType, object arg)
        {
            if (arg == null)
                return !parameterType.IsValueType || Nullable.GetUnderlyingType(parameterType) != null;
            return parameterType.IsInstanceOfType(arg);
        }

        // Calls the method on every MonoBehaviour of go; true when at least one had it.
        private static bool SendToObject(GameObject go, string name, object arg, bool hasArg)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_Destroyed)
                    continue;
                MessageTargets mt = GetMessageTargets(mb.GetType(), name);
                MethodInfo mi;
                object[] args;
                if (hasArg && mt.oneArg != null && Accepts(mt.oneArg.GetParameters()[0].ParameterType, arg))
                {
                    mi = mt.oneArg;
                    args = new object[] { arg };
                }
                else if (mt.zeroArg != null)
                {
                    mi = mt.zeroArg;
                    args = null;
                }
                else if (mt.oneArg != null && !hasArg)
                {
                    mi = mt.oneArg;
                    Type pt = mi.GetParameters()[0].ParameterType;
                    args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                }
                else
                {
                    if (mt.oneArg != null)
                        Debug.LogError("SendMessage " + name + ": " + mb.GetType().Name + " has the method, but its parameter does not take the value given.");
                    continue;
                }
                received = true;
                try
                {
                    InvokeUnwrapped(mi, mb, args);
                }
                catch (Exception e)
                {
                    ReportException(e, mb, name);
                }
            }
            return received;
        }

        /// <summary>GameObject.SendMessage: nothing is sent to an inactive object; no receiver is an error.</summary>
        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg, bool requireReceiver)
        {
            if (!IsLive(go))
                return;
            bool received = SendToObject(go, name, arg, hasArg);
            if (!received && requireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>GameObject.BroadcastMessage: to go and its active children; no receiver is an error.</summary>
        internal static void BroadcastMessage(GameObject go, string name)
        {
            if (!IsLive(go))
                return;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            bool received = false;
            foreach (GameObject g in tree)
            {
                if (IsLive(g))
                    received |= SendToObject(g, name, null, false);
            }
            if (!received)
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
        }

        /// <summary>For the engine's own messages (OnTriggerEnter): to every MonoBehaviour of go, enabled or
        /// not, passing arg to a one-parameter method; no receiver is fine.</summary>
        internal static void SendMessageInternal(GameObject go, string name, object arg)
        {
            if (Object.IsNullOrDestroyed(go) || go.m_IsPrefab)
                return;
            SendToObject(go, name, arg, true);
        }

        // ---------------------------------------------------------------- scenes

        internal static void RegisterScene(string name, Action build)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            if (build == null)
                throw new ArgumentNullException("build");
            s_Scenes[name] = build;
        }

        internal static AsyncOperation RequestSceneLoad(string name)
        {
            if (name == null || !s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation(false);
            s_SceneLoads.Add(new SceneLoad { name = name, op = op, requestFrame = s_Frame });
            return op;
        }

        // At a frame start: a requested load reaches 0.9 on the next frame, and is done the frame after.
        private static void ProcessSceneLoads()
        {
            if (s_SceneLoads.Count == 0)
                return;
            foreach (SceneLoad sl in s_SceneLoads.ToArray())
            {
                if (s_Frame <= sl.requestFrame)
                    continue;
                if (sl.readyFrame < 0)
                {
                    sl.op.SetProgress(0.9f);
                    sl.readyFrame = s_Frame;
                    continue;
                }
                if (s_Frame <= sl.readyFrame)
                    continue;
                s_SceneLoads.Remove(sl);
                LoadSceneNow(sl.name);
                sl.op.SetDone();
                break; // one load a frame
            }
        }

        /// <summary>Destroys every scene object not kept by DontDestroyOnLoad (not prefabs), then builds the
        /// scene with its registered builder inside Build.</summary>
        internal static void LoadSceneNow(string name)
        {
            Action builder;
            if (name == null || !s_Scenes.TryGetValue(name, out builder))
                throw new ArgumentException("No scene is registered with the name '" + name + "' (Host.RegisterScene).");
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed && ReferenceEquals(go.m_Transform.m_Parent, null) && !go.m_DontDestroyOnLoad && !go.m_IsPrefab)
                    DestroyNow(go);
            }
            Compact();
            s_SceneName = name;
            Build(builder);
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>One frame: time, input, scene loads, Start, FixedUpdate steps (each followed by the
        /// physics step), Start for objects created meanwhile, Update, due Invokes, coroutines, timers,
        /// then the destroys queued by Destroy.</summary>
        internal static void Step(float frameTime)
        {
            if (s_InStep)
                throw new InvalidOperationException("A frame cannot be stepped from inside a frame.");
            s_InStep = true;
            try
            {
                s_Frame++;
                Time.s_RealTime += frameTime;
                // Time.deltaTime here is the frame time times the time scale, with no cap. Unity
                // instead caps it at Time.maximumDeltaTime.
                float scaled = frameTime * Time.s_TimeScale;
                Time.s_DeltaTime = scaled;
                Time.s_Time += scaled;

                Input.BeginFrame();
                ProcessSceneLoads();
                RunPendingStarts();

                s_FixedAccum += scaled;
                if (s_FixedAccum >= FixedStep - TimeEpsilon)
                {
                    // No cap on fixed steps applies here. A frame three fixed steps long runs
                    // three FixedUpdate passes and three physics steps, however long the frame.
                    // Unity instead limits a frame's fixed steps through Time.maximumDeltaTime.
                    while (s_FixedAccum >= FixedStep - TimeEpsilon)
                    {
                        s_FixedAccum -= FixedStep;
                        Time.s_DeltaTime = FixedStep;
                        FixedUpdatePass();
                        try
                        {
                            Physics.SimulateForHost(FixedStep);
                        }
                        catch (Exception e)
                        {
                            ReportException(e, null, "the physics step");
                        }
                        Time.s_DeltaTime = scaled;
                    }
                    RunPendingStarts();
                }

                UpdatePass();
                InvokePass();
                CoroutinePass();
                LaterPass();
                ProcessDestroys();
                Compact();
            }
            finally
            {
                s_InStep = false;
            }
        }

        // ---------------------------------------------------------------- Host.Reset

        /// <summary>Forgets every object, prefab, scene, timer, Invoke and coroutine at once, calling no game
        /// code (as when the program is started anew).</summary>
        internal static void ResetForHost()
        {
            foreach (GameObject go in s_GameObjects)
            {
                foreach (Component c in go.m_Components)
                    c.m_Destroyed = true;
                go.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Updaters.Clear();
            s_FixedUpdaters.Clear();
            s_PendingStart.Clear();
            s_PendingStartSpare.Clear();
            Array.Clear(s_UpdateBuffer, 0, s_UpdateBuffer.Length);
            Array.Clear(s_FixedBuffer, 0, s_FixedBuffer.Length);
            s_BuildDepth = 0;
            s_BuildCreated.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_NextFrame.Clear();
            s_DestroyQueue.Clear();
            s_Scenes.Clear();
            s_SceneLoads.Clear();
            s_SceneName = "";
            s_Frame = 0;
            s_FixedAccum = 0.0;
            s_NeedCompact = false;
            s_InStep = false;
        }
    }
}
