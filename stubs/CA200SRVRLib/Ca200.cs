// Stand-in for the Konica Minolta CA-200 COM server's classes (CA200SRVRLib): one CA probe that
// measures the light STANDIN_XYZ; STANDIN_CA200_TYPENO sets the probe's type number (default
// 2100, a CA-210 probe). Compiled into YokozunaProbe, whose interfaces these classes implement.
// Only the members YokozunaProbe calls; failures throw, as COM errors do. Not the vendor's code.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CA200SRVRLib
{
    public class Ca200
    {
        private Ca ca;

        public void AutoConnect()
        {
            ca = new Ca();
        }

        public Ca SingleCa
        {
            get
            {
                if (ca == null) throw new COMException("The CA is not connected.");
                return ca;
            }
        }
    }

    public class Ca : ICa
    {
        private readonly Probe probe = new Probe();
        private readonly Memory memory = new Memory();

        public float SyncMode { get; set; }

        public Memory Memory { get { return memory; } }

        public Probe SingleProbe { get { return probe; } }

        public int RemoteMode { set; private get; }

        public int AveragingMode { get; set; }

        public int DisplayDigits { get; set; }

        public string CAType
        {
            get { return probe.TypeNO >= 2500 ? "CA-310" : probe.TypeNO >= 2100 ? "CA-210" : "CA-100"; }
        }

        public void CalZero()
        {
            probe.zeroCalibrated = true;
        }

        /// <summary>
        /// Only checks that both ranges are positive and stores nothing, whereas the CA-SDK COM
        /// server applies the range to the instrument.
        /// </summary>
        public void SetAnalogRange(float Range1Val, float Range2Val)
        {
            if (Range1Val <= 0 || Range2Val <= 0) throw new COMException("Invalid analog range.");
        }

        public void Measure(int newVal = 0)
        {
            if (!probe.zeroCalibrated) throw new COMException("Zero calibration has not been done.");
            probe.Take();
        }
    }

    public class Probe : IProbe, IProbeInfo
    {
        internal bool zeroCalibrated;

        public float Lv { get; private set; }

        public float sx { get; private set; }

        public float sy { get; private set; }

        public int TypeNO
        {
            get
            {
                int typeNo;
                return int.TryParse(Environment.GetEnvironmentVariable("STANDIN_CA200_TYPENO"), out typeNo) ? typeNo : 2100;
            }
        }

        /// <summary>
        /// Takes the reading from STANDIN_XYZ rather than from an instrument; if it is unset or
        /// empty, Lv, sx and sy all come out 0.
        /// </summary>
        internal void Take()
        {
            string s = Environment.GetEnvironmentVariable("STANDIN_XYZ");
            double[] xyz = string.IsNullOrEmpty(s) ? new double[3] : Array.ConvertAll(s.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
            double sum = xyz[0] + xyz[1] + xyz[2];
            Lv = (float)xyz[1];
            sx = (float)(sum > 0 ? xyz[0] / sum : 0);
            sy = (float)(sum > 0 ? xyz[1] / sum : 0);
        }
    }

    public class Memory
    {
    }
}
