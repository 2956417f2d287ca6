/*
 * Adapts a generic data-access driver to SQL Server by supplying server-specific type tables,
 * query text, value conversion and replication checks. CheckReplication probes a table for Change
 * Data Capture and then Change Tracking, and stores the result in a flag. CreateChangeSync reads
 * that flag once to build and cache the change reader. Queries go through RenderQuery, which turns
 * renames into sp_rename calls and rewrites paged selects into a ROW_NUMBER() window. Values
 * written to the server pass through ConvertValue, which checks dates against the static SQL
 * Server datetime bounds.
 */
using System;
using System.Data;
using System.Transactions;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Data.SqlTypes;

using DataProvider;

namespace DataProvider
{
	internal class SqlServerDataAccess : CDataDriverAccess
	{
        /// <summary>
        /// Upper bound checked by ConvertValue; together with MinDateTime it matches the range of
        /// the SQL Server datetime type.
        /// </summary>
        private static DateTime MaxDateTime;
        private static DateTime MinDateTime;
        /// <summary>
        /// Cached by CreateChangeSync on first use and returned unchanged afterwards.
        /// </summary>
        private ChangeSyncStrategy changeSync;
		/// <summary>
		/// Starts true and is only changed by CheckReplication, so CreateChangeSync picks a Change
		/// Data Capture reader unless CheckReplication ran first and found only Change Tracking.
		/// </summary>
		private bool useChangeDataCapture = true;

		public SqlServerDataAccess(IDatabase database)
			: base(database)
		{

		}
        static SqlServerDataAccess()
        {
            MaxDateTime = new DateTime(9999, 12, 31, 23, 59, 59, 0);
            MinDateTime = new DateTime(1753, 1, 1, 0, 0, 0, 0);
        }

		/// <summary>
		/// Requires StringUtil.vO to be false for the name before comparing it with the CData SQL
		/// provider name through StringUtil.tN.
		/// </summary>
		public static bool IsSqlServerProvider(string providerName)
		{
			return !StringUtil.vO(providerName) && StringUtil.tN(providerName, "System.Data.CData.SQL");
		}

		/// <summary>
		/// Stores the capabilities in the ave field as well as returning them, so callers of this
		/// method and readers of ave see the same object.
		/// </summary>
		public override ExportSettings CreateCapabilities()
		{
			ave = base.CreateCapabilities();
			ave.Includes = new string[4] { "database", "data source", "initial catalog", "server" };
			ave.Mode = ExportSettings.ModeSync;
			ave.Validate = true;
			ave.Sorted = true;
			return ave;
		}



		public override string GetDataAccessName()
		{
			return "CDataSQLServerDataAccess";
		}

		/// <summary>
		/// Only the first call's arguments matter: once a reader is cached, later calls return it
		/// whatever flags they pass. The choice depends on useChangeDataCapture, so
		/// CheckReplication must run before the first call for Change Tracking to be used.
		/// </summary>
		public override ChangeSyncStrategy CreateChangeSync(bool useTimedReader, bool firstOption, bool secondOption)
		{
			if (changeSync == null)
			{
				if (useChangeDataCapture)
				{
					if (useTimedReader)
					{
						changeSync = new CdcTimedReader(this, firstOption, secondOption);
					}
					else
					{
                        changeSync = new CdcBasicReader(this);
					}
				}
				else if (useTimedReader)
				{
					changeSync = new ChangeTrackingCommitReader(this, firstOption, secondOption);
				}
				else
				{
					changeSync = new ChangeTrackingBasicReader(this);
				}
			}
			return changeSync;
		}

