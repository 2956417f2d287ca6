/*
 * Runs an insert statement against an OData service. ExecuteOperation initialises the statement
 * type the query reports. It then either calls Y with the entity links and the type and set names,
 * or resolves the table path and runs SendBatch, which calls back into AddOperation, BuildPayload
 * and PrepareRequest for each batch.
 */
namespace App.ConnectionMetadata
{
	internal class BatchInsertOperation : BatchOperationBase
	{
		public string GetEntitySetName()
		{
			string name = "";
			return name;
		}
		protected internal override string GetHttpVerb()
		{
			string verb = KeywordValidator.sT(this.dji.DU(""), "POST");
			return verb;
		}
		public override void ExecuteOperation(IRequestContext context)
		{
			this.queryStatement = (IQueryContext)context.xY("query");
			base.InitializeOperation(context, this.queryStatement.bM());
			this.dji.nY("useidurl", "" + this.djl);
			this.isDirectBatch = (this.operation == null || ((InsertStatement)this.operation).u() != null);
			bool isDirectBatch = this.isDirectBatch;
			if (!isDirectBatch)
			{
				this.Y(context, this.entityLinks, new EntityRequestOptions(), this.entityTypeName, this.entitySetName, "", "insert", null);
			}
			else
			{
				this.tablePath = KeywordValidator.sT(this.dji.DU("batch_tablehref"), this.requestInfo.sW("other:TableHref"));
				// With djm false, the base AddOperation adds no If-Match header to inserts.
				this.djm = false;
				this.SendBatch(context);
			}
		}
		protected internal override void AddOperation(int index, string contentType, BatchRequestBuilder builder, EntityType entity, EntityWriter writer, string requestPath)
		{
			string keyPath = this.nd(entity);
			// The base is entityPathOverride, or tablePath when KeywordValidator.Wv is true for
			// the override, followed by the key path and an optional slash: tablePath "Orders",
			// key path "(5)" and useTrailingSlash true give "Orders(5)/".
			string text = ((!KeywordValidator.Wv(this.entityPathOverride)) ? this.entityPathOverride : this.tablePath) + keyPath + (this.useTrailingSlash ? "/" : "");
			base.AddOperation(index, contentType, builder, entity, writer, KeywordValidator.sT(requestPath, text));
		}
		protected internal override string BuildPayload(string contentType, EntityType entity, EntityWriter writer)
		{
			// Passes true for isInsert, where the base BuildPayload passes false.
			string body = this.BuildBody(contentType, entity, writer, true);
			return body;
		}
		protected internal override void PrepareRequest()
		{
			IMetadataTable table = OperationHelper.A(this.djq, this.djh, this.dji, this.operation.KR().Q(), this.operation.KR().B(), this.operation.f(), true);
			string text = this.o(table);
			// FlushBatch calls this just before each batch is sent; only XML content types get a
			// RepeatPath, and other types leave the options unchanged.
			bool isXml = text.Contains("xml");
			if (isXml)
			{
				this.dji.nY("RepeatPath", "/entry/content/properties");
			}
		}
		internal LookupTable<string, EntityLink> entityLinks = new LookupTable<string, EntityLink>();
		protected internal string entitySetName = "";
		protected internal string entityTypeName = "";
		protected internal bool useTrailingSlash = true;
		protected internal string entityPathOverride;
		protected internal string tablePath;
		protected internal IQueryContext queryStatement;
	}
}
