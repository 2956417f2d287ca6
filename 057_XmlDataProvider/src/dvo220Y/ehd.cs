/*
 * Builds an array by walking the requested table types and appending one of two static arrays for
 * each matching entry. The static constructor starts both of those arrays, and the one vC returns,
 * as empty.
 */
using ns556;

namespace dvo220Y
{
	internal class ehd : JFP
	{
		public override gnt[] ux(string catalog, string schema, string tableName, string[] tableTypes)
		{
			gnt[] array = new gnt[0];
			// A type listed twice is appended twice, and types matching neither check add nothing.
			for (int i = 0; i < tableTypes.Length; i++)
			{
				if (Jve.eA(tableTypes[i], "view"))
				{
					array = Append(array, Q);
					continue;
				}
				if (Jve.eA(tableTypes[i], "table"))
				{
					array = Append(array, o);
				}
			}
			return array;
		}

		private gnt[] Append(gnt[] first, gnt[] second)
		{
			gnt[] array = new gnt[first.Length + second.Length];
			enb.uM(first, 0, array, 0, first.Length);
			enb.uM(second, 0, array, first.Length, second.Length);
			return array;
		}

		public override gnJ[] vC(string tableName)
		{
			return x;
		}

		static ehd()
		{
			o = new gnt[0];
			Q = new gnt[0];
			x = new gnJ[0];
		}
	}
}
