/*
 * Serves an in-memory rowset. Column descriptions come from schema rows keyed by string names, and
 * values come from a list of row lists. ToSchemaRow writes a PacketHeader into that keyed form,
 * and GetColumns reads it back, filling in defaults for missing keys. Failures become
 * DatabaseException code 20.
 */
using System;

namespace App.Keyed {

  internal sealed class SchemaRowReader : IRowsetResult {
    private ValueList schemaRows;
    private ValueList rows;
    private int position;
    private PacketHeader[] headers;

    public SchemaRowReader(ValueList schemaRows, ValueList rows) {
      this.schemaRows = schemaRows;
      this.rows = rows;
      // Starts before the first row, so MoveNext must be called before GetValue.
      position = -1;
    }//f

    public bool MoveNext() {
      position++;
      // The position keeps rising even past the end. A null row list reads as empty.
      return (rows != null && position < rows.b());
    }//f

    public object GetValue(int index) {
      try {
        ValueList row = (ValueList)rows.b(position);
        // Calling this before MoveNext, or after the last row, uses an invalid position, and the
        // error is rethrown as code 20.
        return row.b(index);
      } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
    }//f

    public ConnectionContext GetMetadata() {
      // No connection context exists for in-memory rows, so callers always receive null.
      ConnectionContext context = null;
      return context;
    }//f

    public PacketHeader[] GetColumns() {
      if (this.headers != null) { return this.headers; }
      int count = schemaRows.b();
      this.headers = new PacketHeader[count];
      for (int index = 0; index < count; index++) {
        PacketHeader header = new PacketHeader();
        FilterItem item = (FilterItem)schemaRows.b(index);
        try {
          header.Label = item.KQ("COLUMN_NAME");
          // Defaults for missing keys: type 231, size 2000, precision equal to the size, scale 0,
          // nullable true, and not read-only or key.
          header.Kind = StringSplitter.E(item.KQ("TDS_TYPE"), (byte)231);
          header.Size = StringSplitter.l(item.KQ("COLUMN_SIZE"), 2000);
          header.Offset = StringSplitter.l(item.KQ("NUMERICPRECISION"), header.Size);
          header.Code = StringSplitter.l(item.KQ("NUMERICSCALE"), 0);
          header.IsCompressed = StringSplitter.R(item.KQ("NULLABLE"), true);
          header.IsEncrypted = StringSplitter.R(item.KQ("ISREADONLY"), false);
          header.IsFinal = StringSplitter.R(item.KQ("ISKEY"), false);
        } catch (ConnectorException e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
        headers[index] = header;
      }
      return this.headers;
    }//f

    public static FilterItem ToSchemaRow(PacketHeader header) {
      FilterItem item = new dUH();
      try {
        item.Pf("COLUMN_NAME", header.Label);
        item.Pf("TDS_TYPE", header.Kind.ToString());
        item.Pf("COLUMN_SIZE", header.Size.ToString());
        item.Pf("NUMERICPRECISION", header.Offset.ToString());
        item.Pf("NUMERICSCALE", header.Code.ToString());
        // Booleans are written with ToString, as True or False, for StringSplitter.R to parse back
        // in GetColumns.
        item.Pf("NULLABLE", header.IsCompressed.ToString());
        item.Pf("ISREADONLY", header.IsEncrypted.ToString());
        item.Pf("ISKEY", header.IsFinal.ToString());
        return item;
      } catch (ConnectorException e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
    }//f

  }  //cls

}   //nmsp
