/*
 * Holds an ordered list of ConnectionSettings5 column descriptors and reads column metadata from
 * them by index or by column name. Each public accessor maps one metadata item onto a getter of
 * the descriptor: the catalog comes from GetHost, the schema from GetDatabase, the table from
 * GetUsername and the column from GetPassword. Lookups can match on table and column names or on
 * their aliases, and FilterColumns builds a new collection without hidden or unmatched pseudo
 * columns. The overrides supply the base list with restriction values, an ordering, visibility
 * tests and the error text for bad ordinals or names.
 */
using System;
using System.Data.Common;

namespace DataProvider {
	internal class ColumnInfoCollection : DescriptorList<ConnectionSettings5> {

		/// <summary>
		/// Sentinel index values, not real ordinals, which IsRowVisible treats as requests to
		/// filter hidden columns or pseudo columns.
		/// </summary>
		private const int VisibleColumnsFilter = 1001;
		private const int NonPseudoColumnsFilter = 1002;

		public ColumnInfoCollection(ConnectionSettings5[] columns) : base(columns) {
		}

		public ColumnInfoCollection() : base(new ConnectionSettings5[0]) {
		}

		public ConnectionSettings5 GetRow(int index) {
			return I(index);
		}

		public ConnectionSettings5 GetRowByName(string columnName) {
			return m(columnName);
		}

		public int GetPrecision(int index) {
			return I(index).GetId();
		}

		public string GetCatalogName(int index) {
			return I(index).GetHost();
		}

		public string GetSchemaName(int index) {
			return I(index).GetDatabase();
		}

		public string GetTableName(int index) {
			return I(index).GetUsername();
		}

		public string GetColumnName(int index) {
			return I(index).GetPassword();
		}

		public string GetColumnNameByName(string columnName) {
			return m(columnName).GetPassword();
		}

		public string GetDataTypeName(int index) {
			return I(index).GetUnitName();
		}

		public int GetDataTypeCode(int index) {
			return I(index).GetPort();
		}

		public int GetDataTypeCodeByName(string columnName) {
			return m(columnName).GetPort();
		}

		public bool IsNullable(int index) {
			return I(index).AllowNulls();
		}

		public bool IsIdentity(int index) {
			return I(index).IsPooled();
		}

		public bool IsKey(int index) {
			return I(index).TrackChanges();
		}

		public bool IsKeyByName(string columnName) {
			return m(columnName).TrackChanges();
		}

		public bool IsAutoIncrement(int index) {
			return I(index).ForceEncryption();
		}

		public bool IsAutoIncrementByName(string columnName) {
			return m(columnName).ForceEncryption();
		}

		public bool IsReadOnly(int index) {
			return I(index).AllowBatch();
		}

		public bool IsReadOnlyByName(string columnName) {
			return m(columnName).AllowBatch();
		}

		public bool ContainsRow(string columnName, string columnAlias) {
			return FindRow(columnName, columnAlias) != null;
		}

		/// <summary>
		/// Restriction names other than the four checked here fall back to the table name taken
		/// from GetUsername.
		/// </summary>
		protected internal override string GetRestrictionValue(ConnectionSettings5 row, string name) {
			if (StringUtil.tA("CatalogName", name)) {
				return row.GetHost();
			}
			if (StringUtil.tA("SchemaName", name)) {
				return row.GetDatabase();
			}
			if (StringUtil.tA("TableName", name)) {
				return row.GetUsername();
			}
			if (StringUtil.tA("ColumnName", name)) {
				return row.GetPassword();
			}

			return row.GetUsername();
		}


		/// <summary>
		/// Returns null both when no row matches (ordinal -1) and when reading the row throws a
		/// DetailedException.
		/// </summary>
		public ConnectionSettings5 FindRow(string columnName, string columnAlias) {
			int index = FindOrdinal(columnName, columnAlias);
			try {
				return index > -1 ? I(index) : null;
			} catch (DetailedException) {
				return null;
			}
		}

		 public int FindOrdinal(string columnName, string columnAlias) {
			return FindOrdinal(null, columnName, columnAlias);
		}
		 /// <summary>
		 /// The table name is passed as null, so only the alias can narrow the table and otherwise
		 /// every table matches.
		 /// </summary>
		 public int FindOrdinal(string tableAlias, string columnName, string columnAlias) {
			return FindOrdinalMatch(null, tableAlias, columnName, columnAlias);
		}

