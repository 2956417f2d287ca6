/*
 * Turns the rows selected by an insert, update or delete statement into batched change-set
 * requests and submits them in groups. ApplyOperation must run first, because it sets the
 * Statement, BatchSize and RequestInfo that every later step reads. ProcessBatch then fixes test
 * mode and the table href, queries the affected rows, builds a column mapping, lets WriteChangeSet
 * adjust the key properties, and hands the rows to SendRows. SendRows fills BatchRequestBuilder
 * instances through AddRequest and flushes each one through SubmitBatch. Subclasses change
 * behaviour through the virtual hooks GetMethodName, AddRequest, BuildBody, SendChangeSet and
 * PrepareRequest.
 */
using System;
using System.Text;
using System.Reflection.Emit;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Net.Security;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using App.Interop;

namespace App.Interop
{
    class BatchOperationBase : BatchHelper, IBatchRequest
    {
        protected internal bool HasContent = false;
        protected internal IStatement Statement;
        protected internal IRequestInfo RequestInfo;
        private bool isTestMode;
        private string tableHref;
        /// <summary>
        /// When false, requests carry no body and no Content-Type or accept header; ApplyOperation
        /// clears it for OperationKind.def.
        /// </summary>
        protected internal bool IncludeContentType = true;
        /// <summary>
        /// Largest number of requests per submitted builder; 0 means no limit, so every row goes
        /// into one batch.
        /// </summary>
        protected internal int BatchSize = 0;

        protected internal KeyValueStore<string, ColumnMapping2> Bindings = new KeyValueStore<string, ColumnMapping2>();
        protected internal KeyValueStore<string, string> Properties = new KeyValueStore<string, string>();
        protected internal AliasMap Aliases = new AliasMap();
        /// <summary>
        /// Column position of "etag", looked up on a builder's first request and reused for its
        /// later rows; stays -1 when no such column is found.
        /// </summary>
        private int etagIndex = -1;

        public void Execute(IRequestContext p)
        {
            // Runs bv before the Process hook, which this class leaves empty.
            bv(p);
            Process(p);
        }

        public virtual void Process(IRequestContext p)
        {
        }

        protected internal virtual void ApplyOperation(IRequestContext p, OperationKind v)
        {
            C = p;
            IQueryContext w = (IQueryContext)p.QD("query");
            // Each operation kind takes its statement from a different getter of the query
            // context; any other kind throws a ConnectorException before BatchSize or RequestInfo
            // are set.
            if (v == OperationKind.dei)
            {
                Statement = w.Kf();
            }
            else if (v == OperationKind.ded)
            {
                Statement = w.KN();
            }
            else if (v == OperationKind.def)
            {
                Statement = w.KK();
                // Requests of this kind are sent without a body, so the Content-Type and accept
                // headers are left out as well.
                IncludeContentType = false;
            }
            else if (v == OperationKind.deg)
            {
                Statement = w.Kp();
            }
            else
            {
                throw new ConnectorException("ODataCUDOperation", "Statement type not supported.");
            }

            // The "batchsize" setting, with 0 as the fallback, drives the flush rule in SendRows.
            BatchSize = dgc.ul("batchsize", 0);
            RequestInfo = BatchHelper.c(dgc, p, i, Statement.AC().k(), Statement.AC().d(), Statement.R(), true);
        }

        protected internal virtual void ProcessBatch(IRequestContext p)
        {
            // Test mode is the negation of StringHelper.Dt on the HTTPTestFile setting; this and
            // tableHref must be set before CreateBuilder copies them into each builder.
            isTestMode = !StringHelper.Dt(dgc.pr("HTTPTestFile"));

            // StringHelper.xT combines the batch_tablehref value with the request info's
            // other:TableHref entry.
            tableHref = StringHelper.xT(i.vr("batch_tablehref"), RequestInfo.tg("other:TableHref"));

            string v = RequestInfo.P();
            IBatchContainer w = dgc.ps();
            // WriteChangeSet issues its own QueryRows call; the result set fetched here is the one
            // SendRows walks.
            IResultSet p2 = QueryRows(w);
            ColumnMapping be = CreateColumnMapping(p2);
            WriteChangeSet(v, p, Bindings, Properties, Aliases, w);
            SendRows(w, p2, be);
        }

        private IResultSet QueryRows(IBatchContainer p)
        {
            try
            {
                // Any failure while rendering or running the select is rethrown as a
                // BatchException carrying the formatted message.
                string v = DataAccessHelper.ny(Statement);
                return p.R(QueryNode.x(v).P());
            }
            catch (Exception w)
            {
                throw new BatchException(ExceptionFormatter.x(w));
            }
        }

