/*
 * Writes rows straight into the destination table, with no staging table or merge. Under the
 * provider's lock object it prepares the command, lets ExecuteBatch fill the table between
 * Provider.KF and Provider.KI, and uses a converter for commits when the provider supplies one.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Compression {
  internal sealed class InsertWriter : BatchLoader {

    public InsertWriter(DbProvider provider, ProviderLog log, int size) : base(provider, log, size) {
    }

    /// <summary>
    /// The returned result is never null on success; exceptions propagate after the command is
    /// disposed.
    /// </summary>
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
          // Unlike the staging writer, a negative e is reset to 0 here rather than derived from n.
          if (batchOptions.e < 0) {
            batchOptions.e = 0;
          }
          // The converter receives the destination table and the column set TempTableHelper.v
          // builds from columns and indexes.
          Converter = Provider.VC(options);
          if (Converter != null) {
            Converter.FL(table);
            Converter.FA(TempTableHelper.v(columns, indexes));
            if (Tracer != null) {
              Tracer.b(DbProvider.axx, LogCategory.F.Kx(Provider.KH()).KS("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", Converter.CW());
            }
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
    /// The row count is read before the finally clears the table, and the clear also runs when the
    /// converter throws.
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
        dataTable.Rows.Clear();
      }
    }

    /// <summary>
    /// Rows are added to the DataTable as given, with no provider conversion.
    /// </summary>
    protected internal override void AddRow(DataTable dataTable, object[] row) {
      dataTable.Rows.Add(row);
    }
  }

}
