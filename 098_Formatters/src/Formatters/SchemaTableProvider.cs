/*
 * Answers SELECT queries against the built-in metadata tables and describes the columns of their
 * results. GetMetadataResult is the entry point: it fetches the data rows through GetMetadataRows,
 * builds a fixed column description for the queried table, and wraps both in a MetadataResultSet.
 * Row fetching hands most tables to the connection, and an empty name restriction widens to every
 * table, view or procedure, merged by AppendRows. The sys_sqlinfo rows come from GetCapabilities,
 * which builds them once from configuration and keeps them in a static field. FillMetadataTable
 * turns column descriptions into rows of a MetadataTable.
 */
using System;

using System.Collections.Generic;
using System.Data;


using System.Web;

namespace Formatters
{
	/// <summary>
	/// Answers queries on the metadata tables (sys_tables, sys_tablecolumns, sys_sqlinfo and the like)
	/// and describes the columns of their results.
	/// </summary>
	internal partial class SchemaTableProvider
	{
		/// <summary>
		/// Static cache of the sys_sqlinfo rows, shared by every instance. GetCapabilities fills it
		/// on first use; later calls find it non-null and reuse it without reading the settings
		/// again.
		/// </summary>
		private static ResultSet<ConnectorAttributes> sqlInfoRows;

		/// <summary>
		/// The connection that answers table, view, column, key and procedure lookups. Only
		/// instance methods use it; the static helpers never touch it.
		/// </summary>
		private HubSpotConnection connection;


		/// <summary>
		/// The connection is kept as passed; nothing here checks it for null, so a null one only
		/// fails later, when an instance method calls it.
		/// </summary>
		public SchemaTableProvider(HubSpotConnection connection)
		{
			this.connection = connection;
		}


		/* fills in the metadata using the data in the passed-in rows */
		internal static void FillMetadataTable(MetadataTable tables, List<ConnectorAttributes> rows)
		{
			// Adds one DataRow per element of rows, in list order. An empty list adds nothing, and
			// tables is changed in place.
			int rowIdx = 0;
			while (rowIdx < rows.Count)
			{
				ConnectorAttributes row = rows[rowIdx];

				DataRow dataRow = tables.NewRow();

				// The system type is computed once and written to three columns (L, M and Y), so
				// those three always hold the same value.
				Type type = SchemaHelper.GetSystemType(row);

				dataRow[MetadataTable.Q] = SchemaHelper.GetColumnName(row);
				dataRow[MetadataTable.r] = SchemaHelper.IsKeyColumn(row);
				dataRow[MetadataTable.G] = SchemaHelper.IsUniqueColumn(row);
				dataRow[MetadataTable.H] = SchemaHelper.GetOrdinal(row);
				dataRow[MetadataTable.L] = type;
				dataRow[MetadataTable.o] = SchemaHelper.GetTableName(row);
				dataRow[MetadataTable.K] = SchemaHelper.GetBaseServerName(row);
				dataRow[MetadataTable.a] = SchemaHelper.GetBaseSchemaName(row);
				dataRow[MetadataTable.V] = SchemaHelper.GetBaseCatalogName(row);
				dataRow[MetadataTable.x] = SchemaHelper.GetBaseTableName(row);

				dataRow[MetadataTable.S] = SchemaHelper.GetBaseColumnName(row);
				dataRow[MetadataTable.D] = SchemaHelper.GetDescription(row);
				dataRow[MetadataTable.M] = type;
				dataRow[MetadataTable.Y] = type;
				dataRow[MetadataTable.u] = SchemaHelper.IsReadOnlyColumn(row);
				dataRow[MetadataTable.e] = SchemaHelper.IsGeneratedColumn(row);
				dataRow[MetadataTable.W] = SchemaHelper.IsExpressionColumn(row);
				dataRow[MetadataTable.N] = SchemaHelper.GetIsNullable(row);
				dataRow[MetadataTable.c] = SchemaHelper.GetColumnSize(row);

				// The row is added only after every field is set; a throwing SchemaHelper call
				// leaves the table without that row.
				tables.Rows.Add(dataRow);

				rowIdx++;
			}
		}

		/// <summary>
		/// Creates a fresh MetadataTable and fills it through FillMetadataTable, so the result
		/// holds exactly rows.Count rows.
		/// </summary>
		internal static MetadataTable BuildMetadataTable(List<ConnectorAttributes> rows)
		{
			MetadataTable tables = new MetadataTable();
			FillMetadataTable(tables, rows);
			return tables;
		}

