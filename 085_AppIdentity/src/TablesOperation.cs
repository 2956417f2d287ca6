/*
 * Returns table descriptors for a connection. The metadata XML describes the inputs, and the
 * execute method opens a session, fetches the tables, closes the session and pushes one output row
 * per table.
 */
using System;

namespace App.Identity {
  internal class TablesOperation : IOperation {

    public String GetTablesDescription() {
      String description = "<rsb:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix='ado' name='http://ops.example/ns?AdoOps/'/><input name='" + MetadataSession.ConnectionInput + "' desc='The connection string used to initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></rsb:info>"; return description;
    }

    public void ExecuteGetTables(RequestContext context) {
      MetadataSession session = new MetadataSession(); RowCollection<ResultRow> rows = null; Boolean systemResults, includeHidden;
      try {
        session.SetConnectionString(context.GetInput(MetadataSession.ConnectionInput));
        if(!session.IsOpen()) session.Open();
        // Unlike the column listing, both flags are passed to FlagParser without first checking
        // whether the inputs are present.
        systemResults = FlagParser.Parse(context.GetInput("sysresults")); includeHidden = FlagParser.Parse(context.GetInput("includinghidden"));
        // The tablename input is passed on as given, including null.
        rows = session.GetTables(TableListingMode.Standard, context.GetInput("tablename"), systemResults, includeHidden);
      } catch (Exception ex) {
        throw ErrorFactory.Create("adoGetTables", "Unable to get table metadata. Error: {0}", ErrorFormatter.GetFullMessage(ex));
      } finally {
        try {
          session.Close();
        } catch (Exception closeError) {
          // A close failure replaces any error that is already propagating from the catch.
          throw new OperationException("adoGetTables", closeError.Message);
        }
      }
      if (rows != null) {
        using (RowEnumerator<ResultRow> enumerator = rows.GetRowEnumerator()) {
          while (enumerator.MoveNext()) {
            // Each row fills the output record, which is then pushed; nothing is emitted if the
            // fetch threw.
            ResultRow row = enumerator.Current; context.GetOutput().Fill(row); context.PushOutput();
          }
        }
      }
    }
  }
}
