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
				// Reinterprets the coefficient object as a MatrixDouble. This relies on the colour
				// matrix starting at offset zero of the native object.
				return new wMatrixDouble((MatrixDouble*)this.coeff);
			}
		}

		public wCorrectedCoefficient()
		{
			// The 40 bytes here must match the size used when the object is deleted.
			CorrectedCoefficient* ptr = (CorrectedCoefficient*)NativeMethods.@new(40UL);
			bool flag = false;
			CorrectedCoefficient* ptr2;
			try
			{
				if (ptr != null)
				{
					ptr2 = NativeMethods.CorrectedCoefficient_ctor(ptr);
					flag = true;
				}
				else
				{
					ptr2 = null;
					flag = true;
				}
			}
			finally
			{
				// Freed only when CorrectedCoefficient_ctor throws.
				if (!flag)
				{
					NativeMethods.delete(ptr, 40UL);
				}
			}
			this.coeff = ptr2;
		}

		private void __dtor()
		{
			this.dtor_impl();
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			this.dtor_impl();
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
