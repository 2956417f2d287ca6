/*
 * Generates INSERT, UPDATE and DELETE commands for a GoogleBigQueryDataAdapter by building on
 * DbCommandBuilder, returning them typed as GoogleBigQueryCommand. The base builder reads column
 * metadata through GetSchemaTable, quotes names through QuoteIdentifier and names parameters
 * through the GetParameterName overrides. Attaching an adapter subscribes the builder to its
 * RowUpdating event, so commands are supplied while the adapter updates rows. Conflict handling is
 * fixed at OverwriteChanges.
 */
using System;
using System.Data;
using System.Data.Common;
using BigQueryConnector;

namespace System.Data.CData.GoogleBigQuery
{
	/// <example>
	/// This example uses the CData.GoogleBigQuery.GoogleBigQueryCommandBuilder to create a GoogleBigQueryCommand for updates.
	/// <code>
	/// static void InsertGoogleBigQuerytable(string connectionString, DataSet dataSet) {
	///		using(GoogleBigQueryConnection connection = new GoogleBigQueryConnection(connectionString)) {
	///			// Create the adapter and its underlying command.
	///			string sqlSelect = "SELECT * FROM GoogleBigQuerytable";
	///			GoogleBigQueryDataAdapter dataAdapter = new GoogleBigQueryDataAdapter(sqlSelect, connection);
	///
	///			// The CommandBuilder uses the underlying GoogleBigQueryCommand to build InsertCommand.
	///			GoogleBigQueryCommandBuilder cb = new GoogleBigQueryCommandBuilder();
	///			cb.DataAdapter = dataAdapter;
	///			
	///			// Fill the DataSet.
	///			dataAdapter.Fill(dataSet);
	///			
	///			// Insert a new row.
	///			DataRow newRow = dataSet.Tables[0].NewRow();
	///			newRow["Column1"] = "SomeValue";
	///			dataSet.Tables[0].Rows.Add(newRow);
	///			
	///			// Save the inserted rows.
	///			dataAdapter.Update(dataSet);
	///		}
	///	}
	/// </code>
	/// </example>
	public class GoogleBigQueryCommandBuilder : DbCommandBuilder
	{
		/// <summary>
		/// Quote characters come from ConnectorSettings.Current, with "[" and "]" as fallbacks when
		/// no value is configured.
		/// </summary>
		public GoogleBigQueryCommandBuilder()
		{
			QuotePrefix = ConnectorSettings.Current.GetString(ConnectionFeature.QuotePrefix, "[");
			QuoteSuffix = ConnectorSettings.Current.GetString(ConnectionFeature.QuoteSuffix, "]");
		}

		public GoogleBigQueryCommandBuilder(GoogleBigQueryDataAdapter dataAdapter) : this()
		{
			DataAdapter = dataAdapter;
		}

		/// <summary>
		/// Fills the command's parameters through FillDeriveParameters. A null command throws the
		/// exception returned by BigQueryErrors.WrapException. Any exception other than the two
		/// caught below propagates without closing the connection.
		/// </summary>
		public new static void DeriveParameters(GoogleBigQueryCommand command)
		{
			if (command == null)
				throw BigQueryErrors.WrapException(new ArgumentNullException("command"));

			try
			{
				command.FillDeriveParameters();
			}
			catch(OutOfMemoryException)
			{
				// If the command fails with one of these two exceptions, an open connection is
				// closed and the exception is rethrown.
				if(command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
					command.Connection.Close();
				}
				throw;
			}
			catch(StackOverflowException)
			{
				if(command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
					command.Connection.Close();
				}
				throw;
			}
		}

		/// <summary>
		/// Intentionally empty, so generated parameters keep the settings the base builder gave
		/// them; nothing is copied from the schema row.
		/// </summary>
		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
		}

		public override string QuoteIdentifier(string unquotedIdentifier)
		{
			// Backslashes are escaped first so the escapes added for brackets are not doubled. For
			// example, a]b becomes a\]b, which is [a\]b] with the default quotes. Only brackets
			// and backslashes are escaped, whatever quote characters are configured.
			unquotedIdentifier = unquotedIdentifier.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
			return QuotePrefix + unquotedIdentifier + QuoteSuffix;
		}
		
