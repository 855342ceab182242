using System.Linq;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using AlraDorHost;
using Michsky.MUIP;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class ShootingRangeTests
    {
        private static TargetShootRange Target => Object.FindObjectsOfType<TargetShootRange>().Single();

        private static bool Active => (bool)Drill.Field(Object.FindObjectOfType<ShootingRangeManager>(), "rangeIsActive");

        private static Vector3 At(string part) => Target.GetComponentsInChildren<Transform>().First(t => t.name == part).position;

        private static void StartRange(Host host)
        {
            host.Execute("press startButton");
            Assert.Equal("Stop", Drill.Text("startButtonLabel"));
            Assert.True(host.RunUntil(() => ShootingHandler.canShoot, 2f));
        }

        [Fact]
        public void SessionAtPresetDistanceEndsAtShotLimitWithAnalysisAndStatistics()
        {
            int played, shots;
            using (var host = Drill.Start(3))
            {
                played = Drill.Stat("SHR_TimesPlayed");
                shots = Drill.Stat("SHR_TotalShots");
                host.Execute("press distanceButton");
                Assert.Equal("Distance: 1", Drill.Text("distanceButtonLabel"));
                for (int i = 0; i < 3; i++) host.Execute("press shootButton");
                Assert.Equal("5", Drill.Widget<TMPro.TMP_InputField>("shootInputFld").text);
                StartRange(host);
                Assert.Equal(-8f + Registry.RangeDistances[1], Target.transform.position.z, 2);

                Drill.Click(host, At("Centre"));
                Drill.Click(host, At("Sheet") + new Vector3(0.2f, 0.3f, 0f));
                Drill.Click(host, At("Sheet") + new Vector3(2f, 0f, 0f));
                Drill.Click(host, At("Centre"));
                Assert.True(Active);
                Drill.Click(host, At("Centre"));
                Assert.False(Active);
                Assert.False(ShootingHandler.canShoot);
                Assert.Equal("Start", Drill.Text("startButtonLabel"));
                Assert.Equal("5", Drill.Text("totalShootsText"));
                Assert.Equal("4", Drill.Text("numberOfHitsText"));
                Assert.Equal("80.00%", Drill.Text("hitPercentageText"));
                Assert.Equal("35", Drill.Text("totalScoreText"));
                Assert.True(host.RunUntil(() => Target.transform.position.z == -8f, 3f));

                host.Execute("press analysisButton");
                Assert.True(Drill.Shown<ShrAnalysisUIManager>());
                string figures = Drill.Text("generalDataText");
                Assert.Contains("Total shots: 5", figures);
                Assert.Contains("Total misses: 1", figures);
                Assert.Contains("Total points: 35", figures);
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzableHitText"));
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectPrevBtn");
                Assert.Equal("Analyzed shot: 1", Drill.Text("analyzableHitText"));
                host.Execute("press inspectNextBtn");
                host.Execute("press inspectNextBtn");
                Assert.Equal("Analyzed shot: 4", Drill.Text("analyzableHitText"));
                host.Execute("press exit");
                Assert.False(Drill.Shown<ShrAnalysisUIManager>());
            }
            Assert.Equal(played + 1, Drill.Stat("SHR_TimesPlayed"));
            Assert.Equal(shots + 5, Drill.Stat("SHR_TotalShots"));
        }
    }
}
