/*
 * Mutable row result with a count, an emptiness check, bulk add, clear, and trimming to a count.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IJoinResult
	{
		int GetRowCount();

		bool HasNoRows();

		void AddRow(IRowList2 row);

		void AddRows(ICollection<IRowList2> rows);

		void ClearRows();

		ICollection<IRowList2> GetRows();

		void TrimRows(int count);
	}
}
