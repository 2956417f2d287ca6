/*
 * Row collection that also exposes the rows it contains as a ValueList.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IRowSet : IRowCollection, IRowList2, IList<IDataValue>, ICollection<IDataValue>, IEnumerable<IDataValue>, System.Collections.IEnumerable
	{
		ValueList<IRowList2> GetRows();
	}
}
