/*
 * Sorts strings shorter first and compares equal-length strings with string.CompareTo, so a key
 * like "B" comes before "AA" because length 1 < 2.
 */
using System.Collections;
using System;

using lordaro;

namespace lordaro
{
	internal sealed class ColumnNameComparer : System.Collections.IComparer
	{
		public int Compare(object a, object b)
		{
			string from = (string)a;
			string to = (string)b;
			int result;
			if (from.Length != to.Length)
			{
				if (from.Length > to.Length)
				{
					result = 1;
				}
				else
				{
					result = -1;
				}
			}
			else
			{
				result = from.CompareTo(to);
			}
			return result;
		}
	}

}
