/*
 * Removes the rows of a table that match source rows, or marks them through a "_cdatasync_deleted"
 * column when the SoftDelete option matches. Execute gets the command and data table from z and
 * runs j with adjusted options under a lock on the object s.hO() returns. Each j call is bracketed
 * by s.hf and s.ht on the table. BuildSql forms the row filter from every mapped column.
 */
using System.Data;
using System.Data.Common;

namespace GoogleDrive.Metadata
{
	internal sealed class DeleteCommand : BulkTransferBase
	{

		public DeleteCommand(DatabaseSession session, TransferLogger logger, int mode)
			: base(session, logger, mode)
		{
		}

		public override TransferResult Execute(ConnectionContext source, QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options) {
			TransferResult result;
			System.Data.Common.DbCommand command = null;
			try
			{
				lock (s.hO())
				{
					System.Data.DataTable data;
					command = z(table, columns, columnIndexes, out data, options);
					TransferOptions batchOptions = options.l();
					// A negative eld is raised to 0 before j sees it.
					if (batchOptions.eld < 0)
					{
						batchOptions.eld = 0;
					}
					try
					{
						s.hf(table);
						result = j(command, data, source, columns, columnIndexes, batchOptions);
					}
					finally
					{
						s.ht(table);
					}
				}
			}
			finally
			{
				// Disposed whether j succeeds or throws; it stays null if z itself failed.
				if (command != null)
				{
					command.Dispose();
				}
			}
			// A null from j becomes an empty TransferResult, so callers get a value whenever no
			// exception escapes.
			if (result == null)
			{
				result = new TransferResult();
			}
			return result;
		}

		protected internal override string BuildSql(QualifiedName table, ColumnInfo[] columns, int[] columnIndexes, TransferOptions options) {
			uaw condition = null;
			// Builds "col1 = @p1 AND col2 = @p2 ..." over every mapped column; with no mapped
			// column an exception is thrown.
			for (int index = 0; index < columns.Length; index++)
			{
				if (columnIndexes[index] == -1)
				{
					continue;
				}
				IndexColumn column = new IndexColumn(columns[columnIndexes[index]].j());
				// Numbering follows array position, not the count of mapped columns: with
				// columnIndexes {2, -1, 0}, columns[2] gets @p1, position 1 is skipped and
				// columns[0] gets @p3.
				ParameterPlaceholder parameter = new ParameterPlaceholder("@p" + (index + 1));
				if (condition == null)
				{
					condition = new uag(column, uOE.b, parameter);
				}
				else
				{
					condition = new uaa(condition, uNN.a, new uag(column, uOE.b, parameter));
				}
			}
			if (condition == null)
			{
				throw new System.InvalidOperationException("No column is mapped to build the row filter.");
			}
			// With SoftDelete, the same condition filters a statement that assigns
			// "_cdatasync_deleted" a value built from s.eX(true, 3, 0), in place of the
			// TruncateTableStatement below.
			if (TextUtility.cz(options.g, "SoftDelete"))
			{
				ugP update = new ugP(null);
				update.tw(table);
				ColumnCollection<BulkParameter> assignments = new ColumnCollection<BulkParameter>();
				IParameterValue deletedValue = new ParameterPlaceholder(uHv.a, TextUtility.hP(s.eX(true, 3, 0)));
				BulkParameter deletedColumn = new IndexColumn("_cdatasync_deleted", deletedValue);
				assignments.Add(deletedColumn);
				update.yO(assignments);
				update.ya(condition);
				return s.hJ(update);
			}
			TruncateTableStatement delete = new TruncateTableStatement(null);
			delete.tw(table);
			delete.ya(condition);
			return s.hJ(delete);
		}
	}
}
