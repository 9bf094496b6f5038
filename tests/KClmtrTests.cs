using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using KClmtrBase;
using KClmtrBase.KClmtrNative;
using KClmtrBase.KClmtrWrapper;
using Xunit;
using YokozunaProbe;

namespace Tests
{
    public class KClmtrTests : IDisposable
    {
        readonly KClmtrWrap k10 = new KClmtrWrap();

        public KClmtrTests()
        {
            // Only this port answers, so connect(5) succeeds, while connect(4) and KleinK10 on
            // COM4 fail.
            Environment.SetEnvironmentVariable("STANDIN_K10_PORT", "5");
            Environment.SetEnvironmentVariable("STANDIN_FLICKER", null);
            Light.Set(Light.D65);
        }

        public void Dispose()
        {
            k10.Dispose();
        }

        [Fact]
        public void ConnectsAndAveragesAMeasurement()
        {
            Assert.True(k10.connect(5));
            Assert.True(k10.isPortOpen);
            Assert.Equal(5, k10.port);
            // Averaging by 4 over a steady light puts BigY, MinY and MaxY all at 100. D65's
            // correlated colour temperature is about 6504 K, inside the 6450 to 6550 window.
            using (wMeasurement m = k10.getNextMeasurement(4))
            {
                Assert.Equal(0u, m.errorcode);
                Assert.Equal(4, m.Averagingby);
                Assert.Equal(0.3127, m.CIE1931_x, 4);
                Assert.Equal(0.3290, m.CIE1931_y, 4);
                Assert.Equal(100, m.BigY, 6);
                Assert.Equal(100, m.MinY, 6);
                Assert.Equal(100, m.MaxY, 6);
                Assert.InRange(m.ColorTemputure_K, 6450, 6550);
            }
            k10.closePort();
            Assert.False(k10.isPortOpen);
            // A closed port still yields a measurement object, which must be disposed, but it
            // carries a nonzero error code instead of throwing.
            using (wMeasurement m = k10.getNextMeasurement(1))
            {
                Assert.NotEqual(0u, m.errorcode);
            }
        }

        [Fact]
        public void NoMeterOnAnotherPort()
        {
            Assert.False(k10.connect(4));
            Assert.False(k10.isPortOpen);
            Assert.NotEqual(0, k10.startFlicker());
            Assert.NotEqual(0, k10.deleteCalFile(3));
        }

        [Fact]
        public void ReadsBackSettingsAndDeletesCalFiles()
        {
            k10.connect(5);
            // Every setter is read back through its getter, so each value must survive the round
            // trip through the native settings.
            k10.Range = 3; k10.ZeroNoise = true; k10.CalFileID = 7; k10.AimingLights = true;
            k10.MeasureSpeedMode = SpeedMode.Fast; k10.MaxAverageCount = 16;
            k10.FFT_samples = 512; k10.FFT_numberOfPeaks = 2; k10.FFT_Cosine = true; k10.FFT_Smoothing = true;
            k10.FFT_DBJEITA_Discount = true; k10.FFT_PercentJEITA_Discount = true;
            k10.FFT_PercentMode = PercentMode.ZeroToPeak; k10.FFT_DBMode = DecibelMode.VESA;
            Assert.Equal((3, true, 7, SpeedMode.Fast, 16), (k10.Range, k10.ZeroNoise, k10.CalFileID, k10.MeasureSpeedMode, k10.MaxAverageCount));
            Assert.Equal((512, 2, true, true, true, true, PercentMode.ZeroToPeak, DecibelMode.VESA),
                (k10.FFT_samples, k10.FFT_numberOfPeaks, k10.FFT_Cosine, k10.FFT_Smoothing, k10.FFT_DBJEITA_Discount, k10.FFT_PercentJEITA_Discount, k10.FFT_PercentMode, k10.FFT_DBMode));
            // A count of -1 is expected to fall back to MaxAverageCount, giving Averagingby 16.
            using (wMeasurement m = k10.getNextMeasurement(-1))
            {
                Assert.Equal(16, m.Averagingby);
            }
            // Deleting calibration file 3 succeeds once, and a second delete of the same ID is
            // expected to fail.
            Assert.Equal(0, k10.deleteCalFile(3));
            Assert.NotEqual(0, k10.deleteCalFile(3));
        }

