// Stand-in for Unity's native player loop: object registry, messages, one frame, scene loads; driven by host/.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, Object> resourceCache = new Dictionary<string, Object>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly Stopwatch clock = new Stopwatch();
        private static LoopContext context;
        private static SynchronizationContext previousContext;
        private static double lastFrame;
        internal static int buildingAsset;
        internal static int currentScene;
        internal static IList<string> sceneNames = new List<string>();
        private static Action<int> buildScene;
        internal static IDictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        private static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();
        private static int pendingScene = -1;
        private static AsyncOperation pendingOp;

        public static bool QuitRequested { get; internal set; }

        public static bool Running { get; private set; }

        internal static float RealTime => (float)clock.Elapsed.TotalSeconds;

        // Starts play mode on the calling thread: fresh state, the loop's SynchronizationContext installed.
        public static void Begin(IList<string> scenes, Action<int> sceneBuilder, IDictionary<string, Func<Object>> resourceBuilders)
        {
            if (Running) End();
            sceneObjects.Clear();
            behaviours.Clear();
            destroys.Clear();
            resourceCache.Clear();
            contacts.Clear();
            // Input actions the previous play session left enabled do not carry over, as after a domain reload.
            foreach (InputSystem.InputAction action in InputSystem.InputHost.enabledActions.ToArray()) action.Disable();
            sceneNames = scenes;
            buildScene = sceneBuilder;
            resources = resourceBuilders;
            pendingScene = -1;
            pendingOp = null;
            currentScene = 0;
            QuitRequested = false;
            Time.Reset();
            clock.Restart();
            lastFrame = 0;
            previousContext = SynchronizationContext.Current;
            context = new LoopContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Application.isPlaying = true;
            Running = true;
        }

        // Loads a scene at once (the first scene, or a pending load).
        public static void LoadSceneNow(int index)
        {
            if (index < 0 || index >= sceneNames.Count) throw new ArgumentException($"Scene {index} is not in the build.");
            Scene old = SceneManager.GetActiveScene();
            foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToArray()) DestroyNow(go);
            currentScene = index;
            buildScene?.Invoke(index);
            SceneManager.RaiseLoaded(old, new Scene(index));
        }

        internal static AsyncOperation RequestScene(int index)
        {
            if (index < 0 || index >= sceneNames.Count) throw new ArgumentException($"Scene {index} is not in the build.");
            pendingScene = index;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        // Restarts the frame clock so that time spent outside the loop is not counted.
        public static void Resume() => lastFrame = clock.Elapsed.TotalSeconds;

        // Runs one frame: Start, fixed steps, Update, awaited continuations, Invoke, coroutines,
        // LateUpdate, scene loads, destroys.
        public static void Frame()
        {
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
            double now = clock.Elapsed.TotalSeconds;
            Time.Advance((float)Math.Min(now - lastFrame, Time.maximumDeltaTime));
            lastFrame = now;

            MonoBehaviour[] all = behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    if (Call(mb, "Start") is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.BeginFixed();
                Send(all, "FixedUpdate");
                foreach (GameObject go in sceneObjects.ToArray())
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Rigidbody rb in go.GetComponents<Rigidbody>()) rb.Step(Time.fixedDeltaTime);
                }
                Contacts();
                Time.EndFixed();
            }
            Send(all, "Update");
            context.Pump();
            foreach (MonoBehaviour mb in all)
            {
                if (mb.m_Destroyed) continue;
                foreach (MonoBehaviour.InvokeEntry entry in mb.m_Invokes.ToArray())
                {
                    if (entry.time > Time.time || !mb.m_Invokes.Remove(entry)) continue;
                    Call(mb, entry.method);
                }
                if (mb.gameObject.activeInHierarchy)
                {
                    foreach (Coroutine co in mb.m_Coroutines.ToArray()) co.Tick();
                }
            }
            Send(all, "LateUpdate");
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                AsyncOperation op = pendingOp;
                pendingScene = -1;
                LoadSceneNow(index);
                op.Complete();
            }
            foreach (KeyValuePair<Object, float> d in destroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // Ends play mode: OnApplicationQuit, Application.quitting, every object destroyed, prefs saved.
        public static void End()
        {
            if (!Running) return;
            Send(behaviours.ToArray(), "OnApplicationQuit");
            Application.RaiseQuitting();
            foreach (GameObject go in sceneObjects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
            PlayerPrefs.Save();
            Application.isPlaying = false;
            Running = false;
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }

        private static void Send(MonoBehaviour[] targets, string message)
        {
            bool quit = message == "OnApplicationQuit";
            foreach (MonoBehaviour mb in targets)
            {
                if (mb.m_Destroyed) continue;
                if (quit ? mb.gameObject.activeInHierarchy : mb.m_Started && mb.isActiveAndEnabled) Call(mb, message);
            }
        }

        // OnTriggerEnter / OnCollisionEnter for each new overlap of a rigidbody's collider with another collider (boxes).
        private static void Contacts()
        {
            Collider[] colliders = sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToArray();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider a in colliders)
            {
                Rigidbody body = a.attachedRigidbody;
                if (body == null) continue;
                foreach (Collider b in colliders)
                {
                    if (b.attachedRigidbody == body || (b.attachedRigidbody != null && now.Contains(new KeyValuePair<Collider, Collider>(b, a))) || !a.Overlaps(b)) continue;
                    var pair = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(pair);
                    // Only Enter messages are sent, once per new pair; Unity also sends Stay
                    // messages each step and Exit messages when a pair separates.
                    if (contacts.Contains(pair)) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    SendContact(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)b : new Collision { collider = b });
                    SendContact(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? (object)a : new Collision { collider = a });
                }
            }
            contacts = now;
        }

        private static void SendContact(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                // Disabled scripts are skipped; Unity sends collision and trigger messages to
                // disabled MonoBehaviours as well.
                if (!mb.isActiveAndEnabled) continue;
                // Only a handler taking one argument of the passed type is looked up; Unity also
                // calls an OnCollisionEnter declared without a parameter.
                MethodInfo method = FindMessage(mb.GetType(), message, arg.GetType());
                try
                {
                    method?.Invoke(mb, new[] { arg });
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        // Calls each handler of an event the engine raises (scene events, input callbacks, UI events): an
        // exception from one is logged and the others still run.
        public static void Raise(Delegate handlers, params object[] args)
        {
            if (handlers == null) return;
            foreach (Delegate handler in handlers.GetInvocationList())
            {
                try
                {
                    handler.DynamicInvoke(args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        // Calls a message by name, found on the object's class or the nearest base class declaring one.
        internal static object Call(MonoBehaviour target, string message)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMessage(Type type, string message, Type argument = null)
        {
            if (argument != null) message += "/" + argument.Name;
            if (!messages.TryGetValue(type, out Dictionary<string, MethodInfo> table))
            {
                messages[type] = table = new Dictionary<string, MethodInfo>();
            }
            if (!table.TryGetValue(message, out MethodInfo found))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(message.Split('/')[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, argument == null ? Type.EmptyTypes : new[] { argument }, null);
                }
                table[message] = found;
            }
            return found;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.gameObject.m_Asset) return;
            behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Awaken(mb);
        }

        private static void Awaken(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        private static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_OnEnableCalled) return;
            mb.m_OnEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_Awoken || mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Awaken(mb);
            else Disable(mb);
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.m_Asset) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                if (nowActive)
                {
                    Awaken(mb);
                }
                else
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf) ActivationChanged(child.gameObject, nowActive);
            }
        }

        internal static void ScheduleDestroy(Object obj, float time) => destroys.Add(new KeyValuePair<Object, float>(obj, time));

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            // A Transform given on its own matches no branch and nothing happens; Unity logs an
            // error and asks for the GameObject to be destroyed instead.
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c);
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                go.transform.m_Destroyed = true;
                sceneObjects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) Disable(mb);
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.m_Invokes.Clear();
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                behaviours.Remove(mb);
            }
            if (!(c is Transform)) c.m_Destroyed = true;
        }

        internal static Object LoadResource(string path)
        {
            if (resourceCache.TryGetValue(path, out Object cached)) return cached;
            if (!resources.TryGetValue(path, out Func<Object> build)) return null;
            buildingAsset++;
            try
            {
                return resourceCache[path] = build();
            }
            finally
            {
                buildingAsset--;
            }
        }

        // Runs posted continuations (await) on the loop's thread, once per frame.
        private sealed class LoopContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();

            /// <summary>
            /// Send is not overridden, so the base class runs a Send callback at once on the
            /// calling thread; Unity's context queues it for the main thread and waits when called
            /// from another thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));

            public override SynchronizationContext CreateCopy() => this;

            public void Pump()
            {
                for (int n = queue.Count; n > 0 && queue.TryDequeue(out KeyValuePair<SendOrPostCallback, object> item); n--)
                {
                    try
                    {
                        item.Key(item.Value);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
