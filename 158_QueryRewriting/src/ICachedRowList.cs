/*
 * Row-list contract that adds a comparison under an execution context, cloning, and merging with
 * another list of the same kind.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface ICachedRowList : IRowList2, IList<IDataValue>, ICollection<IDataValue>, IEnumerable<IDataValue>, System.Collections.IEnumerable
	{
		int CompareTo(ICachedRowList other, IExecutionContext context);

		ICachedRowList CloneList();

		void Merge(ICachedRowList other);
	}
}
