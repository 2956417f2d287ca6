/*
 * Builds INSERT, UPDATE and DELETE commands for a ServiceNow data adapter on top of
 * DbCommandBuilder, narrowing the base results to ServiceNowCommand. The base class reads column
 * and key metadata through GetSchemaTable. It names parameters "@p" plus an ordinal, and uses
 * those same names as placeholders in the SQL text. Identifiers are wrapped in the configured
 * quote characters, with brackets and backslashes inside them escaped.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using QueryRewriting;

namespace System.Data.CData.ServiceNow
{
	public class ServiceNowCommandBuilder : DbCommandBuilder
{
	public ServiceNowCommandBuilder()
	{
		// Quote characters come from connector settings and default to "[" and "]" when no setting
		// is given.
		base.QuotePrefix = OperationRegistry.ConnectorSettings.GetString(ConnectionFeature.QuotePrefix, "[");
		base.QuoteSuffix = OperationRegistry.ConnectorSettings.GetString(ConnectionFeature.QuoteSuffix, "]");
	}

	public ServiceNowCommandBuilder(ServiceNowDataAdapter dataAdapter) : this()
	{
		DataAdapter = dataAdapter;
	}

	public static void DeriveParameters(ServiceNowCommand command)
	{
		if (command == null)
		{
			// The ArgumentNullException is passed through ServiceNowMessages.WrapException before
			// it is thrown.
			throw ServiceNowMessages.WrapException(new ArgumentNullException("command"));
		}

		// On these two exceptions an open connection is closed and the exception is rethrown.
		try {
			command.FillDeriveParameters();
		} catch (OutOfMemoryException) {
			if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
				command.Connection.Close ();
			}
			throw;
		} catch (StackOverflowException) {
			if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
				command.Connection.Close ();
			}
			throw;
		}
	}

	protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause)
	{ }

	public override string QuoteIdentifier(string unquoted)
	{
		// Backslashes are escaped first so the backslashes added for brackets are not doubled;
		// with the default quotes, a]b becomes [a\]b].
		unquoted = unquoted.Replace("\\", "\\\\")
				           .Replace("[", "\\[")
				           .Replace("]", "\\]");
		string quoted = QuotePrefix + unquoted + QuoteSuffix;

		return quoted;
	}

	public override string UnquoteIdentifier(string quoted)
	{
		// An input that does not start with '[' is returned unchanged.
		if (string.IsNullOrEmpty(quoted))
			return quoted;
		if (quoted[0] == '[')
		{
			// strip first and last character
			quoted = quoted.Substring(1, quoted.Length - 2);

			// This reverses QuoteIdentifier; for example, [a\]b] becomes a\]b after stripping and
			// then a]b.
			quoted = quoted.Replace("\\[", "[")
						   .Replace("\\]", "]")
						   .Replace("\\\\", "\\");
		}
		return quoted;
	}

	new public ServiceNowDataAdapter DataAdapter
	{
		get 
		{
			return (ServiceNowDataAdapter) base.DataAdapter;
		}
		set
		{
			base.DataAdapter = value;
		}
	}

	new public ServiceNowCommand GetDeleteCommand()
	{
		return (ServiceNowCommand) base.GetDeleteCommand();
	}

	new public ServiceNowCommand GetDeleteCommand(bool useColumnsForParameterNames)
	{
		return (ServiceNowCommand) base.GetDeleteCommand(useColumnsForParameterNames);
	}

	new public ServiceNowCommand GetInsertCommand()
	{
		return (ServiceNowCommand) base.GetInsertCommand();
	}

	new public ServiceNowCommand GetInsertCommand(bool useColumnsForParameterNames)
	{
		return (ServiceNowCommand) base.GetInsertCommand(useColumnsForParameterNames);
	}

	protected override string GetParameterName(int ordinal)
	{
		return "@p" + ordinal;
	}

	protected override string GetParameterName(string name)
	{
		return "@" + name;
	}

	protected override string GetParameterPlaceholder(int ordinal)
	{
		// The placeholder equals the parameter name, so "@p1" in the SQL text binds to the
		// parameter named "@p1".
		return GetParameterName(ordinal);
	}

	protected override DataTable GetSchemaTable(DbCommand srcCommand)
	{
		// KeyInfo asks for key columns, which the base builder needs to build WHERE clauses; the
		// finally block closes the reader even if reading the schema fails.
		IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
		try
		{
			return reader.GetSchemaTable();
		}
		finally
		{
			reader.Close();
		}
	}

	new public ServiceNowCommand GetUpdateCommand()
	{
		return (ServiceNowCommand) base.GetUpdateCommand();
	}

	new public ServiceNowCommand GetUpdateCommand(bool useColumnsForParameterNames)
	{
		return (ServiceNowCommand) base.GetUpdateCommand(useColumnsForParameterNames);
	}

	protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
	{
		// The base DataAdapter setter calls this with the outgoing adapter while it is still
		// stored, which unsubscribes it. It then calls this with the incoming adapter, which
		// subscribes it.
		if (adapter == base.DataAdapter)
		{
			((ServiceNowDataAdapter) adapter).RowUpdating -= OnRowUpdatingHandler;
		}
		else
		{
			((ServiceNowDataAdapter) adapter).RowUpdating += OnRowUpdatingHandler;
		}
	}

	private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e)
	{
		RowUpdatingHandler(e);
	}

	public override ConflictOption ConflictOption
	{
		get
		{
			// With OverwriteChanges, the generated UPDATE and DELETE commands match rows by key
			// only and do not check for concurrent changes.
			return ConflictOption.OverwriteChanges;
		}
	}

}
}
