/*
 * Cursor over an in-memory list of cached rows. After Prepare binds the columns,
 * BuildColumnMappings decides how ReadRawValue finds each column's cell. It uses a position in the
 * row's value list when the first row carries an index table, and a column identifier otherwise.
 * SetSource swaps in a new row list, rebuilds the mappings and rewinds. SaveState and RestoreState
 * carry rows and mappings together, so PagedCursor can return to an earlier page.
 */
using System.Collections;

namespace QueryRewriting {
	internal class InMemoryCursor : CursorBase {

		private InMemoryCursor.ColumnMapping[] mappings = null;
		private ValueList<IStringList> rows = null;
		/// <summary>
		/// Compared by reference, so only that exact object reads back as null.
		/// </summary>
		private object excludedValue = null;
		private bool qualifyNames;
		private bool useOwnerName;
		private bool prefixWithTable;

		public InMemoryCursor(ConfigSource config, DbObject definition, ValueList<IStringList> rowList) : base(config, definition) {
			rows = rowList;
			qualifyNames = false;
			// Table prefixes are off by default. When they are turned on, the owner's base schema
			// name is preferred over the schema name.
			useOwnerName = true;
			prefixWithTable = false;
		}

		public override void Prepare(LookupTable<string, QueryRewriting.ColumnMapping> tables) {
			base.Prepare(tables);
			this.BuildColumnMappings();
		}

		internal override void SetSource(object cache) {
			rows = (ValueList<IStringList>)cache;
			mappings = null;
			this.BuildColumnMappings();
			// Clears position and the long-value cache so that the new rows are read fresh.
			base.RestoreState(null);
			this.SetPosition(-1);
		}

		public void SetExcludedValue(object value) {
			excludedValue = value;
		}

		public void SetPrefixWithTable(bool value) {
			prefixWithTable = value;
		}

		public void SetQualifyNames(bool value) {
			qualifyNames = value;
		}

		public void SetUseOwnerName(bool value) {
			useOwnerName = value;
		}

		public override int GetRowCount() {
			int result;
			if (rows == null) {
				result = 0;
			} else {
				result = rows.lK();
			}
			return result;
		}

		public override object SaveState() {
			InMemoryCursor.CursorState tableCache = new InMemoryCursor.CursorState();
			tableCache.savedMappings = mappings;
			tableCache.savedRows = rows;
			object result = tableCache;
			return result;
		}

		public override void RestoreState(object state) {
			InMemoryCursor.CursorState saved = (InMemoryCursor.CursorState)state;
			mappings = saved.savedMappings;
			rows = saved.savedRows;
			base.RestoreState(state);
		}

		public override bool MovePrevious() {
			bool result;
			if (rows == null) {
				result = false;
			} else {
				result = base.MovePrevious();
			}
			return result;
		}

		public override bool MoveNext() {
			bool result;
			if (rows == null) {
				result = false;
			} else {
				result = base.MoveNext();
			}
			return result;
		}

		public override void Close() {
			// When base.e is already set, a second Close does nothing.
			if (!base.e) {
				mappings = null;
				rows = null;
				base.Close();
			}
		}

		/// <summary>
		/// A non-negative sourceIndex reads from the row's value list, and a list shorter than the
		/// index gives null. Negative indexes (-1 and -2) fall back to a lookup by columnIdentifier
		/// unless the row reports cK(). A null row gives null.
		/// </summary>
		protected internal override object ReadRawValue(int index) {
			InMemoryCursor.ColumnMapping columnInfo = mappings[index];
			int idx = columnInfo.sourceIndex;
			string cval = null;
			IStringList record = rows.RX(this.position);
			object result;
			if (record == null) {
				result = null;
				return result;
			}
			if (idx > -1) {
				ArrayList value = ((CachedRowSource)record).cO();
				if (value.Count > idx) {
					cval = (string)value[idx];
				}
			} else if (!record.cK()) {
				cval = ((CachedRowSource)record).j().lf(columnInfo.columnIdentifier, true);
			}
			if (excludedValue != null && object.ReferenceEquals(excludedValue, cval)) {
				result = null;
				return result;
			}
			result = cval;
			return result;
		}

