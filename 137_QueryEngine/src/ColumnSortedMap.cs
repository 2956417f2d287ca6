/*
 * Sorted map from column reference to column reference. Its default ColumnComparer puts root
 * references first, then orders by tag and finally by key name, both case-insensitively.
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal class ColumnSortedMap : ComparableSortedMap<ColumnReference2,ColumnReference2>
	{
		public sealed class ColumnComparer : IComparer<ColumnReference2>
		{
			public int Compare(ColumnReference2 left, ColumnReference2 right)
			{
				// A root on either side ends the comparison: -1 when the left is root, otherwise
				// 1.
				bool f = !left.IsRoot() && !right.IsRoot();
				if (!f)
				{
					return left.IsRoot() ? -1 : 1;
				}

				int result = IdentifierUtil.CompareCaseInsensitive(left.GetTag(), right.GetTag());

				f = result == 0;
				if (!f)
				{
					return result;
				}

				return IdentifierUtil.CompareCaseInsensitive(left.GetKey().GetName(), right.GetKey().GetName());
			}
		}

		
		public ColumnSortedMap() : base(DefaultComparer)
		{
		}

		
		private static ColumnComparer DefaultComparer = new ColumnComparer();
	}
}
