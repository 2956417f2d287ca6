#pragma warning disable 1591

namespace DataProvider
{
	using System;

	/// <summary>
	/// Builds and keeps the insert, update, delete and key selection commands used to write the rows of a result set into a cached table.
	/// Each command is created once and its parameters are rebound for every row.
	/// </summary>
	internal sealed class CacheCommandBuilder
	{
		private System.String _insertCommandText = null; // Cache Insert command text resulting from most recent invocation of GetInsertCommand command for access later.
		private System.String _updateCommandText = null; // Cache Update command text resulting from most recent invocation of GetUpdateCommand command for access later.
		private System.String _deleteCommandText = null; // Cache Delete command text resulting from most recent invocation of GetDeleteCommand command for access later.
		private System.String _validateRowCommandText = null; // Cache Select command text resulting from most recent invocation of GetSelectCommand command for access later.
		private System.Data.Common.DbCommand _insertCommand = null;// insert prepared command
		private System.Data.Common.DbCommand _updateCommand = null;// update prepared command
		private System.Data.Common.DbCommand _deleteCommand = null;// delete prepared command
		private System.Data.Common.DbCommand _validateRowCommand = null; // key selection prepared command
		private ItemList<int> _primaryKeyOrdinalListInsert = null; // Ordinals of the columns bound to the insert command.
		private ItemList<int> _primaryKeyOrdinalListUpdate = null; // Ordinals of the columns bound to the update command.
		private ItemList<int> _primaryKeyOrdinalListDelete = null; // Ordinals of the columns bound to the delete command.
		private ItemList<int> _primaryKeyOrdinalListValidate = null; // Ordinals of the columns bound to the key selection command.
		private ColumnSchemaReader _schemaReader = null;
		private ItemList<Tab> _tableReferenceList = null;
		private CacheAdapter _factory = null;
		private CacheSession _dataLayer = null;
		private readonly bool[] _isAggregated;

		/// <summary>
		/// Prepares the builder for the active table of the given cache session.
		/// </summary>
		public CacheCommandBuilder(CacheSession dataLayer)
		{
			_dataLayer = dataLayer;
			_factory = dataLayer.GetAdapter();
			_tableReferenceList = new ItemList<Tab>();

			// One slot, so Update can set the flag through an array argument and
			// UpdateHasSetColumns can read it later.
			_isAggregated = new bool[1];
		}

		/// <summary>
		/// Release all database commands.
		/// </summary>
		public void DisposeCommands()
		{
			if (!System.Object.ReferenceEquals(_insertCommand, null))
			{
				_insertCommand.Dispose();
			}
			if (!System.Object.ReferenceEquals(_updateCommand, null))
			{
				_updateCommand.Dispose();
			}
			if (!System.Object.ReferenceEquals(_deleteCommand, null))
			{
				_deleteCommand.Dispose();
			}
			if (!System.Object.ReferenceEquals(_validateRowCommand, null))
			{
				_validateRowCommand.Dispose();
			}
			// Nulling after disposal makes the next Get*Command call build its command again
			// instead of reusing a disposed one.
			_insertCommand = null;
			_updateCommand = null;
			_deleteCommand = null;
			_validateRowCommand = null;
		}

		/// <summary>
		/// Returns the flag recorded when the update command text was built.
		/// </summary>
		public bool UpdateHasSetColumns()
		{
			// Set only when the update command is built; false until GetUpdateCommand has run
			// once.
			bool isAggregated = this._isAggregated[0];

			return isAggregated;
		}

		/// <summary>
		/// Gets the text of the insert command.
		/// </summary>
		public System.String GetInsertSql()
		{
			System.String returned = this._insertCommandText;
			return returned;
		}

		/// <summary>
		/// Gets the text of the update command.
		/// </summary>
		public System.String GetUpdateSql()
		{
			System.String returned = this._updateCommandText;
			return returned;
		}

		/// <summary>
		/// Gets the text of the delete command.
		/// </summary>
		public System.String GetDeleteSql()
		{
			System.String returned = this._deleteCommandText;
			return returned;
		}

		/// <summary>
		/// Gets the text of the key selection command.
		/// </summary>
		public System.String GetSelectSql()
		{
			System.String returned = this._validateRowCommandText;
			return returned;
		}

