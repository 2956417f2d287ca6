/*
 * Runs a delete against the service. SetStatement calls PrepareDelete, which configures the
 * endpoint with the delete method and the root path, and then PerformDelete. PerformDelete either
 * loads the rows of the query's temporary table and hands them to DeleteBatch, or lets the
 * subclass pick targets through ResolveTargets, and then sends one request. Results come from the
 * loaded records when a temporary table was used, and otherwise from ResultRows. DeleteBatch and
 * DeleteItem throw in this class, so a subclass whose path reaches them must override them.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace QueryEngine
{
    internal abstract class DeleteOperation : EndpointBase, IDeleteOperation, IScriptRunner, IStatementBuilder
    {
        #region DeleteProcessor Members

        public virtual void SetStatement(IDocumentNode node)
        {
            this.PrepareDelete(node);
            this.PerformDelete();
        }

        public virtual void PrepareDelete(IDocumentNode node)
        {
            Configure(node);

            this.HttpMethod = "delete";

            ResourcePath = "/";
        }

        public virtual void PerformDelete()
        {
            if (Statement.GetQuery().GetTempTable() != null)
            {
                // The temporary table's name becomes TargetKey, which selects the rows here and is
                // passed on again when the deleted rows are written.
                TargetKey = Statement.GetQuery().GetTempTable().GetTableName();

                Source = Connection.GetQueryBuilder();

                IEntry[] rows = null;

                try
                {
                    // An empty or null name gives a null row array instead of a lookup; any lookup
                    // error is converted and rethrown wrapped.
                    rows = StringHelper.IsNullOrEmpty(TargetKey) ? null : (IEntry[])Source.SelectRowsByName(TargetKey);
                }
                catch (Exception ex)
                {
                    throw new WrappedException(CryptoException.Convert(ex));
                }

                DeleteBatch(rows);
            }
            else
            {
                this.ResolveTargets();
            }

            this.WebRequest.SetUrl(Url);
            this.WebRequest.SetPath(ResourcePath);
            this.WebRequest.SetMethod(this.HttpMethod);
            Send(RequestConnector, base.RequestProperties, this, this.WebRequest);

            // A non-null Source marks the temporary-table path, so results are written from the
            // loaded records; otherwise ResultRows gives the count and the rows, and a completed
            // request with no rows reports one affected row.
            if (Source != null)
            {
                ConnectionHelper.WriteDeletedRows(ChildTables, Source, Records, base.Document, TargetKey);
            }
            else
            {
                if (this.ResultRows.Size() > 0)
                {
                    UpdateCommand.WriteAffectedRows(base.Document, this.ResultRows.Size());

                    UpdateCommand.WriteRows(base.Document, this.ResultRows);
                }
                else
                {
                    if (IsCompleted)
                    {
                        UpdateCommand.WriteAffectedRows(base.Document, 1);
                    }
                }
            }
        }

        public virtual void DeleteBatch(IEntry[] rows)
        {
            throw new ConnectionException("Generic Delete", "You must override this method.");
        }

        public virtual void DeleteItem(IEntry row)
        {
            throw new ConnectionException("Generic Delete", "You must override this method.");
        }

        public virtual void RunScript(IEntry row)
        {
            // Rows are deleted one at a time only when a temporary table was loaded; otherwise the
            // row is just closed in the document.
            if (Source != null)
            {
                DeleteItem(row);

                return;
            }

            this.OnRecordSkipped(row);
        }

        public virtual void OnRecordSkipped(IEntry row)
        {
            base.Document.EndRow();
        }

        #endregion

        #region IApplyConditions Members

        public abstract void ResolveTargets();

        #endregion

        public string GetStatement()
        {
            string functionReturnValue = null;

            return functionReturnValue;
        }

        protected internal ConstraintStateList<IEntry> Records = new ConstraintStateList<IEntry>();
        protected internal ColumnDefinition[] ChildTables = null;
        protected internal bool IsCompleted = false;
        protected internal BulkRowsTable Source;
        
        protected internal string TargetKey;

        protected DeleteOperation()
        {
        }
    }
}
