/*
 * Lists a table's columns for a connection string. It checks the connection and table inputs,
 * opens a Connection, and fetches either the columns with pseudocolumns or the plain SHOWCOLUMNS
 * listing. It then closes the connection and emits rows. Any failure while fetching is rewrapped
 * as an invoke exception carrying the full message. Rows are added to the result set one at a
 * time, and ContinueExecution is called after each.
 */
using System;

namespace YouTubeAnalytics {
    class GetTableColumnsCommand : ICommand {
        public string Describe() {
			return "<rsb:info desc='Gets the column descriptors for the given table.'><ns prefix='ado' name='http://www.melmetro.com/ns?AdoOps/'/> <input name='" + Connection.CONNECTION_STRING + "' desc='The connection string used to initialize a connection.' req='true'/><input name='query:table' desc='The tablename used to narrow the results.'/><input name='sysresults' type='combo' values='TRUE, FALSE' def='TRUE'/><input name='listpseudocolumns' desc='Determines whether to list the pseudocolumns even if there are no more than columns defined.' values='True, False' def='false' /><output name='*:*' desc='The table column.'/></rsb:info>";
		}

        public void Execute(CommandRequest context) {
			Connection conn = new Connection();
			ItemList<IRequestContext> columns = null;

			try {
				bool listPseudo = false;
				bool sysresults = true;

				// Connection ID is required
				string connId = context.GetInputValue(Connection.CONNECTION_STRING);

				// Check inputs
				string table = context.GetInputValue("query:table");
				// These throws are caught below and rewrapped, so callers see the "Unable to get
				// table columns" message.
				if (connId == null) {
					throw new Exception("Connection ID must be specified to get table columns.");
				}
				if (table == null) {
					throw new Exception("The table must be specified to get table columns.");
				}

				conn.Initialize(connId);
				if (!conn.IsOpen()) {
					conn.Open();
				}
				
				// listpseudocolumns takes priority: when it is true, sysresults is never read.
				if (context.GetInputValue("listpseudocolumns") != null) {
					listPseudo = ValueParser.GetBoolean(context.GetInputValue("listpseudocolumns"));
				}
				if (listPseudo) {
					columns = conn.GetColumnsWithPseudocolumns(table);
				} else {
					if (context.GetInputValue("sysresults") != null) {
						sysresults = ValueParser.GetBoolean(context.GetInputValue("sysresults"));
					}
					// sysresults defaults to true when absent. Passing false explicitly fails with
					// a deprecation error, which is itself rewrapped by the catch.
					if (sysresults) {
						columns = conn.GetColumns(table, TableOptions.TableKind.SHOWCOLUMNS, true, false);
					} else {
						throw new ProviderException("getTableColumns", "The sysresults input is deprecated.");
					}
				}


			} catch (Exception e) {
				throw ErrorFactory.GetInvokeException("adoGetTableColumns", "Unable to get table columns. {0}", ErrorFormatter.GetFullExceptionMessage(e));
			} finally {
				// Close runs even after a failure. If Close throws, its ProviderException replaces
				// any exception already thrown from the try or catch.
				try {
					conn.Close();
				} catch (Exception e) {
					throw new ProviderException("adoGetTableColumns", e.Message);
				}
			}

			// Rows are emitted only after the connection has been closed. columns stays null if
			// the fetch failed, but that path has already thrown.
			if (columns != null) {
				// Return results
				foreach (IRequestContext info in columns) {
					context.GetResultSet().AddRow(info);
					context.ContinueExecution();
				}
			}
		}
    }

	class GetTableColumnsOperation : GetTableColumnsCommand {
	}
}
