/*
 * Answers table, view and column lookups from static arrays that start empty and are never filled
 * here, so every lookup yields an empty result.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace djo220Y
{
	internal class Lxk : bnI
	{
		private static OIP[] tables = new OIP[0];

		private static OIP[] views = new OIP[0];

		private static OIr[] emptyColumns = new OIr[0];

		public override OIP[] IK(string catalog, string schema, string tableName, string[] tableTypes)
		{
			OIP[] oIP = new OIP[0];
			// A type matching neither check adds nothing, and a repeated type adds its array
			// again.
			for (int i = 0; i < tableTypes.Length; i++)
			{
				bool flag = bsM.Pv(tableTypes[i], "view");
				if (flag)
				{
					oIP = CombineArrays(oIP, views);
				}
				else
				{
					flag = bsM.Pv(tableTypes[i], "table");
					if (flag)
					{
						oIP = CombineArrays(oIP, tables);
					}
				}
			}
			return oIP;
		}

		private OIP[] CombineArrays(OIP[] first, OIP[] second)
		{
			// The result is sized to hold both inputs, e.g. 2 and 3 entries give 5.
			OIP[] array = new OIP[first.Length + second.Length];
			LOb.i(first, 0, array, 0, first.Length);
			LOb.i(second, 0, array, first.Length, second.Length);
			return array;
		}

		public override OIr[] al(string name)
		{
			// Every name gets the same shared empty array.
			return emptyColumns;
		}
	}
}