		public override string UnquoteIdentifier(string quotedIdentifier)
		{
			if (String.IsNullOrEmpty(quotedIdentifier))
			{
				return quotedIdentifier;
			}

			// Unquoting only happens when the text starts with a literal "[", whatever QuotePrefix
			// is. Any other text is returned unchanged.
			if (quotedIdentifier[0] == '[')
			{
				quotedIdentifier = quotedIdentifier.Substring(1, quotedIdentifier.Length - 2);
				// This reverses QuoteIdentifier, so [a\]b] becomes a\]b after trimming and then
				// a]b.
				quotedIdentifier = quotedIdentifier.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
			}

			return quotedIdentifier;
		}

		/// <summary>
		/// Hides the base property so callers get the typed adapter. Setting it goes through the
		/// base setter, which calls SetRowUpdatingHandler.
		/// </summary>
		public new GoogleBigQueryDataAdapter DataAdapter
		{
			get
			{
				GoogleBigQueryDataAdapter dataAdapter = (GoogleBigQueryDataAdapter) base.DataAdapter;
				return dataAdapter;
			}
			set
			{
				base.DataAdapter = value;
			}
		}

		/// <summary>
		/// Each Get*Command wrapper casts the command built by the base class to
		/// GoogleBigQueryCommand.
		/// </summary>
		public new GoogleBigQueryCommand GetDeleteCommand()
		{
			GoogleBigQueryCommand deleteCommand = (GoogleBigQueryCommand) base.GetDeleteCommand();
			return deleteCommand;
		}

		public new GoogleBigQueryCommand GetDeleteCommand(bool useColumnsForParameterNames)
		{
			GoogleBigQueryCommand deleteCommand = (GoogleBigQueryCommand) base.GetDeleteCommand(useColumnsForParameterNames);
			return deleteCommand;
		}

		public new GoogleBigQueryCommand GetInsertCommand()
		{
			GoogleBigQueryCommand insertCommand = (GoogleBigQueryCommand) base.GetInsertCommand();
			return insertCommand;
		}

		public new GoogleBigQueryCommand GetInsertCommand(bool useColumnsForParameterNames)
		{
			GoogleBigQueryCommand insertCommand = (GoogleBigQueryCommand) base.GetInsertCommand(useColumnsForParameterNames);
			return insertCommand;
		}

		protected override string GetParameterName(int ordinal)
		{
			string parameterName = "@p" + ordinal;
			return parameterName;
		}

		protected override string GetParameterName(string name)
		{
			string parameterName = "@" + name;
			return parameterName;
		}

		protected override string GetParameterPlaceholder(int ordinal)
		{
			string parameterPlaceholder = GetParameterName(ordinal);
			return parameterPlaceholder;
		}

		/// <summary>
		/// The SchemaOnly and KeyInfo flags request metadata and key columns without reading rows.
		/// The finally block closes the reader even if GetSchemaTable throws.
		/// </summary>
		protected override DataTable GetSchemaTable(DbCommand sourceCommand)
		{
			IDataReader dataReader = sourceCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
			try {
				return dataReader.GetSchemaTable();
			} finally {
				dataReader.Close();
			}
		}

		public new GoogleBigQueryCommand GetUpdateCommand()
		{
			GoogleBigQueryCommand updateCommand = (GoogleBigQueryCommand) base.GetUpdateCommand();
			return updateCommand;
		}

		public new GoogleBigQueryCommand GetUpdateCommand(bool useColumnsForParameterNames)
		{
			GoogleBigQueryCommand updateCommand = (GoogleBigQueryCommand) base.GetUpdateCommand(useColumnsForParameterNames);
			return updateCommand;
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			// If the adapter is the currently stored one, the handler is detached. Any other
			// adapter gets the handler attached.
			if (adapter == base.DataAdapter)
			{
				((GoogleBigQueryDataAdapter) adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}
			else
			{
				((GoogleBigQueryDataAdapter) adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
			}
		}

		/// <summary>
		/// Forwards the event to the base RowUpdatingHandler, which supplies the generated command
		/// for the row being updated.
		/// </summary>
		void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e)
		{
			RowUpdatingHandler(e);
		}

		/// <summary>
		/// Always reports OverwriteChanges, so it does not matter what conflict option a caller
		/// asks for.
		/// </summary>
		public override ConflictOption ConflictOption 
		{
			get 
			{
				ConflictOption conflictOption = System.Data.ConflictOption.OverwriteChanges;
				return conflictOption;
			}
		}
	}
}
