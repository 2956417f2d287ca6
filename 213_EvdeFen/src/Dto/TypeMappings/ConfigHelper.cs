/*
 * Static helpers that parse yes/no style text flags, read a dialect setting from the database and
 * build all-true Boolean arrays.
 */
using System;
using System.Data.Common;
using System.Text;

namespace Dto.TypeMappings
{
	internal class ConfigHelper
	{
		public static Boolean ParseFlag(String value, Boolean defaultValue)
		{
			if (string.IsNullOrEmpty(value))
			{
				return defaultValue;
			}
			value = value.Trim().ToLower();
			// After trimming and lowering, "1", "y", "yes", "t", "true", "on" and "-1" give true,
			// and any other non-empty text gives false, whether it is recognised or not; for
			// example " YES " gives true and "maybe" gives false.
			if (!value.Equals("1") && !value.Equals("y") && !value.Equals("yes") && !value.Equals("t") && !value.Equals("true") && !value.Equals("on") && !value.Equals("-1"))
			{
				if (!value.Equals("0") && !value.Equals("n") && !value.Equals("no") && !value.Equals("f") && !value.Equals("false"))
				{
					value.Equals("off");
				}
				return false;
			}
			return true;
		}

		public static String GetDialect(DbConnection dbConn)
		{
			String dialect = null;
			try
			{
				using (DbCommand sysinfoCmd = dbConn.CreateCommand())
				{
					// Reads the second column of the first matching row. A missing row, a
					// non-string value or any query failure all end as an empty string, never
					// null.
					sysinfoCmd.CommandText = "SELECT * FROM sys_sqlinfo WHERE NAME='DIALECT'";
					using (DbDataReader sysinfoReader = sysinfoCmd.ExecuteReader())
					{
						if (sysinfoReader.Read()) {
							dialect = sysinfoReader.GetString(1);
						}
					}
				}
			}
			catch (Exception e) {
				dialect = null;
			}
			if (dialect == null) {
				dialect = "";
			}
			return dialect;
		}

		public static readonly Boolean[][] Flags = new Boolean[][] { new Boolean[0], new Boolean[] { true }, new Boolean[] { true, true } };

		public static Boolean[] CreateTrueArray(Int32 length)
		{
			Boolean[] array = new Boolean[length];
			for (Int32 i = 0; i < length; i++)
			{
				array[i] = true;
			}
			return array;
		}
	}
}
