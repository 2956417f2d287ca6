/*
 * Lists table metadata for a connection string, optionally narrowed by table name and hidden-table
 * choice. It follows the same open, fetch, close, then emit sequence as the column command.
 */
using System;

namespace YouTubeAnalytics {
    class GetTablesCommand : ICommand {
        public string Describe() {
			return "<rsb:info desc='Gets the table descriptors. Uses the internal cache if applicable.'><ns prefix='ado' name='http://www.melmetro.com/ns?AdoOps/'/><input name='" + Connection.CONNECTION_STRING + "' desc='The connection string used to initialize a connection.' req='true'/><input name=sysresults desc='Should the listing be as exactly as it is from sys_tables scripts?' value='TRUE, FALSE' def='TRUE'/><input name='tablename' desc='The tablename used to narrow the results.'/><input name='includinghidden' desc='Determines whether to return the hidden tables.' def='true'/><output name='*:*' desc='The table descriptors.'/></rsb:info>";
		}

        public void Execute(CommandRequest context) {
			Connection conn = new Connection();
			ItemList<IRequestContext> tables = null;

			try {
				// There is no null check here: a missing connection string goes straight to
				// Initialize, and any failure is rewrapped below using the short exception
				// message.
				conn.Initialize(context.GetInputValue(Connection.CONNECTION_STRING));
				if (!conn.IsOpen()) {
					conn.Open();
				}
				// Both flags are parsed with no null check or default, so a missing input yields
				// whatever ValueParser.GetBoolean returns for null.
				bool sysresults = ValueParser.GetBoolean(context.GetInputValue("sysresults"));
				bool includingHidden = ValueParser.GetBoolean(context.GetInputValue("includinghidden"));
				tables = conn.GetTableMetadata(TableScope.EXACTTABLEMETADATA, context.GetInputValue("tablename"), sysresults, includingHidden);
			} catch (Exception e) {
				throw ErrorFactory.GetInvokeException("adoGetTables", "Unable to get table metadata. Error: {0}", ErrorFormatter.GetExceptionMessage(e));
			} finally {
				// A failure in Close replaces any exception from the try or catch.
				try {
					conn.Close();
				} catch (Exception e) {
					throw new ProviderException("adoGetTables", e.Message);
				}
			}

			if (tables != null) {
				// Return results
				foreach (IRequestContext table in tables) {
					context.GetResultSet().AddRow(table);
					// After each added row, control goes back to the request so it can process
					// that row before the next one.
					context.ContinueExecution();
				}
			}

        }
	}

	class GetTablesOperation : GetTablesCommand {
	}
}
