/*
 * Describes one column of a table definition as plain public fields and maps its SQL type name to
 * a CLR type name. GetClrType passes sqlType to ToClrType, which upper-cases it and looks it up in
 * a static table. GetTypeMap fills that table on first use, and all instances share it. An unknown
 * type raises a QueryException rather than falling back to a default. Clone gives an independent
 * field-by-field copy.
 */
using System;
using System.CodeDom;
using System.Threading;
using System.Windows.Forms;

namespace QueryEngine
{
	internal class ColumnDefinition : IValueHolder
	{

		private static TypedHashtable<string, string> typeMap = new TypedHashtable<string, string>();
		public string name = "";
		public string qualifier = "";
		public string defaultValue = null;
		public string sqlType = "";
		public string options = "";
		public bool isNullable = true;
		public bool isPrimaryKey = false;
		public bool isUnique = false;
		public string tag = "";

		public string GetClrType()
		{
			string clrType = ColumnDefinition.ToClrType(sqlType);
			return clrType;
		}

		/// <summary>
		/// Fills the shared map the first time it is found empty, holding the map's own monitor
		/// while the eighteen entries are added, and returns the same instance on every call. The
		/// count is checked before the lock is taken, so a call that finds entries returns without
		/// locking. The finally block releases the monitor only when Enter reported that it was
		/// taken.
		/// </summary>
		private static TypedHashtable<string, string> GetTypeMap()
		{
			bool lockTaken;
			TypedHashtable<string, string> map;
			bool flag = ColumnDefinition.typeMap.GetCount() <= 0;
			TypedHashtable<string, string> lockObject = default(TypedHashtable<string, string>);
			if (!flag)
			{
				map = ColumnDefinition.typeMap;
			}
			else
			{
				lockTaken = false;
				try
				{
					Monitor.Enter(lockObject = ColumnDefinition.typeMap, ref lockTaken);
					ColumnDefinition.typeMap.Set("BIT", "bool");
					ColumnDefinition.typeMap.Set("TINYINT", "int");
					ColumnDefinition.typeMap.Set("SMALLINT", "int");
					ColumnDefinition.typeMap.Set("INT", "int");
					ColumnDefinition.typeMap.Set("INTEGER", "int");
					ColumnDefinition.typeMap.Set("DOUBLE", "double");
					ColumnDefinition.typeMap.Set("BIGINT", "long");
					ColumnDefinition.typeMap.Set("FLOAT", "double");
					ColumnDefinition.typeMap.Set("DECIMAL", "decimal");
					ColumnDefinition.typeMap.Set("NUMERIC", "double");
					// DATE and TIME both map to datetime, so time-only columns are typed as full
					// date-times.
					ColumnDefinition.typeMap.Set("DATE", "datetime");
					ColumnDefinition.typeMap.Set("TIME", "datetime");
					ColumnDefinition.typeMap.Set("TIMESTAMP", "datetime");
					ColumnDefinition.typeMap.Set("DATETIME", "datetime");
					ColumnDefinition.typeMap.Set("VARCHAR", "string");
					ColumnDefinition.typeMap.Set("TEXT", "string");
					ColumnDefinition.typeMap.Set("NVARCHAR", "string");
					ColumnDefinition.typeMap.Set("LONGTEXT", "string");
				}
				finally
				{
					flag = !lockTaken;
					if (!flag)
					{
						Monitor.Exit(lockObject);
					}
				}
				map = ColumnDefinition.typeMap;
			}
			return map;
		}

		/// <summary>
		/// Lookup ignores case only through ToUpper. For example, "varchar" becomes "VARCHAR" and
		/// yields "string". A name outside the table, such as "BLOB", throws a QueryException whose
		/// message carries the upper-cased name.
		/// </summary>
		private static string ToClrType(string typeName)
		{
			string key = typeName.ToUpper();
			TypedHashtable<string, string> map = ColumnDefinition.GetTypeMap();
			string result;
			bool flag = !map.ContainsKey(key);
			if (!flag)
			{
				result = ColumnDefinition.GetTypeMap().Get(key);
			}
			else
			{
				string text = "QueryException";
				string message = "The value [{0}] is not valid as a data type.";
				object[] args = new object[1];
				args[0] = key;
				Exception ex = ErrorFactory2.I(text, message, args);
				throw ex;
			}
			return result;
		}

		/// <summary>
		/// Copies every field into a new instance; the string fields are immutable, so sharing them
		/// does not tie the copy to the source.
		/// </summary>
		public object Clone()
		{
			ColumnDefinition copy = new ColumnDefinition();
			copy.name = name;
			copy.qualifier = qualifier;
			copy.defaultValue = defaultValue;
			copy.sqlType = sqlType;
			copy.options = options;
			copy.isNullable = isNullable;
			copy.isPrimaryKey = isPrimaryKey;
			copy.isUnique = isUnique;
			copy.tag = tag;
			ColumnDefinition result = copy;
			return result;
		}

		public ColumnDefinition()

		{
		}
	}
}
