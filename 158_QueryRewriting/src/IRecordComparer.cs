/*
 * Comparer of ColumnRef values with separate BeginCompare and EndCompare hooks.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IRecordComparer : IComparer<ColumnRef>
	{
		void BeginCompare();

		void EndCompare();
	}
}
