/*
 * Answers a batch whose Ud() is null, which is a select list made only of system function calls.
 * Each function expression is looked up in the SystemFunction registry. Its type info becomes a
 * column header, and its evaluated value is added to a single row. The one-row rowset is then
 * wrapped in a SchemaRowReader and sent through ProcessRequest. Items that are not function
 * expressions are skipped.
 */
using System;

namespace App.Keyed {

  internal class ColumnSchemaHandler : StatementBase {

    public override void Execute(PacketChannel channel, BatchRequest request, object[] parameters) {
      try {
        PacketHeader[] headers;
        ValueList rows, values;
        ConnectionInfo connection;
        int count;
        FunctionExpression call;
        SystemFunction function;
        SqlTypeInfo typeInfo;
        ValueList schema;
        SchemaRowReader reader;

        if (request.b().Ud() == null) {
          headers = new PacketHeader[request.b().Uf().j()];
          rows = new ValueList();
          values = new ValueList();
          connection = channel.dQ("");

          count = 0;
          ExpressionEnumerator<Expression> items = request.b().Uf().W();
          try {
            while (items.MoveNext()) {
              Expression item = items.Current;
              if (item is FunctionExpression) {
                call = (FunctionExpression)item;
                // A name that is not registered stops the whole batch with error 16 before
                // anything is sent.
                function = SystemFunction.Find(item.b());
                if (function != null) {
                  typeInfo = function.GetTypeInfo();
                  headers[count++] = RowsetQueries.J(item.R(), typeInfo.X, (int)typeInfo.o, typeInfo.dhf, typeInfo.dhg, false, false, false);
                  values.Add(SystemFunction.Invoke(connection, call));
                } else { throw new DatabaseException(16, ErrorMessages.an(item.b().ToUpper())); }
              }
            }
          } finally {
            // Disposing in finally releases the enumerator even when a lookup throws partway
            // through the list.
            if (items != null) { ((IDisposable)items).Dispose(); }
          }

          // The values list is added as one row in every case, so the result always has exactly
          // one row, even when no function was found.
          rows.Add(values);
          schema = RowsetQueries.Y(headers, null);
          reader = new SchemaRowReader(schema, rows);
          ProcessRequest(channel, reader, 0, false);
        }

      } catch (DatabaseException e0) {
        // Coded database errors are rethrown unchanged, so the general handler below does not wrap
        // them a second time.
        throw e0;
      } catch (Exception e) { throw new DatabaseException(16, ExceptionFormatter.u(e)); }
    }//f

  }  //cls

}   //nmsp
