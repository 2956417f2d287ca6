/*
 * Generates insert, update and delete commands for an SQLDataAdapter on top of DbCommandBuilder,
 * quoting identifiers in square brackets with backslash escapes and naming parameters with an "@"
 * prefix. The base class drives generation: it reads column metadata through GetSchemaTable and
 * asks this class for parameter names and placeholders. The typed Get*Command methods only cast
 * the base results to SQLCommand. Row-updating events reach the base handler through
 * SetRowUpdatingHandler, which unsubscribes when given the current adapter and subscribes
 * otherwise.
 */
using System.Data.Common;

namespace System.Data.CData.SQL {

    public class SQLCommandBuilder : DbCommandBuilder {

        /// <summary>
        /// These brackets are the delimiters that QuoteIdentifier adds and UnquoteIdentifier
        /// strips.
        /// </summary>
        public SQLCommandBuilder() : base() {
            QuotePrefix = "[";
            QuoteSuffix = "]";
        }

        public SQLCommandBuilder(SQLDataAdapter dataAdapter) : this() {
            DataAdapter = dataAdapter;
        }

        /// <summary>
        /// Only the getter is overridden, so reads return OverwriteChanges whatever value a caller
        /// sets.
        /// </summary>
        override public ConflictOption ConflictOption {
            get { return System.Data.ConflictOption.OverwriteChanges;}
        }

        new public SQLDataAdapter DataAdapter {
            get { return (SQLDataAdapter)base.DataAdapter; } 
            set { base.DataAdapter = value; }
        }

        /// <summary>
        /// Fills the command's parameters. An OutOfMemoryException or StackOverflowException is
        /// rethrown after an open connection is closed; other exceptions propagate.
        /// </summary>
        static public void DeriveParameters(SQLCommand command) {
            // A null command is rejected before any call.
            if (null == command) { throw new ArgumentNullException("command"); }
            try {
                command.FillDeriveParameters();
	        }
            catch (System.OutOfMemoryException) {
                if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
                    command.Connection.Close();
                }
                throw;
            }
            catch (System.StackOverflowException) {
                if (command != null && command.Connection != null && command.Connection.State == ConnectionState.Open) {
                    command.Connection.Close();
                }
                throw;
            }
        }
        
        /// <summary>
        /// Left empty, so no details from the schema row are copied onto generated parameters.
        /// </summary>
        override protected void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause) {
        }

        override public string QuoteIdentifier(string unquotedIdentifier) {
            // Backslashes are escaped first so the backslashes added before brackets are not
            // doubled afterwards; for example a]b becomes [a\]b].
            unquotedIdentifier = unquotedIdentifier.Replace("\\", "\\\\")
                                                    .Replace("[", "\\[")
                                                    .Replace("]", "\\]");

            string quotedIdentifier = QuotePrefix + unquotedIdentifier + QuoteSuffix;

            return quotedIdentifier;
        }
                
        override public string UnquoteIdentifier(string quotedIdentifier) {
            if (string.IsNullOrEmpty(quotedIdentifier)) {
                return quotedIdentifier;
            }

            // Only text beginning with '[' is unquoted: the first and last characters are dropped,
            // then escapes are undone, so [a\]b] returns a]b; other text is returned unchanged.
            if (quotedIdentifier[0] == '[') {
                quotedIdentifier = quotedIdentifier.Substring(1, quotedIdentifier.Length - 2);
                quotedIdentifier = quotedIdentifier.Replace("\\[", "[")
                                                    .Replace("\\]", "]")
                                                    .Replace("\\\\", "\\");
            }

            return quotedIdentifier;
        }

        new public SQLCommand GetDeleteCommand() {
            return (SQLCommand)base.GetDeleteCommand();
        }
        new public SQLCommand GetDeleteCommand(bool useColumnsForParameterNames) {
            return (SQLCommand)base.GetDeleteCommand(useColumnsForParameterNames);
        }

        new public SQLCommand GetInsertCommand() {
            return (SQLCommand)base.GetInsertCommand();
        }
        new public SQLCommand GetInsertCommand(bool useColumnsForParameterNames) {
            return (SQLCommand)base.GetInsertCommand(useColumnsForParameterNames);
        }

        override protected string GetParameterName(int parameterOrdinal) {
            // Ordinal 3 gives "@p3", and GetParameterPlaceholder returns the same text, so the
            // names in the SQL match the parameter names.
            return "@p" + parameterOrdinal;
        }
        override protected string GetParameterName(string parameterName) {
            return "@" + parameterName;
        }
        override protected string GetParameterPlaceholder(int parameterOrdinal) {
            return GetParameterName(parameterOrdinal);
        }
        override protected DataTable GetSchemaTable(DbCommand sourceCommand) {
            // SchemaOnly with KeyInfo returns column and key metadata without rows; the reader is
            // closed in the finally block even if GetSchemaTable throws.
            IDataReader reader = sourceCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
            try {
                return reader.GetSchemaTable();
            } finally {
                reader.Close();
            }
        }

        new public SQLCommand GetUpdateCommand() {
            return (SQLCommand)base.GetUpdateCommand();
        }
        new public SQLCommand GetUpdateCommand(bool useColumnsForParameterNames) {
            return (SQLCommand)base.GetUpdateCommand(useColumnsForParameterNames);
        }

        override protected void SetRowUpdatingHandler(DbDataAdapter adapter) {
            // Passing the adapter already held removes the handler; passing any other adapter adds
            // it.
            if (adapter == base.DataAdapter) {
                ((SQLDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
            }
            else {
                ((SQLDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
            }
        }

        private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
            // Forwards each event to the base handler, which supplies the generated command for
            // the row being updated.
            RowUpdatingHandler(e);
        }
    }
}