		/// <summary>
		/// Renames become sp_rename calls. Every other statement is parsed, passed to the avj
		/// visitor when one is set, and then rendered with awf as the name options.
		/// </summary>
		public override string RenderQuery(ColumnSchemaRow query)
		{
            if (query != null && query is RenameSource) {
                RenameSource rename = (RenameSource)query;
                if (rename.p() is TableRenameTarget) {
                    TableRenameTarget tableTarget = (TableRenameTarget)rename.p();
                    // Both names sit inside N'...' literals, so EscapeQuotes doubles any single
                    // quote they contain.
                    return StringUtil.rb("EXEC sp_rename N'{0}', N'{1}'", this.EscapeQuotes(QuoteName(rename.GX())), this.EscapeQuotes(this.m(tableTarget.r().C())));
                } else if (rename.p() is ColumnRenameTarget) {
                    ColumnRenameTarget columnTarget = (ColumnRenameTarget)rename.p();
                    // The column path is the quoted table name plus the column identity.
                    // EncodeIdentity wraps it in square brackets, and the whole path is then
                    // quote-escaped.
                    string columnPath = this.EscapeQuotes(QuoteName(rename.GX()) + "." + awf.I(this.EncodeIdentity(columnTarget.A().q())));
                    // The third argument 'COLUMN' tells sp_rename that the first argument names a
                    // column rather than a table.
                    return StringUtil.rb("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", columnPath, this.EscapeQuotes(this.m(columnTarget.l().q())));
                }
            }
			ParsedStatement statement = new ParsedStatement(query);
			if (avj != null)
			{
				avj.VisitNode(statement);
			}
			DdlContext context = new DdlContext();
			string results = this.RenderStatement(statement, awf, context);
            return results;
		}
        /// <summary>
        /// Doubles every single quote so the text can sit inside a SQL string literal, for example
        /// O'Brien becomes O''Brien. When StringUtil.vO is true for the input, it is returned as
        /// is.
        /// </summary>
        private string EscapeQuotes(string text)
        {
            if (StringUtil.vO(text))
            {
                return text;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\'')
                {
                    stringBuilder.Append(c);
                }
                stringBuilder.Append(c);
            }
            return stringBuilder.ToString();
        }
		/// <summary>
		/// If the encoder throws, the failure is logged and the identity comes back unencoded, so
		/// rendering continues with the raw name.
		/// </summary>
		private string EncodeIdentity(string identity)
		{
			try
			{
				return IdentityEncoder.DM().eV(identity, "[", "]");
			}
			catch (Exception ex)
			{
                H(DataAccessBase.auw, "Unable to encode identity '{0}' string. Error: {1}", identity, ex.Message);
				return identity;
			}
		}

		/// <summary>
		/// Change Data Capture is tested first, so a table with both features enabled uses it. A
		/// table with neither raises a DetailedException, and the flag is left as it was.
		/// </summary>
		public override void CheckReplication(QualifiedName table)
		{
			if (IsChangeDataCaptureEnabled(table))
			{
				useChangeDataCapture = true;
                H(2, "Verified ChangeDataCapture is enabled for " + table.GetQualifiedName());
			}
			else if (IsChangeTrackingEnabled(table))
			{
				useChangeDataCapture = false;
                H(2, "Verified ChangeTracking is enabled for " + table.GetQualifiedName());
			}
			else
			{
				throw new DetailedException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
			}
		}

		/// <summary>
		/// Ignores all three arguments and always builds the factory for the CData SQL provider
		/// name.
		/// </summary>
		protected internal override ConnectionFactory CreateIdentifier(string providerName, string connectionString, ConnectionProperties<string, string> properties)
		{
			return ConnectionFactory.j("System.Data.CData.SQL");
		}

