/*
 * Collects rows into a list, calling l(true) on each first; G returns that same live list.
 */
namespace owo230N
{
	internal sealed class hXK : ggr
	{
		public void pv(heX b)
		{
			((heU)(object)b).l(true);
			rows.Add(b);
			rowCount++;
		}

		internal gCg<heX> G()
		{
			return rows;
		}

		private gCg<heX> rows = new gCg<heX>();

		private int rowCount = 0;
	}
}
