/*
 * String-keyed cache of Qmx items that calls x() on an item as it is evicted and on every item
 * when the cache is cleared.
 */
namespace pelnefen
{
	internal class Qhc : Qhs<Qmx>
	{
		public Qhc(int capacity) : base(capacity)
		{
		}

		protected internal override void tU(string key)
		{
			Qmx item = P(key);
			bool flag = item != null;
			if (flag)
			{
				item.x();
			}
		}

		protected internal override void ta(FFj<string, Qmx> items)
		{
			foreach (var current in items.F())
			{
				current.x();
			}
		}
	}
}
