/*
 * Runs a delete statement against an OData service, either as one request or as batches built by
 * BatchOperationBase. ExecuteOperation initialises the delete, then takes the single-request path
 * when query.bW() is non-null and its bi() is null, and otherwise calls SendBatch. In batch mode
 * each AddOperation call also records the identifying values of its row in changeRequests, which
 * SendRequest passes on with the batch responses.
 */
using System;

namespace App.ConnectionMetadata
{
	internal class BatchDeleteOperation : BatchOperationBase
	{
		public string GetTargetName()
		{
			string name = "";
			return name;
		}
		public void ExecuteDelete(IRequestContext context)
		{
			base.CD(context);
			this.ExecuteOperation(context);
		}
		public override void ExecuteOperation(IRequestContext context)
		{
			base.InitializeOperation(context, StatementType.Delete);
			IQueryContext query = (IQueryContext)context.xY("query");
			this.dji.nY("useidurl", "" + this.djl);
			IMetadataTable table = OperationHelper.A(this.djq, context, this.dji, query.bi().KR().Q(), query.bi().KR().B(), query.bi().f(), true);
			bool useBatch = query.bW() == null || query.bW().bi() != null;
			if (!useBatch)
			{
				query.bW().Kn();
				string text = this.k(query.bW().Kl(), table, this.r());
				// The id sent is targetId, unless KeywordValidator.Wv is true for it; then the id
				// computed from the row is used.
				this.dji.nY("id", (!KeywordValidator.Wv(this.targetId)) ? this.targetId : text);
				this.g(this.dji);
				this.k(this.dji, table);
				try
				{
					this.Af(new EntityRequest(), null);
				}
				catch (ODataOperationException ex)
				{
					// unexpected is false when the error text matches one of the four known
					// not-found or malformed-id messages; those become an ODataErrorException
					// carrying that text, and any other failure is rethrown unchanged.
					bool unexpected = (!KeywordValidator.Qr(ex).Contains("Resource not found for the segment") && !KeywordValidator.Qr(ex).Contains("The specified entity does not exist.") && !KeywordValidator.Qr(ex).Contains("Resource could not be discovered.") && !KeywordValidator.Qr(ex).Contains("Id is malformed."));
					if (!unexpected)
					{
						throw new ODataErrorException(KeywordValidator.Qr(ex));
					}
					throw;
				}
				// Reached only when the request did not throw, so one affected row is reported.
				context.ni("@affectedrows", "1");
				context.CA();
			}
			else
			{
				this.SendBatch(context);
			}
		}
		protected internal override string GetHttpVerb()
		{
			string verb = KeywordValidator.sT(this.dji.DU(""), "DELETE");
			return verb;
		}
		protected internal override void SendRequest(BatchRequest request, ChangeResponse[] responses)
		{
			base.v(this.djh, request, this.fieldMap, responses, this.djl, this.changeRequests);
		}
		protected internal override void AddOperation(int index, string contentType, BatchRequestBuilder builder, EntityType entity, EntityWriter writer, string requestPath)
		{
			ChangeResponse response = OperationHelper.Q(this.djh, entity, writer);
			string text = this.w(this.entityMap, this.requestInfo, this.r(), false, response, "");
			base.AddOperation(index, contentType, builder, entity, writer, KeywordValidator.sT(requestPath, (text ?? "") + this.L()));
			EntityProperties properties = new EntityProperties();
			// Without djl, only the computed Id is recorded, and nothing is recorded when it is
			// null; with djl, each fieldMap entry whose lower-cased column exists in the row with
			// a non-null value is copied instead.
			bool check = !this.djl;
			if (check)
			{
				check = (text != null);
				if (check)
				{
					properties.t("Id", text);
				}
			}
			else
			{
				Enumerator keys = this.fieldMap.g();
				while (keys.VO())
				{
					string key = (string)keys.Vi();
					string column = this.fieldMap.bb(key);
					check = (entity.GV(column.ToLower()) > -1);
					if (check)
					{
						string value = entity.Gq(entity.GV(column.ToLower()));
						check = (value != null);
						if (check)
						{
							properties.t(column, value);
						}
					}
				}
			}
			// Added even when empty, so changeRequests gains one entry per batched operation, in
			// the order AddOperation runs.
			this.changeRequests.Add(properties);
		}
		protected internal string targetId = "";
		protected internal OperationList changeRequests = new OperationList();
	}
}