        [Fact]
        public void StreamsMeasurementsUntilStopped()
        {
            k10.connect(5);
            var seen = new List<double>();
            // The handler runs on a thread other than the test's, so the list is locked while
            // adding.
            k10.measureEvent += (sender, e) => { lock (seen) seen.Add(e.Measurement.BigY); };
            k10.startMeasuring();
            Assert.True(k10.isMeasure);
            // 500 ms of streaming must deliver at least two measurements, each at D65's Y of 100.
            Thread.Sleep(500);
            k10.stopMeasuring();
            Assert.False(k10.isMeasure);
            int count = seen.Count;
            Assert.True(count >= 2);
            Assert.All(seen, y => Assert.Equal(100, y, 6));
            // A further 300 ms with no new entries shows that no event arrives after stopMeasuring
            // returns.
            Thread.Sleep(300);
            Assert.Equal(count, seen.Count);
        }

        /// <summary>
        /// The private field matrix holds the native MatrixDouble pointer, boxed by reflection, and
        /// Pointer.Unbox turns it back into a pointer. The rows times columns values are copied in
        /// storage order, so an empty matrix gives an empty array. The field name must match
        /// wMatrixDouble.
        /// </summary>
        static unsafe double[] Values(wMatrixDouble matrix)
        {
            var p = (MatrixDouble*)Pointer.Unbox(typeof(wMatrixDouble).GetField("matrix", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(matrix));
            var values = new double[p->rows * p->columns];
            for (int i = 0; i < values.Length; i++) values[i] = p->data[i];
            return values;
        }

        /// <summary>
        /// Keeps only the first flicker event, since more arrive until stopFlicker. Each call adds
        /// a handler that is never removed. Earlier handlers find their own done already set and
        /// ignore later events, so a second call still returns a new result.
        /// </summary>
        wFlicker OneFlicker()
        {
            wFlicker result = null;
            var done = new ManualResetEventSlim();
            k10.flickerEvent += (sender, e) => { if (!done.IsSet) { result = e.Flicker; done.Set(); } };
            Assert.Equal(0, k10.startFlicker());
            Assert.True(done.Wait(5000));
            Assert.True(k10.isFlickering);
            k10.stopFlicker();
            Assert.False(k10.isFlickering);
            return result;
        }

        [Fact]
        public void FlickerFindsThePeaksOfTheLight()
        {
            k10.connect(5);
            k10.FFT_numberOfPeaks = 1;
            Assert.Equal(0u, OneFlicker().PeakFrequencyPercent.Row);

            // With FFT_numberOfPeaks = 1, PeakFrequencyPercent is expected to hold one row of two
            // values, 30 and 10. The dB table's second value is 20·log10(10/100) = -20.
            Environment.SetEnvironmentVariable("STANDIN_FLICKER", "30,10");
            wFlicker flicker = OneFlicker();
            Assert.Equal(100, flicker.BigY, 6);
            Assert.Equal(0u, flicker.ErrorCode);
            Assert.Equal(256u, flicker.Counts.Row);
            double[] peak = Values(flicker.PeakFrequencyPercent);
            Assert.Equal(2, peak.Length);
            Assert.Equal(30, peak[0], 6);
            Assert.Equal(10, peak[1], 3);
            Assert.Equal(20 * Math.Log10(0.1), Values(flicker.PeakFrequencyDB)[1], 3);
            flicker.Dispose();
        }

        [Fact]
        public void CountsStreamFollowsTheLight()
        {
            k10.connect(5);
            wCounts counts = null;
            var done = new ManualResetEventSlim();
            k10.CountsEvent += (sender, e) => { if (!done.IsSet) { counts = e.Counts; done.Set(); } };
            k10.startMeasureCounts();
            Assert.True(k10.isMeasureCounts);
            Assert.True(done.Wait(5000));
            k10.stopMeasureCounts();
            Assert.False(k10.isMeasureCounts);
            // D65 at 100 cd/m2 is expected to put all three channels in Range4 with error code 0.
            Assert.Equal((MeasurementRange.Range4, MeasurementRange.Range4, MeasurementRange.Range4, 0u), (counts.RedRange, counts.GreenRange, counts.BlueRange, counts.ErrorCode));
            counts.Dispose();
        }

        [Fact]
        public void ConversionsAgreeWithWhatTheyFill()
        {
            // For D65 white, x = 95.05/303.93 = 0.3127, RGB red and blue are 1, L* is 100 and
            // saturation is 0. Converting back from u′v′ with Y = 100 must return X = 95.05.
            using (wMeasurement m = wMeasurement.fromXYZ(95.05, 100, 108.88))
            {
                Assert.Equal(0.3127, m.CIE1931_x, 4);
                Assert.Equal(1, m.RGB_Red, 3);
                Assert.Equal(1, m.RGB_Blue, 3);
                Assert.Equal(100, m.Lab_L, 3);
                Assert.Equal(0, m.saturation, 2);
                using (wMeasurement back = wMeasurement.fromuvprimeY(m.CIE1974_u, m.CIE1974_v, 100))
                    Assert.Equal(95.05, back.BigX, 3);
            }
            // Precision 0 makes xUnit round both sides to whole kelvin, so the temperature must
            // come back within half a kelvin.
            using (wMeasurement m = wMeasurement.fromTempduvY(6500, 0, 100))
            {
                Assert.Equal(6500, m.ColorTemputure_K, 0);
                Assert.Equal(0, m.ColorTemputure_duv, 4);
            }
            // A point 0.01 off the Planckian locus at 3000 K must keep both its temperature and
            // its duv.
            using (wMeasurement m = wMeasurement.fromTempduvY(3000, 0.01, 50))
            {
                Assert.Equal(3000, m.ColorTemputure_K, 0);
                Assert.Equal(0.01, m.ColorTemputure_duv, 4);
            }
            using (wMeasurement m = wMeasurement.fromnmduvY(550, 0.1, 50))
            {
                Assert.Equal(550, m.Wavelength_nm, 3);
                Assert.Equal(0.1, m.Wavelength_duv, 6);
                Assert.Equal(50, m.BigY, 6);
            }
            // Without a gamut argument, pure red lands at x = 0.64, the Rec. 709 red primary. Its
            // hue is 0 and its dominant wavelength lies between 600 and 620 nm.
            using (wMeasurement red = wMeasurement.fromRGB(1, 0, 0))
            {
                Assert.Equal(0.64, red.CIE1931_x, 4);
                Assert.Equal(0, red.hue, 3);
                Assert.InRange(red.Wavelength_nm, 600, 620);
            }
            // Magenta has no dominant wavelength on the spectrum locus, and the wrapper is
            // expected to report a negative value for it.
            using (wMeasurement purple = wMeasurement.fromRGB(1, 0, 1))
                Assert.True(purple.Wavelength_nm < 0);
            // With a custom gamut whose green primary is at (0.265, 0.69), pure green takes that
            // primary's x.
            using (wGamutSpec wide = new wGamutSpec(0.68, 0.32, 0.265, 0.69, 0.15, 0.06, 0.3127, 0.3290, 100))
            using (wMeasurement green = wMeasurement.fromRGB(0, 1, 0, wide))
                Assert.Equal(0.265, green.CIE1931_x, 4);
            // op_Assign is expected to return a measurement carrying the source's BigY of 100.
            using (wMeasurement target = new wMeasurement())
            using (wMeasurement source = wMeasurement.fromxyY(0.3127, 0.3290, 100))
                Assert.Equal(100, target.op_Assign(source).BigY, 6);
            // 1 foot-lambert is 3.4262591 cd/m2, so 10 fL is 34.262591 nits, and the reverse
            // conversion undoes it.
            Assert.Equal(34.262591, wMeasurement.toNits(10), 6);
            Assert.Equal(10, wMeasurement.toFootLamberts(34.262591), 6);
        }

        [Fact]
        public unsafe void GamutSpecKnowsItsCode()
        {
            // This is REC709 with white Y = 200. Green's share of luminance is about 0.7152, so
            // its Y is near 143, inside 140 to 146, and green y is exactly 0.60.
            using (wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709, 200))
            {
                Assert.Equal(GamutCode.REC709, spec.getCodeSpec());
                double x, y, bigY;
                spec.getWhite(&x, &y, &bigY);
                Assert.Equal((0.3127, 0.3290, 200.0), (x, y, bigY));
                spec.getGreen(&x, &y, &bigY);
                Assert.Equal(0.60, y);
                Assert.InRange(bigY, 140, 146);
                // Changing the red primary is expected to turn the code to Custom.
                spec.setRed(0.68, 0.32);
                Assert.Equal(GamutCode.Custom, spec.getCodeSpec());
            }
        }