        private ColumnMapping CreateColumnMapping(IResultSet p)
        {
            ColumnMapping w;
            try
            {
                // Delete passes the same column list twice and insert uses its source list plus
                // the statement's own list; any other statement is cast to IUpdateStatement, and a
                // failed cast also surfaces as the BatchException below.
                if (Statement is IDeleteStatement)
                {
                    w = new ColumnMapping(p, ((IDeleteStatement)Statement).R().AY(), ((IDeleteStatement)Statement).R().AY(), Statement.AC(), dgc);
                }
                else if (Statement is IInsertStatement)
                {
                    w = new ColumnMapping(p, ((IInsertStatement)Statement).x().AY(), Statement.AY(), Statement.AC(), dgc);
                }
                else
                {
                    w = new ColumnMapping(p, ((IUpdateStatement)Statement).R().AY(), Statement.AY(), Statement.AC(), dgc);
                }
            }
            catch (Exception v)
            {
                throw new BatchException(ExceptionFormatter.x(v));
            }

            return w;
        }

        protected internal virtual void WriteChangeSet(string p, IRequestContext v, KeyValueStore<string, ColumnMapping2> w, KeyValueStore<string, string> @as, AliasMap be, IBatchContainer bg)
        {
            base.j(p, v, w, @as, be);
            IResultSet bj = QueryRows(bg);
            ColumnMapping bl = CreateColumnMapping(bj);
            
            // One ez call decides the row that is checked; if any property key has no column or
            // its value makes StringHelper.Dt true, bn is set and the properties are rebuilt.
            if (bj.ez())
            {
                bool bn = false;
                IKeyEnumerator bo = StringHelper.to<string, string>(@as);
                while (bo.wl())
                {
                    string bs = (string)bo.wJ();
                    int bx = bj.ew(bs);
                    if (bx < 0 || StringHelper.Dt(bj.eN(bx)))
                    {
                        bn = true;
                    }
                }

                if (!bn)
                {
                    bj.fu();
                }
                else
                {
                    // The names returned by bA replace the property set, each mapped through
                    // Bindings from its q field to its j field; names with no binding are skipped,
                    // and an empty name list leaves the properties unchanged.
                    IBatchResponse cb = BatchHelper.O(v, bj, bl);
                    string[] cg = cb.bA();
                    if (cg.Length > 0)
                    {
                        @as.Clear();
                        string[] cs = cg;
                        foreach (string cl in cs)
                        {
                            ColumnMapping2 cn = w.m(cl);
                            if (cn == null)
                            {
                                continue;
                            }

                            @as.n(cn.q, cn.j);
                        }
                    }

                    bj.fu();
                }
            }
        }

        private void SendRows(IBatchContainer p, IResultSet v, ColumnMapping w)
        {
            bool @as = true;
            IRequestInfo be = BatchHelper.c(dgc, C, i, Statement.AC().k(), Statement.AC().d(), Statement.R(), true);
            string bg = wB(be);
            BatchRequestBuilder bj = CreateBuilder();
            int bl = 0;
            // Requests are added until ez reports no more rows; the partly filled builder is then
            // submitted and both loops end.
            while (v.ez())
            {
                while (@as)
                {
                    AddRequest(bl, bg, bj, v, w, "");
                    // With BatchSize 3, bl becomes 1 and then 2 with @as true, then 3 with @as
                    // false, so the builder is submitted and a fresh one started with bl reset to
                    // 0.
                    @as = ++bl < BatchSize || BatchSize == 0;
                    if (!v.ez())
                    {
                        SubmitBatch(C, p, bj);
                        bj = null;
                        break;
                    }

                    if (@as)
                    {
                        continue;
                    }

                    SubmitBatch(C, p, bj);
                    bj = CreateBuilder();
                    @as = true;
                    bl = 0;
                }
            }

            // After sending, each mapped column whose value contains "#temp" past its first
            // character is handed to TempFileRemover; a failure there stops the remaining removals
            // with a BatchException.
            for (int bn = 0; bn < w.bja.Length; ++bn)
            {
                string bo = v.eN(w.B[bn]);
                if (bo == null || !(bo.ToLower().IndexOf("#temp") > 0))
                {
                    continue;
                }

                try
                {
                    TempFileRemover.m(dgc.ps(), bo);
                }
                catch (Exception bs)
                {
                    throw new BatchException(bs);
                }
            }
        }

        protected internal virtual string GetMethodName()
        {
            return "";
        }

        protected internal virtual void SendChangeSet(IBatchContainer p, IBatchResponse[] v)
        {
            k(C, p, Properties, v, g, null);
        }

