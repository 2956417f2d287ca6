/*
 * Keeps an in-memory copy of whole tables and answers SELECT, INSERT, UPDATE and DELETE against
 * it. Each table is stored as a dictionary from a primary-key string to a row item. LoadTable
 * fills a table by asking AOu.a for all rows, and files each row under the string BuildRowKey
 * makes. GetColumns reads column metadata from the cache once a table is loaded, and from the
 * provider before that. The write handlers find a row by rebuilding its key, then add, replace or
 * remove that one dictionary entry. The tables dictionary is the only shared state, and n drops a
 * table so the next load fetches it again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MelmeTro;

namespace dwo240f {
	
	/// <summary>
	/// Per-instance cache: all state lives in the fields below, keyed per table, so separate
	/// instances never see each other's rows.
	/// </summary>
	internal sealed class AOM {
		#region Instance Variables (3) 

		private fk provider;

		private hk converter;

		/// <summary>
		/// Keyed by GetTableKey (catalog, schema and name, lowercased). An entry exists only after
		/// LoadTable found at least one result column.
		/// </summary>
		private Dictionary<string, TableCache> tables;
		#endregion Instance Variables 

		#region Constructors (1) 

		/// <summary>
		/// The converter is taken from the source once and shared by every key-building call.
		/// F(true) is set on it before any use.
		/// </summary>
		public AOM(fk source) {
			provider = source;
			tables = new Dictionary<string, TableCache>();
			converter = source.WB().F();
			converter.F(true);
		}

		#endregion Constructors 

		#region Public Methods (5) 

		/// <summary>
		/// If the query has no WHERE and selects exactly the key columns, the table is reloaded
		/// (reload = true) and every cached row is returned. Otherwise, if the WHERE clause yields
		/// key filters, the table is loaded only if it is missing and rows are looked up by key.
		/// Any other query returns null. GetColumns runs before loading, so on a cold cache it
		/// reads the provider's metadata.
		/// </summary>
		public Bs U(gZh query, DJu parameters) {
			DsJ table = query.uM(); List<RSBItem> keyFilters; XM columns = GetColumns(table, false); Bs result; bool notKeyScan = !SelectsOnlyKeys(query, columns); if (!notKeyScan) {
				LoadTable(table, true); result = SelectAll(query, columns);
			} else if (TryGetKeyFilters(query, columns, parameters, out keyFilters)) {
				LoadTable(table, false); result = SelectByKeys(query, columns, keyFilters);
			} else result = null; return result;
		}

		/// <summary>
		/// Handles INSERT. The key item comes from the single identity AOu.j reports, or else from
		/// the statement's column values via AOu.U. The row is then obtained through AOu.a using
		/// that key, so the cached copy holds what the provider returns rather than the raw
		/// statement values. If no single row comes back, values stays empty, and the key check
		/// below throws whenever the table has any key column.
		/// </summary>
		public Bs e(ghN statement, DJu parameters) {
			DsJ table = statement.uM();
			LoadTable(table, false);
			XM columns = GetColumns(table, false);
			RSBItem keyItem = null;
			if (keyItem == null) {
				List<RSBItem> identities;
				AOu.j(statement.uM(), provider, out identities);
				if (identities.Count == 1) {
					keyItem = identities[0];
				}
			}
			if (keyItem == null) {
				RSBItem candidate = gqf.Q();
				gYk format = gYk.M.c();
				format.a("{0}");
				if (AOu.U(statement.uu(), parameters, format, columns, true, candidate)) {
					keyItem = candidate;
				}
			}
			DJu values = new DJu();
			if (keyItem != null) {
				List<RSBItem> rows = AOu.a(provider, statement.uM(), columns, keyItem, out DDW[] resultColumns);
				if (rows.Count == 1 && rows[0] != null) {
					values = AOu.j(rows[0]);
				}
			}
			// The indexer needs LoadTable above to have cached the table and throws otherwise.
			TableCache cache = tables[GetTableKey(table)];
			RSBItem keys = GetKeyItem(table, values);
			// Every key column must appear in the fetched values. For example, with keys (id,
			// region), a row that carries only id gives 1 ≠ 2 and the insert is refused.
			if (keys.GetAttrCount("ColumnName") != GetColumns(table, true).c()) {
				throw hN.w("MSCACHE", "All primary keys are required to execute {0} operation.", "INSERT");
			}
			string rowKey = BuildRowKey(columns, keys, converter);
			if (FindRow(cache.Rows, rowKey) != null) {
				// The key's '\0' separators are shown as '|' in the message, so the key "7\0eu\0"
				// reads as "7|eu|".
				throw hN.w("MSCACHE", "Duplicate key '{0}' in '{1}' table cache was found.", rowKey == null ? "" : rowKey.Replace('\0', '|'), table.e());
			}
			int count = AddRow(cache.Rows, columns, values, converter);
			Bs result = new gAT(provider, null).a(count).Q();
			return result;
		}

		/// <summary>
		/// Handles UPDATE. whereKeys, taken from the WHERE clause, must name every primary key and
		/// identify the old cache entry. The row under its possibly changed key is obtained through
		/// AOu.a, using the single identity when its key count matches, or else the WHERE keys.
		/// UpdateRow then moves the entry from the old key to the new one.
		/// </summary>
		public Bs c(Dsq statement, DJu parameters) {
			DsJ table = statement.uM();
			LoadTable(table, false);
			RSBItem updatedKeys = null;
			XM columns = GetColumns(table, false);
			RSBItem whereKeys = gqf.Q();
			gYk format = gYk.M.c();
			format.a("{0}");
			AOu.Q(columns, statement.uB(), parameters, format, whereKeys);
			if (whereKeys.GetAttrCount("ColumnName") != GetColumns(table, true).c()) {
				throw hN.w("MSCACHE", "All primary keys are required to execute {0} operation.", "UPDATE");
			}
			if (updatedKeys == null) {
				List<RSBItem> identities;
				if (AOu.j(statement.uM(), provider, out identities) && identities.Count == 1 && identities[0].GetAttrCount("ColumnName") == whereKeys.GetAttrCount("ColumnName")) {
					updatedKeys = identities[0];
				}
			}
			if (updatedKeys == null) {
				RSBItem candidate = gqf.Q();
				AOu.Q(columns, statement.uB(), parameters, format, candidate);
				if (candidate.GetAttrCount("ColumnName") == whereKeys.GetAttrCount("ColumnName")) {
					updatedKeys = candidate;
				}
			}
			DJu values = new DJu();
			if (updatedKeys != null) {
				List<RSBItem> rows = AOu.a(provider, statement.uM(), columns, updatedKeys, out DDW[] resultColumns);
				if (rows.Count == 1 && rows[0] != null) {
					values = AOu.j(rows[0]);
				}
			}
			TableCache cache = tables[GetTableKey(table)];
			RSBItem keys = GetKeyItem(table, values);
			// The fetched row must carry as many key columns as the WHERE clause did, or the new
			// row key could not be built consistently.
			if (keys.GetAttrCount("ColumnName") != whereKeys.GetAttrCount("ColumnName")) {
				throw hN.w("MSCACHE", "All primary keys are required to execute {0} operation.", "UPDATE");
			}
			string rowKey = BuildRowKey(columns, whereKeys, converter);
			if (FindRow(cache.Rows, rowKey) == null) {
				throw hN.w("MSCACHE", "Can't find the row cache with primary keys '{0}' in '{1}' table cache.", rowKey == null ? "" : rowKey.Replace('\0', '|'), table.e());
			}
			int count = UpdateRow(cache.Rows, columns, values, whereKeys, converter);
			Bs result = new gAT(provider, null).a(count).Q();
			return result;
		}

		/// <summary>
		/// Handles DELETE. Unlike insert and update, this works with the key columns only
		/// (keyColumns). The key comes from a single matching identity, or else from the WHERE
		/// clause, and must cover every key column. The cache entry is then removed directly,
		/// without fetching the row.
		/// </summary>
		public Bs K(ghW statement, DJu parameters) {
			DsJ table = statement.uM();
			LoadTable(table, false);
			RSBItem keyItem = null;
			XM keyColumns = GetColumns(table, true);
			if (keyItem == null) {
				List<RSBItem> identities;
				if (AOu.j(statement.uM(), provider, out identities) && identities.Count == 1 && identities[0].GetAttrCount("ColumnName") == keyColumns.c()) {
					keyItem = identities[0];
				}
			}
			if (keyItem == null) {
				RSBItem candidate = gqf.Q();
				gYk format = gYk.M.c();
				format.a("{0}");
				AOu.Q(keyColumns, statement.uB(), parameters, format, candidate);
				if (candidate.GetAttrCount("ColumnName") == keyColumns.c()) {
					keyItem = candidate;
				}
			}
			DJu keyValues = AOu.j(keyItem);
			RSBItem keys = GetKeyItem(table, keyValues);
			if (keys.GetAttrCount("ColumnName") != keyColumns.c()) {
				throw hN.w("MSCACHE", "All primary keys are required to execute {0} operation.", "DELETE");
			}
			TableCache cache = tables[GetTableKey(table)];
			string rowKey = BuildRowKey(keyColumns, keys, converter);
			if (FindRow(cache.Rows, rowKey) == null) {
				throw hN.w("MSCACHE", "Can't find the row cache with primary keys '{0}' in '{1}' table cache.", rowKey == null ? "" : rowKey.Replace('\0', '|'), table.e());
			}
			int count = DeleteRow(cache.Rows, keyColumns, keyValues, converter);
			Bs result = new gAT(provider, null).a(count).Q();
			return result;
		}

		/// <summary>
		/// Drops a table's cache entry so the next LoadTable fetches it again. A null or uncached
		/// table is a no-op.
		/// </summary>
		public void n(DsJ table) {
			if (table != null && IsCached(table)) {
				string tableKey = GetTableKey(table);
				tables.Remove(tableKey);
			}
		}
		#endregion Public Methods 

		#region Private Methods (17) 

		private bool IsCached(DsJ table) {
			return tables.ContainsKey(GetTableKey(table));
		}

		/// <summary>
		/// Runs when reload is set or the table is not cached, and only for a named table. n(table)
		/// runs first, so GetColumns below reads fresh metadata from the provider rather than the
		/// old cached list. If the provider returns no result columns, nothing is cached.
		/// </summary>
		private void LoadTable(DsJ table, bool reload) {
			if ((reload || !IsCached(table)) && table != null && !string.IsNullOrEmpty(table.e())) {
				n(table);
				Dictionary<string, RSBItem> rows = new Dictionary<string, RSBItem>();
				XM cachedColumns = new XM();
				XM columns = GetColumns(table, false);
				// No key item is passed here, unlike in the write handlers, and all returned items
				// are loaded.
				List<RSBItem> items = AOu.a(provider, table, columns, null, out DDW[] resultColumns);
				if (resultColumns != null && resultColumns.Length > 0) {
					for (int i = 0; i < resultColumns.Length; i++) {
						DDW column = resultColumns[i];
						// A result column whose sq flag is false, but which the metadata marks
						// through o and XS, is rebuilt by DDW.D with one flag forced to true. The
						// rebuilt column goes into cachedColumns, which every later key lookup
						// reads.
						if (!column.sq() && columns.o(column.U()) && columns.XS(column.U())) {
							column = DDW.D(column, column.m(), column.G(), column.R(), column.w(), column.Bq(), column.U(), column.BE(), column.b(), column.c(), column.j(), column.p(), column.t(), column.ss(), column.sI(), column.sG(), column.sk(), column.sO(), true, column.sA(), column.sR(), column.sw());
						}
						cachedColumns.n(column);
					}
					for (int i = 0; i < items.Count; i++) {
						if (items[i] != null) {
							int count = items[i].GetAttrCount("ColumnName");
							DJu values = new DJu();
							for (int j = 0; j < count; j++) {
								string name = items[i].GetAttr("ColumnName", j);
								object value = items[i].GetAttr("ColumnValue", j);
								values.Add(new DJM(name, value));
							}
							// Items with no attributes are skipped. Two fetched rows that produce
							// the same key string make Dictionary.Add inside AddRow throw.
							if (values.get_Count() > 0) {
								AddRow(rows, cachedColumns, values, converter);
							}
						}
					}
					tables.Add(GetTableKey(table), new TableCache(cachedColumns, rows));
				}
			}
		}

		/// <summary>
		/// Returns the cached rows in dictionary enumeration order, copied into a new list.
		/// </summary>
		private Bs SelectAll(gZh query, XM columns) {
			TableCache cache = tables[GetTableKey(query.uM())];
			List<RSBItem> rows = new List<RSBItem>();
			foreach (RSBItem row in cache.Rows.Values) {
				rows.Add(row);
			}
			Bs result = CreateResult(query, columns, rows);
			return result;
		}

		/// <summary>
		/// The query is first rewritten by gPX with option (gYu)19 set to true. Each filter must
		/// name every key column. The rowKeys list stops a key repeated in the filters from
		/// returning the same row twice, and keys absent from the cache add nothing. For example,
		/// with the filters 3, 3 and 9, where 9 is not cached, one row is returned.
		/// </summary>
		private Bs SelectByKeys(gZh query, XM columns, List<RSBItem> keyFilters) {
			gPX rewriter = new gPX();
			gYM options = new gYM();
			options.o((gYu)19, (object)true);
			query = (gZh)rewriter.i(new gYL(options), query, null);
			DsJ table = query.uM();
			TableCache cache = tables[GetTableKey(table)];
			List<RSBItem> rows = new List<RSBItem>();
			List<string> rowKeys = new List<string>();
			foreach (RSBItem keyFilter in keyFilters) {
				if (keyFilter.GetAttrCount("ColumnName") != GetColumns(table, true).c()) {
					throw hN.w("MSCACHE", "All primary keys are required to execute {0} operation.", "SELECT");
				}
				string rowKey = BuildRowKey(columns, keyFilter, converter);
				if (!rowKeys.Contains(rowKey)) {
					rowKeys.Add(rowKey);
					RSBItem row = FindRow(cache.Rows, rowKey);
					if (row != null) {
						rows.Add(row);
					}
				}
			}
			Bs result = CreateResult(query, columns, rows);
			return result;
		}

		/// <summary>
		/// The reader gets a one-entry map from the lowercased table name (uY) to the column list,
		/// together with the rows to return.
		/// </summary>
		private Bs CreateResult(gZh query, XM columns, List<RSBItem> rows) {
			DPL<string, XM> tableColumns = new DPL<string, XM>();
			tableColumns.e(query.uY().ToLowerInvariant(), columns);
			gAI reader = new gAI(provider, query, (gEA<RSBItem>)rows);
			reader.EL(tableColumns);
			Bs result = reader;
			return result;
		}

		/// <summary>
		/// Keeps only the values whose lowercased name is a key column. Each one is appended at the
		/// same index under ColumnName and ColumnValue, so the two lists stay parallel. The result
		/// is an empty item when table or values is null or empty.
		/// </summary>
		private RSBItem GetKeyItem(DsJ table, DJu values) {
			RSBItem keys = gqf.Q();
			if (table != null && values != null && values.get_Count() > 0) {
				XM keyColumns = GetColumns(table, true);
				gXu<DJM> enumerator = values.Q();
				try {
					while (enumerator.MoveNext()) {
						DJM value = enumerator.get_Current();
						string name = value.o().ToLowerInvariant();
						if (keyColumns.o(name)) {
							int index = keys.GetAttrCount("ColumnName");
							keys.SetAttr("ColumnName", name, index);
							keys.SetAttr("ColumnValue", value.S(), index);
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			RSBItem result = keys;
			return result;
		}

		/// <summary>
		/// Returns null for a null dictionary, a null key or a missing key, never throwing on
		/// lookup.
		/// </summary>
		private static RSBItem FindRow(Dictionary<string, RSBItem> rows, string rowKey) {
			if (rows != null && rowKey != null && rows.ContainsKey(rowKey)) {
				return rows[rowKey];
			}
			return null;
		}

		/// <summary>
		/// Builds one cached row from values and files it under its key string, returning 1, or 0
		/// when the inputs are null or empty. A value's name is matched directly against the
		/// columns first. Failing that, each column's name is compared through LA.NL, using the
		/// internal column name when flag (DDP)174 is on and that name is non-empty. Values
		/// matching no column are dropped. A null value is left out of the row but still recorded
		/// as a key entry, which BuildRowKey then skips.
		/// </summary>
		private static int AddRow(Dictionary<string, RSBItem> rows, XM columns, DJu values, hk converter) {
			int count = 0;
			if (rows != null && columns != null && values != null && values.get_Count() > 0) {
				RSBItem row = gqf.Q();
				RSBItem keys = gqf.Q();
				gXu<DJM> enumerator = values.Q();
				try {
					while (enumerator.MoveNext()) {
						DJM value = enumerator.get_Current();
						string name = ((value.o() == null) ? "" : value.o().ToLowerInvariant());
						string attrName = LA.Gp(value.o());
						string attrValue = value.S();
						bool isKey = false;
						bool found;
						if ((found = columns.o(name))) {
							isKey = columns.XS(name);
						} else {
							JAf<DDW> columnEnumerator = columns.x().H();
							try {
								while (columnEnumerator.MoveNext()) {
									DDW column = columnEnumerator.get_Current();
									string columnName = ((!VLO.dsz.K((DDP)174) || LA.Gh(column.ML("internalcolumnname"))) ? column.U() : column.ML("internalcolumnname"));
									if (LA.NL(columnName, name)) {
										found = true;
										isKey = column.sq();
										break;
									}
								}
							} finally {
								if (columnEnumerator != null) {
									((IDisposable)columnEnumerator).Dispose();
								}
							}
						}
						if (found) {
							if (attrValue != null) {
								row.SetAttr(attrName, attrValue);
							}
							if (isKey) {
								int index = keys.GetAttrCount("ColumnName");
								keys.SetAttr("ColumnName", name, index);
								keys.SetAttr("ColumnValue", attrValue, index);
							}
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				// A row with no key columns gets a null key, which Dictionary.Add rejects. A key
				// already present also makes Add throw.
				rows.Add(BuildRowKey(columns, keys, converter), row);
				count++;
			}
			return count;
		}

		/// <summary>
		/// Replaces the whole row, so columns missing from values are not carried over. Unlike
		/// AddRow, names are matched only directly, with no internal-name fallback, and the
		/// attribute name comes from LA.NM. The old entry is removed and the new one added under
		/// the key built from the new key values. It returns 1 only when the old key was present.
		/// </summary>
		private static int UpdateRow(Dictionary<string, RSBItem> rows, XM columns, DJu values, RSBItem oldKeys, hk converter) {
			int count = 0;
			if (rows != null && columns != null && values != null && values.get_Count() > 0) {
				RSBItem row = gqf.Q();
				RSBItem newKeys = gqf.Q();
				gXu<DJM> enumerator = values.Q();
				try {
					while (enumerator.MoveNext()) {
						DJM value = enumerator.get_Current();
						string name = ((value.o() == null) ? "" : value.o().ToLowerInvariant());
						string attrName = LA.NM(value.o(), true);
						string attrValue = value.S();
						if (columns.o(name)) {
							if (attrValue != null) {
								row.SetAttr(attrName, attrValue);
							}
							if (columns.XS(name)) {
								int index = newKeys.GetAttrCount("ColumnName");
								newKeys.SetAttr("ColumnName", name, index);
								newKeys.SetAttr("ColumnValue", attrValue, index);
							}
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				string oldRowKey = BuildRowKey(columns, oldKeys, converter);
				string newRowKey = BuildRowKey(columns, newKeys, converter);
				if (oldRowKey != null && rows.ContainsKey(oldRowKey)) {
					rows.Remove(oldRowKey);
					rows.Add(newRowKey, row);
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Copies every key value as given, without lowercasing names, into a key item. It removes
		/// the matching entry and returns 1, or 0 when the entry is absent.
		/// </summary>
		private static int DeleteRow(Dictionary<string, RSBItem> rows, XM columns, DJu keyValues, hk converter) {
			int count = 0;
			if (rows != null && columns != null) {
				RSBItem keys = gqf.Q();
				gXu<DJM> enumerator = keyValues.Q();
				try {
					while (enumerator.MoveNext()) {
						DJM value = enumerator.get_Current();
						int index = keys.GetAttrCount("ColumnName");
						keys.SetAttr("ColumnName", value.o(), index);
						keys.SetAttr("ColumnValue", value.S(), index);
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				string rowKey = BuildRowKey(columns, keys, converter);
				if (rows.ContainsKey(rowKey)) {
					rows.Remove(rowKey);
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// A cached table returns its stored column list itself, not a copy, so callers share it.
		/// Otherwise the list comes from the provider, including the API-call column only when the
		/// ShowAPICallColumn setting is on. With keysOnly, only columns whose sq flag is set are
		/// kept. If neither source applies, an empty list is returned.
		/// </summary>
		private XM GetColumns(DsJ table, bool keysOnly) {
			XM columns = new XM();
			if (IsCached(table)) {
				TableCache cache = tables[GetTableKey(table)];
				if (cache != null) {
					if (!keysOnly) {
						return cache.Columns;
					}
					JAf<DDW> enumerator = cache.Columns.x().H();
					try {
						while (enumerator.MoveNext()) {
							DDW column = enumerator.get_Current();
							if (column.sq()) {
								columns.n(column);
							}
						}
					} finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			} else if (provider != null) {
				YB options = new YB();
				options.R = true;
				options.t = false;
				options.C = true;
				options.D = provider.Jg("ShowAPICallColumn", false);
				XM tableColumns = new XM(provider.U(table.S(), table.l(), table.e(), options)).w(table.e(), false, provider.WH());
				if (tableColumns != null) {
					if (!keysOnly) {
						return tableColumns;
					}
					JAf<DDW> enumerator = tableColumns.x().H();
					try {
						while (enumerator.MoveNext()) {
							DDW column = enumerator.get_Current();
							if (column.sq()) {
								columns.n(column);
							}
						}
					} finally {
						if (enumerator != null) {
							((IDisposable)enumerator).Dispose();
						}
					}
				}
			}
			return columns;
		}

		/// <summary>
		/// True only when there is no WHERE clause, every select item is a ghM naming a key column,
		/// and the item count equals the number of key columns. With keys (a, b), SELECT a, b
		/// passes, while SELECT a fails because 1 ≠ 2.
		/// </summary>
		private static bool SelectsOnlyKeys(gYX query, XM columns) {
			if (columns != null && columns.c() != 0 && query != null && query.uB() == null) {
				gXu<gXg> enumerator = query.uu().Q();
				try {
					while (enumerator.MoveNext()) {
						gXg item = enumerator.get_Current();
						if (!(item is ghM) || !columns.o(item.R()) || !columns.XS(item.R())) {
							return false;
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				int keyCount = 0;
				JAf<DDW> columnEnumerator = columns.x().H();
				try {
					while (columnEnumerator.MoveNext()) {
						DDW column = columnEnumerator.get_Current();
						if (column.sq()) {
							keyCount++;
						}
					}
				} finally {
					if (columnEnumerator != null) {
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				if (keyCount != query.uu().get_Count()) {
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every select item must be a ghM naming a known column, which need not be a key. The one
		/// exception is a gXZ item whose uY().uP().e("") matches the literal marker, which is
		/// skipped. AOu.S then reads the WHERE clause against the key columns and fills keyFilters,
		/// and its result is returned.
		/// </summary>
		private static bool TryGetKeyFilters(gYX query, XM columns, DJu parameters, out List<RSBItem> keyFilters) {
			keyFilters = new List<RSBItem>();
			if (columns != null && columns.c() != 0 && query != null) {
				gXu<gXg> enumerator = query.uu().Q();
				try {
					while (enumerator.MoveNext()) {
						gXg item = enumerator.get_Current();
						if (!(item is ghM) || !columns.o(item.R())) {
							if (item is gXZ && LA.NE("#S_C_H#", item.uY().uP().e(""))) {
								continue;
							}
							return false;
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				XM keyColumns = new XM();
				JAf<DDW> columnEnumerator = columns.x().H();
				try {
					while (columnEnumerator.MoveNext()) {
						DDW column = columnEnumerator.get_Current();
						if (column.sq()) {
							keyColumns.n(column);
						}
					}
				} finally {
					if (columnEnumerator != null) {
						((IDisposable)columnEnumerator).Dispose();
					}
				}
				gYk format = gYk.M.c();
				format.a("{0}");
				return AOu.S(keyColumns, query.uB(), parameters, format, keyFilters);
			}
			return false;
		}

		/// <summary>
		/// Walks the columns in their own order and appends each key column's formatted value
		/// followed by '\0'. It stops once every key entry has matched. Because the column order
		/// decides the sequence, key entries given in any order yield the same string. For columns
		/// (id key, region key, name) with keys region=EU and id=7, the result is "7\0eu\0". It
		/// returns null when there are no keys or fewer columns than keys.
		/// </summary>
		private static string BuildRowKey(XM columns, RSBItem keys, hk converter) {
			int keyCount = 0;
			if (keys != null) {
				keyCount = keys.GetAttrCount("ColumnName");
			}
			int columnCount = 0;
			if (columns != null) {
				columnCount = columns.c();
			}
			if (keyCount != 0 && columnCount >= keyCount) {
				int matched = 0;
				StringBuilder builder = new StringBuilder();
				JAf<DDW> enumerator = columns.x().H();
				try {
					while (enumerator.MoveNext()) {
						DDW column = enumerator.get_Current();
						if (!column.sq()) {
							continue;
						}
						string columnName = GetColumnName(column);
						for (int i = 0; i < keyCount; i++) {
							string name = keys.GetAttr("ColumnName", i);
							string value = keys.GetAttr("ColumnValue", i);
							if (name == null || value == null) {
								continue;
							}
							if (LA.NL(name, columnName)) {
								builder.Append(FormatKeyValue(column, value, converter));
								matched++;
								break;
							}
						}
						if (matched == keyCount) {
							break;
						}
					}
				} finally {
					if (enumerator != null) {
						((IDisposable)enumerator).Dispose();
					}
				}
				// Lowercasing makes key matching ignore case in values as well as names.
				return builder.ToString().ToLowerInvariant();
			}
			return null;
		}

		/// <summary>
		/// For data types 5, 17 and 6, the text goes through the converter (DZ, then Aq), so
		/// differently written values of those types can produce the same key text. Every other
		/// type is used unchanged. The trailing '\0' separates the values.
		/// </summary>
		private static string FormatKeyValue(DDW column, string value, hk converter) {
			if (value == null) {
				return "\0";
			}
			int dataType = column.b();
			int type = dataType;
			object converted5;
			object converted17;
			object converted6;
			switch (type) {
			case 5:
				converted5 = converter.DZ(value, 5, 0);
				value = converter.Aq(converted5);
				break;
			case 17:
				converted17 = converter.DZ(value, 17, 0);
				value = converter.Aq(converted17);
				break;
			case 6:
				converted6 = converter.DZ(value, 6, 0);
				value = converter.Aq(converted6);
				break;
			}
			return value + "\0";
		}

		/// <summary>
		/// Example: catalog null, schema "dbo" and name "Orders" give "\0dbo\0orders\0". A table
		/// with no name gets null.
		/// </summary>
		private static string GetTableKey(DsJ table) {
			if (table != null && !string.IsNullOrEmpty(table.e())) {
				string catalog = table.S();
				string schema = table.l();
				string name = table.e();
				StringBuilder builder = new StringBuilder();
				if (catalog != null) {
					builder.Append(catalog);
				}
				builder.Append('\0');
				if (schema != null) {
					builder.Append(schema);
				}
				builder.Append('\0');
				if (name != null) {
					builder.Append(name);
				}
				builder.Append('\0');
				return builder.ToString().ToLowerInvariant();
			}
			return null;
		}

		/// <summary>
		/// Prefers the internal column name when flag (DDP)174 is on and that name is non-empty.
		/// This matches how AddRow resolves names it does not find directly.
		/// </summary>
		private static string GetColumnName(DDW column) {
			string name = column.U();
			if (VLO.dsz.K((DDP)174)) {
				string internalName = column.ML("internalcolumnname");
				if (!string.IsNullOrEmpty(internalName)) {
					name = internalName;
				}
			}
			return name;
		}
		#endregion Private Methods 
		#region Helper Classes

		/// <summary>
		/// One cached table: the column list used to build keys, and the rows keyed by BuildRowKey
		/// strings.
		/// </summary>
		private sealed class TableCache {
			public XM Columns;

			public Dictionary<string, RSBItem> Rows;

			public TableCache(XM columns, Dictionary<string, RSBItem> rows) {
				Columns = columns;
				Rows = rows;
			}
		}
		#endregion Helper Classes 
	}
}