        [Fact]
        public unsafe void WrappersCopyAndReleaseTheirNativeObjects()
        {
            // initializeV resizes an existing matrix, here from 2×3 to 4×5.
            using (var d = new wMatrixDouble(2, 3)) { Assert.Equal((2u, 3u), (d.Row, d.Column)); d.initializeV(4, 5); Assert.Equal((4u, 5u), (d.Row, d.Column)); }
            using (var f = new wMatrixFloat(1, 2)) Assert.Equal((1u, 2u), (f.Row, f.Column));
            using (var i = new wMatrixInt()) Assert.Equal(0u, i.Row);
            // Each of these wrappers must tolerate a second Dispose without throwing.
            foreach (IDisposable twice in new IDisposable[] { new wMatrixDouble(1, 1), new wBlackMatrix(), new wFlicker(), new wWRGB() })
            {
                twice.Dispose();
                twice.Dispose();
            }
            // A default corrected coefficient already carries a three-row colour matrix.
            using (var coefficient = new wCorrectedCoefficient()) Assert.Equal(3u, coefficient.ColorMatrix.Row);
            using (var settings = new wFlickerSetting()) { }
            using (var black = new wBlackMatrix()) { }
            using (var counts = new wCounts()) Assert.Equal(0u, counts.ErrorCode);
            // Only Red is set. The wrapper is built from this struct, and getNative fills a local
            // copy from it.
            WRGB source = new WRGB { Red = new Measurement_xyY { x = 0.64, y = 0.33, BigY = 21 } };
            using (var wrgb = new wWRGB(&source))
            {
                WRGB copy;
                wrgb.getNative(&copy);
                Assert.Equal(21, copy.Red.BigY);
            }
            FlickerSetting.RangeCorrecionArray entry = new FlickerSetting.RangeCorrecionArray { rangeOfHz = new FlickerSetting.Range { start = 40, end = 60 } };
            // rangeOfHz hands back its own disposable wrapper. Disposing it inside the using
            // disposes it twice, which must not throw.
            using (var correction = new wFlickerSetting.wRangeCorrecionArray(&entry))
            using (var range = correction.rangeOfHz)
            {
                Assert.Equal(40, range.start);
                range.Dispose();
            }
        }

        [Fact]
        public void KleinK10ReadsTheLightOnItsPort()
        {
            // The fixture's wrapper is released before KleinK10 opens the meter. Dispose then runs
            // again after the test, so a second Dispose must be harmless.
            k10.Dispose();
            // COM5 matches STANDIN_K10_PORT, so this probe connects; the COM4 probe at the end
            // does not.
            var probe = new KleinK10("COM5", 3);
            Assert.True(probe.isConnected());
            var xyY = new CIExyY();
            Assert.Equal(0, probe.read(ref xyY));
            Assert.Equal((3127, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
            probe.Close();
            // After Close, read is expected to return 2 and the probe to report itself
            // disconnected.
            Assert.Equal(2, probe.read(ref xyY));
            Assert.False(probe.isConnected());
            Assert.False(new KleinK10("COM4", 3).isConnected());
        }
    }
}
