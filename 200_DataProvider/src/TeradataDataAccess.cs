/*
 * Adapts the shared CData driver access layer to Teradata by supplying type mappings, rendering
 * queries through the Teradata dialect, and creating and merging temporary tables. CreateTempTable
 * and MergeTempTable normalize each part of the temp table name and take its alias in the same
 * way, so one name given to both resolves to the same table. Both read the source table's columns
 * through GetColumns, and MergeTempTable passes them to MergeTables, which builds and runs one
 * MERGE statement. Column type changes go through the nested ColumnAlterer.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
namespace DataProvider
{
	internal class TeradataDataAccess : CDataDriverAccess
	{
		public TeradataDataAccess(IDatabase database) : base(database)
		{
		}

		/// <summary>
		/// Starts from the base capabilities and only turns on Validate.
		/// </summary>
		public override ExportSettings CreateCapabilities()
		{
			ExportSettings settings;
			settings = base.CreateCapabilities();
			settings.Validate = true;
			return settings;
		}

		/// <summary>
		/// Answers true for every type name, without looking at it.
		/// </summary>
		protected internal override bool IsDateTimeType(string typeName)
		{
			bool result = true;
			return result;
		}

		protected internal override SchemaMappingRewriter CreateRowLoader()
		{
			SchemaMappingRewriter rewriter;
			rewriter = new SchemaMappingRewriter(this, false, true);
			return rewriter;
		}

		/// <summary>
		/// Returns the normalized temp table name; any failure after the optional drop is rethrown
		/// as a provider exception naming the temp table.
		/// </summary>
		public override QualifiedName CreateTempTable(QualifiedName sourceTable, QualifiedName tempTableName, bool dropExisting, QueryOptions options)
		{
			string name;
			// Each name part is normalized separately before the qualified name is rebuilt, so the
			// drop, the create and the returned value all use the same form.
			name = this.NormalizeName(tempTableName.GetName());
			QualifiedName tempTable = QualifiedName.BeginWithParts(this.NormalizeName(tempTableName.GetCatalog()), this.NormalizeName(tempTableName.GetSchema()), name).GetAlias();
			if (dropExisting)
			{
				string text = tempTable.GetQualifiedName();
				string sql = StringUtil.Format("DROP TABLE {0} ALL", text);
				ParsedStatement statement = new ParsedStatement(sql, null, CommandKind.DropTable);
				try
				{
					this.ExecuteUpdate(new NamedItem(statement, 1), null, 0);
				}
				catch (Exception ex)
				{
					// A failed drop only logs a warning, so creation still goes ahead, for example
					// when no table of that name exists yet.
					int level = DataAccessBase.WarningLevel;
					string message = "Unable to drop the temp table[{0}], error: {1}";
					object[] array = new object[2];
					array[0] = text;
					array[1] = StringUtil.GetMessage(ex);
					this.LogMessage(level, message, array);
				}
			}
			try
			{
				// These checks sit inside the try, so a missing name surfaces as the wrapped
				// provider exception below rather than as this plain one.
				if (sourceTable == null || StringUtil.IsNullOrEmpty(sourceTable.GetName()) || tempTable == null || StringUtil.IsNullOrEmpty(tempTable.GetName()))
				{
					throw new Exception("Lack of the original table name or temp table name.");
				}
				// Column metadata comes from the source table; a null or empty result stops
				// creation, since the temp table is built from these columns.
				ConnectionSettings5[] columns = this.GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
				if (columns == null || columns.Length < 1)
				{
					throw new Exception("Lack of the column information.");
				}
				// The temp table is created from the source columns, passing the fixed GLOBAL
				// TEMPORARY and PRESERVE keywords to the shared helper.
				SchemaUtilities.ExecuteBulkInsert(this, tempTable, columns, "GLOBAL TEMPORARY", "PRESERVE", options);
			}
			catch (Exception ex2)
			{
				// Wraps both the validation errors above and any creation error, using an empty
				// string for the name when tempTable is null.
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to create the temp table '{0}'. Error message: [{1}].", new object[]
				{
					(tempTable == null) ? "" : tempTable.GetQualifiedName(),
					StringUtil.GetMessage(ex2)
				});
			}
			return tempTable;
		}

		/// <summary>
		/// Joins and copies rows between the source table and the normalized temp table using the
		/// source table's columns; all three failure paths report through the same message pattern.
		/// </summary>
		public override void MergeTempTable(QualifiedName sourceTable, QualifiedName tempTableName, QueryOptions options)
		{
			// Checked before any name is resolved, so this error can only report UNKNOWN for both
			// tables.
			if (sourceTable == null || StringUtil.IsNullOrEmpty(sourceTable.GetName()) || tempTableName == null || StringUtil.IsNullOrEmpty(tempTableName.GetName()))
			{
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					"UNKNOWN",
					"UNKNOWN",
					"Both the source table name and the temp table name are required."
				});
			}
			ConnectionSettings5[] array = null;
			// The exception is held rather than rethrown so the finally block can report it
			// together with the empty-column case.
			Exception ex = null;
			string text = this.NormalizeName(tempTableName.GetName());
			QualifiedName tempTable = QualifiedName.BeginWithParts(this.NormalizeName(tempTableName.GetCatalog()), this.NormalizeName(tempTableName.GetSchema()), text).GetAlias();
			try
			{
				array = this.GetColumns(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName(), null);
			}
			catch (Exception ex2)
			{
				ex = ex2;
			}
			finally
			{
				// Runs whether or not GetColumns threw: a thrown error supplies its own message,
				// while a null or empty result without an error gets a fixed message; either way
				// the merge stops here.
				if (array == null || array.Length == 0)
				{
					string text2;
					if (ex != null)
					{
						text2 = StringUtil.GetMessage(ex);
					}
					else
					{
						text2 = "Failed to retrieve the source table schema";
					}
					throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
					{
						sourceTable.GetQualifiedName(),
						this.QuoteName(tempTable),
						text2
					});
				}
			}
			try
			{
				// The temp table is passed as MergeTables' target and the source table as its
				// source, so the MERGE writes into the temp table.
				this.MergeTables(this, sourceTable, array, tempTable, options);
			}
			catch (Exception ex3)
			{
				throw ResourceMessages.CreateException(this.GetProviderName(), "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", new object[]
				{
					sourceTable.GetQualifiedName(),
					this.QuoteName(tempTable),
					StringUtil.GetMessage(ex3)
				});
			}
		}

		public override string GetDataAccessName()
		{
			string name;
			name = "CDataTeradataDataAccess";
			return name;
		}

		/// <summary>
		/// Delegates to an inner data access when one exists; otherwise renders the query itself.
		/// </summary>
		public override string RenderQuery(ColumnSchemaRow query)
		{
			DataAccessBase inner = this.GetInnerDataAccess();
			string sql;
			if (inner != null)
			{
				sql = inner.RenderQuery(query);
			}
			else
			{
				ParsedStatement statement = new ParsedStatement(query);
				// The optional rewriter visits the parsed statement before formatting, so its
				// changes appear in the rendered SQL.
				if (this.queryRewriter != null)
				{
					this.queryRewriter.VisitNode(statement);
				}
				SqlDialect dialect = new TeradataSqlDialect();
				IdentifierFormatter formatter = IdentifierFormatter.Create(dialect);
				sql = formatter.Format(statement.GetNode());
			}
			return sql;
		}

		/// <summary>
		/// Null or empty names give false at once; otherwise the name must match the CData Teradata
		/// provider string.
		/// </summary>
		public static bool IsTeradataConnection(string providerName)
		{
			bool result = !StringUtil.IsNullOrEmpty(providerName) && StringUtil.Matches(providerName, "System.Data.CData.Teradata");
			return result;
		}

		/// <summary>
		/// Ignores all three arguments and returns the factory for the CData Teradata provider.
		/// </summary>
		protected internal override ConnectionFactory CreateIdentifier(string providerName, string connectionString, ConnectionProperties<string, string> properties)
		{
			ConnectionFactory factory = ConnectionFactory.ForProvider("System.Data.CData.Teradata");
			return factory;
		}

		protected internal override IPlanner CreateLogger()
		{
			IPlanner planner = new TeradataDataAccess.ColumnAlterer(this, this.database.GetEventLog());
			return planner;
		}

		/// <summary>
		/// Builds a new list on each call, keeping the order added here; the CLOB and VARCHAR
		/// column names each occur twice with different TypeName or size fields.
		/// </summary>
		protected internal override TypeMappingList GetDataTypes()
		{
			TypeMappingList mappings = new TypeMappingList();
			mappings.Add(new ColumnSpec
			{
				ColumnName = "VARCHAR",
				TypeName = "VARCHAR",
				Scale = 32000,
				DefaultSize = 16,
				Alias = "VARCHAR",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				Tag = null,
				Source = null,
				Aliases = new string[]
				{
					"uuid"
				}
			});
			// Entries whose Alias has placeholders, such as CLOB({0}) and DECIMAL({0},{1}), carry
			// a DefaultValue with matching names: length for one placeholder, precision, scale for
			// two.
			mappings.Add(new ColumnSpec
			{
				ColumnName = "CLOB",
				Scale = int.MaxValue,
				DefaultSize = 16,
				Alias = "CLOB({0})",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				TypeName = "VARCHAR",
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "CHAR",
				TypeName = "CHAR",
				Scale = 32000,
				DefaultSize = 23,
				Alias = "CHAR",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				Tag = null,
				Source = null,
				Aliases = new string[]
				{
					"uuid"
				}
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "CLOB",
				Scale = int.MaxValue,
				SizeOverride = 16,
				DefaultSize = 23,
				Alias = "CLOB({0})",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				TypeName = "CHAR",
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "BYTEINT",
				Scale = 1,
				DefaultSize = 3,
				Alias = "BYTEINT",
				DefaultValue = null,
				TypeName = "BYTEINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "BYTE",
				Scale = 64000,
				DefaultSize = 1,
				Alias = "BYTE({0})",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				TypeName = "BINARY",
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "VARBYTE",
				Scale = 64000,
				DefaultSize = 1,
				Alias = "VARBYTE({0})",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				TypeName = "VARBINARY",
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "BIGINT",
				Scale = 19,
				DefaultSize = 12,
				Alias = "BIGINT",
				DefaultValue = null,
				TypeName = "BIGINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "INTEGER",
				Scale = 0,
				DefaultSize = 11,
				Alias = "INTEGER",
				DefaultValue = null,
				TypeName = "INTEGER",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "SMALLINT",
				Scale = 5,
				DefaultSize = 10,
				Alias = "SMALLINT",
				DefaultValue = null,
				TypeName = "SMALLINT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "FLOAT",
				Scale = 24,
				DefaultSize = 15,
				Alias = "FLOAT",
				DefaultValue = null,
				TypeName = "FLOAT",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null,
				Aliases = new string[]
				{
					"float",
					"double",
					"real"
				}
			});
			// DECIMAL is the only entry that sets Tag and Source, and the only one marked not
			// searchable.
			mappings.Add(new ColumnSpec
			{
				ColumnName = "DECIMAL",
				Scale = 38,
				DefaultSize = 7,
				Alias = "DECIMAL({0},{1})",
				AllowNull = true,
				Searchable = false,
				Tag = "38",
				Source = "0",
				TypeName = "DECIMAL",
				DefaultValue = "precision, scale"
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "DATE",
				Scale = 3,
				DefaultSize = 5,
				Alias = "DATE",
				DefaultValue = null,
				TypeName = "DATE",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "TIME",
				Scale = 5,
				DefaultSize = 17,
				Alias = "TIME",
				DefaultValue = null,
				TypeName = "TIME",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "TIMESTAMP",
				Scale = 8,
				DefaultSize = 6,
				Alias = "TIMESTAMP",
				DefaultValue = null,
				TypeName = "TIMESTAMP",
				AllowNull = true,
				Searchable = true,
				Tag = null,
				Source = null
			});
			mappings.Add(new ColumnSpec
			{
				ColumnName = "VARCHAR",
				TypeName = "VARCHAR",
				Scale = 16,
				DefaultSize = 9,
				Alias = "VARCHAR",
				AllowNull = false,
				Searchable = true,
				DefaultValue = "length",
				Tag = null,
				Source = null
			});
			return mappings;
		}

		/// <summary>
		/// Builds and runs one MERGE into targetTable (alias D) from sourceTable (alias S). Columns
		/// for which IsMatchingKey holds form the ON condition; the others form a fallback ON
		/// condition and the UPDATE SET list; every column goes into the INSERT lists. For key id
		/// and column name it yields ON (D.id=S.id) WHEN MATCHED THEN UPDATE SET name=S.name WHEN
		/// NOT MATCHED THEN INSERT (id, name) VALUES (S.id, S.name), with names quoted by
		/// QuoteColumnName.
		/// </summary>
		private void MergeTables(DataAccessBase dataAccess, QualifiedName sourceTable, ConnectionSettings5[] columns, QualifiedName targetTable, QueryOptions options)
		{
			string sourceName = dataAccess.QuoteName(sourceTable);
			string sourceAlias = "S";
			string targetName = dataAccess.QuoteName(targetTable);
			string targetAlias = "D";
			SqlBuilder keyCondition = new SqlBuilder();
			SqlBuilder matchCondition = new SqlBuilder();
			SqlBuilder updateSet = new SqlBuilder();
			SqlBuilder insertColumns = new SqlBuilder();
			SqlBuilder insertValues = new SqlBuilder();
			int i = 0;
			while (i < columns.Length)
			{
				ConnectionSettings5 column = columns[i];
				// Each column's name is its GetPassword value; the same quoted name serves both
				// aliases, since target and source share one column list.
				string quotedName = dataAccess.QuoteColumnName(column.GetPassword());
				string targetColumn = quotedName;
				if (SchemaUtilities.IsMatchingKey(column, options))
				{
					if (keyCondition.GetLength() > 0)
					{
						keyCondition.Append(" AND ");
					}
					keyCondition.Append(targetAlias).Append(".").Append(targetColumn);
					keyCondition.Append("=");
					keyCondition.Append(sourceAlias).Append(".").Append(quotedName);
				}
				else
				{
					if (matchCondition.GetLength() > 0)
					{
						matchCondition.Append(" AND ");
					}
					matchCondition.Append(targetAlias).Append(".").Append(targetColumn);
					matchCondition.Append("=");
					matchCondition.Append(sourceAlias).Append(".").Append(quotedName);
					if (updateSet.GetLength() > 0)
					{
						updateSet.Append(", ");
					}
					updateSet.Append(targetColumn);
					updateSet.Append("=");
					updateSet.Append(sourceAlias).Append(".").Append(quotedName);
				}
				if (insertColumns.GetLength() > 0)
				{
					insertColumns.Append(", ");
				}
				insertColumns.Append(targetColumn);
				if (insertValues.GetLength() > 0)
				{
					insertValues.Append(", ");
				}
				insertValues.Append(sourceAlias).Append(".").Append(quotedName);
				i++;
			}
			SqlBuilder merge = new SqlBuilder();
			// With no key columns the ON clause compares every non-key column; when every column
			// is a key, updateSet stays empty and the WHEN MATCHED branch is left out.
			merge.Append("MERGE INTO ").Append(targetName).Append(" AS ").Append(targetAlias).Append(" USING ").Append(" ").Append(sourceName).Append(" AS ").Append(sourceAlias).Append(" ON (").Append((keyCondition.GetLength() > 0) ? keyCondition : matchCondition).Append(")").Append((updateSet.GetLength() > 0) ? (" WHEN MATCHED THEN UPDATE SET " + updateSet) : "").Append(" WHEN NOT MATCHED THEN").Append(" INSERT (").Append(insertColumns).Append(")").Append(" VALUES (").Append(insertValues).Append(");");
			NamedItem item = new NamedItem(ParsedStatement.ParseSingle(merge.ToString()), 1);
			CDataStatement statement = null;
			ResultSet result = null;
			try
			{
				statement = dataAccess.CreateTableHandle(item);
				result = dataAccess.CreateTable(statement, new TypedValueList(), 0);
			}
			finally
			{
				// Close errors are swallowed so they cannot replace an exception from running the
				// MERGE; the result is closed before its statement.
				if (result != null)
				{
					try
					{
						result.Close();
					}
					catch (Exception ex)
					{
					}
				}
				if (statement != null)
				{
					try
					{
						statement.Close();
					}
					catch (Exception ex)
					{
					}
				}
			}
		}

		/// <summary>
		/// Changes one column's definition by formatting a command for it, logging it and running
		/// it through SourceDb.
		/// </summary>
		private sealed class ColumnAlterer : TableWriter
		{
			public ColumnAlterer(DataAccessBase dataAccess, Logger logger) : base(dataAccess, logger, 1)
			{
			}

			/// <summary>
			/// Requires all three arguments. The new definition starts from targetColumn, takes
			/// sourceColumn's GetPassword value as its label, and adjusts Alias or DefaultValue by
			/// targetColumn's GetPort value.
			/// </summary>
			protected internal override void ChangeColumnType(QualifiedName table, ConnectionSettings5 sourceColumn, ConnectionSettings5 targetColumn, int sizeFactor)
			{
				if (table == null || sourceColumn == null || targetColumn == null)
				{
					throw new Exception("Lack of the table name or the column information for changing column data type or column size or scale.");
				}
				ItemList2<ColumnSpec3> columns = new ItemList2<ColumnSpec3>();
				ColumnSpec3 column = ReplicationTableHelper.CreateColumnInfo(targetColumn);
				column.Label = sourceColumn.GetPassword();
				// For GetPort 16 or 23 the Alias becomes GetRetryCount times sizeFactor, e.g. 50
				// with a factor of 4 gives "200".
				if (targetColumn.GetPort() == 16 || targetColumn.GetPort() == 23)
				{
					column.Alias = (targetColumn.GetRetryCount() * sizeFactor).ToString();
				}
				else if (targetColumn.GetPort() == 7)
				{
					// For GetPort 7 values only grow: the source's GetRetryDelay replaces Alias
					// and its GetPoolSize replaces DefaultValue when larger; otherwise the values
					// from CreateColumnInfo stay.
					if (sourceColumn.GetRetryDelay() > targetColumn.GetRetryDelay())
					{
						column.Alias = sourceColumn.GetRetryDelay().ToString();
					}
					if (sourceColumn.GetPoolSize() > targetColumn.GetPoolSize())
					{
						column.DefaultValue = sourceColumn.GetPoolSize().ToString();
					}
				}
				columns.Add(column);
				// The single column is wrapped in a batch and then in a RenameSource command aimed
				// at the table, which the default formatter turns into SQL text.
				BatchCommand batch = new BatchCommand(columns, false, false);
				RenameSource command = new RenameSource(false, batch);
				command.SetTable(table);
				IdentifierFormatter formatter = IdentifierFormatter.CreateDefault();
				formatter.Write(command);
				NamedItem item = new NamedItem(ParsedStatement.ParseSingle(formatter.GetText()), 1);
				base.LogQuery(this.logger, 4, item.GetTarget(), null);
				CDataStatement statement = null;
				ResultSet result = null;
				try
				{
					statement = this.SourceDb.CreateTableHandle(item);
					result = this.SourceDb.CreateTable(statement, new TypedValueList(), 0);
				}
				finally
				{
					if (result != null)
					{
						try
						{
							result.Close();
						}
						catch (Exception ex)
						{
						}
					}
					if (statement != null)
					{
						try
						{
							statement.Close();
						}
						catch (Exception ex)
						{
						}
					}
				}
			}
		}
	}
}
