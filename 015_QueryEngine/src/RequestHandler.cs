using System;

namespace QueryEngine
{
    /// <summary>
    /// Base class for a command that posts rows to the service and
    /// can send back 0..n rows of data.
    /// </summary>
	internal abstract class RequestHandler : EndpointBase, IScriptRunner, IStatementBuilder, IBatchHandler
    {
        /// <summary>
        /// Contains the current result table.
        /// </summary>
        protected internal BulkRowsTable DataSource;

        /// <summary>
        /// Contains the SQL text of the query that supplies the rows.
        /// </summary>
        protected internal string QueryName;

        /// <summary>
        /// Contains each row that is passed to the command.
        /// </summary>
        protected internal ConstraintStateList<IEntry> Rows = new ConstraintStateList<IEntry>();

        /// <summary>
        /// Contains the output columns.
        /// </summary>
        protected internal ColumnDefinition[] Transforms = null;

        /// <summary>
        /// Set to report one affected row when no rows were collected.
        /// </summary>
        protected internal bool ShouldReturnOne = false;

        /// <summary>
        /// This method must be implemented to prepare the request when
        /// no source query supplies the rows.
        /// </summary>
        public abstract void ResolveTargets();


        /// <summary>
        /// Called to begin execution of the command.
        /// </summary>
        /// <param name="a">The command node.</param>
        public virtual void SetStatement(IDocumentNode a)
        {
            this.PrepareDelete(a);
            this.PerformDelete();
        }

        public virtual void PrepareDelete(IDocumentNode a)
        {
            Configure(a);

            Path = "/";
            this.HttpMethod = "post";
        }

        /// <summary>
        /// Collects the rows to send, sends the request and writes the
        /// results or the number of affected rows.
        /// </summary>
        public virtual void PerformDelete()
        {
            // Get the input values of the parameters
            ColumnCheck a = Command;
            ColumnSpec c = this.ResolveSource(a);
            IEntry[] e;
            bool ib = c != null;
            if (!ib)
            {
                this.ResolveTargets();
            }
            else
            {

                QueryName = c.ToSql(); // Retrieves the SQL command.
                DataSource = Session.CreateTable();
                // If the SQL command is specified, execute it to get
                // the rows. Otherwise, leave them uninitialized.
                try
                {
                    e = (StringHelper.IsNullOrEmpty(QueryName) ? null : DataSource.SelectRowsByName(QueryName));
                }
                catch (System.Exception cd)
                {
                    throw new QueryExecutionException(CryptoException.Describe(cd));
                }
                DeleteBatch(e);
            }

            ib = Source == null;
            if (!ib)
            {
                this.Settings.SetUrl(Url);
                this.Settings.SetPath(Path);
                this.Settings.SetMethod(this.HttpMethod);
                SendRequest(Source, Options, this, this.Settings);
            }

            ib = DataSource != null;
            if (!ib)
            {
                ib = base.PendingRows.Size() <= 0;
                if (!ib)
                {
                    UpdateCommand.WriteAffectedRows(Output, base.PendingRows.Size());
                    UpdateCommand.WriteRows(Output, base.PendingRows);
                }
                else
                {
                    ib = !ShouldReturnOne;
                    if (!ib)
                    {
                        UpdateCommand.WriteAffectedRows(Output, 1);
                    }
                }
                
            }
            else
            {
                ConnectionHelper.WriteResults(Transforms, DataSource, this.Rows, Output, QueryName);
            }
        }

        public virtual ColumnSpec ResolveSource(ColumnCheck a)
        {
            ColumnSpec c = a.GetTarget();
            ColumnSpec d;
            bool ib = !(c is IBulkInsert);
            if (!ib)
            {
                d = a.GetRequest().GetSpec();
            }
            else
            {
                d = null;
            }
            return d;
        }

        /// <summary>
        /// Sends the rows returned by the source query.
        /// </summary>
        /// <param name="a">The rows.</param>
        public virtual void DeleteBatch(IEntry[] a)
        {
            throw new ConnectionException("Generic Insert", "You must override this method.");
        }

        /// <summary>
        /// Sends a single row.
        /// </summary>
        /// <param name="a">The row.</param>
        public virtual void DeleteItem(IEntry a)
        {
            throw new ConnectionException("Generic Insert", "You must override this method.");
        }


        /// <summary>
        /// Called to signal that another record has been added to the results.
        /// </summary>
        /// <param name="a">The record.</param>
        public virtual void RunScript(IEntry a)
        {
            bool ib = DataSource == null;

            if (!ib)
            {
                DeleteItem(a);
            }
            else
            {                
                this.OnRecordSkipped(a);
            }

        }

        /// <summary>
        /// Adds the current row to the output.
        /// </summary>
        /// <param name="a">The record.</param>
        public virtual void OnRecordSkipped(IEntry a)
        {
            Output.AddRow();
        }

        public string GetStatement()
        {
            string text = null;
            return text;
        }

    }
}
