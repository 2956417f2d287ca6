/*
 * Comparable list of IDataValue that is itself a value, with a sorted flag and separate key and
 * sort ordinal arrays. It shares GetLength, GetValueAt and AddFlattened with IRowList2 without
 * inheriting from it.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IValueList : System.Collections.Generic.IList<IDataValue>, System.Collections.Generic.ICollection<IDataValue>, System.Collections.Generic.IEnumerable<IDataValue>, System.Collections.IEnumerable, IDataValue
	{
		int GetLength();

		IDataValue GetValueAt(int index);

		void AddFlattened(IDataValue value);

		int CompareTo(IValueList other, IExecutionContext context);

		void SetSorted(bool sorted);

		bool IsSorted();

		int[] GetKeyOrdinals();

		int[] GetSortOrdinals();
	}
}
