// Stand-in for the K-10 native library: the entry points the wrapper calls, on unmanaged memory.
using System;
using System.Runtime.InteropServices;

namespace KClmtrBase.KClmtrNative
{
    public static unsafe partial class NativeMethods
    {
        /// <summary>
        /// Implements the native library's memory, matrix, gamut, measurement, counts, flicker and
        /// correction-structure entry points in managed code over zeroed unmanaged memory from
        /// NativeMemory. The double, float and int matrices share one generic constructor, copy and
        /// destructor, which treat every header as a MatrixDouble and allocate rows times columns
        /// elements. Flicker's copy constructor deep-copies its seven matrices, and its destructor
        /// frees them. Every gamut code yields the same primaries and white, and getCodeSpec
        /// reports Custom once any coordinate strays from them by more than 0.0005. All measurement
        /// conversions end in Measurement_fromXYZ, which hands the work to Colorimetry.Fill.
        /// </summary>
        public static void* @new(ulong size) => NativeMemory.AllocZeroed((nuint)size);

        public static void delete(void* p, ulong size) => NativeMemory.Free(p);

        static T* Alloc<T>(ulong count) where T : unmanaged => (T*)NativeMemory.AllocZeroed((nuint)(count * (ulong)sizeof(T)));

        // Matrices: one implementation for the three element types.
        static TM* Matrix_ctor<TM, T>(TM* p, uint rows, uint columns) where TM : unmanaged where T : unmanaged
        {
            var h = (MatrixDouble*)p;
            h->rows = rows; h->columns = columns;
            h->data = (double*)Alloc<T>((ulong)rows * columns);
            return p;
        }

        static TM* Matrix_copy<TM, T>(TM* p, TM* other) where TM : unmanaged where T : unmanaged
        {
            var o = (MatrixDouble*)other;
            Matrix_ctor<TM, T>(p, o->rows, o->columns);
            Buffer.MemoryCopy(o->data, ((MatrixDouble*)p)->data, (long)o->rows * o->columns * sizeof(T), (long)o->rows * o->columns * sizeof(T));
            return p;
        }

        static void Matrix_dtor(void* p)
        {
            var h = (MatrixDouble*)p;
            NativeMemory.Free(h->data);
            h->data = null; h->rows = h->columns = 0;
        }

        public static MatrixDouble* MatrixDouble_ctor(MatrixDouble* p, uint rows, uint columns) => Matrix_ctor<MatrixDouble, double>(p, rows, columns);
        public static MatrixDouble* MatrixDouble_ctor(MatrixDouble* p, MatrixDouble* other) => Matrix_copy<MatrixDouble, double>(p, other);
        public static void MatrixDouble_dtor(MatrixDouble* p) => Matrix_dtor(p);
        public static void MatrixDouble_initializeV(MatrixDouble* p, uint rows, uint columns) { Matrix_dtor(p); MatrixDouble_ctor(p, rows, columns); }

        public static MatrixFloat* MatrixFloat_ctor(MatrixFloat* p, uint rows, uint columns) => Matrix_ctor<MatrixFloat, float>(p, rows, columns);
        public static MatrixFloat* MatrixFloat_ctor(MatrixFloat* p, MatrixFloat* other) => Matrix_copy<MatrixFloat, float>(p, other);
        public static void MatrixFloat_dtor(MatrixFloat* p) => Matrix_dtor(p);
        public static void MatrixFloat_initializeV(MatrixFloat* p, uint rows, uint columns) { Matrix_dtor(p); MatrixFloat_ctor(p, rows, columns); }

        public static MatrixInt* MatrixInt_ctor(MatrixInt* p, uint rows, uint columns) => Matrix_ctor<MatrixInt, int>(p, rows, columns);
        public static MatrixInt* MatrixInt_ctor(MatrixInt* p, MatrixInt* other) => Matrix_copy<MatrixInt, int>(p, other);
        public static void MatrixInt_dtor(MatrixInt* p) => Matrix_dtor(p);
        public static void MatrixInt_initializeV(MatrixInt* p, uint rows, uint columns) { Matrix_dtor(p); MatrixInt_ctor(p, rows, columns); }

