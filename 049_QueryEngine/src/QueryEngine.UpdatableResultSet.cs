using System;
using System.Data;

namespace QueryEngine {
	/// <summary>
	///		Cache implementation which is backed by another cache. It contains only one row though,
	///		which is the current row. It can be used for row buffering.
	///		Also this cache is always detached, i.e. it contains always only copies of the data from
	///		a connected result set.
	/// </summary>
	internal class UpdatableResultSet {
		public UpdatableResultSet(DataConnection connection, DbConnection2 resultSet) {
			this.connection = connection;
			this.resultSet = resultSet;
			this.cursor = -1;
			rowInserted = false;
		}

		public void Reset() {
			this.cursor = -1;
			cache = null;
			updateRow = null;
			rowInserted = false;
			// Dropping the result set means SetUpdateValue and ApplyUpdate need a new instance
			// after Reset.
			resultSet = null;
		}

		/// <summary>
		/// Sets the cursor to the next row, this row does not have to exist in this cache.
		/// </summary>
		public void MoveNextRow() {
			this.cursor++;
			// Moving on clears the inserted flag, but a pending update row is kept until
			// ClearCurrentRow.
			rowInserted = false;
		}

		/// <summary>
		/// Sets the cursor to the given row, this row does not have to exist in this cache.
		/// </summary>
		/// <param name="row"></param>
		public void SetCursor(int row) {
			this.cursor = row;
		}

		/// <summary>
		/// Returns the current row
		/// </summary>
		/// <returns></returns>
		public int GetCursor() {
			int row = this.cursor;
			return row;
		}

		/// <summary>
		/// Returns if the current row is cached
		/// </summary>
		/// <returns></returns>
		public bool HasCachedRow() {
			bool cached = cache != null && cache.ContainsRow(this.cursor);
			return cached;
		}

		/// <summary>
		/// Discards the current update row.
		/// </summary>
		public void ClearCurrentRow() {
			updateRow = null;
		}

		/// <summary>
		/// Stores an value in the current update row at position columnIndex.
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="value"></param>
		public void SetUpdateValue(int columnIndex, object value) {
			if (updateRow == null) {
				// If column metadata cannot be read, the update row gets zero columns and every
				// later SetValue is ignored.
				ColumnMetadata[] columns = null;
				try {
					columns = resultSet.GetColumns();
				} catch (Exception) {
				}

				int count = columns == null ? 0 : columns.Length;
				updateRow = new CachedRow(null, new object[count]);
			}

			updateRow.SetValue(columnIndex, value);
		}

		/// <summary>
		/// Writes the values of the current update row to the table of the given field
		/// and reloads the updated row into the cache.
		/// </summary>
		/// <param name="field"></param>
		public void ApplyUpdate(QueryField field) {
			CachedRow newValues = this.GetUpdateRow();
			if (newValues != null && field != null) {
				// The column name of the field is used as the table name in both statements.
				ColumnMetadata[] primaryKeys = connection.GetPrimaryKeys(field.GetSchemaName(), field.GetTableName(), field.GetColumnName());
				// The SET list and the parameter list must walk the columns in the same order,
				// because the placeholders are bound by position.
				string sql = BuildUpdateStatement(field.GetColumnName(), resultSet.GetColumns(), this.GetUpdateRow());
				StatementBase statement = new CommandFactory().CreateStatement(connection, 1, sql);
				DataValueCollection parameters = BuildUpdateParameters(newValues, primaryKeys, resultSet.GetColumns());
				DbConnection2 result = null;
				try {
					result = statement.Execute(parameters);
					// The update row is cleared and the row re-read only when the statement returns a
					// row count above zero; otherwise pending values stay for a retry.
					if (result != null && result.GetRowCount() > 0) {
						ExecuteUpdate(field, newValues);
						ClearCurrentRow();
					}
				} finally {
					// Close failures are swallowed so cleanup never hides the outcome of the update.
					try {
						if (result != null) {
							result.Close();
						}
					} catch (Exception) {
					}

					try {
						if (statement != null) {
							statement.Close();
						}
					} catch (Exception) {
					}
				}
			}
		}

		/// <summary>
		/// Selects the row identified by its primary keys again and stores it in the cache,
		/// or removes the current row from the cache if it no longer exists.
		/// </summary>
		/// <param name="field"></param>
		/// <param name="newValues"></param>
		public void ExecuteUpdate(QueryField field, CachedRow newValues) {
			if (field != null) {
				ColumnMetadata[] primaryKeys = connection.GetPrimaryKeys(field.GetSchemaName(), field.GetTableName(), field.GetColumnName());
				ColumnMetadata[] columns = resultSet.GetColumns();
				string sql = BuildSelectStatement(field.GetColumnName(), columns);
				StatementBase statement = new CommandFactory().CreateStatement(connection, 1, sql);
				DataValueCollection parameters = BuildSelectParameters(newValues, primaryKeys, columns);
				DbConnection2 result = null;
				try {
					result = statement.Execute(parameters);
					// If the row no longer matches its keys, the cached copy for this cursor is
					// removed instead of stored.
					if (result.MoveNext()) {
						int count = columns == null ? 0 : columns.Length;
						object[] values = new object[count];
						for (int i = 0; i < count; i++) {
							values[i] = result.GetValue(i);
						}

						StoreRow(values);
					} else {
						DeleteRow();
					}
				} finally {
					try {
						if (result != null) {
							result.Close();
						}
					} catch (Exception) {
					}

					try {
						if (statement != null) {
							statement.Close();
						}
					} catch (Exception) {
					}
				}
			}
		}

