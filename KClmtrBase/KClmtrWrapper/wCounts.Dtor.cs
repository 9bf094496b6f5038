using KClmtrBase.KClmtrNative;

namespace KClmtrBase.KClmtrWrapper
{
	public unsafe partial class wCounts
	{
		private void dtor_impl()
		{
			Counts* ptr = this.counts;
			// counts is null when allocation failed or after an earlier disposal.
			if (ptr != null)
			{
				NativeMethods.delete(ptr, 48UL);
				this.counts = null;
			}
		}
	}
}
