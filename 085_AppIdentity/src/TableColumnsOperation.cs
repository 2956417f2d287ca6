/*
 * Lists a table's columns, or its pseudo columns, and writes each one as an output row. Any
 * failure during the session work is rewrapped as an "adoGetTableColumns" error, the session is
 * closed in every case, and rows are emitted only after the close.
 */
using System;

namespace App.Identity {
  internal class TableColumnsOperation : IOperation {

    public String GetDescription() {
      String description = "";
      return description;
    }

    public void ExecuteGetTableColumns(RequestContext context) {
      MetadataSession session = new MetadataSession(); RowCollection<ResultRow> rows = null; Boolean listPseudoColumns, systemResults; String connectionId, table;
      try {
        listPseudoColumns = false; systemResults = true;
        connectionId = context.GetInput(MetadataSession.ConnectionInput);
        table = context.GetInput("query:table");
        // The two required inputs are checked here; these exceptions, like any other thrown in the
        // try block, reach the catch and are rewrapped.
        if (connectionId == null) throw new Exception("Connection ID must be specified to get table columns.");
        if (table == null) throw new Exception("The table must be specified to get table columns.");
        session.SetConnectionString(connectionId);
        if(!session.IsOpen()) session.Open();
        // If listpseudocolumns is absent, it keeps its false default, and an absent sysresults
        // keeps true, so a request with neither input gets the standard column listing.
        if(context.GetInput("listpseudocolumns")!=null) listPseudoColumns = FlagParser.Parse(context.GetInput("listpseudocolumns"));
        if(listPseudoColumns) {
          rows = session.GetPseudoColumns(table);
        } else {
          if(context.GetInput("sysresults")!=null) systemResults = FlagParser.Parse(context.GetInput("sysresults"));
          if (systemResults) {
            rows = session.GetColumns(table, nn.ListingMode.Standard, true, false);
          } else {
            // An explicit false for sysresults is rejected, and the catch below still rewraps this
            // error.
            throw new OperationException("getTableColumns", "The sysresults input is deprecated.");
          }
        }
      } catch (Exception ex) {
        throw ErrorFactory.Create("adoGetTableColumns", "Unable to get table columns. {0}", ErrorFormatter.GetMessage(ex));
      } finally {
        try {
          // A failure on close throws from the finally block and replaces any error that is
          // already being raised.
          session.Close();
        } catch (Exception ex) {
          throw new OperationException("adoGetTableColumns", ex.Message);
        }
      }
      if (rows != null) {
        using (RowEnumerator<ResultRow> enumerator = rows.GetRowEnumerator()) {
          while (enumerator.MoveNext()) {
            ResultRow row = enumerator.Current; context.GetOutput().Fill(row); context.PushOutput();
          }
        }
      }
    }
  }
}
