/*
 * Builds metadata rows for tables, procedures and columns as ConnectorAttributes, reads their
 * attributes back, parses per-table column rule strings, picks where a table's schema comes from,
 * and turns data readers and DataTables into attribute rows. The column creators all funnel into
 * BuildColumnRow, which writes every key named in SchemaColumnNames plus Properties, and the Get
 * and Is accessors later read those keys back. FilterColumnRules runs ParseColumnSpecs and keeps
 * one table's rules, which MatchesColumnRule then tests against a row. Connection properties tune
 * the key column size cap, the table name delimiter and internal column name mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Formatters {
	internal class SchemaHelper {
		/// <summary>
		/// The 30 names here pair by index with the 30 types in SchemaColumnTypes (index 2,
		/// ColumnOrdinal, is int), so both arrays must be edited together; they are the same keys
		/// BuildColumnRow writes.
		/// </summary>
		public static string[] SchemaColumnNames;
		public static Type[] SchemaColumnTypes;
		/// <summary>
		/// Separator between table entries in the spec string that ParseColumnSpecs reads.
		/// </summary>
		public static char[] ListSeparators;

		static SchemaHelper()
		{
		checked {
			SchemaColumnNames = null;
			SchemaColumnTypes = null;
			ListSeparators = new[] {';'};
			SchemaColumnNames = new[] {"Id", "ColumnName", "ColumnOrdinal", "Ordinal", "TableName", "BaseServerName", "BaseSchemaName", "BaseCatalogName", "BaseTableName", "BaseColumnName", "IsDBGenerated", "ColumnSize", "IsLong", "IsKey", "IsRowVersion", "SystemDataType", "DataType", "IsNullable", "IsExpression", "IsHidden", "IsReadOnly", "Description", "IsAutoIncrement", "IsUnique", "NonVersionedProviderType", "AllowDBNull", "ProviderType", "NumericScale", "NumericPrecision", "ORDINAL_POSITION"};

			SchemaColumnTypes = new[] {typeof (string), typeof (string), typeof (int), typeof (int), typeof (string), typeof (string), typeof (string), typeof (string), typeof (string), typeof (string), typeof (bool), typeof (int), typeof (bool), typeof (bool), typeof (bool), typeof (Type), typeof (Type), typeof (bool), typeof (bool), typeof (bool), typeof (bool), typeof (string), typeof (bool), typeof (bool), typeof (int), typeof (bool), typeof (int), typeof (int), typeof (int), typeof (int)};
		}
		}

		/// <summary>
		/// Id and TableName both hold the table name; any kind other than TABLE or VIEW is labelled
		/// STORED_PROCEDURE.
		/// </summary>
		public static ConnectorAttributes BuildTableRow(string catalog, string schema, string table, SchemaScope kind, string properties)
		{
		checked {
			var row = RecordFactory.L();
			row.SetAttr("Id", table);
			row.SetAttr("TableName", table);
			row.SetAttr("CatalogName", catalog);
			row.SetAttr("SchemaName", schema);
			ConnectorAttributes result;
			if(kind == SchemaScope.TABLE)
				row.SetAttr("Type", "TABLE");
			else if(kind == SchemaScope.VIEW)
				row.SetAttr("Type", "VIEW");
			else
				row.SetAttr("Type", "STORED_PROCEDURE");
			row.SetAttr("Properties", properties);
			result = row;
			return result;
		}
		}

		/// <summary>
		/// Unlike BuildTableRow, no Type or Properties attribute is set; Id holds the procedure
		/// name.
		/// </summary>
		public static ConnectorAttributes CreateProcedureRow(string catalog, string schema, string procedure)
		{
		checked {
			var row = RecordFactory.L();
			row.SetAttr("Id", procedure);
			row.SetAttr("ProcedureName", procedure);
			row.SetAttr("CatalogName", catalog);
			row.SetAttr("SchemaName", schema);
			var result = row;
			return result;
		}
		}

		/// <summary>
		/// Uses size "2000" and no explicit nullability, so key or read-only columns become
		/// non-nullable. Description, properties and scale are empty, so scale defaults to 6. The
		/// column is not generated, has no IsOwnedByDB and is not hidden.
		/// </summary>
		public static ConnectorAttributes CreateColumn(string catalog, string schema, string table, string column, int ordinal, string typeName, bool isKey, bool isReadOnly)
		{
		checked {
			var result = BuildColumnRow(catalog, schema, table, column, "2000", ordinal, typeName, isKey, isReadOnly, null, "", "", "", false, null, false);
			return result;
		}
		}

		/// <summary>
		/// Same defaults as CreateColumn but keeps the given description.
		/// </summary>
		public static ConnectorAttributes CreateColumnWithDescription(string catalog, string schema, string table, string column, int ordinal, string typeName, bool isKey, bool isReadOnly, string description)
		{
		checked {
			var result = BuildColumnRow(catalog, schema, table, column, "2000", ordinal, typeName, isKey, isReadOnly, null, description, "", "", false, null, false);
			return result;
		}
		}

		/// <summary>
		/// Passes the caller's size, nullability, description, properties and scale; the column is
		/// still not generated, not hidden and without IsOwnedByDB.
		/// </summary>
		public static ConnectorAttributes CreateColumnFull(string catalog, string schema, string table, string column, string columnSize, int ordinal, string typeName, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale)
		{
		checked {
			var result = BuildColumnRow(catalog, schema, table, column, columnSize, ordinal, typeName, isKey, isReadOnly, isNullable, description, properties, scale, false, null, false);
			return result;
		}
		}

		/// <summary>
		/// Derives size, precision and scale, then writes one attribute per name in
		/// SchemaColumnNames plus Properties and, when given, IsOwnedByDB. ColumnSize,
		/// NumericPrecision and NumericScale are chosen by the DbType resolved from typeName.
		/// </summary>
		public static ConnectorAttributes BuildColumnRow(string catalog, string schema, string table, string column, string columnSize, int ordinal, string typeName, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale, bool isGenerated, string ownedByDb, bool isHidden)
		{
		checked {
			var record = new RecordBase();
			var mutable = new MutableRecord(record);
			mutable.N(true);
			ConnectorAttributes result = mutable;
			// A null or empty size and a size whose conversion throws both fall back to "2000".
			if(columnSize == null || columnSize.Length <= 0)
				columnSize = "2000";
			int size;
			try {
				size = ConfigReader.P(columnSize);
			} catch(Exception) {
				size = ConfigReader.P("2000");
			}
			// Precision is the size clamped to 1..38: size 2000 gives 38, size 10 gives 10, and
			// size 0 or negative gives 1.
			int precision = Math.Max(1, Math.Min(size, 38));
			// Scale defaults to 6 and never exceeds precision, so size 4 with no scale gives
			// precision 4 and scale 4.
			var numericScale = 6;
			if(scale != null && scale.Length > 0)
				numericScale = ConfigReader.P(scale);
			numericScale = Math.Min(precision, numericScale);
			// This cap runs after precision is computed, so it changes only the size written by
			// the default branch below. When MaxPrimaryKeyColumnSize is not positive, a key string
			// column of size 2000 becomes 255.
			if(isKey && HttpUtil.YS("string", typeName)) {
				int maxKeySize = HubSpotRegistry.ConnectionProperties.G("MaxPrimaryKeyColumnSize");
				if(maxKeySize > 0)
					size = Math.Min(maxKeySize, size);
				else
					size = Math.Min(255, size);
			}
			bool nullableValue;
			// An explicit isNullable string wins. Otherwise a column is nullable only when it is
			// neither key nor read-only. The same text feeds both IsNullable and AllowDBNull.
			if(isNullable != null)
				nullableValue = ValueParser.X(isNullable);
			else
				nullableValue = !isKey && !isReadOnly;
			bool nullable = nullableValue;
			result.SetAttr("IsKey", HttpUtil.Tq(isKey));
			result.SetAttr("IsReadOnly", HttpUtil.Tq(isReadOnly));
			result.SetAttr("IsHidden", HttpUtil.Tq(isHidden));
			if(ownedByDb != null)
				result.SetAttr("IsOwnedByDB", ownedByDb);
			// This DbType selects the switch branch below; both provider type attributes hold its
			// integer value.
			var dataType = ConfigReader.m(ConfigReader.X(typeName));
			var text = nullable ? "true" : "false";
			// Id combines table and column: table Deals and column amount give "[Deals][amount]".
			result.SetAttr("Id", string.Format("[{0}][{1}]", table, column));
			result.SetAttr("ColumnName", column);
			// ColumnOrdinal and Ordinal stay zero-based while ORDINAL_POSITION is one-based
			// (ordinal 0 gives "1"). In this checked block an ordinal of int.MaxValue throws
			// OverflowException there.
			result.SetAttr("ColumnOrdinal", ordinal.ToString());
			result.SetAttr("Ordinal", ordinal.ToString());
			result.SetAttr("TableName", table);
			result.SetAttr("BaseServerName", "");
			result.SetAttr("BaseSchemaName", schema);
			result.SetAttr("BaseCatalogName", catalog);
			result.SetAttr("BaseTableName", table);
			result.SetAttr("BaseColumnName", column);
			result.SetAttr("IsLong", "false");
			result.SetAttr("IsRowVersion", "false");
			result.SetAttr("SystemDataType", typeName);
			result.SetAttr("DataType", typeName);
			result.SetAttr("IsNullable", text);
			// bool.ToString writes "True" or "False", capitalised unlike the literal "false"
			// values around it.
			result.SetAttr("IsDBGenerated", isGenerated.ToString());
			result.SetAttr("IsExpression", "false");
			result.SetAttr("Description", description);
			result.SetAttr("IsAutoIncrement", "false");
			// IsUnique mirrors isKey.
			result.SetAttr("IsUnique", HttpUtil.Tq(isKey));
			result.SetAttr("NonVersionedProviderType", ((int)ConfigReader.m(ConfigReader.X(typeName))).ToString());
			result.SetAttr("AllowDBNull", text);
			result.SetAttr("ProviderType", ((int)ConfigReader.m(ConfigReader.X(typeName))).ToString());
			result.SetAttr("Properties", properties);
			result.SetAttr("ORDINAL_POSITION", (ordinal + 1).ToString());
			// Int32 gets size 4, Double and Int64 get 8, and Decimal gets 17, each with the
			// clamped precision and scale. Every other type keeps the computed size and writes
			// "255" for both precision and scale.
			switch(dataType) {
				case DbType.Int32:
					result.SetAttr("ColumnSize", "4");
					result.SetAttr("NumericPrecision", precision.ToString());
					result.SetAttr("NumericScale", numericScale.ToString());
					break;
				case DbType.Double:
				case DbType.Int64:
					result.SetAttr("ColumnSize", "8");
					result.SetAttr("NumericPrecision", precision.ToString());
					result.SetAttr("NumericScale", numericScale.ToString());
					break;
				case DbType.Decimal:
					result.SetAttr("ColumnSize", "17");
					result.SetAttr("NumericPrecision", precision.ToString());
					result.SetAttr("NumericScale", numericScale.ToString());
					break;
				default:
					result.SetAttr("ColumnSize", size.ToString());
					result.SetAttr("NumericPrecision", "255");
					result.SetAttr("NumericScale", "255");
					break;
			}
			return result;
		}
		}

		/// <summary>
		/// Both sides are lower-cased, so "Deals#CACHE" matches; a null table throws
		/// NullReferenceException. The Temp and Deleted checks below behave the same way.
		/// </summary>
		public static bool IsCacheTable(string table)
		{
		checked {
			var result = table.ToLower().EndsWith("#Cache".ToLower());
			return result;
		}
		}

		public static bool IsTempTable(string table)
		{
		checked {
			var result = table.ToLower().EndsWith("#Temp".ToLower());
			return result;
		}
		}

		public static bool IsDeletedTable(string table)
		{
		checked {
			var result = table.ToLower().EndsWith("#Deleted".ToLower());
			return result;
		}
		}

		/// <summary>
		/// Suffixes are tried in the order Cache, Deleted, Temp, each cut by its length: for
		/// "Deals#Cache" (11 chars) Q gets 0 and 5. Otherwise a non-empty TableNameDelimiter
		/// property cuts at its first occurrence. A table without the delimiter comes back
		/// unchanged.
		/// </summary>
		public static string StripTableSuffix(string table)
		{
		checked {
			string delimiter;
			int index;
			string result;
			if(IsCacheTable(table))
				result = StringUtil.Q(table, 0, table.Length - "#Cache".Length);
			else if(IsDeletedTable(table))
				result = StringUtil.Q(table, 0, table.Length - "#Deleted".Length);
			else if(IsTempTable(table))
				result = StringUtil.Q(table, 0, table.Length - "#Temp".Length);
			else {
				delimiter = HubSpotRegistry.ConnectionProperties.v("TableNameDelimiter", "");
				if(!delimiter.Equals("")) {
					index = table.IndexOf(delimiter);
					if(index > -1) {
						result = StringUtil.Q(table, 0, index);
						return result;
					}
				}
				result = table;
			}
			return result;
		}
		}

		/// <summary>
		/// Keeps the rules whose table matches the given one or is "*", so a bare "*" entry applies
		/// to every table.
		/// </summary>
		public static ResultSet<ColumnSpec> FilterColumnRules(string spec, string table)
		{
		checked {
			var rules = ParseColumnSpecs(spec);
			var matches = new ResultSet<ColumnSpec>();
			Enumerator<ColumnSpec> enumerator = rules.X();
			try {
				while(enumerator.MoveNext()) {
					var current = enumerator.get_Current();
					if(HttpUtil.YS(table, current.TableName) || current.TableName.Equals("*"))
						matches.Add(current);
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			ResultSet<ColumnSpec> result = matches;
			return result;
		}
		}

		/// <summary>
		/// Returns an empty set when HttpUtil.To(spec) is true. Each ';'-separated entry takes its
		/// table from the first element and yields one rule per column token from the second. A "*"
		/// token gives an All rule, a token containing '-' an Exclude rule, and anything else an
		/// Include rule.
		/// </summary>
		public static ResultSet<ColumnSpec> ParseColumnSpecs(string spec)
		{
		checked {
			ResultSet<ColumnSpec> specs = new ResultSet<ColumnSpec>();
			ResultSet<ColumnSpec> result;
			if(HttpUtil.To(spec))
				result = specs;
			else {
				string[] entries = HttpUtil.X(spec, true, new string(ListSeparators));
				int lastEntry = entries.Length - 1;
				for(int i = 0; i <= lastEntry; i++) {
					string entry = entries[i];
					string[] parts = StringUtil.P(entry, "=");
					// An entry whose table part is "*" ends parsing: one all-columns, all-tables
					// rule is appended to the rules collected so far, and later entries are
					// ignored.
					if(parts[0].Equals("*")) {
						var all = new ColumnSpec();
						all.ColumnName = "*";
						all.RuleKind = RuleKind.All;
						all.TableName = "*";
						specs.Add(all);
						result = specs;
						return result;
					}
					string[] columns = HttpUtil.YX(parts[1], ',');
					int lastColumn = columns.Length - 1;
					for(int j = 0; j <= lastColumn; j++) {
						string column = columns[j];
						RuleKind kind;
						if(column.Equals("*"))
							kind = RuleKind.All;
						else if(column.Contains("-"))
							kind = RuleKind.Exclude;
						else
							kind = RuleKind.Include;
						var columnSpec = new ColumnSpec();
						// Every '-' is removed, not only a leading one: "-first-name" becomes an
						// Exclude rule for "firstname".
						columnSpec.ColumnName = column.IndexOf('-') > -1 ? column.Replace("-", "") : column;
						columnSpec.RuleKind = kind;
						columnSpec.TableName = parts[0];
						specs.Add(columnSpec);
					}
				}
				result = specs;
			}
			return result;
		}
		}

		/// <summary>
		/// Returns true at once when change.f is false. Otherwise it adds every change.H entry's
		/// R() to a NameMap and compares the map's s() with change.B().Y().
		/// </summary>
		public static bool MatchesAllColumns(ChangeSet change)
		{
		checked {
			var names = new NameMap();
			if(!change.f)
				return true;
			Enumerator<ColumnSource> enumerator = change.H.X();
			try {
				while(enumerator.MoveNext()) {
					var current = enumerator.get_Current();
					names.K(current.R(), 0);
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			return names.s() == change.B().Y();
		}
		}

		/// <summary>
		/// Returns true when some field in plan.bdu has J equal to "*", and false when none does. A
		/// "*" alongside other fields (bdu.Y() above 1) throws the error built with status 400
		/// instead.
		/// </summary>
		public static bool ValidateStarUsage(QueryPlan plan)
		{
		checked {
			Enumerator<FieldInfo> enumerator = plan.bdu.X();
			bool result;
			try {
				while(enumerator.MoveNext()) {
					var current = enumerator.get_Current();
					if(current.J.Equals("*")) {
						if(plan.bdu.Y() > 1)
							throw ErrorBuilder.F(400, "'*' must be the only column in the query when used.");
						result = true;
						return result;
					}
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			result = false;
			return result;
		}
		}

		/// <summary>
		/// Column names come from the first row's attributes only, so attributes found only in
		/// later rows get no column. Each name becomes a read-only, non-key string column of
		/// statement.bdw, numbered from 0. No rows gives an empty set.
		/// </summary>
		public static ResultSet<ConnectorAttributes> CreateAttributeColumns(string catalog, string schema, ResultSet<ConnectorAttributes> rows, SourceStatement statement)
		{
		checked {
			ResultSet<ConnectorAttributes> columns = new ResultSet<ConnectorAttributes>();
			ResultSet<ConnectorAttributes> result;
			if(rows.Y() < 1)
				result = columns;
			else {
				var attributeNames = rows.O(0).ListAttrs();
				int ordinal = 0;
				string[] names = attributeNames;
				int index = 0;
				while(index < names.Length) {
					var name = names[index];
					var column = CreateColumn(catalog, schema, statement.bdw, name, ordinal++, "string", false, true);
					columns.Add(column);
					index++;
				}
				result = columns;
			}
			return result;
		}
		}

		/// <summary>
		/// Decision order: a "#Deleted" table gives None; a found "&lt;table&gt;.rsd" gives
		/// SchemaFile; a found sys_tablecolumns.rsd gives ColumnCatalog. Otherwise the result is
		/// None when sys_data.rsd is found and SchemaFile when it is not. A file counts as found
		/// when SettingsFile(path).B() or provider.A(name) is true.
		/// </summary>
		public static TableKind ResolveSchemaSource(string location, SchemaProvider provider, string table)
		{
		checked {
			TableKind result;
			if(table != null && table.Length > 0 && IsDeletedTable(table))
				result = TableKind.None;
			else {
				string columnsFile = "sys_tablecolumns.rsd";
				string columnsPath = HttpUtil.I(location, columnsFile);
				if(table != null && table.Length > 0) {
					string tableFile = table + ".rsd";
					string tablePath = "";
					try {
						// If building the path throws, tablePath stays empty and only provider.A
						// decides.
						tablePath = HttpUtil.I(location, tableFile);
					} catch(Exception) {
					}
					if((tablePath.Length > 0 && new SettingsFile(tablePath).B()) || provider.A(tableFile)) {
						result = TableKind.SchemaFile;
						return result;
					}
				}
				// When HttpUtil.To(location) is true, only the provider is asked about
				// sys_tablecolumns.rsd, not a SettingsFile.
				if(!HttpUtil.To(location))
					result = !new SettingsFile(columnsPath).B() && !provider.A(columnsFile) ? (SchemaDataExists(location, provider) ? TableKind.None : TableKind.SchemaFile) : TableKind.ColumnCatalog;
				else
					result = !provider.A(columnsFile) ? (SchemaDataExists(location, provider) ? TableKind.None : TableKind.SchemaFile) : TableKind.ColumnCatalog;
			}
			return result;
		}
		}

		/// <summary>
		/// Applies the same rule to sys_data.rsd: only the provider is asked when
		/// HttpUtil.To(location) is true, otherwise either the file or the provider. dataPath is
		/// built even when it goes unused.
		/// </summary>
		public static bool SchemaDataExists(string location, SchemaProvider provider)
		{
		checked {
			string dataFile = "sys_data.rsd";
			string dataPath = HttpUtil.I(location, dataFile);
			return HttpUtil.To(location) ? provider.A(dataFile) : (new SettingsFile(dataPath).B() || provider.A(dataFile));
		}
		}

		internal static string GetTableName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("TableName");
			return result;
		}
		}

		internal static string GetRowId(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("Id");
			return result;
		}
		}

		/// <summary>
		/// Prefers COLUMN_NAME and falls back to ColumnName, which is the key BuildColumnRow
		/// writes.
		/// </summary>
		internal static string GetColumnName(ConnectorAttributes row)
		{
		checked {
			string name = row.GetAttr("COLUMN_NAME");
			if(name == null)
				name = row.GetAttr("ColumnName");
			string result = name;
			return result;
		}
		}

		/// <summary>
		/// Reads the zero-based Ordinal, not the one-based ORDINAL_POSITION.
		/// </summary>
		internal static int GetOrdinal(ConnectorAttributes row)
		{
		checked {
			int result = HttpUtil.Ty(row.GetAttr("Ordinal"));
			return result;
		}
		}

		/// <summary>
		/// Converts IsNullable to bool and passes false as the second argument of HttpUtil.C; the
		/// other boolean readers below follow the same pattern.
		/// </summary>
		internal static bool GetIsNullable(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("IsNullable"), typeof(bool), "");
			bool result = HttpUtil.C(HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)), false);
			return result;
		}
		}

		internal static int GetColumnSize(ConnectorAttributes row)
		{
		checked {
			int result = HttpUtil.Ty(row.GetAttr("ColumnSize"));
			return result;
		}
		}

		internal static string GetSystemDataType(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("SystemDataType");
			return result;
		}
		}

		/// <summary>
		/// The cast throws InvalidCastException if ConfigReader.L returns anything other than a
		/// Type. BuildColumnRow stores a type name string such as "string" under SystemDataType.
		/// </summary>
		internal static Type GetSystemType(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("SystemDataType"), typeof(Type), "");
			Type result = (Type)value;
			return result;
		}
		}

		/// <summary>
		/// Reads IS_GENERATEDCOLUMN, a different key from the IsDBGenerated that BuildColumnRow
		/// writes.
		/// </summary>
		internal static bool IsGeneratedColumn(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("IS_GENERATEDCOLUMN"), typeof(bool), "");
			bool result = HttpUtil.C(HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)), false);
			return result;
		}
		}

		internal static bool IsKeyColumn(ConnectorAttributes row)
		{
		checked {
			string isKey = row.GetAttr("IsKey");
			bool result = HttpUtil.C(isKey, false);
			return result;
		}
		}

		/// <summary>
		/// With no IsOwnedByDB attribute, as from CreateColumn and its variants, ownership requires
		/// the column to be both key and read-only.
		/// </summary>
		internal static bool IsOwnedByDatabase(ConnectorAttributes row)
		{
		checked {
			bool result;
			if(row.GetAttr("IsOwnedByDB") == null)
				result = IsKeyColumn(row) && IsReadOnlyColumn(row);
			else
				result = HttpUtil.C(row.GetAttr("IsOwnedByDB"), false);
			return result;
		}
		}

		internal static string GetBaseServerName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("BaseServerName");
			return result;
		}
		}

		internal static string GetBaseSchemaName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("BaseSchemaName");
			return result;
		}
		}

		internal static string GetBaseCatalogName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("BaseCatalogName");
			return result;
		}
		}

		internal static string GetBaseTableName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("BaseTableName");
			return result;
		}
		}

		internal static string GetBaseColumnName(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("BaseColumnName");
			return result;
		}
		}

		internal static string GetDescription(ConnectorAttributes row)
		{
		checked {
			string result = row.GetAttr("Description");
			return result;
		}
		}

		internal static bool IsExpressionColumn(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("IsExpression"), typeof(bool), "");
			bool result = HttpUtil.C(HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)), false);
			return result;
		}
		}

		internal static bool IsReadOnlyColumn(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("IsReadOnly"), typeof(bool), "");
			bool result = HttpUtil.C(HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)), false);
			return result;
		}
		}

		internal static bool IsUniqueColumn(ConnectorAttributes row)
		{
		checked {
			object value = ConfigReader.L(row.GetAttr("IsUnique"), typeof(bool), "");
			bool result = HttpUtil.C(HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)), false);
			return result;
		}
		}

		/// <summary>
		/// Tests the row's "info:name" against the rules in order. It returns true at the first All
		/// rule or at a same-named rule that is not Exclude. An Exclude rule never returns false by
		/// itself, so a later matching Include or All rule still gives true. Empty rules give
		/// false.
		/// </summary>
		public static bool MatchesColumnRule(ResultSet<ColumnSpec> rules, ConnectorAttributes row)
		{
		checked {
			string name = row.GetAttr("info:name");
			Enumerator<ColumnSpec> enumerator = rules.X();
			bool result;
			try {
				while(enumerator.MoveNext()) {
					var current = enumerator.get_Current();
					if((HttpUtil.YS(current.ColumnName, name) && current.RuleKind != RuleKind.Exclude)
						|| current.RuleKind == RuleKind.All) {
						result = true;
						return result;
					}
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			result = false;
			return result;
		}
		}

		/// <summary>
		/// Only the exact lowercase names "decimal" and "double" get 6, the same default scale
		/// BuildColumnRow uses. A row without SystemDataType throws NullReferenceException.
		/// </summary>
		internal static int GetDecimalScale(ConnectorAttributes row)
		{
		checked {
			int result;
			if(GetSystemDataType(row).Equals("decimal") || GetSystemDataType(row).Equals("double"))
				result = 6;
			else
				result = 0;
			return result;
		}
		}

		/// <summary>
		/// Each row must be a MutableRecord; any other ConnectorAttributes throws
		/// InvalidCastException at the cast.
		/// </summary>
		internal static ResultSet<ConnectorAttributes> CloneRows(ICollection<ConnectorAttributes> rows)
		{
		checked {
			ResultSet<ConnectorAttributes> copies = new ResultSet<ConnectorAttributes>();
			IEnumerator<ConnectorAttributes> enumerator = rows.GetEnumerator();
			try {
				while(enumerator.MoveNext()) {
					var current = enumerator.Current;
					var copy = new MutableRecord(RecordBase.U(((MutableRecord)current).K(), false), true);
					copies.Add(copy);
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			ResultSet<ConnectorAttributes> result = copies;
			return result;
		}
		}

		/// <summary>
		/// Reads every remaining row of the reader into attribute rows keyed by column name,
		/// optionally rewritten to internal names. The reader is always closed afterwards, and
		/// errors from Close are ignored.
		/// </summary>
		public static ResultSet<ConnectorAttributes> ReadRows(IDataReader reader, HubSpotConnection connection)
		{
		checked {
			try {
				var rows = new ResultSet<ConnectorAttributes>();
				var schemaTable = reader.GetSchemaTable();
				// FieldCount - 1 + 1 equals FieldCount, so a reader with no fields gives an empty
				// array and rows with no attributes.
				string[] names = new string[reader.FieldCount - 1 + 1];
				int first = 0;
				int last = names.Length - 1;
				for(int i = first; i <= last; i++)
					names[i] = reader.GetName(i);
				// Remaps each column name through the InternalColumnName attribute of its base
				// table's columns, loading each lower-cased table's columns at most once per call.
				if(HubSpotRegistry.ConnectionProperties.e("UseInternalName")) {
					var internalNames = new KeyValueStore<string, KeyValueStore<string, string>>();
					int firstColumn = 0;
					int lastColumn = names.Length - 1;
					for(int i = firstColumn; i <= lastColumn; i++) {
						// Assumes that schema table row i describes field i.
						string tableName = schemaTable.Rows[i]["BaseTableName"] as string;
						if(!HttpUtil.To(tableName) && !HttpUtil.To(names[i])) {
							tableName = tableName.ToLower();
							if(!internalNames.ContainsKey(tableName)) {
								var columns = connection.GetColumnsWithMode(tableName, SchemaTableProvider.LoadMode.Full);
								var columnMap = new KeyValueStore<string, string>();
								Enumerator<ConnectorAttributes> enumerator = columns.X();
								try {
									while(enumerator.MoveNext()) {
										ConnectorAttributes current = enumerator.get_Current();
										var columnName = GetColumnName(current);
										string internalName = current.GetAttr("InternalColumnName");
										if(!HttpUtil.To(columnName) && !HttpUtil.To(internalName))
											columnMap.h(columnName, internalName);
									}
								} finally {
									if(enumerator != null)
										enumerator.Dispose();
								}
								// The map is cached even when empty, so a table with no internal
								// names is not loaded again.
								internalNames.h(tableName, columnMap);
							}
							if(internalNames.ContainsKey(tableName) && internalNames.K(tableName).ContainsKey(names[i]))
								names[i] = internalNames.K(tableName).K(names[i]);
						}
					}
				}
				while(reader.Read()) {
					var record = new RecordBase();
					var mutable = new MutableRecord(record);
					mutable.N(true);
					ConnectorAttributes row = mutable;
					int firstField = 0;
					int lastField = names.Length - 1;
					for(int i = firstField; i <= lastField; i++) {
						var fieldName = names[i];
						var value = reader.GetValue(i);
						// Null and DBNull are both stored as "", so an empty string and a missing
						// value read back the same.
						if(value == null || value == DBNull.Value)
							value = "";
						var attrName = HttpUtil.TH(fieldName);
						row.SetAttr(attrName, HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)));
					}
					rows.Add(row);
				}
				ResultSet<ConnectorAttributes> result = rows;
				return result;
			} finally {
				try {
					// Close errors are swallowed so they cannot replace the result or an exception
					// thrown while reading.
					reader.Close();
				} catch(Exception) {
				}
			}
		}
		}

		/// <summary>
		/// Applies the same per-row conversion as ReadRows to every row of the table, without
		/// internal name mapping.
		/// </summary>
		public static ResultSet<ConnectorAttributes> ConvertTableToRows(DataTable table)
		{
		checked {
			ResultSet<ConnectorAttributes> rows = new ResultSet<ConnectorAttributes>();
			IEnumerator enumerator = table.Rows.GetEnumerator();
			try {
				while(enumerator.MoveNext()) {
					DataRow dataRow = (DataRow)enumerator.Current;
					var record = new RecordBase();
					var mutable = new MutableRecord(record);
					mutable.N(true);
					ConnectorAttributes row = mutable;
					int first = 0;
					int last = table.Columns.Count - 1;
					for(int i = first; i <= last; i++) {
						string columnName = table.Columns[i].ColumnName;
						var value = dataRow[i];
						if(value == null || value == DBNull.Value)
							value = "";
						string name = HttpUtil.TH(columnName);
						row.SetAttr(name, HttpUtil.Tx(RuntimeHelpers.GetObjectValue(value)));
					}
					rows.Add(row);
				}
			} finally {
				if(enumerator is IDisposable)
					((IDisposable)enumerator).Dispose();
			}
			ResultSet<ConnectorAttributes> result = rows;
			return result;
		}
		}

		/// <summary>
		/// Returns silently when column is null, empty or recognised; otherwise it throws the error
		/// built from "QueryException", naming the bare column and the table. Columns are checked
		/// by name first, then extraColumns. In extraColumns, "*" accepts any column and a name
		/// ending in "*" accepts any column that starts with the rest.
		/// </summary>
		public static void ValidateColumnInQuery(string column, ResultSet<ConnectorAttributes> columns, ResultSet<ConnectorAttributes> extraColumns, string table)
		{
		checked {
			if(column == null || column.Length <= 0)
				return;
			column = GetBareColumnName(column);
			Enumerator<ConnectorAttributes> enumerator = columns.X();
			try {
				while(enumerator.MoveNext()) {
					ConnectorAttributes current = enumerator.get_Current();
					if(HttpUtil.YS(column, GetColumnName(current)))
						return;
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			enumerator = extraColumns.X();
			try {
				while(enumerator.MoveNext()) {
					ConnectorAttributes current = enumerator.get_Current();
					string name = GetColumnName(current);
					// Extra entries without a column name are skipped.
					if(name == null)
						continue;
					if("*".Equals(name))
						return;
					if(name.EndsWith("*")) {
						// The prefix test is case-insensitive: "prop_*" accepts "Prop_Color".
						string prefix = name.ToLower().Substring(0, name.Length - 1);
						if(column.ToLower().StartsWith(prefix))
							return;
					}
					if(HttpUtil.YS(column, name))
						return;
				}
			} finally {
				if(enumerator != null)
					enumerator.Dispose();
			}
			string errorType = "QueryException";
			string message = "Unrecognized column [{0}] in query for table [{1}].";
			object[] arguments = new object[2];
			arguments[0] = column;
			arguments[1] = table;
			throw ErrorFactory.L(errorType, message, arguments);
		}
		}

		/// <summary>
		/// The last '#' takes precedence: the name is cut there, with Q getting 0 and its index.
		/// Without '#', N gets the index of the last '.' plus one; for "Deals.amount" that is 6. A
		/// name with neither comes back unchanged.
		/// </summary>
		private static string GetBareColumnName(string column)
		{
		checked {
			int index = column.LastIndexOf('#');
			string result;
			if(index > -1)
				result = StringUtil.Q(column, 0, index);
			else {
				index = column.LastIndexOf('.');
				if(index > -1)
					result = StringUtil.N(column, index + 1);
				else
					result = column;
			}
			return result;
		}
		}
	}
}
