using System;

using System.Data;
using System.Data.Common;

using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace System.Data.CData.REST {
  /// <summary>
  /// This class automatically generates database commands using the Select commands of the parent adapter.
  /// </summary>
  public class RESTCommandBuilder : System.Data.Common.DbCommandBuilder
	{
    
    public RESTCommandBuilder() {
      // These must match the "[" test in UnquoteIdentifier and the bracket escaping in
      // QuoteIdentifier.
      QuotePrefix = "[";
      QuoteSuffix = "]";
    }

    public RESTCommandBuilder(RESTDataAdapter dataAdapter) : this() {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// Automatically populates command's input parameters with information from the stored procedure.
    /// </summary>
    /// <param name="command">The command object to fill in.</param>
    /// <returns>void</returns>
    /// <exception cref="ArgumentNullException">Thrown when command is undefined (a null reference).</exception>
    public static void DeriveParameters(RESTCommand command) {
      // The null check runs before the try block so that the ArgumentNullException reaches the
      // caller and is not swallowed.
      if (command == null)
        throw new ArgumentNullException("command");

      try
      {
        command.FillDeriveParameters();
      }
      catch (OutOfMemoryException)
      {
        // After an out-of-memory failure the connection is closed if it is open, and the exception
        // is rethrown to the caller.
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      }
      catch (StackOverflowException)
      {
        // The same close-and-rethrow handling applies to StackOverflowException.
        if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      }
    }     

    /// <summary>
    /// Automatically populates the Parameters collection of the specified DbCommand object.
    /// </summary>
    /// <param name="parameter">The parameter in which to add the parameter information.</param>
    /// <param name="dataRow">The row of schema information corresponding to the parameter.</param>
    /// <param name="statementType">The type of command being generated, INSERT, UPDATE or DELETE.</param>
    /// <param name="whereClause">A value indicating whether the parameter is part of the WHERE clause.</param>
    /// <returns>void</returns>
    protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    /// <summary>
    /// Returns a quoted identifier.
    /// </summary>
    /// <param name="unquoted">The unquoted identifier to be returned as a quoted identifier.</param>
    /// <returns>The quoted identifier for the database.</returns>
    public override string QuoteIdentifier(string unquoted) {
      // replace "]" with "\]" so that [some]name] literal in a query is later parsed as a single identifier, namely 'some]name', because if we write "[some]]name]", our parser will see two identifiers "some" and "name". 
      // if we write "[some]]]name]", since our parser is greedy, it will see an identifier named "some]", and a string literal name completing the expression. Which is still wrong.
      // replacing "\" with "\\" - consistency. With backslash-escaping in general we want to replace the "\" as an escape character with "\\", so that the resulting query will be parsed as naming an escaped backslash and string 'name].
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");

      string quoted = QuotePrefix + unquoted + QuoteSuffix;
      return quoted;
    }

    /// <summary>
    /// Returns an unquoted identifier.
    /// </summary>
    /// <param name="quoted">The quoted identifier to be returned as an unquoted identifier.</param>
    /// <returns>The unquoted identifier for the database.</returns>
    public override string UnquoteIdentifier(string quoted) {
      // Null and empty input is returned as is, so the Substring call below never sees a string
      // shorter than one character.
      if (string.IsNullOrEmpty(quoted))
        return quoted;

      if (quoted[0] == '[') {
        // Assumes that a leading "[" has a matching trailing "]" and drops one character from each
        // end. Input that does not start with "[" is returned unchanged.
        quoted = quoted.Substring(1, quoted.Length-2);
        // Undoes QuoteIdentifier in reverse order, with backslashes restored last. Example:
        // "[a\\]b]" with escaped bracket becomes "a]b". Unescaping "\\\\" first could turn a
        // literal backslash followed by a bracket into a false escape.
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }
      return quoted;
    }

    public new RESTDataAdapter DataAdapter {
      // The cast throws if the base adapter was set to something other than a RESTDataAdapter.
      get { return (RESTDataAdapter) base.DataAdapter; }
      set { base.DataAdapter = value; }
    }

    /// <summary>
    /// Gets the automatically generated object required to perform deletions against the original datasource.
    /// </summary>
    /// <returns>The generated delete command.</returns>
    public new RESTCommand GetDeleteCommand() {
      return (RESTCommand) base.GetDeleteCommand();
    }
    /// <summary>
    /// Gets an automatically generated object required to perform deletions against the original datasource.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true generate parameter names matching column names, if possible. If false use 
    /// positional parameter names.</param>
    /// <returns>The generated delete command.</returns>
    public new RESTCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (RESTCommand) base.GetDeleteCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Gets the automatically generated System.Data.Common.DbCommand object required to perform insertions into the original datasource.
    /// </summary>
    /// <returns>The generated insert command.</returns>
    public new RESTCommand GetInsertCommand() {
      return (RESTCommand) base.GetInsertCommand();
    }

    /// <summary>
    /// Gets an automatically generated object required to perform insertions against the original datasource.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true generate parameter names matching column names, if possible. If false use 
    /// positional parameter names.</param>
    /// <returns>The generated insert command.</returns>
    public new RESTCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (RESTCommand) base.GetInsertCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Returns the name of the parameter for the specified source column ordinal.
    /// </summary>
    /// <param name="ordinal">The ordinal of the source column</param>
    /// <returns>The name of the parameter for the specified source column ordinal.</returns>
    protected override string GetParameterName(int ordinal) {
      // Positional names follow the pattern "@p" plus the ordinal, for example ordinal 3 gives
      // "@p3". GetParameterPlaceholder returns the same text, so the SQL placeholder and the
      // parameter name always match.
      string p = "@p" + ordinal;
      return p;
    }

    /// <summary>
    /// Returns the name of the parameter for the specified name.
    /// </summary>
    /// <param name="name">The name of the parameter to retrieve</param>
    /// <returns>The name of the parameter for the specified name.</returns>
    protected override string GetParameterName(string name) {
      // Column-based names are the column name with an "@" prefix, for example "Name" gives
      // "@Name".
      string pname = "@" + name;
      return pname;
    }

    /// <summary>
    ///  Returns the placeholder for the parameter in the associated SQL statement. 
    /// In most cases, this returns GetParameterName(parameterOrdinal). One exception is where there is more than one placeholder per parameter. 
    /// In this case, we need to look up the parameter name based on the parameterOrdinal and then return GetParameterName(parameterName).
    /// </summary>
    /// <param name="ordinal">The ordinal of the source column</param>
    /// <returns>The placeholder for the parameter in the associated SQL statement.</returns>
    protected override string GetParameterPlaceholder(int ordinal) {
      // There is exactly one placeholder per parameter here, so the placeholder is always the
      // positional name.
      string gpn = GetParameterName(ordinal);
      return gpn;
    }

    /// <summary>
    /// Returns the schema table for the specified command object.
    /// </summary>
    /// <param name="srcCommand">The command for which to retrieve corresponding schema table.</param>
    /// <returns>
    /// DataTable that represents the schema table information retrieved from the srcCommand parameter.
    /// </returns>
    protected override DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand) {
      // SchemaOnly asks for column metadata without fetching rows. KeyInfo adds key columns, which
      // the base builder needs to build WHERE clauses for update and delete.
      IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
      try {
        return dataReader.GetSchemaTable();
      }
      finally {
        // The reader is closed even when GetSchemaTable throws, so the connection is not left with
        // an open reader.
        dataReader.Close();
      }
    }

    /// <summary>
    /// Gets the automatically generated object required to perform updates to the database.
    /// </summary>
    /// <returns>The generated update command.</returns>
    public new RESTCommand GetUpdateCommand() {
      return (RESTCommand) base.GetUpdateCommand();
    }
    /// <summary>
    /// Gets an automatically generated object required to perform updates against the original datasource.
    /// </summary>
    /// <param name="useColumnsForParameterNames">If true generate parameter names matching column names, if possible. If false use 
    /// positional parameter names.</param>
    /// <returns>The generated update command.</returns>
    public new RESTCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (RESTCommand) base.GetUpdateCommand(useColumnsForParameterNames);
    }

    /// <summary>
    /// Registers the DbCommandBuilder to handle the System.Data.Common.DbDataAdapter.RowUpdating event for the System.Data.Common.DbDataAdapter.
    /// </summary>
    /// <param name="adapter">The DbDataAdapter to be used for the RowUpdating event.</param>
    /// <returns>void</returns>
    protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
      // ADO.NET calls this with the builder's current adapter when the adapter is being detached,
      // so the handler is removed. Any other adapter is the one being attached and gets the
      // handler added. The cast means only RESTDataAdapter instances are supported here.
      if (adapter == base.DataAdapter) {
        ((RESTDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      } else {
        ((RESTDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
      RowUpdatingHandler(e);
    }

    /// <summary>
    /// Always reports OverwriteChanges, so generated UPDATE and DELETE commands do not add
    /// optimistic-concurrency checks on original values. The setter inherited from the base class
    /// has no effect on what this getter returns.
    /// </summary>
    public override ConflictOption ConflictOption { get { return ConflictOption.OverwriteChanges; } }
  }
}
