/*
 * Checks whether a string occurs in a sequence, comparing ordinally and ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Annotations
{
	internal static class CaseInsensitiveLookup
	{
		public static bool ContainsIgnoreCase(IEnumerable<string> values, string candidate)
		{
			// A null or empty sequence counts as a match, so every candidate passes when there are
			// no values.
			if (values == null || values.Count() == 0)
			{
				return true;
			}
			bool result = false;
			if (values.Where((string value) => value.Equals(candidate, StringComparison.OrdinalIgnoreCase)).ToList().Any())
			{
				result = true;
			}
			return result;
		}
	}
}