        protected internal virtual void AddRequest(int p, string v, BatchRequestBuilder w, IResultSet @as, ColumnMapping be, string bg)
        {
            // The Host header value is the builder's y() followed by the wu result for the row.
            string bj = wu(@as);

            string bl = "";
            HeaderList<HttpHeader> bn;
            // A body is built only when IncludeContentType is set; otherwise an empty body is
            // passed to the builder.
            if (IncludeContentType)
            {
                bl = BuildBody(v, @as, be);
            }

            bn = BuildHeaders(p, v, w.y() + bj);

            // With dga set, each request carries If-Match: the etag column value after wo, or "*"
            // when StringHelper.Dt rejects that value or no etag column exists.
            if (dga)
            {
                if (p == 0 && @as.ew("etag") > -1)
                {
                    etagIndex = @as.ew("etag");
                }

                string bo = "";
                if (etagIndex > -1)
                {
                    bo = @as.eN(etagIndex);
                }

                bo = wo(bo);
                bn.Add(new HttpHeader("If-Match", !StringHelper.Dt(bo) ? bo : "*"));
            }

            w.B(p, bl, bg, bn);
        }

        protected internal virtual HeaderList<HttpHeader> BuildHeaders(int p, string v, string w)
        {
            HeaderList<HttpHeader> @as = new HeaderList<HttpHeader>();
            @as.Add(new HttpHeader("Host", w));
            @as.Add(new HttpHeader("Accept-Encoding", "gzip, deflate"));

            if (IncludeContentType)
            {
                @as.Add(new HttpHeader("Content-Type", v));
            }

            // Content-ID is one-based, so the first request in a builder (p 0) gets 1.
            @as.Add(new HttpHeader("Content-ID", StringHelper.Ds(p + 1)));
            // When dgk is set, the cookie and CSRF token values are read from dgc settings.
            if (dgk)
            {
                @as.Add(new HttpHeader("Cookie", dgc.pr("_sapcookie")));
                @as.Add(new HttpHeader("X-CSRF-Token", dgc.pr("")));
            }

            if (IncludeContentType)
            {
                // The accept header follows the content type: Atom XML bodies accept Atom and XML
                // responses, everything else accepts JSON.
                if (v.Equals("application/atom+xml"))
                {
                    @as.Add(new HttpHeader("accept", "application/atom+xml,application/atomsvc+xml,application/xml"));
                }
                else
                {
                    @as.Add(new HttpHeader("accept", "application/json"));
                }
            }

            HeaderList<HttpHeader> be = @as;
            return be;
        }

        protected internal virtual string BuildBody(string p, IResultSet v, ColumnMapping w)
        {
            string @as = BuildPayload(p, v, w, false);

            return @as;
        }

        protected internal virtual string BuildPayload(string p, IResultSet v, ColumnMapping w, bool @as)
        {
            string be = "";
            // The operation name passed on is "update" or "insert", and stays empty for deletes.
            if (Statement is IUpdateStatement)
            {
                be = "update";
            }
            else if (Statement is IInsertStatement)
            {
                be = "insert";
            }

            string bg = m(v, p, m(), Aliases, Bindings, Properties, w, "", "", be, @as);
            // An XML declaration is prepended only when the content type mentions xml and
            // StringHelper.Dt rejects the body.
            if (!StringHelper.Dt(bg) && p.Contains("xml"))
            {
                bg = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n" + bg;
            }

            string bj = bg;
            return bj;
        }

        private void SubmitBatch(IRequestContext p, IBatchContainer v, BatchRequestBuilder w)
        {
            // Order matters: the batch id, post data and continue-on-error flag go into i before
            // S(i), then parentType and the PrepareRequest hook adjust i before the change set is
            // sent.
            i.YN("batchid", w.k());
            i.YN("postdata", w.ToString());
            // The value is "true" unless dgl is set, in which case the ContinueOnError setting is
            // used.
            i.YN("continueonerror", dgl ? dgc.pr("ContinueOnError") : "true");
            S(i);

            i.YN("parentType", "Singleton");
            PrepareRequest();

            IBatchResponse[] @as = p.Yu(new ChangeSetRequest(), i);
            // The responses go to SendChangeSet, which subclasses override to pass extra data
            // alongside them.
            SendChangeSet(v, @as);
        }

        private BatchRequestBuilder CreateBuilder()
        {
            // Every batch gets a fresh builder carrying test mode, the table href, the HTTP method
            // from GetMethodName and the dgl flag.
            BatchRequestBuilder p = new BatchRequestBuilder(isTestMode);
            p.k(tableHref);
            p.V(GetMethodName());
            p.y(dgl);
            BatchRequestBuilder v = p;
            return v;
        }

        protected internal virtual void PrepareRequest()
        {
        }

        public string GetNullValue()
        {
            return null;
        }
    }
}
