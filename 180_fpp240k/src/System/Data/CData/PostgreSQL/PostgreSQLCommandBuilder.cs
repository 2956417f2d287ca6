using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel.Design;

namespace System.Data.CData.PostgreSQL {
  ///<summary>
  ///Automatically generates single-table commands used to reconcile changes made to a DataSet with an associated PostgreSQL database.
  ///</summary>
  ///\copydoc doc_postgresqlcommandbuilder
  public class PostgreSQLCommandBuilder : DbCommandBuilder {
    
    #region Constructors

    ///<summary>
    ///Initializes a new instance of the PostgreSQLCommandBuilder class.
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_ctor
    public PostgreSQLCommandBuilder() {
      // Identifiers are wrapped in square brackets, and QuoteIdentifier escapes any brackets
      // inside the name.
      QuotePrefix = "[";
      QuoteSuffix = "]";
    }

    ///<summary>
    ///Initializes a new instance of the PostgreSQLCommandBuilder class.
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_ctor2
    public PostgreSQLCommandBuilder(PostgreSQLDataAdapter dataAdapter) : this() {
      this.DataAdapter = dataAdapter;
    }

    #endregion

    #region Properties

    ///<summary>
    ///Gets the conflict option; always overwrites changes.
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_continueonerror
    public override ConflictOption ConflictOption {
      // With OverwriteChanges, rows are matched on key columns only, so a newer value saved in the
      // database is overwritten.
      get { return ConflictOption.OverwriteChanges; }
    }

    ///<summary>
    ///Get or set an PostgreSQLDataAdapter
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_dataadapter
    new public PostgreSQLDataAdapter DataAdapter {
      get { return (PostgreSQLDataAdapter)base.DataAdapter; }
      set { base.DataAdapter = value; }
    }

    #endregion Properties

    #region Methods
    ///\copydoc doc_postgresqlcommandbuilder_derive
    public static void DeriveParameters(PostgreSQLCommand command) {
      if(command == null) {
        throw new ArgumentNullException("command");
      }
      try {
        command.FillDeriveParameters();
      } catch (OutOfMemoryException){
        // If the connection is open after this failure, it is closed.
        if(command != null  && command.Connection != null &&
          command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      } catch (StackOverflowException){
        if(command != null  && command.Connection != null &&
          command.Connection.State == ConnectionState.Open)
          command.Connection.Close();
        throw;
      }
    }

    ///\copydoc doc_postgresqlcommandbuilder_applyparam
    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
      //nothing
    }

    ///<summary>
    ///Puts quotes around unquoted identifier
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_quote
    public override string QuoteIdentifier(string unquoted){
      string result;

      // Backslashes are escaped first so the backslashes added before brackets are not doubled
      // again. Example: a]b becomes [a\]b], and a\b becomes [a\\b].
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]","\\]");
      result = QuotePrefix + unquoted + QuoteSuffix;

      return result;
    }

    ///<summary>
    ///Removes quotes from a quoted identifier
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_unquote
    public override string UnquoteIdentifier(string quoted){
      // Null and empty input are passed straight through.
      if(String.IsNullOrEmpty(quoted)){
        return quoted;
      }

      // A name that does not start with a bracket is returned unchanged.
      if(quoted[0] == '['){
        // Drops the first and last characters, taking the last one to be the closing bracket.
        quoted = quoted.Substring(1, quoted.Length-2); 
        // These replacements undo the escaping from QuoteIdentifier, so unquoting a quoted name
        // gives back the original. Example: [a\]b] becomes a]b.
        quoted = quoted.Replace("\\[","[").Replace("\\]","]").Replace("\\\\", "\\");
      }
      
      return quoted;
    }

    ///<summary>
    ///Get a PostgreSQLCommand for delete
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_delcom
    new public PostgreSQLCommand GetDeleteCommand() {
      return (PostgreSQLCommand)base.GetDeleteCommand();
    }

    ///<summary>
    ///Get a PostgreSQLCommand for delete
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_delcom
    new public PostgreSQLCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (PostgreSQLCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    ///<summary>
    ///Get a PostgreSQLCommand for insert
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_inscom
    new public PostgreSQLCommand GetInsertCommand() {
      return (PostgreSQLCommand)base.GetInsertCommand();
    }

    ///<summary>
    ///Get a PostgreSQLCommand for insert
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_inscom
    new public PostgreSQLCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (PostgreSQLCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    ///\copydoc doc_postgresqlcommandbuilder_paramname
    protected override string GetParameterName(int ordinal) {
      // Example: ordinal 3 gives @p3.
      return "@p" + ordinal;
    }

    ///\copydoc doc_postgresqlcommandbuilder_paramname
    protected override string GetParameterName(string name) {
      // Example: the column name Id gives @Id.
      return "@" + name;
    }

    ///\copydoc doc_postgresqlcommandbuilder_paramplace
    protected override string GetParameterPlaceholder(int ordinal) {
      // The placeholder in the command text matches the parameter name, so @p3 in SQL binds to the
      // parameter named @p3.
      return GetParameterName(ordinal);
    }

    ///\copydoc doc_postgresqlcommandbuilder_gettable
    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      // SchemaOnly reads no rows, and KeyInfo adds key column details, which the generated update
      // and delete commands need for their WHERE clauses.
      IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
      try {
        return reader.GetSchemaTable();
      } finally {
        // The reader is closed even if reading the schema fails, so the connection can run the
        // next command.
        reader.Close();
      }
    }

    ///<summary>
    ///Get a PostgreSQLCommand for update
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_updcom
    new public PostgreSQLCommand GetUpdateCommand() {
      return (PostgreSQLCommand)base.GetUpdateCommand();
    }

    ///<summary>
    ///Get a PostgreSQLCommand for update
    ///</summary>
    ///\copydoc doc_postgresqlcommandbuilder_updcom
    new public PostgreSQLCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (PostgreSQLCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    ///\copydoc doc_postgresqlcommandbuilder_rowupdatinghandler
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      // The base class calls this with the current adapter to detach the handler and with a new
      // adapter to attach it, so one adapter never gets the handler twice.
      if (adapter == base.DataAdapter) {
        ((PostgreSQLDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      } else {
        ((PostgreSQLDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      RowUpdatingHandler(e);
    }
    #endregion Methods

  }
}
