// Stand-in for the K-10 meter's native library (namespace KClmtrBase.KClmtrNative) and the
// enums it shares with the wrapper. Not the vendor's code: written from the wrapper's calls.
// The meter measures the light STANDIN_XYZ=X,Y,Z (cd/m2) and answers only on the port number
// in STANDIN_K10_PORT.

namespace KClmtrBase
{
    /// <summary>
    /// Declares the enums, callback delegates and plain structs that the wrapper exchanges with the
    /// meter library. The file holds data layouts only, with no methods, so nothing here measures,
    /// checks ranges or allocates the memory the matrix pointers refer to.
    /// </summary>
    public enum MeasurementRange { Range1 = 1, Range2, Range3, Range4, Range5, Range6 }
    public enum PercentMode { PeakToPeak, ZeroToPeak }
    public enum DecibelMode { JEITA, VESA }
    public enum SpeedMode { Slow, Normal, Fast }
    public enum GamutCode { REC709, Custom }
}

namespace KClmtrBase.KClmtrNative
{
    public unsafe delegate void DelMeasure(Measurement* measurement);
    public unsafe delegate void DelFlicker(Flicker* flicker);
    public unsafe delegate void DelCounts(Counts* counts);

    public unsafe struct MatrixDouble { public double* data; public uint rows, columns; }
    public unsafe struct MatrixFloat { public float* data; public uint rows, columns; }
    public unsafe struct MatrixInt { public int* data; public uint rows, columns; }

    public struct GamutSpec
    {
        public double redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, whiteBigY;
    }

    public struct Measurement
    {
        public double BigX, BigY, BigZ, BigXRaw, BigYRaw, BigZRaw;
        public double CIE1931_x, CIE1931_y, CIE1976_u, CIE1976_v;
        public double RGB_Red, RGB_Green, RGB_Blue, Hue, Saturation, Value;
        public double Lab_L, Lab_a, Lab_b, LCh_C, LCh_h;
        public double ColorTemperature_K, ColorTemperature_duv, Wavelength_nm, Wavelength_duv;
        public double MinX, MaxX, MinY, MaxY, MinZ, MaxZ;
        public MeasurementRange RedRange, GreenRange, BlueRange;
        public uint errorcode;
        public int Averagingby;
    }

    public unsafe struct FlickerSetting
    {
        public struct Range { public int start, end; }
        public struct RangeCorrecionArray { public Range rangeOfHz; public double correction; }

        public int samples, speed, numberOfPeaks;
        public bool cosine, smoothing, JEITADiscount_DB, JEITADiscount_Percent;
        public DecibelMode decibel;
        public PercentMode percent;
    }

    public struct Flicker
    {
        public double BigY;
        public MeasurementRange Range;
        public uint ErrorCode;
        public MatrixDouble PeakFrequencyPercent, PeakFrequencyDB, FlickerDB, FlickerPercent, Counts, Nits, Amplitude;
        public FlickerSetting Setting;
    }

    public struct Counts
    {
        public int Th1, Th2, Therm;
        public MeasurementRange RedRange, GreenRange, BlueRange;
        public uint ErrorCode;
    }

    public struct WRGB { public Measurement_xyY White, Red, Green, Blue; }
    public struct Measurement_xyY { public double x, y, BigY; }

    public unsafe struct BlackMatrix { public fixed double matrix[9]; public fixed double offset[3]; }

    public struct CorrectedCoefficient { public MatrixDouble colorMatrix; public double gain; }

    /// <summary>The native meter object: a handle to its managed state.</summary>
    public struct KClmtr { public System.IntPtr meter; }
    public struct SubClass { public KClmtr kclmtr; }
}
