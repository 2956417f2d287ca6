/*
 * Writes source rows straight into the destination table, one batch at a time, through the shared
 * loader e. TransferRows holds the lock on the object from a.x while it prepares the command,
 * stores a.mF's result in the field C, and runs e between a.mA and a.mQ on the table. While e
 * loads, UpdateAdapter reads that same C field: it sends each filled DataTable through C when C is
 * set and otherwise defers to the base class.
 */
using System.Data;
using System.Data.Common;
using System.Threading;

namespace AmazonS3Metadata
{
	internal sealed class InsertTransfer : BulkTransferBase
	{
      public InsertTransfer(BulkCopyHost host, ExecutionLogger logger, int option) : base(host, logger, option)
      {
      }

      public override TransferResult TransferRows(TransferSource source, TableName table, SourceColumn[] columns, int[] columnMap, TransferOptions options)
      {
		  TransferResult result;
		  DbCommand command = null;
		  object syncRoot;
		  DataTable dataTable;
		  TransferOptions batchOptions;
		  bool lockTaken;
		  TransferResult output;
		  try {
		     syncRoot = a.x();
		     lockTaken = false;
		     try {
		        Monitor.Enter(syncRoot, ref lockTaken);
		        command = PrepareUpsertCommand(table, columns, columnMap, out dataTable, options);
		        batchOptions = options.a();
		        // A negative p becomes 0 here, unlike the temporary-table transfer, which derives
		        // it from U.
		        if(batchOptions.p < 0) {
		           batchOptions.p = 0;
		        }
		        C = a.mF(options);
		        if(C != null) {
		           C.mp(table);
		           C.mO(TempTableHelper.D(columns, columnMap));
		           if(Q != null) {
		           Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Insert Mode] ", "Use the BulkCopy mode to insert data to table {0}", new string[]{C.mA(), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		           }
		        }
		        try {
		           a.mA(table);
		           result = e(command, dataTable, source, columns, columnMap, batchOptions);
		           } finally {
		           a.mQ(table);
		        }
		        } finally {
		        if(lockTaken) {
		           Monitor.Exit(syncRoot);
		        }
		     }
		     } finally {
		     // The command is disposed after the lock is released, including when preparing or
		     // loading throws.
		     if(command != null) {
		        command.Dispose();
		     }
		  }
		  if(result == null) {
		     result = new TransferResult();
		  }
		  output = result;
		  return output;
      }

      protected internal override string BuildCommandText(TableName table, SourceColumn[] columns, int[] columnMap, TransferOptions options) {
		  ParameterCollection<ParameterItem> parameters = new ParameterCollection<ParameterItem>();
		  int index = 0;
		  while(index < columns.Length) {
		     // Parameter numbers follow the position in columns, not the mapped index. For
		     // example, columnMap [2, -1, 0] binds columns[2] to @p1 and columns[0] to @p3,
		     // leaving @p2 unused. columnMap must be at least as long as columns.
		     if(columnMap[index] != -1) {
		        parameters.Add(new ParameterBinding(columns[columnMap[index]].B(), new NamedParameter("@p" + (index + 1))));
		     }
		     index++;
		  }
		  CommandBuilder builder = new CommandBuilder(null);
		  builder.hU(table);
		  builder.hh(parameters);
		  string text = a.mb(builder);
		  return text;
      }

      protected internal override TransferResult UpdateAdapter(DbDataAdapter adapter, DbTransaction transaction, DataTable dataTable) {
		  TransferResult result;
		  if(C == null) {
		     return base.UpdateAdapter(adapter, transaction, dataTable);
		  }
		  try {
		     result = new TransferResult();
		     C.mE(transaction);
		     C.mz(dataTable);
		     // The count is taken before the finally clears the rows. Clearing there means the
		     // same DataTable starts each batch empty, even when C.mz throws.
		     result.A = dataTable.Rows.Count;
		  }
		  finally {
		     dataTable.Rows.Clear();
		  }
		  return result;
      }

       protected internal override void AddRow(DataTable dataTable, object[] values) {
		  dataTable.Rows.Add(values);
      }
	}
}
