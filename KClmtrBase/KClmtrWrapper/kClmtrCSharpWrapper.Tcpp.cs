/*
 * Supplies the static helpers that the matrix, gamut, measurement and flicker-setting wrappers use
 * to manage native structs. Each TcppNew asks NativeMethods.@new for a block of the struct's size
 * and, for most types, runs a native constructor on it, while the copies of GamutSpec, Measurement
 * and RangeCorrecionArray are plain byte copies. The getters read fields directly from native
 * memory, so the C# struct layouts have to match the native ones. The matrices are torn down in
 * two steps, TcppDelete running the native destructor and TcppDispose freeing the block, and the
 * destructor has to run first; GamutSpec and RangeCorrecionArray are freed with no destructor
 * call. wMeasurement's from* factories convert into a stack struct through the gamut's native
 * pointer and hand it to a new wrapper.
 */
using global::System;
using KClmtrBase.KClmtrNative;

namespace KClmtrBase
{
    namespace KClmtrWrapper
    {
        public unsafe partial class wMatrixDouble
        {
            static MatrixDouble* TcppNew(uint row, uint col)
            {
                // Allocates raw memory of MatrixDouble's size and runs the native constructor on
                // it in place; the caller owns the pointer the constructor returns and must
                // release it with TcppDelete and then TcppDispose.
                return NativeMethods.MatrixDouble_ctor((MatrixDouble*)NativeMethods.@new((ulong)sizeof(MatrixDouble)), row, col);
            }

            static MatrixDouble* TcppNew(MatrixDouble* v)
            {
                // Copies v through the native copy constructor, unlike the GamutSpec and
                // Measurement copies below, which only copy bytes.
                return NativeMethods.MatrixDouble_ctor((MatrixDouble*)NativeMethods.@new((ulong)sizeof(MatrixDouble)), v);
            }

            static MatrixDouble* TcppNew()
            {
                // An empty matrix, with zero rows and zero columns.
                return TcppNew(0, 0);
            }

            /// <summary>
            /// Reads the field straight from native memory, so m must be a live pointer from
            /// TcppNew.
            /// </summary>
            static uint TcppRow(MatrixDouble* m) { return m->rows; }

            static uint TcppColumn(MatrixDouble* m) { return m->columns; }

            static void TcppInitializeV(MatrixDouble* m, uint row, uint columns) { NativeMethods.MatrixDouble_initializeV(m, row, columns); }

            /// <summary>
            /// Runs only the native destructor; the block stays allocated until TcppDispose, which
            /// must come after this call because the destructor needs the memory intact.
            /// </summary>
            static void TcppDelete(MatrixDouble* m) { NativeMethods.MatrixDouble_dtor(m); }

            /// <summary>
            /// Frees the block with the same size TcppNew allocated, so the struct must not be
            /// touched afterwards.
            /// </summary>
            static void TcppDispose(MatrixDouble* m) { NativeMethods.delete(m, (ulong)sizeof(MatrixDouble)); }
        }

        public unsafe partial class wMatrixFloat
        {
            static MatrixFloat* TcppNew(uint row, uint col)
            {
                // Same allocate-then-construct sequence as wMatrixDouble, sized for MatrixFloat.
                return NativeMethods.MatrixFloat_ctor((MatrixFloat*)NativeMethods.@new((ulong)sizeof(MatrixFloat)), row, col);
            }

            static MatrixFloat* TcppNew(MatrixFloat* v)
            {
                return NativeMethods.MatrixFloat_ctor((MatrixFloat*)NativeMethods.@new((ulong)sizeof(MatrixFloat)), v);
            }

            static MatrixFloat* TcppNew()
            {
                return TcppNew(0, 0);
            }

            static uint TcppRow(MatrixFloat* m) { return m->rows; }

            static uint TcppColumn(MatrixFloat* m) { return m->columns; }

            static void TcppInitializeV(MatrixFloat* m, uint row, uint columns) { NativeMethods.MatrixFloat_initializeV(m, row, columns); }

            /// <summary>
            /// Destructor only; TcppDispose must follow it to free the block.
            /// </summary>
            static void TcppDelete(MatrixFloat* m) { NativeMethods.MatrixFloat_dtor(m); }

            static void TcppDispose(MatrixFloat* m) { NativeMethods.delete(m, (ulong)sizeof(MatrixFloat)); }
        }

        public unsafe partial class wMatrixInt
        {
            static MatrixInt* TcppNew(uint row, uint col)
            {
                // Same allocate-then-construct sequence as wMatrixDouble, sized for MatrixInt.
                return NativeMethods.MatrixInt_ctor((MatrixInt*)NativeMethods.@new((ulong)sizeof(MatrixInt)), row, col);
            }

