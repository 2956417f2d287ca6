using System.Collections.Generic;

namespace EvdeFen.ODBC.Workday
{
	/// <summary>
	/// Ordinal comparison, so the order does not depend on culture.
	/// </summary>
	internal sealed class CDAppStringComparator : IComparer<string>
	{
		public int Compare(string a, string b)
		{
			int result = string.CompareOrdinal(a, b);
			return result;
		}
		public CDAppStringComparator()
		{
		}
	}
}
