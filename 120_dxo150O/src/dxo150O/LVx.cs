/*
 * Sends each item, wrapped in an LOE with O(true), to target; a null target skips it.
 */
namespace dxo150O
{
	internal sealed class LVx : LxN
	{
		private BU target = null;
		public LVx(BU output)
		{
			target = output;
		}
		public void Kz(LOW context, LVs item)
		{
			LOE wrapper;
			if (target == null)
			{
				return;
			}
			wrapper = new LOE(item);
			wrapper.O(true);
			target.mI(wrapper);
		}
	}
}
