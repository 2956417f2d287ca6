using System.Collections.Generic;
namespace DataProvider
{
	internal class CaseInsensitiveComparer : IComparer<string>
	{
		/// <summary>
		/// Ordinal-insensitive comparison by culture; nulls sort first.
		/// </summary>
		public int Compare(string left, string right)
		{
			int result = string.Compare(left,
				right,
				true);
			return result;
		}
	}
}
