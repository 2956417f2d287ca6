/*
 * Keeps the state of a connection's current and last operation. Before a run it holds the query,
 * runner and context; after a run it holds the completed query, native text, result rows and
 * result code. Initialize stores the inputs, SetResults records the outcome and clears the dirty
 * flag, and Reset clears the contexts and drops every reference. Rows come from lastResults when
 * present, otherwise from the connection's table cache under "LastResultInfo".
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
    /// <summary>
    /// Handles operation results/states.
    /// </summary>
    class ResultState
    {
        /// <summary>
        /// Constructs a new ResultState object.
        /// </summary>
        /// <param name="parentThread">The connection that created this object.</param>
        public ResultState(Connection parentThread) {
            this.connection = parentThread;
            // -1 marks that no result code is set yet; Reset restores the same value.
            this.resultCode = -1;
        }
        /// <summary>
        /// Gets the catalog of the completed query.
        /// </summary>
        public string GetResultText() {
            // Null until SetResults supplies a completed query, and null again after Reset; the
            // two accessors below behave the same way.
            string result = this.completedQuery == null ? null : this.completedQuery.GetCatalog();
            return result;
        }
        /// <summary>
        /// Gets the schema of the completed query.
        /// </summary>
        public string GetResultKey() {
            string result = this.completedQuery == null ? null : this.completedQuery.GetSchema();
            return result;
        }
        /// <summary>
        /// Gets the name of the completed query.
        /// </summary>
        public string GetResultSource() {
            string result = this.completedQuery == null ? null : this.completedQuery.GetName();
            return result;
        }
        /// <summary>
        /// Gets the completed query.
        /// </summary>
        public SelectQuery GetCurrentResult() {
            SelectQuery result = this.completedQuery;
            return result;
        }
        /// <summary>
        /// Gets the runner of the operation.
        /// </summary>
        public ICommandText GetResultMeta() {
            ICommandText result = this.runner;
            return result;
        }
        /// <summary>
        /// Gets the native command text of the completed operation.
        /// </summary>
        public string GetQueryText() {
            string result = this.nativeStatement;
            return result;
        }
        /// <summary>
        /// Gets the list of results set by the last operation.
        /// </summary>
        /// <returns>Results list</returns>
        public ResultList<ResultRow> GetLastResults() {
            ResultList<ResultRow> result = lastResults;
            return result;
        }
        /// <summary>
        /// Gets either the last results or the
        /// results stored in the connection's table cache.
        /// </summary>
        public ResultList<ResultRow> GetResults() {
            ResultList<ResultRow> result;
            // Cached rows win. Otherwise the table cache is read on every call, because
            // LoadLastResults does not store what it reads in lastResults.
            bool rw = (lastResults != null);
            if (rw)
                result = lastResults;
            else
                result = this.LoadLastResults();
            return result;
        }
        /// <summary>
        /// Gets the results stored in the connection's table cache.
        /// </summary>
        /// <returns>List of results set</returns>
        public ResultList<ResultRow> LoadLastResults() {
            BulkRowsManager dms = this.connection.GetTableCache();
            // Returns null when the table cache has no LastResultInfo table. The rows are copied
            // into a new list, so changes to the returned list do not touch the array from
            // ReadRowsByName.
            bool rw = dms.HasTable("LastResultInfo");
            ResultList<ResultRow> result;
            if (rw) {
                ResultRow[] results = dms.ReadRowsByName("LastResultInfo");
                ResultList<ResultRow> lres = new ResultList<ResultRow>();
                foreach (ResultRow r in results) { lres.Add(r); }
                result = lres;
            }
            else
                result = null;
            return result;
        }
        /// <summary>
        /// Gets the last operation code.
        /// </summary>
        public int GetResultPosition() {
            int dbresult = resultCode;
            return dbresult;
        }
        /// <summary>
        /// Returns the last results if the given name matches the completed query.
        /// </summary>
        /// <param name="tableName">Table name</param>
        /// <returns>List of last results</returns>
        public ResultList<ResultRow> FindResultsForQuery(string tableName) {
            ResultList<ResultRow> var = this.lastResults;
            // Returns null when CZ holds for the name, when no rows are cached, or when ra() is
            // not above zero. The table cache is never consulted here.
            bool rw = StringUtil2.CZ(tableName) || var == null || !(var.ra() > 0);
            ResultList<ResultRow> result;
            if (rw)
                result = null;
            else {
                // Rows are returned only when the name passes uQ against the completed query's
                // name. A mismatch returns null even when rows are held.
                rw = StringUtil2.uQ(tableName, this.GetResultSource());
                if (rw) {
                    int context = this.connection.GetVerbosity();
                    string log = this.connection.GetDatabaseName();
                    // Logging needs a verbosity of 5 or more and a database name for which CZ
                    // fails.
                    rw = (context >= 5 && !StringUtil2.CZ(log));
                    if (rw) {
                        try {
                            string s = "";
                            // Joins "field : value" pairs with " ; ", taken from the row at
                            // LB(ra() - 1) with values from sh(field, 0). Fields A and B give "A :
                            // v1 ; B : v2".
                            ResultRow dm12 = var.LB(var.ra() - 1);
                            string[] fields = dm12.xj();
                            foreach (string str in fields) {
                                rw = (s.Length > 0);
                                if (rw)
                                    s += " ; ";
                                s += str + " : " + dm12.sh(str, 0);
                            }
                            this.connection.LogMessage(5, LogCategory.SqlResultSet, "[LastResults] {0}\r\n", new object[] { s });
                        }
                        catch (LogException) {
                            // Ignore logging errors.
                        }
                    }
                    result = this.lastResults;
                }
                else
                    result = null;
            }
            return result;
        }
        /// <summary>
        /// Gets the context of the native statement.
        /// </summary>
        public IItemCollection GetSecondaryCursor() {
            IItemCollection result = this.nativeContext;
            return result;
        }
        /// <summary>
        /// Gets the flag set by <see cref="SetDirty"/>.
        /// </summary>
		public bool IsDirty() {
			// halted changes only through SetDirty. SetResults clears it, and Reset leaves it as
			// it is.
			bool result = halted;
			return result;
		}
        /// <summary>
        /// Sets the operation to execute, its runner and its execution context.
        /// </summary>
        /// <param name="operation">An operation to execute.</param>
        /// <param name="runner">A running executer.</param>
        /// <param name="context">Execution context</param>
		public void Initialize(SelectQuery operation, ICommandText runner, IItemCollection context) {
			this.operation = operation;
			this.runner = runner;
			this.context = context;
		}
        /// <summary>
        /// Sets the data of a completed statement operation.
        /// </summary>
        /// <param name="stmt">Statement completed.</param>
        /// <param name="nativeStatement">Native run text.</param>
        /// <param name="oldLastResults">LastResults of the operation completed.</param>
        /// <param name="opResultConstraint">Operation code set by the operation</param>
		public void SetResults(SelectQuery stmt, string nativeStatement, ResultList<ResultRow> oldLastResults, int opResultConstraint) {
			// Replaces everything from the previous completion. The new lastResults also takes
			// precedence over the table cache in GetResults.
			this.completedQuery = stmt;
			this.nativeStatement = nativeStatement;
            this.lastResults = oldLastResults;
            this.resultCode = opResultConstraint;
            this.SetDirty(false);
		}
        /// <summary>
        /// Sets the flag returned by <see cref="IsDirty"/>.
        /// </summary>
        public void SetDirty(bool result)
        {
            this.halted = result;
        }
        /// <summary>
        /// Clears the execution contexts and releases the references held.
        /// </summary>
		public void Reset() {
			// Each context is cleared before its reference is dropped. Errors are swallowed so one
			// failing context does not stop the rest of the reset.
			bool W = (this.context != null);
			if (W)
				try {
					this.context.ClearItems();
				}
                catch (Exception) {
					// Ignore exceptions;
				}
			W = (nativeContext != null);
			if (W)
				try {
					this.nativeContext.ClearItems();
				}
                catch (Exception) {
                    // Ignore exceptions;
                }
			operation = null;
			this.completedQuery = null;
			this.runner = null;
			this.context = null;
			lastResults = null;
			this.nativeContext = null;
			resultCode = -1;
			this.nativeStatement = null;
		}
        /// <summary>
        /// The connection that created the current object.
        /// </summary>
        Connection connection;
        /// <summary>
        /// Operation to execute.
        /// </summary>
        SelectQuery operation;
        /// <summary>
        /// The completed query.
        /// </summary>
        /// <remarks>Can be null.</remarks>
        SelectQuery completedQuery;
        /// <summary>
        /// The runner of <see cref="operation"/>.
        /// </summary>
        ICommandText runner;
        /// <summary>
        /// Execution context.
        /// </summary>
        IItemCollection context;
        /// <summary>
        /// State of the native statement.
        /// </summary>
        IItemCollection nativeContext;
        /// <summary>
        /// List of results processed by the current operation.
        /// </summary>
        ResultList<ResultRow> lastResults;
        /// <summary>
        /// Result code of the operation.
        /// </summary>
        int resultCode;
        /// <summary>
        /// Native command run.
        /// </summary>
        string nativeStatement;
        /// <summary>
        /// Flag returned by <see cref="IsDirty"/>.
        /// </summary>
        bool halted;
    }
}
