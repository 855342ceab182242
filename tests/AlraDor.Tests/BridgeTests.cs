/*
 * Writes values through BridgeHandler.HsrBridge and reads them back through BridgeHandler's
 * getters or the bridge itself, checking that each field survives the shared memory round trip.
 * Every test calls Init first instead of relying on an earlier test to have done it.
 */
using AlraDor;
using Xunit;

namespace AlraDor.Tests
{
    // Tests that write into the shared bridge memory join this collection, so they never run at once.
    [Collection("Bridge")]
    public class BridgeTests
    {
        [Fact]
        public void HitFrameIsReadBack()
        {
            BridgeHandler.Init();
            BridgeHandler.HsrBridge.SendData(42, 640.5, 360.25);
            HitPoint hit = BridgeHandler.GetBridgeHitPoint();
            Assert.Equal(42, hit.FrameId);
            // The doubles sent come back as floats; 640.5 and 360.25 are exact in float, so strict
            // equality holds.
            Assert.Equal(640.5f, hit.X);
            Assert.Equal(360.25f, hit.Y);
        }

        [Fact]
        public void DetectionAreaAndSizeFactorAreReadBack()
        {
            BridgeHandler.Init();
            BridgeHandler.HsrBridge.SendDetectionArea(1920, 1080, 10, 20, 1930, 1100);
            BridgeHandler.HsrBridge.UpdateBridgeDetectionArea();
            LTSDetectionArea area = BridgeHandler.DetectionArea;
            Assert.Equal(1920, area.Width);
            Assert.Equal(1080, area.Height);
            Assert.Equal(10, area.StartWidth);
            Assert.Equal(20, area.StartHeight);
            Assert.Equal(1930, area.TotalWidth);
            Assert.Equal(1100, area.TotalHeight);

            HiBridge.GetSizeKoef(960, 540, out float xKoef, out float yKoef);
            Assert.Equal(2f, xKoef);
            // The expected 2 on each axis equals the area's 1920x1080 over the 960x540 passed in.
            Assert.Equal(2f, yKoef);
        }

        [Fact]
        public void ModuleStartInfoIsWritten()
        {
            BridgeHandler.Init();
            BridgeHandler.SetModuleStartInfo(3);
            Assert.Equal(3, BridgeHandler.HsrBridge.GetModuleStartInfo());

            // A bridge opened by another name has a block of its own.
            var own = new HiBridge();
            own.OpenBridge("AlraDor.Tests.Bridge");
            own.SendModuleStartInfo(7);
            var same = new HiBridge();
            same.OpenBridge("AlraDor.Tests.Bridge");
            // A second bridge opened by the same name sees the 7, while the handler's bridge keeps
            // its 3.
            Assert.Equal(7, same.GetModuleStartInfo());
            Assert.Equal(3, BridgeHandler.HsrBridge.GetModuleStartInfo());
            own.CloseBridge();
            same.CloseBridge();
        }
    }
}
