/*
 * Replaces the staging-to-destination merge of BulkTempTableWriter and reports IsCdcMode as true,
 * so the merge is bracketed with true. With bfu, it reads the staging table's columns and picks
 * one key column before calling the provider's merge methods.
 */
using System.Data.Common;

namespace Compression {
  internal sealed class CdcTempTableMerger : BulkTempTableWriter {
    public CdcTempTableMerger(DbProvider provider, ProviderLog log, int size) : base(provider, log, size) {
    }

    protected internal override void ApplyMerge(UriResolver tempTable, UriResolver table, TransferOptions options) {
      if (options.bfu) {
        ColumnInfo[] columns = Provider.n(tempTable.m(), tempTable.e(), tempTable.G(), null);
        string keyColumn = null;
        foreach (ColumnInfo column in columns) {
          // A column qualifies when tm() is true, or for every column when options.l is 1. The
          // first qualifying column that StringUtil.HV matches against options.j wins, and if none
          // matches a CodedException is thrown.
          if (column.tm() || options.l == 1) {
            if (StringUtil.HV(column.v(), options.j)) {
              keyColumn = column.v();
              break;
            }
          }
        }
        if (keyColumn == null) {
          throw new CodedException("[CDC Destination]", "Cannot find the column: " + options.j);
        }

        // bfv selects a single provider call; otherwise two calls run in a fixed order, Provider.i
        // after Provider.e in the key branch and Provider.i after Provider.s in the other.
        if (options.bfv) {
          Provider.f(tempTable, columns, keyColumn, table, options);
          return;
        }

        Provider.i(tempTable, columns, keyColumn, table, options);
        Provider.e(tempTable, columns, keyColumn, table, options);
      } else {

        if (options.bfv) {
          Provider.qS(tempTable, table, options);
          return;
        }

        Provider.s(tempTable, table, options);
        Provider.i(tempTable, table, options);
      }
    }

    protected internal override bool IsCdcMode(TransferOptions options) {
      return true;
    }
  }

}
