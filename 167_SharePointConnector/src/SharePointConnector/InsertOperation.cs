/*
 * Inserts rows. ExecuteRequest binds the statement kind that the query reports and then picks one
 * of two paths. When the insert statement has no f() part, it hands off to x with ParameterSets,
 * an InsertHandler, EntitySetName and ServiceRoot. Otherwise it runs the inherited batch path with
 * POST as the default method and without If-Match headers. WriteOperation builds each operation's
 * path from EntityUrl or BatchHref. ConfigureRequest adds a RepeatPath setting when the content
 * type is XML.
 */
using System;

namespace SharePointConnector
{
	internal class InsertOperation : CudOperationBase, IOperation
	{
		public string GetInsertTarget()
		{
			object obj = "";
			return (string)obj;
		}

		protected internal override string GetHttpMethod()
		{
			string result = StringHelper.KI(dlg.vR(""), "POST");
			return result;
		}

		public override void ExecuteRequest(RequestContext q)
		{
			this.Query = (QueryStatement)q.Yl("query");
			base.BindStatement(q, this.Query.r());
			base.dlg.bl("useidurl", string.Concat(dlj));
			// A null Statement counts as known, so it goes to the batch path.
			this.IsEntityKnown = ((base.Statement == null) ? true : (((InsertStatement)base.Statement).f() != null));
			bool flag = this.IsEntityKnown;
			if (!flag)
			{
				this.x(q, this.ParameterSets, new InsertHandler(), this.EntitySetName, this.ServiceRoot, "", "insert", null);
				return;
			}
			this.BatchHref = StringHelper.KI(base.dlg.vR("batch_tablehref"), base.Batch.jm("other:TableHref"));
			// Clearing dll means the base WriteOperation adds no If-Match header to inserts.
			this.dll = false;
			this.ExecuteBatch(q);
		}

		protected internal override void WriteOperation(int i, string url, BatchWriter batch, RequestMessage tbl, OperationContext rcrd, string repeatPath)
		{
			string text = this.xn(tbl);
			// A non-empty EntityUrl replaces BatchHref. Example: with EntityUrl empty, BatchHref
			// "A", xn returning "B" and TrailingSlash true, the path is "AB/".
			string text2 = ((!StringHelper.hY(this.EntityUrl)) ? this.EntityUrl : this.BatchHref) + text + (this.TrailingSlash ? "/" : "");
			base.WriteOperation(i, url, batch, tbl, rcrd, StringHelper.KI(repeatPath, text2));
		}

		protected internal override string BuildPayload(string headers, RequestMessage tbl, OperationContext rcrd)
		{
			// Passes true for action, where the base class passes false.
			string result = this.BuildPayloadText(headers, tbl, rcrd, true);
			return result;
		}

		protected internal override void ConfigureRequest()
		{
			BatchRequest batchRequest = FeedReaderBase.E(base.N, base.Y, this.dlg, base.Statement.XF().S(), base.Statement.XF().p(), base.Statement.M(), true);
			string text = this.o(batchRequest);
			// The RepeatPath setting is added only for content types that contain "xml". JSON
			// requests are left unchanged.
			if (text.Contains("xml"))
			{
				base.dlg.bl("RepeatPath", "/entry/content/properties");
			}
		}

		internal StringMap<string, ColumnDefinition> ParameterSets = new StringMap<string, ColumnDefinition>();

		protected internal string ServiceRoot = "";

		protected internal string EntitySetName = "";

		protected internal bool TrailingSlash = true;

		protected internal string EntityUrl;

		protected internal string BatchHref;

		protected internal QueryStatement Query;
	}
}
