// Stand-in for the K-10 meter behind the native library: it measures the light STANDIN_XYZ and
// answers only on the port in STANDIN_K10_PORT; STANDIN_FLICKER=Hz,percent modulates the light.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace KClmtrBase.KClmtrNative
{
    public static unsafe partial class NativeMethods
    {
        /// <summary>
        /// Simulates the meter behind the native entry points, with each handle's settings and
        /// state held in a managed Meter object that the KClmtr struct reaches through a GCHandle.
        /// SubClass_ctor allocates that handle, and SubClass_dtor closes the port before freeing
        /// it. Connecting opens the port only when the stored port number equals the one in
        /// STANDIN_K10_PORT. Readings come from STANDIN_XYZ, zeros when it is unset, and Measure
        /// averages them. Starting measuring, counts or flicker needs an open port and runs a
        /// background thread that calls the caller's delegate every 50, 100 or 200 ms, depending on
        /// speed mode, until the matching stop, which closePort calls for all three. MeasureFlicker
        /// modulates the luminance as a sine wave sampled at 256 Hz, takes a direct Fourier
        /// transform of it, and reports per-bin amplitude, percent and dB along with the strongest
        /// local peaks.
        /// </summary>
        public const uint ERROR_PORT_CLOSED = 0x1;
        public const int ERROR_CAL_FILE = 0x2;
        const double SampleRateHz = 256;

        sealed class Meter
        {
            public DelMeasure measure; public DelFlicker flicker; public DelCounts counts;
            public int port, range, calFileID, maxAverageCount = 8, fftSamples = 256, fftPeaks = 3;
            public bool open, zeroNoise, aimingLights, fftCosine, fftSmoothing, dbDiscount, percentDiscount;
            public PercentMode percentMode; public DecibelMode dbMode; public SpeedMode speed = SpeedMode.Normal;
            public bool[] deletedCalFiles = new bool[97];
            public readonly Stream measuring = new Stream(), flickering = new Stream(), counting = new Stream();
        }

        static Meter M(KClmtr* k) => (Meter)GCHandle.FromIntPtr(k->meter).Target;

        static double[] Light()
        {
            string s = Environment.GetEnvironmentVariable("STANDIN_XYZ");
            if (string.IsNullOrEmpty(s)) return new double[3];
            return Array.ConvertAll(s.Split(','), v => double.Parse(v, CultureInfo.InvariantCulture));
        }

        public static SubClass* SubClass_ctor(SubClass* p, DelMeasure measure, DelFlicker flicker, DelCounts counts)
        {
            p->kclmtr.meter = GCHandle.ToIntPtr(GCHandle.Alloc(new Meter { measure = measure, flicker = flicker, counts = counts }));
            return p;
        }

        public static void SubClass_dtor(SubClass* p)
        {
            KClmtr_closePort(&p->kclmtr);
            GCHandle.FromIntPtr(p->kclmtr.meter).Free();
        }

        public static void KClmtr_setPort(KClmtr* k, int port) => M(k).port = port;
        public static int KClmtr_getPort(KClmtr* k) => M(k).port;

        public static bool KClmtr_connect(KClmtr* k)
        {
            Meter m = M(k);
            m.open = int.TryParse(Environment.GetEnvironmentVariable("STANDIN_K10_PORT"), out int p) && p == m.port;
            return m.open;
        }

        public static bool KClmtr_isPortOpen(KClmtr* k) => M(k).open;

        public static void KClmtr_closePort(KClmtr* k)
        {
            KClmtr_stopMeasuring(k); KClmtr_stopFlicker(k); KClmtr_stopMeasureCounts(k);
            M(k).open = false;
        }

        /// <summary>Averages n samples of the light (n below 1: the maximum average count).</summary>
        public static void KClmtr_getNextMeasurement(KClmtr* k, Measurement* result, int n) => Measure(M(k), result, n);

        static void Measure(Meter m, Measurement* result, int n)
        {
            GamutSpec g;
            GamutSpec_ctor(&g);
            if (n < 1) n = m.maxAverageCount;
            double[] sum = new double[3], min = { double.MaxValue, double.MaxValue, double.MaxValue }, max = new double[3];
            for (int i = 0; i < n; i++)
            {
                double[] light = Light();
                for (int c = 0; c < 3; c++)
                {
                    sum[c] += light[c]; min[c] = Math.Min(min[c], light[c]); max[c] = Math.Max(max[c], light[c]);
                }
            }
            Measurement_fromXYZ(result, sum[0] / n, sum[1] / n, sum[2] / n, &g);
            result->Averagingby = n;
            result->MinX = min[0]; result->MinY = min[1]; result->MinZ = min[2];
            result->MaxX = max[0]; result->MaxY = max[1]; result->MaxZ = max[2];
            if (!m.open) result->errorcode = ERROR_PORT_CLOSED;
        }

        static int IntervalMs(Meter m) => m.speed == SpeedMode.Fast ? 50 : m.speed == SpeedMode.Normal ? 100 : 200;

        /// <summary>A background thread that repeats one step until stopped.</summary>
        sealed class Stream
        {
            Thread thread;
            volatile bool stop;

            public bool Running => thread != null;

            public void Start(Meter m, Action step)
            {
                if (thread != null) return;
                stop = false;
                thread = new Thread(() => { while (!stop) { step(); Thread.Sleep(IntervalMs(m)); } }) { IsBackground = true };
                thread.Start();
            }

            public void Stop()
            {
                stop = true;
                thread?.Join();
                thread = null;
            }
        }

        public static void KClmtr_startMeasuring(KClmtr* k)
        {
            Meter m = M(k);
            if (!m.open) return;
            m.measuring.Start(m, () =>
            {
                Measurement r;
                Measure(m, &r, 1);
                m.measure(&r);
            });
        }

        public static void KClmtr_stopMeasuring(KClmtr* k) => M(k).measuring.Stop();
        public static bool KClmtr_isMeasure(KClmtr* k) => M(k).measuring.Running;

        public static void KClmtr_startMeasureCounts(KClmtr* k)
        {
            Meter m = M(k);
            if (!m.open) return;
            m.counting.Start(m, () =>
            {
                double[] light = Light();
                Counts c = new Counts
                {
                    RedRange = Colorimetry.RangeOf(light[0]), GreenRange = Colorimetry.RangeOf(light[1]), BlueRange = Colorimetry.RangeOf(light[2]),
                    Th1 = (int)(light[0] * 1000), Th2 = (int)(light[2] * 1000), Therm = (int)(light[1] * 1000),
                };
                m.counts(&c);
            });
        }

        public static void KClmtr_stopMeasureCounts(KClmtr* k) => M(k).counting.Stop();
        public static bool KClmtr_isMeasureCounts(KClmtr* k) => M(k).counting.Running;

        public static int KClmtr_startFlicker(KClmtr* k)
        {
            Meter m = M(k);
            if (!m.open) return (int)ERROR_PORT_CLOSED;
            m.flickering.Start(m, () =>
            {
                Flicker f;
                MeasureFlicker(m, &f);
                m.flicker(&f);
                Flicker_dtor(&f);
            });
            return 0;
        }

        public static void KClmtr_stopFlicker(KClmtr* k) => M(k).flickering.Stop();
        public static bool KClmtr_isFlickering(KClmtr* k) => M(k).flickering.Running;

        /// <summary>Samples the (modulated) light and finds the strongest peaks of its spectrum.</summary>
        static void MeasureFlicker(Meter m, Flicker* f)
        {
            *f = default;
            int n = Math.Max(2, m.fftSamples), bins = n / 2;
            double Y = Light()[1], hz = 0, percent = 0;
            string mod = Environment.GetEnvironmentVariable("STANDIN_FLICKER");
            if (!string.IsNullOrEmpty(mod))
            {
                string[] parts = mod.Split(',');
                hz = double.Parse(parts[0], CultureInfo.InvariantCulture);
                percent = double.Parse(parts[1], CultureInfo.InvariantCulture);
            }
            MatrixDouble_ctor(&f->Nits, (uint)n, 1);
            MatrixDouble_ctor(&f->Counts, (uint)n, 1);
            double mean = 0;
            for (int i = 0; i < n; i++)
            {
                double v = Y * (1 + percent / 100 * Math.Sin(2 * Math.PI * hz * i / SampleRateHz));
                f->Nits.data[i] = v; f->Counts.data[i] = Math.Round(v * 1000); mean += v / n;
            }
            MatrixDouble_ctor(&f->Amplitude, (uint)bins, 2);
            MatrixDouble_ctor(&f->FlickerPercent, (uint)bins, 2);
            MatrixDouble_ctor(&f->FlickerDB, (uint)bins, 2);
            double[] amplitude = new double[bins];
            for (int b = 1; b < bins; b++)
            {
                double re = 0, im = 0;
                for (int i = 0; i < n; i++)
                {
                    double w = m.fftCosine ? 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / n) : 1;
                    double v = (f->Nits.data[i] - mean) * w;
                    re += v * Math.Cos(2 * Math.PI * b * i / n); im -= v * Math.Sin(2 * Math.PI * b * i / n);
                }
                amplitude[b] = 2 * Math.Sqrt(re * re + im * im) / n / (m.fftCosine ? 0.5 : 1);
            }
            for (int b = 0; b < bins; b++)
            {
                double a = m.fftSmoothing && b > 0 && b < bins - 1 ? (amplitude[b - 1] + 2 * amplitude[b] + amplitude[b + 1]) / 4 : amplitude[b];
                double pct = mean > 0 ? 100 * a / mean : 0;
                double freq = b * SampleRateHz / n;
                f->Amplitude.data[2 * b] = f->FlickerPercent.data[2 * b] = f->FlickerDB.data[2 * b] = freq;
                f->Amplitude.data[2 * b + 1] = a;
                f->FlickerPercent.data[2 * b + 1] = pct;
                f->FlickerDB.data[2 * b + 1] = pct > 0 ? 20 * Math.Log10(pct / 100) : double.NegativeInfinity;
            }
            // Peaks: local maxima above 0.01 %, strongest first.
            var peaks = new System.Collections.Generic.List<int>();
            for (int b = 1; b < bins; b++)
            {
                double p = f->FlickerPercent.data[2 * b + 1];
                if (p > 0.01 && p >= f->FlickerPercent.data[2 * (b - 1) + 1] && (b == bins - 1 || p > f->FlickerPercent.data[2 * (b + 1) + 1]))
                    peaks.Add(b);
            }
            peaks.Sort((a, b) => f->FlickerPercent.data[2 * b + 1].CompareTo(f->FlickerPercent.data[2 * a + 1]));
            int count = Math.Min(peaks.Count, Math.Max(0, m.fftPeaks));
            MatrixDouble_ctor(&f->PeakFrequencyPercent, (uint)count, 2);
            MatrixDouble_ctor(&f->PeakFrequencyDB, (uint)count, 2);
            for (int i = 0; i < count; i++)
            {
                int b = peaks[i];
                f->PeakFrequencyPercent.data[2 * i] = f->PeakFrequencyDB.data[2 * i] = b * SampleRateHz / n;
                f->PeakFrequencyPercent.data[2 * i + 1] = f->FlickerPercent.data[2 * b + 1];
                f->PeakFrequencyDB.data[2 * i + 1] = f->FlickerDB.data[2 * b + 1];
            }
            f->BigY = mean;
            f->Range = Colorimetry.RangeOf(mean);
            f->ErrorCode = m.open ? 0 : ERROR_PORT_CLOSED;
            f->Setting = new FlickerSetting
            {
                samples = n, speed = (int)m.speed, numberOfPeaks = m.fftPeaks, cosine = m.fftCosine, smoothing = m.fftSmoothing,
                JEITADiscount_DB = m.dbDiscount, JEITADiscount_Percent = m.percentDiscount, decibel = m.dbMode, percent = m.percentMode,
            };
        }

        public static int KClmtr_deleteCalFile(KClmtr* k, int calFileID)
        {
            Meter m = M(k);
            if (!m.open) return (int)ERROR_PORT_CLOSED;
            if (calFileID < 1 || calFileID >= m.deletedCalFiles.Length || m.deletedCalFiles[calFileID]) return ERROR_CAL_FILE;
            m.deletedCalFiles[calFileID] = true;
            return 0;
        }

        public static void KClmtr_setAimingLights(KClmtr* k, bool on) => M(k).aimingLights = on;
        public static int KClmtr_getRange(KClmtr* k) => M(k).range;
        public static void KClmtr_setRange(KClmtr* k, int range) => M(k).range = range;
        public static bool KClmtr_getZeroNoise(KClmtr* k) => M(k).zeroNoise;
        public static void KClmtr_setZeroNoise(KClmtr* k, bool on) => M(k).zeroNoise = on;
        public static int KClmtr_getCalFileID(KClmtr* k) => M(k).calFileID;
        public static void KClmtr_setCalFileID(KClmtr* k, int id) => M(k).calFileID = id;
        public static bool KClmtr_getFFT_Cosine(KClmtr* k) => M(k).fftCosine;
        public static void KClmtr_setFFT_Cosine(KClmtr* k, bool on) => M(k).fftCosine = on;
        public static bool KClmtr_getFFT_Smoothing(KClmtr* k) => M(k).fftSmoothing;
        public static void KClmtr_setFFT_Smoothing(KClmtr* k, bool on) => M(k).fftSmoothing = on;
        public static int KClmtr_getFFT_samples(KClmtr* k) => M(k).fftSamples;
        public static void KClmtr_setFFT_samples(KClmtr* k, int samples) => M(k).fftSamples = samples;
        public static bool KClmtr_getFFT_DBJEITA_Discount(KClmtr* k) => M(k).dbDiscount;
        public static void KClmtr_setFFT_DBJEITA_Discount(KClmtr* k, bool on) => M(k).dbDiscount = on;
        public static bool KClmtr_getFFT_PercentJEITA_Discount(KClmtr* k) => M(k).percentDiscount;
        public static void KClmtr_setFFT_PercentJEITA_Discount(KClmtr* k, bool on) => M(k).percentDiscount = on;
        public static PercentMode KClmtr_getFFT_PercentMode(KClmtr* k) => M(k).percentMode;
        public static void KClmtr_setFFT_PercentMode(KClmtr* k, PercentMode mode) => M(k).percentMode = mode;
        public static DecibelMode KClmtr_getFFT_DBMode(KClmtr* k) => M(k).dbMode;
        public static void KClmtr_setFFT_DBMode(KClmtr* k, DecibelMode mode) => M(k).dbMode = mode;
        public static int KClmtr_getFFT_numberOfPeaks(KClmtr* k) => M(k).fftPeaks;
        public static void KClmtr_setFFT_numberOfPeaks(KClmtr* k, int peaks) => M(k).fftPeaks = peaks;
        public static int KClmtr_getMaxAverageCount(KClmtr* k) => M(k).maxAverageCount;
        public static void KClmtr_setMaxAverageCount(KClmtr* k, int count) => M(k).maxAverageCount = count;
        public static SpeedMode KClmtr_getMeasureSpeedMode(KClmtr* k) => M(k).speed;
        public static void KClmtr_setMeasureSpeedMode(KClmtr* k, SpeedMode mode) => M(k).speed = mode;
    }
}