		/// <summary>
		/// Gets command.
		/// </summary>
		/// <returns> command </returns>
		public System.Data.Common.DbCommand GetInsertCommand(IRecordCursor resultSet)
		{
			// The command text and ordinal list are built from the first result set only; later
			// calls reuse them, so every result set must have the same column layout.
			if (System.Object.ReferenceEquals(_insertCommand, null))
			{
				_primaryKeyOrdinalListInsert = new ItemList<int>();
				this._insertCommandText = this.Insert(resultSet, _primaryKeyOrdinalListInsert);
				_insertCommand = _factory.K(this._insertCommandText, true);
			}
			// Parameters are cleared on every call, so a returned command holds parameters only
			// for the most recent row.
			_insertCommand.Parameters.Clear();

			BindAllParameters(resultSet, _primaryKeyOrdinalListInsert);
			return _insertCommand;
		}

		public System.Data.Common.DbCommand GetUpdateCommand(IRecordCursor resultSet)
		{
			if (System.Object.ReferenceEquals(_updateCommand, null))
			{
				_primaryKeyOrdinalListUpdate = new ItemList<int>();
				bool[] isAggregated = this._isAggregated;
				this._updateCommandText = this.Update(resultSet, _primaryKeyOrdinalListUpdate, isAggregated);
				_updateCommand = _factory.K(this._updateCommandText, true);
			}
			_updateCommand.Parameters.Clear();
			BindAllParameters(resultSet, _primaryKeyOrdinalListUpdate);
			return _updateCommand;
		}

		public System.Data.Common.DbCommand GetDeleteCommand(IRecordCursor resultSet)
		{
			if (System.Object.ReferenceEquals(_deleteCommand, null))
			{
				_primaryKeyOrdinalListDelete = new ItemList<int>();
				this._deleteCommandText = this.Delete(resultSet, _primaryKeyOrdinalListDelete);
				_deleteCommand = _factory.K(this._deleteCommandText, true);
			}
			_deleteCommand.Parameters.Clear();
			BindAllParameters(resultSet, _primaryKeyOrdinalListDelete);
			return _deleteCommand;
		}

		public System.Data.Common.DbCommand GetSelectCommand(IRecordCursor resultSet)
		{
			if (System.Object.ReferenceEquals(_validateRowCommand, null))
			{
				_primaryKeyOrdinalListValidate = new ItemList<int>();
				// Null when no column is a primary key; the command then stays null and this
				// method returns null on every call.
				this._validateRowCommandText = this.RowValidation(resultSet, _primaryKeyOrdinalListValidate);
				// The command is not created if the table does not have a primary key.
				if (System.Object.ReferenceEquals(_validateRowCommandText, null) == false)
				{
					_validateRowCommand = _factory.K(this._validateRowCommandText, true);
				}
			}

			if (!System.Object.ReferenceEquals(_validateRowCommand, null))
			{
				_validateRowCommand.Parameters.Clear();
				BindAllParameters(resultSet, _primaryKeyOrdinalListValidate);
			}
			return _validateRowCommand;
		}

		/// <summary>
		/// Returns the Table Reference List.
		/// </summary>
		public ItemList<Tab> GetCachedRows()
		{
			ItemList<Tab> returned = this._tableReferenceList;
			return returned;
		}

		/// <summary>
		/// Collects the type and name of each bound column.
		/// </summary>
		private void BindAllParameters(IRecordCursor resultSet, ItemList<int> primaryKeyColumnOrdinalList)
		{
			// Shared by all four commands, so GetCachedRows reflects only the command fetched most
			// recently.
			_tableReferenceList.Clear();

			System.Data.DbType returnType;
			if (System.Object.ReferenceEquals(_schemaReader, null))
			{
				// The schema reader is created once for the active table at that moment and reused
				// for all later rows.
				_schemaReader = new ColumnSchemaReader(_dataLayer, _dataLayer.GetActiveTable());
			}
			_schemaReader.l(resultSet);
			ItemList<Tab> tableRefList = _schemaReader.T();

			// Entry n pairs with placeholder pn, because the builders add ordinals in the same
			// order as they number placeholders.
			for (int i = 0; i < primaryKeyColumnOrdinalList.G(); i++)
			{
				int ordinalPKey = primaryKeyColumnOrdinalList.iJ(i);
				returnType = ColumnAccessor.GetDbType(resultSet, ordinalPKey);
				_tableReferenceList.Add(new Tab(returnType, tableRefList.iJ(ordinalPKey).l()));
			}
		}

