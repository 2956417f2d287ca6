/*
 * Row contract layered on IRowList2 that can be pointed at another source row, invalidated and
 * asked for an int version.
 */
using System.Collections.Generic;

namespace QueryRewriting {
	internal interface ICachedRow : IRowList2, IList<IDataValue>, ICollection<IDataValue>, IEnumerable<IDataValue>, System.Collections.IEnumerable
	{
		void Invalidate();

		IRowList2 GetSource();

		void SetSource(IRowList2 source);

		int GetHashCode();

		int GetVersion();
	}
}
