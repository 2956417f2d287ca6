/*
 * Builds insert, update and delete commands for an Active Directory data adapter from the schema
 * of its select command, on top of DbCommandBuilder. The constructor reads the quote characters
 * from the connection options, and QuoteIdentifier and UnquoteIdentifier add and strip them.
 * Attaching an adapter hooks this builder to the adapter's RowUpdating event, so generated
 * commands are supplied while rows are written. Parameters are named @p plus an ordinal, or @ plus
 * a column name.
 */
using System;
using System.Data.Common;
using QueryRewriting;

namespace System.Data.CData.ActiveDirectory {
	/// <summary>
	/// ActiveDirectorySchemal records and automatically generates commands upon those records.
	/// </summary>
	public class ActiveDirectoryCommandBuilder : System.Data.Common.DbCommandBuilder {
		// The following properties are set in the Constructor to ensure the correct quote 
		// character is used for specific ADO.Net Data Providers that do not accurately  
		// expose the correct character through the DbConnection.QuoteIdentifier/UnQuoteIdentifier methods.
		public ActiveDirectoryCommandBuilder() : base() {
			// Square brackets are used when the options give no quote characters.
			this.QuotePrefix = LdapConnectionFactory.Options.GetValue(ConnectionFlag.QuotePrefix, "[");
			this.QuoteSuffix = LdapConnectionFactory.Options.GetValue(ConnectionFlag.QuoteSuffix, "]");
		}

		public ActiveDirectoryCommandBuilder(ActiveDirectoryDataAdapter dataAdapter) : this() {
			// Assigning through the property makes the base call SetRowUpdatingHandler, which
			// subscribes to the adapter's RowUpdating event.
			this.DataAdapter = dataAdapter;
		}

		/// <summary>
		/// Fills the command's parameter collection through FillDeriveParameters; a null command
		/// throws a wrapped ArgumentNullException.
		/// </summary>
		public static void DeriveParameters(ActiveDirectoryCommand command) {
			if (null == command) {
				throw ExceptionFactory2.WrapException(new ArgumentNullException("command"));
			}

			try {
				command.FillDeriveParameters();
			} catch (OutOfMemoryException) {
				// Both catch blocks close an open connection and then rethrow the exception, so
				// the caller gets the error.
				if ((null != command) && (null != command.Connection) && (ConnectionState.Open == command.Connection.State)) {
					command.Connection.Close();
				}
				throw;
			} catch (StackOverflowException) {
				if ((null != command) && (null != command.Connection) && (ConnectionState.Open == command.Connection.State)) {
					command.Connection.Close();
				}
				throw;
			}
		}

		/// <summary>
		/// Left empty, so parameters keep only the settings the base builder gives them.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
		}

		public override string QuoteIdentifier(string unquoted) {
			// Backslashes are doubled before brackets are escaped, so the backslashes added for
			// brackets are not doubled again; a]b becomes a\]b, then [a\]b] with the default
			// quotes.
			unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[" ).Replace( "]", "\\]" );
			string result = QuotePrefix + unquoted + QuoteSuffix;
			return result;
		}

		public override string UnquoteIdentifier(string quoted) {
			string unquotedIdentifier;
			if (!string.IsNullOrEmpty(quoted)) {
				// Only text starting with '[' is changed: the first and last characters are
				// dropped and escapes are undone, so [a\]b] gives back a]b. Null, empty or
				// unbracketed text is returned unchanged.
				if ('[' == quoted[0]) {
					quoted = quoted.Substring(1, quoted.Length - 2);
					quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
				}
				unquotedIdentifier = quoted;
			} else {
				unquotedIdentifier = quoted;
			}
			return unquotedIdentifier;
		}

		public new ActiveDirectoryDataAdapter DataAdapter {
			get {
				return (ActiveDirectoryDataAdapter)base.DataAdapter;
			}
			set {
				base.DataAdapter = value;
			}
		}

		public new ActiveDirectoryCommand GetDeleteCommand() {
			return (ActiveDirectoryCommand)base.GetDeleteCommand();
		}

		public new ActiveDirectoryCommand GetDeleteCommand(bool useColumnsForParameterNames) {
			return (ActiveDirectoryCommand)base.GetDeleteCommand(useColumnsForParameterNames);
		}

		public new ActiveDirectoryCommand GetInsertCommand() {
			return (ActiveDirectoryCommand)base.GetInsertCommand();
		}

		public new ActiveDirectoryCommand GetInsertCommand(bool useColumnsForParameterNames) {
			return (ActiveDirectoryCommand)base.GetInsertCommand(useColumnsForParameterNames);
		}

		protected override string GetParameterName(int ordinal) {
			string result = "@p" + ordinal;
			return result;
		}

		protected override string GetParameterName(string name) {
			string result = "@" + name;
			return result;
		}

		protected override string GetParameterPlaceholder(int ordinal) {
			string result = GetParameterName(ordinal);
			return result;
		}

		protected override DataTable GetSchemaTable(DbCommand srcCommand) {
			// SchemaOnly with KeyInfo returns column and key metadata without reading rows;
			// finally closes the reader even if GetSchemaTable throws.
			IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
			try {
				return dataReader.GetSchemaTable();
			} finally {
				dataReader.Close();
			}
		}

		public new ActiveDirectoryCommand GetUpdateCommand() {
			return (ActiveDirectoryCommand)base.GetUpdateCommand();
		}

		public new ActiveDirectoryCommand GetUpdateCommand(bool useColumnsForParameterNames) {
			return (ActiveDirectoryCommand)base.GetUpdateCommand(useColumnsForParameterNames);
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
			// The base calls this with the adapter it still holds when that adapter is being
			// replaced, so the handler is removed. Any other adapter is being attached and gets
			// the handler.
			if (adapter == base.DataAdapter) {
				((ActiveDirectoryDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
			} else {
				((ActiveDirectoryDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
			}
		}

		private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
			// The base handler puts the generated command on the row being updated.
			RowUpdatingHandler(e);
		}

		override public System.Data.ConflictOption ConflictOption {
			get {
				// The getter ignores any value set through the base setter.
				return System.Data.ConflictOption.OverwriteChanges;
			}
		}

	}
}
