/*
 * Counts characters passed to Ds and gD while active, starting from 4096, and calls the owning
 * VBA's y once the count reaches zero or below; the parameterless gD deactivates it and restores
 * the 4096 budget.
 */
namespace dwo240f
{
	internal sealed class VBE : WM
	{
		private VBA owner;
		private bool active = false;
		private int remaining = 4096;
		internal VBE(VBA reader)
		{
			owner = reader;
		}
		public void Ds(char[] data)
		{
			if (!active)
			{
				return;
			}
			remaining -= data.Length;
			if (remaining > 0)
			{
				return;
			}
			owner.y();
		}
		public void gD(char[] data, int offset, int count)
		{
			if (!active)
			{
				return;
			}
			remaining -= count;
			if (remaining > 0)
			{
				return;
			}
			owner.y();
		}
		public void gD()
		{
			active = false;
			remaining = 4096;
		}
		public void gJ()
		{
		}
	}
}
