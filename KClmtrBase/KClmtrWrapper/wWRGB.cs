/*
 * Owns a 96-byte native WRGB built by WRGB_ctor, either by default or from another WRGB pointer.
 * getNative lets callers build a native WRGB from it in their own memory. Teardown frees the block
 * with delete on either Dispose flag and then nulls the pointer.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.ExceptionServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe class wWRGB : IDisposable
	{
		private WRGB* wrgb;

		private void __dtor()
		{
			NativeMethods.delete(this.wrgb, 96UL);
		}

		public wWRGB(WRGB* WRGB)
		{
			WRGB* ptr = (WRGB*)NativeMethods.@new(96UL);
			bool constructed = false;
			try
			{
				// A null allocation leaves wrgb null. The finally block frees ptr only if
				// WRGB_ctor threw.
				this.wrgb = ptr != null ? NativeMethods.WRGB_ctor(ptr, WRGB) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 96UL);
				}
			}
		}

		public wWRGB()
		{
			WRGB* ptr = (WRGB*)NativeMethods.@new(96UL);
			bool constructed = false;
			try
			{
				this.wrgb = ptr != null ? NativeMethods.WRGB_ctor(ptr) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 96UL);
				}
			}
		}

		/// <summary>
		/// Runs WRGB_ctor at a, using this wrapper's object as the source, and returns a. a must
		/// point to at least 96 bytes of caller-owned memory, and this wrapper never frees it.
		/// </summary>
		public WRGB* getNative(WRGB* a)
		{
			NativeMethods.WRGB_ctor(a, this.wrgb);
			return a;
		}

		private void dtor_impl()
		{
			NativeMethods.delete(this.wrgb, 96UL);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				NativeMethods.delete(this.wrgb, 96UL);
			}
			else
			{
				this.dtor_impl();
			}
			// Cleared after freeing so the wrapper no longer refers to the released block.
			this.wrgb = null;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
