/*
 * Generates INSERT, UPDATE and DELETE commands for the ExcelOnline data adapter by extending
 * DbCommandBuilder, which builds the SQL itself. This class supplies bracket quoting with
 * backslash escapes, "@"-prefixed parameter names, schema lookup through a schema-only reader, and
 * row-updating event wiring. The typed Get*Command methods cast the base results to
 * ExcelOnlineCommand, so the base must produce commands of that type.
 */
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.ExcelOnline {
  public class ExcelOnlineCommandBuilder : DbCommandBuilder {
    public ExcelOnlineCommandBuilder()
      : base() {
      // QuoteIdentifier and UnquoteIdentifier rely on these brackets.
      this.QuotePrefix = "[";
      this.QuoteSuffix = "]";
    }

    public ExcelOnlineCommandBuilder(ExcelOnlineDataAdapter dataAdapter)
      : this() {
      this.DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Hides the base static method so the command fills its own parameters. Only out-of-memory and
    /// stack-overflow errors close an open connection; other exceptions pass through with the
    /// connection left as it is.
    /// </summary>
    public static new void DeriveParameters(ExcelOnlineCommand command) {
      if (command == null) {
        throw new ArgumentNullException("command");
      }
      try {
        command.FillDeriveParameters();
      } catch (OutOfMemoryException) {
        // The exception is rethrown after the connection is closed, so the caller gets the
        // error.
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      } catch (StackOverflowException) {
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      }
    }

    /// <summary>
    /// Empty, so parameters keep what the base builder set and no schema row values are applied.
    /// </summary>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    public override string QuoteIdentifier(string unquoted) {
      // Backslashes are escaped first, so the backslashes added before brackets are not doubled;
      // a]b becomes [a\]b].
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");

      string quoted = this.QuotePrefix + unquoted + this.QuoteSuffix;

      return quoted;
    }

    public override string UnquoteIdentifier(string quoted) {
      if (string.IsNullOrEmpty(quoted)) {
        return quoted;
      }

      // Only text starting with '[' is unquoted, by dropping the first and last characters and
      // reversing the escapes: [a\]b] gives a]b.
      if (quoted[0] == '[') {
        quoted = quoted.Substring(1, quoted.Length - 2);
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }

      return quoted;
    }

    new public ExcelOnlineDataAdapter DataAdapter {
      get {
        var value = (ExcelOnlineDataAdapter)base.DataAdapter;
        return value;
      }
      set {
        base.DataAdapter = value;
      }
    }

    public new ExcelOnlineCommand GetDeleteCommand() {
      var value = (ExcelOnlineCommand)base.GetDeleteCommand();
      return value;
    }

    public new ExcelOnlineCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      var value = (ExcelOnlineCommand)base.GetDeleteCommand(useColumnsForParameterNames);
      return value;
    }

    public new ExcelOnlineCommand GetInsertCommand() {
      var value  = (ExcelOnlineCommand)base.GetInsertCommand();
      return value;
    }

    public new ExcelOnlineCommand GetInsertCommand(bool useColumnsForParameterNames) {
      var value = (ExcelOnlineCommand)base.GetInsertCommand(useColumnsForParameterNames);
      return value;
    }

    protected override string GetParameterName(int ordinal) {
      // Ordinal 0 gives "@p0"; placeholders use the same text, so generated SQL refers to
      // parameters by name.
      var value = $"@p{ordinal}";
      return value;
    }

    protected override string GetParameterName(string name) {
      var value = $"@{name}";
      return value;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      var value = GetParameterName(ordinal);
      return value;
    }

    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // KeyInfo requests key columns for building WHERE clauses; the finally block closes the
      // reader even if GetSchemaTable throws.
      IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
      try {
        var tableData = reader.GetSchemaTable();
        return tableData;
      } finally {
        reader.Close();
      }
    }

    public new ExcelOnlineCommand GetUpdateCommand() {
      var value = (ExcelOnlineCommand)base.GetUpdateCommand();
      return value;
    }

    public new ExcelOnlineCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      var value = (ExcelOnlineCommand)base.GetUpdateCommand(useColumnsForParameterNames);
      return value;
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // If the given adapter is the one currently held, the handler is removed; any other adapter
      // gets it added, and it must be an ExcelOnlineDataAdapter.
      if (adapter == base.DataAdapter) {
        ((ExcelOnlineDataAdapter)adapter).RowUpdating -= this.OnRowUpdatingHandler;
      }
      else {
        ((ExcelOnlineDataAdapter)adapter).RowUpdating += this.OnRowUpdatingHandler;
      }
    }

    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      // Passes the event to the base so it can supply the generated commands.
      base.RowUpdatingHandler(e);
    }

    /// <summary>
    /// The getter always returns OverwriteChanges, whatever is set, so updates and deletes locate
    /// rows by primary key only.
    /// </summary>
    public override ConflictOption ConflictOption {
      get {
        return ConflictOption.OverwriteChanges;
      }
    }
  }
}
