/*
 * Adapts the standard provider to SQL Anywhere. Catalog arguments are discarded in several
 * lookups, and schemas are read from sys.sysuser. Columns, tables, procedures and procedure
 * parameters come from ADO.NET GetSchema collections with positional restrictions. Primary and
 * foreign keys are read with hand-built joins over the sys catalog tables, whose `?` placeholders
 * are bound in the order the filters were appended. Booleans are sent as Int32 1/0, and the
 * offered type table depends on the server's major version.
 */
using System;
using System.Data;
using System.Data.Common;
using QueryEngine;

namespace QueryEngine
{
	internal class SqlAnywhereDataProvider : StandardDataProvider
	{
		public SqlAnywhereDataProvider(AdapterOptions options) : base(options)
		{
		}
		
		/// <summary>
		/// The incoming filter is overwritten with null before use, so ReadSchemas receives no
		/// filter and the query returns every row of sys.sysuser, with TABLE_CATALOG always NULL.
		/// </summary>
		public override NamedDescriptor[] GetSchemas(string text)
		{
			text = null;
			this.EnsureOpened();
			NamedDescriptor[] result = this.ReadSchemas(this.ExecuteSimpleQuery("SELECT user_name as TABLE_SCHEMA, NULL as TABLE_CATALOG FROM sys.sysuser", null), text);
			return result;
		}
		
