/*
 * Tests a timed single-target drill: once a round shortened by the time slider runs out, the
 * countdown shows 0:00, a STOP popup appears, and the points stay at the sum of the two hits.
 */
using System.Linq;
using System.Text.RegularExpressions;
using AlraDor.Normetix;
using AlraDorHost;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class DrillSpsTests
    {
        [Fact]
        public void PointsCountUntilTheTimeRunsOutThenStop()
        {
            using (var host = Drill.Start(9))
            {
                var manager = Object.FindObjectOfType<SpsManager>();
                // After the Exit action, the settings view can be shown and closed before
                // resuming.
                host.Execute("action Exit");
                host.Execute("press showSettingsBTN");
                Assert.True(Drill.Shown<SettingsUIManager>());
                host.Execute("press exitBTN");
                host.Execute("press resumeBTN");
                host.Execute("type timeSlider 1");
                host.Execute("press startGameBtn");
                Assert.True(host.RunUntil(() => manager.IsActive, 2f));
                Vector3 centre = manager.targets[0].transform.position;
                // A centre hit and one 0.2 to its right together give 15 points.
                Drill.Click(host, centre);
                Drill.Click(host, centre + new Vector3(0.2f, 0f, 0f));
                // While the round runs, the timer shows zero minutes and two digits of seconds.
                Assert.Matches(new Regex(@"^0:\d\d$"), Drill.Text("countdownTimer"));
                Assert.True(host.RunUntil(() => !manager.IsActive, 2f));

                Assert.Equal("0:00", Drill.Text("countdownTimer"));
                Assert.Equal("STOP", Drill.Text("Popup(Clone)"));
                Assert.Equal(15, ((SpsAnalysisManager)Registry.GetField(manager, "analysisManager")).data.points);
                Assert.True(host.RunUntil(Drill.Shown<SpsEndMenuManager>, 2f));
                Assert.Equal("Points: 15", Drill.Text("pointText"));

                host.Execute("press analysisBtn");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzedHitText"));
                host.Execute("press averageHitBtn");
                var average = (GameObject)Registry.GetField(Registry.GetField(manager, "analysisManager"), "averageHitObject");
                // The average hit object is parented to the target.
                Assert.Equal(manager.targets[0].transform, average.transform.parent);
            }
        }
    }
}
