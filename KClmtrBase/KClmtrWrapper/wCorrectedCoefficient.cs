/*
 * Owns a 40-byte native CorrectedCoefficient built by CorrectedCoefficient_ctor. Dispose and
 * __dtor both route teardown through dtor_impl.
 */
using KClmtrBase.KClmtrNative;
using System;
using System.Runtime.ExceptionServices;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe partial class wCorrectedCoefficient : IDisposable
	{
		private CorrectedCoefficient* coeff;

		public wMatrixDouble ColorMatrix
		{
			get
			{
				// Reinterprets the coefficient pointer as MatrixDouble* and wraps it. Each read
				// creates a new wMatrixDouble.
				return new wMatrixDouble((MatrixDouble*)this.coeff);
			}
		}

		public wCorrectedCoefficient()
		{
			CorrectedCoefficient* ptr = (CorrectedCoefficient*)NativeMethods.@new(40UL);
			bool constructed = false;
			try
			{
				this.coeff = ptr != null ? NativeMethods.CorrectedCoefficient_ctor(ptr) : null;
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					NativeMethods.delete(ptr, 40UL);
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
			// The disposing flag is ignored here.
			this.dtor_impl();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
