// The start: plays one scene in the frame loop and runs typed commands against it.
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AlraDor;
using AlraDor.API;
using Michsky.MUIP;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace AlraDorHost
{
    public sealed class Host : IDisposable
    {
        private HiBridge bridge;
        private long frameId = 1;

        // Starts play mode on this thread with the scene of that build index.
        public Host(int scene = 0) : this(Registry.SceneNames, scene)
        {
        }

        // A scene outside the build list (Registry.NamedScenes) plays as the editor opens it, after the listed ones.
        public Host(string scene) : this(Registry.NamedScenes.ContainsKey(scene) ? Registry.SceneNames.Append(scene).ToList() : Registry.SceneNames, SceneIndex(scene))
        {
        }

        private Host(IList<string> scenes, int scene)
        {
            EngineHost.Begin(scenes, i => { if (i < Registry.SceneNames.Count) Registry.BuildScene(i); else Registry.NamedScenes[scenes[i]](); }, Registry.Prefabs);
            EngineHost.LoadSceneNow(scene);
        }

        public bool Quitting => EngineHost.QuitRequested;

        private static int SceneIndex(string scene)
        {
            if (int.TryParse(scene, out int index)) return index;
            index = Registry.SceneNames.IndexOf(scene);
            if (index < 0 && Registry.NamedScenes.ContainsKey(scene)) return Registry.SceneNames.Count;
            if (index < 0) throw new ArgumentException($"Unknown scene {scene}.");
            return index;
        }

        // One frame now, with the time since the previous frame.
        public void Frame() => EngineHost.Frame();

        // Frames paced to the real clock (Application.targetFrameRate, else 60) for that many seconds;
        // at least one frame. Stops early when the program quits.
        public void Run(float seconds)
        {
            EngineHost.Resume();
            var clock = Stopwatch.StartNew();
            double next = 0;
            do
            {
                next += 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                EngineHost.Frame();
            }
            while (clock.Elapsed.TotalSeconds < seconds && !EngineHost.QuitRequested);
        }

        // Frames until the condition holds or the timeout passes; whether it held.
        public bool RunUntil(Func<bool> condition, float timeoutSeconds)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds || EngineHost.QuitRequested) return false;
                Run(0f);
            }
            return true;
        }

        // Runs one typed command; false once the program is quitting.
        public bool Execute(string line)
        {
            string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return !Quitting;
            switch (w[0])
            {
                case "wait":
                    Run(Number(w, 1));
                    break;
                case "click":
                    InputHost.SetPointerPosition(new Vector2(Number(w, 1), Number(w, 2)));
                    Report(InputHost.TriggerAction("Shoot"), "Shoot");
                    Frame();
                    break;
                case "action":
                    Report(InputHost.TriggerAction(w[1]), w[1]);
                    Frame();
                    break;
                case "press":
                    Press(line.Trim().Substring(5).Trim());
                    Frame();
                    break;
                case "hit":
                    if (bridge == null)
                    {
                        bridge = new HiBridge();
                        bridge.OpenBridge();
                    }
                    bridge.SendData(frameId++, Number(w, 1), Number(w, 2), (int)(Time.realtimeSinceStartup * 1000));
                    Frame();
                    break;
                case "file":
                    SimpleFileBrowser.FileBrowser.NextAnswer = w.Length > 1 ? line.Trim().Substring(4).Trim() : null;
                    break;
                case "type":
                    SetWidget(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : "");
                    Frame();
                    break;
                case "hold":
                    object held = w.Length > 4 ? new Vector3(Number(w, 2), Number(w, 3), Number(w, 4)) : w.Length > 3 ? new Vector2(Number(w, 2), Number(w, 3)) : (object)(w.Length > 2 ? Number(w, 2) : 1f);
                    InputHost.SetActionValue(w[1], held.Equals(0f) ? null : held);
                    break;
                case "print":
                    Console.Write(Print());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine($"Unknown command: {line.Trim()} (wait, click, action, hold, press, hit, file, type, print, quit)");
                    break;
            }
            return !Quitting;
        }

        // The components on the screen's objects of that name.
        private static List<Component> OnScreen(string name) => Object.FindObjectsOfType<Component>().Where(c => c.name == name && Shown(c)).ToList();

        // A view hidden by its canvas group (alpha 0) is not on the screen.
        private static bool Shown(Component c) => !c.GetComponentsInParent<CanvasGroup>().Any(g => g.alpha == 0f);

        // Submits every button (uGUI or MUIP) on the screen's objects of that name, as a press does.
        private static void Press(string name)
        {
            var buttons = OnScreen(name).OfType<ISubmitHandler>().ToList();
            if (buttons.Count == 0) Console.WriteLine($"No active button named {name}.");
            foreach (ISubmitHandler button in buttons) EngineHost.Raise((Action)(() => button.OnSubmit(new BaseEventData(EventSystem.current))));
        }

        // Sets the screen's widgets of that name as a user does, raising their events: an input field's
        // text (then the edit ends), a slider's value, a selector's or dropdown's item index.
        private static void SetWidget(string name, string value)
        {
            var widgets = OnScreen(name).Where(c => c is TMP_InputField || c is Slider || c is HorizontalSelector || c is CustomDropdown).ToList();
            if (widgets.Count == 0) Console.WriteLine($"No active field, slider, selector or dropdown named {name}.");
            foreach (Component widget in widgets)
            {
                EngineHost.Raise((Action)(() =>
                {
                    switch (widget)
                    {
                        case TMP_InputField field:
                            field.text = value;
                            field.onEndEdit.Invoke(field.text);
                            break;
                        case Slider slider:
                            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                            break;
                        case HorizontalSelector selector:
                            selector.index = int.Parse(value);
                            selector.UpdateUI();
                            selector.onValueChanged.Invoke(selector.index);
                            break;
                        case CustomDropdown dropdown:
                            dropdown.ChangeDropdownInfo(int.Parse(value));
                            dropdown.onValueChanged.Invoke(dropdown.selectedItemIndex);
                            break;
                    }
                }));
            }
        }

        private static void Report(bool found, string action)
        {
            if (!found) Console.WriteLine($"No enabled input action named {action}.");
        }

        private static float Number(string[] words, int i) => float.Parse(words[i], CultureInfo.InvariantCulture);

        // Commands one a line until quit or the end of the input.
        public void RunCommands(TextReader input)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                if (!Execute(line)) return;
            }
        }

        // The active views with their texts and buttons, and the targets (colliders) the main camera sees.
        public string Print()
        {
            var sb = new StringBuilder();
            Scene scene = SceneManager.GetActiveScene();
            sb.AppendLine($"scene {scene.buildIndex} {scene.name} time {Time.time:F2}");
            foreach (GameObject root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
            {
                var items = root.GetComponentsInChildren<Component>().Select(Describe).Where(s => s != null).ToList();
                if (items.Count == 0) continue;
                sb.AppendLine($"view {root.name}");
                foreach (string item in items) sb.AppendLine("  " + item);
            }
            Camera cam = Camera.main;
            if (cam != null)
            {
                foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
                {
                    Vector3 p = cam.WorldToScreenPoint(c.transform.position);
                    if (p.z > 0 && p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height)
                    {
                        sb.AppendLine($"target {c.name} {p.x:F0} {p.y:F0}");
                    }
                }
            }
            return sb.ToString();
        }

        private static string Describe(Component c)
        {
            if (c is Behaviour b && !b.enabled || !Shown(c)) return null;
            if (c is TMP_Text text) return $"text {c.name}: \"{text.text}\"";
            return c is ISubmitHandler ? $"button {c.name}" : null;
        }

        // Leaves play mode: OnApplicationQuit, quitting, every object destroyed.
        public void Dispose()
        {
            EngineHost.End();
            bridge?.CloseBridge();
            bridge = null;
        }

        public static int Main(string[] args)
        {
            string url = Backend.BackendServer.Address;
            APIConfig.ChangeURL(url);
            try
            {
                Backend.BackendServer.Start(url);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Backend stand-in not started: " + e.Message);
            }
            using (var host = new Host(args.Length > 0 ? args[0] : "0"))
            {
                if (args.Length > 1)
                {
                    using (var file = new StreamReader(args[1])) host.RunCommands(file);
                }
                else
                {
                    host.RunCommands(Console.In);
                }
            }
            return 0;
        }
    }
}
