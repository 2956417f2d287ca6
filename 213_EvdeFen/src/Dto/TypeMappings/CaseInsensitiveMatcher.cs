/*
 * Checks whether a string sequence holds a value, comparing ordinally and ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dto.TypeMappings
{
    internal static class CaseInsensitiveMatcher
	{
		public static Boolean ContainsIgnoreCase(IEnumerable<String> lsource, String item)
		{
			// A null or empty sequence returns true for any item, including a null item.
			if (lsource == null || lsource.Count() == 0)
			{
				return true;
			}
			Boolean contain = false;
			if (((new List<String>(from t in lsource where t.Equals(item, StringComparison.OrdinalIgnoreCase) select t).ToList<String>().ToArray())).Any())
			{
				contain = true;
			}
			return contain;
		}
	}
}
