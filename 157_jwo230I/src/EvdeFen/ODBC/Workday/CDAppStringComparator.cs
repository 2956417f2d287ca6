/*
 * Orders strings by ordinal character code, as used to sort data-source ids.
 */
using System.Collections.Generic;

namespace EvdeFen.ODBC.Workday
{
	internal sealed class CDAppStringComparator : IComparer<string>
	{
		public int Compare(string a, string b)
		{
			return string.CompareOrdinal(a, b);
		}
		public CDAppStringComparator()
		{
		}
	}
}
