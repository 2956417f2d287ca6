/*
 * List of a hashtable's keys that compares two keys by the int rank each one maps to.
 */
using System;
using System.Collections;

namespace obdevan
{
	internal sealed class RankedKeyList : mb<string>
	{
		private Hashtable ranks = null;

		public RankedKeyList(Hashtable keyRanks)
			: base(new string[0])
		{
			IEnumerator enumerator = keyRanks.Keys.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					// Keys are added in the hashtable's own enumeration order.
					N.Add((string)current);
				}
			}
			finally
			{
				if (enumerator is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			ranks = keyRanks;
		}

		public override int YB(string c, string d)
		{
			// Both keys must be in the table with int values, since a missing key gives null and
			// the cast throws. Ranks 3 and 7 give -1.
			int rank = (int)ranks[c];
			int otherRank = (int)ranks[d];
			if (rank > otherRank)
			{
				return 1;
			}
			if (rank < otherRank)
			{
				return -1;
			}
			return 0;
		}

		protected internal override string iH(string c)
		{
			string result = null;
			return result;
		}
	}
}