		/// <summary>
		/// Builds the SQL Server type table. Entries in the `serverVersion &gt; 8` branches are
		/// added only when the version lookup succeeds and reports more than 8.
		/// </summary>
		protected internal override TypeMappingList GetDataTypes()
		{
			TypeMappingList types = new TypeMappingList();
			// Stays 0 when GetServerVersion throws, which sends every version check below down its
			// else path.
			int serverVersion = 0;
			try
			{
				serverVersion = GetServerVersion().I;
			}
			catch (Exception ex)
			{
                H(DataAccessBase.auw, "[Sql Server] Retrieveing server version is failed. Error:{0}", StringUtil.xB(ex));
			}
			types.Add(new ColumnSpec
			{
				ColumnName = "nvarchar",
				DefaultSize = 16,
				Scale = 4000,
				Alias = "nvarchar({0})",
				DefaultValue = "length",
				TypeName = "VARCHAR",
				AllowNull = false,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[2] { "nvarchar", "varchar" }
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "nchar",
				DefaultSize = 23,
				Scale = 4000,
				Alias = "nchar({0})",
				DefaultValue = "length",
				TypeName = "CHAR",
				AllowNull = false,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[2] { "char", "nchar" }
			});
			// Adds the unbounded nvarchar forms for both VARCHAR and CHAR, plus XML, alongside the
			// sized entries above.
			if (serverVersion > 8)
			{
				types.Add(new ColumnSpec
				{
					ColumnName = "nvarchar",
					DefaultSize = 16,
					Scale = int.MaxValue,
					Alias = "nvarchar",
					DefaultValue = "max length",
					TypeName = "VARCHAR",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[4] { "nvarchar", "varchar", "char", "nchar" }
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "nvarchar",
					SizeOverride = 16,
					DefaultSize = 23,
					Scale = int.MaxValue,
					Alias = "nvarchar",
					DefaultValue = "max length",
					TypeName = "CHAR",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[4] { "nvarchar", "varchar", "char", "nchar" }
				});
				// 65537 is the same code that GetExtendedTypeCode returns for "XML".
				types.Add(new ColumnSpec
				{
					ColumnName = "XML",
					SizeOverride = 65537,
					DefaultSize = 65537,
					Scale = int.MaxValue,
					Alias = "XML",
					DefaultValue = null,
					TypeName = "XML",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null
				});
			}
			types.Add(new ColumnSpec
			{
				ColumnName = "bit",
				DefaultSize = 3,
				Scale = 1,
				Alias = "bit",
				DefaultValue = null,
				TypeName = "BIT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[1] { "bit" }
			});
			// On these servers binary and varbinary types are listed. Otherwise both BINARY and
			// VARBINARY fall back to image.
			if (serverVersion > 8)
			{
				types.Add(new ColumnSpec
				{
					ColumnName = "binary",
					DefaultSize = 1,
					Scale = 8000,
					Alias = "binary({0})",
					DefaultValue = "length",
					TypeName = "BINARY",
					AllowNull = false,
					Searchable = true,
					Tag = null,
					Source = null
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "varbinary",
					DefaultSize = 1,
					Scale = int.MaxValue,
					Alias = "varbinary",
					DefaultValue = "max length",
					TypeName = "BINARY",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "varbinary",
					DefaultSize = 1,
					Scale = 4000,
					Alias = "varbinary({0})",
					DefaultValue = "length",
					TypeName = "VARBINARY",
					AllowNull = false,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[2] { "image", "varbinary" }
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "varbinary",
					DefaultSize = 1,
					Scale = int.MaxValue,
					Alias = "varbinary",
					DefaultValue = "max length",
					TypeName = "VARBINARY",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[2] { "image", "varbinary" }
				});
			}
			else
			{
				types.Add(new ColumnSpec
				{
					ColumnName = "image",
					DefaultSize = 1,
					Scale = int.MaxValue,
					Alias = "image",
					DefaultValue = null,
					TypeName = "BINARY",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[2] { "image", "binary" }
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "image",
					DefaultSize = 1,
					Scale = int.MaxValue,
					Alias = "image",
					DefaultValue = null,
					TypeName = "VARBINARY",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[2] { "image", "varbinary" }
				});
			}
			types.Add(new ColumnSpec
			{
				ColumnName = "bigint",
				DefaultSize = 12,
				Scale = 19,
				Alias = "bigint",
				DefaultValue = null,
				TypeName = "BIGINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "int",
				DefaultSize = 11,
				Scale = 10,
				Alias = "int",
				DefaultValue = null,
				TypeName = "INTEGER",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "smallint",
				DefaultSize = 10,
				Scale = 5,
				Alias = "smallint",
				DefaultValue = null,
				TypeName = "SMALLINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "tinyint",
				SizeOverride = 14,
				DefaultSize = 1014,
				Scale = 5,
				Alias = "tinyint",
				DefaultValue = null,
				TypeName = "UNSIGNED TINYINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "float",
				DefaultSize = 15,
				Scale = 24,
				Alias = "float({0})",
				DefaultValue = "precision",
				TypeName = "FLOAT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[2] { "float", "real" }
			});
			types.Add(new ColumnSpec
			{
				ColumnName = "float",
				DefaultSize = 8,
				Scale = 53,
				Alias = "float({0})",
				DefaultValue = "precision",
				TypeName = "DOUBLE",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[2] { "double", "float" }
			});
			// The Aliases list lets money and numeric columns share this decimal entry.
			types.Add(new ColumnSpec
			{
				ColumnName = "decimal",
				DefaultSize = 7,
				Scale = 38,
				Alias = "decimal({0},{1})",
				DefaultValue = "precision, scale",
				TypeName = "DECIMAL",
				AllowNull = true,
				Searchable = false,
				Tag = "38",
				Source = "0",
				Aliases = new string[3] { "decimal", "money", "numeric" }
			});
			// On these servers DATE and TIME map to the native date and time types. Otherwise both
			// become datetime2(scale).
			if (serverVersion > 8)
			{
				types.Add(new ColumnSpec
				{
					ColumnName = "date",
					DefaultSize = 5,
					Scale = 3,
					Alias = "date",
					DefaultValue = null,
					TypeName = "DATE",
					AllowNull = true,
					Searchable = true,
					Tag = null,
					Source = null,
					Aliases = new string[1] { "date" }
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "time",
					DefaultSize = 17,
					Scale = 7,
					Alias = "time({0})",
					DefaultValue = "scale",
					TypeName = "TIME",
					AllowNull = true,
					Searchable = false,
					Tag = null,
					Source = null,
					Aliases = new string[1] { "time" }
				});
			}
			else
			{
				types.Add(new ColumnSpec
				{
					ColumnName = "datetime2",
					DefaultSize = 5,
					Scale = 7,
					Alias = "datetime2({0})",
					DefaultValue = "scale",
					TypeName = "DATE",
					AllowNull = true,
					Searchable = false,
					Tag = null,
					Source = null,
					Aliases = new string[1] { "date" }
				});
				types.Add(new ColumnSpec
				{
					ColumnName = "datetime2",
					DefaultSize = 17,
					Scale = 7,
					Alias = "datetime2({0})",
					DefaultValue = "scale",
					TypeName = "TIME",
					AllowNull = true,
					Searchable = false,
					Tag = null,
					Source = null,
					Aliases = new string[1] { "time" }
				});
			}
			types.Add(new ColumnSpec
			{
				ColumnName = "uniqueidentifier",
				DefaultSize = 9,
				Scale = 16,
				Alias = "uniqueidentifier",
				DefaultValue = null,
				TypeName = "UUID",
				AllowNull = false,
				Searchable = false,
				Tag = null,
				Source = null,
				Aliases = new string[1] { "uniqueidentifier" }
			});
			// TIMESTAMP is always written as datetime2, and datetime and smalldatetime are listed
			// as aliases of it.
			types.Add(new ColumnSpec
			{
				ColumnName = "datetime2",
				DefaultSize = 6,
				Scale = 7,
				Alias = "datetime2({0})",
				DefaultValue = "scale",
				TypeName = "TIMESTAMP",
				AllowNull = true,
				Searchable = false,
				Tag = null,
				Source = null,
				Aliases = new string[3] { "datetime", "datetime2", "smalldatetime" }
			});
			return types;
		}

