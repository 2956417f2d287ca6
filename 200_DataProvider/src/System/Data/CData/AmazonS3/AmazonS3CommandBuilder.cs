using System;
using System.Data;
using System.Data.Common;
using DataProvider;

namespace System.Data.CData.AmazonS3 {
  /// <summary>
  /// Represents an AmazonS3DataProvider command builder.
  /// </summary>
  public class AmazonS3CommandBuilder : DbCommandBuilder {
    /// <summary>
    /// Initializes a new instance of the AmazonS3CommandBuilder class.
    /// </summary>
    public AmazonS3CommandBuilder() {
      // The prefix and suffix pass through the formatter with the bracket as the second argument,
      // but QuoteIdentifier and UnquoteIdentifier always escape and test brackets regardless of
      // the result.
      QuotePrefix = OperationRegistry.QuoteFormatter.Format(ConnectionOption.QuotePrefix, "[");
      QuoteSuffix = OperationRegistry.QuoteFormatter.Format(ConnectionOption.QuoteSuffix, "]");
    }

    /// <summary>
    /// Initializes a new instance of the AmazonS3CommandBuilder class with the specified <see cref="AmazonS3DataAdapter"/>.
    /// </summary>
    /// <param name="dataAdapter">The AmazonS3DataAdapter to use.</param>
    public AmazonS3CommandBuilder(AmazonS3DataAdapter dataAdapter) : this() {
      this.DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Populates the command parameters for the given command.
    /// </summary>
    public static void DeriveParameters(AmazonS3Command command) {
      if (command == null) {
        throw ProviderErrors.WrapException(new ArgumentNullException("command"));
      }

      // Only out-of-memory and stack-overflow exceptions are caught; the open connection is closed
      // and the exception is rethrown. Any other exception propagates.
      try {
        command.FillDeriveParameters();
      } catch (OutOfMemoryException) {
        // The null check on command is always true here, because null was already rejected above.
        if (command != null && command.Connection != null && command.Connection.State == System.Data.ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      } catch (StackOverflowException) {
        if (command != null && command.Connection != null && command.Connection.State == System.Data.ConnectionState.Open) {
          command.Connection.Close();
        }
        throw;
      }
    }

    /// <summary>
    /// Applies provider-specific parameter information; this provider applies none.
    /// </summary>
    /// <param name="parameter">A DbParameter used in query.</param>
    /// <param name="dataRow">The SchemaRow info related to the parameter.</param>
    /// <param name="statementType">The type of command being generated.</param>
    /// <param name="whereClause">Whether the parameter is used in a WHERE clause.</param>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) { }

    /// <summary>
    /// Gets a quoted identifier for use as a table or column name.
    /// </summary>
    /// <param name="unquoted">A table or column name or other identifier.</param>
    /// <returns>A SQL statement fragment containing <i>identifier</i> that is safe to use as a column or table name.</returns>
    public override string QuoteIdentifier(string unquoted) {
      // The backslash must be escaped first, otherwise the backslashes added for brackets would be
      // doubled. For example, a]b becomes a\]b and is then wrapped as [a\]b].
      unquoted = unquoted.Replace("\\", @"\\").Replace("[", @"\[").Replace("]", @"\]");
      var quoted = QuotePrefix + unquoted + QuoteSuffix;
      return quoted;
    }

    /// <summary>
    /// Removes quotes from the quoted identifier.
    /// </summary>
    /// <param name="quoted">The quoted table or column name.</param>
    /// <returns>The name with the quotes removed.</returns>
    public override string UnquoteIdentifier(string quoted) {
      // Null or empty input is returned unchanged rather than throwing.
      if (string.IsNullOrEmpty(quoted)) {
        return quoted;
      }

      // Only bracket-quoted input is unquoted; any other text is returned as it is.
      if (quoted[0] == '[') {
        // This assumes the last character is the closing suffix and drops it without checking. A
        // single "[" would make the length -1 and throw.
        quoted = quoted.Substring(1, quoted.Length - 2);
        // This reverses the escaping in QuoteIdentifier in the opposite order, so the escaped
        // backslash is restored last; [a\]b] gives back a]b.
        quoted = quoted.Replace(@"\[", "[").Replace(@"\]", "]").Replace(@"\\", @"\");
      }

      return quoted;
    }

    /// <summary>
    /// Gets or sets a <see cref='AmazonS3DataAdapter'/>.
    /// </summary>
    public new AmazonS3DataAdapter DataAdapter {
      get {
        // The direct cast throws InvalidCastException if the base class holds an adapter of a
        // different type.
        return (AmazonS3DataAdapter)base.DataAdapter;
      }
      set {
        // This stores the adapter on the base class, which then calls SetRowUpdatingHandler to
        // move the RowUpdating subscription.
        base.DataAdapter = (DbDataAdapter)value;
      }
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to delete rows from the associated table.
    /// </summary>
    /// <returns>The automatically generated Transact-SQL used to delete rows from the associated table.</returns>
    public new AmazonS3Command GetDeleteCommand() {
      return (AmazonS3Command)base.GetDeleteCommand();
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to delete rows from the associated table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true, generates parameter names matching column names, if possible.  If false, generates @p1, @p2, and so on.</param>
    /// <returns>The automatically generated Transact-SqL used to delete rows from the associated table.</returns>
    public new AmazonS3Command GetDeleteCommand(bool useColumnsForParameterNames) {
      return (AmazonS3Command)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to insert rows into the associated table.
    /// </summary>
    /// <returns>The automatically generated Transact-SQL used to insert rows into the associated table.</returns>
    public new AmazonS3Command GetInsertCommand() {
      return (AmazonS3Command)base.GetInsertCommand();
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to insert rows into the associated table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true, generates parameter names matching column names, if possible.  If false, generates @p1, @p2, and so on.</param>
    /// <returns>The automatically generated Transact-SQL used to insert rows into the associated table.</returns>
    public new AmazonS3Command GetInsertCommand(bool useColumnsForParameterNames) {
      return (AmazonS3Command)base.GetInsertCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns a specific named placeholder.
    /// </summary>
    /// <param name="ordinal">The index of the placeholder within the command text. The RowUpdating event provides this value in RowUpdatingEventArgs.RowCount.</param>
    /// <returns>The name of the parameter</returns>
    protected override string GetParameterName(int ordinal) {
      // Positional names take the form @p1, @p2 and so on, following the ordinal supplied by the
      // base builder.
      var parameterName = "@p" + ordinal;
      return parameterName;
    }

    /// <summary>
    /// Returns the placeholder name for the specified parameter used in the Transact-SQL statement.
    /// </summary>
    /// <param name="name">The name of the parameter to return the placeholder for</param>
    /// <returns>The name of the parameter</returns>
    protected override string GetParameterName(string name) {
      // The prefix is added as is; a name that already starts with @ would get a second one.
      var parameterName = "@" + name;
      return parameterName;
    }

    /// <summary>
    /// Returns the named placeholder.
    /// </summary>
    /// <param name="ordinal">The index of the placeholder within the command text. The RowUpdating event provides this value in RowUpdatingEventArgs.RowCount.</param>
    /// <returns>The name of the parameter</returns>
    protected override string GetParameterPlaceholder(int ordinal) {
      // The placeholder in the command text is identical to the parameter name, so the text and
      // the parameters collection match by name.
      var parameterPlaceholder = GetParameterName(ordinal);
      return parameterPlaceholder;
    }

    /// <summary>
    /// Return schema information about the return value
    /// </summary>
    /// <param name="srcCommand">A DbCommand object used in query.</param>
    /// <returns>A DataTable instance containing the schema info</returns>
    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // SchemaOnly with KeyInfo returns column and key metadata without reading rows; the base
      // builder needs key columns to build the WHERE clause of update and delete commands.
      using (var reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) {
        return reader.GetSchemaTable();
      }
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to update rows that originated in the associated table.
    /// </summary>
    /// <returns>The automatically generated Transact-SQL used to update rows that originated in the associated table.</returns>
    public new AmazonS3Command GetUpdateCommand() {
      return (AmazonS3Command)base.GetUpdateCommand();
    }

    /// <summary>
    /// Gets the automatically generated Transact-SQL used to update rows that originated in the associated table.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true, generates parameter names matching column names, if possible.  If false, generates @p1, @p2, and so on.</param>
    /// <returns>The automatically generated Transact-SQL used to update rows that originated in the associated table.</returns>
    public new AmazonS3Command GetUpdateCommand(bool useColumnsForParameterNames) {
      return (AmazonS3Command)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Registers or unregisters the <see cref="RowUpdatingHandler"/> with the DbDataAdapter.
    /// </summary>
    /// <param name="adapter">The DbDataAdapter to be used.</param>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // The base class calls this when the adapter changes: with the adapter being replaced, so
      // its handler is removed, and with the new one, so the handler is added. The cast means the
      // adapter must be an AmazonS3DataAdapter.
      if (adapter == base.DataAdapter) {
        ((AmazonS3DataAdapter)adapter).RowUpdating -= OnRowUpdatingHandler;
      } else {
        ((AmazonS3DataAdapter)adapter).RowUpdating += OnRowUpdatingHandler;
      }
    }

    /// <summary>
    /// Forwards the RowUpdating event to <see cref="RowUpdatingHandler"/>.
    /// </summary>
    /// <param name="sender">The object that called this method.</param>
    /// <param name="e">A <see cref="RowUpdatingEventArgs"/> instance to run on.</param>
    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      // RowUpdatingHandler on the base class fills in the generated insert, update or delete
      // command for the row being updated.
      RowUpdatingHandler(e);
    }

    /// <summary>
    /// Gets the <see cref="ConflictOption"/> to be used.
    /// </summary>
    public override ConflictOption ConflictOption {
      // This is fixed, so setting ConflictOption has no effect on what the getter returns. With
      // OverwriteChanges the generated WHERE clause matches on key columns rather than on every
      // original value.
      get { return System.Data.ConflictOption.OverwriteChanges; }
    }
  }
}