            static MatrixInt* TcppNew(MatrixInt* v)
            {
                return NativeMethods.MatrixInt_ctor((MatrixInt*)NativeMethods.@new((ulong)sizeof(MatrixInt)), v);
            }

            static MatrixInt* TcppNew()
            {
                return TcppNew(0, 0);
            }

            static uint TcppRow(MatrixInt* m) { return m->rows; }

            static uint TcppColumn(MatrixInt* m) { return m->columns; }

            static void TcppInitializeV(MatrixInt* m, uint row, uint columns) { NativeMethods.MatrixInt_initializeV(m, row, columns); }

            static void TcppDelete(MatrixInt* m) { NativeMethods.MatrixInt_dtor(m); }

            static void TcppDispose(MatrixInt* m) { NativeMethods.delete(m, (ulong)sizeof(MatrixInt)); }
        }

        public unsafe partial class wGamutSpec
        {
            static GamutSpec* TcppNew(double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, double whiteBigY)
            {
                // Runs the parameterless TcppNew first so the native constructor gets the memory,
                // then replaces the whole struct: every field the initializer names is set, and
                // any field it does not name goes back to its default, whatever the constructor
                // put there.
                GamutSpec* p = TcppNew();
                *p = new GamutSpec { redX = redX, redY = redY, greenX = greenX, greenY = greenY, blueX = blueX, blueY = blueY, whiteX = whiteX, whiteY = whiteY, whiteBigY = whiteBigY };
                return p;
            }

            static GamutSpec* TcppNew(GamutSpec* _gs)
            {
                GamutSpec* p = TcppNew();
                *p = *_gs;
                return p;
            }

            static GamutSpec* TcppNew()
            {
                // The only GamutSpec path that calls the native constructor; both other overloads
                // go through here before overwriting the fields.
                return NativeMethods.GamutSpec_ctor((GamutSpec*)NativeMethods.@new((ulong)sizeof(GamutSpec)));
            }

            /// <summary>
            /// The gamut that code names, with its white at whiteBigY.
            /// </summary>
            public static wGamutSpec fromCode(GamutCode code, double whiteBigY)
            {
                // The new wrapper's struct is filled in place by native code through spec.gs, so
                // the returned object holds the gamut for code.
                wGamutSpec spec = new wGamutSpec();
                NativeMethods.GamutSpec_fromCode(spec.gs, code, whiteBigY);
                return spec;
            }

            /// <summary>
            /// Gives the wMeasurement factories the raw pointer to pass to native conversions; it
            /// is null once Disposes has run.
            /// </summary>
            internal GamutSpec* native { get { return gs; } }

            static GamutCode TcppgetCodeSpec(GamutSpec* g) { return NativeMethods.GamutSpec_getCodeSpec(g); }

            /// <summary>
            /// The index passed to GamutSpec_set picks the colour: 0 red, 1 green, 2 blue, 3 white,
            /// the same indices the getters below pass to GamutSpec_get.
            /// </summary>
            static void TcppsetRed(GamutSpec* g, double x, double y) { NativeMethods.GamutSpec_set(g, 0, x, y); }

            static void TcppsetGreen(GamutSpec* g, double x, double y) { NativeMethods.GamutSpec_set(g, 1, x, y); }

            static void TcppsetBlue(GamutSpec* g, double x, double y) { NativeMethods.GamutSpec_set(g, 2, x, y); }

            static void TcppsetWhite(GamutSpec* g, double x, double y, double bigY)
            {
                // GamutSpec_set receives only x and y, so the white's luminance is written into
                // the struct directly after it.
                NativeMethods.GamutSpec_set(g, 3, x, y);
                g->whiteBigY = bigY;
            }

            /// <summary>
            /// Each getter writes through three out-pointers, bigY included, for the primaries as
            /// well as for the white.
            /// </summary>
            static void TcppgetRed(GamutSpec* g, double* x, double* y, double* bigY) { NativeMethods.GamutSpec_get(g, 0, x, y, bigY); }

            static void TcppgetGreen(GamutSpec* g, double* x, double* y, double* bigY) { NativeMethods.GamutSpec_get(g, 1, x, y, bigY); }

            static void TcppgetBlue(GamutSpec* g, double* x, double* y, double* bigY) { NativeMethods.GamutSpec_get(g, 2, x, y, bigY); }

