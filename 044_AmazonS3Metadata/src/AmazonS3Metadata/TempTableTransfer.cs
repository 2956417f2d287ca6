/*
 * Loads source rows into a staging table, merges them into the real destination, then drops the
 * staging table. TransferRows runs the whole sequence under the lock on the object from a.x. It
 * builds the staging name, creates the table from source or destination metadata, loads batches
 * through e, then calls the overridable MergeStagingRows. UpdateAdapter and AddRow are the
 * per-batch hooks e uses. The field C, set here, decides how UpdateAdapter writes. Failures are
 * logged and rethrown, while the staging drop and command disposal run in every case.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;

namespace AmazonS3Metadata
{
	internal class TempTableTransfer : BulkTransferBase
	{
      public TempTableTransfer(BulkCopyHost host, ExecutionLogger logger, int option) : base(host, logger, option)
      {
      }

      public override TransferResult TransferRows(TransferSource source, TableName table, SourceColumn[] columns, int[] columnMap, TransferOptions options)
      {
		  TransferResult result = null;
		  DbCommand command = null;
		  TableName tempTable = null;
		  object syncRoot;
		  string suffix;
		  DataTable dataTable;
		  TransferOptions batchOptions;
		  bool lockTaken;
		  System.Exception error;
		  TransferResult output;
		  try {
		     if(Q != null) {
		     Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Begin to transfer rows into the table {0}.", new string[]{table.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		     }
		     syncRoot = a.x();
		     lockTaken = false;
		     try {
		        Monitor.Enter(syncRoot, ref lockTaken);
		        // An options.fzm value that ResponseDecoder.JJ rejects falls back to the fixed
		        // suffix below.
		        suffix = options.fzm;
		        if(!ResponseDecoder.JJ(suffix)) {
		           suffix = "evdefen_d_temp";
		        }
		        // With a second name part the staging table becomes "<V>_<G>_<suffix>", e.g. V
		        // "sales", G "orders" gives "sales_orders_evdefen_d_temp"; without it,
		        // "orders_evdefen_d_temp".
		        if(!ResponseDecoder.JJ(table.V())) {
		           tempTable = new TableName(table.f(), table.V(), table.G() + "_" + suffix);
		           } else {
		           tempTable = new TableName(table.f(), table.V(), table.V() + "_" + table.G() + "_" + suffix);
		        }
		        // The name returned by a.FU is what both branches create, load and later drop.
		        tempTable = a.FU(tempTable, true);
		        // With options.d set, the staging table takes its shape from source.Lz() and each
		        // source column maps to itself. Otherwise a.AQ builds the table from the
		        // destination table, and the caller's columns and columnMap are used.
		        if(options.d) {
		           tempTable = CreateTempTable(tempTable, source.Lz(), options);
		           if(Q != null) {
		           Q.h(BulkCopyHost.p, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by source metadata. ", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		           }
		           command = PrepareUpsertCommand(tempTable, source.Lz(), IdentityIndexes(source.Lz()), out dataTable, options);
		           batchOptions = options.a();
		           if(batchOptions.p < 0) {
		              // A negative p becomes U times 500; for example, U of 4 gives p of 2000.
		              batchOptions.p = batchOptions.U * 500;
		           }
		           C = a.mF(options);
		           if(C != null) {
		              C.mp(tempTable);
		              C.mO(source.Lz());
		              if(Q != null) {
		              Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[]{C.mA(), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		              }
		           }
		           // a.mQ sits in a finally so it pairs with a.mA even when loading throws.
		           try {
		              a.mA(tempTable);
		              result = e(command, dataTable, source, source.Lz(), IdentityIndexes(source.Lz()), batchOptions);
		              } finally {
		              a.mQ(tempTable);
		           }
		           } else {
		           tempTable = a.AQ(table, tempTable, true, options);
		           if(Q != null) {
		           Q.h(BulkCopyHost.p, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created by destination metadata. ", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		           }
		           command = PrepareUpsertCommand(tempTable, columns, columnMap, out dataTable, options);
		           batchOptions = options.a();
		           if(batchOptions.p < 0) {
		              batchOptions.p = batchOptions.U * 500;
		           }
		           C = a.mF(options);
		           if(C != null) {
		              C.mp(tempTable);
		              C.mO(TempTableHelper.D(columns, columnMap));
		              if(Q != null) {
		              Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Use the BulkCopy mode to insert data to temporary table {0}", new string[]{C.mA(), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		              }
		           }
		           try {
		              a.mA(tempTable);
		              result = e(command, dataTable, source, columns, columnMap, batchOptions);
		              } finally {
		              a.mQ(tempTable);
		           }
		        }
		        if(Q != null) {
		        // result.A counts rows loaded into the staging table. The later total message
		        // reuses this number, because the merge yields no count of its own.
		        Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted into the temporary table {1}", new string[]{result == null ? "0" : result.A+"", tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		        }
		        // The merge runs while the lock is still held and only after every batch is
		        // loaded, so it works on the full staging contents.
		        MergeStagingRows(tempTable, table, options);
		        if(Q != null) {
		        Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Merge rows from table {0} to {1}", new string[]{tempTable.S('[',']'), table.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		        }
		        } finally {
		        if(lockTaken) {
		           Monitor.Exit(syncRoot);
		        }
		     }
		     if(Q != null) {
		     Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "{0} row(s) is inserted/updated into the table {1}.", new string[]{result == null ? "0" : result.A+"", table.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		     }
		     }catch(System.Exception ex) {
		     error = ex;
		     if(Q != null) {
		     Q.Qk(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[SQL |Bulk  ] [Temporary Table Mode] ", "Unable to transfer rows. " + ResponseDecoder.yp(error), "SQL ", "Bulk  ");
		     }
		     // The rethrow keeps the original exception, and the finally below still drops the
		     // staging table.
		     throw;
		     } finally {
		     // tempTable is set as soon as the name is built, so a drop is attempted even when
		     // creation or loading failed. The drop runs under a lock on a.x() again, and its
		     // failure is only logged. That way it neither replaces the exception being rethrown
		     // nor fails a run that succeeded.
		     if(tempTable != null) {
		        lock(a.x())
		        try {
		           TempTableHelper.x(a, tempTable);
		           if(Q != null) {
		           Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} is deleted.", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		           }
		           }catch(System.Exception deleteError) {
		           error = deleteError;
		           if(Q != null) {
		           Q.h(BulkCopyHost.p, "[" + a.wn() + "|Q-Id]\t[{2}|{3}] [Temporary Table Mode] ", "Unable to delete the temporary table: {0}. Error: {1}", new string[]{tempTable.S('[',']'), ResponseDecoder.yp(error), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
		           }
		        }
		     }
		     if(command != null) {
		        command.Dispose();
		     }
		  }
		  // A null result from e still produces an empty TransferResult for the caller.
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
		     if(columnMap[index] != -1) {
		        // Parameter names follow the position in columns, so any -1 entry in columnMap
		        // leaves a gap in the @p numbering.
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
		     // Rows are counted and then cleared in the finally, so the DataTable is empty for the
		     // next batch even if C.mz throws.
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

      /// <summary>
      /// Merges stagingTable into targetTable using a.FC when options.v is set and a.Az otherwise.
      /// When options.A is set, a.dz runs first, a.wC runs after success, and a.wQ runs on failure.
      /// A failing a.wQ is logged, and the merge error is rethrown.
      /// </summary>
      protected internal virtual void MergeStagingRows(TableName stagingTable, TableName targetTable, TransferOptions options) {
         bool useTransaction = options.A;
         if(useTransaction) {
            a.dz();
         }
         try {
            if(options.v) {
               a.FC(stagingTable, targetTable, options);
               } else {
               a.Az(stagingTable, targetTable, options);
            }
            if(useTransaction) {
               a.wC();
            }
         }
         catch(System.Exception) {
            if(useTransaction) {
               try {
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

      private TableName CreateTempTable(TableName tempTable, SourceColumn[] columns, TransferOptions options) {
         TableName created;
         try {
             // A failure in the existence check or the drop is only logged, so creation below is
             // still attempted.
             if(TempTableHelper.P(a, tempTable)) {
                TempTableHelper.x(a, tempTable);
             }
             if(Q != null) {
             Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was dropped.", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
             }
         }
         catch(System.Exception) {
             if(Q != null) {
             Q.h(BulkCopyHost.p, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "Unable to drop the temporary table {0}.", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
             }
         }
         // Unlike the drop, a failure in TempTableHelper.i propagates to TransferRows. On success
         // the method returns the same name it was given.
         TempTableHelper.i(a, tempTable, columns, a.mX(false), null, options);
         if(Q != null) {
         Q.h(BulkCopyHost.A, "[" + a.wn() + "|Q-Id]\t[{1}|{2}] [Temporary Table Mode] ", "The temporary table {0} was created.", new string[]{tempTable.S('[',']'), "SQL ", "Bulk  "}, "SQL ", "Bulk  ");
         }
         created = tempTable;
         return created;
      }

      private int[] IdentityIndexes(SourceColumn[] columns) {
		  // Maps each column to itself; for example, three columns give [0, 1, 2]. This lets the
		  // source-metadata branch reuse the helpers that take a columnMap.
		  int[] indexes = new int[columns.Length];
		  int position = 0;
		  while(position < columns.Length) {
		     indexes[position] = position;
		     position++;
		  }
		  int[] result;
		  result = indexes;
		  return result;
      }
	}
}
