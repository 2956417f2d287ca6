/*
 * Answers SELECT queries aimed at built-in metadata tables such as sys_tables, sys_tablecolumns,
 * sys_procedures, sys_keycolumns, sys_sqlinfo and DUAL by pairing data rows with a list of column
 * descriptors. ExecuteMetadataQuery is the entry point: it calls GetMetadataRows for the data,
 * builds the descriptors for the name in select.l, and hands both to a ScriptDataReader.
 * GetMetadataRows pulls a name filter out of the query's Y expression through GetFilterValue, then
 * either asks the connection directly or walks every table, view or procedure and concatenates the
 * per-item results. The static side builds a capability list once, keeps it in metaDataInfo, and
 * answers GetInfoValue, IsSupported and ListContains from it through FilterRows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace cos160P
{
	partial class MetadataQuery
	{
		/// <summary>
		/// Built on the first GetMetaDataInfo call and reused by every later call and every
		/// instance, so capability answers are fixed at that moment; GetRestrictions can return
		/// this same list object to callers.
		/// </summary>
		static RowList<HOT> metaDataInfo = null;
		/// <summary>
		/// Supplies the function registry, the default catalog and schema, and every table, view,
		/// procedure and key lookup used by the instance methods.
		/// </summary>
		CacheConnection connection;
		
		public MetadataQuery(CacheConnection connection)
		{
			this.connection = connection;
		}
		
		/// <summary>
		/// Appends one row to tbl for each HOT in hash, in list order, with every cell filled
		/// through a SchemaHelper getter; an empty list adds no rows.
		/// </summary>
		static internal void FillRows(ik tbl, List<HOT> hash)
		{
			for (int i = 0; i < hash.Count; i++)
			{
				HOT hot = hash[i];
				DataRow r = tbl.NewRow();
				// Looked up once per row because the same system type is written into three
				// separate cells: ik.Q, ik.d and ik.awa.
				Type theclass = SchemaHelper.GetSystemType(hot);
				r[ik.x] = SchemaHelper.GetColumnName(hot);
				r[ik.s] = SchemaHelper.IsKeyColumn(hot);
				r[ik.i] = SchemaHelper.IsUnique(hot);
				r[ik.n] = SchemaHelper.GetOrdinal(hot);
				r[ik.Q] = theclass;
				r[ik.v] = SchemaHelper.GetTableName(hot);
				r[ik.L] = SchemaHelper.GetBaseServerName(hot);
				r[ik.W] = SchemaHelper.GetBaseSchemaName(hot);
				r[ik.e] = SchemaHelper.GetBaseCatalogName(hot);
				r[ik.O] = SchemaHelper.GetBaseTableName(hot);
				r[ik.r] = SchemaHelper.GetBaseColumnName(hot);
				r[ik.P] = SchemaHelper.GetDescription(hot);
				r[ik.d] = theclass;
				r[ik.awa] = theclass;
				r[ik.F] = SchemaHelper.IsReadOnly(hot);
				r[ik.c] = SchemaHelper.IsGeneratedColumn(hot);
				r[ik.M] = SchemaHelper.IsExpression(hot);
				r[ik.J] = SchemaHelper.IsNullable(hot);
				r[ik.A] = SchemaHelper.GetColumnSize(hot);
				tbl.Rows.Add(r);
			}
		}
		
		/// <summary>
		/// Builds a fresh ik and fills it through FillRows, so the result holds exactly hash.Count
		/// rows.
		/// </summary>
		static internal ik BuildTable(List<HOT> hash)
		{
			ik tbl = new ik();
			FillRows(tbl, hash);
			return tbl;
		}

		/// <summary>
		/// Fetches the data rows first, then chooses the column descriptors from select.l, and
		/// registers them in a one-entry map keyed by the lower-cased name. That map and the rows
		/// together form the returned reader.
		/// </summary>
		public DataReaderBase ExecuteMetadataQuery(DatabaseInfo sql, RowList<BoundParameter> parameters)
		{
			// Any statement for which sql.f() gives null is rejected with error code 400 before
			// anything is fetched.
			if (sql.f() == null)
			{
                throw ErrorFactory.CreateException(400, ErrorFactory2.l("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			
			ExternalTable select = sql.f();
			
			RowList<HOT> rows = new RowList<HOT>();
			
			// Y is evaluated against the connection's function registry only when present; with no
			// Y, whereResult stays null and is never inspected.
			object whereResult = ((QueryBase)select).Y == null ? null : ((QueryBase)select).Y.Fv(connection.functionRegistry);
			// Rows stay empty only when Y exists and evaluates to null or false, so a filter that
			// can never hold skips every lookup; with no Y, or any other result, GetMetadataRows
			// runs.
			if (!(((QueryBase)select).Y != null && (whereResult == null || whereResult.Equals(false))))
			{
				rows = this.GetMetadataRows(select, parameters);
			}
			
			RowList<HOT> metatables = null;
			// Receives a single entry after the branches below, keyed by the lower-cased select.l.
			EntityMap<string, RowList<HOT>> resultMetaTables = new EntityMap<string, RowList<HOT>>();
			string cat = connection.GetCatalogName();
			string schema = connection.GetSchemaName();
			// Each branch builds column descriptors for one metadata table. The fixed lists number
			// their columns from 0, while GetTableColumnsSchema numbers from 1.
			if (StringUtil.HL("sys_procedures", select.l))
			{
				metatables = new RowList<HOT>();
				int ordinal = 0;
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedures", "Id", ordinal++, "string", true, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedures", "ProcedureName", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedures", "SchemaName", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedures", "CatalogName", ordinal++, "string", false, true));
			}
			else if (StringUtil.HL("sys_procedureparameters", select.l))
			{
				metatables = new RowList<HOT>();
				int ordinal = 0;
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "Id", ordinal++, "string", true, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "ProcedureName", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "ParameterName", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "Ordinal", ordinal++, "int", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "DataType", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "SystemDataType", ordinal++, "Type", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "Description", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "Direction", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_procedureparameters", "Scale", ordinal++, "int", false, true));
			}
			else if (StringUtil.HL("sys_tables", select.l))
			{
				// The tables, views, table-columns and key-columns layouts come from the public
				// static builders so other code can reuse them.
				metatables = GetTablesSchema(cat, schema);
			}
			else if (StringUtil.HL("sys_views", select.l))
			{
				metatables = GetViewsSchema(cat, schema);
			}
			else if (StringUtil.HL("sys_tablecolumns", select.l) || StringUtil.HL("sys_viewcolumns", select.l))
			{
				metatables = GetTableColumnsSchema(cat, schema);
			}
			else if (StringUtil.HL("sys_connection_props", select.l))
			{
				int ordinal = 0;
				metatables = new RowList<HOT>();
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Name", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "ShortDescription", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Type", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Values", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Default", ordinal++, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Category", ordinal++, "string", false, true));
			}
			else if (StringUtil.HL("sys_keycolumns", select.l))
			{
				metatables = GetKeyColumnsSchema(cat, schema);
			}
            else if (StringUtil.HL("sys_sqlinfo", select.l) || StringUtil.eI(select.l))
			{
				// Only two columns, Name and Value, at ordinals 0 and 1; these match the attribute
				// names CreateInfoRow writes.
				metatables = new RowList<HOT>();
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Name", 0, "string", false, true));
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_connection_props", "Value", 1, "string", false, true));
			}
			else if (StringUtil.HL("DUAL", select.l))
			{
				// DUAL has a single string column, DUMMY, which matches the one row
				// GetMetadataRows returns for it.
				metatables = new RowList<HOT>();
				metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "DUAL", "DUMMY", 0, "string", false, true));
			}
			else
			{
                // Any other name is taken as a user table, and its column list is read from
                // sys_tablecolumns. Single quotes are doubled so the name survives inside the
                // literal, e.g. O'Brien becomes 'O''Brien'.
                ExternalTable sys_tablecolumns = DatabaseInfo.i("Select * from sys_tablecolumns WHERE TableName='" + select.l.Replace("'", "''") + "'").f();
				
				// This query will call the appropriate branch above to return fields for the current table
				metatables = this.GetMetadataRows(sys_tablecolumns, null);
			}
			
			// A null select.l is stored under the empty string instead of failing on
			// ToLowerInvariant.
			resultMetaTables.W((select.l ?? "").ToLowerInvariant(), metatables);
			return new ScriptDataReader(rows, resultMetaTables, (QueryBase)select, connection);
		}
		
		/// <summary>
		/// Five string columns numbered 0 to 4, with Id the only column built with true for its
		/// first flag.
		/// </summary>
		public static RowList<HOT> GetTablesSchema(string cat, string schema)
		{
			int ordinal = 0;
			RowList<HOT> metatables = new RowList<HOT>();
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tables", "Id", ordinal++, "string", true, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tables", "SchemaName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tables", "TableName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tables", "CatalogName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tables", "Type", ordinal++, "string", false, true));
			return metatables;
		}
		
		/// <summary>
		/// Same five-column layout as GetTablesSchema, only labelled with sys_views.
		/// </summary>
		public static RowList<HOT> GetViewsSchema(string cat, string schema)
		{
			int ordinal = 0;
			RowList<HOT> metatables = new RowList<HOT>();
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_views", "Id", ordinal++, "string", true, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_views", "SchemaName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_views", "TableName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_views", "CatalogName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_views", "Type", ordinal++, "string", false, true));
			return metatables;
		}
		
		/// <summary>
		/// Unlike the other builders, ordinals here are 1-based and each column's type comes from
		/// SchemaHelper.ColumnTypes at the 0-based position, passed through ParameterResolver.f.
		/// SchemaHelper.ColumnTypes must therefore hold at least 30 entries, one per column added
		/// below.
		/// </summary>
		public static RowList<HOT> GetTableColumnsSchema(string cat, string schema)
		{
			int ordinal = 0;
			RowList<HOT> metatables = new RowList<HOT>();
			// Arguments are evaluated left to right, so ordinal + 1 is read before ordinal++ runs.
			// The first call gets ordinal 1 with ColumnTypes[0] and leaves ordinal at 1; the next
			// gets 2 with ColumnTypes[1].
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "Id", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), true, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "ColumnName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "ColumnOrdinal", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "Ordinal", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "TableName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "BaseServerName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "BaseSchemaName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "BaseCatalogName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "BaseTableName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "BaseColumnName", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsDBGenerated", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "ColumnSize", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsLong", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsKey", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsRowVersion", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "SystemDataType", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "DataType", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsNullable", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsExpression", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsHidden", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsReadOnly", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "Description", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsAutoIncrement", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "IsUnique", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "NonVersionedProviderType", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "AllowDBNull", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "ProviderType", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "NumericScale", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "NumericPrecision", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			// The 30th column, so it gets ordinal 30 and reads ColumnTypes[29].
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_tablecolumns", "ORDINAL_POSITION", ordinal + 1, ParameterResolver.f(SchemaHelper.ColumnTypes[ordinal++]), false, true));
			return metatables;
		}
		
		/// <summary>
		/// Six columns numbered 0 to 5; IsKey and IsForeignKey are declared as boolean and the rest
		/// as string.
		/// </summary>
		public static RowList<HOT> GetKeyColumnsSchema(string cat, string schema)
		{
			int ordinal = 0;
			RowList<HOT> metatables = new RowList<HOT>();
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "TableName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "ColumnName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "IsKey", ordinal++, "boolean", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "IsForeignKey", ordinal++, "boolean", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "ReferencedTableName", ordinal++, "string", false, true));
			metatables.Add(SchemaHelper.BuildColumnRow(cat, schema, "sys_keycolumns", "ReferencedColumnName", ordinal++, "string", false, true));
			return metatables;
		}
		
		/// <summary>
		/// Despite their names, cat is the attribute to read from each row, schema is the operator
		/// ("LIKE" or "="), and value is the operand. Matching rows keep their original order in a
		/// new list, and the input list is left unchanged.
		/// </summary>
		public static RowList<HOT> FilterRows(string cat, string schema, string value, RowList<HOT> rows)
		{
			RowList<HOT> results = new RowList<HOT>();
			
			ColumnEnumerator<HOT> iter = rows.t();
			try
			{
				while (iter.MoveNext())
				{
					HOT row = iter.Current;
					// A row that lacks the attribute, or has a null value for it, is skipped for
					// every operator.
					string thisvalue = row.GetAttr(cat);
					if (thisvalue != null)
					{
						bool contains = false;
						// The operator must match "LIKE" or "=" exactly as written. Any other
						// operator, including lower-case "like", leaves contains false, so the
						// result is empty.
						if (schema.Equals("LIKE"))
						{
							contains = HuF.h(thisvalue, LikeToWildcard(value));
						}
						else if (schema.Equals("="))
						{
							contains = TextUtil.e(thisvalue, value);
						}
						if (contains)
						{
							results.Add(row);
						}
					}
				}
			}
			finally
			{
				// The enumerator is disposed even if a comparison throws partway through the rows.
				if (iter != null)
				{
					((System.IDisposable)iter).Dispose();
				}
			}
			return results;
		}

        // Converts a SQL LIKE pattern into a wildcard pattern and returns it as a string
        private static string LikeToWildcard(string x)
        {
            // A backslash makes the next character literal, so an escaped % or _ is copied
            // unchanged instead of becoming a wildcard.
            char escapeChar = '\\';
            bool escaped = false;
            TextBuilder sb = new TextBuilder();
            for (int i = 0; i < x.Length; i++)
            {
                char c = x[i];
                // The previous character's escape state is needed because escaped is overwritten
                // before the current character is emitted.
                bool last_escaped = escaped;
                // A backslash that is itself escaped clears the flag, so a doubled backslash
                // produces one literal backslash.
                if (escaped || c != escapeChar)
                {
                    escaped = false;
                }
                else
                {
                    escaped = true;
                }
                if (!escaped)
                {
                    // The backslash that starts an escape is never emitted, and a trailing lone
                    // backslash simply disappears.
                    if (!last_escaped && c == '%')
                        sb.UC("*");
                    else if (!last_escaped && c == '_')
                        sb.UC("?");
                    else
                        sb.UC(c);
                }
            }
            // Example: a\%b_c% gives a%b?c*, because the escaped % stays literal, _ becomes ? and
            // the final % becomes *.
            string sh = sb.ToString();
            return sh;
        }
		
		/// <summary>
		/// Filters the cached capability list only when a is a ComparisonFilter with bdm, E and bdn
		/// all set, using bdm.x as the attribute, E as the operator and bdn.x as the operand.
		/// </summary>
		public static RowList<HOT> GetRestrictions(FilterExpression a)
		{
			RowList<HOT> metatables = GetMetaDataInfo();
			if (a is ComparisonFilter)
			{
				ComparisonFilter c = (ComparisonFilter)a;
				if (c.bdm != null && c.E != null && c.bdn != null)
				{
					return FilterRows(c.bdm.x, c.E, c.bdn.x, metatables);
				}
			}
			// Any other filter, including null, returns the shared cached list itself rather than
			// a copy.
			return metatables;
		}

		// Gets the value of an SQL info property
		public static string GetInfoValue(string stat)
		{
			// The lookup matches against the Name attribute that CreateInfoRow writes, using the
			// "=" operator.
			RowList<HOT> g = MetadataQuery.GetMetaDataInfo();
			
			g = MetadataQuery.FilterRows("Name", "=", stat, g);
			if (g.M() > 0)
			{
				// With duplicate names the first match in build order wins; no match gives null.
				return g.s(0).GetAttr("Value");
			}
			return null;
		}
		
		/// <summary>
		/// Compares the whole stored value against value; for example IsSupported("COUNT", "YES")
		/// is true only when the COUNT row holds YES.
		/// </summary>
		static public bool IsSupported(string stat, string value)
		{
			bool supported = MetadataQuery.ListContains(stat, value, false);
			return supported;
		}
		
		/// <summary>
		/// Returns false when stat has no entry. When commaDelimitedList is true, each piece is
		/// trimmed and compared on its own, so "AVG, COUNT" contains COUNT despite the space.
		/// </summary>
		static public bool ListContains(string stat, string value, bool commaDelimitedList)
		{
			string allvalues = MetadataQuery.GetInfoValue(stat);
			if (allvalues != null)
			{
				if (commaDelimitedList)
				{
					// Pieces are trimmed one at a time and the loop returns on the first match, so
					// duplicates in the list make no difference.
					string[] values = StringUtil.Hr(allvalues, ',');
					foreach (string v in values)
					{
						string value2 = v.Trim();
						if (TextUtil.e(value2, value))
						{
							return true;
						}
					}
				}
				else
				{
					// Without list mode the full stored string is compared, so "AVG, COUNT" does
					// not match COUNT.
					return TextUtil.e(allvalues, value);
				}
			}
			return false;
		}
		
		/// <summary>
		/// Builds ten Name/Value rows on the first call, always in the same order from
		/// AGGREGATE_FUNCTIONS to TIMEDATE_FUNCTIONS, and caches them. Later calls return that list
		/// as is, so settings read through iB or ConnectionSettings afterwards are not picked up.
		/// </summary>
		static public RowList<HOT> GetMetaDataInfo()
		{
			// Nothing guards this check against two callers building the list at the same moment.
			if (metaDataInfo == null)
			{
				metaDataInfo = new RowList<HOT>();
				string aggfuncs = "";
				// Without aggs support the row still exists but holds an empty value, rather than
				// being left out.
				if (MetadataQuery.IsOperationSupported("aggs"))
				{
					aggfuncs = "AVG, COUNT, MAX, MIN, SUM, DISTINCT";
				}
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("AGGREGATE_FUNCTIONS", aggfuncs));
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("COUNT", MetadataQuery.IsOperationSupported("count") ? "YES" : "NO"));
				TextBuilder strops = new TextBuilder();
				// When GetSupportedOperators returns null the row gets an empty string. Otherwise
				// the parts are joined with ", ", and the separator is added once strops.k() is
				// positive.
				if (MetadataQuery.GetSupportedOperators() != null)
				{
					string[] parts = MetadataQuery.GetSupportedOperators();
					foreach (string part in parts)
					{
						if (strops.k() > 0)
						{
							strops.UC(", ");
						}
						strops.UC(part);
					}
                }
				
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("SUPPORTED_OPERATORS", strops.ToString()));
				// Without groupby support the value is NO. With it, NO_RELATION or EQUALS_SELECT
				// is chosen, and groupbycollate can add a suffix, e.g. "EQUALS_SELECT,
				// SQL_GB_COLLATE".
				string grpby = "NO";
				if (MetadataQuery.IsOperationSupported("groupby"))
				{
					grpby = "";
					if (MetadataQuery.IsOperationSupported("groupbynorelation"))
					{
						grpby = "NO_RELATION";
					}
					else
					{
						grpby = "EQUALS_SELECT";
					}
					if (MetadataQuery.IsOperationSupported("groupbycollate"))
					{
						grpby += ", SQL_GB_COLLATE";
					}
				}
				
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("GROUP_BY", grpby));

                string ojCapabilities = "";
				// When both joins and joinsfull report support, joins wins and the shorter list is
				// used.
				if (MetadataQuery.IsOperationSupported("joins"))
				{
					ojCapabilities = "LEFT, RIGHT, FULL, INNER";
				}
				else if (MetadataQuery.IsOperationSupported("joinsfull"))
				{
					ojCapabilities = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
				}
				
				// The same two checks are repeated here, so OJ_CAPABILITIES gets NO instead of an
				// empty string when neither kind of join is supported.
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("OJ_CAPABILITIES", MetadataQuery.IsOperationSupported("joins") || MetadataQuery.IsOperationSupported("joinsfull") ? ojCapabilities : "NO"));
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("OUTER_JOINS", MetadataQuery.IsOperationSupported("joins") || MetadataQuery.IsOperationSupported("joinsfull") ? "YES" : "NO"));
				
				// As with joins, subqueries is checked before subqueriesfull and takes priority
				// when both report support.
				string subquery = "NO";
				if (MetadataQuery.IsOperationSupported("subqueries"))
				{
					subquery = "COMPARISON, EXISTS, IN";
				}
				else if (MetadataQuery.IsOperationSupported("subqueriesfull"))
				{
					subquery = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
				}
				
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("SUBQUERIES", MetadataQuery.IsOperationSupported("subqueries") || MetadataQuery.IsOperationSupported("subqueriesfull") ? subquery : "NO"));
				// The three function rows come from connection settings when those are set, and
				// from fixed default lists when they are not.
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("STRING_FUNCTIONS", MetadataQuery.GetStringFunctions()));
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("NUMERIC_FUNCTIONS", MetadataQuery.GetNumericFunctions()));
				metaDataInfo.Add(MetadataQuery.CreateInfoRow("TIMEDATE_FUNCTIONS", MetadataQuery.GetTimeDateFunctions()));
			}
			return metaDataInfo;
		}
		
		/// <summary>
		/// When StringUtil.eI rejects the StringFunctions setting, each piece is trimmed and
		/// upper-cased and the pieces are joined with a bare comma; for example, pieces " left" and
		/// "concat " become "LEFT,CONCAT".
		/// </summary>
		private static string GetStringFunctions()
		{
			string DS_functions = OperationRegistry.ConnectionSettings.A("StringFunctions");
			if (!StringUtil.eI(DS_functions))
			{
				TextBuilder functions = new TextBuilder();
				string[] theseFunctions = StringUtil.Hr(DS_functions, ',');
				foreach (string thisFunction in theseFunctions)
				{
					string fun = thisFunction.Trim();
					if (functions.k() > 0)
					{
						functions.UC(",");
					}
					functions.UC(fun.ToUpper());
				}
				return functions.ToString();
            }
			else
			{
				// The fallback list is used only when StringUtil.eI accepts the setting.
				return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
			}
		}
		
		/// <summary>
		/// Same rebuild as GetStringFunctions, reading the NumericFunctions setting and falling
		/// back to its own list.
		/// </summary>
		private static string GetNumericFunctions()
		{
			string DS_functions = OperationRegistry.ConnectionSettings.A("NumericFunctions");
			if (!StringUtil.eI(DS_functions))
			{
				TextBuilder functions = new TextBuilder();
				string[] theseFunctions = StringUtil.Hr(DS_functions, ',');
				foreach (string thisFunction in theseFunctions)
				{
					string fun = thisFunction.Trim();
					if (functions.k() > 0)
					{
						functions.UC(",");
					}
					functions.UC(fun.ToUpper());
				}
				return functions.ToString();
            }
			else
			{
				return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
			}
		}
		
		/// <summary>
		/// Same rebuild again for the TimeDateFunctions setting, with a four-name fallback.
		/// </summary>
		private static string GetTimeDateFunctions()
		{
			string DS_functions = OperationRegistry.ConnectionSettings.A("TimeDateFunctions");
			if (!StringUtil.eI(DS_functions))
			{
				TextBuilder functions = new TextBuilder();
				string[] theseFunctions = StringUtil.Hr(DS_functions, ',');
				foreach (string thisFunction in theseFunctions)
				{
					string fun = thisFunction.Trim();
					if (functions.k() > 0)
					{
						functions.UC(",");
					}
					functions.UC(fun.ToUpper());
				}
				return functions.ToString();
            }
			else
			{
				return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
			}
		}
		
		/// <summary>
		/// The Name and Value attributes set here are what GetInfoValue and ListContains read back.
		/// </summary>
		static HOT CreateInfoRow(string aName, string aValue)
		{
			HOT row = TempRowFactory.CreateRow();
			row.SetAttr("Name", aName);
			row.SetAttr("Value", aValue);
			return row;
		}
		
		/// <summary>
		/// Every capability flag in GetMetaDataInfo passes through here, so iB.y's answers become
		/// fixed in the cache once it is built.
		/// </summary>
		private static bool IsOperationSupported(string operation)
		{
			bool supported = iB.y(operation);
			return supported;
		}
		
		/// <summary>
		/// Called twice in a row by GetMetaDataInfo, once for the null check and once for the
		/// values.
		/// </summary>
		private static string[] GetSupportedOperators()
		{
			string[] operators = iB.u();
			return operators;
		}

        // identifier may or not be qualified with a catalog and/or schema
		RowList<HOT> GetMetadataRows(ExternalTable select, RowList<BoundParameter> parameters)
		{
			// This makes assumptions about queries comparing tablename (in sys_tablecolumns) or procedurename (in sys_procedureparameters)
			string nameValue = null;
			RowList<HOT> results = null;
			
			// Procedure tables are filtered on ProcedureName, and every other name on TableName.
			if (StringUtil.HL(select.l, "sys_procedures") || StringUtil.HL(select.l, "sys_procedureparameters"))
			{
                nameValue = this.GetFilterValue(select, "ProcedureName", parameters);
				if (!StringUtil.eI(nameValue))
				{
					nameValue = this.StripDefaultQualifiers(nameValue);
				}
			}
			else
			{
                nameValue = this.GetFilterValue(select, "TableName", parameters);
				// Falls back to TABLE_NAME only when TableName is absent or empty. A null result
				// is passed on, and the helpers treat it as a request for everything.
				if (nameValue == null || nameValue.Length <= 0)
				{
                    nameValue = this.GetFilterValue(select, "TABLE_NAME", parameters);
				}
			}
			// Each branch returns only data rows; the matching column descriptors are chosen
			// separately in ExecuteMetadataQuery.
			if (StringUtil.HL("sys_procedures", select.l))
			{
				results = connection.GetProcedures(nameValue);
			}
			else if (StringUtil.HL("sys_procedureparameters", select.l))
			{
				results = this.GetProcedureParameters(nameValue);
			}
			else if (StringUtil.HL("sys_tables", select.l))
			{
				results = connection.GetTables(nameValue);
			}
			else if (StringUtil.HL("sys_views", select.l))
			{
				results = connection.GetViewRows(nameValue);
			}
			else if (StringUtil.HL("sys_tablecolumns", select.l))
			{
				results = this.GetTableColumns(nameValue);
			}
			else if (StringUtil.HL("sys_viewcolumns", select.l))
			{
				results = this.GetViewColumns(nameValue);
			}
			else if (StringUtil.HL("sys_keycolumns", select.l))
			{
				results = this.GetKeyColumns(nameValue);
			}
			else if (StringUtil.HL("sys_connection_props", select.l))
			{
				// Connection properties come from iJ.N as a DataTable and are turned into rows by
				// SchemaHelper, with no name filter applied.
				DataTable dt1 = iJ.N();
				results = SchemaHelper.ConvertDataTableRows(dt1);
			}
			else if (StringUtil.HL("sys_sqlinfo", select.l))
			{
				// sys_sqlinfo answers from the static capability list, narrowed by the query's Y
				// when that is a usable comparison.
				results = MetadataQuery.GetRestrictions(((QueryBase)select).Y);
			}
			else if (StringUtil.HL("DUAL", select.l))
			{
				// DUAL calls TestConnection before returning its single row with DUMMY set to X;
				// it is the only branch here that does so.
				connection.TestConnection();
				results = new RowList<HOT>();
				HOT h = TempRowFactory.CreateRow();
				h.SetAttr("DUMMY", "X");
				results.Add(h);
			}
			else
			{
				// Empty result set
				results = new RowList<HOT>();
			}
			return results;
		}
		
		/// <summary>
		/// Returns the operand that Y compares against fieldname. When tablename.t() holds, its x
		/// is looked up in parameters and the bound value is converted through StringUtil.eS;
		/// otherwise x is returned as written. With no comparison on the field, the result is null.
		/// </summary>
		private string GetFilterValue(ExternalTable select, string fieldname, RowList<BoundParameter> parameters)
        {
            ConstantSpec tablename = ParameterResolver.e(((QueryBase)select).Y, fieldname);
            if (tablename == null)
            {
                return null;
            }
            // A parameter reference whose name is missing from parameters, including when
            // parameters is null, ends in an error with code 400.
            if (tablename.t())
            {
                BoundParameter value = ParameterResolver.M(parameters, tablename.x);
                if (value == null)
                {
                    throw ErrorFactory.CreateException(400, ErrorFactory2.l("Parameter {0} was not found in the parameter collection.", new object[] { tablename.x }));
                }
				return StringUtil.eS(value.awt);
			}
			else
			{
                return tablename.x;
			}
		}

		/// <summary>
		/// A null name becomes empty. If the stripped name is non-empty, only that table's columns
		/// are returned; otherwise each table reported by GetTables is visited in turn, and their
		/// columns are concatenated in that order.
		/// </summary>
		private RowList<HOT> GetTableColumns(string name)
		{
			name = name != null ? name : "";
			string n = SchemaHelper.StripTableSuffix(name);
			if (n != null && !n.Equals(""))
			{
				// Specific table name
				return connection.GetColumnSchema(n, MetadataQuery.SchemaFlags.None);
			}
			
			// Otherwise, there is an entire table's worth of columns here
			RowList<HOT> tablenames = connection.GetTables(name);
			RowList<HOT> allcols = new RowList<HOT>();
			// Each table name is passed back into this method, so the single-table branch above
			// handles it.
			for (int i = 0; i < tablenames.M(); i++)
			{
				string tablename = tablenames.s(i).GetAttr("TableName");
				RowList<HOT> morecols = this.GetTableColumns(tablename);
				this.AppendRows(morecols, allcols);
			}
			return allcols;
		}
		
		/// <summary>
		/// Same shape as GetTableColumns, but it lists views through GetViewRows and recurses here
		/// for each one.
		/// </summary>
		private RowList<HOT> GetViewColumns(string name)
		{
			string n = SchemaHelper.StripTableSuffix(name != null ? name : "");
			if (!StringUtil.eI(n))
			{
				// Specific view name
				return connection.GetColumnSchema(n, MetadataQuery.SchemaFlags.None);
			}
			// GetViewRows receives the original name, not the stripped one, so a null name is
			// passed on as null.
			RowList<HOT> tablenames = connection.GetViewRows(name);
			RowList<HOT> allcols = new RowList<HOT>();
			for (int i = 0; i < tablenames.M(); i++)
			{
				string tablename = tablenames.s(i).GetAttr("TableName");
				RowList<HOT> morecols = this.GetViewColumns(tablename);
				this.AppendRows(morecols, allcols);
			}
			return allcols;
		}
		
		/// <summary>
		/// Same table walk as GetTableColumns, but it collects key and foreign-key rows through
		/// GetForeignKeys.
		/// </summary>
		private RowList<HOT> GetKeyColumns(string name)
		{
			name = name != null ? name : "";
			string n = SchemaHelper.StripTableSuffix(name);
			if (n != null && !n.Equals(""))
			{
				// Specific table name
				return connection.GetForeignKeys(n, MetadataQuery.SchemaFlags.None);
			}
			RowList<HOT> tablenames = connection.GetTables(name);
			RowList<HOT> allcols = new RowList<HOT>();
			for (int i = 0; i < tablenames.M(); i++)
			{
				string tablename = tablenames.s(i).GetAttr("TableName");
				RowList<HOT> morecols = this.GetKeyColumns(tablename);
				this.AppendRows(morecols, allcols);
			}
			return allcols;
		}
		
		/// <summary>
		/// A null or empty name expands to every procedure's parameters, built one procedure at a
		/// time; any other name goes straight to BuildProcedureParams.
		/// </summary>
		private RowList<HOT> GetProcedureParameters(string name)
		{
			if (name == null || name.Equals(""))
			{
				// GetProcedures receives the same null or empty name, and its rows must carry a
				// ProcedureName attribute.
				RowList<HOT> procnames = connection.GetProcedures(name);
				RowList<HOT> allcols = new RowList<HOT>();
				for (int i = 0; i < procnames.M(); i++)
				{
					RowList<HOT> morecols = connection.BuildProcedureParams(procnames.s(i).GetAttr("ProcedureName"));
					this.AppendRows(morecols, allcols);
				}
				return allcols;
			}
			else
			{
				return connection.BuildProcedureParams(name);
			}
		}

        /// <summary>
        /// Removes a leading part that matches the connection's default catalog, and then one that
        /// matches the default schema, but never the last remaining part. For example, with catalog
        /// Cat and schema dbo, Cat.dbo.MyProc becomes MyProc, while a bare dbo stays as it is.
        /// </summary>
        private string StripDefaultQualifiers(string name)
		{
			RowList<string> aNames = this.SplitIdentifier(name);
			string defaultCatalog = connection.GetCatalogName();
			string defaultSchema = connection.GetSchemaName();
			// The catalog is checked first, so a name like dbo.Cat.X is not stripped when the
			// defaults are Cat and dbo.
			if (aNames.M() > 1)
			{
				if (defaultCatalog != null && TextUtil.e(defaultCatalog, aNames.s(0)))
				{
					aNames.Remove(aNames.s(0));
				}
			}
			// Schema removal is checked only after any catalog removal, and only while more than
			// one part remains.
			if (aNames.M() > 1)
			{
				if (defaultSchema != null && TextUtil.e(defaultSchema, aNames.s(0)))
				{
					aNames.Remove(aNames.s(0));
				}
			}
			// return what's left over
			TextBuilder sb = new TextBuilder();
			// The remaining parts are joined back together with ".".
			ColumnEnumerator<string> iter = aNames.t();
			try
			{
				while (iter.MoveNext())
				{
					string n = iter.Current;
					if (sb.k() > 0)
					{
						sb.UC(".");
					}
					sb.UC(n);
				}
			}
			finally
			{
				if (iter != null)
				{
					((System.IDisposable)iter).Dispose();
				}
			}
			return sb.ToString();
		}

        /// <summary>
        /// Splits a possibly qualified name into its parts. Tokens with tok.E set are kept whole,
        /// and every other token is broken up by StringUtil.Hx on ".".
        /// </summary>
        private RowList<string> SplitIdentifier(string name)
		{
			FM parser = new FM(name);
			RowList<ConstantSpec> toks = new RowList<ConstantSpec>();
			// The loop runs for as long as parser.cg() holds.
			while (parser.cg())
			{
				try
				{
					// A token that parser.f() fails to produce is skipped, and reading continues
					// with the next token.
					toks.Add(parser.f());
				}
				catch (System.Exception)
				{
				}
			}
			RowList<string> buf = new RowList<string>();
			ColumnEnumerator<ConstantSpec> iter = toks.t();
			try
			{
				while (iter.MoveNext())
				{
					ConstantSpec tok = iter.Current;
					if (tok.E)
						buf.Add(tok.x);
					else if (!tok.Equals("."))
					{
						string[] split = StringUtil.Hx(tok.x, ".");
						foreach (string ss in split)
						{
							buf.Add(ss);
						}
					}
				}
			}
			finally
			{
				if (iter != null)
				{
					((System.IDisposable)iter).Dispose();
				}
			}
			return buf;
		}
		
		/// <summary>
		/// Adds every element of srcs to the end of dests, in order; srcs itself is left unchanged.
		/// </summary>
		private void AppendRows(RowList<HOT> srcs, RowList<HOT> dests)
		{
			for (int i = 0; i < srcs.M(); i++)
			{
				dests.Add(srcs.s(i));
			}
		}
	}
}
