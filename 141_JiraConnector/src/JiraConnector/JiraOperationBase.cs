/*
 * Runs a Jira table operation either from rows of a temporary table named in the query's FROM
 * clause or through the subclass hook RunCore. It then sends any prepared REST request with itself
 * as row handler and reports results. With a temp-table client, rows go to the subclass's
 * ProcessRecord and results are written from Columns and PendingRequests. Otherwise the row count
 * comes from Results, or is 1 when IsDone is set.
 */
using System;

namespace JiraConnector
{
	internal abstract class JiraOperationBase : JiraTableBase, IRowHandler, IBatchItem, ExecutableOperation
	{
		protected internal TempTableClient Client = null;
		protected internal string ResourcePath = null;
		protected internal RecordQueue<ResultRow> PendingRequests = new RecordQueue<ResultRow>();
		protected internal ColumnMetadata[] Columns = null;
		protected internal bool IsDone = false;

		protected JiraOperationBase()
		{
		}
		public abstract void RunCore();

		public virtual void RunRequest(OperationRequest request)
		{
			// RunRequest always sets up a delete request with a root repeat path before executing
			// it.
			this.PrepareDelete(request);
			ExecuteOperation();
		}
		public virtual void PrepareDelete(OperationRequest request)
		{
			ApplyConnectionSettings(request);
			this.RequestMethod = "delete";
			RepeatXPath = "/";
		}

		public virtual void ExecuteOperation()
		{
			ColumnRequest target = ResolveTarget(base.Parser);
			if (target != null)
			{
				this.ResourcePath = base.Parser.GetSelect().GetFrom().GetText();
				Client = Connection.CreateClient();
				TempTableResult result;
				try
				{
					// An empty FROM text skips the query, so ApplyResult receives null; query
					// failures are rethrown wrapped.
					result = ConnectionStringParser.IsNullOrEmpty(this.ResourcePath) ? null : Client.Query(TableReference.Parse(this.ResourcePath).ToQuery());
				}
				catch (System.Exception ex)
				{
					throw ExceptionFactory.Wrap(ex);
				}
				this.ApplyResult(result);
			}
			else
			{
				RunCore();
			}

			if (Request != null)
			{
				this.RequestOptions.SetUrl(RequestUrl);
				this.RequestOptions.SetRepeatXPath(RepeatXPath);
				this.RequestOptions.SetMethod(this.RequestMethod);
				SendRequest(Request, Settings, this, this.RequestOptions);
			}
			if (Client != null)
			{
				StateHelper.WriteResults(this.Columns, Client, this.PendingRequests);
			}
			else if (this.Results.GetCount() > 0)
			{
				ResultReporter.SetRowCount(Context, this.Results.GetCount());
				ResultReporter.SetRows(Context, this.Results);
			}
			else if (IsDone)
			{
				ResultReporter.SetRowCount(Context, 1);
			}
		}

		public virtual ColumnRequest ResolveTarget(SqlParser parser)
		{
			ColumnRequest func_result = parser.GetTarget();
			// Only a TempTableSource target yields a non-null value, and that value switches
			// ExecuteOperation to the temp-table path.
			if (func_result is TempTableSource)
			{
				func_result = parser.GetSelect().GetFrom();
			}
			else
			{
				func_result = null;
			}
			return func_result;
		}
		public virtual void ApplyResult(TempTableResult result)
		{
			// Throws unless overridden, so subclasses that use the temp-table path must provide
			// this method and ProcessRecord.
			throw ErrorFactory.CreateError(0, "You must override this method.", new object[0]);
		}
		public virtual void ProcessRecord(ResultRow record)
		{
			throw ErrorFactory.CreateError(0, "You must override this method.", new object[0]);
		}
		public virtual void HandleRecord(ResultRow record)
		{
			if (Client != null)
			{
				this.ProcessRecord(record);
			}
			else
			{
				FinishRecord(record);
			}
		}
		public virtual void FinishRecord(ResultRow record)
		{
			Context.CompleteRow();
		}
		
		public string GetPrefix()
		{
			string func_result = null;
			return func_result;
		}
	}
}
