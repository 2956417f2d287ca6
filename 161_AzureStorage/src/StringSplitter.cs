using System;

namespace Azure.Storage
{
	internal static class StringSplitter
	{
		/// <summary>
		/// Splits text at each separator; with removeEmpty, empty pieces (from "a,,b" or a trailing
		/// separator) are dropped.
		/// </summary>
		public static string[] e(string text, bool removeEmpty, string separator)
		{
			return text.Split(new string[] { separator }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}
	}
}
