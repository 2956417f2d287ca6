/*
 * Inserts rows either through ExecuteInsert in a single request or through the inherited batch
 * path, posting each row to a table href. The batch path is taken only when HasSubmitBody is true.
 * It turns ETags off, so no If-Match header is sent, and sets RepeatPath before each commit when
 * the content type is XML.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
namespace Compression
{
  internal class InsertBatchOperation : BatchOperation
  {
    protected internal string overrideHref;
    protected internal string TableHref;
    protected internal QueryOperation Query;
    internal LookupTable<string, ColumnInfo> Bindings = new LookupTable<string, ColumnInfo>();
    protected internal string RelativePath = "";
    protected internal string ContentType = "";
    protected internal bool TrailingSlash = true;
    public string GetEmptyBody()
    {
      string p = "";
      return p;
    }
    protected internal override string GetHttpVerb()
    {
      string p = StringUtil.Hn(Parameters.dI(""), "POST");
      return p;
    }
    public override void ExecuteOperation(IRequestContext p)
    {
      Query = (QueryOperation)p.xL("query");
      SetOperation(p, Query.j());
      Parameters.pL("useidurl", "" + UseIdUrl);
      // True when Operation is null or its i() is not null.
      HasSubmitBody = Operation == null || ((InsertOperation)Operation).i() != null;
      bool aa = HasSubmitBody;
      if (!aa)
      {
        ExecuteInsert(p, Bindings, new ConnectionStartProcedure(), ContentType, RelativePath, "", "insert", null);
      }
      else
      {
        TableHref = StringUtil.Hn(Parameters.dI("batch_tablehref"), BatchRequest.WY("other:TableHref"));
        UseETags = false;
        WriteBatch(p);
      }
    }
    protected internal override void AddChangeRequest(int p, string aa, BatchRequestBuilder ad, ResultCursor ae, OperationState ag, string ah)
    {
      string ai = GetRequestPathFor(ae);
      // The target URL is overrideHref when non-empty, otherwise TableHref, followed by the row
      // path and then "/" when TrailingSlash is set.
      string ao = (!StringUtil.Ts(overrideHref) ? overrideHref : TableHref) + ai + (TrailingSlash ? "/" : "");
      base.AddChangeRequest(p, aa, ad, ae, ag, StringUtil.Hn(ah, ao));
    }
    protected internal override string BuildPayload(string p, ResultCursor aa, OperationState ad)
    {
      // Passes true to SerializeEntry, whereas the base BuildPayload passes false.
      string ae = SerializeEntry(p, aa, ad, true);
      return ae;
    }
    /// <summary>
    /// Called by SubmitBatch before each commit; for content types containing "xml" it sets
    /// RepeatPath to the Atom entry properties path.
    /// </summary>
    protected internal override void ConfigureRequest()
    {
      ODataRequest p = ODataRequestWriter.ResolveTableInfo(Connection, Context, Parameters, Operation.nR().m(), Operation.nR().e(), Operation.k(), true);
      string aa = GetContentType(p);
      bool ad = !aa.Contains("xml");
      if (!ad)
      {
        Parameters.pL("RepeatPath", "/entry/content/properties");
      }
    }
  }
}
