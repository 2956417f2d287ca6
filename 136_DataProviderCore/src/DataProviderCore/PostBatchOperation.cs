/*
 * Inserts entities. Rows are sent in batches when the statement has an entity body, and otherwise
 * as one E call with entityValues. Before Process, ExecuteStatement records defaultTableHref and
 * sets v to false, so the base AddRequest adds no If-Match header. Bodies are built with isPost
 * true.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Linq;

namespace DataProviderCore
{
#pragma warning disable CS0108 // Suppress warning about hiding inherited regular methods
	internal class PostBatchOperation : BatchOperationBase
	{
		protected internal string collectionName = "";
		protected internal string primaryKeyName = "";
		protected internal bool useTrailingSlash = true;
		protected internal string entityUrl;
		protected internal string defaultTableHref;
		internal ContextVariableMap<string, ColumnInfo> entityValues = new ContextVariableMap<string, ColumnInfo>();
		protected internal SqlParser queryStatement;

		protected internal override string GetHttpMethod() {
			string method = StringUtil.oN(this.dxn.cM(""), "POST");
			return method;
		}

		public override void ExecuteStatement(ConverterContext context) {
			this.queryStatement = (SqlParser) context.Ko("query");
			this.Prepare(context, this.queryStatement.f());
			this.dxn.Jh("useidurl", "" + this.G);
			this.hasEntityBody = this.statement == null || ((DlP) this.statement).B() != null;
			bool useBatch = this.hasEntityBody;
			if (!useBatch) {
				this.E(context, this.entityValues, new mSV(), this.primaryKeyName, this.collectionName, "", "insert", null);
				return;
			}

			this.defaultTableHref = StringUtil.oN(this.dxn.cM("batch_tablehref"), this.request.ST("other:TableHref"));
			this.v = false;
			this.Process(context);
		}

		protected internal override void AddRequest(int index, string contentType, mPS batch, ql reader, qC rowContext, string url) {
			string keyPath = this.Dv(reader);
			// Example: with entityUrl flagged by StringUtil.xf, defaultTableHref "Orders", an
			// empty key path and useTrailingSlash on, the target is "Orders/"; a url passed in by
			// the caller goes to oN with it.
			string target = (!StringUtil.xf(this.entityUrl) ? this.entityUrl : this.defaultTableHref) + keyPath + ( this.useTrailingSlash ? "/" : "");
			base.AddRequest(index, contentType, batch, reader, rowContext, StringUtil.oN(url, target));
		}

		protected internal override string BuildBody(string contentType, ql reader, qC rowContext) {
			string body = this.BuildPayload(contentType, reader, rowContext, true);
			return body;
		}

		/// <summary>
		/// Runs before every batch send, and sets RepeatPath only when the resource content type
		/// contains xml.
		/// </summary>
		protected internal override void PrepareBatchOptions() {
			ResourceInfo resource = ODataBatchRoot.j(this.dxr, this.dxm, this.dxn, this.statement.EI().D(), this.statement.EI().U(), this.statement.D(), true);
			string contentType = Dc(resource);
			bool notXml = !contentType.Contains("xml");
			if (!notXml) {
				this.dxn.Jh("RepeatPath", "/entry/content/properties");
			}
		}
	}
#pragma warning restore CS0108
}
