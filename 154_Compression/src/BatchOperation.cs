/*
 * Turns the rows of a query result into OData $batch change requests for insert, update, delete or
 * upsert statements, and submits them in groups. SetOperation picks the operation and reads the
 * batch size. WriteBatch then sets the test mode and service href, opens a cursor and operation
 * state, lets ProcessChangeset rewrite the key header map, and hands off to SendBatches.
 * SendBatches adds one change request per row to a BatchRequestBuilder and submits the builder
 * each time it fills, then passes column values holding "#temp" to TempFileCleaner. Subclasses
 * override the verb, the per-row request, the payload and how responses are dispatched.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
namespace Compression
{
  internal class BatchOperation : ODataRequestWriter, IRequestPart
  {
    protected internal IOperation Operation;
    protected internal ODataRequest BatchRequest;
    private bool isTestMode;
    private string batchTableHref;
    protected internal bool HasSubmitBody = false;
    /// <summary>
    /// When true, each change request carries a serialized body plus Content-Type and accept
    /// headers; SetOperation clears it for deletes, which send no body.
    /// </summary>
    protected internal bool UseAtom = true;
    /// <summary>
    /// Rows per submitted batch. 0, the default when the connection gives no "batchsize", puts
    /// every row into a single batch.
    /// </summary>
    protected internal int BatchSize = 0;
    protected internal LookupTable<string, EdmPropertyInfo> Handlers = new LookupTable<string, EdmPropertyInfo>();
    protected internal LookupTable<string, string> Headers = new LookupTable<string, string>();
    protected internal ODataTextPair Context3 = new ODataTextPair();
    /// <summary>
    /// Column index of "etag" in the cursor. It is looked up on the first row of a batch and reused
    /// for later rows; -1 means no ETag column has been found.
    /// </summary>
    private int etagIndex = -1;
    public void Execute(IRequestContext p)
    {
        ConfigureRequest(p);
        ExecuteOperation(p);
    }
    public virtual void ExecuteOperation(IRequestContext p ){
    }
    /// <summary>
    /// Maps the statement kind to an operation taken from the query. Any kind other than insert,
    /// update, delete or upsert throws CodedException.
    /// </summary>
    protected internal virtual void SetOperation(IRequestContext p, OperationKind aa)
    {
      Context = p;
      QueryOperation ad = (QueryOperation)p.xL("query");
      bool ae = !(aa == OperationKind.Insert);
      if (!ae)
      {
        Operation = ad.PD();
      }
      else
      {
        ae = !(aa == OperationKind.Update);
        if (!ae)
        {
          Operation = ad.PP();
        }
        else
        {
          ae = !(aa == OperationKind.Delete);
          if (!ae)
          {
            Operation = ad.Pc();
            UseAtom = false;
          }
          else
          {
            ae = !(aa == OperationKind.Upsert);
            if (!ae)
            {
              Operation = ad.PO();
            }
            else
            {
              throw new CodedException("ODataCUDOperation", "Statement type not supported.");
            }
          }
        }
      }
      BatchSize = Connection.Vq("batchsize", 0);
      BatchRequest = ODataRequestWriter.ResolveTableInfo(Connection, p, Parameters, Operation.nR().m(), Operation.nR().e(), Operation.k(), true);
    }
    /// <summary>
    /// Order matters here. isTestMode and batchTableHref must be set before SendBatches calls
    /// CreateBuilder, and ProcessChangeset must rewrite Headers before any row is serialized.
    /// </summary>
    protected internal virtual void WriteBatch(IRequestContext p)
    {
      isTestMode = !StringUtil.Ts(Connection.FI("HTTPTestFile"));
      batchTableHref = StringUtil.Hn(Parameters.dI("batch_tablehref"), BatchRequest.WY("other:TableHref"));
      string aa = BatchRequest.i();
      BatchSession ad = Connection.FA();
      ResultCursor ae = OpenCursor(ad);
      OperationState ag = CreateState(ae);
      ProcessChangeset(aa, p, Handlers, Headers, Context3, ad);
      SendBatches(ad, ae, ag);
    }
    private ResultCursor OpenCursor(BatchSession p)
    {
      try
      {
        string aa = UriFormatter.VQ(Operation);
        return p.P(UriResolver.i(aa).D());
      }
      catch (System.Exception ad)
      {
        throw new BatchException(ExceptionHelper.j(ad));
      }
    }
    /// <summary>
    /// Chooses the constructor arguments by operation type: merge first, then insert, and update
    /// for anything else. Any failure is wrapped in BatchException.
    /// </summary>
    private OperationState CreateState(ResultCursor p)
    {
      OperationState ad;
      try
      {
        bool ae = !(Operation is MergeOperation);
        if (!ae)
        {
          ad = new OperationState(p, (Operation as MergeOperation).c().nU(), (Operation as MergeOperation).c().nU(), Operation.nR(), (ServiceContext)Connection);
        }
        else
        {
          ae = !(Operation is InsertOperation);
          if (!ae)
          {
            ad = new OperationState(p, (Operation as InsertOperation).i().nU(), Operation.nU(), Operation.nR(), (ServiceContext)Connection);
          }
          else
          {
            ad = new OperationState(p, (Operation as UpdateOperation).y().nU(), Operation.nU(), Operation.nR(), (ServiceContext)Connection);
          }
        }
      }
      catch (System.Exception aa)
      {
        throw new BatchException(ExceptionHelper.j(aa));
      }
      return ad;
    }
    /// <summary>
    /// Loads entity metadata into the handler, header and context tables, then checks the key
    /// columns against a separate cursor opened on the same session.
    /// </summary>
    protected internal virtual void ProcessChangeset(string p, IRequestContext aa, LookupTable<string, EdmPropertyInfo> ad,
LookupTable<string, string> ae, ODataTextPair ag, BatchSession ah)
    {
      base.LoadEntityMetadata(p, aa, ad, ae, ag);
      ResultCursor ai = OpenCursor(ah);
      OperationState ao = CreateState(ai);
      bool ap;
      KeyEnumerator aq;
      string @as;
      int at;
      BatchResponse av;
      string[] aw;
      string ax;
      EdmPropertyInfo ay;
      bool az = ai.CZ();
      if (!az)
      {
      }
      else
      {
        ap = false;
        aq = StringUtil.Hu<string, string>(ae);
        // ap ends up true if any mapped key column is absent from the cursor or holds an empty
        // value.
        while (aq.SO())
        {
          @as = (string)aq.MZ();
          at = ai.CS(@as);
          az =
at >= 0 && !StringUtil.Ts(ai.Ct(at));
          if (!az)
          {
            ap = true;
          }
        }
        az = ap;
        if (!az)
        {
          ai.RV();
        }
        else
        {
          // At least one key is missing, so key parameters are built from the row. When they yield
          // names, the header map is replaced with internal-column-name to name pairs, skipping
          // any name the handler table does not know.
          av = ODataRequestWriter.CreateKeyParameters(aa, ai, ao);
          aw = av.MW();
          az = aw.Length > 0;
          if (!az)
          {
          }
          else
          {
            ae.Clear();
            string[] ba = aw;
            for (int bd = 0; bd < ba.Length; bd++)
            {
              ax = ba[bd];
              ay = ad.X(ax);
              az = !(ay == null);
              if (az)
              {
                ae.T(ay.internalColumnName, ay.name);
              }
            }
          }
          ai.RV();
        }
      }
    }
    private void SendBatches(BatchSession p, ResultCursor aa, OperationState ad)
    {
      bool ae = true;
      ODataRequest ag = ODataRequestWriter.ResolveTableInfo(Connection, Context, Parameters, Operation.nR().m(), Operation.nR().e(), Operation.k(), true);
      string ah = GetContentType(ag);
      BatchRequestBuilder ai = CreateBuilder();
      int ao = 0;
      bool at;
      while (aa.CZ())
      {
        while (ae)
        {
          AddChangeRequest(ao, ah, ai, aa, ad, "");
          // Counts the rows in the current builder. With BatchSize 3, the third row makes ao 3 and
          // ae false; if aa.CZ() is still true, that builder is submitted and a fresh one starts
          // at 0. With BatchSize 0, ae stays true, so all rows share one builder.
          ae = (ao = ao + 1) < BatchSize || BatchSize == 0;
          at = !aa.CZ();
          if (!at)
          {
            at = ae;
            if (!at)
            {
              SubmitBatch(Context, p, ai);
              ai = CreateBuilder();
              ae = true;
              ao = 0;
            }
          }
          else
          {
            // Once aa.CZ() is false, the partly filled builder is submitted and the loop ends, so
            // the last rows are still sent.
            SubmitBatch(Context, p, ai);
            ai = null;
            break;
          }
        }
      }
      string aq;
      // Each value read through ad.v whose lowercased text contains "#temp" after its first
      // character is passed to TempFileCleaner; a failure there becomes BatchException.
      for (int ap = 0; ap < ad.V.Length; ap++)
      {
        aq = aa.Ct(ad.v[ap]);
        at = aq == null || !(aq.ToLower().IndexOf("#temp") > 0);
        if (!at)
        {
          try
          {
            TempFileCleaner.Q(Connection.FA(), aq);
          }
          catch (System.Exception @as)
          {
            throw new BatchException(@as);
          }
        }
      }
    }
    protected internal virtual string GetHttpVerb()
    {
      string p = "";
      return p;
    }
    protected internal virtual void DispatchRequests(BatchSession p, BatchResponse[] aa)
    {
      WriteBatchResults(Context, p, Headers, aa, UseIdUrl, null);
    }
    /// <summary>
    /// Adds one row to the builder. The body is added only when UseAtom is set, the headers address
    /// the host plus the row's request path, and an If-Match header is added when UseETags is set.
    /// ah is forwarded as the request path argument.
    /// </summary>
    protected internal virtual void AddChangeRequest(int p, string aa, BatchRequestBuilder ad, ResultCursor ae, OperationState ag,
string ah)
    {
      string ai = GetRequestPathFor(ae);
      string ao = "";
      RowList<HeaderEntry> ap;
      string aq;
      bool code1 = !UseAtom;
      if (!code1)
      {
        ao = BuildPayload(aa, ae, ag);
      }
      ap = BuildHeaders(p, aa, ad.GetHostName() + ai);
      code1 = !UseETags;
      if (!code1)
      {
        // etagIndex is looked up only when p is 0 and an "etag" column exists; later rows in the
        // batch reuse the stored index.
        code1 = p != 0 || !(ae.CS("etag") > -1);
        if (!code1)
        {
          etagIndex = ae.CS("etag");
        }
        aq = "";
        code1 = etagIndex <= -1;
        if (!code1)
        {
          aq = ae.Ct(etagIndex);
        }
        aq = FormatEtag(aq);
        // A missing or empty ETag becomes "*", which matches any current version of the entity.
        ap.Add(new HeaderEntry("If-Match", !StringUtil.Ts(aq) ? aq : "*"));
      }
      ad.AddChangesetRequest(p, ao, ah, ap);
    }
    /// <summary>
    /// p is the zero-based row index within the batch, so the Content-ID is built from p + 1. aa is
    /// the content type and ad the Host value.
    /// </summary>
    protected internal virtual RowList<HeaderEntry> BuildHeaders(int p, string aa, string ad)
    {
      RowList<HeaderEntry> ae = new RowList<HeaderEntry>();
      ae.Add(new HeaderEntry("Host", ad));
      ae.Add(new HeaderEntry("Accept-Encoding", "gzip, deflate"));
      RowList<HeaderEntry> ag;
      bool ah = !UseAtom;
      if (!ah)
      {
        ae.Add(new HeaderEntry("Content-Type", aa));
      }
      ae.Add(new HeaderEntry("Content-ID", StringUtil.Pk(p + 1)));
      ah = !UseCsrfToken;
      if (!ah)
      {
        ae.Add(new HeaderEntry("Cookie", Connection.FI("_sapcookie")));
        ae.Add(new HeaderEntry("X-CSRF-Token", Connection.FI("")));
      }
      ah = !UseAtom;
      if (!ah)
      {
        // Only the exact type "application/atom+xml" asks for Atom responses; every other content
        // type asks for JSON.
        ah = !aa.Equals("application/atom+xml");
        if (!ah)
        {
          ae.Add(new HeaderEntry("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
        }
        else
        {
          ae.Add(new HeaderEntry("accept", "application/json"));
        }
      }
      ag = ae;
      return ag;
    }
    protected internal virtual string BuildPayload(string p, ResultCursor aa, OperationState ad)
    {
      string ae = SerializeEntry(p, aa, ad, false);
      return ae;
    }
    /// <summary>
    /// Tags the payload "update" or "insert" by operation type, checking update first; any other
    /// operation gets an empty tag. ae is passed straight through to RenderRowPayload.
    /// </summary>
    protected internal virtual string SerializeEntry(string p, ResultCursor aa, OperationState ad, bool ae)
    {
      string ag = "";
      string ah, ai;
      bool ao = !(Operation is UpdateOperation);
      if (!ao)
      {
        ag = "update";
      }
      else
      {
        ao = !(Operation is InsertOperation);
        if (!ao)
        {
          ag = "insert";
        }
      }
      ah = RenderRowPayload(aa, p, GetNumericVersion(), Context3, Handlers, Headers, ad, "", "", ag, ae);
      // The XML declaration is prepended only to a non-empty payload whose content type contains
      // "xml".
      ao = StringUtil.Ts(ah) || !p.Contains("xml");
      if (!ao)
      {
        ah = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n"
          + ah;
      }
      ai = ah;
      return ai;
    }
    /// <summary>
    /// Posts one batch. The builder's id and text go into Parameters, and continueonerror comes
    /// from the connection only when EnableAtomicBatch is set, otherwise "true". ConfigureRequest
    /// runs before the commit so subclasses can add parameters.
    /// </summary>
    private void SubmitBatch(IRequestContext p, BatchSession aa, BatchRequestBuilder ad)
    {
      Parameters.pL("batchid", ad.GetBatchId());
      Parameters.pL("postdata", ad.ToString());
      Parameters.pL("continueonerror", EnableAtomicBatch ? Connection.FI("ContinueOnError") : "true");
      SetODataVersionHeader(Parameters);
      Parameters.pL("parentType", "Singleton");
      ConfigureRequest();
      BatchResponse[] ae = p.pI(new ConnectionCommitProcedure(), Parameters);
      DispatchRequests(aa, ae);
    }
    /// <summary>
    /// Every builder gets the same test mode, service href, verb and changeset mode, so each later
    /// batch matches the first.
    /// </summary>
    private BatchRequestBuilder CreateBuilder()
    {
      BatchRequestBuilder p = new BatchRequestBuilder(isTestMode);
      p.SetServiceUrl(batchTableHref);
      p.SetHttpMethod(GetHttpVerb());
      p.SetSingleChangeset(EnableAtomicBatch);
      BatchRequestBuilder aa = p;
      return aa;
    }
    protected internal virtual void ConfigureRequest()
    {
    }
    public string GetContinuationToken()
    {
      string p = null;
      return p;
    }
  }
}
