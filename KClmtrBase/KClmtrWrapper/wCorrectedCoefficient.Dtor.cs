/*
 * Runs the native CorrectedCoefficient destructor, frees its 40-byte block, then nulls coeff so
 * repeats do nothing.
 */
using KClmtrBase.KClmtrNative;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe partial class wCorrectedCoefficient
	{
		private void dtor_impl()
		{
			CorrectedCoefficient* ptr = this.coeff;
			if (ptr != null)
			{
				NativeMethods.CorrectedCoefficient_dtor(ptr);
				NativeMethods.delete(ptr, 40UL);
				this.coeff = null;
			}
		}
	}
}
