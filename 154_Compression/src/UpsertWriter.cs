/*
 * Loads rows directly into the destination table using a command and DataTable that Provider.H
 * builds, not text from BuildCommandText. No converter is assigned here, and each row is added
 * through Provider.KU instead of DataTable.Rows.Add.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Compression {
  internal sealed class UpsertWriter : BatchLoader {

    public UpsertWriter(DbProvider provider, ProviderLog log, int size) : base(provider, log, size) {
    }

    public override TransferResult Load(IResultReader source, UriResolver table, ColumnInfo[] columns, int[] indexes, TransferOptions options) {
      TransferResult result = null;
      DbCommand command = null;
      object syncRoot;
      DataTable dataTable;
      TransferOptions batchOptions;
      try {
        syncRoot = Provider.o();
        lock (syncRoot) {
          command = PrepareCommand(table, columns, indexes, out dataTable, options);
          batchOptions = options.i();
          // A negative e is reset to 0, as in InsertWriter.
          if (batchOptions.e < 0) {
            batchOptions.e = 0;
          }

          {
            bool release = true;
            try {
              TempTableHelper.m(Provider, false, options.bfh, Tracer);
              try {
                Provider.KF(table, options);
                result = ExecuteBatch(command, dataTable, source, columns, indexes, batchOptions);
              } finally {
                Provider.KI(table, options);
              }
              TempTableHelper.e(Provider, false, options.bfh, Tracer);
            } catch (System.Exception ex) {
              // Success and the failure handler both pass false, the flag the insert began with.
              TempTableHelper.m(Provider, false, options.bfh, Tracer, ex);
              throw;
            } finally {
              TempTableHelper.l(Provider, release);
            }
          }
        }
      } finally {
        command?.Dispose();
      }
      result ??= new TransferResult();
      return result;
    }

    /// <summary>
    /// Returns null; the PrepareCommand override below takes its command from Provider.H and does
    /// not call this method.
    /// </summary>
    protected internal override string BuildCommandText(UriResolver table, ColumnInfo[] columns, int[] indexes, TransferOptions options) {
      string result = null;
      return result;
    }


    /// <summary>
    /// Both the command and the DataTable its rows are buffered in come from Provider.H for the
    /// given columns and indexes.
    /// </summary>
    protected internal override DbCommand PrepareCommand(UriResolver table, ColumnInfo[] columns, int[] indexes, out DataTable dataTable, TransferOptions options) {

      if (Tracer != null) {
        Tracer.b(4, LogCategory.pp.Kx(Provider.KH()), "Preparing upsert statement.");
      }
      return Provider.H(table, columns, indexes, out dataTable);
    }

    /// <summary>
    /// Each row goes through Provider.KU instead of being appended directly.
    /// </summary>
    protected internal override void AddRow(DataTable dataTable, object[] row) {
      Provider.KU(dataTable, row);
    }

  }

}
