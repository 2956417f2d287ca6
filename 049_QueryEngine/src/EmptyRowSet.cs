/*
 * An unnamed, descending row set whose row comparison uses Compare only, with no hash ordering and
 * no weights.
 */
namespace QueryEngine
{
	internal class EmptyRowSet : RowSet
	{
		public EmptyRowSet() : base(true, "", null, null, null)
		{
		}

		public override int CompareRows(IRowCollection other, ComparerSource comparer)
		{
			return Compare(other, comparer);
		}

		protected override int CompareHash(IValue other)
		{
			return 0;
		}

		public override void AddFlattened(IValue value)
		{
			// Another empty row set is added as a single item rather than going through the
			// flattening path.
			if (value is EmptyRowSet)
			{
				Add(value);
			}
			else
			{
				base.AddFlattened(value);
			}
		}
	}
}
