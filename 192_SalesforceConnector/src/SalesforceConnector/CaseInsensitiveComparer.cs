using System.Collections.Generic;

namespace SalesforceConnector
{
	// Compares strings character by character, ignoring case; shorter strings sort first.
	internal sealed class CaseInsensitiveComparer : IComparer<string>
	{
		public int Compare(string x, string y)
		{
			for (int i = 0; i < x.Length && i < y.Length; i++)
			{
				int diff = x.ToLower()[i] - y.ToLower()[i];
				if (diff != 0)
				{
					return diff;
				}
			}

			if (x.Length > y.Length)
			{
				return 1;
			}
			if (x.Length < y.Length)
			{
				return -1;
			}
			return 0;
		}
	}
}