		/// <summary>
		/// Turns one procedure-parameter row into a column description. Missing names fall back:
		/// specific_name to PROCEDURE_NAME, and specific_schema to the schema argument.
		/// </summary>
		protected internal override ColumnInfo2 ReadProcedureParameter(ResultSetReader reader, string catalog, string schema, string procedure)
		{
			string procedureName = reader.GetString("specific_name");
			if (StringUtil.vO(procedureName))
			{
				procedureName = reader.GetString("PROCEDURE_NAME");
			}
			string schemaName = reader.GetStringOr("specific_schema", schema);
			string parameterName = reader.GetString("parameter_name");
			// Drops a leading "@" so the bare name is stored. The full name below adds it back,
			// for example catalog db, schema dbo, procedure p and parameter @id give
			// [db].[dbo].[p].[@id].
			parameterName = ((!parameterName.StartsWith("@")) ? parameterName : parameterName.Substring(1));
			int typeCode = GetDbTypeCode(reader.GetString("data_type"));
			// Precision is taken from datetime_precision, then numeric_precision, then
			// character_maximum_length, and 2000 when none is present.
			int precision = reader.GetIntOr("datetime_precision", reader.GetIntOr("numeric_precision", reader.GetIntOr("character_maximum_length", 2000)));
			// 3 is the code MapTypeName returns for "bit", so bit parameters get precision 1.
			if (typeCode == 3)
			{
				precision = 1;
			}
			return new ColumnInfo2(reader.GetInt("ordinal_position"), StringUtil.rb("[{0}].[{1}].[{2}].[@{3}]", catalog, schemaName, procedureName, parameterName), catalog, schemaName, procedureName, parameterName, IsRedshift(reader.GetString("parameter_mode")), typeCode, precision, ReaderDefaults.j(typeCode, precision), reader.GetInt("numeric_scale"), false, false, DataAccessBase.qD(typeCode), null, null);
		}