		/// <summary>
		/// Builds the cursor for a metadata query in two parts: the data rows from GetMetadataRows
		/// and a column description for the queried table. The caller gets both inside one
		/// MetadataResultSet.
		/// </summary>
		public QueryCursor GetMetadataResult(ParsedQuery cmd, ResultSet<NamedValue2> parms)
		{
			// A null result from cmd.s() means the statement is rejected with status 400 before
			// any lookup or connection call.
			if (cmd.s() == null)
			{
				throw ErrorBuilder.F(400, ErrorFactory.P("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			QueryPlan selectCmd = cmd.s();

			ResultSet<ConnectorAttributes> lastSelectArgs;

			/* the table+column values to support custom metadata queries */
			KeyValueStore<string, ResultSet<ConnectorAttributes>> materializedTables = new KeyValueStore<string, ResultSet<ConnectorAttributes>>();

			// Starts empty so that, when the fetch below is skipped, the cursor still gets a list
			// with zero rows rather than null.
			lastSelectArgs = new ResultSet<ConnectorAttributes>();

			// With no bdy there is nothing to evaluate, so metaFlag stays null and the skip test
			// below is never reached for it.
			object metaFlag = selectCmd.bdy == null ? null : selectCmd.bdy.yr(connection.IdentityTracker);
			// Rows are fetched when bdy is null. When bdy is set, they are skipped when yr returns
			// null or false. Example: yr returns false, so skipRows is true and only the column
			// description is built.
			bool skipRows = selectCmd.bdy != null && (metaFlag == null || metaFlag.Equals(false));
			if (!skipRows)
			{
				lastSelectArgs = GetMetadataRows(selectCmd, parms);
			}


			// This section maps result columns to their corresponding data types for each of the known tables.
			ResultSet<ConnectorAttributes> metadataArgs = null;
			// Read once and passed to every column builder, so all columns built here carry the
			// connection's current catalog and schema.
			string catalogName = connection.GetCatalogName();
			string schemaName = connection.GetSchemaName();
			// The first branch whose check passes picks the column layout; the order of the checks
			// decides which layout wins.
			if (HttpUtil.YS("sys_procedures", selectCmd.bdw))
			{
				metadataArgs = new ResultSet<ConnectorAttributes>();
				int index = 0;
				// Ordinals here start at 0 and rise by one per column. Only Id passes true as the
				// first flag.
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedures", "Id", index++, "string", true, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedures", "ProcedureName", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedures", "SchemaName", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedures", "CatalogName", index++, "string", false, true));
			}
			else if (HttpUtil.YS("sys_procedureparameters", selectCmd.bdw))
			{
				metadataArgs = new ResultSet<ConnectorAttributes>();
				int index = 0;
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "Id", index++, "string", true, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "ProcedureName", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "ParameterName", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "Ordinal", index++, "int", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "DataType", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "SystemDataType", index++, "Type", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "Description", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "Direction", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_procedureparameters", "Scale", index++, "int", false, true));
			}
			else if (HttpUtil.YS("sys_tables", selectCmd.bdw))
			{
				// Shared with other callers through the public static builder, so changing its
				// columns changes them everywhere it is used.
				metadataArgs = GetSysTableRows(catalogName, schemaName);
			}
			else if (HttpUtil.YS("sys_views", selectCmd.bdw))
			{
				metadataArgs = GetSysViewRows(catalogName, schemaName);
			}
			else if (HttpUtil.YS("sys_tablecolumns", selectCmd.bdw) || HttpUtil.YS("sys_viewcolumns", selectCmd.bdw))
			{
				// sys_tablecolumns and sys_viewcolumns share one 30-column layout.
				metadataArgs = GetTableColumnRows(catalogName, schemaName);
			}
			else if (HttpUtil.YS("sys_connection_props", selectCmd.bdw))
			{
				int index = 0;
				metadataArgs = new ResultSet<ConnectorAttributes>();
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Name", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "ShortDescription", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Type", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Values", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Default", index++, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Category", index++, "string", false, true));
			}
			else if (HttpUtil.YS("sys_keycolumns", selectCmd.bdw))
			{
				metadataArgs = GetKeyColumnRows(catalogName, schemaName);
			}
			else if (HttpUtil.YS("sys_sqlinfo", selectCmd.bdw) || HttpUtil.To(selectCmd.bdw))
			{
				// This branch also runs when HttpUtil.To accepts bdw. It then yields the two
				// columns Name and Value at ordinals 0 and 1.
				metadataArgs = new ResultSet<ConnectorAttributes>();
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Name", 0, "string", false, true));
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_connection_props", "Value", 1, "string", false, true));
			}
			else if (HttpUtil.YS("DUAL", selectCmd.bdw))
			{
				// A single string column DUMMY, matching the one row that GetMetadataRows returns
				// for DUAL.
				metadataArgs = new ResultSet<ConnectorAttributes>();
				metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "DUAL", "DUMMY", 0, "string", false, true));
			}
			else
			{
				/* not a metadata table: describe its columns through sys_tablecolumns */
				ParsedQuery tableMetadata = ParsedQuery.F("Select * from sys_tablecolumns WHERE TableName='" + selectCmd.bdw.Replace("'", "''") + "'");
				// Any other name is described by running a sys_tablecolumns query restricted to
				// that TableName, with single quotes doubled so the name stays inside the literal.
				// For O'Brien the text is TableName='O''Brien'. No parameters are passed.
				metadataArgs = this.GetMetadataRows(tableMetadata.s(), null);
			}

