/*
 * Deletes entities either with one direct request or through the inherited batch path. When
 * aa.Pc() is set and its c() is null, a single request goes to EntityId or the navigation path,
 * and one affected row is reported. Otherwise WriteBatch builds a DELETE per row from the row's
 * key. The identifying values of each row are recorded in Operations for the response writer.
 */
using System;
namespace Compression
{
  internal class DeleteBatchOperation : BatchOperation
  {
    /// <summary>
    /// When non-empty, this is used as the id of the single delete instead of the navigation path.
    /// </summary>
    protected internal string EntityId = "";
    /// <summary>
    /// One ColumnSchema per queued row, kept in queue order, and passed to WriteBatchResults
    /// together with the responses.
    /// </summary>
    protected internal BatchPartList Operations = new BatchPartList();
    public string GetEmptyPayload()
    {
      string p = "";
      return p;
    }
    public void ConfigureRequest(IRequestContext p)
    {
      base.ConfigureRequest(p);
      ExecuteOperation(p);
    }
    public override void ExecuteOperation(IRequestContext p)
    {
      base.SetOperation(p, OperationKind.Delete);
      QueryOperation aa = (QueryOperation)p.xL("query");
      Parameters.pL("useidurl", "" + UseIdUrl);
      ODataRequest ad = ODataRequestWriter.ResolveTableInfo(Connection, p, Parameters, aa.P().nR().m(), aa.P().nR().e(),
aa.P().k(), true);
      string ae;
      bool ah = aa.Pc() == null || aa.Pc().c() != null;
      if (!ah)
      {
        aa.Pc().nU();
        ae = BuildNavigationPath(aa.Pc().np(), ad, GetNumericVersion());
        Parameters.pL("id", !StringUtil.Ts(EntityId) ? EntityId : ae);
        SetODataVersionHeader(Parameters);
        ApplyContentFormat(Parameters, ad);
        try
        {
          ExecuteRequest(new ConnectionCloseProcedure(), null);
        }
        catch (CodedException ag)
        {
          // Errors carrying any of these four not-found messages are rethrown as
          // ODataServiceException with the same text; any other CodedException propagates
          // unchanged.
          ah = !StringUtil.yF(ag).Contains("Resource not found for the segment") &&
!StringUtil.yF(ag).Contains("The specified entity does not exist.") &&
!StringUtil.yF(ag).Contains("Resource could not be discovered.") &&
!StringUtil.yF(ag).Contains("Id is malformed.");
          if (!ah)
          {
            throw new ODataServiceException(StringUtil.yF(ag));
          }
          throw;
        }
        p.pO("@affectedrows", "1");
        p.MC();
      }
      else
      {
        WriteBatch(p);
      }
    }
    protected internal override string GetHttpVerb()
    {
      string p = StringUtil.Hn(Parameters.dI(""), "DELETE");
      return p;
    }
    protected internal override void DispatchRequests(BatchSession p, BatchResponse[] aa)
    {
      base.WriteBatchResults(Context, p, Headers, aa, UseIdUrl, Operations);
    }
    protected internal override void AddChangeRequest(int p, string aa, BatchRequestBuilder ad, ResultCursor ae, OperationState
ag, string ah)
    {
      // The key segment built from the row's key parameters, plus the request path, is forwarded
      // as the request path of the base change request.
      BatchResponse ai = ODataRequestWriter.CreateKeyParameters(Context, ae, ag);
      string ao = BuildKeySegment(Handlers, BatchRequest, GetNumericVersion(), false, ai, "");
      base.AddChangeRequest(p, aa, ad, ae, ag, StringUtil.Hn(ah, ao + GetRequestPath()));
      ColumnSchema ap = new ColumnSchema();
      KeyEnumerator aq;
      string ao1, ap1, apFh;
      // With UseIdUrl, the key segment is recorded as "Id". Otherwise each Headers value whose
      // lowercased name matches a cursor column with a non-null value is recorded under that name.
      bool aw = !UseIdUrl;
      if (!aw)
      {
        aw = ao == null;
        if (!aw)
        {
          ap.m("Id", ao);
        }
      }
      else
      {
        aq = Headers.B();
        while (aq.SO())
        {
          ao1 = (string)aq.MZ();
          ap1 = Headers.X(ao1);
          aw = ae.CS(ap1.ToLower()) > -1;
          if (aw)
          {
            apFh = ae.Ct(ae.CS(ap1.ToLower()));
            aw = apFh == null;
            if (!aw)
            {
              ap.m(ap1, apFh);
            }
          }
        }
      }
      Operations.Add(ap);
    }
  }
}
