/*
 * Turns each fetched source row into exactly one output row. Each column is chosen as a running
 * row number, a direct source value, or a value read by path from the item at the mapping's
 * dynamic index.
 */
namespace rcp220p 
{
	internal sealed class FNK : FNm, Rg
	{
		// Running row number.
		private int rowNumber = 0;

		public FNK(FhL owner, ColumnMapping mapping, string statement, FRX metadata) : base(owner, mapping, statement, metadata)
		{
		}

		protected internal override void gB(Wjh<object[]> rows, object[] source)
		{
			int collectionIndex = this.g.m();
			object[] row        = new object[this.g.r()];
			object item         = source[collectionIndex];
			
			for (int column = 0; column < row.Length; column++)
			{
				int index     = this.g.v(column);
				object[] path = this.g.H(column);

				object value;
				if (index == ColumnMapping.O)
				{
					// rowNumber lives as long as this object, so the count keeps rising across
					// fetched pages.
					value = ++rowNumber;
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