            static void TcppgetWhite(GamutSpec* g, double* x, double* y, double* bigY) { NativeMethods.GamutSpec_get(g, 3, x, y, bigY); }

            private unsafe void Disposes()
            {
                // Frees the block without any native destructor call; setting gs to null makes a
                // second call do nothing.
                GamutSpec* ptr = gs;
                if (ptr != null)
                {
                    NativeMethods.delete(ptr, (ulong)sizeof(GamutSpec));
                    gs = null;
                }
            }
        }

        public unsafe partial class wMeasurement
        {
            /// <summary>
            /// Each factory converts into a Measurement on the stack under spec's gamut and passes
            /// its address to the wMeasurement constructor, which has to copy it because m is gone
            /// once the method returns; a null spec throws NullReferenceException at spec.native.
            /// </summary>
            public static wMeasurement fromXYZ(double X, double Y, double Z, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromXYZ(&m, X, Y, Z, spec.native);
                return new wMeasurement(&m);
            }

            public static wMeasurement fromxyY(double x, double y, double Y, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromxyY(&m, x, y, Y, spec.native);
                return new wMeasurement(&m);
            }

            public static wMeasurement fromuvprimeY(double u, double v, double Y, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromuvprimeY(&m, u, v, Y, spec.native);
                return new wMeasurement(&m);
            }

            public static wMeasurement fromTempduvY(double _temp, double _tempduv, double Y, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromTempduvY(&m, _temp, _tempduv, Y, spec.native);
                return new wMeasurement(&m);
            }

            public static wMeasurement fromnmduvY(double _nm, double _nmduv, double Y, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromnmduvY(&m, _nm, _nmduv, Y, spec.native);
                return new wMeasurement(&m);
            }

            public static wMeasurement fromRGB(double red, double green, double blue, wGamutSpec spec)
            {
                Measurement m;
                NativeMethods.Measurement_fromRGB(&m, red, green, blue, spec.native);
                return new wMeasurement(&m);
            }

            static Measurement* TcppNew(Measurement* measurement)
            {
                // Raw allocation plus a byte copy of the whole struct from measurement.
                Measurement* p = TcppNew();
                *p = *measurement;
                return p;
            }

            static Measurement* TcppNew()
            {
                // No constructor runs here, so the block holds whatever @new returned until
                // something writes it.
                return (Measurement*)NativeMethods.@new((ulong)sizeof(Measurement));
            }

            /// <summary>
            /// No native destructor is called in either case, and with bit 0 clear nothing happens,
            /// so the memory stays allocated.
            /// </summary>
            static void TcppDelete(Measurement* m, uint flags)
            {
                // Flag bit 0: free the memory as well as destroying the object.
                if ((flags & 1u) != 0)
                {
                    NativeMethods.delete(m, (ulong)sizeof(Measurement));
                }
            }

            /// <summary>
            /// Both unit conversions are done by native code; the wrapper only forwards the value.
            /// </summary>
            static double TtoNits(double FootLamberts) { return NativeMethods.toNits(FootLamberts); }

            static double TtoFootLamberts(double nits) { return NativeMethods.toFootLamberts(nits); }

