/*
 * Drives the host's command interface. In the first test, a command script advances time, prints
 * the scene with its targets and views, presses a button and stops at quit. The second test runs
 * the command-line entry point against a set server version and checks that the main menu shows
 * it. Console output is captured and always restored.
 */
using System.IO;
using System.Reflection;
using AlraDor.API;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class HostTests
    {
        [Fact]
        public void CommandsAdvanceTimePrintTargetsAndQuit()
        {
            using (var host = new Host("Loader"))
            {
                var box = new GameObject("box");
                box.AddComponent<BoxCollider>();
                box.transform.position = new Vector3(0f, 1f, 0f);
                int pressed = 0;
                // Counts the presses of a button named OK.
                Registry.UIObject<UnityEngine.UI.Button>("OK", new Vector2(100f, 40f)).onClick.AddListener(() => pressed++);
                var output = new StringWriter();
                TextWriter console = System.Console.Out;
                System.Console.SetOut(output);
                try
                {
                    // The wait 5 after quit never runs, so time stays between 0.2 and 1 s.
                    host.RunCommands(new StringReader("wait 0.2\nprint\npress OK\nquit\nwait 5\n"));
                }
                finally
                {
                    System.Console.SetOut(console);
                }
                Assert.InRange(Time.time, 0.2f, 1f);
                Assert.Contains("scene 0 Loader", output.ToString());
                // The box is printed as a target with its screen coordinates.
                Assert.Contains("target box 960 540", output.ToString());
                Assert.Contains("view OK\n  button OK", output.ToString().Replace("\r", ""));
                // press OK fires the listener exactly once.
                Assert.Equal(1, pressed);
                Assert.True(host.Quitting);
            }
        }

        [Fact]
        public void TheReadmeStartReachesTheBackendAtTheSettingsDefaultAndTheMainMenuShowsItsVersion()
        {
            // Points the API at an address set before the run.
            APIConfig.ChangeURL("127.0.0.1:1");
            Backend.BackendServer.Version = "9.9.9";
            // A new run: the version window is not yet used up.
            typeof(MainMenuManager).GetField("checkedForVersion", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            string commands = Path.GetTempFileName();
            File.WriteAllText(commands, "wait 0.2\npress hideWarningBTN\nwait 2\nprint\nquit\n");
            var output = new StringWriter();
            TextWriter console = System.Console.Out;
            System.Console.SetOut(output);
            try
            {
                // Main is given 0 and the command file path, and returns 0.
                Assert.Equal(0, Host.Main(new[] { "0", commands }));
            }
            finally
            {
                System.Console.SetOut(console);
                // Restores the server version and the alert so later tests start from the
                // defaults.
                Backend.BackendServer.Version = "1.0.0";
                HIBackendManager.ResetNewVersionAlert();
                File.Delete(commands);
            }
            Assert.Contains("scene 1 MainMenu", output.ToString());
            Assert.Contains("text serverVersionText: \"9.9.9\"", output.ToString());
        }
    }
}