			// The key is bdw lowercased with the invariant culture, or an empty string when bdw is
			// null, so ToLowerInvariant is never called on null.
			materializedTables.h((selectCmd.bdw ?? "").ToLowerInvariant(), metadataArgs);

			// The cursor receives the data rows, the column descriptions, the parsed select and
			// the connection together.
			QueryCursor result = new MetadataResultSet(lastSelectArgs, materializedTables, selectCmd, connection);
			return result;
		}

		/// <summary>
		/// Five string columns at ordinals 0 to 4, with Id first and the only one passing true as
		/// the first flag.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetSysTableRows(string catalogName, string schemaName)
		{
			ResultSet<ConnectorAttributes> metadataArgs = new ResultSet<ConnectorAttributes>();
			int index = 0;
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tables", "Id", index++, "string", true, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tables", "SchemaName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tables", "TableName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tables", "CatalogName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tables", "Type", index++, "string", false, true));
			return metadataArgs;
		}

		/// <summary>
		/// Same five-column shape as GetSysTableRows, differing only in the table name written into
		/// each column.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetSysViewRows(string catalogName, string schemaName)
		{
			ResultSet<ConnectorAttributes> metadataArgs;
			metadataArgs = metadataArgs = new ResultSet<ConnectorAttributes>();
			int index = 0; // maintain for easier editing
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_views", "Id", index++, "string", true, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_views", "SchemaName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_views", "TableName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_views", "CatalogName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_views", "Type", index++, "string", false, true));
			return metadataArgs;
		}

		/// <summary>
		/// Describes the 30 columns of sys_tablecolumns. Each type comes from
		/// SchemaHelper.SchemaColumnTypes in order, so that array needs at least 30 entries or
		/// indexing throws.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetTableColumnRows(string catalogName, string schemaName)
		{
			ResultSet<ConnectorAttributes> metadataArgs = new ResultSet<ConnectorAttributes>();
			int index = 0; // maintain for easier editing
			// C# evaluates arguments left to right, so index + 1 is taken before index++ moves on.
			// The first column gets ordinal 1 and type entry 0, and the last gets ordinal 30 and
			// entry 29. These ordinals are 1-based, unlike the 0-based ones elsewhere here.
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "Id", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), true, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "ColumnName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "ColumnOrdinal", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "Ordinal", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "TableName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "BaseServerName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "BaseSchemaName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "BaseCatalogName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "BaseTableName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "BaseColumnName", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsDBGenerated", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "ColumnSize", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsLong", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsKey", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsRowVersion", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "SystemDataType", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "DataType", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsNullable", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsExpression", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsHidden", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsReadOnly", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "Description", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsAutoIncrement", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "IsUnique", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "NonVersionedProviderType", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "AllowDBNull", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "ProviderType", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "NumericScale", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "NumericPrecision", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_tablecolumns", "ORDINAL_POSITION", index + 1, ConfigReader.W(SchemaHelper.SchemaColumnTypes[index++]), false, true));
			return metadataArgs;
		}

		/// <summary>
		/// Six columns at ordinals 0 to 5; IsKey and IsForeignKey are typed boolean, and no column
		/// passes true as the first flag.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetKeyColumnRows(string catalogName, string schemaName)
		{
			ResultSet<ConnectorAttributes> metadataArgs = new ResultSet<ConnectorAttributes>();
			int index = 0; // maintain for easier editing
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "TableName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "ColumnName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "IsKey", index++, "boolean", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "IsForeignKey", index++, "boolean", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "ReferencedTableName", index++, "string", false, true));
			metadataArgs.Add(SchemaHelper.CreateColumn(catalogName, schemaName, "sys_keycolumns", "ReferencedColumnName", index++, "string", false, true));
			return metadataArgs;
		}

		/// <summary>
		/// Returns a new list holding the same row objects that match, in input order. Only "like"
		/// and "=" are handled, both compared case-sensitively; any other op matches nothing.
		/// Example: op "=" and value "COUNT" keep only rows whose attribute is exactly "COUNT".
		/// </summary>
		public static ResultSet<ConnectorAttributes> FilterRows(string columnName, string op, string value, ResultSet<ConnectorAttributes> tables)
		{
			ResultSet<ConnectorAttributes> matches = new ResultSet<ConnectorAttributes>();
			foreach (ConnectorAttributes table in tables)
			{
				string comparisonValue = table.GetAttr(columnName);
				// Rows lacking the attribute are dropped whatever the operator, so even a pattern
				// of "%" never matches them.
				if (comparisonValue != null)
				{
					bool match = false;

					// The SQL pattern is converted again for every row, since the conversion
					// happens inside the loop.
					if (op.Equals("like"))
					{
						match = LikeMatcher.F(comparisonValue, ToLikePattern(value));
					}
					else if (op.Equals("="))
					{
						// Ordinal, case-sensitive equality, so "count" does not match "COUNT".
						match = comparisonValue.Equals(value);
					}
					if (match)
					{
						matches.Add(table);
					}
				}
			}

			return matches;
		}

		/*- SQL LIKE pattern to wildcard pattern conversion -*/
		private static string ToLikePattern(string sqlPattern)
		{
			// Converts a LIKE pattern: '%' becomes '*' and '_' becomes '?', and a backslash makes
			// the next character literal. Example: a\_b% gives a_b*, because the '_' after the
			// backslash is kept as is. Two backslashes give one literal backslash.
			char backslash = '\\';
			bool escaping = false;
			LogBuilder patternBuilder = new LogBuilder();

			for (int i = 0; i < sqlPattern.Length; i++)
			{
				char c = sqlPattern[i];
				bool escaped = escaping;
				// A backslash only starts an escape when not already escaping; it is consumed and
				// the loop moves to the next character.
				if (!escaping && c == backslash)
				{
					escaping = true;
					continue;
				}
				escaping = false;
				if (escaped)
				{
					patternBuilder.xa(c);
				}
				else
				{
					/*- convert % and _ to the matcher's * and ? -*/
					if (c == '%')
					{
						patternBuilder.xa("*");
					}
					else if (c == '_')
					{
						patternBuilder.xa("?");
					}
					else
					{
						patternBuilder.xa(c);
					}
				}
			}
			// A backslash at the very end leaves escaping set with nothing after it, so it adds no
			// character to the pattern.
			string pattern = patternBuilder.ToString();
			return pattern;
		}

		/// <summary>
		/// Filters the sys_sqlinfo rows by a single column restriction. Any other restriction,
		/// including null, returns the full list.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetRestrictedRows(RestrictionSource meta)
		{
			ResultSet<ConnectorAttributes> sqlinfo = GetCapabilities();

			if (meta is ColumnRestriction)
			{
				ColumnRestriction restriction = (ColumnRestriction)meta;
				// All three of C, a and o must be non-null to filter; if any is missing, the full
				// list is returned unfiltered.
				if (restriction.C != null && restriction.a != null && restriction.o != null)
				{
					ResultSet<ConnectorAttributes> tableMatches = FilterRows(restriction.C.f, restriction.a, restriction.o.f, sqlinfo);
					return tableMatches;
				}
			}
			// This is the static cache itself, not a copy, so a caller that changes the list
			// changes what every later query sees.
			return sqlinfo;
		}

		/// <summary>
		/// Returns the Value of the first sys_sqlinfo row whose Name matches exactly and
		/// case-sensitively, or null when none matches.
		/// </summary>
		public static string GetSettingValue(string Name)
		{
			ResultSet<ConnectorAttributes> matches = GetCapabilities();
			matches = FilterRows("Name", "=", Name, matches);
			if (matches.Y() > 0)
			{
				return matches.O(0).GetAttr("Value");
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Same as ContainsSettingValue with comma false, so the whole stored value is tested at
		/// once rather than its comma-separated parts.
		/// </summary>
		public static bool IsSettingSet(string Name, string value)
		{
			bool hasValue = ContainsSettingValue(Name, value, false);
			return hasValue;
		}
		/// <summary>
		/// Returns false when the setting is absent. With comma true, each element HttpUtil.YX
		/// returns is trimmed and tested, and the first hit returns true. With comma false, the
		/// whole value is passed to StringUtil.s.
		/// </summary>
		public static bool ContainsSettingValue(string Name, string value, bool comma)
		{
			string infoValue = GetSettingValue(Name);
			if (infoValue != null)
			{
				if (comma)
				{
					// Trimming matters here because GetCapabilities joins some lists with ", ",
					// which leaves a leading space on each element after the first.
					string[] parts = HttpUtil.YX(infoValue, ',');
					foreach (string part in parts)
					{
						string trimmedPart = part.Trim();
						if (StringUtil.s(trimmedPart, value))
						{
							return true;
						}
					}
				}
				else
				{
					return StringUtil.s(infoValue, value);
				}
			}
			return false;
		}

		/// <summary>
		/// Builds the sys_sqlinfo rows from the capability flags and function settings on the first
		/// call. It always adds eleven rows in a fixed order, each with a Name and a Value.
		/// </summary>
		public static ResultSet<ConnectorAttributes> GetCapabilities()
		{
			// Nothing here guards this check against concurrent first calls. Once the list is
			// assigned, its contents are fixed until something else replaces it.
			if (sqlInfoRows == null)
			{
				sqlInfoRows = new ResultSet<ConnectorAttributes>();

				// Without the aggs capability, AGGREGATE_FUNCTIONS gets an empty string rather
				// than "NO".
				string aggs = "";
				if (IsCapable("aggs"))
				{
					aggs = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
				}
				sqlInfoRows.Add(CreateInfoRow("AGGREGATE_FUNCTIONS", aggs));
				sqlInfoRows.Add(CreateInfoRow("COUNT", IsCapable("count") ? "YES" : "NO"));

				LogBuilder ops = new LogBuilder();
				// GetSupportedOperators is called twice, once for the null test and once for the
				// loop. A null result leaves SUPPORTED_OPERATORS with whatever the empty builder's
				// ToString returns.
				if (GetSupportedOperators() != null)
				{
					foreach (string op in GetSupportedOperators())
					{
						if (ops.Q() > 0)
						{
							ops.xa(", ");
						}
						ops.xa(op);
					}
				}
				sqlInfoRows.Add(CreateInfoRow("SUPPORTED_OPERATORS", ops.ToString()));

				// Example: groupby on, groupbynorelation off and groupbycollate on gives
				// "EQUALS_SELECT, SQL_GB_COLLATE". With groupby off, the value stays "NO" and the
				// other two flags are ignored.
				string gbType = "NO";
				if (IsCapable("groupby"))
				{
					gbType = "";
					if (IsCapable("groupbynorelation"))
					{
						gbType = "NO_RELATION";
					}
					else
					{
						gbType = "EQUALS_SELECT";
					}
					if (IsCapable("groupbycollate"))
					{
						gbType += ", SQL_GB_COLLATE";
					}
				}
				sqlInfoRows.Add(CreateInfoRow("GROUP_BY", gbType));

				// When both flags are on, "joins" wins, so its shorter list is reported.
				string ojCapabilities = "";
				if (IsCapable("joins"))
				{
					ojCapabilities = "LEFT, RIGHT, FULL, INNER";
				}
				else if (IsCapable("joinsfull"))
				{
					ojCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
				}
				// OJ_CAPABILITIES and OUTER_JOINS both read "NO" only when neither join flag is
				// set.
				sqlInfoRows.Add(CreateInfoRow("OJ_CAPABILITIES", (IsCapable("joins") || IsCapable("joinsfull")) ? ojCapabilities : "NO"));
				sqlInfoRows.Add(CreateInfoRow("OUTER_JOINS", (IsCapable("joins") || IsCapable("joinsfull")) ? "YES" : "NO"));

				// As with joins, "subqueries" takes precedence over "subqueriesfull" when both are
				// on.
				string subqueries = "";
				if (IsCapable("subqueries"))
				{
					subqueries = "COMPARISON, EXISTS, IN";
				}
				else if (IsCapable("subqueriesfull"))
				{
					subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
				}
				sqlInfoRows.Add(CreateInfoRow("SUBQUERIES", (IsCapable("subqueries") || IsCapable("subqueriesfull")) ? subqueries : "NO"));

				// Each function row reads its connection property at build time; because the rows
				// are cached, changing the property later does not change these rows.
				sqlInfoRows.Add(CreateInfoRow("STRING_FUNCTIONS", GetStringFunctions()));
				sqlInfoRows.Add(CreateInfoRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));
				sqlInfoRows.Add(CreateInfoRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));
			}

			return sqlInfoRows;
		}

		/// <summary>
		/// When HttpUtil.To returns false for the StringFunctions property, each element from
		/// HttpUtil.YX is trimmed and uppercased, and the results are joined with "," and no
		/// spaces. Example: " left , concat" gives "LEFT,CONCAT". Otherwise the fixed default list
		/// is used.
		/// </summary>
		private static string GetStringFunctions()
		{
			string stringFunctions = HubSpotRegistry.ConnectionProperties.j("StringFunctions");
			if (!HttpUtil.To(stringFunctions))
			{
				LogBuilder builder = new LogBuilder();
				string[] functions = HttpUtil.YX(stringFunctions, ',');
				foreach (string function in functions)
				{
					String trimmed = function.Trim();
					if (builder.Q() > 0)
					{
						builder.xa(",");
					}
					builder.xa(trimmed.ToUpper());
				}
				return builder.ToString();
			}
			else
			{
				// The fallback used when the StringFunctions property value is rejected by
				// HttpUtil.To.
				return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
		}

		/// <summary>
		/// Follows the same steps as GetStringFunctions, with the NumericFunctions property and its
		/// own default list.
		/// </summary>
		private static string GetNumericFunctions()
		{
			string numFunctions = HubSpotRegistry.ConnectionProperties.j("NumericFunctions");
			if (!HttpUtil.To(numFunctions))
			{
				LogBuilder builder = new LogBuilder();
				string[] numfunctions = HttpUtil.YX(numFunctions, ',');
				foreach (string function in numfunctions)
				{
					String trimmed = function.Trim();
					if (builder.Q() > 0)
					{
						builder.xa(",");
					}
					builder.xa(trimmed.ToUpper());
				}
				return builder.ToString();
			}
			else
			{
				return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
		}

		/// <summary>
		/// Follows the same steps as GetStringFunctions, with the TimeDateFunctions property and a
		/// four-name default.
		/// </summary>
		private static string GetTimeDateFunctions()
		{
			string dtFunctions = HubSpotRegistry.ConnectionProperties.j("TimeDateFunctions");
			if (!HttpUtil.To(dtFunctions))
			{
				LogBuilder builder = new LogBuilder();
				string[] dtfunctions = HttpUtil.YX(dtFunctions, ',');
				foreach (string function in dtfunctions)
				{
					String trimmed = function.Trim();
					if (builder.Q() > 0)
					{
						builder.xa(",");
					}
					builder.xa(trimmed.ToUpper());
				}
				return builder.ToString();
			}
			else
			{
				return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
		}

		/// <summary>
		/// Each sys_sqlinfo row has just two attributes, Name and Value; FilterRows and
		/// GetSettingValue look rows up by these attribute names.
		/// </summary>
		private static ConnectorAttributes CreateInfoRow(string name, string value)
		{
			ConnectorAttributes metadata = RecordFactory.L();
			metadata.SetAttr("Name", name);
			metadata.SetAttr("Value", value);
			return metadata;
		}

		/// <summary>
		/// Passes the capability name to ConfigReader.h and returns its result unchanged.
		/// </summary>
		private static bool IsCapable(string queryName)
		{
			bool capable = global::ConfigReader.h(queryName);
			return capable;
		}

		/// <summary>
		/// The returned array is used directly; a null result is handled by the caller in
		/// GetCapabilities.
		/// </summary>
		private static string[] GetSupportedOperators()
		{
			string[] ops = global::ConfigReader.h();
			return ops;
		}

		/// <summary>
		/// Fetches the data rows for a metadata query. It reads the name restriction first, then
		/// calls the lookup that matches the table. An unknown table gives an empty list, never
		/// null.
		/// </summary>
		private ResultSet<ConnectorAttributes> GetMetadataRows(QueryPlan sel, ResultSet<NamedValue2> parms)
		{
			string tableName = null;
			ResultSet<ConnectorAttributes> lastSelectArgs = null;

			// Procedure tables are restricted by ProcedureName, normalized so that a leading
			// catalog or schema part is removed.
			if (HttpUtil.YS(sel.bdw, "sys_procedures") || HttpUtil.YS(sel.bdw, "sys_procedureparameters"))
			{
				tableName = GetRestrictionValue(sel, "ProcedureName", parms);
				if (!HttpUtil.To(tableName))
				{
					tableName = NormalizeProcedureName(tableName);
				}
			}
			else
			{
				tableName = GetRestrictionValue(sel, "TableName", parms);
				// Falls back to TABLE_NAME when TableName is absent or empty.
				if (tableName == null || tableName.Length == 0)
				{
					tableName = GetRestrictionValue(sel, "TABLE_NAME", parms);
				}
			}

			if (HttpUtil.YS("sys_procedures", sel.bdw))
			{
				lastSelectArgs = connection.GetStoredProcedures(tableName);
			}
			else if (HttpUtil.YS("sys_procedureparameters", sel.bdw))
			{
				lastSelectArgs = GetParametersFor(tableName);
			}
			else if (HttpUtil.YS("sys_tables", sel.bdw))
			{
				lastSelectArgs = connection.GetTables(tableName);
			}
			else if (HttpUtil.YS("sys_views", sel.bdw))
			{
				lastSelectArgs = connection.GetViews(tableName);
			}
			else if (HttpUtil.YS("sys_tablecolumns", sel.bdw))
			{
				lastSelectArgs = this.GetTableColumnsFor(tableName);
			}
			else if (HttpUtil.YS("sys_viewcolumns", sel.bdw))
			{
				lastSelectArgs = GetViewColumnsFor(tableName);
			}
			else if (HttpUtil.YS("sys_keycolumns", sel.bdw))
			{
				lastSelectArgs = GetKeyColumnsFor(tableName);
			}
			else if (HttpUtil.YS("sys_connection_props", sel.bdw))
			{
				// Connection properties come from a DataTable converted to rows; no name
				// restriction applies here.
				DataTable dt = DataSourceCache.X();
				lastSelectArgs = SchemaHelper.ConvertTableToRows(dt);
			}
			else if (HttpUtil.YS("sys_sqlinfo", sel.bdw))
			{
				// sys_sqlinfo is filtered by the query's restriction object directly, not by the
				// name read above.
				lastSelectArgs = GetRestrictedRows(sel.bdy);
			}
			else if (HttpUtil.YS("DUAL", sel.bdw))
			{
				// DUAL calls TestConnection first, so an exception it raises propagates before the
				// single row DUMMY = "X" is built.
				connection.TestConnection();
				lastSelectArgs = new ResultSet<ConnectorAttributes>();
				ConnectorAttributes result = RecordFactory.L();
				result.SetAttr("DUMMY", "X");
				lastSelectArgs.Add(result);
			}
			else
			{
				// Unknown tables, including the sys_tablecolumns query built for ordinary tables
				// when its check does not match, get zero rows here.
				lastSelectArgs = new ResultSet<ConnectorAttributes>();
			}

			return lastSelectArgs;
		}

		/// <summary>
		/// Returns null when there is no restriction on fieldName. When tableNameHolder.L() is
		/// true, f is looked up as a parameter name in parms and the parameter's value is converted
		/// through HttpUtil.Tx. Otherwise f itself is returned.
		/// </summary>
		private string GetRestrictionValue(QueryPlan sel, string fieldName, ResultSet<NamedValue2> parms)
		{
			/*- the table or procedure name -*/
			ParameterMetadata tableNameHolder = ConfigReader.N(sel.bdy, fieldName);
			string tableName;
			if (tableNameHolder == null)
			{
				tableName = null;
			}
			else if (tableNameHolder.L())
			{
				// it had better be a parameter
				NamedValue2 parameter = ConfigReader.I(parms, tableNameHolder.f);
				if (parameter == null)
				{
					// A parameter named in the query but not supplied fails the whole query with
					// status 400, naming the parameter in the message.
					throw ErrorBuilder.F(400, ErrorFactory.P("Parameter {0} was not found in the parameter collection.", new object[] { tableNameHolder.f }));
				}
				tableName = HttpUtil.Tx(parameter.Value);
			}
			else
			{
				tableName = tableNameHolder.f;
			}
			return tableName;
		}

		/// <summary>
		/// A non-empty stripped name returns that table's columns directly. An empty one lists the
		/// tables from GetTables and merges each table's columns in the order GetTables returns
		/// them.
		/// </summary>
		private ResultSet<ConnectorAttributes> GetTableColumnsFor(string tableName)
		{
			tableName = tableName ?? "";
			string path = SchemaHelper.StripTableSuffix(tableName);
			if (path != null && !path.Equals(""))
			{
				return connection.GetColumnsWithMode(path, LoadMode.Default);
			}

			// Here tableName is already "" rather than null, so the empty string is what GetTables
			// receives.
			ResultSet<ConnectorAttributes> matchingTables = connection.GetTables(tableName);
			ResultSet<ConnectorAttributes> lastSelectArgs = new ResultSet<ConnectorAttributes>();
			for (int j = 0; j < matchingTables.Y(); j++)
			{
				string fullTableName = matchingTables.O(j).GetAttr("TableName");
				// Recursing with each full name normally takes the direct branch above, because
				// those names are non-empty.
				ResultSet<ConnectorAttributes> metadataForTable = this.GetTableColumnsFor(fullTableName);
				AppendRows(metadataForTable, lastSelectArgs);
			}
			return lastSelectArgs;
		}

		/// <summary>
		/// Same shape as GetTableColumnsFor, but the list comes from GetViews, which receives
		/// tableName as given, possibly null.
		/// </summary>
		private ResultSet<ConnectorAttributes> GetViewColumnsFor(string tableName)
		{
			string path = SchemaHelper.StripTableSuffix(tableName == null ? "" : tableName);
			if (!HttpUtil.To(path))
			{
				return connection.GetColumnsWithMode(path, LoadMode.Default);
			}

			// Each view's columns come from the same GetColumnsWithMode call that tables use.
			ResultSet<ConnectorAttributes> matchingTables = connection.GetViews(tableName);
			ResultSet<ConnectorAttributes> lastSelectArgs = new ResultSet<ConnectorAttributes>();
			for (int j = 0; j < matchingTables.Y(); j++)
			{
				string fullTableName = matchingTables.O(j).GetAttr("TableName");
				ResultSet<ConnectorAttributes> metadataForTable = GetViewColumnsFor(fullTableName);
				AppendRows(metadataForTable, lastSelectArgs);
			}
			return lastSelectArgs;
		}

		/// <summary>
		/// Returns key rows from GetForeignKeys for one table, or, for an empty name, merges those
		/// rows for every table GetTables lists.
		/// </summary>
		private ResultSet<ConnectorAttributes> GetKeyColumnsFor(string tableName)
		{
			tableName = tableName != null ? tableName : "";
			string path = SchemaHelper.StripTableSuffix(tableName);
			if (path != null && !path.Equals(""))
			{
				return connection.GetForeignKeys(path, LoadMode.Default);
			}

			ResultSet<ConnectorAttributes> matchingTables = connection.GetTables(tableName);
			ResultSet<ConnectorAttributes> lastSelectArgs = new ResultSet<ConnectorAttributes>();
			for (int j = 0; j < matchingTables.Y(); j++)
			{
				string fullTableName = matchingTables.O(j).GetAttr("TableName");
				ResultSet<ConnectorAttributes> metadataForTable = GetKeyColumnsFor(fullTableName);
				AppendRows(metadataForTable, lastSelectArgs);
			}
			return lastSelectArgs;
		}

		/// <summary>
		/// A non-empty name goes straight to GetProcedureParameters; null or empty gathers
		/// parameters for every procedure GetStoredProcedures returns.
		/// </summary>
		private ResultSet<ConnectorAttributes> GetParametersFor(string procedureName)
		{
			if (procedureName != null && !procedureName.Equals(""))
			{
				return connection.GetProcedureParameters(procedureName);
			}
			else
			{
				// Here procedureName is null or empty, and it is passed on as such to list all
				// procedures.
				ResultSet<ConnectorAttributes> matchingProcedures = connection.GetStoredProcedures(procedureName);
				ResultSet<ConnectorAttributes> allParameters = new ResultSet<ConnectorAttributes>();
				for (int i = 0; i < matchingProcedures.Y(); i++)
				{
					ResultSet<ConnectorAttributes> metadataForProcedure = connection.GetProcedureParameters(matchingProcedures.O(i).GetAttr("ProcedureName"));
					AppendRows(metadataForProcedure, allParameters);
				}
				return allParameters;
			}
		}

		/// <summary>
		/// Splits the name and removes a leading catalog part, then a leading schema part, each
		/// only when more than one part remains. Example: with catalog Cat and schema Sch,
		/// Cat.Sch.P gives P. A bare Cat stays, since it is the only part.
		/// </summary>
		private string NormalizeProcedureName(string tableName)
		{
			ResultSet<string> path = this.SplitPath(tableName);
			string catalogName = connection.GetCatalogName();
			string schemaName = connection.GetSchemaName();
			// The Y() > 1 test keeps at least one part, so a name equal to the catalog is never
			// reduced to nothing.
			if (path.Y() > 1 && catalogName != null && StringUtil.s(catalogName, path.O(0)))
			{
				path.Remove(path.O(0));
			}
			if (path.Y() > 1 && schemaName != null && StringUtil.s(schemaName, path.O(0)))
			{
				path.Remove(path.O(0));
			}
			// The remaining parts are joined with "." in their original order.
			LogBuilder sb = new LogBuilder();
			foreach (string pathItem in path)
			{
				if (sb.Q() > 0)
				{
					sb.xa(".");
				}
				sb.xa(pathItem);
			}
			string finalTableName = sb.ToString();
			return finalTableName;
		}

		/// <summary>
		/// Reads tokens until the tokenizer reports none left. It then turns them into name parts:
		/// tokens with H set are kept whole, and the others are broken up with HttpUtil.Yd on ".".
		/// </summary>
		private ResultSet<string> SplitPath(string tablePath)
		{
			NameTokenizer tokenizer = new NameTokenizer(tablePath);
			ResultSet<ParameterMetadata> tokens = new ResultSet<ParameterMetadata>();
			while (tokenizer.nj())
			{
				try
				{
					tokens.Add(tokenizer.j());
				}
				catch (Exception)
				{
					// A tokenizer exception ends reading; the tokens read so far are still used,
					// so a bad tail is dropped rather than failing the query.
					break;
				}
			}
			ResultSet<string> parts = new ResultSet<string>();
			foreach (ParameterMetadata token in tokens)
			{
				// Tokens with H set are added whole, so any dots inside them are kept in the part.
				if (token.H)
				{
					parts.Add(token.f);
				}
				else if (!token.Equals(".")) // split names if there's a dot inside them
				{
					string tok = token.f;
					string[] names = HttpUtil.Yd(tok, ".");
					foreach (string name in names)
					{
						parts.Add(name);
					}
				}
			}
			return parts;
		}

		/// <summary>
		/// Appends every row of metadataForTable to target in order, leaving the source list
		/// unchanged.
		/// </summary>
		private void AppendRows(ResultSet<ConnectorAttributes> metadataForTable, ResultSet<ConnectorAttributes> target)
		{
			for (int j = 0; j < metadataForTable.Y(); j++)
			{
				target.Add(metadataForTable.O(j));
			}
		}
	}
}
