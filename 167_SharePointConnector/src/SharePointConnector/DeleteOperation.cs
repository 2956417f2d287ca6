/*
 * Deletes rows, either one entity through a direct request or many through the inherited batch
 * path. ExecuteRequest binds a delete statement and takes the batch path when the delete statement
 * is null or has a J() part. Otherwise it resolves one id, sends an empty payload through vD and
 * reports one affected row. On the batch path, WriteOperation also records a PropertyBag for each
 * operation in Changes. SendBatchRequest passes Changes to base.L, which the base class does not
 * do.
 */
using System;

namespace SharePointConnector
{
	internal class DeleteOperation : CudOperationBase, IOperation
	{
		public string GetDefaultTarget()
		{
			string text = "";
			return text;
		}

		public void ExecuteSingle(RequestContext b)
		{
			base.y(b);
			this.ExecuteRequest(b);
		}

		public override void ExecuteRequest(RequestContext b)
		{
			base.BindStatement(b, StatementKind.Delete);
			QueryStatement queryStatement = (QueryStatement)b.Yl("query");
			base.dlg.bl("useidurl", string.Concat(dlj));
			BatchRequest batchRequest = FeedReaderBase.E(base.N, b, dlg, queryStatement.p().XF().S(), queryStatement.p().XF().p(), queryStatement.p().M(), true);
			if (queryStatement.t() == null || queryStatement.t().J() != null)
			{
				this.ExecuteBatch(b);
				return;
			}
			queryStatement.t().Xb();
			string text = this.t(queryStatement.t().XD(), batchRequest, this.U());
			// A TargetKey that passes StringHelper.hY is used in place of the id computed from the
			// statement.
			base.dlg.bl("id", (!StringHelper.hY(this.TargetKey)) ? this.TargetKey : text);
			this.d(dlg);
			this.r(dlg, batchRequest);
			try
			{
				this.vD(new EmptyPayload(), null);
			}
			catch (ConnectorException ex)
			{
				// Four known not-found and malformed-id messages become an ODataResponseException
				// with the same text. Any other ConnectorException is rethrown unchanged.
				if (StringHelper.YQ(ex).Contains("Resource not found for the segment") || StringHelper.YQ(ex).Contains("The specified entity does not exist.") || StringHelper.YQ(ex).Contains("Resource could not be discovered.") || StringHelper.YQ(ex).Contains("Id is malformed."))
				{
					throw new ODataResponseException(StringHelper.YQ(ex));
				}
				throw;
			}
			// "1" is reported only after vD returns without an exception.
			b.bA("@affectedrows", "1");
			b.hs();
		}

		protected internal override string GetHttpMethod()
		{
			string result = StringHelper.KI(dlg.vR(""), "DELETE");
			return result;
		}

		protected internal override void SendBatchRequest(RequestFactory writer, BatchPart[] dependencies)
		{
			base.L(base.Y, writer, NameMap, dependencies, dlj, this.Changes);
		}

		protected internal override void WriteOperation(int i, string url, BatchWriter batch, RequestMessage tbl, OperationContext rcrd, string repeatPath)
		{
			BatchPart batchPart = FeedReaderBase.W(base.Y, tbl, rcrd);
			// The incoming repeatPath and the key text followed by f() go through StringHelper.KI
			// to choose the operation path.
			string text = a(base.ParameterMap, base.Batch, this.U(), false, batchPart, "");
			base.WriteOperation(i, url, batch, tbl, rcrd, StringHelper.KI(repeatPath, text + this.f()));
			PropertyBag propertyBag = new PropertyBag();
			// With dlj, the bag holds only Id. Without it, each NameMap value is looked up as a
			// lower-case column, and non-null cells are stored under the mapped name.
			if (dlj)
			{
				if (text != null)
				{
					propertyBag.S("Id", text);
				}
			}
			else
			{
				Enumerator enumerator = NameMap.U();
				while (enumerator.gu())
				{
					string text2 = (string)enumerator.gA();
					string text3 = NameMap.S(text2);
					if (tbl.Pg(text3.ToLower()) > -1)
					{
						string text4 = tbl.Pc(tbl.Pg(text3.ToLower()));
						if (text4 != null)
						{
							propertyBag.S(text3, text4);
						}
					}
				}
			}
			// One bag is added for every operation written, even when it is empty.
			this.Changes.Add(propertyBag);
		}

		protected internal string TargetKey = "";

		protected internal DataSink Changes = new DataSink();
	}
}
