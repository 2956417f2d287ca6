/*
 * Inserts entities either through one call with the Entities payload or as batched POST requests
 * built by the base class. The batch path is taken only when there is no statement or the insert's
 * x() is set. Batched inserts never send If-Match, post to EntityUrl or BatchHref, and ask
 * BuildPayload for its insert variant.
 */
using System;
using System.Reflection.Emit;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Diagnostics;
using System.IO.MemoryMappedFiles;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using App.Interop;

namespace App.Interop
{
    class InsertOperation : BatchOperationBase
    {
        protected internal string EntityUrl;
        protected internal string BatchHref;
        internal KeyValueStore<string, ColumnDef> Entities = new KeyValueStore<string, ColumnDef>();
        protected internal string ParentKey = "";
        protected internal string EntitySetName = "";
        protected internal bool TrailingSlash = true;
        protected internal IQueryContext Query;

        public string GetBasePath()
        {
            string p = "";
            return p;
        }

        protected internal override string GetMethodName()
        {
            string p = StringHelper.xT(i.vr(""), "POST");
            return p;
        }

        public override void Process(IRequestContext p)
        {
            Query = (IQueryContext)p.QD("query");
            // The operation kind comes from the query context, so the statement getter is chosen
            // by Query.q().
            ApplyOperation(p, Query.q());
            
            i.YN("useidurl", "" + g);
            HasContent = Statement == null || ((IInsertStatement)Statement).x() != null;

            if (!HasContent)
            {
                // Without a source, the single insert call uses Entities, EntitySetName and
                // ParentKey instead of batched rows.
                J(p, Entities, new EntityPayload(), EntitySetName, ParentKey, "", "insert", null);
            }
            else
            {
                BatchHref = StringHelper.xT(i.vr("batch_tablehref"), RequestInfo.tg("other:TableHref"));
                // Clearing dga keeps If-Match headers off every insert request.
                dga = false;
                ProcessBatch(p);
            }
        }

        protected internal override void AddRequest(int p, string v, BatchRequestBuilder w, IResultSet @as, ColumnMapping be, string bg)
        {
            string bj = wu(@as);
            // With EntityUrl empty, BatchHref "Orders", a row suffix "X" from wu and TrailingSlash
            // true, the URL is "OrdersX/".
            string bl = (!StringHelper.Dt(EntityUrl) ? EntityUrl : BatchHref) + bj + (TrailingSlash ? "/" : "");
            base.AddRequest(p, v, w, @as, be, StringHelper.xT(bg, bl));
        }

        protected internal override string BuildBody(string p, IResultSet v, ColumnMapping w)
        {
            // Unlike the base, this passes true as the last argument of BuildPayload.
            string @as = BuildPayload(p, v, w, true);
            return @as;
        }

        protected internal override void PrepareRequest()
        {
            IRequestInfo p = BatchHelper.c(dgc, C, i, Statement.AC().k(), Statement.AC().d(), Statement.R(), true);
            string v = wB(p);
            
            // For XML content types RepeatPath is set; SubmitBatch calls this hook after setting
            // parentType and before sending.
            if (v.Contains("xml"))
            {
                i.YN("RepeatPath", "/entry/content/properties");
            }
        }
    }
}