		private System.String Insert(IRecordCursor resultSet, ItemList<int> primaryKeyOrdinalList)
		{
			int cols, i;

			System.String insert, prefix;
			TextBuilder sql;
			cols = ColumnAccessor.GetColumnCount(resultSet);

			sql = new TextBuilder();
			prefix = _factory.Qb();

			sql.tx("INSERT INTO ").tx(_factory.xJ(_dataLayer.GetActiveTable())).tx(" (");

			// insert in all columns, not just primary ones
			for (i = 0; i < cols; ++i)
			{
				// IsAutoIncrement always returns false, so no column is skipped at present.
				if (ColumnAccessor.IsAutoIncrement(resultSet, i))
				{
					continue;
				}

				// The separator depends on i rather than on a first-column flag, which holds only
				// while column 0 is always written.
				if (i > 0)
				{
					sql.tx(", ");
				}

				sql.tx(ColumnAccessor.QuoteColumn(_factory, ColumnAccessor.GetColumnName(resultSet, i)));
			}

			sql.tx(") VALUES (");

			// insert in all columns, not just primary ones
			for (i = 0; i < cols; ++i)
			{
				if (ColumnAccessor.IsAutoIncrement(resultSet, i))
				{
					continue;
				}

				if (i > 0)
				{
					sql.tx(", ");
				}

				// Placeholders use the column ordinal, so the list gains one ordinal per written
				// column in the same order.
				sql.tx(prefix + "p" + i);

				primaryKeyOrdinalList.Add(i);
			}

			sql.tx(")");

			insert = sql.ToString();
			return insert;
		}

		private System.String Delete(IRecordCursor resultSet, ItemList<int> primaryKeyOrdinalList)
		{
			int cols, i;

			System.String delete, prefix;
			TextBuilder sql;

			cols = ColumnAccessor.GetColumnCount(resultSet);

			sql = new TextBuilder();
			prefix = _factory.Qb();

			sql.tx("DELETE FROM ").tx(_factory.xJ(_dataLayer.GetActiveTable())).tx(" WHERE ");

			int j = 0;
			bool firstColumnInTheCommand = true;

			CacheScope scope = _dataLayer.GetCacheScope();
			// For a Yl scope every column goes into the WHERE clause, not just the key columns.
			bool onlyAggregation = scope != null && scope is Yl;

			for (i = 0; i < cols; ++i)
			{
				bool isPk = ColumnAccessor.IsPrimaryKey(_dataLayer, resultSet, i);

				if (isPk || onlyAggregation)
				{
					if (!firstColumnInTheCommand)
					{
						sql.tx(" AND ");
					}

					// Placeholders here use a running counter j, not the ordinal; for key columns
					// 0 and 2 they are p0 and p1.
					sql.tx(ColumnAccessor.QuoteColumn(_factory, ColumnAccessor.GetColumnName(resultSet, i))).tx(" = ").tx(prefix + "p" + j++);

					primaryKeyOrdinalList.Add(i);
					firstColumnInTheCommand = false;
				}
			}

			// True when no column matched; a DELETE with an empty WHERE clause is refused.
			if (firstColumnInTheCommand)
			{
				throw CacheErrors.W("QueryException", "Primary keys are required to update cached rows.");
			}

			delete = sql.ToString();
			return delete;
		}

		private System.String Update(IRecordCursor resultSet, ItemList<int> primaryKeyOrdinalList, bool[] isAggregated)
		{
			TextBuilder sql = new TextBuilder();

			isAggregated[0] = false;
			System.String prefix = _factory.Qb();
			int pindex = 0;

			sql.tx("UPDATE ").tx(_factory.xJ(_dataLayer.GetActiveTable())).tx(" SET ");
			bool firstColumnInTheCommand = true;

			// Key columns are held back so the WHERE placeholders number after all SET
			// placeholders.
			ItemList<int> primaryKeyOrdinalListModified = new ItemList<int>();

			int colsCount = ColumnAccessor.GetColumnCount(resultSet);
			for (int i = 0; i < colsCount; ++i)
			{
				// Skip over any auto increment columns
				if (ColumnAccessor.IsAutoIncrement(resultSet, i))
				{
					continue;
				}

				bool isPk = ColumnAccessor.IsPrimaryKey(_dataLayer, resultSet, i);
				if (isPk)
				{
					// Key columns are never written in SET, only used to find the row.
					primaryKeyOrdinalListModified.Add(i);
				}
				else
				{
					if (!firstColumnInTheCommand)
					{
						sql.tx(", ");
					}

					sql.tx(ColumnAccessor.QuoteColumn(_factory, ColumnAccessor.GetColumnName(resultSet, i))).tx(" = " + prefix + "p" + pindex++);
					primaryKeyOrdinalList.Add(i);
					firstColumnInTheCommand = false;
				}
			}

			// Checked before the SELECT fallback, so a table with no key always throws, even when
			// it has no other columns.
			if (primaryKeyOrdinalListModified.G() <= 0)
			{
				throw CacheErrors.W("QueryException", "Primary keys are required to update cached rows.");
			}

			// Without any column to set, select the row instead.
			if (firstColumnInTheCommand)
			{
				isAggregated[0] = true;
				// Clears the builder so the "UPDATE ... SET " text is replaced by a SELECT.
				sql.j(0);
				sql.tx("SELECT * FROM ");
				sql.tx(_factory.xJ(_dataLayer.GetActiveTable()));
			}

			firstColumnInTheCommand = true;

			sql.tx(" WHERE ");
			for (int k = 0; k < primaryKeyOrdinalListModified.G(); k++)
			{
				if (!firstColumnInTheCommand)
				{
					sql.tx(" AND ");
				}

				int pkcOrdinal = primaryKeyOrdinalListModified.iJ(k);
				// pindex continues from the SET loop. With non-key columns 1 and 2 and key 0, SET
				// uses p0 and p1 and WHERE uses p2.
				sql.tx(ColumnAccessor.QuoteColumn(_factory, ColumnAccessor.GetColumnName(resultSet, pkcOrdinal))).tx(" = " + prefix + "p" + pindex++);
				// Key ordinals are appended after the SET ordinals, matching the placeholder
				// order.
				primaryKeyOrdinalList.Add(pkcOrdinal);
				firstColumnInTheCommand = false;
			}

			System.String ret = sql.ToString();
			return ret;
		}

