/*
 * Reads deleted rows for one table. Run checks the statement and builds a GET URL from the base
 * URL, an audit-delete segment and the paginator's table URL. It sends that request with itself as
 * the record processor, then queues page offsets from the reported total.
 */
using System;

namespace QueryRewriting
{
  class AuditCommand : CommandBase, IRestTask, IRecordProcessor
  {
    private string tableName = "";

    private TextRowWriter writer = null;

    public string GetTargetName()
    {
      string result = null;
      return result;
    }

    public void Run(ImportRequest context)
    {
      Prepare(context, ImportOption.GetDeleted);
      this.writer = new TextRowWriter(context);
      // The table name is turned into its internal form and lowercased before it goes into both
      // the URL and the writer path.
      this.tableName = ResolveColumnName(this.Rows.m(), false).ToLower();
      string loc = this.Request.pq("BaseUrl") + "sys_audit_delete" + this.Paginator.BuildTableUrl(this.Query.lO(), tableName);
      this.Request.tY("url", loc);
      this.Request.tY("jsonPath", "/json/result");
      this.Request.tY("requesttype", "GET");
      ServiceNowRequest request = new ServiceNowRequest(this.Context);
      context.dY(request, this.Request, this);
      this.AppendPageTokens(this.Rows, request.GetTotalCount());
    }

    public void CollectAuditRows(ImportRecord record)
    {
      // Each record's text comes from its payload column. That column is found by name, and its
      // index then picks the value.
      ProviderEventArgs columns = (ProviderEventArgs)record.Bk();
      RowData values = (RowData)record.BW();
      object idx = columns.L("payload");
      string txt = (string)values.j((int)idx);
      this.Context.Bo().pC(false);
      this.Context.Bo().pM("*");
      this.writer = new TextRowWriter(this.Context);
      this.writer.R(txt, "/" + this.tableName);
    }
  }
}
