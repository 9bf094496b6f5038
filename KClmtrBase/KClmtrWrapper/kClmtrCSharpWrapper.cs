/*
 * Managed IDisposable wrappers that each own one pointer to a native structure: double, float and
 * int matrices, a gamut definition, a measurement, flicker settings, and the range and correction
 * types nested in the flicker settings. Each wrapper gets its pointer in its constructor from a
 * TcppNew overload and forwards every accessor and setter to a matching Tcpp call with that
 * pointer. Nothing is cached on the managed side, so each property read goes back to the native
 * object. Release copies the pointer, hands it to the native release calls and nulls the field, so
 * a repeated Dispose does nothing. The static wMeasurement factories build a temporary REC709
 * gamut, pass it to gamut-taking overloads, and dispose it on return. Construct, use, then Dispose
 * once; after Dispose the accessors pass a null pointer.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::System.Runtime.InteropServices;
using global::System.Security.Authentication.ExtendedProtection;
using global::System.Runtime.ExceptionServices;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;

namespace KClmtrBase
{
    namespace KClmtrWrapper
    {

        public unsafe partial class wMatrixDouble : IDisposable
        {
			/// <summary>
			/// Native double matrix owned by this wrapper. Every constructor sets it from a TcppNew
			/// overload, and Disposes sets it back to null, which is how a second release is
			/// skipped.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.MatrixDouble* matrix;


            /// <summary>
            /// Hands the requested row and column counts to TcppNew and keeps the pointer it
            /// returns.
            /// </summary>
            public unsafe wMatrixDouble(uint row, uint col)
            {

				matrix = TcppNew(row, col);
            }


            /// <summary>
            /// Stores the pointer TcppNew returns for v, not v itself, so Disposes releases only
            /// the stored pointer and leaves v to its owner.
            /// </summary>
            public unsafe wMatrixDouble(KClmtrBase.KClmtrNative.MatrixDouble* v)
            {

				matrix = TcppNew(v);
            }




            public unsafe wMatrixDouble()
            {

				matrix = TcppNew();
            }

            /// <summary>
            /// Private member that runs the same release as Dispose. Because Disposes nulls the
            /// field, calling both still releases only once.
            /// </summary>
            void _wMatrixDouble()
            {

				Disposes();


            }

            /// <summary>
            /// Read from the native matrix on every access, so it reflects the latest initializeV
            /// call. Valid only while matrix is non-null, that is, before Dispose.
            /// </summary>
            public unsafe uint Row
            {
                get
                {
                    return TcppRow(matrix);
                }
            }

            public unsafe uint Column
            {
                get
                {
                    return TcppColumn(matrix);
                }
            }

            /// <summary>
            /// The field keeps the same pointer. Row and Column read afterwards report whatever the
            /// native side now holds.
            /// </summary>
            public unsafe void initializeV(uint row, uint columns)
            {

                TcppInitializeV(matrix, row, columns);
            }

			/// <summary>
			/// Copies the field to a local, checks it for null, and calls TcppDelete and then
			/// TcppDispose on that same pointer before nulling the field. A second call finds null
			/// and does nothing.
			/// </summary>
			private unsafe void Disposes()
			{

				KClmtrBase.KClmtrNative.MatrixDouble* ptr = matrix;
				if(ptr != null)
				{
					TcppDelete(ptr);
					TcppDispose(ptr);
					matrix = null;

				}
			}

			/// <summary>
			/// The disposing flag is not consulted, so every caller releases the native matrix the
			/// same way.
			/// </summary>
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			/// <summary>
			/// Releases the native matrix first, then tells the GC that no finalization is needed
			/// for this instance.
			/// </summary>
			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}






        }


        public unsafe partial class wMatrixFloat : IDisposable
        {
			/// <summary>
			/// Same ownership, null-after-release rule and release order as wMatrixDouble, using
			/// its own native calls on a MatrixFloat.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.MatrixFloat* matrix;


            public unsafe wMatrixFloat(uint row, uint col)
            {

				matrix = TcppNew(row, col);
            }

            /// <summary>
            /// As in wMatrixDouble, the wrapper keeps TcppNew's result for v, not v.
            /// </summary>
            public unsafe wMatrixFloat(KClmtrBase.KClmtrNative.MatrixFloat* v)
            {

				matrix = TcppNew(v);
            }


            public unsafe wMatrixFloat()
            {

				matrix = TcppNew();
            }

			void _wMatrixFloat()


            {

				Disposes();


			}

            /// <summary>
            /// Fresh native reads on each access; call these only before Dispose.
            /// </summary>
            public unsafe uint Row
            {
                get
                {
                    return TcppRow(matrix);
                }
            }

            public unsafe uint Column
            {
                get
                {
                    return TcppColumn(matrix);
                }
            }

            /// <summary>
            /// Resizes through the native call; the pointer held in matrix does not change.
            /// </summary>
            public unsafe void initializeV(uint row, uint columns)
            {

                TcppInitializeV(matrix, row, columns);
            }

			private unsafe void Disposes()
			{

				KClmtrBase.KClmtrNative.MatrixFloat* ptr = matrix;
				if (ptr != null)
				{
					TcppDelete(ptr);
					TcppDispose(ptr);
					matrix = null;

				}
			}


			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}






        }



        public unsafe partial class wMatrixInt : IDisposable
        {
			/// <summary>
			/// Same ownership, null-after-release rule and release order as wMatrixDouble, using
			/// its own native calls on a MatrixInt.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.MatrixInt* matrix;


            public unsafe wMatrixInt(uint row, uint col)
            {

				matrix = TcppNew(row, col);
            }

            /// <summary>
            /// Keeps TcppNew's result for v; Disposes never releases v directly.
            /// </summary>
            public unsafe wMatrixInt(KClmtrBase.KClmtrNative.MatrixInt* v)
            {

				matrix = TcppNew(v);
            }


            public unsafe wMatrixInt()
            {

				matrix = TcppNew();
            }

			void _wMatrixInt()


            {

				Disposes();


			}

            public unsafe uint Row
            {
                get
                {
                    return TcppRow(matrix);
                }
            }

            public unsafe uint Column
            {
                get
                {
                    return TcppColumn(matrix);
                }
            }

            /// <summary>
            /// Only the native dimensions change; the wrapper keeps owning the same native object.
            /// </summary>
            public unsafe void initializeV(uint row, uint columns)
            {

                TcppInitializeV(matrix, row, columns);
            }

			private unsafe void Disposes()
			{

				KClmtrBase.KClmtrNative.MatrixInt* ptr = matrix;
				if (ptr != null)
				{
					TcppDelete(ptr);
					TcppDispose(ptr);
					matrix = null;

				}
			}


			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}






        }


        public unsafe partial class wGamutSpec : IDisposable
        {
			/// <summary>
			/// Native gamut definition owned by this wrapper. Every constructor sets it from
			/// TcppNew.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.GamutSpec* gs;




            /// <summary>
            /// Private release path equivalent to Dispose; it is harmless to call both, because
            /// release is keyed on gs being non-null.
            /// </summary>
            void _wGamutSpec()
            {

				Disposes();


            }


            /// <summary>
            /// Arguments go to TcppNew in the order red, green and blue chromaticity, then white x,
            /// y and luminance; swapping any pair changes which primary gets which value.
            /// </summary>
            public unsafe wGamutSpec(double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, double whiteBigY)
            {

				gs = TcppNew(redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, whiteBigY);
            }



            public unsafe wGamutSpec(KClmtrBase.KClmtrNative.GamutSpec* _gs)
            {

				gs = TcppNew(_gs);
            }




            public unsafe wGamutSpec()
            {

				gs = TcppNew();
            }



            
            /// <summary>
            /// Forwards to the two-argument overload with 100 as the second argument, so
            /// fromCode(GamutCode.REC709) is the same as fromCode(GamutCode.REC709, 100). The
            /// caller owns the returned object and must dispose it, as the wMeasurement factories
            /// do with using.
            /// </summary>
            public static wGamutSpec fromCode(GamutCode code)
            {
				return fromCode(code, 100);
            }

            /// <summary>
            /// Returns the GamutCode that the native call reports for the current contents of gs.
            /// </summary>
            public unsafe GamutCode getCodeSpec()
            {

				return TcppgetCodeSpec(gs);
            }



            /// <summary>
            /// Each setter writes straight into the native gamut; the get methods later read back
            /// from there.
            /// </summary>
            public unsafe void setRed(double x, double y)
            {

				TcppsetRed(gs, x, y);
            }

            public unsafe void setGreen(double x, double y)
            {

				TcppsetGreen(gs, x, y);
            }

            public unsafe void setBlue(double x, double y)
            {

				TcppsetBlue(gs, x, y);
            }

            public unsafe void setWhite(double x, double y, double bigY)
            {

				TcppsetWhite(gs, x, y, bigY);
            }




            /// <summary>
            /// The caller supplies three writable double locations, for example double x, y, Y;
            /// getWhite(&amp;x, &amp;y, &amp;Y). Each getter, including the primaries, fills a bigY
            /// value as well as x and y.
            /// </summary>
            public unsafe void getWhite(double* x, double* y, double* bigY)
            {

				TcppgetWhite(gs, x, y, bigY);
            }

            public unsafe void getRed(double* x, double* y, double* bigY)
            {

				TcppgetRed(gs, x, y, bigY);
            }

            public unsafe void getGreen(double* x, double* y, double* bigY)
            {

				TcppgetGreen(gs, x, y, bigY);
            }

            public unsafe void getBlue(double* x, double* y, double* bigY)
            {

				TcppgetBlue(gs, x, y, bigY);
			}


			/// <summary>
			/// Calls Disposes whatever the flag, so explicit and other release paths behave alike.
			/// </summary>
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}







        }





        public unsafe partial class wMeasurement : IDisposable
        {
			/// <summary>
			/// Native measurement owned by this wrapper and set from TcppNew in every constructor.
			/// Every property below reads through it, so they are usable only before Dispose nulls
			/// it.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.Measurement* m;

            /// <summary>
            /// None of these properties caches a value. Each read is a separate native call on m,
            /// so two reads can differ if the native measurement changes between them.
            /// </summary>
            public unsafe double CIE1931_x
            {
                get
                {
                    return TcppgetCIE1931_x(m);
                }
            }

            public unsafe double CIE1931_y
            {
                get
                {
                    return TcppgetCIE1931_y(m);
                }
            }

            public unsafe double BigX
            {
                get
                {
                    return TcppgetBigX(m);
                }
            }

            public unsafe double BigY
            {
                get
                {
                    return TcppgetBigY(m);
                }
            }

            public unsafe double BigZ
            {
                get
                {
                    return TcppgetBigZ(m);
                }
            }

            /// <summary>
            /// The Raw values come from their own native getters, separate from BigX, BigY and
            /// BigZ.
            /// </summary>
            public unsafe double BigXRaw
            {
                get
                {
                    return TcppgetBigXRaw(m);
                }
            }

            public unsafe double BigYRaw
            {
                get
                {
                    return TcppgetBigYRaw(m);
                }
            }

            public unsafe double BigZRaw
            {
                get
                {
                    return TcppgetBigZRaw(m);
                }
            }

            public unsafe double RGB_Red
            {
                get
                {
                    return TcppgetRGB_Red(m);
                }
            }

            public unsafe double RGB_Green
            {
                get
                {
                    return TcppgetRGB_Green(m);
                }
            }

            public unsafe double RGB_Blue
            {
                get
                {
                    return TcppgetRGB_Blue(m);
                }
            }

            public unsafe double CIE1974_u
            {
                get
                {
                    return TcppgetCIE1974_u(m);
                }
            }

            public unsafe double CIE1974_v
            {
                get
                {
                    return TcppgetCIE1974_v(m);
                }
            }

            public unsafe double Wavelength_nm
            {
                get
                {
                    return TcppgetWavelength_nm(m);
                }
            }

            public unsafe double Wavelength_duv
            {
                get
                {
                    return TcppgetWavelength_duv(m);
                }
            }

            public unsafe double Lab_L
            {
                get
                {
                    return TcppgetLab_L(m);
                }
            }

            public unsafe double Lab_a
            {
                get
                {
                    return TcppgetLab_a(m);
                }
            }

            public unsafe double LAB_b
            {
                get
                {
                    return TcppgetLAB_b(m);
                }
            }

            public unsafe double LCh_C
            {
                get
                {
                    return TcppgetLCh_C(m);
                }
            }

            public unsafe double LCh_h
            {
                get
                {
                    return TcppgetLCh_h(m);
                }
            }

            public unsafe double hue
            {
                get
                {
                    return TcppgetHue(m);
                }
            }

            public unsafe double saturation
            {
                get
                {
                    return TcppgetSaturation(m);
                }
            }

            public unsafe double value
            {
                get
                {
                    return TcppgetValue(m);
                }
            }

            /// <summary>
            /// The range properties return whatever MeasurementRange value the native call reports
            /// for each channel.
            /// </summary>
            public unsafe MeasurementRange RedRange
            {
                get
                {
                    return TcppgetRedRange(m);
                }
            }

            public unsafe MeasurementRange GreenRange
            {
                get
                {
                    return TcppgetGreenRange(m);
                }
            }

            public unsafe MeasurementRange BlueRange
            {
                get
                {
                    return TcppgetBlueRange(m);
                }
            }

            public unsafe double ColorTemputure_K
            {
                get
                {
                    return TcppgetColorTemputure_K(m);
                }
            }

            public unsafe double ColorTemputure_duv
            {
                get
                {
                    return TcppgetColorTemputure_duv(m);
                }
            }

            public unsafe uint errorcode
            {
                get
                {
                    return Tcpperrorcode(m);
                }
            }

            public unsafe int Averagingby
            {
                get
                {
                    return TcppAveragingby(m);
                }
            }

            /// <summary>
            /// Each minimum and maximum is a separate native read on m.
            /// </summary>
            public unsafe double MinX
            {
                get
                {
                    return TcppMinX(m);
                }
            }

            public unsafe double MaxX
            {
                get
                {
                    return TcppMaxX(m);
                }
            }

            public unsafe double MinY
            {
                get
                {
                    return TcppMinY(m);
                }
            }

            public unsafe double MaxY
            {
                get
                {
                    return TcppMaxY(m);
                }
            }

            public unsafe double MinZ
            {
                get
                {
                    return TcppMinZ(m);
                }
            }

            public unsafe double MaxZ
            {
                get
                {
                    return TcppMaxZ(m);
                }
            }

            /// <summary>
            /// Private release path equivalent to Dispose, and idempotent because Disposes nulls m.
            /// </summary>
            void _wMeasurement()
            {

				Disposes();


            }

            /// <summary>
            /// Copies by handing the other wrapper's native pointer to TcppNew. If _m has already
            /// been disposed, its m is null and that null is what TcppNew receives.
            /// </summary>
            public unsafe wMeasurement(wMeasurement _m)
            {

				m = TcppNew(_m.m);
			}


			/// <summary>
			/// Keeps TcppNew's result for measurement, not measurement itself.
			/// </summary>
			public unsafe wMeasurement(KClmtrBase.KClmtrNative.Measurement* measurement)
            {

				m = TcppNew(measurement);
            }



            public unsafe wMeasurement()
            {

				m = TcppNew();
            }

			/// <summary>
			/// Assignment by value. It builds a temporary wrapper from the argument, copies the
			/// struct it points to into this instance's struct with a C# pointer assignment,
			/// disposes the temporary and returns this so that assignments can chain. The parameter
			/// m hides the field, which is why the target is written this.m.
			/// </summary>
			[SpecialName]
            public wMeasurement op_Assign(wMeasurement m)
            {

				wMeasurement wm = new wMeasurement(m);
				*this.m = *wm.m;
				wm.Dispose();
				return this;
			}

            /// <summary>
            /// The using declaration disposes spec when the method exits, after the four-argument
            /// overload has returned. The returned measurement must therefore not rely on spec
            /// staying alive.
            /// </summary>
            public static wMeasurement fromXYZ(double X, double Y, double Z)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromXYZ(X, Y, Z, spec);
            }

            /// <summary>
            /// Same pattern as fromXYZ: a temporary REC709 gamut lives only until this call
            /// returns.
            /// </summary>
            public static wMeasurement fromxyY(double x, double y, double Y)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromxyY(x, y, Y, spec);
            }


            public static wMeasurement fromuvprimeY(double u, double v, double Y)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromuvprimeY(u, v, Y, spec);
            }


            /// <summary>
            /// Same temporary REC709 gamut pattern; only the input quantities passed to the
            /// overload differ.
            /// </summary>
            public static wMeasurement fromTempduvY(double _temp, double _tempduv, double Y)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromTempduvY(_temp, _tempduv, Y, spec);
            }

            public static wMeasurement fromnmduvY(double _nm, double _nmduv, double Y)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromnmduvY(_nm, _nmduv, Y, spec);
            }


            /// <summary>
            /// Same temporary REC709 gamut pattern, with RGB inputs passed in red, green, blue
            /// order.
            /// </summary>
            public static wMeasurement fromRGB(double red, double green, double blue)
            {

				using wGamutSpec spec = wGamutSpec.fromCode(GamutCode.REC709);
				return fromRGB(red, green, blue, spec);
            }


            /// <summary>
            /// Pure forwarder; the conversion is done entirely by TtoNits, and toFootLamberts
            /// likewise uses TtoFootLamberts.
            /// </summary>
            public static double toNits(double FootLamberts)
            {

				return TtoNits(FootLamberts);
            }

            public static double toFootLamberts(double nits)
            {

				return TtoFootLamberts(nits);
            }


			/// <summary>
			/// Unlike the matrix wrappers, this calls only TcppDelete, with 1u and no TcppDispose.
			/// It still nulls m, so a repeated call is a no-op.
			/// </summary>
			private unsafe void Disposes()
			{

				KClmtrBase.KClmtrNative.Measurement* ptr = m;
				if (ptr != null)
				{
					TcppDelete(ptr, 1u);
					m = null;

				}
			}

			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			/// <summary>
			/// Releases the native measurement, then suppresses finalization for this instance.
			/// </summary>
			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}



        }





        public unsafe partial class wFlickerSetting : IDisposable
        {
            /// <summary>
            /// These public fields are managed values kept beside settings. The constructors and
            /// the release code here neither read nor write them.
            /// </summary>
            public int samples;
            public int speed;
            public int numberOfPeaks;
            public bool cosine;
            public bool smoothing;
            public bool JETIADiscount_DB;
            public bool JEITADiscount_Percent;
            public DecibelMode decibel;
            public PercentMode percent;
            /// <summary>
            /// Each element is its own IDisposable wrapper. Disposing this wFlickerSetting touches
            /// only settings, so the elements must be disposed separately.
            /// </summary>
            public wRangeCorrecionArray[] corrections;
			/// <summary>
			/// Native flicker settings owned by this wrapper. It is released by TcppDelete and
			/// then TcppDispose, in that order, and nulled afterwards.
			/// </summary>
			unsafe KClmtrBase.KClmtrNative.FlickerSetting* settings;



            /// <summary>
            /// Keeps TcppNew's result for s rather than s, so disposing releases only that result.
            /// </summary>
            public unsafe wFlickerSetting(KClmtrBase.KClmtrNative.FlickerSetting* s)
            {

				settings = TcppNew(s);
            }



            /// <summary>
            /// Creates a default native settings object through TcppNew; the managed fields keep
            /// their own default values.
            /// </summary>
            public unsafe wFlickerSetting()
            {

				settings = TcppNew();
            }

			void _wFlickerSetting()


            {

				Disposes();


			}

			private unsafe void Disposes()
			{

				KClmtrBase.KClmtrNative.FlickerSetting* ptr = settings;
				if (ptr != null)
				{
					TcppDelete(ptr);
					TcppDispose(ptr);
					settings = null;

				}
			}


			/// <summary>
			/// The disposing flag is ignored; release always goes through Disposes.
			/// </summary>
			[HandleProcessCorruptedStateExceptions()]
			protected virtual void Dispose(bool disposing)
			{

				Disposes();
			}

			public void Dispose()
			{

				Dispose(true);
				GC.SuppressFinalize(this);
			}



            public unsafe partial class wRange : IDisposable
            {
				/// <summary>
				/// Native Range pointer. The start property treats its first four bytes as an int.
				/// </summary>
				unsafe KClmtrBase.KClmtrNative.FlickerSetting.Range* r;



                /// <summary>
                /// Reads and writes the first int at r through a pointer cast, so setting start to
                /// 50 stores 50 in those bytes of the native Range. r must be non-null.
                /// </summary>
                public unsafe int start
                {
                    get
                    {
                        return *(int*)r;
                    }
                    set
                    {

						*(int*)r = value;
                    }
                }






                /// <summary>
                /// Private release that calls TcppDelete(r, 8u) but, unlike Dispose(bool), leaves r
                /// unchanged.
                /// </summary>
                void _wRange()


                {

					TcppDelete(r, 8u);


				}

				/// <summary>
				/// Releases r with TcppDelete(r, 8u) and then nulls it; the disposing flag is not
				/// consulted.
				/// </summary>
				[HandleProcessCorruptedStateExceptions()]
				protected virtual void Dispose(bool disposing)
				{

					TcppDelete(r, 8u);
					r = null;
				}

				public void Dispose()
				{

					Dispose(true);
					GC.SuppressFinalize(this);
				}


				
            }




            public unsafe partial class wRangeCorrecionArray : IDisposable
            {
				/// <summary>
				/// Native correction entry owned by this wrapper. Every constructor sets it from
				/// TcppNew.
				/// </summary>
				unsafe KClmtrBase.KClmtrNative.FlickerSetting.RangeCorrecionArray* cArray;



                /// <summary>
                /// Reinterprets cArray as a Range pointer, so the range is read from the start of
                /// the correction entry. Every read builds a new wRange over that same address, so
                /// writing its start changes this entry's native data.
                /// </summary>
                public unsafe wRange rangeOfHz
                {
                    get
                    {
						return new wFlickerSetting.wRange((KClmtrBase.KClmtrNative.FlickerSetting.Range*)(cArray));
					}
                }

                /// <summary>
                /// Keeps TcppNew's result for cArr, not cArr itself.
                /// </summary>
                public unsafe wRangeCorrecionArray(KClmtrBase.KClmtrNative.FlickerSetting.RangeCorrecionArray* cArr)
                {

					cArray = TcppNew(cArr);
				}



                public unsafe wRangeCorrecionArray()
                {

					cArray = TcppNew();
				}

				/// <summary>
				/// Private release path matching Dispose; both go through Disposes.
				/// </summary>
				void _wRangeCorrecionArray()


                {

					Disposes();


				}


				/// <summary>
				/// Calls Disposes regardless of disposing, so every release path is the same.
				/// </summary>
				[HandleProcessCorruptedStateExceptions()]
				protected virtual void Dispose(bool disposing)
				{

					Disposes();
				}

				/// <summary>
				/// Releases the native entry, then suppresses finalization for this instance.
				/// </summary>
				public void Dispose()
				{

					Dispose(true);
					GC.SuppressFinalize(this);
				}


			}



        }








    }



}