		// Find the index of the matching meta info, or -1
		 public int FindOrdinalMatch(string tableName, string tableAlias, string columnName, string columnAlias) {
			try {
				// An alias replaces the plain name in matching only if StringUtil.vO rejects it
				// and it differs from that name under StringSlicer.I.
				bool useTableAlias = !StringUtil.vO(tableAlias) && !StringSlicer.I(tableAlias, tableName);
				bool useColumnAlias = !StringUtil.vO(columnAlias) && !StringSlicer.I(columnAlias, columnName);

				for (int index = 0; index < U(); index++) {
					ConnectionSettings5 metaInfo = I(index);
					// A table alias is compared with GetDisplayName and a table name with
					// GetUsername, and a null table name lets every row through. Column aliases
					// are compared with GetUnitName and column names with GetPassword, and a null
					// column name matches nothing. The first matching index wins, and any
					// exception during the scan gives -1.
					if (useTableAlias ? StringSlicer.I(tableAlias, metaInfo.GetDisplayName()) : (tableName == null || StringSlicer.I(tableName, metaInfo.GetUsername()))) {
						if (useColumnAlias ? StringSlicer.I(columnAlias, metaInfo.GetUnitName()) : (columnName != null && StringSlicer.I(columnName, metaInfo.GetPassword()))) {
							return index;
						}
					}
				}
			} catch (Exception) {
			}
			return -1;
		}

		 public ConnectionSettings5[] ToArray() {
			return p.B();
		}
		/// <summary>
		/// Iterates the underlying list p directly. Rows with UseCache set are skipped unless
		/// includeInvisible is true. Pseudo columns are kept only when cols.Matches accepts their
		/// table and column, and any failure is rethrown as a DetailedException with the original
		/// as the inner exception.
		/// </summary>
		internal ColumnInfoCollection FilterColumns(string tableName, bool includeInvisible, PseudoColumnFilter cols) {
			ColumnInfoCollection retRow = new ColumnInfoCollection();
			try {
				for (int index = 0; index < p.aw(); index++) {
					ConnectionSettings5 colDef = p.Xy(index);
					if (!includeInvisible && colDef.UseCache()) {
						continue;
					}
					if (StringUtil.tX(colDef.ResolveName("IsPseudoColumn"), false)) {
						// A pseudo column with no table of its own is matched against the
						// tableName argument.
						string table = colDef.GetUsername() ?? tableName;
						if (!cols.Matches(table, colDef.GetPassword())) {
							continue;
						}
					}

					retRow.r(colDef);
				}
			} catch (Exception ex) {
				throw new DetailedException("ConnectionException", ExceptionFormatter.T(ex), ex);
			}
			return retRow;
		}

		public override string GetRowProperty(int index, string name) {
			return I(index).ResolveName(name);
		}

		public override string GetRowProperty(string columnName, string name) {
			return m(columnName).ResolveName(name);
		}

		public override string[] GetRowValues(int index, string name) {
			return I(index).GetNames();
		}

		public override string[] GetRowValuesByName(string columnName) {
			return m(columnName).GetNames();
		}

		/// <summary>
		/// Null rows sort before non-null rows. Rows are then compared by catalog, schema, table
		/// and column in that order, and the first nonzero comparison from base.m decides; for
		/// example, rows that share catalog and schema are ordered by their table names.
		/// </summary>
		public override int CompareRows(ConnectionSettings5 a, ConnectionSettings5 x) {
			if (a == null) {
				return x == null ? 0 : -1;
			}
			if (x == null) {
				return 1;
			}

			int uc = base.m(a.GetHost(), x.GetHost());
			if (uc != 0) {
				return uc;
			}

			uc = base.m(a.GetDatabase(), x.GetDatabase());
			if (uc != 0) {
				return uc;
			}

			uc = base.m(a.GetUsername(), x.GetUsername());
			if (uc != 0) {
				return uc;
			}

			return base.m(a.GetPassword(), x.GetPassword());
		}
		protected internal override string GetRowColumnName(ConnectionSettings5 metaInfo) {
			return metaInfo.GetPassword();
		}

		 /// <summary>
		 /// When the list has rows, the message names the table of row 0, so it assumes every row
		 /// belongs to one table.
		 /// </summary>
		 protected internal override void ThrowInvalidOrdinal(int columnNumber) {
			if (U() > 0) {
				throw new DetailedException("SqlException", ErrorFactory5.q("Invalid column index [{0}] for table '{1}'.", new object[] { columnNumber, GetTableName(0) }));
			}
			throw new DetailedException("SqlException", ErrorFactory5.q("Invalid column index [{0}]", new object[] { columnNumber }));
		}

		 protected internal override void ThrowInvalidColumnName(string columnName) {
			if (U() > 0) {
				throw new DetailedException("SqlException", ErrorFactory5.q("Invalid column name '{0}' for table '{1}'.", new object[] { columnName, GetTableName(0) }));
			}
			throw new DetailedException("SqlException", ErrorFactory5.q("Invalid column name '{0}'.", new object[] { columnName }));
		}

		/// <summary>
		/// Index 1001 hides rows with UseCache set, and index 1002 hides pseudo columns, treating a
		/// flag that fails to parse as hidden. Every other index is passed to the base rule.
		/// </summary>
		protected internal override bool IsRowVisible(ConnectionSettings5 metaInfo, int index, string tableName, string join) {
			if (index == VisibleColumnsFilter) {
				return !metaInfo.UseCache();
			}
			if (index == NonPseudoColumnsFilter) {
				try {
					return !StringUtil.tX(metaInfo.ResolveName("IsPseudoColumn"), false);
				} catch (Exception) {
					return false;
				}
			}

			return base.IsRowVisible(metaInfo, index, tableName, join);
		}
	}
}
