/*
 * Sends a create either as one batch request or as a single POST. Execute runs the base query step
 * and then ValidateRequiredColumns. That method collects the required columns and then branches on
 * GetCreateRow: a NativeQuery row goes to CreateBatch, and anything else goes to CreateSingle.
 * AddRow gets items and, when a Resolver is set, keeps them in createdRows so MarkSuccess can use
 * them after a batch request succeeds.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class CreateOperation : BatchRequestProcessor, CallDefinition, ILinkVisitor
	{
		protected internal	ResultList<IItem> createdRows = new ResultList<IItem>();

		public void Execute(ContextHandle handle)
		{
			base.ExecuteQuery(handle);
			this.ValidateRequiredColumns();
		}

		public void ValidateRequiredColumns()
		{
			// A non-null row is returned only when the parser's U() is a NativeQuery, and only
			// then is the batch path taken.
			ParameterSetSource row = this.GetCreateRow(query);
			this.CollectRequiredColumns();

			if(row != null)
				this.CreateBatch(row);
			else
				this.CreateSingle();
		}

		private void CreateBatch(ParameterSetSource row)
		{
			try
			{
				string target = row.K();
				BatchRequest batch = this.ResolveTarget(target);

				BatchOperationContext batchContext = new BatchOperationContext(
					batch,
					row.ut(),
					this.query.UR().ut(),
					this.query.UR().uG(),
					connection);

				// A fresh empty ResultList is passed here, not createdRows.
				string[] parts = this.BuildBatchParts(
					new ResultList<IItem>(),
					batch,
					batchContext,
					"create");

				// parts[0] is paired with the "url" key and parts[1] with "postdata"; repeated
				// elements are read from /json/parts/payload.
				this.request.IB("postdata", parts[1]);
				this.request.IB("url", parts[0]);
				this.request.IB("requesttype", "POST");
				this.request.IB("repeatElementXpath", "/json/parts/payload");
				this.request.IB("content-type", "application/vnd.oracle.adf.batch+json");

				try
				{
					context.WB(new RequestExecutor(), this.request, this);
					this.MarkSuccess(this.createdRows, this.Resolver);
				}
				catch(QueueException e)
				{
					// A QueueException that IsErrorResponse accepts becomes per-row results
					// through ParseBatchResponse. Any other QueueException is rethrown, and the
					// outer catch then wraps it.
					if(this.IsErrorResponse(
						e.O(),
						e.E()))
						this.ParseBatchResponse(
							e.O(),
							this.rowIndexes,
							this.Resolver,
							e.E());
					else
						throw;
				}
			}
			catch(Exception e)
			{
				// Every failure leaves as an OperationFailure built by ErrorFormatter.w, including
				// a QueueException rethrown above.
				throw new OperationFailure(
					ErrorFormatter.w(e));
			}
		}

		private void CreateSingle()
		{
			queryDefinition.P(
				query.U(),
				query.K());

			string url = this.request.Sm("hosturl")
				+ queryDefinition.g();

			base.ValidateRequiredColumns();

			string payload = this.BuildJsonPayload(queryDefinition.F());

			// When aE holds for the built payload, "{}" is sent as the body instead.
			this.request.IB("postdata", PropertyNameValidator.aE(payload) ? "{}" : payload);
			this.request.IB("url", url);
			this.request.IB("requesttype", "POST");
			this.request.IB("repeatElementXpath", "/json");

			// Unlike the batch path, the executor is wrapped in AffectedRowsOperation.
			context.WB(
				new AffectedRowsOperation(new RequestExecutor()),
				this.request,
				this);
		}

		private void CollectRequiredColumns()
		{
			// A column's s() value is added only when aE fails for its "other:reference" attribute
			// and Ra() is true.
			foreach(ColumnInfo column in selectSource.U())
				if(!PropertyNameValidator.aE(
					column.hA("other:reference"))
					&& column.Ra())
						this.requiredColumns.Add(
							column.s());
		}

		public ParameterSetSource GetCreateRow(SqlParser parser)
		{
			ParameterSetSource row = parser.U();
			return (row is NativeQuery) ?
				parser.UR().F() :
				null;
		}
		
		public string GetInfoText()
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.SS("<rsb:info>");
			builder.SS("</rsb:info>");
			return builder.ToString();
		}
		
		public void AddRow(IItem item)
		{
			if(this.Resolver != null)
				this.createdRows.Add(item);
			else
				context.op();
		}
	}
}
