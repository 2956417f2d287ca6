/*
 * Orders JYD entries so that those flagged first come before the rest. Ties are broken by
 * lower-cased name through LA.NH.
 */
using System;

namespace dwo240f
{
	internal class JYD : System.Collections.IComparer
	{
		private readonly bool first;
		private readonly string name;

		public int Compare(object x, object y)
		{
			int result;
			if (x is JYD && y is JYD)
			{
				JYD left = (JYD) x;
				JYD right = (JYD) y;
				if (left.first && !right.first)
				{
					result = -1;
				}
				else if (!left.first && right.first)
				{
					result = 1;
				}
				else
				{
					string leftName = left.n().ToLower();
					string rightName = right.n().ToLower();
					result = LA.NH(leftName, rightName);
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public string n()
		{
			string value = name;
			return value;
		}
	}
}
