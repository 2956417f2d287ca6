/*
 * Adds a SingleStore dialect on top of the MySQL provider. Column metadata comes from the MySQL
 * lookup and is then adjusted using the rows of a SHOW KEYS query on the same table. Driver
 * creation always resolves the SingleStore adapter by a fixed invariant name, and building a
 * connection string is refused outright. The class also supplies a fixed SingleStore type table,
 * and a static check that tells whether a driver name belongs to this dialect.
 */
using System.Data;
using System.Data.Common;
using QueryEngine;

namespace QueryEngine
{
	internal class SingleStoreDialect : MySqlDataProvider
	{
		public SingleStoreDialect(AdapterOptions options) : base(options)
		{
		}
		
		public override void Open()
		{
			base.Open();
		}
		
		/// <summary>
		/// Starts from the base column array and changes entries in place. For each SHOW KEYS row,
		/// every column whose display name equals that row's COLUMN_NAME (ignoring case) is
		/// rebuilt. A column listed in several key rows is rebuilt once per row with the same
		/// result. Columns never listed keep the base values. An empty base array passes through
		/// unchanged.
		/// </summary>
		public override ColumnMetadata[] GetColumns(string text, string text2, string text3)
		{
			ColumnMetadata[] array = base.GetColumns(text, text2, text3);
			// The three arguments are wrapped in a QueryField so GetTableQualifiedName produces
			// the same qualified name the base lookup refers to, and that name is appended to the
			// statement text.
			string sqlString = "SHOW KEYS FROM " + this.GetTableQualifiedName(new QueryField(text, text2, text3));
			DataReaderWrapper reader = this.ExecuteSimpleQuery(sqlString, null);
			while (reader.Read())
			{
				string text4 = reader.GetString("COLUMN_NAME");
				for (int i = 0; i < array.Length; i++)
				{
					ColumnMetadata column = array[i];
					if (StringUtil.EqualsIgnoreCase(text4, column.GetDisplayName()))
					{
						// Every value is copied from the existing column except the argument
						// between IsIndexed and IsComputed, which is forced to true for matched
						// key columns.
						array[i] = ColumnMetadata.WithValues(column, column.GetOrdinal(), column.GetName(), column.GetQualifier(), column.GetSchemaName(), column.GetCatalogName(), column.GetDisplayName(), column.GetTableName(), column.GetPrecision(), column.GetScale(), column.GetMaxLength(), column.GetFieldSize(), column.GetStoreIndex(), column.IsAutoIncrement(), column.IsReadOnly(), column.IsNullable(), column.IsUnique(), column.IsIndexed(), true, column.IsComputed(), column.GetStoreTypeName(), column.GetCollationName());
					}
				}
			}
			return array;
		}

		protected internal override string GetProviderName()
		{
			return "SingleStore";
		}
		
		/// <summary>
		/// All three arguments are ignored. The adapter is looked up by the same invariant name
		/// that IsSingleStoreDriver tests as a prefix.
		/// </summary>
		protected internal override DataProviderBase CreateDriver(string text, string text2, SynchronizedTable<string, string> properties)
		{
			return DataProviderBase.GetAdapterForProvider("System.Data.CData.SingleStore");
		}
		
		/// <summary>
		/// Always throws, so any code path that asks this dialect to build a connection string
		/// fails here.
		/// </summary>
		protected internal override string BuildConnectionString(SynchronizedTable<string, string> properties)
		{
			throw new SinkException("SingleStore", "The SingleStore could not invoked this method.");
		}
		