		public CachedRow GetCachedRow() {
			CachedRow row;
			if (this.HasCachedRow()) {
				row = cache.GetRow(this.cursor);
			} else {
				row = null;
			}

			return row;
		}

		/// <summary>
		/// Retrieve a value either from the cache or if not present from the connnected result set.
		/// </summary>
		/// <param name="columnIndex"></param>
		/// <param name="conversionType"></param>
		/// <returns></returns>
		private object GetValue(int columnIndex, int conversionType) {
			object value = null;
			if (this.HasCachedRow()) {
				CachedRow row = GetCachedRow();
				try {
					// Conversion failures from either source are swallowed and produce null.
					value = row.GetValueAs(columnIndex, conversionType);
				} catch (Exception) {
				}
			} else {
				try {
					value = resultSet.GetScaledValue(columnIndex, conversionType);
				} catch (Exception) {
				}
			}

			return value;
		}

		/// <summary>
		/// Stores a row from the passed array in this cache
		/// </summary>
		/// <param name="row"></param>
		private void StoreRow(object[] row) {
			if (cache == null) {
				cache = new RowCache();
			}

			cache.AddRow(this.cursor, row);
		}

		/// <summary>
		/// Mark the current row as deleted
		/// </summary>
		private void DeleteRow() {
			if (cache != null) {
				cache.RemoveRow(this.cursor);
			}
		}

		/// <summary>
		/// Returns array of values of the update row
		/// </summary>
		/// <returns></returns>
		private CachedRow GetUpdateRow() {
			CachedRow row = updateRow;
			return row;
		}

