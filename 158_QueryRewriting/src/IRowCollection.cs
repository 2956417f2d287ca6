/*
 * Row list with a clearable flag and a link back to its owning IRowList.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IRowCollection : IRowList2, IList<IDataValue>, ICollection<IDataValue>, IEnumerable<IDataValue>, System.Collections.IEnumerable
	{
		bool IsFlagged();

		void ClearFlag();

		IRowList GetOwner();
	}
}
