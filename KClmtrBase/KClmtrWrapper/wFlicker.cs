/*
 * Owns a 192-byte native Flicker and exposes its results. Scalar properties return native values
 * directly. Each matrix-valued or settings property builds a new wrapper, on every read, around
 * the pointer its native getter returns. Teardown runs Flicker_dtor before delete and then nulls
 * the pointer, so a second Dispose does nothing. Dispose reaches dtor_impl through __dtor.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.ExceptionServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe class wFlicker : IDisposable
	{
		/// <summary>
		/// Null when the allocation returned null and after teardown. dtor_impl checks for null
		/// before destroying.
		/// </summary>
		private Flicker* f;

		public double BigY
		{
			get
			{
				return NativeMethods.Flicker_getBigY(this.f);
			}
		}

		public MeasurementRange Range
		{
			get
			{
				return NativeMethods.Flicker_getRange(this.f);
			}
		}

		/// <summary>
		/// Each read creates a new wMatrixDouble, so store the result rather than reading the
		/// property repeatedly in a loop.
		/// </summary>
		public wMatrixDouble PeakFrequencyPercent
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getPeakFrequencyPercent(this.f));
			}
		}

		public wMatrixDouble PeakFrequencyDB
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getPeakFrequencyDB(this.f));
			}
		}

		public wMatrixDouble FlickerDB
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getFlickerDB(this.f));
			}
		}

		public wMatrixDouble FlickerPercent
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getFlickerPercent(this.f));
			}
		}

		public wMatrixDouble Counts
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getCounts(this.f));
			}
		}

		public wMatrixDouble Nits
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getNits(this.f));
			}
		}

		public wMatrixDouble Amplitude
		{
			get
			{
				return new wMatrixDouble(NativeMethods.Flicker_getAmplitude(this.f));
			}
		}

		public uint ErrorCode
		{
			get
			{
				return NativeMethods.Flicker_getErrorCode(this.f);
			}
		}

		public wFlickerSetting FlickerSetting
		{
			get
			{
				return new wFlickerSetting(NativeMethods.Flicker_getFlickerSetting(this.f));
			}
		}

		/// <summary>
		/// flicker is only passed to Flicker_ctor and never stored. f always refers to this
		/// wrapper's own freshly allocated block.
		/// </summary>
		public wFlicker(Flicker* flicker)
		{
			Flicker* ptr = (Flicker*)NativeMethods.@new(192UL);
			bool constructed = false;
			try
			{
				this.f = ptr != null ? NativeMethods.Flicker_ctor(ptr, flicker) : null;
				constructed = true;
			}
			finally
			{
				// constructed stays false only if Flicker_ctor throws, and only then is the raw block
				// freed. A null allocation leaves f null.
				if (!constructed)
				{
					NativeMethods.delete(ptr, 192UL);
				}
			}
		}

		public wFlicker()
		{
			Flicker* ptr = (Flicker*)NativeMethods.@new(192UL);
			bool constructed = false;
			try
			{
				// The default constructor follows the same pattern: the block is freed only when
				// Flicker_ctor throws.
				this.f = ptr != null ? NativeMethods.Flicker_ctor(ptr) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 192UL);
				}
			}
		}

		private void __dtor()
		{
			this.dtor_impl();
		}

		private void dtor_impl()
		{
			Flicker* ptr = this.f;
			// f is null when allocation failed or after an earlier disposal, so there is nothing to destroy.
			if (ptr != null)
			{
				// The native destructor runs while the block is still allocated. delete then
				// releases the 192 bytes.
				NativeMethods.Flicker_dtor(ptr);
				NativeMethods.delete(ptr, 192UL);
				// Clearing f means a repeated Dispose or __dtor call hits the null check and
				// returns.
				this.f = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Reaches dtor_impl through __dtor whatever the disposing flag says.
			this.__dtor();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