		/// <summary>
		/// Entries are returned in the order they are added. In each DefaultValue template the {0}
		/// and {1} placeholders correspond, in order, to the names given in Caption; entries
		/// without placeholders have no Caption.
		/// </summary>
		protected internal override CellBatch CreateDataTypeTable()
		{
			CellBatch list = new CellBatch();
			// Shares the Description "VARCHAR" with LONGTEXT below, but is the only one of the two
			// with IsEnabled false.
			list.Add(new ConnectionOptions
			{
				Name = "VARCHAR",
				Length = 16,
				Scale = 255,
				DefaultValue = "VARCHAR({0})",
				Caption = "length",
				Description = "VARCHAR",
				IsEnabled = false,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "LONGTEXT",
				Length = 16,
				Scale = int.MaxValue,
				DefaultValue = "LONGTEXT",
				Description = "VARCHAR",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "BIT",
				Length = 3,
				Scale = 5,
				DefaultValue = "BIT",
				Description = "BIT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "LONGBLOB",
				Length = 1,
				Scale = int.MaxValue,
				DefaultValue = "LONGBLOB",
				Description = "BINARY",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "BIGINT",
				Length = 12,
				Scale = 19,
				DefaultValue = "BIGINT",
				Description = "BIGINT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "INT",
				Length = 11,
				Scale = 10,
				DefaultValue = "INT",
				Description = "INTEGER",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "SMALLINT",
				Length = 10,
				Scale = 5,
				DefaultValue = "SMALLINT",
				Description = "SMALLINT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "FLOAT",
				Length = 15,
				Scale = 24,
				DefaultValue = "FLOAT",
				Description = "FLOAT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "DOUBLE",
				Length = 8,
				Scale = 53,
				DefaultValue = "DOUBLE",
				Description = "DOUBLE",
				IsEnabled = true,
				IsVisible = true
			});
			// The only entry that sets Format and Category, and it is hidden (IsVisible false).
			list.Add(new ConnectionOptions
			{
				Name = "DECIMAL",
				Length = 7,
				Scale = 65,
				DefaultValue = "DECIMAL({0}, {1})",
				Caption = "precision, scale",
				Description = "DECIMAL",
				IsEnabled = true,
				IsVisible = false,
				Format = "30",
				Category = "0"
			});
			list.Add(new ConnectionOptions
			{
				Name = "DATE",
				Length = 5,
				Scale = 3,
				DefaultValue = "DATE",
				Description = "DATE",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "TIME",
				Length = 17,
				Scale = 5,
				DefaultValue = "TIME",
				Description = "TIME",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "DATETIME",
				Length = 6,
				Scale = 6,
				DefaultValue = "DATETIME({0})",
				Caption = "precision",
				Description = "TIMESTAMP",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"DATETIME"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "UNSIGNED TINYINT",
				Length = 1002,
				Scale = 3,
				DefaultValue = "UNSIGNED TINYINT",
				Description = "UNSIGNED TINYINT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "UNSIGNED SMALLINT",
				Length = 1010,
				Scale = 5,
				DefaultValue = "UNSIGNED SMALLINT",
				Description = "UNSIGNED SMALLINT",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "UNSIGNED INT",
				Length = 1011,
				Scale = 10,
				DefaultValue = "UNSIGNED INT",
				Description = "UNSIGNED INTEGER",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "UNSIGNED BIGINT",
				Length = 1012,
				Scale = 19,
				DefaultValue = "UNSIGNED BIGINT",
				Description = "UNSIGNED BIGINT",
				IsEnabled = true,
				IsVisible = true
			});
			// Described as UUID and stored as a fixed-width VARCHAR whose Scale 36 matches its
			// name. It is neither enabled nor visible.
			list.Add(new ConnectionOptions
			{
				Name = "VARCHAR(36)",
				Length = 9,
				Scale = 36,
				DefaultValue = "VARCHAR({0})",
				Description = "UUID",
				IsEnabled = false,
				IsVisible = false
			});
			return list;
		}
		
		/// <summary>
		/// Null or empty input returns false. Otherwise the match is a case-insensitive prefix
		/// test, so any name that starts with the invariant name, in any letter case, qualifies.
		/// </summary>
		public static bool IsSingleStoreDriver(string text)
		{
			return !StringUtil.IsNullOrEmpty(text) && StringUtil.StartsWithIgnoreCase(text, "System.Data.CData.SingleStore");
		}
	}
}
