/*
 * Exposes a query execution handle as a rowset result. Read and GetValue pass straight to the
 * handle. GetColumns turns the handle's column info into cached PacketHeaders, using
 * TypeInfoFactory and the type options given at construction. Every handle failure is rethrown as
 * DatabaseException code 20.
 */
using System;

namespace App.Keyed {

  internal class RowSetReader : IRowsetResult {
    private IExecutionHandle handle;
    private ColumnInfo[] columns;
    private PacketHeader[] headers;
    private Statement statement;

    private long typeOptions;

    public RowSetReader(Statement statement, IExecutionHandle handle, long typeOptions) {
      this.statement = statement;
      this.handle = handle;
      // Column info is fetched once, up front, so a bad handle fails when the reader is
      // constructed rather than on first use.
      try { columns = this.handle.yf(); } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
      this.typeOptions = typeOptions;
    }//f

    public bool Read() {
      // Any read failure is reported as a DatabaseException with code 20.
      try { return handle.ye(); } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
    }

    public object GetValue(int index) {
      try { return handle.yB(index); } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
    }

    public ConnectionContext GetMetadata() {
      // Without a statement context, an empty ConnectionContext is returned instead of null.
      if (statement != null && statement.Ud() != null) {
        try { return statement.Ud(); } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
      } else { return new ConnectionContext(""); }
    }

    public PacketHeader[] GetColumns() {
      // Headers are built once and reused on later calls. A null column array also caches an empty
      // array.
      if (headers != null) { return headers; }
      if (columns == null) { headers = new PacketHeader[0]; return headers; }
      headers = new PacketHeader[columns.Length];
      for (int index = 0; index < columns.Length; index++) {
        PacketHeader header = new PacketHeader();
        ColumnInfo column = columns[index];
        try {
          string functionName = column.j();
          // A label that begins with a registered function name is blanked. For example, with
          // function COLLATIONNAME and label collationname(x), the upper-cased label starts with
          // the name, so the label becomes empty. The name itself is not upper-cased, so only
          // names stored in upper case can match.
          if (functionName != null && SystemFunction.IsRegistered(functionName)) {
            string upperName = column.l().ToUpper();
            if (upperName.StartsWith(functionName)) { header.Label = ""; } else { header.Label = column.l(); }
          } else { header.Label = column.l(); }
          int dataType = column.m();
          int columnSize = column.b();
          byte precision = (byte)column.v();
          byte scale = (byte)column.h();
          bool nullable = column.As();
          SqlTypeInfo typeInfo = TypeInfoFactory.CreateTypeInfo(dataType, typeOptions, columnSize, precision, scale, nullable);
          header.Kind = typeInfo.X;
          header.Size = (int)typeInfo.o;
          header.Code = typeInfo.dhg;
          header.Offset = typeInfo.dhf;
          // Nullability is stored in IsCompressed. This is the same field SchemaRowReader fills
          // from NULLABLE.
          header.IsCompressed = nullable;
          header.IsEncrypted = column.At();
          header.IsFinal = column.AU();
        } catch (Exception e) { throw new DatabaseException(20, ExceptionFormatter.u(e)); }
        headers[index] = header;
      }
      return headers;
    }

  }   //cls

}   //nmsp
