using System;
using System.IO;
using System.Reflection;
using Xunit;
using YokozunaProbe;

namespace Tests
{
    /// <summary>Each driver test starts in the light D65 at 100 cd/m2.</summary>
    public abstract class DriverTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one and undoes any
        /// Light.Set an earlier test left behind, including Light.Set(null).
        /// </summary>
        protected DriverTests()
        {
            Light.Set(Light.D65);
        }

        /// <summary>
        /// A code other than expected fails the test at the assert; the reading is returned either
        /// way, but tests only look at it when they expect 0.
        /// </summary>
        protected static CIExyY Read(IProbe probe, int expected = 0)
        {
            var xyY = new CIExyY();
            Assert.Equal(expected, probe.read(ref xyY));
            return xyY;
        }
    }

    /// <summary>Drivers over the native SDK stand-ins and the CA-SDK2 and CA-200 stand-ins.</summary>
    public class SdkDriverTests : DriverTests
    {
        [Fact]
        public void EyeOneReadsOnlyAfterCalibrationWithOffsets()
        {
            var probe = new EyeOne(3);
            Assert.True(probe.isConnected());
            Assert.True(probe.init());
            // Before calibrate the driver is expected to answer 2, even though init has succeeded.
            Read(probe, 2);
            Assert.True(probe.calibrate());
            probe.setOffset(1, 2, 3);
            // This is D65 scaled to Y = 10, and setOffset(1, 2, 3) moves the expected reading from
            // (3127, 3290, 10) to (3137, 3310, 13). The x and y offsets therefore count in
            // thousandths and the Y offset in cd/m2.
            Light.Set("9.505,10,10.888");
            CIExyY xyY = Read(probe);
            Assert.Equal((3137, 3310, 13f), (xyY.x4, xyY.y4, xyY.Y));
            Assert.False(probe.isButtonPushed());
            Assert.StartsWith("Z001ZLI000H000J000", probe.getMessageString("CALIBRATE"));
            Assert.Equal("INITERROR", probe.getMessageString("FAILED_PROBE_INITIAL"));
            Assert.Contains("Z030G210MYMCD", probe.getMessageString("CALIBRATERROR"));
        }

        [Theory]
        [InlineData("JETI: specbos 1211", "SyncFreq[60] Mode[1]")]
        [InlineData("JETI: spectraval 1501/1511", "SyncFreq[0] Mode[0]")]
        public void JetiOpensTheAskedTypeAndSyncsBySpectrum(string name, string sync)
        {
            var probe = new JETI_specbos_spectraval("", 3, name);
            Assert.True(probe.isConnected());
            TextWriter console = Console.Out;
            var output = new StringWriter();
            // Console output is redirected to catch the sync text the driver prints during read.
            // The finally restores the real writer even if the read assert fails, so later tests
            // do not write into this buffer.
            Console.SetOut(output);
            CIExyY xyY;
            try { xyY = Read(probe); } finally { Console.SetOut(console); }
            Assert.Equal((3127, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
            Assert.Contains(sync, output.ToString());
            probe.Close();
            Assert.False(probe.isConnected());
            // The specbos 1201 name is not accepted, and the constructor throws rather than
            // returning an unconnected probe.
            Assert.Throws<ArgumentException>(() => new JETI_specbos_spectraval("", 3, "JETI: specbos 1201"));
        }

        [Fact]
        public void MinoltaCs200ReadsMeasurementData()
        {
            var probe = new MinoltaCs200(3);
            // The first isConnected is expected to fail and the second to succeed, so the two
            // calls must stay in this order.
            Assert.False(probe.isConnected());
            Assert.True(probe.isConnected());
            Assert.True(probe.calibrate());
            // X = 20, Y = 30 and Z = 10 sum to 60, so x = 20/60 gives 3333, y = 30/60 gives 5000,
            // and Y reads back as 30.
            Light.Set("20,30,10");
            CIExyY xyY = Read(probe);
            Assert.Equal((3333, 5000, 30f), (xyY.x4, xyY.y4, xyY.Y));
            probe.Close();
            // After Close the same instance is expected to return 2 rather than throw.
            Read(probe, 2);
        }

        [Fact]
        public void MinoltaCs200TriggerAcceptsAnOkReply()
        {
            var cs200 = new MinoltaCs200Wrapper(0);
            Assert.True(cs200.pipeOpen());
            Assert.True(cs200.measureTrigger());
            cs200.closePipe();
        }

        [Fact]
        public void MinoltaUsbSdk2ReadsAfterInitWithOffsets()
        {
            var probe = new MinoltaUsbSdk2(3);
            // Before isConnected the read is expected to return 1, a code distinct from the 2 seen
            // after the SDK object is disconnected.
            Read(probe, 1);
            Assert.True(probe.isConnected());
            Assert.True(probe.init());
            Assert.True(probe.calibrate());
            probe.setOffset(1, 2, 3);
            CIExyY xyY = Read(probe);
            Assert.Equal((3137, 3310, 103f), (xyY.x4, xyY.y4, xyY.Y));
            // Reaches the private SDK object by its field name obj_ca200, which must match
            // MinoltaUsbSdk2. Disconnecting it under the driver makes the next read return 2.
            var sdk = (CASDK2.CASDK2Ca200)typeof(MinoltaUsbSdk2).GetField("obj_ca200", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(probe);
            sdk.AutoDisconnect();
            Read(probe, 2);
            probe.Close();
        }

        [Fact]
        public void MinoltaUsbReadsWithOffsetsAndNamesItsProbeType()
        {
            // With the type number unset, the probe is expected to report itself as CA-210.
            Environment.SetEnvironmentVariable("STANDIN_CA200_TYPENO", null);
            var probe = new MinoltaUsb(3);
            Assert.True(probe.isConnected());
            Assert.True(probe.calibrate());
            probe.setOffset(-1, 0, 0);
            CIExyY xyY = Read(probe);
            // setOffset(-1, 0, 0) lowers x by 0.001, from 3127 to 3117.
            Assert.Equal((3117, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
            Assert.Equal("CA-210", probe.getProbeType());
            // getProbeType and the PROBE_TYPE message spell the model differently: CA-210 versus
            // CA210.
            Assert.Equal("CA210", probe.getMessageString("PROBE_TYPE"));
            Assert.StartsWith("Z001ZLI000H000J000", probe.getMessageString("CALIBRATE"));
            // The message follows the type number read at call time, so changing the variable
            // between calls changes the answer without reconnecting.
            foreach (var (typeNo, message) in new[] { ("2500", "CA310"), ("2114", "CA100"), ("1000", "CA100") })
            {
                Environment.SetEnvironmentVariable("STANDIN_CA200_TYPENO", typeNo);
                Assert.Equal(message, probe.getMessageString("PROBE_TYPE"));
            }
            // Environment variables are process-wide, so the type number is cleared again before
            // later tests run.
            Environment.SetEnvironmentVariable("STANDIN_CA200_TYPENO", null);
            probe.Close();
        }
    }

    /// <summary>Drivers over the serial meter stand-in.</summary>
    public class SerialDriverTests : DriverTests
    {
        [Fact]
        public void CrProbeConnectsToACr250AndReads()
        {
            using (var meter = new SerialStandIn("cr250"))
            {
                var probe = new CrProbe(3, meter.Port);
                Assert.True(probe.isConnected());
                CIExyY xyY = Read(probe);
                Assert.Equal((3127, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
                probe.Close();
            }
            // With STANDIN_XYZ unset the meter still connects, but the read is expected to return
            // 2.
            Light.Set(null);
            using (var meter = new SerialStandIn("cr250"))
            {
                var probe = new CrProbe(3, meter.Port);
                Assert.True(probe.isConnected());
                Read(probe, 2);
                probe.Close();
            }
        }

        [Fact]
        public void CrProbeRefusesAnotherModel()
        {
            using (var meter = new SerialStandIn("cr250", "CR-100"))
            {
                Assert.False(new CrProbe(3, meter.Port).isConnected());
            }
        }

        static PhotoResearchPR ConnectPr(SerialStandIn meter)
        {
            Environment.SetEnvironmentVariable("STANDIN_SERIAL_PORTS", meter.ReadyLine.Split("STANDIN_SERIAL_PORTS=")[1]);
            var probe = new PhotoResearchPR(3);
            // As with the CS-200, the first connect attempt is expected to fail and the second to
            // succeed.
            Assert.False(probe.isConnected());
            Assert.True(probe.isConnected());
            Assert.True(probe.init());
            return probe;
        }

        [Fact]
        public void PhotoResearchFindsItsPortAndReads()
        {
            using (var meter = new SerialStandIn("pr"))
            {
                PhotoResearchPR probe = ConnectPr(meter);
                CIExyY xyY = Read(probe);
                Assert.Equal((3127, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
                Assert.Equal("PR-655", probe.getProbeType());
                probe.Close();
            }
            Light.Set(null);
            using (var meter = new SerialStandIn("pr"))
            {
                // ConnectPr still asserts connect and init, so the 2 comes from the read alone.
                Read(ConnectPr(meter), 2);
            }
        }

        static Pm5639 ConnectPm5639(SerialStandIn meter)
        {
            // This uses the same two-call connect pattern as ConnectPr, but the port path is
            // passed in directly.
            var probe = new Pm5639(meter.Port, 9600, 3);
            Assert.False(probe.isConnected());
            Assert.True(probe.isConnected());
            return probe;
        }

        [Fact]
        public void Pm5639ReadsTheThirdLine()
        {
            using (var meter = new SerialStandIn("pm5639"))
            {
                Pm5639 probe = ConnectPm5639(meter);
                CIExyY xyY = Read(probe);
                Assert.Equal((3127, 3290, 100f), (xyY.x4, xyY.y4, xyY.Y));
                probe.Close();
            }
            Light.Set(null);
            using (var meter = new SerialStandIn("pm5639"))
            {
                Read(ConnectPm5639(meter), 2);
            }
        }
    }
}
