/*
 * Base metadata provider that stores a data source through SetContext and GetContext and supplies
 * default answers: a fixed table of eight SQL types, no column alias, no column default and no
 * converted value. Every member except the two context accessors is virtual, so a derived provider
 * overrides only the answers that differ.
 */
using System;
namespace DataProviderSettings
{
	internal abstract class SqlTypeMapBase : IMetaProvider, IScopeHolder
	{
		private IDataSource context;
		public void SetContext(IDataSource source)
		{
			this.context = source;
		}
		public IDataSource GetContext()
		{
			IDataSource current = this.context;
			return current;
		}
		/// <summary>
		/// A new array is built on every call, so a caller can change the returned entries without
		/// affecting later calls. The entries cover int, decimal, bit, bigint, varchar, date,
		/// datetime and time; the character and date-time types give a single quote as both literal
		/// prefix and suffix, while the numeric types and bit give none.
		/// </summary>
		public virtual SqlTypeInfo[] GetTypeMap()
		{
			SqlTypeInfo[] typeMap;
			SqlTypeInfo[] types = new SqlTypeInfo[]
			{
				new SqlTypeInfo("int", 11, 10, null, null, null, 1, new System.Nullable<bool>(false), 2, new System.Nullable<bool>(false), new System.Nullable<bool>(false), new System.Nullable<bool>(false), "int", new System.Nullable<int>(0), new System.Nullable<int>(0), new System.Nullable<int>(), new System.Nullable<int>(10)),
				new SqlTypeInfo("decimal", 7, 38, null, null, null, 1, new System.Nullable<bool>(false), 2, new System.Nullable<bool>(false), new System.Nullable<bool>(false), new System.Nullable<bool>(false), "decimal", new System.Nullable<int>(0), new System.Nullable<int>(38), new System.Nullable<int>(), new System.Nullable<int>(10)),
				new SqlTypeInfo("bit", 3, 1, null, null, null, 1, new System.Nullable<bool>(false), 2, new System.Nullable<bool>(), new System.Nullable<bool>(false), new System.Nullable<bool>(), "bit", new System.Nullable<int>(0), new System.Nullable<int>(0), new System.Nullable<int>(), new System.Nullable<int>()),
				new SqlTypeInfo("bigint", 12, 19, null, null, null, 1, new System.Nullable<bool>(false), 2, new System.Nullable<bool>(false), new System.Nullable<bool>(false), new System.Nullable<bool>(false), "bigint", new System.Nullable<int>(0), new System.Nullable<int>(0), new System.Nullable<int>(), new System.Nullable<int>(10)),
				new SqlTypeInfo("varchar", 16, 8000, "'", "'", null, 1, new System.Nullable<bool>(false), 3, new System.Nullable<bool>(), new System.Nullable<bool>(false), new System.Nullable<bool>(), "varchar", new System.Nullable<int>(), new System.Nullable<int>(), new System.Nullable<int>(), new System.Nullable<int>()),
				new SqlTypeInfo("date", 5, 10, "'", "'", null, 1, new System.Nullable<bool>(false), 3, new System.Nullable<bool>(), new System.Nullable<bool>(false), new System.Nullable<bool>(), "date", new System.Nullable<int>(), new System.Nullable<int>(0), new System.Nullable<int>(1), new System.Nullable<int>()),
				new SqlTypeInfo("datetime", 6, 27, "'", "'", null, 1, new System.Nullable<bool>(false), 3, new System.Nullable<bool>(), new System.Nullable<bool>(false), new System.Nullable<bool>(), "datetime", new System.Nullable<int>(0), new System.Nullable<int>(7), new System.Nullable<int>(3), new System.Nullable<int>()),
				new SqlTypeInfo("time", 17, 16, "'", "'", null, 1, new System.Nullable<bool>(false), 3, new System.Nullable<bool>(), new System.Nullable<bool>(false), new System.Nullable<bool>(), "time", new System.Nullable<int>(0), new System.Nullable<int>(7), new System.Nullable<int>(0), new System.Nullable<int>())
			};
			typeMap = types;
			return typeMap;
		}

		public virtual string GetColumnAlias(ColumnInfo column)
		{
			// Returns null for every column.
			string alias = null;
			return alias;
		}

		public virtual bool HasColumnDefault(ColumnInfo column, int mode)
		{
			// Reports no default for any column, whatever mode is passed.
			bool hasDefault = false;
			return hasDefault;
		}

		public virtual object ConvertValue(object value, ColumnInfo column, int mode)
		{
			// Returns null whatever value, column and mode are passed, not the value that was
			// given.
			object converted = null;
			return converted;
		}
	}
}
