/*
 * Reads only the rows of a parsed range by wrapping a BufferedSheetReader for its sheet. The inner
 * reader gets only the batch size, so it applies no offset or row limit of its own. This class
 * applies the range start, the caller's offset and the range's row count. inner.tg hands the inner
 * reader to the parser, so rows go to it and tH here ignores them.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class RangeSheetReader : SheetReader {
    private readonly RangeReference reference;
    private readonly BufferedSheetReader inner;
    public RangeSheetReader(RangeReference range, ReaderOptions options, WYQ parser) : base(range.SheetName, options, parser) {
      this.reference = range;
      ReaderOptions innerOptions = new ReaderOptions();
      innerOptions.BatchSize = options.BatchSize;
      bool check = range.Range.EndRow != -1;
      if (!check) {
      }
      else {
        // Example: rows 3 to 7 give a limit of 5. An EndRow of -1 keeps rowLimit at -1, which
        // means no limit.
        this.rowLimit = range.Range.EndRow - range.Range.StartRow + 1;
      }

      this.startRow = range.Range.StartRow;
      this.inner = new BufferedSheetReader(range.SheetName, innerOptions, parser);
    }

    public override System.Object[] tQ() {
      System.Object[] row = this.inner.tQ();
      System.Object[] result;
      bool check = !this.reference.Valid;
      if (!check) {
        result = row;
      }
      else {
        result = row;
      }

      return result;
    }

    public override void tg() {
      this.inner.tg();
      System.Int32 firstRow = 1;
      bool check = this.inner.tP() == null;
      if (!check) {
        firstRow = this.inner.tP().j;
      }

      // The first row comes from the inner dimension, or is 1 when there is none. Example: start
      // row 5 and first row 2 skip 3 rows.
      System.Int32 toSkip = this.startRow - firstRow;
      while (toSkip > 0 && this.inner.tX()) {
        toSkip--;
      }

      System.Int32 offset;
      check = !(this.Options.Offset > 0);
      if (!check) {
        for (offset = this.Options.Offset; offset > 0 && this.inner.tX(); offset--) {
        }
      }

      this.rowsRead = 0;
    }

    public override System.Boolean tX() {
      // rowsRead is counted before the check, so with a limit of 5 the sixth call returns false.
      this.rowsRead++;
      bool available;
      bool check = this.rowLimit == -1 || !(this.rowsRead > this.rowLimit);
      if (!check) {
        available = false;
      }
      else {
        available = this.inner.tX();
      }

      return available;
    }

    public override void tZ() {
      this.inner.tZ();
    }

    public override void tH(System.Object[] row) {
    }

    public override WYd tP() {
      WYd range = this.inner.tP();
      return range;
    }

    public override ColumnInfo[] tt() {
      ColumnInfo[] columns = this.inner.tt();
      return columns;
    }

    private System.Int32 rowsRead = 0;
    private System.Int32 rowLimit = -1;
    private System.Int32 startRow = 0;
  }
}
