/*
 * Reads a sheet's rows in batches. tg hands this reader to Parser.n and skips Options.Offset rows.
 * Each tX that runs past the buffered rows calls Fill, which clears the buffer and calls Parser.G
 * until BatchSize rows are held or G returns false. tH is the only member that appends to rows.
 * position indexes the current batch, while the inherited current counts rows across all batches
 * and drives the MaxRows limit.
 */
using System;
using System.Net.Sockets;
using System.IO.Compression;
using EvdeFen.ODBCm.Json;
using EvdeFen.ODBCm.Json.Extensions;
using EvdeFen.ODBCm.ADO;

namespace rxo220u {
  internal sealed class BufferedSheetReader : SheetReader {
    private readonly JQl<System.Object[]> rows = new JQl<System.Object[]>();
    private System.Int32 position = -1;
    public BufferedSheetReader(System.String sheet, ReaderOptions options, WYQ parser) : base(sheet, options, parser) {
    }

    public override System.Object[] tQ() {
      System.Object[] row = this.rows.Nu(this.position);
      return row;
    }

    private void Fill() {
      this.position = -1;
      this.rows.Clear();
      System.Boolean more;
      do {
        more = this.rows.oc() < this.Options.BatchSize;
        if (!more) {
          break;
        }

        more = this.Parser.G();
      } while (more);
    }

    private void Skip(System.Int32 count) {
      while (count > 0 && this.tX()) {
        count--;
      }
    }

    public override void tg() {
      this.Parser.n(this.SheetName, this);
      this.Skip(this.Options.Offset);
    }

    public override System.Boolean tX() {
      bool available, result;
      // Skipped rows also advance current, and subtracting Offset cancels them. Example: with
      // Offset 2 and MaxRows 3, rows come at current 2, 3 and 4, and the next call returns false.
      bool check = this.Options.MaxRows == -1 || this.current + 1 - this.Options.Offset < this.Options.MaxRows;
      if (!check) {
        result = false;
      }
      else {
        available = this.position + 1 < this.rows.oc();
        check = available;
        if (!check) {
          this.Fill();
          available = this.position + 1 < this.rows.oc();
        }

        check = !available;
        if (!check) {
          this.position++;
          this.current++;
        }

        result = available;
      }

      return result;
    }

    public override void tZ() {
      this.rows.Clear();
      this.Parser.Y();
    }

    public override void tH(System.Object[] row) {
      this.rows.Add(row);
    }
  }
}