		protected internal override bool IsDateTimeType(string typeName)
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Names that StringUtil.tA matches with "BINARY" are replaced by "VARBINARY" before the
		/// base mapping runs.
		/// </summary>
		public override ColumnSpec MapDataType(string typeName, int size, int precision, int scale, bool nullable)
		{
			string mappedName = typeName;
			if (StringUtil.tA(typeName, "BINARY"))
			{
				mappedName = "VARBINARY";
			}
			return base.MapDataType(mappedName, size, precision, scale, nullable);
		}

		protected internal override bool IsTinyIntType(string typeName)
		{
			return StringUtil.tA(typeName, "TINYINT");
		}

		/// <summary>
		/// Tries the base drop first. Only if it throws does it build a drop statement through
		/// TableRequest and IdentifierFormatter and execute that through v.
		/// </summary>
		public override void DropTableIfExists(QualifiedName table, bool ifExists)
		{
			bool dropped = false;
			Exception error;
			try
			{
				base.DropTableIfExists(table, ifExists);
				dropped = true;
			}
			catch (Exception ex)
			{
				error = ex;
			}
			if (!dropped)
			{
                TableRequest dropRequest = new TableRequest((SqlDialect)null);
                dropRequest.yu(table);
				IdentifierFormatter formatter = IdentifierFormatter.I();
				formatter.q(dropRequest);
                NamedItem statement = new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1);
                
                    try
                    {
                        v(statement, null, 0);
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
			}
		}

		/// <summary>
		/// Delegates to MapTypeName, so it follows that method's first-match order and its fallback
		/// to 16.
		/// </summary>
		protected internal override int GetDbTypeCode(string typeName)
		{
			return MapTypeName(typeName);
		}

		/// <summary>
		/// Returns an empty clause whether or not the column is nullable.
		/// </summary>
		public override string GetDefaultClause(bool nullable)
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// The Verbosity connection option sets the log level. A DetailedException from parsing it
		/// is ignored, which leaves the default DataAccessBase.auv.
		/// </summary>
		protected internal override IPlanner CreateLogger()
		{
			string verbosity = avf.GetConnectionOption("Verbosity");
			int level = DataAccessBase.auv;
			if (!StringUtil.vO(verbosity))
			{
				try
				{
					level = StringUtil.tk(verbosity, level);
				}
				catch (DetailedException)
				{
				}
			}
			return new TableWriter(this, avf.GetEventLog(), level);
		}

