namespace QueryEngine
{
    /// <summary>
    /// Base class for a command that patches rows at the service.
    /// </summary>
	internal abstract class UpdateRequestHandler : EndpointBase, IStatementBuilder, IScriptRunner, IBatchHandler
    {
        /// <summary>
        /// Contains the current result table.
        /// </summary>
        protected internal BulkRowsTable DataSource;

        /// <summary>
        /// Contains the SQL text of the query that supplies the rows.
        /// </summary>
        protected internal string TargetName;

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

        /// <summary>
        /// Called to set up instance variables that the command will need.
        /// </summary>
        /// <param name="a">The <see cref="IDocumentNode"/> invoking this command.</param>
        public virtual void PrepareDelete(IDocumentNode a)
        {
            Configure(a);

            this.HttpMethod = "patch";
            base.Path = "/";
        }

        /// <summary>
        /// Collects the rows to send and, when a URL is set, sends the request
        /// and writes the results or the number of affected rows.
        /// </summary>
        public virtual void PerformDelete()
        {
            // Get the input values of the parameters
            IEntry[] a;

            bool qv = Command.GetUpdate().GetSpec() == null;
            if (!qv)
            {
                TargetName = Command.GetUpdate().GetSpec().ToSql(); // Retrieves the SQL command.
                this.DataSource = Session.CreateTable();
                // If the SQL command is specified, execute it to get
                // the rows. Otherwise, leave them uninitialized.
                try
                {
                    a = StringHelper.IsNullOrEmpty(TargetName) ? null : this.DataSource.SelectRowsByName(TargetName);
                }
                catch (System.Exception error)
                {
                    throw new QueryExecutionException(StringHelper.DescribeError(error));
                }
                this.DeleteBatch(a);
            }
            else
            {
                this.ResolveTargets();
            }

            qv = !StringHelper.IsNullOrEmpty(Url);
            if (qv)
            {
                this.Settings.SetUrl(Url);
                this.Settings.SetPath(base.Path);
                this.Settings.SetMethod(this.HttpMethod);

                bool result = SendRequest(Source, Options, this, this.Settings);

                if (DataSource != null)
                {
                    ConnectionHelper.WriteResults(Transforms, this.DataSource, Rows, Output, TargetName);
                }
                else
                {
                    if (PendingRows.Size() > 0)
                    {
                        UpdateCommand.WriteAffectedRows(Output, PendingRows.Size());
                        UpdateCommand.WriteRows(Output, PendingRows);
                    }
                    else
                    {
                        if (ShouldReturnOne)
                        {
                            UpdateCommand.WriteAffectedRows(Output, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the rows returned by the source query.
        /// </summary>
        /// <param name="a">The rows.</param>
        public virtual void DeleteBatch(IEntry[] a)
        {
            throw new ConnectionException("Generic Update", "You must override this method.");
        }

        /// <summary>
        /// Sends a single row.
        /// </summary>
        /// <param name="a">The row.</param>
        public virtual void DeleteItem(IEntry a)
        {
            throw new ConnectionException("Generic Update", "You must override this method.");
        }


        /// <summary>
        /// Called to signal that another record has been added to the results.
        /// </summary>
        /// <param name="a">The record.</param>
        public virtual void RunScript(IEntry a)
        {
            bool ib = this.DataSource == null;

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

        /// <summary>
        /// Returns the statement text.
        /// </summary>
        public string GetStatement()
        {
            string text = null;
            return text;
        }

        protected UpdateRequestHandler()
        {
        }
    }
}
