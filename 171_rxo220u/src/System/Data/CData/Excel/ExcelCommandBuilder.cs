/*
 * Adapts the generic ADO.NET command builder to the Excel provider so it can generate insert,
 * update and delete commands. It quotes identifiers in brackets, names parameters @pN or @name,
 * and reads column and key metadata through a schema-only reader. The typed Get*Command methods
 * and the DataAdapter property only cast base results to Excel types. When the base class assigns
 * an adapter, its RowUpdating event is routed into the base handler.
 */
using System;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Excel {
  public class ExcelCommandBuilder : DbCommandBuilder {
    public ExcelCommandBuilder() {
      QuotePrefix = "[";
      QuoteSuffix = "]";
    }

    public ExcelCommandBuilder(ExcelDataAdapter dataAdapter) : this() {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Other exceptions pass through untouched; only out-of-memory and stack-overflow close an open
    /// connection before rethrowing.
    /// </summary>
    public static void DeriveParameters(ExcelCommand command) {
      if (command == null)
        throw new ArgumentNullException("command");
      try {
        command.FillDeriveParameters();
      }
      catch (OutOfMemoryException) {
        if ((command != null) && (command.Connection != null) && command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      }
      catch (StackOverflowException) {
        if ((command != null) && (command.Connection != null) && command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      }
    }

    /// <summary>
    /// Left empty, so no provider-specific type or size from the schema row is applied to generated
    /// parameters.
    /// </summary>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    public override string QuoteIdentifier(string unquoted) {
      //ODBC escaping:
      unquoted = unquoted.Replace(@"\", @"\\").Replace("[", @"\[").Replace("]", @"\]");
      string quoted = QuotePrefix + unquoted + QuoteSuffix;
      return quoted;
    }

    public override string UnquoteIdentifier(string quoted) {
      if (string.IsNullOrEmpty(quoted)) {
        return quoted;
      }
      // Only a leading '[' marks a quoted name; the last character is taken to be the suffix and
      // removed. For example [a\]b] returns a]b.
      if (quoted[0] == '[') {
        quoted = quoted.Substring(1, quoted.Length - 2);

        //ODBC escaping
        quoted = quoted.Replace(@"\[", "[").Replace(@"\]", "]").Replace(@"\\", @"\");
      }
      return quoted;
    }

    public new ExcelDataAdapter DataAdapter {
      get { return (ExcelDataAdapter)base.DataAdapter; }
      set { base.DataAdapter= (DbDataAdapter)value; }
    }

    public new ExcelCommand GetDeleteCommand() {
      return (ExcelCommand)base.GetDeleteCommand();
    }

    public new ExcelCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new ExcelCommand GetInsertCommand() {
      return (ExcelCommand)base.GetInsertCommand();
    }

    public new ExcelCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal) {
      return "@p" + ordinal;
    }

    protected override string GetParameterName(string name) {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      return GetParameterName(ordinal);
    }

    /// <summary>
    /// Key info is requested so the base builder can find key columns for WHERE clauses without
    /// reading rows.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      using (IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) {
        return dataReader.GetSchemaTable();
      }
    }

    public new ExcelCommand GetUpdateCommand() {
      return (ExcelCommand)base.GetUpdateCommand();
    }

    public new ExcelCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (ExcelCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // Getting the current adapter means it is being replaced, so the handler is detached; any
      // other adapter is being attached.
      if (object.ReferenceEquals(adapter, base.DataAdapter)) {
        ((ExcelDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
      else {
        ((ExcelDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      base.RowUpdatingHandler(e);
    }

    /// <summary>
    /// Any value assigned is ignored on read, so generated update and delete commands match rows by
    /// key columns only.
    /// </summary>
    override public ConflictOption ConflictOption {
      get {
        return ConflictOption.OverwriteChanges;
      }
    }
  }
}