		/// <summary>
		/// Codes 5, 6 and 27 go through the base conversion and then the datetime range check. Code
		/// 1 is passed through unconverted, except that null becomes SqlBinary.Null. All other
		/// codes use the base conversion.
		/// </summary>
		public override object ConvertValue(object value, int typeCode, int flags)
		{
			object result = value;
			switch (typeCode)
			{
			case 5:
			case 6:
			case 27:
			{
				result = base.ConvertValue(value, typeCode, flags);
				if (result is DateTime)
				{
					DateTime dateTime = (DateTime)result;
					// A date outside MinDateTime..MaxDateTime becomes null when the
					// DataAccessBase.aut flag bit is set, and otherwise raises RealDbException.
					if (StringUtil.ri(dateTime, MaxDateTime) || StringUtil.rQ(dateTime, MinDateTime))
					{
						if ((flags & DataAccessBase.aut) > 0)
						{
							result = null;
							break;
						}
                        throw ResourceMessages.CreateException("RealDbException", "Data time [{0}] does not fall within the expected range.", value.ToString());
					}
				}
				break;
			}
			case 1:
				if (value == null)
				{
					result = SqlBinary.Null;
				}
				break;
			default:
				result = base.ConvertValue(value, typeCode, flags);
				break;
			}
			// Any TimeSpan result, from any branch, is rewritten. For example 1.02:03:04.005
			// becomes the string "02:03:04.005" when the DataAccessBase.auu bit is set. Without
			// it, it becomes the datetime 1753-01-02 02:03:04.005, since the day number is Days +
			// 1.
			if (result is TimeSpan)
			{
				TimeSpan timeSpan = (TimeSpan)result;
				result = (((flags & DataAccessBase.auu) > 0) ? ((object)timeSpan.ToString("hh':'mm':'ss'.'fff")) : ((object)new DateTime(1753, 1, timeSpan.Days + 1, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds)));
			}
			return result;
		}

		/// <summary>
		/// "XML" gets the extended code 65537, which matches the XML entry in GetDataTypes. Every
		/// other name uses the base result.
		/// </summary>
		protected internal override int GetExtendedTypeCode(string typeName, int typeCode)
		{
			if (StringUtil.tA("XML", typeName))
			{
				return 65537;
			}
			return base.GetExtendedTypeCode(typeName, typeCode);
		}

		/// <summary>
		/// Plain statements are formatted directly. A select with both limit and offset above zero
		/// is instead wrapped in a ROW_NUMBER() query, because this rendering pages rows through
		/// that window rather than a LIMIT clause.
		/// </summary>
		private string RenderStatement(ParsedStatement statement, NameCaseOptions nameOptions, SqlDialect dialect)
		{
            SelectStatement select = statement.AsSelect();
			IdentifierFormatter formatter = IdentifierFormatter.l(dialect);
			formatter.z(nameOptions);


			if (select != null && select.K() > 0 && select.Y() > 0)
			{
				// The row numbering needs an ordering, so paging without an ORDER BY is rejected
				// with an exception.
				if (select.tu().GetCount() <= 0)
				{
					throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
				}
				int offset = select.Y();
				int limit = select.K();
				select.p(new ValueExpression(LiteralKind.Number, (select.K() + offset).ToString()));
				select.p(new ValueExpression(LiteralKind.Number, limit.ToString()));
				SqlBuilder sql = new SqlBuilder();
				ItemList2<SqlNode> columns = select.Ga();
				sql.NM("SELECT ").NM(JoinQualifiedColumns(columns, "RowConstrainedResult", nameOptions)).NM(" FROM (SELECT ROW_NUMBER() OVER (")
					.NM(BuildOrderBy(select, nameOptions))
					.NM(") AS RowNum, ");
				sql.NM(JoinQualifiedColumns(columns, "InnerQueryResult", nameOptions)).NM(" FROM ");
                // The inner copy is formatted as a derived table named InnerQueryResult, and the
                // outer queries select the same columns by alias.
                SelectStatement inner = (SelectStatement)select.Gh();
				inner.yD(null);
				inner.p(null);
				inner.B(null);
				sql.NM("(").NM(formatter.Ak(inner)).NM(") AS InnerQueryResult");
				// The window keeps row numbers in [offset+1, offset+limit+1), for example offset
				// 20 and limit 10 give RowNum >= 21 AND RowNum < 31, which is rows 21 through 30.
				sql.NM(") AS RowConstrainedResult WHERE RowNum >= ").NM(offset + 1)
					.NM(" AND RowNum < ")
					.NM(limit + offset + 1)
					.NM(" ORDER BY RowNum");
				return sql.ToString();
			}
			return formatter.Ak(statement.GetNode());
		}

