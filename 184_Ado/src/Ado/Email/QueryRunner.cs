/*
 * Runs a query and collects every result row into a RowItem array, storing each value as a string
 * and null as an empty string. RunQueryText parses the text, RunQuery wraps the parsed command,
 * and RunRows executes it and reads the cursor.
 */
using System;

namespace Ado.Email {

	internal class QueryRunner {

		/// <summary>
		/// Runs the given query text and returns one row item for each result row.
		/// </summary>
		public static RowItem[] RunQueryText(string queryText, CommandHost host) {
			RowItem[] t = RunQuery(SqlParser.U(queryText), host);
			return t;
		}

		public static RowItem[] RunQuery(SqlParser command, CommandHost connection) {
			RowItem[] myRow = RunRows(new CommandInitializer(connection, new CommandRequest(command, 1)), connection);
			return myRow;
		}

		public static RowItem[] RunRows(CommandHandle stmt, CommandHost connection) {
			try {
				DataCursor myResult = connection.cf().kh(stmt, new ParameterCache(), 0);
				try {
					ResultList<RowItem> list = new ResultList<RowItem>();
					while (myResult.MoveNext()) {
						RowItem row = DnR.F();
						ColumnInfo[] columns = myResult.GetColumnMetadata();
						for (int index = 0; index < columns.Length; index++) {
							ColumnInfo column = columns[index];
							object value = myResult.GetValue(column.m());
							row.VZ(column.S(), value == null ? "" : value.ToString());
						}
						list.Add(row);
					}
					return list.K();
				} finally {
					// The cursor is closed even when reading fails. Any exception, including one
					// from opening the cursor, is rethrown as an ImapCommandException.
					myResult.CloseAll();
				}
			} catch (Exception ex) {
				throw new ImapCommandException(ex);
			}
		}

	}

}
