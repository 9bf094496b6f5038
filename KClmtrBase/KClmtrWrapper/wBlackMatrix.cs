/*
 * Owns a 160-byte native BlackMatrix. The constructor allocates the block and runs
 * BlackMatrix_ctor in it, and teardown gives the block back with delete. Dispose frees it on
 * either flag value and then nulls the pointer.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.ExceptionServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe class wBlackMatrix : IDisposable
	{
		private BlackMatrix* blackMatrix;

		public wBlackMatrix()
		{
			BlackMatrix* ptr = (BlackMatrix*)NativeMethods.@new(160UL);
			bool constructed = false;
			try
			{
				// If the allocation is null, blackMatrix stays null and no exception is raised.
				this.blackMatrix = ptr != null ? NativeMethods.BlackMatrix_ctor(ptr) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 160UL);
				}
			}
		}

		private void __dtor()
		{
			NativeMethods.delete(this.blackMatrix, 160UL);
		}

		private void dtor_impl()
		{
			NativeMethods.delete(this.blackMatrix, 160UL);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				NativeMethods.delete(this.blackMatrix, 160UL);
			}
			else
			{
				this.dtor_impl();
			}
			// Cleared after freeing so the wrapper no longer points at the released block.
			this.blackMatrix = null;
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
