using KClmtrBase.KClmtrNative;
using System;

namespace KClmtrBase.KClmtrWrapper
{
	/// <summary>
	/// Carries one measurement of the continuous stream started by startMeasuring.
	/// </summary>
	public class MeasureEventArgs : EventArgs
	{
		public MeasureEventArgs(wMeasurement measurement)
		{
			this.Measurement = measurement;
		}

		public wMeasurement Measurement { get; }
	}

	/// <summary>
	/// Carries one flicker result of the stream started by startFlicker.
	/// </summary>
	public class FlickerEventArgs : EventArgs
	{
		public FlickerEventArgs(wFlicker flicker)
		{
			this.Flicker = flicker;
		}

		public wFlicker Flicker { get; }
	}

	/// <summary>
	/// Carries one counts reading of the stream started by startMeasureCounts.
	/// </summary>
	public class CountsEventArgs : EventArgs
	{
		public CountsEventArgs(wCounts counts)
		{
			this.Counts = counts;
		}

		public wCounts Counts { get; }
	}

	public unsafe partial class KClmtrWrap
	{
		public unsafe int port
		{
			get
			{
				return NativeMethods.KClmtr_getPort(this._kclmtr);
			}
			set
			{
				NativeMethods.KClmtr_setPort(this._kclmtr, value);
			}
		}

		/// <summary>
		/// Takes one measurement averaged over n samples; the native side decides the count when
		/// n is below 1.
		/// </summary>
		public unsafe wMeasurement getNextMeasurement(int n)
		{
			Measurement measurement;
			NativeMethods.KClmtr_getNextMeasurement(this._kclmtr, &measurement, n);
			return new wMeasurement(&measurement);
		}

		/// <summary>
		/// The native callbacks: each copies what it is handed and raises the matching event.
		/// </summary>
		private unsafe void printMeasure(Measurement* measurement)
		{
			this.raise_measureEvent(this, new MeasureEventArgs(new wMeasurement(measurement)));
		}

		private unsafe void printFlicker(Flicker* flicker)
		{
			this.raise_flickerEvent(this, new FlickerEventArgs(new wFlicker(flicker)));
		}

		private unsafe void printCounts(Counts* counts)
		{
			this.raise_CountsEvent(this, new CountsEventArgs(new wCounts(counts)));
		}

		private unsafe void dtor_impl()
		{
			SubClass* ptr = (SubClass*)this._kclmtr;
			if (ptr != null)
			{
				NativeMethods.SubClass_dtor(ptr);
				NativeMethods.delete(ptr, 6200UL);
				this._kclmtr = null;
			}
		}
	}
}
