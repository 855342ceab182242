/*
 * Exercises the AlraDor utility components against a Host that runs the engine loop one frame, or
 * one stretch of time, at a time. Each test builds its objects in code and often sets private
 * serialized fields by name through Registry.SetField or reflection. It then advances the host and
 * checks positions, velocities, timings or lookups. The constructor spends the first frame so that
 * timings start after scene start-up. Tests that touch static state, such as singletons, game
 * events or PlayerPrefs, undo it before they return.
 */
using System;
using System.Threading;
using AlraDor.Utility;
using AlraDorHost;
using Normetix.Utility;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    /// <summary>
    /// Component with no behaviour, placed on both ends of a transform chain so the depth-limited
    /// lookups have something to find.
    /// </summary>
    public class Marker : MonoBehaviour
    {
    }

    // Tests that play scenes share the engine's one loop, so they never run at once.
    [Collection("Engine")]
    public class UtilityTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own Host, which
        /// Dispose releases.
        /// </summary>
        private readonly Host host = new Host();

        // Scene 0's start-up work happens in its first frame, before a test times anything.
        public UtilityTests() => host.Frame();

        public void Dispose() => host.Dispose();

        [Fact]
        public void CustomGravityReplacesTheBuiltInOneOnlyWhenUsed()
        {
            // Set up before it is enabled, as a scene holds it.
            var body = new GameObject("falling");
            // AddComponent on an inactive object defers Awake and OnEnable until SetActive(true),
            // so the fields below are already set when the component first runs.
            body.SetActive(false);
            var falling = body.AddComponent<CustomGravity>();
            falling.useCustomGravity = true;
            falling.gravityScale = 2f;
            body.SetActive(true);
            var plain = new GameObject("plain").AddComponent<CustomGravity>();
            float start = Time.fixedTime;
            host.Run(0.3f);
            Rigidbody rb = falling.GetComponent<Rigidbody>();
            Assert.False(rb.useGravity);
            Assert.True(Time.fixedTime > start);
            // Velocity grows linearly with fixed time, and scale 2 gives 2 × -9.81 = -19.62 per
            // second. After 0.3 s that is about -5.89, checked to two decimals.
            Assert.Equal(-19.62f * (Time.fixedTime - start), rb.velocity.y, 2);
            Rigidbody builtIn = plain.GetComponent<Rigidbody>();
            Assert.True(builtIn.useGravity);
            Assert.Equal(-9.81f * (Time.fixedTime - start), builtIn.velocity.y, 2);
        }

        [Fact]
        public void ObjectMovementReachesTheEndPoseAndTeleportsBack()
        {
            Transform start = Registry.Point("start", Vector3.zero).transform;
            Transform end = Registry.Point("end", new Vector3(1f, 0f, 0f)).transform;
            end.rotation = Quaternion.Euler(0f, 45f, 0f);
            var mover = new GameObject("mover").AddComponent<ObjectMovement>();
            Registry.SetField(mover, "_startingPos", start);
            Registry.SetField(mover, "_endPos", end);
            Registry.SetField(mover, "_movementSpeed", 10f);
            Registry.SetField(mover, "_rotationSpeed", 360f);
            Registry.SetField(mover, "_movePosition", true);
            Registry.SetField(mover, "_rotate", true);
            // At 10 units per second the 1-unit move takes about 0.1 s, and the 45° turn at 360°/s
            // about 0.125 s, well inside the 2-second limit.
            mover.MoveToEnd();
            // Unity's == on Vector3 and Quaternion compares within a small tolerance, so this
            // passes once the mover has settled on the end pose.
            Assert.True(host.RunUntil(() => mover.transform.position == end.position && mover.transform.rotation == end.rotation, 2f));
            mover.TeleportToStart();
            Assert.Equal(Vector3.zero, mover.transform.position);
        }

        [Fact]
        public void ObjectRepeatetMovementLoopsThroughItsPoints()
        {
            Transform a = Registry.Point("a", Vector3.zero).transform;
            Transform b = Registry.Point("b", new Vector3(0.2f, 0f, 0f)).transform;
            var go = new GameObject("looper");
            go.SetActive(false);
            var looper = go.AddComponent<ObjectRepeatetMovement>();
            Registry.SetField(looper, "_positions", new[] { a, b });
            // The loop starts toward index 1, which is b, 0.2 units away. At speed 4 it gets there
            // in about 0.05 s, before the 0.1 s pause.
            Registry.SetField(looper, "_startAtIndex", 1);
            Registry.SetField(looper, "_movementSpeed", 4f);
            Registry.SetField(looper, "_delayBetweenIterations", 0.1f);
            Registry.SetField(looper, "_movePosition", true);
            Registry.SetField(looper, "_startOnAwake", true);
            go.SetActive(true);
            Func<Transform, bool> near = p => Vector3.Distance(go.transform.position, p.position) < 0.05f;
            Assert.True(host.RunUntil(() => near(b), 2f));
            Assert.True(host.RunUntil(() => near(a), 2f));
            Assert.True(host.RunUntil(() => near(b), 2f));
            // Deactivated in the pause at a point, or during Activate's initial delay, it stays.
            Action<string> call = name => typeof(ObjectRepeatetMovement).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(looper, name == "Activate" ? new object[] { false } : null);
            call("Deactivate");
            host.Run(0.5f);
            Assert.True(near(b));
            // A non-zero initial delay opens the window in which Deactivate is called straight
            // after Activate.
            Registry.SetField(looper, "_initialDelay", 0.1f);
            call("Activate");
            call("Deactivate");
            host.Run(0.5f);
            Assert.True(near(b));
            call("Activate");
            Assert.True(host.RunUntil(() => near(a), 2f));
        }

        private class Registered : MonoBehaviour
        {
        }

        [Fact]
        public void SingletonHandlerRefusesASecondInstanceUntilTheFirstIsDestroyed()
        {
            var first = new GameObject("first").AddComponent<Registered>();
            var second = new GameObject("second").AddComponent<Registered>();
            Assert.True(SingletonHandler.SetSingleton(first, SingletonHandler.SingletonType.Singleton));
            Assert.False(SingletonHandler.SetSingleton(second, SingletonHandler.SingletonType.Singleton));
            Assert.Same(first, SingletonHandler.GetSingleton<Registered>());
            // Object.Destroy is deferred to the end of the frame, so one frame must run before the
            // singleton slot counts as free.
            Object.Destroy(first.gameObject);
            host.Frame();
            Assert.True(SingletonHandler.SetSingleton(second, SingletonHandler.SingletonType.Singleton));
            Assert.Same(second, SingletonHandler.GetSingleton<Registered>());
            SingletonHandler.RemoveSingleton<Registered>();
        }

        [Fact]
        public void TargetFollowKeepsTheOffsetButNotTheRotation()
        {
            Transform target = Registry.Point("target", Vector3.zero).transform;
            var follow = new GameObject("follower").AddComponent<TargetFollow>();
            follow.transformToFollow = target;
            // An offset of (0,1,0) from a target moved to (3,0,0) puts the follower at (3,1,0)
            // after one frame.
            follow.SetOffset(new Vector3(0f, 1f, 0f));
            target.position = new Vector3(3f, 0f, 0f);
            target.rotation = Quaternion.Euler(0f, 90f, 0f);
            host.Frame();
            Assert.Equal(new Vector3(3f, 1f, 0f), follow.transform.position);
            Assert.Equal(Quaternion.identity, follow.transform.rotation);
        }

        [Fact]
        public void TransformUtilsLookupsStopAtTheirDepthAndLayers()
        {
            Transform root = Registry.Point("root", Vector3.zero).transform;
            Transform a = Registry.Point("a", Vector3.zero, root).transform;
            Transform b = Registry.Point("b", Vector3.zero, a).transform;
            // The chain root → a → b → c puts c three levels below root, and Marker sits only on
            // root and c.
            Transform c = Registry.Point("c", Vector3.zero, b).transform;
            Marker top = root.gameObject.AddComponent<Marker>();
            Marker bottom = c.gameObject.AddComponent<Marker>();
            // Depth 2 stops at b, so c's Marker is not found, while depth 3 reaches it.
            Assert.Null(root.GetComponentInChildren<Marker>(2));
            Assert.Same(bottom, root.GetComponentInChildren<Marker>(3));
            Assert.Same(top, root.GetComponentInSelfOrChildren<Marker>(0));
            Assert.Null(c.GetComponentInParent<Marker>(2));
            Assert.Same(top, c.GetComponentInParent<Marker>(3));
            Assert.Equal(new[] { top, bottom }, root.GetComponentsInSelfAndChildren<Marker>());
            Assert.Equal(new[] { bottom }, root.GetComponentsInAllChildren<Marker>());
            // Although this is called on c, the result lists root's Marker before c's.
            Assert.Equal(new[] { top, bottom }, c.GetComponentsInSelfAndParents<Marker>(3));
        }

        [Fact]
        public void WaitForActionRepeatsOnceMoreThanAskedOnTheLoopThread()
        {
            var times = new System.Collections.Generic.List<float>();
            bool onLoop = true;
            int loopThread = Thread.CurrentThread.ManagedThreadId;
            // An interval of 0.1 with a count of 2 yields three calls, one more than the count.
            WaitForAction.RepeatActionAfterTime(0.1f, 2, () =>
            {
                times.Add(Time.time);
                onLoop &= Thread.CurrentThread.ManagedThreadId == loopThread;
            });
            var cancel = new CancellationTokenSource();
            bool cancelledRan = false;
            WaitForAction.ActionOverTime(0.05f, () => cancelledRan = true, cancel.Token);
            cancel.Cancel();
            Assert.True(host.RunUntil(() => times.Count == 3, 3f));
            host.Run(0.2f);
            Assert.Equal(3, times.Count);
            // The first call comes about 0.1 s in and the third two intervals later. The bounds of
            // 0.08 and 0.18 leave slack for frame timing.
            Assert.True(times[0] >= 0.08f && times[2] - times[0] >= 0.18f);
            Assert.True(onLoop);
            Assert.False(cancelledRan);
        }

        [Fact]
        public void GameEventCallerRaisesStartAndQuit()
        {
            // The class's host is disposed so that this test can start its own Host and count the
            // start event from the beginning.
            host.Dispose();
            int starts = 0, quits = 0;
            GameEventCaller.OnGameEvent onStart = () => starts++, onQuit = () => quits++;
            GameEventCaller.e_OnApplicationStart += onStart;
            GameEventCaller.e_OnApplicationQuit += onQuit;
            try
            {
                using (var started = new Host())
                {
                    started.Frame();
                    started.Frame();
                    // Two frames run but start is counted once, so the event does not repeat each
                    // frame.
                    Assert.Equal(1, starts);
                    Assert.Equal(0, quits);
                    Assert.False(started.Execute("quit"));
                }
                Assert.Equal(1, quits);
            }
            finally
            {
                GameEventCaller.e_OnApplicationStart -= onStart;
                GameEventCaller.e_OnApplicationQuit -= onQuit;
            }
        }

        [Fact]
        public void RendererExtensionsCountCornersOnScreen()
        {
            Camera cam = Camera.main;
            var rect = new GameObject("panel").AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(1f, 1f);
            rect.position = new Vector3(0f, 1f, 0f);
            Assert.True(rect.IsFullyVisibleFrom(cam));
            // The expression gives tan(30°)·10·16/9 ≈ 10.26. That is half the width seen at
            // distance 10 with a 60° vertical view at 16:9, so a panel centred here straddles the
            // screen edge.
            float edge = (float)Math.Tan(Math.PI / 6) * 10f * 16f / 9f;
            rect.position = new Vector3(edge, 1f, 0f);
            Assert.True(rect.IsVisibleFrom(cam));
            Assert.False(rect.IsFullyVisibleFrom(cam));
            rect.position = new Vector3(2f * edge, 1f, 0f);
            Assert.False(rect.IsVisibleFrom(cam));
        }

        [Fact]
        public void PopupManagerShowsTheTextOnItsCanvasThenDestroysIt()
        {
            TMPro.TMP_Text text = PopupManager.CreateTMPPopup("STOP", destroyAfterTime: 0.2f, textColor: Color.red);
            TMPro.TMP_Text second = PopupManager.CreateTMPPopup("GO", destroyAfterTime: 0.2f);
            Assert.Equal("STOP", text.text);
            Assert.Equal(Color.red, text.color);
            Assert.Equal(Color.white, second.color);
            Assert.NotNull(text.GetComponentInParent<Canvas>());
            Assert.Same(text.transform.parent, second.transform.parent);
            Assert.Equal(Vector2.zero, ((RectTransform)text.transform).anchoredPosition);
            host.Run(0.4f);
            // Unity's overloaded == reports a destroyed object as null, so this detects that the
            // popup is gone after its 0.2 s lifetime.
            Assert.True(text == null);
            Assert.NotNull(GameObject.Find("POPUP_RUNTIME_HELPER"));
            Assert.True(host.RunUntil(() => GameObject.Find("POPUP_RUNTIME_HELPER") == null, 2f));
        }

        [Serializable]
        public class SaveData
        {
            public int score;
            public string player;
            /// <summary>
            /// The field is private but marked [SerializeField], so the round trip also checks that
            /// private serialized fields are saved.
            /// </summary>
            [SerializeField] private float accuracy;

            public float Accuracy { get => accuracy; set => accuracy = value; }
        }

        [Fact]
        public void SaveLoadManagerRoundTripsAndDeletes()
        {
            const string key = "alrador.tests.saveload";
            SaveLoadManager.SaveData(key, new SaveData { score = 7, player = "ana", Accuracy = 0.5f });
            SaveData loaded = SaveLoadManager.LoadData<SaveData>(key);
            Assert.Equal(7, loaded.score);
            Assert.Equal("ana", loaded.player);
            Assert.Equal(0.5f, loaded.Accuracy);
            SaveLoadManager.DeleteData(key);
            // Loading gives null both after DeleteData and when the key holds an empty string.
            Assert.Null(SaveLoadManager.LoadData<SaveData>(key));
            PlayerPrefs.SetString(key, "");
            Assert.Null(SaveLoadManager.LoadData<SaveData>(key));
            PlayerPrefs.DeleteKey(key);
        }
    }
}