		/// <summary>
		/// Returns a command selecting the row by its primary key columns, or null if there are none.
		/// </summary>
		private System.String RowValidation(IRecordCursor resultSet, ItemList<int> primaryKeyOrdinalList)
		{
			// The key ordinals are collected first, because an empty list means no command.
			int columns = ColumnAccessor.GetColumnCount(resultSet);
			for (int i = 0; i < columns; ++i)
			{
				if (ColumnAccessor.IsPrimaryKey(_dataLayer, resultSet, i))
				{ // Is this column a primary key?
					primaryKeyOrdinalList.Add(i);
				}
			}
			if (primaryKeyOrdinalList.G() <= 0)
			{
				return null;
			}

			TextBuilder validationInstance = new TextBuilder();
			System.String prefix = _factory.Qb();
			validationInstance.tx("SELECT * FROM ").tx(_factory.xJ(_dataLayer.GetActiveTable())).tx(" WHERE ");

			int pindex = 0;
			for (int i = 0; i < primaryKeyOrdinalList.G(); i++)
			{
				if (i > 0)
				{
					validationInstance.tx(" AND ");
				}
				int ordinal = primaryKeyOrdinalList.iJ(i);
				System.String columnName = ColumnAccessor.GetColumnName(resultSet, ordinal);
				validationInstance.tx(ColumnAccessor.QuoteColumn(_factory, columnName)).tx("=").tx(prefix + "p" + pindex++);
			}
			System.String validationCommand = validationInstance.ToString();
			return validationCommand;
		}
	}

	internal sealed class ColumnAccessor
	{
		public static bool IsAutoIncrement(IRecordCursor resultSet, int columnIndex)
		{
			bool ret = false;
			return ret;
		}

		public static object GetValue(IRecordCursor resultSet, int columnIndex)
		{
			object returned = resultSet.GetValue(columnIndex);
			// DateFormatter values are converted by tf before they are returned.
			if (returned is DateFormatter)
			{
				returned = ((DateFormatter) returned).tf();
			}
			return returned;
		}

		public static System.String GetColumnName(IRecordCursor resultSet, int columnIndex)
		{
			System.String returned = (resultSet.GetColumns()[columnIndex]).C();
			return returned;
		}

		/// <summary>
		/// Returns the number of columns in this results set.
		/// </summary>
		public static int GetColumnCount(IRecordCursor resultSet)
		{
			int returned = resultSet.GetColumnCount();
			return returned;
		}

		/// <summary>
		/// Returns a boolean indicating whether this column is part of the primary key.
		/// </summary>
		/// <param name="dataLayer"> - the data layer </param>
		/// <param name="columnIndex"> - the column to inspect </param>
		public static bool IsPrimaryKey(CacheSession dataLayer, IRecordCursor resultSet, int columnIndex)
		{
			bool returned = resultSet.GetColumns()[columnIndex].bT();
			return returned;
		}

		/// <summary>
		/// Returns the database type of a column.
		/// </summary>
		public static System.Data.DbType GetDbType(IRecordCursor resultSet, int ordinal)
		{
			System.Data.DbType returned = (System.Data.DbType) (resultSet.GetColumns()[ordinal]).p();
			return returned;
		}

		public static System.String QuoteColumn(CacheAdapter factory, System.String name)
		{
			// Quoting is delegated to the adapter.
			System.String returned = factory.Qs().Ue(name);
			return returned;
		}
	}
}