		/// <summary>
		/// Produces "alias.column" for each column, with both parts formatted through nameOptions.I
		/// and joined by ", ".
		/// </summary>
		private string JoinQualifiedColumns(ItemList2<SqlNode> columns, string alias, NameCaseOptions nameOptions)
		{
			SqlBuilder sql = new SqlBuilder();
			ItemListEnumerator<SqlNode> enumerator = columns.GetEnumerator();
			try
			{
				SqlNode current;
				while (enumerator.MoveNext())
				{
					current = enumerator.Current;
					// A separator is written only once the builder already holds text, so the
					// first column has no leading comma.
					if (sql.I() > 0)
					{
						sql.NM(", ");
					}
					sql.NM(nameOptions.I(alias)).NM(".").NM(nameOptions.I(current.l()));
				}
				return sql.ToString();
			}
			finally
			{
				// The enumerator is disposed in finally, so this runs even when formatting a
				// column throws.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		/// <summary>
		/// Builds the ORDER BY text used inside ROW_NUMBER() OVER. For items a ascending and b
		/// descending it yields "ORDER BY a ASC ,b DESC ", with each name formatted through
		/// nameOptions.I and a trailing space after each direction.
		/// </summary>
		private string BuildOrderBy(SelectStatement select, NameCaseOptions nameOptions)
		{
			string orderBy = "ORDER BY ";
			for (int i = 0; i < select.tu().GetCount(); i++)
			{
				string separator = ",";
				AliasedExpression item = select.tu().GetAt(i);
				string column = nameOptions.I(item.GetName());
				bool ascending = item.GetAlias() == Direction.Ascending;
				if (i == 0)
				{
					separator = "";
				}
				orderBy = orderBy + separator + column + ((!ascending) ? " DESC " : " ASC ");
			}
			return orderBy;
		}

		/// <summary>
		/// Looks the table up in sys.change_tracking_tables by OBJECT_ID. objectId stays -1 when no
		/// row comes back or the query fails, and that gives false.
		/// </summary>
		private bool IsChangeTrackingEnabled(QualifiedName table)
		{
			ResultSet results = null;
			CDataStatement statement = null;
			int objectId = -1;
			
				try
				{
					SqlBuilder sql = new SqlBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
					// The qualified name is embedded in a string literal, so its quotes are
					// doubled first.
					sql.NM(EscapeQuotes(table.GetQualifiedName())).NM("')");
                    RawStatement raw = new RawStatement((SqlDialect)null);
					raw.SetRemainder(sql.ToString());
					IdentifierFormatter formatter = IdentifierFormatter.I();
					formatter.q(raw);
                    statement = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 1));
                    results = CreateTable(statement, new TypedValueList(), 0);
					if (!results.Ri())
					{
						objectId = (int)results.eP(0, 11);
					}
                }
                catch (Exception ex)
				{
                    // Query errors are logged at level 5 rather than thrown, so a failed probe
                    // simply reads as "not enabled".
                    this.x(StringUtil.xB(ex), 5);
				}
				finally
				{
					// Result set and statement are released separately, and errors during release
					// are swallowed so cleanup never masks the outcome.
					if (results != null)
					{
						try
						{
							results.RP();
						}
						catch (Exception)
						{
						}
					}
					if (statement != null)
					{
						try
						{
							statement.wh();
						}
						catch (Exception)
						{
						}
					}
				}
			
			return objectId != -1;
		}