		/// <summary>
		/// The catalog is discarded and schema and table are case-adjusted before both the key
		/// lookup and the column query, so both use the same names. The GetComment value of each
		/// primary-key entry is collected into keyNames and handed to ReadColumns together with the
		/// schema rows.
		/// </summary>
		public override ColumnMetadata[] GetColumns(string text, string text2, string text3)
		{
			text = null;
			text2 = this.ChangeIdentifierCase(text2);
			text3 = this.ChangeIdentifierCase(text3);
			this.EnsureOpened();
			this.LogInfo(StringUtil.FormatMessage("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), RealDbConnectionBase.InfoLogLevel);
			IndexDefinition[] array = this.GetPrimaryKeyInfos(text, text2, text3);
			TypedList<string> keyNames = new TypedList<string>();
			// A null key result leaves keyNames empty, the same as a table without keys.
			if (array != null)
			{
				IndexDefinition[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					IndexDefinition key = array2[i];
					keyNames.Add(key.GetComment());
				}
			}
			// GetSchema restrictions are positional, so schema must come first and table second in
			// this array.
			return this.ReadColumns(new DataReaderWrapper(this.Connection.GetSchema("Columns", new string[]
			{
				text2,
				text3
			})), keyNames, text, text2, text3);
		}
		
		/// <summary>
		/// Only the catalog is cleared; everything else is passed unchanged to the base
		/// implementation.
		/// </summary>
		public override CacheKey[] GetTables(string text, string text2, string text3, string[] array)
		{
			text = null;
			return base.GetTables(text, text2, text3, array);
		}
		
		public override ModuleDescriptor[] GetProcedures(string text, string text2, string text3)
		{
			text = null;
			this.EnsureOpened();
			this.LogInfo(StringUtil.FormatMessage("Invoking getProcedures({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), RealDbConnectionBase.InfoLogLevel);
			// Only the schema is passed as a GetSchema restriction. The procedure name text3
			// reaches ReadProcedures but does not narrow the schema query.
			return this.ReadProcedures(new DataReaderWrapper(this.Connection.GetSchema("Procedures", new string[]
			{
				text2
			})), text, text2, text3);
		}
		
		public override ScanSettings[] GetProcedureParameters(string text, string text2, string text3)
		{
			text = null;
			this.EnsureOpened();
			this.LogInfo(StringUtil.FormatMessage("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), RealDbConnectionBase.InfoLogLevel);
			return this.ReadProcedureParameters(new DataReaderWrapper(this.Connection.GetSchema("ProcedureParameters", new string[]
			{
				text2,
				text3
			})), text, text2, text3);
		}
		
		/// <summary>
		/// Unlike the other lookups, the catalog argument is not cleared here, but
		/// GetPrimaryKeyInfos2 never reads it.
		/// </summary>
		public override IndexDefinition[] GetPrimaryKeyInfos(string text, string text2, string text3)
		{
			this.EnsureOpened();
			this.LogInfo(StringUtil.FormatMessage("Invoking getPrimaryKeys({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), RealDbConnectionBase.InfoLogLevel);
			return this.GetPrimaryKeyInfos2(text, text2, text3);
		}
		
		/// <summary>
		/// num is passed through to GetForeignKeyInfos, where it picks which side of the
		/// relationship the schema and table filters apply to.
		/// </summary>
		public override FieldDefinition[] GetCrossReferences(string text, string text2, string text3, int num)
		{
			this.EnsureOpened();
			this.LogInfo(StringUtil.FormatMessage("Invoking getForeignKeys({0}, {1}, {2}, {3})", new string[]
			{
				text,
				text2,
				text3,
				num.ToString()
			}), RealDbConnectionBase.InfoLogLevel);
			return this.GetForeignKeyInfos(text, text2, text3, num);
		}
		
		/// <summary>
		/// Restrictions are schema, then no table-name filter, then the table type: "BASE" when
		/// flag is true and "VIEW" otherwise.
		/// </summary>
		protected internal override CacheKey[] GetTablesByType(string text, string text2, bool flag)
		{
			return this.ReadTables(new DataReaderWrapper(this.Connection.GetSchema("Tables", new string[]
			{
				text2,
				null,
				flag ? "BASE" : "VIEW"
			})), text, text2, flag);
		}
		
		protected internal override DdlTypeRewriter CreateMetaDataFormat()
		{
			return new DdlTypeRewriter(this, false, true);
		}
		
		/// <summary>
		/// Ignores its arguments and returns the single static DefaultProviderFactory, so every
		/// instance shares that one object.
		/// </summary>
		protected internal override DataProviderBase CreateDriver(string text, string text2, SynchronizedTable<string, string> properties)
		{
			return DefaultProviderFactory;
		}
		
		/// <summary>
		/// "bit", in any letter case, maps to 3, the same value the bit entry in
		/// CreateDataTypeTable uses as its Length. All other names use the base mapping.
		/// </summary>
		protected internal override int GetTypeCode(string text)
		{
			if (StringUtil.EqualsIgnoreCase(text, "bit"))
			{
				return 3;
			}
			return base.GetTypeCode(text);
		}
		
		/// <summary>
		/// Boolean parameters are declared as Int32. This pairs with ConvertValue, which turns bool
		/// values into 1 or 0 so the declared type and the value agree.
		/// </summary>
		protected internal override DbType MapDbType(DbType dbType)
		{
			DbType result;
			if (dbType != DbType.Boolean)
			{
				result = dbType;
			}
			else
			{
				result = DbType.Int32;
			}
			return result;
		}
		
		/// <summary>
		/// true becomes 1 and false becomes 0 as boxed ints. Non-bool values go to the base
		/// conversion.
		/// </summary>
		protected internal override object ConvertValue(object obj, int n0, int n1)
		{
			if (obj is bool)
			{
				return ((bool)obj) ? 1 : 0;
			}
			return base.ConvertValue(obj, n0, n1);
		}
		
		/// <summary>
		/// The server major version is read first. If reading it throws, a warning is logged and
		/// num stays 0, which selects the datetime fallback branch below.
		/// </summary>
		protected internal override CellBatch CreateDataTypeTable()
		{
			CellBatch list = new CellBatch();
			int num = 0;
			try
			{
				num = this.GetServerVersion().MajorVersion;
			}
			catch (Exception ex)
			{
				this.LogFormatted(RealDbConnectionBase.WarningLogLevel, "[Sql Server] Retrieveing server version is failed. Error:{0}", new string[]
				{
					StringUtil.GetErrorMessage(ex)
				});
			}
			list.Add(new ConnectionOptions
			{
				Name = "nvarchar",
				Length = 16,
				Scale = 4000,
				DefaultValue = "nvarchar({0})",
				Caption = "length",
				Description = "VARCHAR",
				IsEnabled = false,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "ntext",
				Length = 16,
				Scale = int.MaxValue,
				DefaultValue = "ntext",
				Description = "VARCHAR",
				IsEnabled = true,
				IsVisible = true
			});
			list.Add(new ConnectionOptions
			{
				Name = "bit",
				Length = 3,
				Scale = 1,
				DefaultValue = "bit",
				Description = "BIT",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"bit"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "varbinary",
				Length = 1,
				Scale = 1000,
				DefaultValue = "varbinary({0})",
				Caption = "length",
				Description = "BINARY",
				IsEnabled = false,
				IsVisible = true,
				Tags = new string[]
				{
					"image",
					"varbinary",
					"binary"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "bigint",
				Length = 12,
				Scale = 19,
				DefaultValue = "bigint",
				Description = "BIGINT",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"bigint"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "int",
				Length = 11,
				Scale = 10,
				DefaultValue = "int",
				Description = "INTEGER",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"int"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "smallint",
				Length = 10,
				Scale = 5,
				DefaultValue = "smallint",
				Description = "SMALLINT",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"smallint"
				}
			});
			// This entry and the next share the name "float" and the template float({0}). They
			// differ in Description (FLOAT vs DOUBLE), Scale (24 vs 53) and Tags ("float" vs
			// "double").
			list.Add(new ConnectionOptions
			{
				Name = "float",
				Length = 15,
				Scale = 24,
				DefaultValue = "float({0})",
				Caption = "precision",
				Description = "FLOAT",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"float"
				}
			});
			list.Add(new ConnectionOptions
			{
				Name = "float",
				Length = 8,
				Scale = 53,
				DefaultValue = "float({0})",
				Caption = "precision",
				Description = "DOUBLE",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"double"
				}
			});
			// One entry covers the decimal, money and numeric tags. It is hidden (IsVisible
			// false), and its Format "38" equals its Scale.
			list.Add(new ConnectionOptions
			{
				Name = "decimal",
				Length = 7,
				Scale = 38,
				DefaultValue = "decimal({0},{1})",
				Caption = "precision, scale",
				Description = "DECIMAL",
				IsEnabled = true,
				IsVisible = false,
				Format = "38",
				Category = "0",
				Tags = new string[]
				{
					"decimal",
					"money",
					"numeric"
				}
			});
			// The version must be strictly above 8. For example, major version 9 adds separate
			// date and time types, while 8, or 0 after a failed version read, maps both DATE and
			// TIME to "datetime", keeping the same Length, Scale and Tags.
			if (num > 8)
			{
				list.Add(new ConnectionOptions
				{
					Name = "date",
					Length = 5,
					Scale = 3,
					DefaultValue = "date",
					Description = "DATE",
					IsEnabled = true,
					IsVisible = true,
					Tags = new string[]
					{
						"date"
					}
				});
				list.Add(new ConnectionOptions
				{
					Name = "time",
					Length = 17,
					Scale = 5,
					DefaultValue = "time",
					Description = "TIME",
					IsEnabled = true,
					IsVisible = true,
					Tags = new string[]
					{
						"time"
					}
				});
			}
			else
			{
				list.Add(new ConnectionOptions
				{
					Name = "datetime",
					Length = 5,
					Scale = 3,
					DefaultValue = "datetime",
					Description = "DATE",
					IsEnabled = true,
					IsVisible = true,
					Tags = new string[]
					{
						"date"
					}
				});
				list.Add(new ConnectionOptions
				{
					Name = "datetime",
					Length = 17,
					Scale = 5,
					DefaultValue = "datetime",
					Description = "TIME",
					IsEnabled = true,
					IsVisible = true,
					Tags = new string[]
					{
						"time"
					}
				});
			}
			// Added after the version branch whatever its outcome, so every table ends with a
			// datetime TIMESTAMP entry.
			list.Add(new ConnectionOptions
			{
				Name = "datetime",
				Length = 6,
				Scale = 8,
				DefaultValue = "datetime",
				Description = "TIMESTAMP",
				IsEnabled = true,
				IsVisible = true,
				Tags = new string[]
				{
					"datetime"
				}
			});
			return list;
		}
		/// <summary>
		/// The text argument is never used. Filters are collected first and the base SELECT is
		/// inserted at position 0 afterwards, so each " AND ..." lands after "where
		/// idx.index_category = 1". KeySeq adds 1 to the stored sequence, so a first column with
		/// sequence 0 is reported as 1.
		/// </summary>
		protected internal IndexDefinition[] GetPrimaryKeyInfos2(string text, string text2, string text3)
		{
			TypedList<IndexDefinition> keys = new TypedList<IndexDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				DataValueCollection values = new DataValueCollection();
				// Clauses and parameter values are appended in the same order (schema, then
				// table), because the `?` placeholders are bound by position. A null filter adds
				// neither a clause nor a value.
				if (text2 != null)
				{
					builder.Append(" AND ");
					builder.Append(" u.user_name = ?");
					values.Add(new DataValue("schema", text2));
				}
				if (text3 != null)
				{
					builder.Append(" AND ");
					builder.Append(" t.table_name = ?");
					values.Add(new DataValue("table", text3));
				}
				builder.Insert(0, "SELECT (i.sequence + 1) as KeySeq, c.column_name as ColumnName, t.table_name as TableName, idx.index_name as KeyName, u.user_name as SchemaName, NULL as CatalogName\nFROM \nsys.sysidxcol as i \nleft join sys.SYSTABCOL c on i.column_id = c.column_id and i.table_id = c.table_id \nleft join sys.SYSTAB t on c.table_id = t.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id \nleft join sys.sysuser u on t.creator = u.user_id\nwhere idx.index_category = 1");
				DataReaderWrapper reader = null;
				// The reader is disposed in the finally block, so it is released even if a row
				// fails to read.
				try
				{
					reader = this.ExecuteSimpleQuery(builder.ToString(), values);
					while (reader.Read())
					{
						IndexDefinition item = new IndexDefinition(reader.GetShort("KeySeq"), reader.GetString("KeyName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), null);
						keys.Add(item);
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				// Every failure, including one raised while building the query, is rethrown as a
				// SinkException carrying the formatted original error.
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.Format(ex));
			}
			// Reached only on success; the count is the number of key-column rows read.
			base.LogInfo("Success getPrimaryKeyInfos. Count:" + keys.CountItems(), RealDbConnectionBase.InfoLogLevel);
			return keys.ToTypedArray(typeof(IndexDefinition));
		}

		/// <summary>
		/// When num is 1, the filters apply to the table that holds the foreign key (uf/tf). Any
		/// other value filters on the referenced table (up/tp). Because the base query has no
		/// WHERE, the first filter appended opens with " WHERE " and any later one with " AND ".
		/// The length test works only because the SELECT is inserted after the filters are built.
		/// </summary>
		protected internal FieldDefinition[] GetForeignKeyInfos(string text, string text2, string text3, int num)
		{
			TypedList<FieldDefinition> keys = new TypedList<FieldDefinition>();
			try
			{
				TextBuilder builder = new TextBuilder();
				DataValueCollection values = new DataValueCollection();
				string str = "";
				string str2 = "";
				if (num == 1)
				{
					str = "uf.user_name";
					str2 = "tf.table_name";
				}
				else
				{
					str = "up.user_name";
					str2 = "tp.table_name";
				}
				if (text2 != null)
				{
					if (builder.GetLength() == 0)
					{
						builder.Append(" WHERE ");
					}
					else
					{
						builder.Append(" AND ");
					}
					builder.Append(" ").Append(str).Append(" = ?");
					values.Add(new DataValue("schema", text2));
				}
				if (text3 != null)
				{
					if (builder.GetLength() == 0)
					{
						builder.Append(" WHERE ");
					}
					else
					{
						builder.Append(" AND ");
					}
					builder.Append(" ").Append(str2).Append(" = ?");
					values.Add(new DataValue("table", text3));
				}
				// Inserted at the front after the filters, so the filter text follows the last
				// join. The placeholder order again matches the order of the values.
				builder.Insert(0, "SELECT (i.sequence + 1) as KeySeq, idx.index_name as ForeignKeyName, idxp.index_name as PrimaryKeyName, NULL as CatalogName, uf.user_name as SchemaName, tf.table_name as TableName, cf.column_name as ColumnName, \nNULL as ReferencedCatalogName, up.user_name as ReferencedSchemaName, tp.table_name as ReferencedTableName,  cp.column_name as ReferencedColumnName\nFROM \nsys.SYSFKEY as f\nright join sys.sysidxcol as i on f.foreign_index_id = i.index_id and f.foreign_table_id = i.table_id \nleft join sys.SYSTAB tf on f.foreign_table_id = tf.table_id \nleft join sys.SYSTAB tp on f.primary_table_id = tp.table_id \nleft join sys.SYSTABCOL cf on i.column_id = cf.column_id and i.table_id = cf.table_id \nleft join sys.SYSTABCOL cp on i.primary_column_id = cp.column_id and f.primary_table_id = cp.table_id \nleft join sys.sysidx idx on i.table_id = idx.table_id and i.index_id = idx.index_id\nleft join sys.sysidx idxp on f.primary_table_id = idxp.table_id and f.primary_index_id = idxp.index_id\nleft join sys.sysuser uf on tf.creator = uf.user_id\nleft join sys.sysuser up on tp.creator = up.user_id\n");
				DataReaderWrapper reader = null;
				try
				{
					reader = this.ExecuteSimpleQuery(builder.ToString(), values);
					while (reader.Read())
					{
						// The referenced side's catalog, schema, table and column are passed
						// first, then the foreign-key side's, then the primary-key and foreign-key
						// names.
						FieldDefinition item = new FieldDefinition(reader.GetShort("KeySeq"), reader.GetString("ReferencedCatalogName"), reader.GetString("ReferencedSchemaName"), reader.GetString("ReferencedTableName"), reader.GetString("ReferencedColumnName"), reader.GetString("CatalogName"), reader.GetString("SchemaName"), reader.GetString("TableName"), reader.GetString("ColumnName"), reader.GetString("PrimaryKeyName"), reader.GetString("ForeignKeyName"), 7, null);
						keys.Add(item);
					}
				}
				finally
				{
					if (reader != null)
					{
						reader.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				throw new SinkException("RealDbDataAccess", ExceptionFormatter.Format(ex));
			}
			base.LogInfo("Success getCDataForeignKeyInfos. Count:" + keys.CountItems(), RealDbConnectionBase.InfoLogLevel);
			return keys.ToTypedArray(typeof(FieldDefinition));
		}
		
		/// <summary>
		/// Null or empty input returns false. Otherwise the result is a case-insensitive prefix
		/// test against the SQL Anywhere invariant name.
		/// </summary>
		public static bool IsSqlAnywhereDriver(string text)
		{
			return !StringUtil.IsNullOrEmpty(text) && StringUtil.StartsWithIgnoreCase(text, "Sap.Data.SQLAnywhere");
		}
		
		/// <summary>
		/// Created once when the type is initialized and returned by every CreateDriver call.
		/// </summary>
		public static DataProviderBase DefaultProviderFactory = new SqlAnywhereProvider();
	}
}
