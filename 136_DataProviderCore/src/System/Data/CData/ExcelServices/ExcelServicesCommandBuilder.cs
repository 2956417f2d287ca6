using System;
using System.Data;
using System.Data.Common;
using DataProviderCore;

namespace System.Data.CData.ExcelServices
{
  /// <summary>
  /// A command builder that automatically generates DML statements for a <see cref="ExcelServicesDataAdapter" />.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The command builder will generate the <see cref="ExcelServicesCommand"/> statements, for Update, Insert and Delete
  /// automatically when the <see cref="System.Data.CData.ExcelServices.ExcelServicesDataAdapter" />
  /// objects select statement is set.</para>
  /// </remarks>
  public class ExcelServicesCommandBuilder : DbCommandBuilder {
    /// <overload>
    /// Initializes a new instance of the <see cref="System.Data.CData.ExcelServices.ExcelServicesCommandBuilder" />
    /// class.
    /// </overload>
    /// <summary>
    /// Initializes a new instance of the <see cref="System.Data.CData.ExcelServices.ExcelServicesCommandBuilder" />
    /// class.
    /// </summary>
    public ExcelServicesCommandBuilder() : base() {
      // set default properties
      this.QuotePrefix = OperationRegistry.ProviderOptions.GetValue(ConnectionOption.QuotePrefix, "[");
      // Both defaults come from provider options, falling back to square brackets. QuoteIdentifier
      // always uses these properties, but UnquoteIdentifier looks only for '['.
      this.QuoteSuffix = OperationRegistry.ProviderOptions.GetValue(ConnectionOption.QuoteSuffix, "]");
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="System.Data.CData.ExcelServices.ExcelServicesCommandBuilder" />
    /// class.
    /// </summary>
    /// <param name="dataAdapter"></param>
    public ExcelServicesCommandBuilder(ExcelServicesDataAdapter dataAdapter) : this() {
      // Assigning through the property runs the base setter, which calls SetRowUpdatingHandler and
      // attaches this builder to the adapter's RowUpdating event.
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Retrieves parameter information from a stored procedure <see cref="ExcelServicesCommand" /> and 
    /// populates the <see cref="ExcelServicesCommand.Parameters" /> collection of the specified 
    /// <see cref="ExcelServicesCommand"/> object.
    /// </summary>
    /// <param name="command">The name of the <see cref="ExcelServicesCommand" /> to be derived.</param>
    /// <remarks>
    /// <para>
    /// This method retrieves information about the input parameters for a stored procedure.
    /// In order to guarantee proper parameter information, you should call this method before
    /// you explicitly define any parameters of your own for the <paramref name="command" /> object.
    /// </para>
    /// </remarks>
    public static void DeriveParameters(ExcelServicesCommand command) {
      if (null == command) {
        throw ErrorMessageCatalog.WrapError(new ArgumentNullException("command"));
      }
      try {
        // The out-of-memory and stack-overflow handlers close an open connection so it is not left
        // in an unknown state, and then rethrow. Every other exception passes through unchanged.
        command.FillDeriveParameters();
      }
      catch(OutOfMemoryException e) {
        // The null check on command repeats the guard above. The connection is closed only if it
        // is actually open.
        if (null != command && null != command.Connection && ConnectionState.Open == command.Connection.State) {
          command.Connection.Close();
        }
        throw;
      }
      catch(StackOverflowException s) {
        if (null != command && null != command.Connection && ConnectionState.Open == command.Connection.State) {
          command.Connection.Close();
        }
        throw;
      }
    }

    /// <summary>
    /// Given a <see cref="DataRow" /> containing schema information, applies this information to the
    /// specified <see cref="IDbDataParameter" />.
    /// </summary>
    /// <param name="parameter">The <see cref="DbParameter" /> to be updated.</param>
    /// <param name="dataRow">A <see cref="DataRow" /> containing schema for the specified <paramref name="parameter"/>.</param>
    /// <param name="statementType">The type of the SQL Statement.</param>
    /// <param name="whereClause"><c>true</c> if the where clause; otherwise, <c>false</c>.</param>
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    /// <summary>
    /// Returns the quoted name for the given value.
    /// </summary>
    /// <param name="unquoted"></param>
    /// <returns></returns>
    public override string QuoteIdentifier(string unquoted) {
      // Escape backslashes first so the backslashes added before brackets are not doubled again.
      // For example, a[b]\c becomes [a\[b\]\\c], and UnquoteIdentifier turns it back into a[b]\c.
      unquoted = unquoted.Replace(@"\", @"\\").Replace("[", @"\[").Replace("]", @"\]");
      string quoted = QuotePrefix + unquoted + QuoteSuffix;
      return quoted;
    }

    /// <summary>
    /// Returns the unquoted name of the given value.
    /// </summary>
    /// <param name="quoted"></param>
    /// <returns></returns>
    public override string UnquoteIdentifier(string quoted) {
      if (string.IsNullOrEmpty(quoted)) {
        return quoted;
      }

      // Only a leading '[' is treated as quoted, even though QuotePrefix is read from provider
      // options. With any other configured prefix, the name is returned unchanged.
      if (quoted[0] == '[') {
        // This assumes the last character is the matching suffix and drops it without checking. A
        // one-character input "[" would make the length negative here and throw.
        quoted = quoted.Substring(1, quoted.Length-2);
        // This undoes QuoteIdentifier's escapes. Bracket escapes are replaced before the doubled
        // backslash collapses, so \\[ does not come back as [.
        quoted = quoted.Replace(@"\[", "[").Replace(@"\]", "]").Replace(@"\\", @"\");
      }
      return quoted;
    }

    /// <summary>
    /// Gets or sets a <see cref="ExcelServicesDataAdapter"/> object for which SQL statements are automatically generated.
    /// </summary>
    public new ExcelServicesDataAdapter DataAdapter {
      // The cast assumes the base adapter is an ExcelServicesDataAdapter. The typed setter
      // enforces this, and it returns null when no adapter is set.
      get { return (ExcelServicesDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = value; }
    }

    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform deletions on the database.
    /// </summary>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform deletions.</returns>
    public new ExcelServicesCommand GetDeleteCommand() {
      // Each typed getter only casts what the base builder generated. The base builder builds the
      // command from the adapter's select command schema, so a select command must be set first.
      return (ExcelServicesCommand)base.GetDeleteCommand();
    }

    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform deletions on the database when resolving optimistic concurrency conflicts.
    /// </summary>
    /// <param name="useColumnsForParameterNames"></param>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform deletions.</returns>
    public new ExcelServicesCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (ExcelServicesCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform insertions on the database.
    /// </summary>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform insertions.</returns>
    public new ExcelServicesCommand GetInsertCommand() {
      return (ExcelServicesCommand)base.GetInsertCommand();
    }
    
    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform insertions on the database when resolving optimistic concurrency conflicts.
    /// </summary>
    /// <param name="useColumnsForParameterNames"></param>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform insertions.</returns>
    public new ExcelServicesCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (ExcelServicesCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns the name of the parameter with the given ordinal in the format of @p#.
    /// </summary>
    /// <param name="ordinal">The ordinal index of the parameter name to generate</param>
    /// <returns>A string containing the name of the @p#.</returns>
    protected override string GetParameterName(int ordinal) {
      // Ordinal 0 gives "@p0". GetParameterPlaceholder reuses this method, so the placeholder
      // written into the SQL text always matches the parameter's name.
      return "@p" + ordinal;
    }

    /// <summary>
    /// Returns the name of the specified parameter prefixed with @.
    /// </summary>
    /// <param name="name">The name of the parameter.</param>
    /// <returns>A string containing the prefixed name of the parameter.</returns>
    protected override string GetParameterName(string name) {
      // A name that already begins with '@' gets a second one, so pass the bare column name.
      return "@" + name;
    }

    /// <summary>
    /// Returns the placeholder for the parameter in the associated SQL statement.
    /// </summary>
    /// <param name="ordinal">The number to be included as part of the parameter's name.</param>
    /// <returns>The name of the parameter.</returns>
    protected override string GetParameterPlaceholder(int ordinal) {
      return GetParameterName(ordinal);
    }

    /// <summary>
    /// Gets the <see cref="DataTable" /> that describes the column metadata of the <see cref="ExcelServicesDataReader" />.
    /// </summary>
    /// <param name="srcCommand">The <see cref="DbCommand"/> to be used.</param>
    /// <returns>A <see cref="DataTable" /> that describes the column metadata.</returns>
    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // SchemaOnly returns column metadata without reading rows, and KeyInfo adds the key columns.
      // The base builder uses those key columns to build the WHERE clauses of update and delete
      // statements. Disposing the reader frees it before the generated commands are used.
      using (IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) {
        return reader.GetSchemaTable();
      }
    }

    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform updates on the database.
    /// </summary>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform updates.</returns>
    public new ExcelServicesCommand GetUpdateCommand() {
      return (ExcelServicesCommand)base.GetUpdateCommand();
    }

    /// <summary>
    /// Gets the automatically generated <see cref="ExcelServicesCommand"/> object required to perform updates on the database when resolving optimistic concurrency conflicts.
    /// </summary>
    /// <param name="useColumnsForParameterNames"></param>
    /// <returns>The automatically generated <see cref="ExcelServicesCommand"/> object required to perform updates.</returns>
    public new ExcelServicesCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (ExcelServicesCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Registers or unregisters the <see cref="DbDataAdapter.RowUpdating " /> event handler.
    /// </summary>
    /// <param name="adapter">The <see cref="DbDataAdapter" /> to be used.</param>
    /// <seealso cref="DbDataAdapter.RowUpdating" />
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // DbCommandBuilder calls this with the old adapter when detaching and with the new one when
      // attaching. A match with the current adapter means detach, so the handler is never added
      // twice to the same adapter. The cast throws if a different DbDataAdapter type is passed.
      if (adapter == base.DataAdapter) {
        ((ExcelServicesDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
      else {
        ((ExcelServicesDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    /// <summary>
    /// Handles the DataAdapter's RowUpdating event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
      // The base class uses this hook to fill in the generated insert, update or delete command
      // for the row being saved.
      RowUpdatingHandler(e);
    }

    /// <summary>
    /// Gets or sets a value that specifies how <see cref="UpdateCommand" />, <see cref="DeleteCommand" />,
    /// and <see cref="InsertCommand" /> properties are generated.
    /// </summary>
    /// <value>
    /// One of the <see cref="System.Data.ConflictOption" /> values. 
    /// The default is <see cref="System.Data.ConflictOption.OverwriteChanges" />.
    /// </value>
    public override ConflictOption ConflictOption {
      // The value is fixed and there is no setter. Generated update and delete statements
      // therefore always use OverwriteChanges, and a caller cannot choose
      // CompareAllSearchableValues or CompareRowVersion.
      get {
        return ConflictOption.OverwriteChanges;
      }
    }
  }
}