        // Gamut
        public static GamutSpec* GamutSpec_ctor(GamutSpec* p) => GamutSpec_fromCode(p, GamutCode.REC709, 100);

        public static GamutSpec* GamutSpec_fromCode(GamutSpec* p, GamutCode code, double whiteBigY)
        {
            // REC709 primaries with a D65 white; a code without a fixed spec keeps REC709.
            *p = new GamutSpec { redX = 0.64, redY = 0.33, greenX = 0.30, greenY = 0.60, blueX = 0.15, blueY = 0.06, whiteX = 0.3127, whiteY = 0.3290, whiteBigY = whiteBigY };
            return p;
        }

        public static GamutCode GamutSpec_getCodeSpec(GamutSpec* p)
        {
            GamutSpec rec;
            GamutSpec_fromCode(&rec, GamutCode.REC709, p->whiteBigY);
            double[] a = { p->redX, p->redY, p->greenX, p->greenY, p->blueX, p->blueY, p->whiteX, p->whiteY };
            double[] b = { rec.redX, rec.redY, rec.greenX, rec.greenY, rec.blueX, rec.blueY, rec.whiteX, rec.whiteY };
            for (int i = 0; i < a.Length; i++) if (Math.Abs(a[i] - b[i]) > 0.0005) return GamutCode.Custom;
            return GamutCode.REC709;
        }

        /// <summary>Chromaticity of primary 0 (red), 1 (green), 2 (blue) or 3 (white) and its luminance.</summary>
        public static void GamutSpec_get(GamutSpec* p, int primary, double* x, double* y, double* bigY)
        {
            double* v = (double*)p;
            *x = v[2 * primary]; *y = v[2 * primary + 1];
            *bigY = primary == 3 ? p->whiteBigY : Colorimetry.RgbToXyz(*p)[1, primary];
        }

        public static void GamutSpec_set(GamutSpec* p, int primary, double x, double y)
        {
            double* v = (double*)p;
            v[2 * primary] = x; v[2 * primary + 1] = y;
        }

        // Measurement
        public static double toNits(double footLamberts) => footLamberts * Colorimetry.NitsPerFootLambert;
        public static double toFootLamberts(double nits) => nits / Colorimetry.NitsPerFootLambert;

        public static void Measurement_fromXYZ(Measurement* m, double X, double Y, double Z, GamutSpec* g)
        {
            *m = default;
            Colorimetry.Fill(ref *m, X, Y, Z, *g);
        }

        public static void Measurement_fromxyY(Measurement* m, double x, double y, double Y, GamutSpec* g)
        {
            Colorimetry.XyToXyz(x, y, Y, out double X, out double Z);
            Measurement_fromXYZ(m, X, Y, Z, g);
        }

        public static void Measurement_fromuvprimeY(Measurement* m, double u, double v, double Y, GamutSpec* g)
        {
            Colorimetry.UvPrimeToXy(u, v, out double x, out double y);
            Measurement_fromxyY(m, x, y, Y, g);
        }

        public static void Measurement_fromTempduvY(Measurement* m, double temp, double duv, double Y, GamutSpec* g)
        {
            Colorimetry.FromCct(temp, duv, out double x, out double y);
            Measurement_fromxyY(m, x, y, Y, g);
        }

        public static void Measurement_fromnmduvY(Measurement* m, double nm, double duv, double Y, GamutSpec* g)
        {
            Colorimetry.FromWavelength(nm, duv, *g, out double x, out double y);
            Measurement_fromxyY(m, x, y, Y, g);
        }

        public static void Measurement_fromRGB(Measurement* m, double red, double green, double blue, GamutSpec* g)
        {
            double[] xyz = Colorimetry.Multiply(Colorimetry.RgbToXyz(*g), new[] { red, green, blue });
            Measurement_fromXYZ(m, xyz[0], xyz[1], xyz[2], g);
        }

        // Counts
        public static Counts* Counts_ctor(Counts* p) { *p = default; return p; }
        public static Counts* Counts_ctor(Counts* p, Counts* other) { *p = *other; return p; }
        public static int Counts_getTh1(Counts* p) => p->Th1;
        public static int Counts_getTh2(Counts* p) => p->Th2;
        public static int Counts_getTherm(Counts* p) => p->Therm;
        public static MeasurementRange Counts_getRedRange(Counts* p) => p->RedRange;
        public static MeasurementRange Counts_getGreenRange(Counts* p) => p->GreenRange;
        public static MeasurementRange Counts_getBlueRange(Counts* p) => p->BlueRange;
        public static uint Counts_getErrorCode(Counts* p) => p->ErrorCode;

