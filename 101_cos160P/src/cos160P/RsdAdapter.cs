/*
 * Builds and reads schema rows: row objects whose values are string attributes set with SetAttr
 * and read with GetAttr, describing tables, procedures and columns. BuildColumnRow derives sizes,
 * precision, scale and nullability for column rows. The Get/Is readers turn those attributes back
 * into typed values. The file also parses the pseudo-column connection option and classifies table
 * names by suffix. It chooses where a table's definition comes from by looking for .rsd files at a
 * location or in a resource set. It converts IDataReader and DataTable results into rows and
 * checks requested column names against known columns and patterns.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace cos160P {
	internal class SchemaHelper {
		/// <summary>
		/// Each name pairs with the type at the same index in ColumnTypes, so both arrays must stay
		/// the same length and order; each currently holds 30 entries (e.g. index 11 is ColumnSize
		/// paired with int).
		/// </summary>
		public static string[] ColumnNames = new string[] {
			"Id", "ColumnName", "ColumnOrdinal", "Ordinal", "TableName", "BaseServerName",
			"BaseSchemaName", "BaseCatalogName", "BaseTableName", "BaseColumnName",
			"IsDBGenerated", "ColumnSize", "IsLong", "IsKey", "IsRowVersion", "SystemDataType",
			"DataType", "IsNullable", "IsExpression", "IsHidden", "IsReadOnly", "Description",
			"IsAutoIncrement", "IsUnique", "NonVersionedProviderType", "AllowDBNull", "ProviderType",
			"NumericScale", "NumericPrecision", "ORDINAL_POSITION" };

		public static Type[] ColumnTypes = new Type[] { typeof(string), typeof(string), typeof(int), typeof(int),
			typeof(string), typeof(string), typeof(string), typeof(string), typeof(string),
			typeof(string), typeof(bool), typeof(int), typeof(bool), typeof(bool), typeof(bool), typeof(Type), 
			typeof(Type), typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(string), 
			typeof(bool), typeof(bool), typeof(int), typeof(bool), typeof(int), typeof(int), typeof(int), typeof(int) };

		/// <summary>
		/// Separates the entries of the pseudo-column option in ParsePseudoColumns, e.g.
		/// "Orders=Total;Items=-Cost".
		/// </summary>
		public static char[] Delimiters = new char[] { ';' };

		/// <summary>
		/// Id is the bare table name, so it is unique only within one catalog and schema. Only
		/// GP.Table and GP.View get their own Type text; any other value is labelled
		/// STORED_PROCEDURE.
		/// </summary>
		public static HOT BuildTableRow(string catalog, string schema, string tableName, GP tableType, string properties) {
			HOT row = TempRowFactory.CreateRow();
			row.SetAttr("Id", tableName);
			row.SetAttr("TableName", tableName);
			row.SetAttr("CatalogName", catalog);
			row.SetAttr("SchemaName", schema);
			if (tableType == GP.Table) {
				row.SetAttr("Type", "TABLE");
			} else {
				if (tableType == GP.View) {
					row.SetAttr("Type", "VIEW");
				} else {
					row.SetAttr("Type", "STORED_PROCEDURE");
				}
			}
			row.SetAttr("Properties", properties);
			return row;
		}

		public static HOT BuildProcedureRow(string catalog, string schema, string procedureName) {
			HOT row = TempRowFactory.CreateRow();
			row.SetAttr("Id", procedureName);
			row.SetAttr("ProcedureName", procedureName);
			row.SetAttr("CatalogName", catalog);
			row.SetAttr("SchemaName", schema);
			return row;
		}

		/// <summary>
		/// Forwards to the full overload with size "2000", null nullability (so it is derived from
		/// isKey/isReadOnly), an empty description, no IsOwnedByDB attribute and not hidden or
		/// generated.
		/// </summary>
		public static HOT BuildColumnRow(string catalog, string schema, string tableName, string columnName, int ordinal, string dataType, bool isKey, bool isReadOnly) {
			HOT row = SchemaHelper.BuildColumnRow(catalog, schema, tableName, columnName, "2000", ordinal, dataType, isKey, isReadOnly, null, "", "", "", false, null, false);
			return row;
		}

		/// <summary>
		/// Same defaults as the shorter overload, but passes the description through.
		/// </summary>
		public static HOT BuildColumnRow(string catalog, string schema, string tableName, string columnName, int ordinal, string dataType, bool isKey, bool isReadOnly, string description) {
			HOT row = SchemaHelper.BuildColumnRow(catalog, schema, tableName, columnName, "2000", ordinal, dataType, isKey, isReadOnly, null, description, "", "", false, null, false);
			return row;
		}

		/// <summary>
		/// Same as the full overload, but with isDbGenerated and isHidden false and isOwnedByDb
		/// null, so IsOwnedByDB is not set.
		/// </summary>
		public static HOT BuildColumnRow(string catalog, string schema, string tableName, string columnName, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale) {
			HOT row = SchemaHelper.BuildColumnRow(catalog, schema, tableName, columnName, columnSize, ordinal, dataType, isKey, isReadOnly, isNullable, description, properties, scale, false, null, false);
			return row;
		}

		/// <summary>
		/// Does all derivation for the other overloads; the returned row always carries every name
		/// in ColumnNames plus Properties, IsOwnedByDB when given and IsHidden.
		/// </summary>
		public static HOT BuildColumnRow(string catalog, string schema, string tableName, string columnName, string columnSize, int ordinal, string dataType, bool isKey, bool isReadOnly, string isNullable, string description, string properties, string scale, bool isDbGenerated, string isOwnedByDb, bool isHidden) {
			ColumnCopier copier = new ColumnCopier();
			ColumnProxy proxy = new ColumnProxy(copier);
			proxy.y(true);
			HOT row = (HOT)proxy;
			if (columnSize == null || columnSize.Length <= 0) {
				columnSize = "2000";
			}
			int size;
			try {
				size = ParameterResolver.M(columnSize);
			} catch (Exception) {
				size = ParameterResolver.M("2000");
			}
			// Precision is the size clamped to 1..38: size 2000 gives 38, size 10 gives 10 and
			// size 0 gives 1.
			int precision = Math.Max(1, Math.Min(size, 38));
			// Scale defaults to 6 and is then capped at precision, so size 4 with no scale gives
			// precision 4, scale 4. A given scale is parsed without the fallback used for size, so
			// a bad value throws.
			int numericScale = 6;
			if (scale != null && scale.Length > 0) {
				numericScale = ParameterResolver.M(scale);
			}
			numericScale = Math.Min(precision, numericScale);
			// Key columns of type "string" have their size capped by the MaxPrimaryKeyColumnSize
			// setting when it is positive, else by 255; e.g. size 2000 with no setting becomes
			// 255.
			if (isKey && StringUtil.HL("string", dataType)) {
				int maxKeySize = OperationRegistry.ConnectionSettings.d("MaxPrimaryKeyColumnSize");
				if (maxKeySize > 0) {
					size = Math.Min(maxKeySize, size);
				} else {
					size = Math.Min(255, size);
				}
			}
			bool nullable;
			// An explicit isNullable text wins; otherwise a column is nullable only when it is
			// neither a key nor read-only.
			if (isNullable != null) {
				nullable = BoolParser.o(isNullable);
			} else {
				nullable = (!isKey && !isReadOnly);
			}

			row.SetAttr("IsKey", StringUtil.eA(isKey));
			row.SetAttr("IsReadOnly", StringUtil.eA(isReadOnly));
			row.SetAttr("IsHidden", StringUtil.eA(isHidden));
			// Left unset when null so that IsOwnedByDb falls back to isKey && isReadOnly.
			if (isOwnedByDb != null) {
				row.SetAttr("IsOwnedByDB", isOwnedByDb);
			}

			DbType dbType = ParameterResolver.V(ParameterResolver.X(dataType));
			string nullableText = nullable ? "true" : "false";
			// Id combines table and column, e.g. "[Orders][Total]", so it is unique across tables.
			row.SetAttr("Id", string.Format("[{0}][{1}]", tableName, columnName));
			row.SetAttr("ColumnName", columnName);
			// ColumnOrdinal and Ordinal stay zero-based, while ORDINAL_POSITION below is
			// one-based: ordinal 0 is stored as "0", "0" and "1".
			row.SetAttr("ColumnOrdinal", string.Concat(ordinal));
			row.SetAttr("Ordinal", string.Concat(ordinal));
			row.SetAttr("TableName", tableName);
			row.SetAttr("BaseServerName", "");
			row.SetAttr("BaseSchemaName", schema);
			row.SetAttr("BaseCatalogName", catalog);
			row.SetAttr("BaseTableName", tableName);
			row.SetAttr("BaseColumnName", columnName);
			row.SetAttr("IsLong", "false");
			row.SetAttr("IsRowVersion", "false");
			row.SetAttr("SystemDataType", dataType);
			row.SetAttr("DataType", dataType);
			row.SetAttr("IsNullable", nullableText);
			row.SetAttr("IsDBGenerated", string.Concat(isDbGenerated));
			row.SetAttr("IsExpression", "false");
			row.SetAttr("Description", description);
			row.SetAttr("IsAutoIncrement", "false");
			// Uniqueness mirrors the key flag; no other unique constraint is represented.
			row.SetAttr("IsUnique", StringUtil.eA(isKey));
			// Both provider type attributes hold the integer value of the same DbType computed
			// into dbType above.
			row.SetAttr("NonVersionedProviderType", string.Concat((int)ParameterResolver.V(ParameterResolver.X(dataType))));
			row.SetAttr("AllowDBNull", nullableText);
			row.SetAttr("ProviderType", string.Concat((int)ParameterResolver.V(ParameterResolver.X(dataType))));
			row.SetAttr("Properties", properties);
			row.SetAttr("ORDINAL_POSITION", string.Concat(ordinal + 1));
			DbType sizeType = dbType;
			// Int32, Double/Int64 and Decimal get fixed sizes (4, 8, 17) with the derived
			// precision and scale. Every other type keeps the possibly key-capped size and reports
			// 255 for precision and scale; e.g. a string key of size 2000 yields ColumnSize "255".
			switch (sizeType) {
				case DbType.Int32:
					row.SetAttr("ColumnSize", "4");
					row.SetAttr("NumericPrecision", string.Concat(precision));
					row.SetAttr("NumericScale", string.Concat(numericScale));
					break;
				case DbType.Double:
				case DbType.Int64:
					row.SetAttr("ColumnSize", "8");
					row.SetAttr("NumericPrecision", string.Concat(precision));
					row.SetAttr("NumericScale", string.Concat(numericScale));
					break;
				case DbType.Decimal:
					row.SetAttr("ColumnSize", "17");
					row.SetAttr("NumericPrecision", string.Concat(precision));
					row.SetAttr("NumericScale", string.Concat(numericScale));
					break;
				default:
					row.SetAttr("ColumnSize", string.Concat(size));
					row.SetAttr("NumericPrecision", string.Concat(255));
					row.SetAttr("NumericScale", string.Concat(255));
					break;
			}
			HOT result = row;
			return result;
		}

		/// <summary>
		/// Suffix checks lower-case both sides, so "Orders#CACHE" matches; tableName must not be
		/// null.
		/// </summary>
		public static bool IsCacheTable(string tableName) {
			bool result = tableName.ToLower().EndsWith("#Cache".ToLower());
			return result;
		}

		public static bool IsTempTable(string tableName) {
			bool result = tableName.ToLower().EndsWith("#Temp".ToLower());
			return result;
		}

		public static bool IsDeletedTable(string tableName) {
			bool result = tableName.ToLower().EndsWith("#Deleted".ToLower());
			return result;
		}

		/// <summary>
		/// Removes one of #Cache, #Deleted or #Temp, checked in that order, e.g. "Orders#Temp"
		/// becomes "Orders". Names with no suffix are cut before the first TableNameDelimiter when
		/// that setting is non-empty and found; otherwise they are returned unchanged.
		/// </summary>
		public static string StripTableSuffix(string tableName) {
			string delimiter;
			int index;
			string result;
			if (IsCacheTable(tableName)) {
				result = TextUtil.u(tableName, 0, tableName.Length - "#Cache".Length);
			} else {
				if (IsDeletedTable(tableName)) {
					result = TextUtil.u(tableName, 0, tableName.Length - "#Deleted".Length);
				} else {
					if (IsTempTable(tableName)) {
						result = TextUtil.u(tableName, 0, tableName.Length - "#Temp".Length);
					} else {
						result = tableName;
						delimiter = OperationRegistry.ConnectionSettings.i("TableNameDelimiter", "");
						if (!delimiter.Equals("")) {
							index = tableName.IndexOf(delimiter);
							if (index > -1) {
								result = TextUtil.u(tableName, 0, index);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Keeps the parsed entries whose TableName matches tableName through StringUtil.HL, plus
		/// every entry whose table is "*".
		/// </summary>
		public static RowList<PseudoColumn> FilterPseudoColumns(string pseudoColumns, string tableName) {
			RowList<PseudoColumn> all = SchemaHelper.ParsePseudoColumns(pseudoColumns);
			RowList<PseudoColumn> matches = new RowList<PseudoColumn>();
			ColumnEnumerator<PseudoColumn> enumerator = all.t();
			try {
				while (enumerator.MoveNext()) {
					PseudoColumn column = enumerator.Current;
					if (StringUtil.HL(tableName, column.TableName) || column.TableName.Equals("*")) {
						matches.Add(column);
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			RowList<PseudoColumn> result = matches;
			return result;
		}

		/// <summary>
		/// Expects "table=col1,col2" entries; "Orders=Total,-Secret" yields Include Total and
		/// Exclude Secret for Orders. A null or empty value, as judged by StringUtil.eI, yields an
		/// empty list.
		/// </summary>
		public static RowList<PseudoColumn> ParsePseudoColumns(string value) {
			RowList<PseudoColumn> result = new RowList<PseudoColumn>();
			if (StringUtil.eI(value)) {
				return result;
			}
			string[] entries = StringUtil.N(value, true, new string(Delimiters));
			foreach (string entry in entries) {
				string[] parts = TextUtil.y(entry, "=");
				// Any entry that does not split into exactly two parts around '=' rejects the
				// whole option.
				if (parts.Length != 2) {
					throw ErrorFactory2.u("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { value });
				}
				// A "*" table adds one wildcard entry and returns at once: earlier entries are
				// kept and later ones are never parsed.
				if (parts[0].Equals("*")) {
					PseudoColumn wildcard = new PseudoColumn();
					wildcard.ColumnName = "*";
					wildcard.Kind = Ts.Wildcard;
					wildcard.TableName = "*";
					result.Add(wildcard);
					return result;
				}
				string[] names = StringUtil.Hr(parts[1], ',');
				foreach (string name in names) {
					Ts kind;
					if (name.Equals("*")) {
						kind = Ts.Wildcard;
					} else {
						// A '-' anywhere marks an exclusion, and every '-' is removed from the
						// stored name, so "-a-b" becomes Exclude "ab".
						if (name.Contains("-")) {
							kind = Ts.Exclude;
						} else {
							kind = Ts.Include;
						}
					}
					PseudoColumn column = new PseudoColumn();
					column.ColumnName = name.IndexOf('-') > -1 ? name.Replace("-", "") : name;
					column.Kind = kind;
					column.TableName = parts[0];
					result.Add(column);
				}
			}
			return result;
		}

		/// <summary>
		/// Selectable tables pass without checking. Otherwise each column name is added as a key to
		/// names, and the result compares the key count with the table's column count, so two
		/// columns with the same name make it false.
		/// </summary>
		public static bool HasDistinctColumns(TableColumns table) {
			AttributeMap names = new AttributeMap();
			if (table.isSelectable) {
				return true;
			}
			ColumnEnumerator<ColumnInfo4> enumerator = table.columns.t();
			try {
				while (enumerator.MoveNext()) {
					ColumnInfo4 column = enumerator.Current;
					names.N(column.GetName(), (object)0);
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return names.l() == table.GetTableColumns().M();
		}

		/// <summary>
		/// Returns true when a column is "*" and it is the only one. If "*" appears beside other
		/// columns, it throws error 400; with no "*", it returns false.
		/// </summary>
		public static bool IsWildcardOnly(ExternalTable table) {
			ColumnEnumerator<ColumnDef> enumerator = table.bcz.t();
			try {
				while (enumerator.MoveNext()) {
					ColumnDef column = enumerator.Current;
					if (column.c.Equals("*")) {
						if (table.bcz.M() > 1) {
							throw ErrorFactory.CreateException(400, "'*' must be the only column in the query when used.");
						}
						return true;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			return false;
		}

		/// <summary>
		/// Column rows are inferred only from the attribute names of the first row. Each becomes a
		/// read-only, non-key "string" column of table query.l with ordinals counting from 0; an
		/// empty list yields no columns.
		/// </summary>
		public static RowList<HOT> BuildColumnRows(string catalog, string schema, RowList<HOT> rows, QueryBase query) {
			RowList<HOT> columns = new RowList<HOT>();
			if (rows.M() < 1) {
				return columns;
			}
			string[] attributes = rows.s(0).ListAttrs();
			int ordinal = 0;
			foreach (string attribute in attributes) {
				columns.Add(BuildColumnRow(catalog, schema, query.l, attribute, ordinal++, "string", false, true));
			}
			return columns;
		}

		/// <summary>
		/// Checks in this order: a #Deleted name gives Data; "&lt;table&gt;.rsd" at the location or
		/// in resources gives Script; sys_tablecolumns.rsd gives SystemColumns; sys_data.rsd gives
		/// Data; anything else falls back to Script.
		/// </summary>
		public static TableKind ResolveTableSource(string location, iA resources, string tableName) {
			if (tableName != null && tableName.Length > 0 && IsDeletedTable(tableName)) {
				return TableKind.Data;
			}
			string columnsFile = "sys_tablecolumns.rsd";
			string columnsPath = StringUtil.P(location, columnsFile);
			if (tableName != null && tableName.Length > 0) {
				string tableFile = tableName + ".rsd";
				string tablePath = "";
				// A failure to build the table path is swallowed and leaves tablePath empty, so
				// only resources are checked for the table file.
				try {
					tablePath = StringUtil.P(location, tableFile);
				} catch (Exception) {
				}
				if ((tablePath.Length > 0 && StringUtil.k(tablePath)) || resources.A(tableFile)) {
					return TableKind.Script;
				}
			}
			if (!StringUtil.eI(location)) {
				if (StringUtil.k(columnsPath) || resources.A(columnsFile)) {
					return TableKind.SystemColumns;
				}
				if (HasSystemDataFile(location, resources)) {
					return TableKind.Data;
				}
				return TableKind.Script;
			}
			// With an empty location, only resources are searched for sys_tablecolumns.rsd.
			if (resources.A(columnsFile)) {
				return TableKind.SystemColumns;
			}
			if (HasSystemDataFile(location, resources)) {
				return TableKind.Data;
			}
			return TableKind.Script;
		}

		/// <summary>
		/// The location path is checked only when location is not empty; otherwise only resources
		/// decide.
		/// </summary>
		public static bool HasSystemDataFile(string location, iA resources) {
			string dataFile = "sys_data.rsd";
			string dataPath = StringUtil.P(location, dataFile);
			if (!StringUtil.eI(location) && StringUtil.k(dataPath)) {
				return true;
			}
			return resources.A(dataFile);
		}

		internal static string GetTableName(HOT row) {
			string result = row.GetAttr("TableName");
			return result;
		}

		internal static string GetId(HOT row) {
			string result = row.GetAttr("Id");
			return result;
		}

		/// <summary>
		/// Prefers COLUMN_NAME and falls back to ColumnName, so rows of either naming style can be
		/// read.
		/// </summary>
		internal static string GetColumnName(HOT row) {
			string result = row.GetAttr("COLUMN_NAME");
			if (result == null) {
				result = row.GetAttr("ColumnName");
			}
			return result;
		}

		internal static int GetOrdinal(HOT row) {
			int result = StringUtil.ec(row.GetAttr("Ordinal"));
			return result;
		}

		internal static bool IsNullable(HOT row) {
			// Boolean readers convert the attribute through ParameterResolver.q and StringUtil.c
			// with false as the default.
			object value = ParameterResolver.q(row.GetAttr("IsNullable"), typeof(bool), "");
			bool result = StringUtil.c(StringUtil.eS(value), false);
			return result;
		}

		internal static int GetColumnSize(HOT row) {
			int result = StringUtil.ec(row.GetAttr("ColumnSize"));
			return result;
		}

		internal static string GetSystemDataType(HOT row) {
			string result = row.GetAttr("SystemDataType");
			return result;
		}

		internal static Type GetSystemType(HOT row) {
			object value = ParameterResolver.q(row.GetAttr("SystemDataType"), typeof(Type), "");
			Type result = (Type)value;
			return result;
		}

		internal static bool IsGeneratedColumn(HOT row) {
			object value = ParameterResolver.q(row.GetAttr("IS_GENERATEDCOLUMN"), typeof(bool), "");
			bool result = StringUtil.c(StringUtil.eS(value), false);
			return result;
		}

		internal static bool IsKeyColumn(HOT row) {
			string value = row.GetAttr("IsKey");
			bool result = StringUtil.c(value, false);
			return result;
		}

		/// <summary>
		/// An explicit IsOwnedByDB attribute wins; when it is absent, key columns that are also
		/// read-only count as owned.
		/// </summary>
		internal static bool IsOwnedByDb(HOT row) {
			bool result;
			if (row.GetAttr("IsOwnedByDB") == null) {
				result = SchemaHelper.IsKeyColumn(row) && SchemaHelper.IsReadOnly(row);
			} else {
				result = StringUtil.c(row.GetAttr("IsOwnedByDB"), false);
			}
			return result;
		}

		internal static string GetBaseServerName(HOT row) {
			string result = row.GetAttr("BaseServerName");
			return result;
		}

		internal static string GetBaseSchemaName(HOT row) {
			string result = row.GetAttr("BaseSchemaName");
			return result;
		}

		internal static string GetBaseCatalogName(HOT row) {
			string result = row.GetAttr("BaseCatalogName");
			return result;
		}

		internal static string GetBaseTableName(HOT row) {
			string result = row.GetAttr("BaseTableName");
			return result;
		}

		internal static string GetBaseColumnName(HOT row) {
			string result = row.GetAttr("BaseColumnName");
			return result;
		}

		internal static string GetDescription(HOT row) {
			string result = row.GetAttr("Description");
			return result;
		}

		internal static bool IsExpression(HOT row) {
			object value = ParameterResolver.q(row.GetAttr("IsExpression"), typeof(bool), "");
			bool result = StringUtil.c(StringUtil.eS(value), false);
			return result;
		}

		internal static bool IsReadOnly(HOT row) {
			object value = ParameterResolver.q(row.GetAttr("IsReadOnly"), typeof(bool), "");
			bool result = StringUtil.c(StringUtil.eS(value), false);
			return result;
		}

		internal static bool IsUnique(HOT row) {
			object value = ParameterResolver.q(row.GetAttr("IsUnique"), typeof(bool), "");
			bool result = StringUtil.c(StringUtil.eS(value), false);
			return result;
		}

		/// <summary>
		/// Matches the row's "info:name" attribute. An Exclude entry never yields true but does not
		/// stop the scan either, so any Wildcard entry still returns true; e.g. [Exclude Secret,
		/// Wildcard] matches "Secret".
		/// </summary>
		public static bool HasMatchingPseudoColumn(RowList<PseudoColumn> pseudoColumns, HOT row) {
			string name = row.GetAttr("info:name");
			ColumnEnumerator<PseudoColumn> enumerator = pseudoColumns.t();
			try {
				while (enumerator.MoveNext()) {
					PseudoColumn column = enumerator.Current;
					if ((StringUtil.HL(column.ColumnName, name) && column.Kind != Ts.Exclude)
						|| column.Kind == Ts.Wildcard) {
						return true;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}

		/// <summary>
		/// Gives 6 only for exact lower-case "decimal" or "double", which agrees with the default
		/// scale used in BuildColumnRow; every other type gets 0.
		/// </summary>
		internal static int GetDefaultScale(HOT row) {
			int result;
			if (SchemaHelper.GetSystemDataType(row).Equals("decimal") || SchemaHelper.GetSystemDataType(row).Equals("double")) {
				result = 6;
			} else {
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Each row must be a ColumnProxy or the cast throws; each copy is built from
		/// ColumnCopier.t over the row's u() value.
		/// </summary>
		internal static RowList<HOT> CloneRows(System.Collections.Generic.ICollection<HOT> rows) {
			RowList<HOT> result = new RowList<HOT>();
			foreach (HOT row in rows) {
				HOT copy = new ColumnProxy(ColumnCopier.t(((ColumnProxy)row).u(), false), true);
				result.Add(copy);
			}
			return result;
		}

		/// <summary>
		/// Reads every remaining record, stores each value as a string with null and DBNull turned
		/// into "", and closes the reader in finally, ignoring any error from Close.
		/// </summary>
		public static RowList<HOT> ReadDataReaderRows(IDataReader reader, CacheConnection connection) {
			try {
				RowList<HOT> rows = new RowList<HOT>();
				DataTable schemaTable = reader.GetSchemaTable();
				string[] names = new string[reader.FieldCount];
				for (int i = 0; i < names.Length; i++) {
					names[i] = reader.GetName(i);
				}
				// With UseInternalName on, field names are replaced by the InternalColumnName of
				// matching columns. This assumes row i of the schema table describes field i.
				if (OperationRegistry.ConnectionSettings.q("UseInternalName")) {
					EntityMap<string, EntityMap<string, string>> tableMaps = new EntityMap<string, EntityMap<string, string>>();
					for (int i = 0; i < names.Length; i++) {
						string baseTable = schemaTable.Rows[i]["BaseTableName"] as string;
						if (!StringUtil.eI(baseTable) && !StringUtil.eI(names[i])) {
							// Base table names are lower-cased so each table's column schema is
							// fetched once and reused from tableMaps.
							baseTable = baseTable.ToLower();
							if (!tableMaps.ContainsKey((object)baseTable)) {
								RowList<HOT> columnRows = connection.GetColumnSchema(baseTable, MetadataQuery.SchemaFlags.Internal);
								EntityMap<string, string> columnMap = new EntityMap<string, string>();
								ColumnEnumerator<HOT> enumerator = columnRows.t();
								try {
									while (enumerator.MoveNext()) {
										HOT columnRow = enumerator.Current;
										string columnName = SchemaHelper.GetColumnName(columnRow);
										string internalName = columnRow.GetAttr("InternalColumnName");
										if (!StringUtil.eI(columnName) && !StringUtil.eI(internalName)) {
											columnMap.W(columnName, internalName);
										}
									}
								} finally {
									if (enumerator != null) {
										((IDisposable)enumerator).Dispose();
									}
								}

								tableMaps.W(baseTable, columnMap);
							}
							if (tableMaps.ContainsKey((object)baseTable) && tableMaps.N(baseTable).ContainsKey((object)names[i])) {
								names[i] = tableMaps.N(baseTable).N(names[i]);
							}
						}
					}
				}
				while (reader.Read()) {
					ColumnCopier copier = new ColumnCopier();
					ColumnProxy proxy = new ColumnProxy(copier);
					proxy.y(true);
					HOT row = proxy;
					for (int i = 0; i < names.Length; i++) {
						string name = names[i];
						object value = reader.GetValue(i);
						if (value == null || value == System.DBNull.Value) {
							value = "";
						}
						// Field names pass through StringUtil.ev before use as attribute keys,
						// matching ConvertDataTableRows.
						string key = StringUtil.ev(name);
						row.SetAttr(key, StringUtil.eS(value));
					}
					rows.Add(row);
				}
				RowList<HOT> result = rows;
				return result;
			} finally {
				try {
					reader.Close();
				} catch (Exception) {
				}

			}
		}

		/// <summary>
		/// Same conversion as ReadDataReaderRows but without internal-name mapping; null and DBNull
		/// become "".
		/// </summary>
		public static RowList<HOT> ConvertDataTableRows(DataTable table) {
			RowList<HOT> rows = new RowList<HOT>();
			foreach (DataRow dataRow in table.Rows) {
				ColumnCopier copier = new ColumnCopier();
				ColumnProxy proxy = new ColumnProxy(copier);
				proxy.y(true);
				HOT row = proxy;
				for (int i = 0; i < table.Columns.Count; i++) {
					string name = table.Columns[i].ColumnName;
					object value = dataRow[i];
					if (value == null || value == System.DBNull.Value) {
						value = "";
					}
					string key = StringUtil.ev(name);
					row.SetAttr(key, StringUtil.eS(value));
				}
				rows.Add(row);
			}
			RowList<HOT> result = rows;
			return result;
		}

		/// <summary>
		/// Does nothing for a null or empty column. After the qualifier is stripped, it returns on
		/// a match with any known column name or any pattern, and otherwise throws QueryException.
		/// </summary>
		public static void ValidateRequestedColumns(string column, RowList<HOT> columns, RowList<HOT> patterns, string tableName) {
			if (column == null || column.Length <= 0) {
				return;
			}
			column = SchemaHelper.StripColumnQualifier(column);
			ColumnEnumerator<HOT> enumerator = columns.t();
			try {
				while (enumerator.MoveNext()) {
					HOT row = enumerator.Current;
					if (StringUtil.HL(column, SchemaHelper.GetColumnName(row))) {
						return;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			enumerator = patterns.t();
			try {
				while (enumerator.MoveNext()) {
					HOT row = enumerator.Current;
					string pattern = SchemaHelper.GetColumnName(row);
					if (pattern == null) {
						continue;
					}
					// "*" accepts any column. A trailing "*" is a case-insensitive prefix match,
					// so "Addr*" accepts "address_line1". Null patterns are skipped.
					if ("*".Equals(pattern)) {
						return;
					}
					if (pattern.EndsWith("*")) {
						string prefix = pattern.ToLower().Substring(0, pattern.Length - 1);
						if (column.ToLower().StartsWith(prefix)) {
							return;
						}
					}
					if (StringUtil.HL(column, pattern)) {
						return;
					}
				}
			} finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}

			throw ErrorFactory2.u("QueryException", "Unrecognized column [{0}] in query for table [{1}].", new object[] { column, tableName });
		}

		/// <summary>
		/// Text before the last '#' wins ("Total#Cache" becomes "Total"); otherwise the text after
		/// the last '.' is used ("Orders.Total" becomes "Total").
		/// </summary>
		private static string StripColumnQualifier(string column) {
			int index = column.LastIndexOf('#');
			string result;
			if (index > -1) {
				result = TextUtil.u(column, 0, index);
			} else {
				index = column.LastIndexOf('.');
				if (index > -1) {
					result = TextUtil.G(column, index + 1);
				} else {
					result = column;
				}
			}
			return result;
		}
	}

	/// <summary>
	/// One parsed pseudo-column entry; TableName may be "*" to apply to every table, and a
	/// ColumnName of "*" has Kind Wildcard.
	/// </summary>
	internal class PseudoColumn {
		public string ColumnName;
		public string TableName;
		public Ts Kind;
	}
}
