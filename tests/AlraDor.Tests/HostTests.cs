using System.IO;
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
                Registry.UIObject<UnityEngine.UI.Button>("OK", new Vector2(100f, 40f)).onClick.AddListener(() => pressed++);
                var output = new StringWriter();
                TextWriter console = System.Console.Out;
                System.Console.SetOut(output);
                try
                {
                    host.RunCommands(new StringReader("wait 0.2\nprint\npress OK\nquit\nwait 5\n"));
                }
                finally
                {
                    System.Console.SetOut(console);
                }
                Assert.InRange(Time.time, 0.2f, 1f);
                Assert.Contains("scene 0 Loader", output.ToString());
                Assert.Contains("target box 960 540", output.ToString());
                Assert.Contains("view OK\n  button OK", output.ToString().Replace("\r", ""));
                Assert.Equal(1, pressed);
                Assert.True(host.Quitting);
            }
        }
    }
}