        // Flicker
        public static Flicker* Flicker_ctor(Flicker* p) { *p = default; return p; }

        public static Flicker* Flicker_ctor(Flicker* p, Flicker* other)
        {
            *p = *other;
            MatrixDouble_ctor(&p->PeakFrequencyPercent, &other->PeakFrequencyPercent);
            MatrixDouble_ctor(&p->PeakFrequencyDB, &other->PeakFrequencyDB);
            MatrixDouble_ctor(&p->FlickerDB, &other->FlickerDB);
            MatrixDouble_ctor(&p->FlickerPercent, &other->FlickerPercent);
            MatrixDouble_ctor(&p->Counts, &other->Counts);
            MatrixDouble_ctor(&p->Nits, &other->Nits);
            MatrixDouble_ctor(&p->Amplitude, &other->Amplitude);
            return p;
        }

        public static void Flicker_dtor(Flicker* p)
        {
            Matrix_dtor(&p->PeakFrequencyPercent); Matrix_dtor(&p->PeakFrequencyDB); Matrix_dtor(&p->FlickerDB);
            Matrix_dtor(&p->FlickerPercent); Matrix_dtor(&p->Counts); Matrix_dtor(&p->Nits); Matrix_dtor(&p->Amplitude);
        }

        public static double Flicker_getBigY(Flicker* p) => p->BigY;
        public static MeasurementRange Flicker_getRange(Flicker* p) => p->Range;
        public static uint Flicker_getErrorCode(Flicker* p) => p->ErrorCode;
        public static MatrixDouble* Flicker_getPeakFrequencyPercent(Flicker* p) => &p->PeakFrequencyPercent;
        public static MatrixDouble* Flicker_getPeakFrequencyDB(Flicker* p) => &p->PeakFrequencyDB;
        public static MatrixDouble* Flicker_getFlickerDB(Flicker* p) => &p->FlickerDB;
        public static MatrixDouble* Flicker_getFlickerPercent(Flicker* p) => &p->FlickerPercent;
        public static MatrixDouble* Flicker_getCounts(Flicker* p) => &p->Counts;
        public static MatrixDouble* Flicker_getNits(Flicker* p) => &p->Nits;
        public static MatrixDouble* Flicker_getAmplitude(Flicker* p) => &p->Amplitude;
        public static FlickerSetting* Flicker_getFlickerSetting(Flicker* p) => &p->Setting;

        public static FlickerSetting* FlickerSetting_ctor(FlickerSetting* p)
        {
            *p = new FlickerSetting { samples = 256, numberOfPeaks = 3, speed = 1 };
            return p;
        }

        public static FlickerSetting* FlickerSetting_ctor(FlickerSetting* p, FlickerSetting* other) { *p = *other; return p; }

        public static FlickerSetting.RangeCorrecionArray* RangeCorrecionArray_ctor(FlickerSetting.RangeCorrecionArray* p)
        {
            *p = new FlickerSetting.RangeCorrecionArray { correction = 1 };
            return p;
        }

        // WRGB, BlackMatrix, CorrectedCoefficient
        public static WRGB* WRGB_ctor(WRGB* p) { *p = default; return p; }
        public static WRGB* WRGB_ctor(WRGB* p, WRGB* other) { *p = *other; return p; }

        public static BlackMatrix* BlackMatrix_ctor(BlackMatrix* p) { *p = default; return p; }

        public static CorrectedCoefficient* CorrectedCoefficient_ctor(CorrectedCoefficient* p)
        {
            MatrixDouble_ctor(&p->colorMatrix, 3, 3);
            for (int i = 0; i < 3; i++) p->colorMatrix.data[4 * i] = 1;
            p->gain = 1;
            return p;
        }

        public static void CorrectedCoefficient_dtor(CorrectedCoefficient* p) => Matrix_dtor(&p->colorMatrix);
    }
}
