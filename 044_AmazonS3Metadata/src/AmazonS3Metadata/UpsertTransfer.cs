/*
 * Writes rows into the destination table through a command that a.AA builds together with the
 * DataTable it fills. TransferRows holds the lock on the object from a.x, prepares that command,
 * treats a negative p as 0, and runs the shared loader e between a.mA and a.mQ. It disposes the
 * command afterwards. Unlike the other transfers, it sets up no C, returns null command text, and
 * adds each row through a.Fp.
 */
using System.Data;
using System.Data.Common;
using System.Threading;

namespace AmazonS3Metadata
{
	internal sealed class UpsertTransfer : BulkTransferBase
	{
      public UpsertTransfer(BulkCopyHost host, ExecutionLogger logger, int option) : base(host, logger, option)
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
		        if(batchOptions.p < 0) {
		           // Zero replaces a negative p, as in the insert transfer.
		           batchOptions.p = 0;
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
		  string text = null;
		  return text;
      }

      protected internal override DbCommand PrepareUpsertCommand(TableName table, SourceColumn[] columns, int[] columnMap, out DataTable dataTable, TransferOptions options) {
		  DbCommand command;
		  if(Q != null) {
		  Q.Qk(4, "[" + a.wn() + "|Q-Id]\t[SQL |Transc] ", "Preparing upsert statement.", "SQL ", "Transc");
		  }
		  // The DataTable that a.AA returns through out is the one TransferRows hands to e. Each
		  // batch is filled through AddRow.
		  command = a.AA(table, columns, columnMap, out dataTable);
		  return command;
      }

      protected internal override void AddRow(DataTable dataTable, object[] values) {
		  a.Fp(dataTable, values);
      }
	}
}