            /// <summary>
            /// These getters return the native fields as stored, with no copy of the struct and no
            /// conversion.
            /// </summary>
            static double TcppgetCIE1931_x(Measurement* m) { return m->CIE1931_x; }
            static double TcppgetCIE1931_y(Measurement* m) { return m->CIE1931_y; }
            static double TcppgetBigX(Measurement* m) { return m->BigX; }
            static double TcppgetBigY(Measurement* m) { return m->BigY; }
            static double TcppgetBigZ(Measurement* m) { return m->BigZ; }
            static double TcppgetBigXRaw(Measurement* m) { return m->BigXRaw; }
            static double TcppgetBigYRaw(Measurement* m) { return m->BigYRaw; }
            static double TcppgetBigZRaw(Measurement* m) { return m->BigZRaw; }
            static double TcppgetRGB_Red(Measurement* m) { return m->RGB_Red; }
            static double TcppgetRGB_Green(Measurement* m) { return m->RGB_Green; }
            static double TcppgetRGB_Blue(Measurement* m) { return m->RGB_Blue; }
            static double TcppgetCIE1974_u(Measurement* m) { return m->CIE1976_u; }
            static double TcppgetCIE1974_v(Measurement* m) { return m->CIE1976_v; }
            static double TcppgetWavelength_nm(Measurement* m) { return m->Wavelength_nm; }
            static double TcppgetWavelength_duv(Measurement* m) { return m->Wavelength_duv; }
            static double TcppgetLab_L(Measurement* m) { return m->Lab_L; }
            static double TcppgetLab_a(Measurement* m) { return m->Lab_a; }
            static double TcppgetLAB_b(Measurement* m) { return m->Lab_b; }
            static double TcppgetLCh_C(Measurement* m) { return m->LCh_C; }
            static double TcppgetLCh_h(Measurement* m) { return m->LCh_h; }
            static double TcppgetHue(Measurement* m) { return m->Hue; }
            static double TcppgetSaturation(Measurement* m) { return m->Saturation; }
            static double TcppgetValue(Measurement* m) { return m->Value; }
            static MeasurementRange TcppgetRedRange(Measurement* m) { return m->RedRange; }
            static MeasurementRange TcppgetGreenRange(Measurement* m) { return m->GreenRange; }
            static MeasurementRange TcppgetBlueRange(Measurement* m) { return m->BlueRange; }
            static double TcppgetColorTemputure_K(Measurement* m) { return m->ColorTemperature_K; }
            static double TcppgetColorTemputure_duv(Measurement* m) { return m->ColorTemperature_duv; }
            static uint Tcpperrorcode(Measurement* m) { return m->errorcode; }
            static int TcppAveragingby(Measurement* m) { return m->Averagingby; }
            static double TcppMinX(Measurement* m) { return m->MinX; }
            static double TcppMaxX(Measurement* m) { return m->MaxX; }
            static double TcppMinY(Measurement* m) { return m->MinY; }
            static double TcppMaxY(Measurement* m) { return m->MaxY; }
            static double TcppMinZ(Measurement* m) { return m->MinZ; }
            static double TcppMaxZ(Measurement* m) { return m->MaxZ; }
        }

        public unsafe partial class wFlickerSetting
        {
            static FlickerSetting* TcppNew(FlickerSetting* s)
            {
                // Unlike the GamutSpec and Measurement copies, this copy goes through the native
                // FlickerSetting constructor that takes s.
                return NativeMethods.FlickerSetting_ctor((FlickerSetting*)NativeMethods.@new((ulong)sizeof(FlickerSetting)), s);
            }

            static FlickerSetting* TcppNew()
            {
                return NativeMethods.FlickerSetting_ctor((FlickerSetting*)NativeMethods.@new((ulong)sizeof(FlickerSetting)));
            }

            /// <summary>
            /// Runs nothing, so for a FlickerSetting only TcppDispose touches the native memory.
            /// </summary>
            static void TcppDelete(FlickerSetting* s) { }

            static void TcppDispose(FlickerSetting* s) { NativeMethods.delete(s, (ulong)sizeof(FlickerSetting)); }

            /// <summary>
            /// Frees a Range block with whatever size the caller passes, so that size has to be the
            /// one it was allocated with.
            /// </summary>
            static void TcppDelete(FlickerSetting.Range* r, uint size) { NativeMethods.delete(r, size); }

            public unsafe partial class wRange
            {
                /// <summary>
                /// Copies the given Range into memory of its own, which Dispose frees.
                /// </summary>
                public unsafe wRange(FlickerSetting.Range* range)
                {
                    // Allocates 8 bytes and copies the given Range into them byte for byte; the
                    // copy writes sizeof(FlickerSetting.Range) bytes, so the struct must fit in
                    // those 8.
                    r = (FlickerSetting.Range*)NativeMethods.@new(8UL);
                    *r = *range;
                }
            }

            public unsafe partial class wRangeCorrecionArray
            {
                static FlickerSetting.RangeCorrecionArray* TcppNew(FlickerSetting.RangeCorrecionArray* cArr)
                {
                    // The native constructor runs first, then the byte copy overwrites everything
                    // it set with cArr's contents.
                    FlickerSetting.RangeCorrecionArray* p = TcppNew();
                    *p = *cArr;
                    return p;
                }

                static FlickerSetting.RangeCorrecionArray* TcppNew()
                {
                    return NativeMethods.RangeCorrecionArray_ctor((FlickerSetting.RangeCorrecionArray*)NativeMethods.@new((ulong)sizeof(FlickerSetting.RangeCorrecionArray)));
                }

                private unsafe void Disposes()
                {
                    // Frees the block without a native destructor call; nulling cArray makes a
                    // repeated call do nothing.
                    FlickerSetting.RangeCorrecionArray* ptr = cArray;
                    if (ptr != null)
                    {
                        NativeMethods.delete(ptr, (ulong)sizeof(FlickerSetting.RangeCorrecionArray));
                        cArray = null;
                    }
                }
            }
        }
    }
}
