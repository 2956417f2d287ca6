/*
 * Sends source rows through the base bulk-copy path against the target table. Execute raises a
 * negative option count to zero and wraps BulkCopy between FinishTable and PrepareTable. It
 * disposes the command afterwards. BuildCommandText gives either an update that sets
 * _cdatasync_deleted to true or a delete, both matching every mapped column. It picks the update
 * when options.N matches "SoftDelete".
 */
using System.Data.OleDb;
using System.Data.SqlClient;
using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	internal sealed class SoftDeleteInsert : BulkOperationBase
	{
		public SoftDeleteInsert(RealDbConnectionBase connection, ILogSink log, int logLevel) : base(connection, log, logLevel)
		{
		}

		public override AlterResult Execute(DbConnection2 source, QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			System.Data.Common.DbCommand cmd = null;
			AlterResult tmpUpd;
			try
			{
				lock (Context.GetDbConnection())
				{
					cmd = CreateInsertCommand(table, columns, columnMap, out System.Data.DataTable dTbl, options);

					AlterOptions copyOptions = options.L();
					// Negative c values are raised to 0 on the object options.L() returned, before
					// BulkCopy sees it.
					if (copyOptions.c < 0)
					{
						copyOptions.c = 0;
					}
					try
					{
						Context.FinishTable(table);
						tmpUpd = BulkCopy(cmd, dTbl, source, columns, columnMap, copyOptions);
					}
					finally
					{
						// PrepareTable runs in finally, so it follows FinishTable even when
						// BulkCopy throws.
						Context.PrepareTable(table);
					}
				}
			}
			finally
			{
				if (cmd != null)
				{
					cmd.Dispose();
				}
			}

			// A null copy result becomes an empty AlterResult, so callers never get null.
			if (tmpUpd == null)
			{
				tmpUpd = new AlterResult();
			}

			return tmpUpd;
		}

		protected internal override string BuildCommandText(QueryField table, ColumnMetadata[] columns, int[] columnMap, AlterOptions options)
		{
			Expression tmpWhereParam = null;

			for (int i = 0; i < columns.Length; i++)
			{

				if (columnMap[i] == -1)
				{
					continue;
				}

				ResultColumn tmpCol = new ResultColumn(columns[columnMap[i]].GetDisplayName());
				// Parameters are numbered by 1-based position in columns, so columnMap {-1, 3}
				// yields only columns[3]'s name = @p2.
				ColumnRef tmpPar = new ColumnRef("@p" + (i + 1));

				if (tmpWhereParam == null)
				{
					tmpWhereParam = new LeafExpression(tmpCol, AtomKind.Equal, tmpPar);
				}
				else
				{
					tmpWhereParam = new BinaryExpression(tmpWhereParam, Connective.And, new LeafExpression(tmpCol, AtomKind.Equal, tmpPar));
				}
			}

			if (StringUtil.Qn(options.N, "SoftDelete"))
			{
				CollateExpression update = new CollateExpression(null);
				update.xr(table);

				ColumnList<ColumnBase> columnList = new ColumnList<ColumnBase>();
				ExpressionBase deletedValue = new ColumnRef(ValueKind.Boolean, StringUtil.cm(Context.ConvertValue(true, 3, 0)));
				ColumnBase deletedColumn = new ResultColumn("_cdatasync_deleted", deletedValue);
				columnList.Add(deletedColumn);

				update.xV(columnList);

				update.xG(tmpWhereParam);
				return Context.GetQueryString(update);
			}

			DeleteStatement2 delete = new DeleteStatement2(null);
			delete.xr(table);
			delete.SetCondition(tmpWhereParam);

			return Context.GetQueryString(delete);
		}
	}
}
