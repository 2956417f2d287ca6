/*
 * Collects items, marking each through ICl.e(true). Q hands back the gathered list and starts a
 * new one, while count keeps growing.
 */
namespace ljo230d
{
	internal class CCa : CCr
	{
		private Car<ICF> items = new Car<ICF>();

		private int count = 0;

		public void vn(ICF item)
		{
			((ICl)item).e(true);
			this.items.Add(item);
			this.count++;
		}

		internal Car<ICF> V()
		{
			return this.items;
		}

		internal Car<ICF> Q()
		{
			Car<ICF> current = this.items;
			this.items = new Car<ICF>();
			return current;
		}
	}
}
