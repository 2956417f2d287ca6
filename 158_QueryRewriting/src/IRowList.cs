/*
 * Value list of rows whose Copy takes a deep flag.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface IRowList : IValueList, IList<IDataValue>, ICollection<IDataValue>, IEnumerable<IDataValue>, System.Collections.IEnumerable, IDataValue
	{
		IRowList Copy(bool deep);
	}
}
