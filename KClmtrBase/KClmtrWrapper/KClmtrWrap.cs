/*
 * Wraps a native colorimeter object in a managed class. The constructor allocates a 6200-byte
 * native block and builds a SubClass in it, passing three managed callbacks, then keeps the result
 * as a KClmtr pointer. Every property and method forwards to a NativeMethods call on that one
 * pointer, so they all share its native state. The three callback delegates sit in fields next to
 * three event backing fields, whose add and remove accessors lock on the instance. Dispose hands
 * teardown to dtor_impl whatever the disposing flag says.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe partial class KClmtrWrap : IDisposable
	{
		/// <summary>
		/// Backing delegate for measureEvent. It is null until a handler is added, and
		/// raise_measureEvent treats null as having no subscribers.
		/// </summary>
		private EventHandler<MeasureEventArgs> measureEventHandler;

		private EventHandler<FlickerEventArgs> flickerEventHandler;

		private EventHandler<CountsEventArgs> countsEventHandler;

		/// <summary>
		/// The native object that every NativeMethods call below receives as its first argument. It
		/// is set once in the constructor and stays null if the native allocation returned null.
		/// </summary>
		private unsafe KClmtr* _kclmtr;

		/// <summary>
		/// The callbacks handed to the native SubClass, kept alive as long as this wrapper.
		/// </summary>
		private DelMeasure measure;

		private DelFlicker flicker;

		private DelCounts counts;

		public event EventHandler<MeasureEventArgs> measureEvent
		{
			// Synchronized locks on this wrapper instance, so concurrent subscribe and unsubscribe
			// calls cannot interleave between Combine and the field write and lose a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Combine returns a new multicast delegate. Starting from null it yields just
				// value, so the first subscription needs no special case.
				this.measureEventHandler = (EventHandler<MeasureEventArgs>)Delegate.Combine(this.measureEventHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				// Remove drops the last occurrence of value. Removing the only handler sets the
				// field back to null, and removing a handler that was never added leaves the field
				// unchanged.
				this.measureEventHandler = (EventHandler<MeasureEventArgs>)Delegate.Remove(this.measureEventHandler, value);
			}
		}

		[SpecialName]
		protected void raise_measureEvent(object sender, MeasureEventArgs e)
		{
			// The null-conditional call reads the field once, so an unsubscribe on another thread
			// between the check and the call cannot lead to invoking null.
			this.measureEventHandler?.Invoke(sender, e);
		}

		/// <summary>
		/// Uses the same locked add/remove pattern as measureEvent, with its own backing field.
		/// </summary>
		public event EventHandler<FlickerEventArgs> flickerEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.flickerEventHandler = (EventHandler<FlickerEventArgs>)Delegate.Combine(this.flickerEventHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.flickerEventHandler = (EventHandler<FlickerEventArgs>)Delegate.Remove(this.flickerEventHandler, value);
			}
		}

		[SpecialName]
		protected void raise_flickerEvent(object sender, FlickerEventArgs e)
		{
			this.flickerEventHandler?.Invoke(sender, e);
		}

		/// <summary>
		/// The event name is capitalised unlike the other two, so subscribers must use CountsEvent.
		/// </summary>
		public event EventHandler<CountsEventArgs> CountsEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.countsEventHandler = (EventHandler<CountsEventArgs>)Delegate.Combine(this.countsEventHandler, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.countsEventHandler = (EventHandler<CountsEventArgs>)Delegate.Remove(this.countsEventHandler, value);
			}
		}

		[SpecialName]
		protected void raise_CountsEvent(object sender, CountsEventArgs e)
		{
			this.countsEventHandler?.Invoke(sender, e);
		}

		public unsafe KClmtrWrap()
		{
			// The delegates are created before the native constructor runs, because SubClass_ctor
			// takes them as arguments.
			this.measure = new DelMeasure(printMeasure);
			this.flicker = new DelFlicker(printFlicker);
			this.counts = new DelCounts(printCounts);
			// Raw 6200-byte block from the native allocator. The same size is given to delete if
			// construction throws.
			SubClass* ptr = (SubClass*)NativeMethods.@new(6200UL);
			// Becomes true only once SubClass_ctor has returned, which lets the finally block tell
			// a throwing native constructor apart from a normal return.
			bool constructed = false;
			try
			{
				// A null allocation does not count as failure: _kclmtr becomes null and no
				// exception is raised. The SubClass pointer that comes back is used as a KClmtr*
				// by all later calls.
				this._kclmtr = (KClmtr*)(ptr != null ? NativeMethods.SubClass_ctor(ptr, this.measure, this.flicker, this.counts) : null);
				constructed = true;
			}
			finally
			{
				// The raw block is freed only when SubClass_ctor threw, so the failed allocation
				// is not leaked. The exception then carries on to the caller.
				if (!constructed)
				{
					NativeMethods.delete(ptr, 6200UL);
				}
			}
		}

		/// <summary>
		/// Forwards to dtor_impl, the same teardown that Dispose uses.
		/// </summary>
		private void __dtor()
		{
			this.dtor_impl();
		}

		/// <summary>
		/// Write-only, since there is no getter. The aiming-light state cannot be read back through
		/// this wrapper.
		/// </summary>
		public unsafe bool AimingLights
		{
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setAimingLights(this._kclmtr, value);
			}
		}

		public unsafe int Range
		{
			get
			{
				return NativeMethods.KClmtr_getRange(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setRange(this._kclmtr, value);
			}
		}

		public unsafe bool isPortOpen
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_isPortOpen(this._kclmtr);
			}
		}

		public unsafe bool ZeroNoise
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_getZeroNoise(this._kclmtr);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setZeroNoise(this._kclmtr, value);
			}
		}

		public unsafe int CalFileID
		{
			get
			{
				return NativeMethods.KClmtr_getCalFileID(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setCalFileID(this._kclmtr, value);
			}
		}

		public unsafe bool FFT_Cosine
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_getFFT_Cosine(this._kclmtr);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setFFT_Cosine(this._kclmtr, value);
			}
		}

		public unsafe bool FFT_Smoothing
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_getFFT_Smoothing(this._kclmtr);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setFFT_Smoothing(this._kclmtr, value);
			}
		}

		public unsafe int FFT_samples
		{
			get
			{
				return NativeMethods.KClmtr_getFFT_samples(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setFFT_samples(this._kclmtr, value);
			}
		}

		public unsafe bool FFT_DBJEITA_Discount
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_getFFT_DBJEITA_Discount(this._kclmtr);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setFFT_DBJEITA_Discount(this._kclmtr, value);
			}
		}

		public unsafe bool FFT_PercentJEITA_Discount
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_getFFT_PercentJEITA_Discount(this._kclmtr);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				NativeMethods.KClmtr_setFFT_PercentJEITA_Discount(this._kclmtr, value);
			}
		}

		public unsafe PercentMode FFT_PercentMode
		{
			get
			{
				return NativeMethods.KClmtr_getFFT_PercentMode(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setFFT_PercentMode(this._kclmtr, value);
			}
		}

		public unsafe DecibelMode FFT_DBMode
		{
			get
			{
				return NativeMethods.KClmtr_getFFT_DBMode(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setFFT_DBMode(this._kclmtr, value);
			}
		}

		public unsafe bool isFlickering
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_isFlickering(this._kclmtr);
			}
		}

		public unsafe int FFT_numberOfPeaks
		{
			get
			{
				return NativeMethods.KClmtr_getFFT_numberOfPeaks(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setFFT_numberOfPeaks(this._kclmtr, value);
			}
		}

		public unsafe int MaxAverageCount
		{
			get
			{
				return NativeMethods.KClmtr_getMaxAverageCount(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setMaxAverageCount(this._kclmtr, value);
			}
		}

		public unsafe bool isMeasure
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_isMeasure(this._kclmtr);
			}
		}

		public unsafe SpeedMode MeasureSpeedMode
		{
			get
			{
				return NativeMethods.KClmtr_getMeasureSpeedMode(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setMeasureSpeedMode(this._kclmtr, value);
			}
		}

		public unsafe void startMeasuring()
		{
			NativeMethods.KClmtr_startMeasuring(this._kclmtr);
		}

		public unsafe void stopMeasuring()
		{
			NativeMethods.KClmtr_stopMeasuring(this._kclmtr);
		}

		public unsafe bool isMeasureCounts
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return NativeMethods.KClmtr_isMeasureCounts(this._kclmtr);
			}
		}

		public unsafe void startMeasureCounts()
		{
			NativeMethods.KClmtr_startMeasureCounts(this._kclmtr);
		}

		public unsafe void stopMeasureCounts()
		{
			NativeMethods.KClmtr_stopMeasureCounts(this._kclmtr);
		}

		/// <summary>
		/// The native int result is passed straight through, and nothing here checks it.
		/// </summary>
		public unsafe int deleteCalFile(int CalFileID)
		{
			return NativeMethods.KClmtr_deleteCalFile(this._kclmtr, CalFileID);
		}

		/// <summary>
		/// The int result from the native start call is returned unchecked.
		/// </summary>
		public unsafe int startFlicker()
		{
			return NativeMethods.KClmtr_startFlicker(this._kclmtr);
		}

		public unsafe void stopFlicker()
		{
			NativeMethods.KClmtr_stopFlicker(this._kclmtr);
		}

		/// <summary>
		/// The native connect takes no port argument and uses whatever port the object already
		/// holds.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool connect()
		{
			return NativeMethods.KClmtr_connect(this._kclmtr);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe bool connect(int thePort)
		{
			// thePort is stored in port before the connect call, because the native connect call
			// itself takes no port.
			this.port = thePort;
			return NativeMethods.KClmtr_connect(this._kclmtr);
		}

		public unsafe void closePort()
		{
			NativeMethods.KClmtr_closePort(this._kclmtr);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// The disposing flag is not consulted, so the explicit path and the finalizer-style
			// path run the same dtor_impl.
			this.dtor_impl();
		}

		public void Dispose()
		{
			// Teardown runs first. SuppressFinalize then tells the GC not to run a finalizer for
			// this object.
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