		private void BuildColumnMappings() {
			Hashtable indexes = null;
			// The index table is read from the first row only, and only when that row reports
			// cK(). It is then applied to every row.
			if (rows != null && rows.lK() > 0 && ((CachedRowSource)rows.RX(0)).cK()) {
				indexes = ((CachedRowSource)rows.RX(0)).cd();
			}
			if (columnDefs == null) {
				mappings = new InMemoryCursor.ColumnMapping[0];
				return;
			}
			mappings = new InMemoryCursor.ColumnMapping[columnDefs.j()];
			for (int i = 0; i < mappings.Length; i++) {
				InMemoryCursor.ColumnMapping columnInfo = new InMemoryCursor.ColumnMapping();
				ColumnMetadata2 tabColumn = columnDefs.N(i).GetMetadata();
				// Columns with an extension get -2 and an identifier built from their name.
				if (!StringUtil.uu(tabColumn.chx)) {
					columnInfo.sourceIndex = -2;
					columnInfo.columnIdentifier = sfj.iH(tabColumn.f);
				} else if (indexes != null && tabColumn.f != null) {
					string columnName = tabColumn.f;
					string ucColumnName = StringUtil.GQ(columnName);
					string qualifiedColumnName = null;
					string ucQualifiedColumnName = null;
					// Lookup order is the table-qualified name, its GQ form, the bare name, and
					// then its GQ form. A miss leaves -1. The qualified form, for example
					// "orders.id" before "id", is tried only when prefixWithTable is on and
					// qualifyNames is off.
					if (!qualifyNames && prefixWithTable) {
						string tableName = useOwnerName ? tabColumn.E().GetBaseSchemaName() : tabColumn.E().GetSchemaName();
						if (!StringUtil.uu(tableName)) {
							qualifiedColumnName = tableName + "." + columnName;
							ucQualifiedColumnName = StringUtil.GQ(qualifiedColumnName);
						}
					}
					object obj = null;
					if (qualifiedColumnName != null && indexes.ContainsKey(qualifiedColumnName)) {
						obj = indexes[qualifiedColumnName];
					} else if (ucQualifiedColumnName != null && indexes.ContainsKey(ucQualifiedColumnName)) {
						obj = indexes[ucQualifiedColumnName];
					} else if (indexes.ContainsKey(columnName)) {
						obj = indexes[columnName];
					} else if (indexes.ContainsKey(ucColumnName)) {
						obj = indexes[ucColumnName];
					}
					columnInfo.sourceIndex = ((obj == null) ? -1 : ((int)obj));
				} else {
					columnInfo.sourceIndex = -1;
					string columnNameFromSelect;
					// Without an index table, the identifier is built from the name, optionally
					// prefixed with the table. If sfj.iH returns null, f itself is rewritten with
					// StringUtil.uy and tried again, which changes the column's metadata.
					if (prefixWithTable) {
						string tableName = tabColumn.E().GetSchemaName();
						if (tableName == null && provider != null) {
							tableName = provider.M();
						}
						columnNameFromSelect = tableName + "." + tabColumn.f;
					} else {
						columnNameFromSelect = tabColumn.f;
					}
					if (columnNameFromSelect != null) {
						columnNameFromSelect = StringUtil.FY(columnNameFromSelect, true);
						if (tabColumn != null && (columnInfo.columnIdentifier = sfj.iH(columnNameFromSelect)) == null) {
							tabColumn.f = StringUtil.uy(tabColumn.f);
							columnInfo.columnIdentifier = sfj.iH(tabColumn.f);
						}
					}
				}
				mappings[i] = columnInfo;
			}
		}

		internal sealed class ColumnMapping {

			/// <summary>
			/// Defaults to -1, meaning no positional index, so the value is looked up by
			/// identifier.
			/// </summary>
			public int sourceIndex = -1;
			public slp columnIdentifier = null;

		}

		/// <summary>
		/// Snapshot returned by SaveState. It holds references to the current list and array, not
		/// copies of them.
		/// </summary>
		internal sealed class CursorState {

			public ValueList<IStringList> savedRows = null;
			public InMemoryCursor.ColumnMapping[] savedMappings = null;

		}

	}
}
