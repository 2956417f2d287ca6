/*
 * Loads rows into a separate temporary table and then moves them into the target table. Execute
 * derives the temporary name and recreates that table. It builds the command with z and may set up
 * the m object from s.hS for FillFromAdapter. It then runs j between s.hf and s.ht, calls
 * MoveToTargetTable, and drops the temporary table if it still exists. All of this runs under a
 * lock on the object s.hO() returns. Any failure is logged and rethrown, and a created command is
 * disposed in every case.
 */
using System;
using System.Data;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
	internal sealed class TempTableBulkInserter : BulkTransferBase
	{

		public TempTableBulkInserter(DatabaseSession session, TransferLogger logger, int mode)
			: base(session, logger, mode)
		{
		}

		public override TransferResult Execute(ConnectionContext source, QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options) {
			TransferResult result;
			System.Data.Common.DbCommand command = null;
			// options.t replaces the default suffix unless TextUtility.BU accepts it.
			string suffix = options.t;
			if (TextUtility.BU(suffix))
			{
				suffix = "evdefen_d_temp";
			}
			QualifiedName tempTable;
			// Example with the default suffix: N() "Files" gives "Files_evdefen_d_temp" when BU
			// accepts A(); with A() "dbo" it gives "dbo_Files_evdefen_d_temp".
			if (TextUtility.BU(table.A()))
			{
				tempTable = new QualifiedName(table.m(), table.A(), table.N() + "_" + suffix);
			}
			else
			{
				tempTable = new QualifiedName(table.m(), table.A(), table.A() + "_" + table.N() + "_" + suffix);
			}
			try
			{
				if (dgm != null)
				{
					dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[] { table.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
				}
				lock (s.hO())
				{
					tempTable = RecreateTempTable(tempTable, columns, true, options.y);
					System.Data.DataTable data;
					command = z(tempTable, columns, columnIndexes, out data, options);
					TransferOptions batchOptions = options.l();
					if (batchOptions.eld < 0)
					{
						batchOptions.eld = 0;
					}
					// m is a field, not a local, because FillFromAdapter reads it later; when s.hS
					// returns null, FillFromAdapter falls back to the base implementation.
					m = s.hS(options);
					if (m != null)
					{
						m.BU(tempTable);
						m.Bv(SqlCommandHelper.SelectColumns(columns, columnIndexes));
						if (dgm != null)
						{
							dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[] { m.BL(), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
					try
					{
						s.hf(tempTable);
						result = j(command, data, source, columns, columnIndexes, batchOptions);
					}
					finally
					{
						s.ht(tempTable);
					}
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[] { result == null ? "0" : "" + result.ela, tempTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
					// Runs only after the temporary table is filled. It may rename the temporary
					// table onto the target, which is why the drop below checks TableExists first.
					MoveToTargetTable(tempTable, table, source.BO(), options);
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "{0} row(s) is inserted into the table {1}.", new string[] { result == null ? "0" : "" + result.ela, table.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
					if (tempTable != null)
					{
						// A failed drop of the temporary table is logged with DatabaseSession.ded
						// and does not fail the transfer.
						try
						{
							if (SqlCommandHelper.TableExists(s, tempTable))
							{
								SqlCommandHelper.DropTable(s, tempTable);
							}
							if (dgm != null)
							{
								dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[] { tempTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}
						}
						catch (System.Exception dropError)
						{
							if (dgm != null)
							{
								dgm.I(DatabaseSession.ded, "[" + s.hw() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[] { tempTable.W('[', ']'), TextUtility.nL(dropError), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
							}
						}
					}
				}
			}
			catch (System.Exception error)
			{
				if (dgm != null)
				{
					dgm.ww(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[SQL |Bulk  ] [Insert Temporary Table Mode] ", "Unable to transfer rows. " + TextUtility.nL(error), "SQL ", "Bulk  ");
				}
				throw;
			}
			finally
			{
				if (command != null)
				{
					command.Dispose();
				}
			}
			// A null from j becomes an empty TransferResult.
			if (result == null)
			{
				result = new TransferResult();
			}
			return result;
		}

		protected internal override string BuildSql(QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options) {
			// Pairs each mapped column with @p plus its array position plus one, the same
			// numbering as DeleteCommand.BuildSql, so positions holding -1 leave gaps.
			ColumnCollection<BulkParameter> indexColumns = new ColumnCollection<BulkParameter>();
			for (int index = 0; index < columns.Length; index++)
			{
				if (columnIndexes[index] != -1)
				{
					indexColumns.Add(new IndexColumn(columns[columnIndexes[index]].j(), new ParameterPlaceholder("@p" + (index + 1))));
				}
			}
			CreateIndexStatement statement = new CreateIndexStatement(null);
			statement.tw(table);
			statement.yO(indexColumns);
			return s.hJ(statement);
		}

		/// <summary>
		/// Without m, the base path is used; with m, the DataTable is passed to m.Bh after m.Br
		/// receives the transaction.
		/// </summary>
		protected internal override TransferResult FillFromAdapter(System.Data.Common.DbDataAdapter adapter, System.Data.Common.DbTransaction transaction, System.Data.DataTable data) {
			if (m == null)
			{
				return base.FillFromAdapter(adapter, transaction, data);
			}
			try
			{
				TransferResult result = new TransferResult();
				m.Br(transaction);
				m.Bh(data);
				// The count is taken before the finally clears the rows, and the clearing leaves
				// the DataTable empty even when m throws.
				result.ela = data.Rows.Count;
				return result;
			}
			finally
			{
				data.Rows.Clear();
			}
		}

		protected internal override void AddRow(System.Data.DataTable data, object[] values) {
			data.Rows.Add(values);
		}

		/// <summary>
		/// When dropExisting is set, any table of that name is dropped first. A failed drop is only
		/// logged, so dgn.q is still called with the columns and option. The name passed in is
		/// returned unchanged.
		/// </summary>
		private QualifiedName RecreateTempTable(QualifiedName tempTable, ColumnInfo[] columns, bool dropExisting, int option) {
			if (dropExisting)
			{
				try
				{
					if (SqlCommandHelper.TableExists(s, tempTable))
					{
						SqlCommandHelper.DropTable(s, tempTable);
					}
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[] { tempTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				catch (System.Exception)
				{
					if (dgm != null)
					{
						dgm.I(DatabaseSession.ded, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[] { tempTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
			}
			dgn.q(tempTable, columns, option);
			if (dgm != null)
			{
				dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "The temporary table {0} was created.", new string[] { tempTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
			}
			return tempTable;
		}

		private void MoveToTargetTable(QualifiedName tempTable, QualifiedName targetTable, ColumnInfo[] sourceColumns, TransferOptions options) {
			// When options.elh is set, s.vP is called first and is paired with s.vO on success, or
			// with s.va before any failure is rethrown.
			if (options.elh)
			{
				s.vP();
			}
			ColumnInfo[] existingColumns;
			try
			{
				existingColumns = s.er(targetTable.m(), targetTable.A(), targetTable.N());
			}
			catch (System.Exception)
			{
				// A failed column lookup counts as no columns, so the target is treated as missing
				// and the temporary table is renamed onto it.
				existingColumns = null;
			}
			try
			{
				bool targetExists = existingColumns != null && existingColumns.Length > 0;
				if (targetExists)
				{
					// Example: N(1) and j(1) both true drop an existing target and switch to the
					// rename branch; otherwise, N(2) and p(1) both true truncate it and keep it as
					// existing.
					if (options.N(1) && options.j(1))
					{
						SqlCommandHelper.DropTable(s, targetTable);
						targetExists = false;
						if (dgm != null)
						{
							dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Drop table {0}", new string[] { targetTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
					else if (options.N(2) && options.p(1))
					{
						SqlCommandHelper.TruncateTable(s, targetTable);
						if (dgm != null)
						{
							dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Truncate table {0}", new string[] { targetTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
						}
					}
				}
				if (targetExists)
				{
					if (options.N(1))
					{
						// With N(1) set, dgn.N gets the source and existing columns before rows
						// are carried over.
						dgn.N(targetTable, sourceColumns, existingColumns, options);
					}
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{1}|{2}] [Insert Temporary Table Mode] ", "Ensure the schema for the table {0}", new string[] { targetTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
					// Logged as copying the rows from the temporary table into the existing
					// target.
					SqlCommandHelper.CreateIndex(s, tempTable, targetTable);
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Copy table rows from table {0} to {1}", new string[] { tempTable.W('[', ']'), targetTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				else
				{
					// Target missing or just dropped: the temporary table itself takes the target
					// name.
					SqlCommandHelper.RenameTable(s, tempTable, targetTable);
					if (dgm != null)
					{
						dgm.I(DatabaseSession.dee, "[" + s.hw() + "|Q-Id]\t[{2}|{3}] [Insert Temporary Table Mode] ", "Rename table {0} to {1}", new string[] { tempTable.W('[', ']'), targetTable.W('[', ']'), "SQL ", "Bulk  " }, "SQL ", "Bulk  ");
					}
				}
				if (options.elh)
				{
					s.vO();
				}
			}
			catch (System.Exception)
			{
				if (options.elh)
				{
					s.va();
				}
				throw;
			}
		}

	}
}
