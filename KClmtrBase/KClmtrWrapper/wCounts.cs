/*
 * Owns a 48-byte native Counts block, built either by default or from another Counts pointer. Its
 * readings are exposed through read-only properties, each of which calls a native getter on every
 * read. Teardown goes through dtor_impl for both Dispose and __dtor.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.ExceptionServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe partial class wCounts : IDisposable
	{
		private Counts* counts;

		public int Th1
		{
			get
			{
				return NativeMethods.Counts_getTh1(this.counts);
			}
		}

		public int Th2
		{
			get
			{
				return NativeMethods.Counts_getTh2(this.counts);
			}
		}

		public int Therm
		{
			get
			{
				return NativeMethods.Counts_getTherm(this.counts);
			}
		}

		public MeasurementRange RedRange
		{
			get
			{
				return NativeMethods.Counts_getRedRange(this.counts);
			}
		}

		public MeasurementRange GreenRange
		{
			get
			{
				return NativeMethods.Counts_getGreenRange(this.counts);
			}
		}

		public MeasurementRange BlueRange
		{
			get
			{
				return NativeMethods.Counts_getBlueRange(this.counts);
			}
		}

		/// <summary>
		/// Raw native error code, returned as is without any interpretation.
		/// </summary>
		public uint ErrorCode
		{
			get
			{
				return NativeMethods.Counts_getErrorCode(this.counts);
			}
		}

		/// <summary>
		/// Allocates its own 48-byte block. other is only passed to Counts_ctor and is never
		/// stored, so this wrapper frees only its own block.
		/// </summary>
		public wCounts(Counts* other)
		{
			Counts* ptr = (Counts*)NativeMethods.@new(48UL);
			bool constructed = false;
			try
			{
				// A null allocation leaves counts null without raising an exception. If
				// Counts_ctor throws, the finally block frees ptr.
				this.counts = ptr != null ? NativeMethods.Counts_ctor(ptr, other) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 48UL);
				}
			}
		}

		public wCounts()
		{
			Counts* ptr = (Counts*)NativeMethods.@new(48UL);
			bool constructed = false;
			try
			{
				this.counts = ptr != null ? NativeMethods.Counts_ctor(ptr) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 48UL);
				}
			}
		}

		private void __dtor()
		{
			this.dtor_impl();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// Both disposal paths do the same teardown, because disposing is never read.
			this.dtor_impl();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
