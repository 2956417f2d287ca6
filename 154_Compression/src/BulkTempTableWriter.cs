/*
 * Loads rows into a destination table through a staging table. Under the lock object from
 * Provider.o(), it builds a staging-table name from the destination's name parts and creates that
 * table from either the source reader's column metadata or the destination's. It then fills the
 * table batch by batch through ExecuteBatch and calls ApplyMerge to move the rows into the
 * destination, but only if rows were written. Each step is bracketed the same way:
 * TempTableHelper.m before, TempTableHelper.e after success, the exception overload of m on
 * failure, and TempTableHelper.l in finally. The staging table is removed in the outer finally
 * whatever happened. IsCdcMode and ApplyMerge are virtual, so a subclass can change how the merge
 * runs and which flag it is bracketed with.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Compression {
  internal class BulkTempTableWriter : BatchLoader {

    public BulkTempTableWriter(DbProvider provider, ProviderLog log, int size) : base(provider, log, size) {
    }

    /// <summary>
    /// Returns the result of the staging load, so W counts rows written to the staging table, not
    /// rows the merge changed. Any exception is logged and rethrown after the staging table is
    /// cleaned up.
    /// </summary>
    public override TransferResult Load(IResultReader source, UriResolver table, ColumnInfo[] columns, int[] indexes, TransferOptions options) {
      TransferResult result = null;
      DbCommand command = null;
      UriResolver tempTable = null;
      try {
        try {
          if (Tracer != null) {
            Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Begin to transfer rows into the table {0}.", table.m('[', ']'));
          }
          // Naming, creating, loading and merging all run under this one lock. The staging name
          // depends only on the destination and the suffix, so two loads into the same table would
          // otherwise share one staging table.
          object syncRoot = Provider.o();
          lock (syncRoot) {
            string suffix = options.O;
            // Falls back to a fixed suffix when StringUtil.Ts returns true for the configured one.
            if (StringUtil.Ts(suffix)) {
              suffix = "evdefen_d_temp";
            }
            string tempName;
            // Example: with e() giving "sales", G() giving "orders" and suffix "tmp", the name is
            // "sales_orders_tmp"; when Ts is true for e(), it is "orders_tmp".
            if (StringUtil.Ts(table.e())) {
              tempName = table.G() + "_" + suffix;
            } else {
              tempName = table.e() + "_" + table.G() + "_" + suffix;
            }
            tempTable = UriResolver.y(table.m(), table.e(), tempName).D();
            tempTable = Provider.KC(tempTable, true);
            // With bfo set, the staging table's shape comes from the source reader's columns
            // rather than from the destination, and the caller's columns and indexes are not used
            // in this branch.
            if (options.bfo) {
              ColumnInfo[] sourceColumns = source.It();
              ColumnInfo[] tempColumns = TempTableHelper.m(sourceColumns, Provider);
              {
                bool release = true;
                try {
                  // Creation passes true as the second argument to m and e, while the load steps
                  // below pass false.
                  TempTableHelper.m(Provider, true, options.bfh, Tracer);
                  tempTable = RecreateTempTable(tempTable, tempColumns, options);
                  TempTableHelper.e(Provider, true, options.bfh, Tracer);
                } catch (System.Exception ex) {
                  TempTableHelper.m(Provider, true, options.bfh, Tracer, ex);
                  throw;
                } finally {
                  TempTableHelper.l(Provider, release);
                }
              }
              if (Tracer != null) {
                Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "The temporary table {0} was created by source metadata. ", tempTable.m('[', ']'));
              }
              // The staging columns are derived from the source one to one, so each column maps to
              // itself: three columns give indexes {0, 1, 2}.
              command = PrepareCommand(tempTable, tempColumns, SequentialIndexes(tempColumns), out var dataTable, options);
              var batchOptions = options.i();
              // A negative e is replaced by n * 500 (for example, n = 4 gives 2000); a zero or
              // positive e is kept.
              if (batchOptions.e < 0) {
                batchOptions.e = batchOptions.n * 500;
              }
              // When VC returns a converter, CommitRows hands each batch to it instead of the base
              // adapter path.
              Converter = Provider.VC(options);
              if (Converter != null) {
                Converter.FL(tempTable);
                Converter.FA(tempColumns);
                if (Tracer != null) {
                  Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", Converter.CW());
                }
              }

              {
                bool release = true;
                try {
                  TempTableHelper.m(Provider, false, options.bfh, Tracer);
                  try {
                    // KI sits in a finally so it runs after KF even when ExecuteBatch throws.
                    Provider.KF(tempTable, options);
                    result = ExecuteBatch(command, dataTable, source, tempColumns, SequentialIndexes(tempColumns), batchOptions);
                  } finally {
                    Provider.KI(tempTable, options);
                  }
                  TempTableHelper.e(Provider, false, options.bfh, Tracer);
                } catch (System.Exception ex) {
                  TempTableHelper.m(Provider, false, options.bfh, Tracer, ex);
                  throw;
                } finally {
                  TempTableHelper.l(Provider, release);
                }
              }
            } else {

              {
                bool release = true;
                try {
                  TempTableHelper.m(Provider, true, options.bfh, Tracer);
                  // Without bfo, Provider.S builds the staging table from the destination table,
                  // and its return value replaces tempTable.
                  tempTable = Provider.S(table, tempTable, true, options);
                  TempTableHelper.e(Provider, true, options.bfh, Tracer);
                } catch (System.Exception ex) {
                  TempTableHelper.m(Provider, true, options.bfh, Tracer, ex);
                  throw;
                } finally {
                  TempTableHelper.l(Provider, release);
                }
              }
              if (Tracer != null) {
                Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "The temporary table {0} was created by destination metadata. ", tempTable.m('[', ']'));
              }
              // The staging table mirrors the destination here, so the caller's columns and
              // indexes apply to it unchanged.
              command = PrepareCommand(tempTable, columns, indexes, out var dataTable, options);
              var batchOptions = options.i();
              if (batchOptions.e < 0) {
                batchOptions.e = batchOptions.n * 500;
              }
              Converter = Provider.VC(options);
              if (Converter != null) {
                Converter.FL(tempTable);
                Converter.FA(TempTableHelper.v(columns, indexes));
                if (Tracer != null) {
                  Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Use the BulkCopy mode to insert data to temporary table {0}", Converter.CW());
                }
              }

              {
                bool release = true;
                try {
                  TempTableHelper.m(Provider, false, options.bfh, Tracer);
                  try {
                    Provider.KF(tempTable, options);
                    result = ExecuteBatch(command, dataTable, source, columns, indexes, batchOptions);
                  } finally {
                    Provider.KI(tempTable, options);
                  }
                  TempTableHelper.e(Provider, false, options.bfh, Tracer);
                } catch (System.Exception ex) {
                  TempTableHelper.m(Provider, false, options.bfh, Tracer, ex);
                  throw;
                } finally {
                  TempTableHelper.l(Provider, release);
                }
              }
            }
            if (Tracer != null) {
              Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "{0} row(s) is inserted into the temporary table {1}", result?.W == null ? "0" : result?.W.ToString(), tempTable.m('[', ']'));
            }

            // The merge is skipped when ExecuteBatch gave no result or a count of zero or less, so
            // an empty source leaves the destination untouched.
            if ((result == null) || result!.W <= 0) {
              if (Tracer != null) {
                Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "No changes found in source table. Skip merging rows.");
              }
            } else {
              // IsCdcMode is false in this class and true in CdcTempTableMerger, so only there is
              // the merge bracketed with true.
              bool mergeInTransaction = IsCdcMode(options);
              {
                bool release = true;
                try {
                  TempTableHelper.m(Provider, mergeInTransaction, options.bfh, Tracer);
                  ApplyMerge(tempTable, table, options);
                  TempTableHelper.e(Provider, mergeInTransaction, options.bfh, Tracer);
                } catch (System.Exception ex) {
                  TempTableHelper.m(Provider, mergeInTransaction, options.bfh, Tracer, ex);
                  throw;
                } finally {
                  TempTableHelper.l(Provider, release);
                }
              }
              if (Tracer != null) {
                Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Merge rows from table {0} to {1}", tempTable.m('[', ']'), table.m('[', ']'));
              }
            }
          }
          // The count reported here is the staging row count from result.
          if (Tracer != null) {
            Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "{0} row(s) is inserted/updated into the table {1}.", result?.W == null ? "0" : result?.W.ToString(), table.m('[', ']'));
          }
        } catch (System.Exception ex) {
          if (Tracer != null) {
            Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Unable to transfer rows. " + StringUtil.yF(ex));
          }
          throw;
        }
      } finally {
        // tempTable stays null only if something failed before the name was built; otherwise
        // cleanup runs under the same lock object.
        if (tempTable != null) {
          lock (Provider.o())
          try {
            {
              bool release = true;
              try {
                TempTableHelper.m(Provider, true, options.bfh, Tracer);
                TempTableHelper.G(Provider, tempTable);
                TempTableHelper.e(Provider, true, options.bfh, Tracer);
              } catch (System.Exception ex) {
                TempTableHelper.m(Provider, true, options.bfh, Tracer, ex);
                throw;
              } finally {
                TempTableHelper.l(Provider, release);
              }
            }
            if (Tracer != null) {
              Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "The temporary table {0} is deleted.", tempTable.m('[', ']'));
            }
          } catch (System.Exception ex) {
            if (Tracer != null) {
              Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Unable to delete the temporary table: {0}. Error: {1}", tempTable.m('[', ']'), StringUtil.yF(ex));
            }
          }
        }
        if (command != null) {
          command.Dispose();
        }
      }
      // The null check makes a successful call return a result even when ExecuteBatch returned
      // null; failed calls never reach this line.
      result ??= new TransferResult();
      return result;
    }


    protected internal override string BuildCommandText(UriResolver table, ColumnInfo[] columns, int[] indexes, TransferOptions options) {
      var list = new IExpressionList<EntityProperty>();
      for (int i = 0; i < columns.Length; i++) {
        if (indexes[i] == -1) {
          continue;
        }
        list.Add(new EntityTypeMarker(columns[indexes[i]].v(), new ConstantExpression("@p" + (i + 1))));
      }

      var statement = new SqlStatement(null);
      statement.WR(table);
      statement.WV(list);
      string result = Provider.VS(statement);
      return result;
    }

    /// <summary>
    /// Without a converter, the base adapter commit is used. Otherwise the batch goes to the
    /// converter with the caller's transaction, and the row count is taken before the rows are
    /// cleared.
    /// </summary>
    protected internal override TransferResult CommitRows(DbDataAdapter adapter, DbTransaction transaction, DataTable dataTable) {
      if (Converter == null) {
        return base.CommitRows(adapter, transaction, dataTable);
      }
      try {
        TransferResult result = new TransferResult();
        Converter.Ft(transaction);
        Converter.FZ(dataTable);
        result.W = dataTable.Rows.Count;
        return result;
      } finally {
        // Clearing in finally means the same DataTable starts empty whether the converter call
        // succeeds or throws.
        dataTable.Rows.Clear();
      }
    }

    protected internal override void AddRow(DataTable dataTable, object[] values) {
      dataTable.Rows.Add(values);
    }


    /// <summary>
    /// Returns false here; this value becomes the flag the merge step is bracketed with.
    /// </summary>
    protected internal virtual bool IsCdcMode(TransferOptions options) {
      bool cdcMode = false;
      return cdcMode;
    }


    /// <summary>
    /// bfw selects Provider.qH over Provider.qS for moving staging rows into the destination.
    /// </summary>
    protected internal virtual void ApplyMerge(UriResolver tempTable, UriResolver table, TransferOptions options) {
      if (options.bfw) {
        Provider.qH(tempTable, table, options);
      } else {
        Provider.qS(tempTable, table, options);
      }
    }

    /// <summary>
    /// The existence check and the removal are best effort: a failure there is logged at the axw
    /// level and swallowed, and creation through TempTableHelper.W still runs.
    /// </summary>
    private UriResolver RecreateTempTable(UriResolver tempTable, ColumnInfo[] columns, TransferOptions options) {
      try {
        if (TempTableHelper.e(Provider, tempTable)) {
          TempTableHelper.G(Provider, tempTable);
        }
        if (Tracer != null) {
          Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "The temporary table {0} was dropped.", tempTable.m('[', ']'));
        }
      } catch (System.Exception) {
        if (Tracer != null) {
          Tracer.b(DbProvider.axw, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "Unable to drop the temporary table {0}.", tempTable.m('[', ']'));
        }
      }
      // The fourth argument is Provider.VM(false) when bfr is set and an empty string otherwise.
      TempTableHelper.W(Provider, tempTable, columns, options.bfr ? Provider.VM(false) : "", null, options);
      if (Tracer != null) {
        Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Temporary Table Mode]"), "The temporary table {0} was created.", tempTable.m('[', ']'));
      }
      return tempTable;
    }

    /// <summary>
    /// Builds the identity mapping 0..n-1; an empty column array gives an empty array.
    /// </summary>
    private int[] SequentialIndexes(ColumnInfo[] columns) {
      int[] array = new int[columns.Length];
      for (int i = 0; i < columns.Length; i++) {
        array[i] = i;
      }
      return array;
    }
  }

}
