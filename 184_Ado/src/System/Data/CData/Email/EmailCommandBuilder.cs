/*
 * ADO.NET command builder for the email provider that generates insert, update and delete commands
 * for an EmailDataAdapter. Identifiers are wrapped in brackets with backslash escaping, and
 * parameters are named "@p" plus an ordinal. Column and key information comes from a schema-only
 * reader over the select command. Attaching an adapter subscribes to its RowUpdating event so the
 * base class can supply commands during updates. The typed Get methods cast the base class's
 * commands to EmailCommand.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Runtime.Versioning;
using Ado.Email;

namespace System.Data.CData.Email {
  public class EmailCommandBuilder : DbCommandBuilder {

    public EmailCommandBuilder() {
      QuotePrefix = ProviderSetup.StringResolver.I(ConnectionOption.QuotePrefix, "[");
      QuoteSuffix = ProviderSetup.StringResolver.I(ConnectionOption.QuoteSuffix, "]");
    }

    /// <summary>
    /// Chains to the default constructor so the quote characters are set before the adapter is
    /// attached.
    /// </summary>
    public EmailCommandBuilder(EmailDataAdapter dataAdapter) : this() {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Connection is closed only after out-of-memory or stack-overflow errors, and those errors are
    /// then rethrown.
    /// </summary>
    public static void DeriveParameters(EmailCommand command) {
      if (command == null) {
        throw ErrorFactory.WrapException(new ArgumentNullException("command"));
      }
      try {
        command.FillDeriveParameters();
      }
      catch (OutOfMemoryException) {
        // The connection is closed only when it is open, and the bare throw rethrows the original
        // exception unchanged.
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      }
      catch (StackOverflowException) {
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      }
    }

    public override string QuoteIdentifier(string unquoted) {
      // Backslashes are escaped first so the escapes added for brackets are not doubled. For
      // example, a]b becomes [a\]b].
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
      return QuotePrefix + unquoted + QuoteSuffix;
    }

    public override string UnquoteIdentifier(string quoted) {
      if (string.IsNullOrEmpty(quoted)) {
        return quoted;
      }
      // Only bracket-quoted input is unquoted; the last character is dropped as the suffix. For
      // example, [a\]b] becomes a]b.
      if (quoted[0] == '[') {
        quoted = quoted.Substring(1, quoted.Length - 2);
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }
      return quoted;
    }

    #region Properties

    new public EmailDataAdapter DataAdapter {
      get {
        return (EmailDataAdapter)base.DataAdapter;
      }
      set {
        base.DataAdapter = value;
      }
    }

    #endregion

    new public EmailCommand GetDeleteCommand() {
      return (EmailCommand)base.GetDeleteCommand();
    }

    new public EmailCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (EmailCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    new public EmailCommand GetInsertCommand() {
      return (EmailCommand)base.GetInsertCommand();
    }

    new public EmailCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (EmailCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal) {
      // Ordinal 0 gives "@p0". The placeholder uses the same name, so the generated SQL refers to
      // named parameters.
      return "@p" + ordinal;
    }

    protected override string GetParameterName(string name) {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      return GetParameterName(ordinal);
    }

    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // KeyInfo is requested because the base class needs key columns for UPDATE and DELETE WHERE
      // clauses. The reader is disposed once the table is read.
      using (IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) {
        return dataReader.GetSchemaTable();
      }
    }

    new public EmailCommand GetUpdateCommand() {
      return (EmailCommand)base.GetUpdateCommand();
    }

    new public EmailCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (EmailCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }
    
    /// <summary>
    /// Left empty, so parameters keep the settings the base class gave them.
    /// </summary>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }
    
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // The base class passes the adapter it currently holds when detaching and a new one when
      // attaching, so a match means unsubscribe.
      if (adapter == base.DataAdapter) {
        ((EmailDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
      } else {
        ((EmailDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
      }
    }
    
    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      this.RowUpdatingHandler(e);
    }
    
    public override ConflictOption ConflictOption {
      get {
        // Always OverwriteChanges, so generated WHERE clauses match rows by key rather than by
        // every original value.
        return ConflictOption.OverwriteChanges;
      }
    }
  }

}
