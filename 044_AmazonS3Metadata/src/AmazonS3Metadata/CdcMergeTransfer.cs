/*
 * Replaces the merge from staging table to target with a variant that can find a key column and
 * pass it to the merge calls on a. When options.A is set, a.dz runs before the merge, a.wC runs
 * after it succeeds, and a.wQ runs if it fails. Every failure is rethrown after that step.
 */
using System;
using System.Data.Common;

namespace AmazonS3Metadata
{
	internal sealed class CdcMergeTransfer : TempTableTransfer
	{
      public CdcMergeTransfer(BulkCopyHost host, ExecutionLogger logger, int option) : base(host, logger, option)
      {
      }

      protected internal override void MergeStagingRows(TableName stagingTable, TableName targetTable, TransferOptions options) {
         bool useTransaction = options.A;
         if(useTransaction) {
            a.dz();
         }
         try {
            if(options.s) {
               SourceColumn[] columns = a.Av(stagingTable.f(), stagingTable.V(), stagingTable.G());
               string keyColumn = null;
               foreach(SourceColumn column in columns) {
                  // The first column that passes both tests wins. ResponseDecoder.ks compares the
                  // column's name with options.W, and a column qualifies by its own pS flag or
                  // whenever a.m.x is set.
                  if((column.pS() || a.m.x) && ResponseDecoder.ks(column.B(), options.W)) {
                     keyColumn = column.B();
                     break;
                  }
               }
               if(keyColumn == null) {
                  throw new FlattenException("[CDC Destination]", "Cannot find the column: " + options.W);
               }
               // With fzr off, a.y runs before a.H, and both get the same key column, so an
               // exception in a.y means a.H never runs.
               if(options.fzr) {
                  a.j(stagingTable, columns, keyColumn, targetTable, options);
                  } else {
                  a.y(stagingTable, columns, keyColumn, targetTable, options);
                  a.H(stagingTable, columns, keyColumn, targetTable, options);
               }
               } else {
               if(options.fzr) {
                  a.Az(stagingTable, targetTable, options);
                  } else {
                  a.u(stagingTable, targetTable, options);
                  a.K(stagingTable, targetTable, options);
               }
            }
            if(useTransaction) {
               a.wC();
            }
            }catch(System.Exception) {
            if(useTransaction) {
               try {
                  // A failure in a.wQ is only logged. The exception the caller sees is still the
                  // original merge error.
                  a.wQ();
               }
               catch(System.Exception rollbackError) {
                  if(Q != null) {
                  Q.Qk(BulkCopyHost.eja, "[" + a.wn() + "|Q-Id]\t[SQL |Bulk  ] ", "Unable to rollback transaction. Error: " + ResponseDecoder.yp(rollbackError), "SQL ", "Bulk  ");
                  }
               }
            }
            throw;
         }
      }
	}
}
