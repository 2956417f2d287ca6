/*
 * Keyed, sorted collection of CatalogItem, ordered by M() then y() and keyed by y(). Only
 * CatalogName is mapped as a field, and other names give "".
 */
namespace QueryEngine
{
	// カタログの配列を表します。
	class FunctionCollection
		: ColumnCollectionBase<CatalogItem>
	{
		public FunctionCollection()
			: base(new CatalogItem[] { })
		{
		}

		public override int Compare(CatalogItem sa, CatalogItem sb)
		{
			// A pair with a null side compares as equal.
			if (sa != null && sb != null)
			{
				int cr = L(sa.M(), sb.M());
				if (cr != 0)
				{
					return cr;
				}
				return L(sa.y(), sb.y());
			}
			else
			{
				return 0;
			}
		}

		protected internal override string GetKey(CatalogItem e)
		{
			string key = e.y();
			return key;
		}

		protected internal override string GetFieldValue(CatalogItem e, string fieldName)
		{
			if (StringHelper.mK("CatalogName", fieldName))
				return e.M();
			return "";
		}
	}
}
