/*
 * Describes a column definition through public fields and converts its SQL type name to a type
 * name through a shared lookup table. The table is filled lazily, under a lock, on the first
 * MapType call. Lookups ignore case because the name is upper-cased first. GetValue builds a new
 * instance with field values copied from this one.
 */
using System;
namespace QueryEngine
{
	internal class ColumnDefinition2 : IValueSource
	{
		public string qualifier = "";
		public string prefix = "";
		public string alias = null;
		public string sqlType = "";
		public string description = "";
		public bool isNullable = true;
		public bool isPrimaryKey = false;
		public bool isUnique = false;
		public string defaultValue = "";
		public string comment = null;
		public string extra = null;
		/// <summary>
		/// Shared by every instance; it stays empty until GetTypeMap fills it.
		/// </summary>
		private static SynchronizedTable<string, string> typeMap = new SynchronizedTable<string, string>();
		public string GetMappedType()
		{
			string result = ColumnDefinition2.MapType(this.sqlType);
			return result;
		}
		private static SynchronizedTable<string, string> GetTypeMap()
		{
			bool lockTaken = false;
			SynchronizedTable<string, string> result;
			SynchronizedTable<string, string> lockObject = default(SynchronizedTable<string, string>);
			bool condition;
			try
			{
				// The lock makes the empty check and the filling a single step, so two threads
				// arriving on first use cannot both fill the table. lockTaken lets the finally
				// block release the lock only if it was acquired.
				System.Threading.Monitor.Enter(lockObject = ColumnDefinition2.typeMap, ref lockTaken);
				condition = ColumnDefinition2.typeMap.GetCount() == 0;
				if (condition)
				{
					ColumnDefinition2.typeMap.Swap("BIT", "bool");
					ColumnDefinition2.typeMap.Swap("TINYINT", "int");
					ColumnDefinition2.typeMap.Swap("SMALLINT", "int");
					ColumnDefinition2.typeMap.Swap("INT", "int");
					ColumnDefinition2.typeMap.Swap("INTEGER", "int");
					ColumnDefinition2.typeMap.Swap("DOUBLE", "double");
					ColumnDefinition2.typeMap.Swap("BIGINT", "long");
					ColumnDefinition2.typeMap.Swap("FLOAT", "double");
					ColumnDefinition2.typeMap.Swap("DECIMAL", "decimal");
					ColumnDefinition2.typeMap.Swap("NUMERIC", "double");
					ColumnDefinition2.typeMap.Swap("DATE", "datetime");
					ColumnDefinition2.typeMap.Swap("TIME", "datetime");
					ColumnDefinition2.typeMap.Swap("TIMESTAMP", "datetime");
					ColumnDefinition2.typeMap.Swap("DATETIME", "datetime");
					ColumnDefinition2.typeMap.Swap("VARCHAR", "string");
					ColumnDefinition2.typeMap.Swap("TEXT", "string");
					ColumnDefinition2.typeMap.Swap("NVARCHAR", "string");
					ColumnDefinition2.typeMap.Swap("LONGTEXT", "string");
					ColumnDefinition2.typeMap.Swap("CHAR", "string");
					ColumnDefinition2.typeMap.Swap("UUID", "string");
				}
			}
			finally
			{
				condition = lockTaken;
				if (condition)
				{
					System.Threading.Monitor.Exit(lockObject);
				}
			}
			result = ColumnDefinition2.typeMap;
			return result;
		}
		private static string MapType(string typeName)
		{
			// Upper-casing lets "varchar" and "VarChar" both find the VARCHAR entry and map to
			// string. A null sqlType throws NullReferenceException here.
			string upperName = typeName.ToUpper();
			SynchronizedTable<string, string> map = ColumnDefinition2.GetTypeMap();
			string result;
			bool known = map.ContainsKey(upperName);
			if (known)
			{
				result = ColumnDefinition2.GetTypeMap().GetItem(upperName);
			}
			else
			{
				// Names missing from the table, such as "BLOB", are rejected with a
				// QueryException-category error that names the upper-cased value.
				string category = "QueryException";
				string message = "The value [{0}] is not valid as a data type.";
				object[] args = new object[1];
				args[0] = upperName;
				throw ErrorFactory2.L(category, message, args);
			}
			return result;
		}
		public object GetValue()
		{
			ColumnDefinition2 copy = new ColumnDefinition2();
			copy.qualifier = this.qualifier;
			copy.prefix = this.prefix;
			copy.alias = this.alias;
			copy.sqlType = this.sqlType;
			copy.description = this.description;
			copy.isNullable = this.isNullable;
			copy.isPrimaryKey = this.isPrimaryKey;
			copy.isUnique = this.isUnique;
			copy.defaultValue = this.defaultValue;
			copy.comment = this.comment;
			object result = copy;
			return result;
		}
	}
}