		/// <summary>
		/// Builds a statement parameters array using the new values of a row in the cache, and if a value
		/// is missing in the new values then the value is obtained from the connected result set.
		/// </summary>
		/// <param name="newValues"></param>
		/// <param name="primaryKeys"></param>
		/// <param name="columns"></param>
		/// <returns></returns>
		private DataValueCollection BuildUpdateParameters(CachedRow newValues, ColumnMetadata[] primaryKeys, ColumnMetadata[] columns) {
			DataValueCollection parameters = new DataValueCollection();
			int index = 1;
			for (int i = 0; i < columns.Length; i++) {
				if (newValues.IsValueSet(i)) {
					// -99 means no conversion: the raw stored value is bound.
					object value = newValues.GetValueAs(i, -99);
					parameters.Add(new DataValue("@" + (index++), columns[i].GetPrecision(), value));
				}
			}

			// Every hidden key must be in the select list. The hidden columns are then bound after the SET
			// parameters, in column order, matching the WHERE clause built by BuildUpdateStatement.
			for (int i = 0; i < primaryKeys.Length; i++) {
				ColumnMetadata key = primaryKeys[i];
				if (key.IsHidden()) {
					int position = IndexOf(columns, key.GetDisplayName());
					if (position == -1) {
						throw ErrorFactory.Create("", ErrorFactory.Format("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
					}
				}
			}

			for (int i = 0; i < columns.Length; i++) {
				if (columns[i].IsHidden()) {
					parameters.Add(new DataValue("@" + (index++), columns[i].GetPrecision(), GetValue(i, -99)));
				}
			}

			return parameters;
		}

		/// <summary>
		/// Builds a statement parameters array using the new values of a row in the cache, and if a value is
		/// missing in the new values then the value is from the cache to avoid an unncessary server request.
		/// </summary>
		/// <param name="newValues"></param>
		/// <param name="primaryKeys"></param>
		/// <param name="columns"></param>
		/// <returns></returns>
		private DataValueCollection BuildSelectParameters(CachedRow newValues, ColumnMetadata[] primaryKeys, ColumnMetadata[] columns) {
			DataValueCollection parameters = new DataValueCollection();
			int index = 1;
			for (int i = 0; i < primaryKeys.Length; i++) {
				ColumnMetadata key = primaryKeys[i];
				if (key.IsHidden()) {
					int position = IndexOf(columns, key.GetDisplayName());
					if (position == -1) {
						throw ErrorFactory.Create("", ErrorFactory.Format("The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.", new object[0]), new object[0]);
					}
				}
			}

			for (int i = 0; i < columns.Length; i++) {
				if (columns[i].IsHidden()) {
					object value;
					// Prefers a newly set key value, so a row whose key was just changed is found
					// under the new key.
					if (newValues != null && newValues.IsValueSet(i)) {
						value = newValues.GetValueAs(i, -99);
					} else {
						value = GetValue(i, -99);
					}

					parameters.Add(new DataValue("@" + (index++), columns[i].GetPrecision(), value));
				}
			}

			return parameters;
		}

		/// <summary>
		/// Builds an update statement that sets the changed columns of the row identified by its primary keys.
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="columns"></param>
		/// <param name="newValues"></param>
		/// <returns></returns>
		private static string BuildUpdateStatement(string tableName, ColumnMetadata[] columns, CachedRow newValues) {
			ReplacementTemplate quoter = GetQuoter();
			TextBuilder setClause = new TextBuilder();
			for (int i = 0; i < columns.Length; i++) {
				if (newValues.IsValueSet(i)) {
					if (setClause.GetLength() > 0) {
						setClause.Append(", ");
					}

					// Only columns marked as set get an assignment; with none set the SET clause
					// is empty.
					setClause.Append(quoter.Quote(columns[i].GetDisplayName())).Append(" = ").Append("?");
				}
			}

			TextBuilder whereClause = new TextBuilder();
			foreach (ColumnMetadata column in columns) {
				// Hidden columns form the WHERE clause, bound in the same order in BuildUpdateParameters.
				if (column.IsHidden()) {
					if (whereClause.GetLength() > 0) {
						whereClause.Append(" AND ");
					}

					whereClause.Append("(").Append(quoter.Quote(column.GetDisplayName())).Append(" = ").Append("?").Append(")");
				}
			}

			TextBuilder statement = new TextBuilder();
			statement.Append("UPDATE ");
			statement.Append(quoter.Quote(tableName));
			statement.Append(" SET ");
			statement.Append(setClause);
			statement.Append(" WHERE ");
			statement.Append(whereClause);
			string sql = statement.ToString();
			return sql;
		}

		/// <summary>
		/// Builds a select primary key statement to retrieve the primary keys of a specified row to be selected.
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="primaryKeys"></param>
		/// <returns></returns>
		private static string BuildSelectStatement(string tableName, ColumnMetadata[] primaryKeys) {
			ReplacementTemplate quoter = GetQuoter();
			TextBuilder selectList = new TextBuilder();
			TextBuilder whereClause = new TextBuilder();
			foreach (ColumnMetadata column in primaryKeys) {
				if (selectList.GetLength() > 0) {
					selectList.Append(", ");
				}

				selectList.Append(quoter.Quote(column.GetDisplayName()));
			}

			foreach (ColumnMetadata column in primaryKeys) {
				if (column.IsHidden()) {
					if (whereClause.GetLength() > 0) {
						whereClause.Append(" AND ");
					}

					whereClause.Append("(").Append(quoter.Quote(column.GetDisplayName())).Append(" = ").Append("?").Append(")");
				}
			}

			TextBuilder statement = new TextBuilder();
			statement.Append("SELECT ");
			statement.Append(selectList);
			statement.Append(" FROM ");
			statement.Append(quoter.Quote(tableName));
			statement.Append(" WHERE ");
			statement.Append(whereClause);
			string sql = statement.ToString();
			return sql;
		}

		/// <summary>
		/// Returns the index of the object with name = column
		/// </summary>
		/// <param name="columns"></param>
		/// <param name="column"></param>
		/// <returns></returns>
		private static int IndexOf(ColumnMetadata[] columns, string column) {
			if (columns != null && column != null) {
				for (int i = 0; i < columns.Length; i++) {
					string name = columns[i].GetDisplayName();
					if (name != null && StringUtil2.EqualsIgnoreCase(column, name)) {
						return i;
					}
				}
			}

			return -1;
		}

		private RowCache cache;
		private CachedRow updateRow;
		private int cursor;
		private DbConnection2 resultSet;
		private readonly DataConnection connection;
		private bool rowInserted;

		private static ReplacementTemplate GetQuoter() {
			ReplacementTemplate quoter = ReplacementTemplate.Default;
			string prefix = FeatureSwitches.Current2.GetString(SettingKey.IdentifierQuotePrefix, null);
			string suffix = FeatureSwitches.Current2.GetString(SettingKey.IdentifierQuoteSuffix, null);
			if (prefix != null && suffix != null) {
				// A configured prefix and suffix take precedence over the dialect setting; "%s"
				// stands for the identifier.
				quoter = new ReplacementTemplate(prefix + "%s" + suffix, "@", true, false, true, false, false);
			} else {
				try {
					object dialect = FeatureSwitches.Current2.GetValue(SettingKey.Dialect);
					if (dialect is SqlDialect2) {
						SqlDialect2 sqlDialect = (SqlDialect2)dialect;
						if (sqlDialect.GetFormat() != null) {
							quoter = sqlDialect.GetFormat();
						}
					} else {
						if (dialect != null) {
							quoter = FormulaPrinter.Create((string)dialect).GetTemplate();
						}
					}
				} catch (Exception) {
				}
			}

			return quoter;
		}
	}
}
