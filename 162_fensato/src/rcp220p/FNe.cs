/*
 * Expands the collection held at the mapping's dynamic index into one output row per element. The
 * collection may be a decoded set, a map or a plain array, and each row is then filled column by
 * column like FNK does.
 */
namespace rcp220p 
{
	internal sealed class FNe : FNm, Rg
	{
		static internal byte[] ax;

		public FNe(FhL owner, ColumnMapping mapping, string statement, FRX metadata) : base(owner, mapping, statement, metadata)
		{
		}

		protected internal override void gB(Wjh<object[]> rows, object[] source)
		{
			int collectionIndex = this.g.m();
 			object[] items = null;

			if (source[collectionIndex] is DecodedSet)
			{
				items = ((DecodedSet) source[collectionIndex]).k;
			} 
			else if (source[collectionIndex] is TXQ)
			{
				TXQ map = (TXQ) source[collectionIndex];

				// Each map entry becomes a two-element {key, entry} array, in the order hC yields
				// the keys.
				items = new object[map.hR()];
				int position = 0;
				TXU keys = map.hC();
				while (keys.ha())
				{
					object key = keys.hh();
					object entry = map.L(key);

					items[position++] = new object[]{key, entry};
				}
			} 
			else
			{
				items = (object[]) source[collectionIndex];
			}

			// A null collection produces no rows, and so does an empty one, so that source row
			// drops out of the result.
			for (int itemIndex = 0; items != null && itemIndex < items.Length; itemIndex++)
			{
				object item = items[itemIndex];
				object[] row = new object[this.g.r()];
				for (int column = 0; column < row.Length; column++)
				{
					int index     = this.g.v(column);
					object[] path = this.g.H(column);
					object value;

					if (index == ColumnMapping.O)
					{
						// Row numbers restart for each source row: elements 0, 1, 2 get 1, 2, 3.
						value = (itemIndex + 1);
					}
					else if (path.Length == 0)
					{
						value = source[index];
					}
					else
					{
						value = FRU.v(path, item);
					}

					row[column] = value;
				}
				rows.Add(row);
			}
		}
	}
}