		/// <summary>
		/// Asks sys.sp_cdc_help_change_data_capture about the table. It returns true only when the
		/// call succeeds and results.Ri() is false. Any exception is logged and gives false.
		/// </summary>
		private bool IsChangeDataCaptureEnabled(QualifiedName table)
		{
			ResultSet results = null;
			CDataStatement statement = null;
			

				try
				{
					string schemaName = table.GetSchema();
					string tableName = table.GetName();
					// When exactly one table matches, its schema and table names replace the given
					// ones before they are passed to the procedure. Zero or several matches keep
					// the names as given.
					ColumnKey[] matches = GetTables(table.GetCatalog(), schemaName, tableName, new string[1] { "table" });
					if (matches != null && matches.Length == 1)
					{
						schemaName = matches[0].GetSchema();
						tableName = matches[0].GetTable();
					}
                    RawStatement raw = new RawStatement((SqlDialect)null);
					raw.SetRemainder("sys.sp_cdc_help_change_data_capture");
					TypedValueList parameters = new TypedValueList();
					parameters.Add(new TypedValue("@source_schema", schemaName));
					parameters.Add(new TypedValue("@source_name", tableName));
					IdentifierFormatter formatter = IdentifierFormatter.I();
					formatter.q(raw);
                    statement = CreateTableHandle(new NamedItem(ParsedStatement.ParseSingle(formatter.j()), 4));
                    results = CreateTable(statement, parameters, 0);
					if (!results.Ri())
					{
						return true;
					}
                }
                catch (Exception ex)
				{
                    this.x(StringUtil.xB(ex), 5);
				}
				finally
				{
					if (results != null)
					{
						try
						{
							results.RP();
						}
						catch (Exception)
						{
						}
					}
					if (statement != null)
					{
						try
						{
							statement.wh();
						}
						catch (Exception)
						{
						}
					}
				}
			
			return false;
		}

		/// <summary>
		/// Checks run in order and the first StringUtil.tN match wins, so the datetime family is
		/// tested before "date" and "time", and "bigint" before "int". Any unmatched name gets 16,
		/// the same code as the varchar group.
		/// </summary>
		protected internal int MapTypeName(string typeName)
		{
			if (StringUtil.tN(typeName, "bit"))
			{
				return 3;
			}
			if (StringUtil.tN(typeName, "datetimeoffset") || StringUtil.tN(typeName, "datetime2") || StringUtil.tN(typeName, "datetime") || StringUtil.tN(typeName, "smalldatetime"))
			{
				return 6;
			}
			if (StringUtil.tN(typeName, "date"))
			{
				return 5;
			}
			if (StringUtil.tN(typeName, "time"))
			{
				return 17;
			}
			if (StringUtil.tN(typeName, "decimal") || StringUtil.tN(typeName, "money") || StringUtil.tN(typeName, "smallmoney") || StringUtil.tN(typeName, "numeric"))
			{
				return 7;
			}
			// varbinary and image share code 1 with the binary, hierarchyid, geography and
			// timestamp group below.
			if (StringUtil.tN(typeName, "varbinary") || StringUtil.tN(typeName, "image"))
			{
				return 1;
			}
			if (StringUtil.tN(typeName, "binary") || StringUtil.tN(typeName, "hierarchyid") || StringUtil.tN(typeName, "geography") || StringUtil.tN(typeName, "timestamp"))
			{
				return 1;
			}
			if (StringUtil.tN(typeName, "bigint"))
			{
				return 12;
			}
			if (StringUtil.tN(typeName, "int"))
			{
				return 11;
			}
			if (StringUtil.tN(typeName, "smallint"))
			{
				return 10;
			}
			if (StringUtil.tN(typeName, "tinyint"))
			{
				return 14;
			}
			if (StringUtil.tN(typeName, "real"))
			{
				return 15;
			}
			if (StringUtil.tN(typeName, "float"))
			{
				return 8;
			}
			if (StringUtil.tN(typeName, "uniqueidentifier"))
			{
				return 9;
			}
			if (StringUtil.tN(typeName, "char") || StringUtil.tN(typeName, "nchar"))
			{
				return 23;
			}
			if (StringUtil.tN(typeName, "varchar") || StringUtil.tN(typeName, "nvarchar") || StringUtil.tN(typeName, "text") || StringUtil.tN(typeName, "ntext"))
			{
				return 16;
			}
			return 16;
		}
	}
}
