/*
 * Orders ColumnInfo items ascending by w(), returning x.w() minus y.w().
 */
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class ByWeightComparer : IComparer<ColumnInfo>
	{
		public int Compare(ColumnInfo x, ColumnInfo y)
		{
			return x.w() - y.w();
		}
	}
}
