/*
 * Reads a sheet from a shared stream parser and keeps every row it receives, so a later pass can
 * replay them without parsing again. On the first tg it registers with the parser and skips Offset
 * rows. When rows are already held, tg only moves current to just before row Offset. tZ rewinds
 * current, and ClearRows drops the held rows.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class StreamSheetReader : SheetReader {
    private readonly JQl<System.Object[]> rows = new JQl<System.Object[]>();
    public StreamSheetReader(System.String sheet, ReaderOptions options, WYQ parser) : base(sheet, options, parser) {
      this.current = -1;
    }

    public override void tH(System.Object[] row) {
      this.rows.Add(row);
    }

    public override System.Object[] tQ() {
      System.Object[] row = this.rows.Nu(this.current);
      System.Object[] result = row;
      return result;
    }

    public override void tg() {
      bool check = !(0 == this.rows.oc());
      if (!check) {
        this.Parser.n(this.SheetName, this);
        System.Int32 skip;
        for (skip = this.Options.Offset; skip > 0 && this.tX(); skip--) {
        }
      }
      else {
        this.current = this.Options.Offset - 1;
      }
    }

    public override System.Boolean tX() {
      bool available, result;
      // Uses the same MaxRows test as the buffered reader, with current indexing the full list of
      // held rows.
      bool check = this.Options.MaxRows == -1 || this.current + 1 - this.Options.Offset < this.Options.MaxRows;
      if (!check) {
        result = false;
      }
      else {
        available = this.current + 1 < this.rows.oc();
        check = available;
        if (!check) {
          this.ReadBatch();
          available = this.current + 1 < this.rows.oc();
        }

        check = !available;
        if (!check) {
          this.current++;
        }

        result = available;
      }

      return result;
    }

    /// <summary>
    /// Calls Parser.G at most BatchSize times and stops early when it returns false. The count is
    /// of calls, not of rows held.
    /// </summary>
    private void ReadBatch() {
      System.Int32 count = 0;
      while (this.Parser.G()) {
        count++;
        bool more = count < this.Options.BatchSize;
        if (!more) {
          break;
        }
      }
    }

    public override void tZ() {
      this.current = -1;
    }

    public void ClearRows() {
      this.rows.Clear();
    }
  }
}
