/*
 * Exposes a list of records as a forward-only data reader with a DataTable schema. The constructor
 * runs three steps in a fixed order. CollectColumnRefs fills columnRefs for select queries.
 * BuildSchemaTable turns those references, or the table columns, into schema rows, filling
 * knownColumns and aliases along the way. BuildColumnMetadata then derives per-column lookup and
 * conversion settings from the finished schema and aliases. After that, ReadNext moves
 * currentIndex through records, refetching through the connection when a batch runs out, and
 * GetValue uses the metadata to read, convert and round the current record's field.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace SapConnector {
	#region SapConnector.SchemaTableReader : RecordBase class definition =====
	internal class SchemaTableReader : RecordBase {
		/// <summary>
		/// Used for culture, cached formula and constant lookups, result-set refetching and the row
		/// limit checks.
		/// </summary>
		private CacheConnection connection;
		private List<ColumnInfo2> records;
		private DataTable schemaTable;
		/// <summary>
		/// Read again in BuildColumnMetadata, so it must be set before that method runs.
		/// </summary>
		internal TableSource tableSource;
		private ColumnMetadata[] columns;

		/// <summary>
		/// Returns name unchanged if its lowercase form is not yet a key in aliases; otherwise
		/// appends 1, 2, … to the original name until one is free. For example, with "id" and "id1"
		/// taken, "ID" becomes "ID2". The chosen alias is stored lowercased, mapped to source, so
		/// BuildColumnMetadata can later swap the alias for its source.
		/// </summary>
		private string MakeUniqueAlias(string name, string source) {
			string alias = name;
			int suffix = 1;
			while(true) {
				if(!aliases.ContainsKey(alias.ToLowerInvariant())) {
					break;
				}
				alias = name + suffix;
				suffix++;
			}

			aliases[alias.ToLowerInvariant()] = source;
			return alias;
		}

		/// <summary>
		/// Same as the full constructor with useColumnNames set to false.
		/// </summary>
		public SchemaTableReader(List<ColumnInfo2> records, TableMap<string, ColumnSet<ColumnInfo2>> tables, TableSource source, CacheConnection connection)
			: this(records, tables, source, connection, false) {
		}

		/// <summary>
		/// -1 means no row has been read yet, so IsCurrentValid stays false until the first
		/// ReadNext.
		/// </summary>
		private int currentIndex = -1;
		/// <summary>
		/// Counts every ReadNext call on a non-null list across all refetched batches, and is never
		/// reset; GetValue compares it with connection.rowLimit.
		/// </summary>
		private int rowsRead = 0;
		/// <summary>
		/// Zero-based position given to the next schema row; AddSchemaRow advances it and
		/// BuildSchemaTable resets it to 0 when done.
		/// </summary>
		private int ordinal = 0;
		private List<ColumnRef> columnRefs = new List<ColumnRef>();
		/// <summary>
		/// Uppercased base names of every schema row added, checked by the validation at the end of
		/// BuildSchemaTable.
		/// </summary>
		private List<string> knownColumns = new List<string>();
		/// <summary>
		/// Lowercased alias → "table.column" source, written only by MakeUniqueAlias.
		/// </summary>
		private Dictionary<string, string> aliases = new Dictionary<string, string>();
		private string culture = "";

		private bool useColumnNames = false;

		public SchemaTableReader(List<ColumnInfo2> records, TableMap<string, ColumnSet<ColumnInfo2>> tables, TableSource source, CacheConnection connection, bool useColumnNames)
			: base() {
			this.records = records;
			this.tableSource = source;
			this.connection = connection;
			this.useColumnNames = useColumnNames;
			// Read once and reused for every conversion in AddSchemaRow and GetValue.
			culture = connection.GetProperty("culture");

			// For other sources columnRefs stays empty, so they must not reach the per-reference
			// branch of BuildSchemaTable.
			if(source is SelectQuery) {
				CollectColumnRefs((SelectQuery)source, tables);
			}

			// With no table map, the records themselves are wrapped as the single column set,
			// keyed by the lowercased source.T that BuildSchemaTable looks up.
			if(tables == null || tables.Count == 0) {
				ColumnSet<ColumnInfo2> columnSet = ColumnFactory.U(this.connection.GetCatalogName(), this.connection.GetSchemaName(), (ColumnSet<ColumnInfo2>)records, source);
				tables = new TableMap<string, ColumnSet<ColumnInfo2>>();
				tables.w(source.T.ToLowerInvariant(), columnSet);
			}

			// BuildColumnMetadata reads schemaTable and aliases, so it has to run after
			// BuildSchemaTable.
			schemaTable = BuildSchemaTable(tables, source);
			columns = BuildColumnMetadata();
		}

		public override DataTable GetSchema() {
			DataTable table = this.schemaTable;
			return table;
		}

		/// <summary>
		/// Builds one ColumnRef per selected rule, unless ColumnFactory.w(query) is true, in which
		/// case nothing is collected. Q gets the uppercased qualified name and J the name used for
		/// the output column.
		/// </summary>
		private void CollectColumnRefs(SelectQuery query, TableMap<string, ColumnSet<ColumnInfo2>> tables) {
			Dictionary<string, int> expandedTables;
			{
				if(ColumnFactory.w(query)) {
					return;
				}

				expandedTables = new Dictionary<string, int>();
				for(int i = 0; i < query.bll.get_Count(); i++) {
					ColumnRule rule = query.bll.get_Item(i);
					string tableName = query.T;
					string columnName = rule.q;
					// The split is at the last dot, so "o.amount" gives table "o" and column
					// "amount"; without a dot the table is query.T.
					int dot = rule.q.LastIndexOf(".");

					if(dot > -1) {
						tableName = rule.q.Substring(0, dot);
						columnName = rule.q.Substring(dot + 1);
					}

					// A "*" expands to every column of the resolved table. expandedTables makes a
					// repeated "o.*" expand only once.
					if(columnName.Equals("*")) {
						string key = ValueConverter.o(query, tableName);

						if(!expandedTables.ContainsKey(key.ToLower())) {
							expandedTables.Add(key.ToLower(), 1);
							ColumnSet<ColumnInfo2> tableColumns = tables.a(key.ToLower());

							// A "*" on a table missing from the map is an error rather than an
							// empty expansion.
							if(tableColumns == null) {
								throw new System.Exception("Unknown table [" + tableName + "] encountered.");
							}

							IColumnEnumerator<ColumnInfo2> enumerator = tableColumns.p();

							try {
								while(enumerator.MoveNext()) {
									ColumnInfo2 info = enumerator.get_Current();
									string name = ColumnFactory.v(info);
									ColumnRef columnRef = new ColumnRef();
									// Expanded references are qualified with the table name as
									// written in the query, uppercased, e.g. "O.ID"; J keeps the
									// column's own name.
									columnRef.Q = tableName.ToUpper() + "." + name.ToUpper();
									columnRef.J = name;
									columnRefs.Add(columnRef);
								}
							} finally {
								if(enumerator != null) {
									((IDisposable)enumerator).Dispose();
								}
							}
						}
					} else {
						ColumnRef columnRef = new ColumnRef();
						columnRef.Q = rule.q.ToUpper();
						columnRef.J = rule.r;
						columnRefs.Add(columnRef);
					}
				}
			}
		}

		/// <summary>
		/// Adds one schema row for a result column. Id is the primary key, so a second row with the
		/// same columnName makes Rows.Add throw; that is why join branches pass names through
		/// MakeUniqueAlias first.
		/// </summary>
		private void AddSchemaRow(string columnName, string baseName, DataTable table, ColumnInfo2 info) {
			if(!knownColumns.Contains(baseName.ToUpper())) {
				knownColumns.Add(baseName.ToUpper());
			}

			DataRow row = table.NewRow();
			IEnumerator enumerator = table.Columns.GetEnumerator();

			try {
				while(enumerator.MoveNext()) {
					DataColumn dataColumn = (DataColumn)enumerator.Current;
					string name = dataColumn.ColumnName;

					// Id doubles as ColumnName so lookups by key match the visible name.
					if(name.Equals("ColumnName") || name.Equals("Id")) {
						row[name] = columnName;
					} else
						if(name.Equals("Ordinal") || name.Equals("ColumnOrdinal")) {
							// Ordinal and ColumnOrdinal are zero-based while ORDINAL_POSITION is
							// one-based: the third row gets 2 and 3.
							row[name] = ordinal;
						} else
							if(name.Equals("ORDINAL_POSITION")) {
								row[name] = (ordinal + 1);
							} else {
								// Every other schema field is copied from the column's property of
								// the same name, converted to the DataColumn's type with the
								// reader's culture.
								row[name] = ValueConverter.f(info.Vi(name), dataColumn.DataType, culture);
							}
				}
			} finally {
				IDisposable disposable = enumerator as IDisposable;

				if(disposable != null) {
					disposable.Dispose();
				}
			}

			table.Rows.Add(row);
			ordinal++;
		}

		/// <summary>
		/// Creates the schema columns from the paired ColumnFactory.y names and ColumnFactory.E
		/// types. It then adds rows in one of three ways: for an ExpressionSource, for a single "*"
		/// rule, or for each collected ColumnRef. Finally it checks that every requested column
		/// produced a row.
		/// </summary>
		private DataTable BuildSchemaTable(TableMap<string, ColumnSet<ColumnInfo2>> tables, TableSource source) {
			DataTable table = new DataTable();
			int index;
			ColumnInfo2 column;

			for(index = 0; index < ColumnFactory.y.Length; index++) {
				DataColumn dataColumn = new DataColumn(ColumnFactory.y[index], ColumnFactory.E[index]);
				table.Columns.Add(dataColumn);
			}

			table.PrimaryKey = (new DataColumn[1] {
				table.Columns["Id"]
			});

			// When source.bll.l() is positive, rows follow the rule order, each using the first
			// source column whose name matches case-insensitively. Otherwise only the columns
			// flagged IsKey are added.
			if(source is ExpressionSource) {
				List<ColumnInfo2> sourceColumns = (List<ColumnInfo2>)tables.a(source.T.ToLower());

				if(source.bll.l() > 0) {
					IColumnEnumerator<ColumnRule> selected = source.bll.p();

					try {
						while(selected.MoveNext()) {
							ColumnRule rule = selected.get_Current();
							List<ColumnInfo2>.Enumerator items = sourceColumns.GetEnumerator();

							try {
								while(items.MoveNext()) {
									ColumnInfo2 item = items.Current;
									string itemName = item.Vi("ColumnName");

									// A rule with no matching column adds nothing here; the
									// validation at the end then rejects it.
									if(string.Compare(itemName, rule.q, true) == 0) {
										AddSchemaRow(itemName, itemName, table, item);
										break;
									}
								}
							} finally {
								items.Dispose();
							}
						}
					} finally {
						if(selected != null) {
							((IDisposable)selected).Dispose();
						}
					}
				} else {
					List<ColumnInfo2>.Enumerator keys = sourceColumns.GetEnumerator();

					try {
						while(keys.MoveNext()) {
							ColumnInfo2 keyColumn = keys.Current;

							if(ValueConverter.g(keyColumn.Vi("IsKey"))) {
								string keyName = keyColumn.Vi("ColumnName");
								AddSchemaRow(keyName, keyName, table, keyColumn);
							}
						}
					} finally {
						keys.Dispose();
					}
				}
			} else
				if(source.bll.get_Count() == 1 && source.bll.get_Item(0).q.Equals("*")) {
					// With source.blp empty, every column of the single source table is listed in
					// its stored order.
					if(source.blp == null || source.blp.l() < 1) {
						List<ColumnInfo2> sourceColumns = (List<ColumnInfo2>)tables.a(source.T.ToLowerInvariant());
						for(index = 0; index < sourceColumns.Count; index++) {
							column = sourceColumns[index];
							string columnName = column.Vi("ColumnName");
							AddSchemaRow(columnName, columnName, table, column);
						}
					} else {
						// Multi-table case: every table in the map contributes all of its columns.
						IDictionaryEnumerator tableEntries = tables.GetEnumerator();

						try {
							while(tableEntries.MoveNext()) {
								DictionaryEntry entry = (DictionaryEntry)tableEntries.Current;
								string tableName = (string)entry.Key;
								string tableAlias = tableName;
								ColumnSet<ColumnInfo2> tableColumns = (ColumnSet<ColumnInfo2>)entry.Value;
								IDictionaryEnumerator aliasEntries = source.blk.GetEnumerator();

								try {
									while(aliasEntries.MoveNext()) {
										DictionaryEntry aliasEntry = (DictionaryEntry)aliasEntries.Current;

										// The last blk entry whose key matches the table
										// case-insensitively and has a non-empty value becomes the
										// alias; otherwise the table name is used.
										if(((string)aliasEntry.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase)) {
											if(aliasEntry.Value != null && !((string)aliasEntry.Value).Equals("")) {
												tableAlias = (string)aliasEntry.Value;
											}
										}
									}
								} finally {
									IDisposable aliasDisposable = aliasEntries as IDisposable;

									if(aliasDisposable != null) {
										aliasDisposable.Dispose();
									}
								}

								for(index = 0; index < tableColumns.get_Count(); index++) {
									// Each column is rebuilt as a new RecordColumn, so the
									// renaming below changes this copy and not the entry in
									// tables.
									column = new RecordColumn(ColumnBuilder.w(((RecordColumn)tableColumns.get_Item(index)).t(), false));
									((RecordColumn)column).w(true);
									string baseName = column.Vi("ColumnName");
									// Columns sharing a name get suffixes: if two tables both have
									// ID, the first row is "ID" and the second "ID1". The alias
									// source is tableAlias.baseName.
									string alias = MakeUniqueAlias(baseName, tableAlias + "." + baseName);
									column.mC("ColumnName", alias);
									column.mC("BaseColumnName", baseName);
									column.mC("BaseTableName", tableName);
									AddSchemaRow(alias, baseName, table, column);
								}
							}
						} finally {
							IDisposable tableDisposable = tableEntries as IDisposable;

							if(tableDisposable != null) {
								tableDisposable.Dispose();
							}
						}
					}
				} else {
					// Each reference is tried in turn as a cached formula (by J), then a cached
					// constant (by J), then a real column.
					using(List<ColumnRef>.Enumerator refs = columnRefs.GetEnumerator()) {
						while(refs.MoveNext()) {
							ColumnRef columnRef = refs.Current;
							ColumnDefinition definition = null;

							if(connection != null) {
								definition = connection.FindCachedTable(columnRef.J);
							}

							if(definition != null) {
								FormulaSpec formula = definition.u();
								// Formula columns default to size 2000 and scale 6. A
								// DecimalColumnSpec replaces the size only when s > 0 and the
								// scale only when O >= 0, so an O of 0 still sets scale 0.
								string size = "2000";
								string scale = (6).ToString();
								bool isKey = false;

								if(formula is DecimalColumnSpec) {
									DecimalColumnSpec spec = (DecimalColumnSpec)formula;

									if(spec.s > 0) {
										size = spec.s.ToString();
									}

									if(spec.O >= 0) {
										scale = spec.O.ToString();
									}

									List<ColumnInfo2> sourceColumns = (List<ColumnInfo2>)tables.a(source.T.ToLowerInvariant());
									ColumnRule firstColumn = definition.D.H().j(0);
									List<ColumnInfo2>.Enumerator items = sourceColumns.GetEnumerator();

									try {
										while(items.MoveNext()) {
											ColumnInfo2 item = items.Current;

											// There is no break here, so when several source
											// columns match, IsKey comes from the last one.
											if(string.Compare(item.Vi("ColumnName"), firstColumn.q, true) == 0) {
												isKey = BoolParser.o(item.Vi("IsKey"));
											}
										}
									} finally {
										items.Dispose();
									}
								}

								ColumnInfo2 generated = ColumnFactory.U(connection.GetCatalogName(), connection.GetSchemaName(), source.T, columnRef.Q, size, ordinal, formula.l, isKey, false, null, "This column is automatically generated and maps to the formula " + formula.K, null, scale, false, null, false);
								AddSchemaRow(columnRef.J, columnRef.Q, table, generated);
							} else {
								ConstantSpec constant = null;

								if(connection != null) {
									constant = connection.FindCachedProcedure(columnRef.J);
								}

								if(constant != null) {
									// A LONG constant is typed int when its text parses as an int,
									// e.g. "42"; "3000000000" or "1.5" fails int.TryParse and
									// becomes double.
									string typeName = "string";

									if(constant.y == ColumnKind.LONG) {
										int parsed = 0;

										if(int.TryParse(constant.E, out parsed)) {
											typeName = "int";
										} else {
											typeName = "double";
										}
									} else
										if(constant.y == ColumnKind.BOOLEAN) {
											typeName = "bool";
										}

									ColumnInfo2 generated = ColumnFactory.O(connection.GetCatalogName(), connection.GetSchemaName(), source.T, columnRef.J, ordinal, typeName, false, false, "This column ia automatically generated and maps to a constant.");
									AddSchemaRow(columnRef.J, columnRef.Q, table, generated);
								} else
									if(source.blp == null || source.blp.l() < 1) {
										List<ColumnInfo2> sourceColumns = (List<ColumnInfo2>)tables.a(source.T.ToLowerInvariant());
										for(index = 0; index < sourceColumns.Count; index++) {
											// Single-table lookup compares the whole uppercased
											// reference Q with the column name. The first match
											// wins and a miss adds no row.
											if(string.Compare(sourceColumns[index].Vi("ColumnName"), columnRef.Q, true) == 0) {
												column = sourceColumns[index];
												AddSchemaRow(columnRef.J, columnRef.Q, table, column);
												break;
											}
										}
									} else {
										IDictionaryEnumerator tableEntries = tables.GetEnumerator();

										try {
											while(tableEntries.MoveNext()) {
												DictionaryEntry entry = (DictionaryEntry)tableEntries.Current;
												string tableName = (string)entry.Key;
												string tableAlias = tableName;
												ColumnSet<ColumnInfo2> tableColumns = (ColumnSet<ColumnInfo2>)entry.Value;
												IDictionaryEnumerator aliasEntries = source.blk.GetEnumerator();

												try {
													while(aliasEntries.MoveNext()) {
														DictionaryEntry aliasEntry = (DictionaryEntry)aliasEntries.Current;

														if(((string)aliasEntry.Key).Equals(tableName, StringComparison.InvariantCultureIgnoreCase)) {
															if(aliasEntry.Value != null && !((string)aliasEntry.Value).Equals("")) {
																tableAlias = (string)aliasEntry.Value;
															}
														}
													}
												} finally {
													IDisposable aliasDisposable = aliasEntries as IDisposable;

													if(aliasDisposable != null) {
														aliasDisposable.Dispose();
													}
												}

												for(index = 0; index < tableColumns.get_Count(); index++) {
													column = new RecordColumn(ColumnBuilder.w(((RecordColumn)tableColumns.get_Item(index)).t(), false));
													((RecordColumn)column).w(true);
													string baseName = column.Vi("ColumnName");

													// Here the match is on "tableAlias.column" against
													// Q, while the alias source recorded is the real
													// tableName.column, unlike the "*" branch.
													if(string.Compare((tableAlias + "." + baseName), columnRef.Q, true) == 0) {
														string alias = MakeUniqueAlias(columnRef.J, tableName + "." + baseName);
														column.mC("ColumnName", alias);
														column.mC("BaseColumnName", baseName);
														column.mC("BaseTableName", tableName);
														AddSchemaRow(alias, baseName, table, column);
														break;
													}
												}
											}
										} finally {
											IDisposable tableDisposable = tableEntries as IDisposable;

											if(tableDisposable != null) {
												tableDisposable.Dispose();
											}
										}
									}
							}
						}
					}
				}

			// Passes if the part after the last dot, or the full qualified name, is in
			// knownColumns. The full-name check is needed because formula and constant rows store
			// Q, e.g. "O.TOTAL", as their base name. Anything else throws with code 400.
			IColumnEnumerator<ColumnRule> requested = source.bll.p();

			try {
				while(requested.MoveNext()) {
					ColumnRule rule = requested.get_Current();
					string name = (rule.q.LastIndexOf(".") != -1 ? rule.q.Substring(rule.q.LastIndexOf(".") + 1) : rule.q);

					if(!knownColumns.Contains(name.ToUpper()) && !name.Equals("*") && !knownColumns.Contains(rule.q.ToUpper())) {
						throw ErrorFactory.f(400, "Column \"" + rule.q + "\" doesn't exist.");
					}
				}
			} finally {
				if(requested != null) {
					((IDisposable)requested).Dispose();
				}
			}

			// Resets ordinal so later AddSchemaRow calls start again from 0.
			ordinal = 0;
			return table;
		}

		/// <summary>
		/// True only when records exists and currentIndex lies in [0, records.Count).
		/// </summary>
		public override bool IsCurrentValid() {
			bool result;

			if(records == null) {
				result = false;
			} else
				if(currentIndex < 0) {
					result = false;
				} else
					if(currentIndex >= records.Count) {
						result = false;
					} else {
						result = true;
					}

			return result;
		}

		/// <summary>
		/// With two loaded records, the first two calls return true. The third call, if Y is set,
		/// replaces records with the next batch from ProcessResultSet and restarts at index 0; if Y
		/// is not set, it returns false.
		/// </summary>
		public override bool ReadNext() {
			bool result;

			if(records == null) {
				result = false;
			} else {
				currentIndex++;
				rowsRead++;

				if(currentIndex >= records.Count && this.Y != null) {
					records = (List<ColumnInfo2>)connection.ProcessResultSet(this);

					if(records.Count > 0) {
						// A new batch may carry a different field layout, so the column positions
						// are recomputed from its first record.
						if(((RecordColumn)records[0]).Ci()) {
							UpdateColumnPositions(((RecordColumn)records[0]).Cb());
						}
					}

					currentIndex = 0;
				}

				// An empty refetched batch also ends reading, since 0 < 0 is false.
				result = currentIndex < records.Count;
			}

			return result;
		}

		/// <summary>
		/// After Close, ReadNext and IsCurrentValid return false and GetRecords returns an empty
		/// list.
		/// </summary>
		public override void Close() {
			records = null;
			schemaTable = null;
			currentIndex = -1;
		}

		/// <summary>
		/// Describes the result columns as ColumnInfo2 values, one per schema row, in schema order;
		/// it does not return the data records.
		/// </summary>
		public override List<ColumnInfo2> GetRecords() {
			List<ColumnInfo2> result;

			if(schemaTable == null) {
				result = new List<ColumnInfo2>();
			} else {
				List<ColumnInfo2> list = new List<ColumnInfo2>();
				IEnumerator rows = schemaTable.Rows.GetEnumerator();

				try {
					while(rows.MoveNext()) {
						DataRow row = (DataRow)rows.Current;
						list.Add(ToColumnInfo(row));
					}
				} finally {
					IDisposable disposable = rows as IDisposable;

					if(disposable != null) {
						disposable.Dispose();
					}
				}

				result = list;
			}

			return result;
		}

		private ColumnInfo2 ToColumnInfo(DataRow row) {
			string columnName = (string)row["ColumnName"];
			// A DBNull base table becomes an empty string and a DBNull IsKey becomes false.
			string tableName = row["BaseTableName"] == DBNull.Value ? "" : (string)row["BaseTableName"];
			bool isKey = row["IsKey"] != DBNull.Value && (bool)row["IsKey"];
			int columnOrdinal = (int)row["ColumnOrdinal"];
			string typeName = ValueConverter.B((Type)row["DataType"]);
			// IsReadOnly and IsExpression are read only if the schema has those columns.
			// IsExpression is otherwise stored as "false".
			bool isReadOnly = row.Table.Columns.Contains("IsReadOnly") && BoolParser.o(row["IsReadOnly"].ToString().ToLowerInvariant());
			string description = "";
			ColumnInfo2 info = ColumnFactory.O("EvdeFen", "SAP", tableName, columnName, columnOrdinal, typeName, isKey, isReadOnly, description);
			info.mC("IsExpression", row.Table.Columns.Contains("IsExpression") ? row["IsExpression"].ToString().ToLowerInvariant() : "false");
			ColumnInfo2 result = info;
			return result;
		}

		/// <summary>
		/// Resolves, for each schema row, the field name to read (k), the lowercase output name
		/// (C), the value type (R), a field position (bge) and the formula or constant flags. Each
		/// step that sets k overrides the previous one in this order: alias source, registry rule
		/// for non-sys_ tables, useColumnNames, internal column name.
		/// </summary>
		private ColumnMetadata[] BuildColumnMetadata() {
			ColumnMetadata[] result = new ColumnMetadata[this.schemaTable.Rows.Count];
			Hashtable positions = null;

			// Positions are used only when the first record reports Ci(); otherwise they stay null
			// and fields are read by name.
			if(!(this.records.Count <= 0 || !((RecordColumn)this.records[0]).Ci())) {
				positions = ((RecordColumn)this.records[0]).Cb();
			}

			Dictionary<string, List<ColumnInfo2>> tableColumnsCache = new Dictionary<string, List<ColumnInfo2>>();

			for(int i = 0; i < this.schemaTable.Rows.Count; i++) {
				ColumnMetadata meta = new ColumnMetadata();
				DataRow row = this.schemaTable.Rows[i];
				// DataRow column lookup falls back to a case-insensitive match, so these lowercase
				// names still find BaseColumnName and ColumnName.
				meta.k = row["basecolumnname"] as string;
				meta.C = row["columnname"] as string;
				meta.l = !useColumnNames;

				if(string.IsNullOrEmpty(meta.k)) {
					meta.k = string.Empty;
				}

				if(string.IsNullOrEmpty(meta.C)) {
					meta.C = string.Empty;
				}

				meta.C = meta.C.ToLowerInvariant();

				if(aliases.Count > 0 && aliases.ContainsKey(meta.C)) {
					meta.k = aliases[meta.C];
				}

				if(OperationRegistry.initialized && tableSource != null && !tableSource.T.StartsWith("sys_")) {
					meta.k = meta.C;
				}

				if(useColumnNames) {
					meta.k = meta.C;
				}

				if(connection != null && !string.IsNullOrEmpty(row["BaseTableName"] as string) && OperationRegistry.connectionOptions.f("UseInternalName")) {
					string baseTable = row["BaseTableName"] as string;

					if(!baseTable.ToLower().StartsWith("sys_")) {
						List<ColumnInfo2> tableColumns = null;

						if(tableColumnsCache.ContainsKey(baseTable)) {
							tableColumns = tableColumnsCache[baseTable];
						} else {
							// GetColumns is called at most once per base table, thanks to
							// tableColumnsCache.
							tableColumns = (List<ColumnInfo2>)connection.GetColumns(baseTable, SchemaTableProvider.No.f);
							tableColumnsCache.Add(baseTable, tableColumns);
						}

						foreach(ColumnInfo2 tableColumn in tableColumns) {
							if(string.Compare(meta.k, ColumnFactory.v(tableColumn), true) == 0) {
								string internalName = tableColumn.Vi("InternalColumnName");

								if(!string.IsNullOrEmpty(internalName)) {
									meta.k = internalName;
									break;
								}
							}
						}
					}
				}

				if(connection != null) {
					meta.bgc = connection.FindCachedTable(meta.C);
				}

				if(meta.l) {
					// Formula evaluation stays on only when the registry is uninitialized, the
					// source table starts with sys_, or the formula K is "SCOPE_IDENTITY". A false
					// start (useColumnNames) is never turned back on.
					meta.l = !OperationRegistry.initialized || tableSource.T.ToLower().StartsWith("sys_");

					if(meta.bgc != null) {
						meta.l |= meta.bgc.u().K.Equals("SCOPE_IDENTITY");
					}
				}

				// When reading by name and the first lookup fails, k itself is replaced by its
				// slug before the retry. The slugged name is then also used for positions and
				// UpdateColumnPositions.
				if(positions == null && (meta.d = TypeLookup.Ji(meta.k)) == null) {
					meta.k = CommonHelpers.ToSimpleSlug(meta.k);
					meta.d = TypeLookup.Ji(meta.k);
				}

				Type dataType = typeof(string);

				// SystemDataType is preferred over DataType; a missing or null type falls back to
				// "string".
				if(row.Table.Columns.Contains("SystemDataType")) {
					dataType = row["SystemDataType"] as Type;
				} else
					if(row.Table.Columns.Contains("DataType")) {
						dataType = row["DataType"] as Type;
					}

				if(dataType != null) {
					meta.R = ValueConverter.B(dataType);
				} else {
					meta.R = "string";
				}

				if(positions != null) {
					// Positions are keyed by lowercase field name; a missing key gives -1, which
					// makes GetValue read by name instead.
					object position = positions[meta.k.ToLowerInvariant()];

					if(position != null) {
						meta.bge = (int)position;
					} else {
						meta.bge = -1;
					}
				} else {
					meta.bge = -1;
				}

				int columnSize = (int)row["ColumnSize"];
				bool isKey = BoolParser.o(row["IsKey"].ToString());

				// Flags non-key string columns whose size is at least the length of the
				// replacement text, but only when the connection reports rowLimitReached.
				if(connection != null && connection.rowLimitReached && !isKey && meta.R.ToLower().Equals("string") && columnSize >= "N/A-Trial Version".Length) {
					meta.bgb = true;
				}

				if(connection != null) {
					meta.E = connection.FindCachedProcedure(meta.C);
				}

				meta.o = !OperationRegistry.initialized || tableSource.T.ToLower().StartsWith("sys_");
				meta.bgd = (int)row["NumericScale"];
				meta.u = meta.R.Equals("type");
				result[i] = meta;
			}

			return result;
		}

		/// <summary>
		/// Refreshes only bge after a refetch; all other metadata is kept from the first batch.
		/// </summary>
		private void UpdateColumnPositions(Hashtable positions) {
			ColumnMetadata[] metadata = this.columns;

			for(int i = 0; i < metadata.Length; i++) {
				ColumnMetadata meta = metadata[i];
				object position = positions[meta.k.ToLowerInvariant()];

				if(position != null) {
					meta.bge = (int)position;
				} else {
					meta.bge = -1;
				}
			}
		}

		public override object GetValue(int index) {
			ColumnMetadata meta = columns[index];
			string text = null;
			ColumnInfo2 record;
			object value;
			bool replaceInvalidDates;

			// Once rowsRead passes connection.rowLimit, flagged columns return the fixed text
			// instead of data.
			if(meta.bgb && rowsRead > connection.rowLimit) {
				return "N/A-Trial Version";
			}

			record = this.records[currentIndex];
			value = null;

			// A position beyond the record's value list leaves text null rather than throwing.
			if(meta.bge > -1) {
				ArrayList values = ((RecordColumn)record).CX();

				if(values.Count > meta.bge) {
					text = (string)values[meta.bge];
				}
			} else {
				if(!record.Ci()) {
					text = ((RecordColumn)record).t().hW(meta.d, true);
				}
			}

			// A formula result replaces the field text. A constant is used only if no formula
			// produced a value.
			if(meta.bgc != null && meta.l) {
				value = text = meta.bgc.q(record);
			}

			if(value == null && meta.E != null && meta.o) {
				value = text = meta.E.E;
			}

			// For "type" columns empty text yields typeof(string); other columns are converted by
			// type name and culture, optionally replacing invalid dates.
			if(meta.u) {
				if(string.IsNullOrEmpty(text)) {
					return typeof(string);
				}

				value = ValueConverter.w(text);
			} else {
				replaceInvalidDates = connection != null && connection.ReplaceInvalidDates();
				value = ValueConverter.v(text, meta.R, culture, replaceInvalidDates);
			}

			// A NumericScale of 255 skips rounding. Otherwise the scale is clamped to 0–15 for
			// double and 0–28 for decimal, the widest digits Math.Round accepts for each: with
			// scale 2, 3.14159 becomes 3.14, and a scale of -3 rounds to 0 digits.
			if(meta.bgd != 255) {
				if(value is double) {
					double number = (double)value;
					value = System.Math.Round(number, System.Math.Min(System.Math.Max(0, meta.bgd), 15));
				} else
					if(value is decimal) {
						decimal amount = (decimal)value;
						value = System.Math.Round(amount, System.Math.Min(System.Math.Max(0, meta.bgd), 28));
					}
			}

			return value;
		}

		/// <summary>
		/// Reflects only the batch currently loaded, not rows that later refetches may bring.
		/// </summary>
		public override bool HasRows() {
			bool result = this.records.Count > 0;
			return result;
		}

		/// <summary>
		/// Counts only the currently loaded batch; after a refetch it reports the new batch's size.
		/// </summary>
		public override int RecordCount() {
			int count = this.records.Count;
			return count;
		}
	}
	#endregion (SapConnector.SchemaTableReader : RecordBase class definition) =
}
