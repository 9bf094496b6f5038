using System;
using System.IO;
using Xunit;
using YokozunaProbe;

namespace Tests
{
    public class CIExyYTests
    {
        [Fact]
        public void ConvertsXYZToxyYAndZeroSumToZero()
        {
            // X + Y + Z = 300, so x = 95/300 = 0.31667 and y = 100/300 = 0.33333, stored in
            // ten-thousandths as 3167 and 3333.
            CIExyY xyY = new CIExyY().convertXYZToxyY(95, 100, 105);
            Assert.Equal(3167, xyY.x4);
            Assert.Equal(3333, xyY.y4);
            Assert.Equal(100f, xyY.Y);

            // A zero sum gives all zeros instead of a division by zero, and the result still
            // counts as valid.
            CIExyY dark = new CIExyY().convertXYZToxyY(0, 0, 0);
            Assert.Equal(0, dark.x4);
            Assert.Equal(0, dark.y4);
            Assert.Equal(0f, dark.Y);
            Assert.True(dark.IsValid());
        }

        [Fact]
        public void RoundsThreeDigitsAndWriteY()
        {
            // x3 rounds x4 to thousandths half up, so 3135 gives 314 and 3134 gives 313. writeY
            // rounds Y to one decimal, so 12.34 gives 12.3 and 12.36 gives 12.4.
            CIExyY xyY = new CIExyY { x4 = 3135, y4 = 3134, Y = 12.34f };
            Assert.Equal(314, xyY.x3);
            Assert.Equal(313, xyY.y3);
            Assert.Equal(12.3f, xyY.writeY);
            xyY.Y = 12.36f;
            Assert.Equal(12.4f, xyY.writeY);
            // Setting x3 writes ten times the value into x4, so 313 gives 3130.
            xyY.x3 = 313;
            Assert.Equal(3130, xyY.x4);
        }

        [Fact]
        public void ErrorValueIsNotValid()
        {
            Assert.False(new CIExyY(true).IsValid());
            Assert.True(new CIExyY().IsValid());
            // An x4 above 10000 means an x over 1, which is not valid. The error constructor also
            // gives an invalid value.
            Assert.False(new CIExyY { x4 = 10001 }.IsValid());
        }
    }

    public class DetectStatusTests
    {
        [Fact]
        public void DetectsAndLatchesTheBlinkPattern()
        {
            var status = new DetectStatus();
            // Each sample is passed with the black flag the detector currently reports, and blink
            // is called after each one. Three such samples do not yet detect.
            foreach (float y in new[] { 0f, 100f, 0f })
            {
                status.set(y, status.black);
                status.blink();
                Assert.False(status.detected);
            }
            status.set(100f, status.black);
            // The fourth matching sample completes the pattern. The result stays latched through a
            // mismatched sample until init clears it.
            Assert.True(status.detected);
            status.set(100f, true);
            Assert.True(status.detected);
            status.init();
            Assert.False(status.detected);
        }

        [Fact]
        public void BrokenPatternIsNotDetected()
        {
            var status = new DetectStatus();
            // A light sample where black was expected breaks the pattern.
            status.set(0f, true);
            status.set(100f, false);
            status.set(100f, true);
            status.set(100f, false);
            Assert.False(status.detected);
            // Valid samples in the opposite phase (light, dark, light, dark) do not match either.
            status.init();
            status.set(100f, false);
            status.set(0f, true);
            status.set(100f, false);
            status.set(0f, true);
            Assert.False(status.detected);
        }
    }

    public class DummyProbeTests
    {
        [Fact]
        public void ReadsItsFixedValueAndMessages()
        {
            var probe = new DummyProbe(3);
            var xyY = new CIExyY();
            Assert.Equal(0, probe.read(ref xyY));
            Assert.Equal(3130, xyY.x4);
            Assert.Equal(3290, xyY.y4);
            Assert.Equal(100f, xyY.Y);
            Assert.Equal("Wait for the calibration.", probe.getMessageString("CALIBRATE"));
            Assert.Equal("Check that the probe is running.", probe.getMessageString("PROBE_TYPE"));
        }
    }
}
