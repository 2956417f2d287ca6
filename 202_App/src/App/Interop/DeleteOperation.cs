/*
 * Deletes entities either with a single request or as a batch of DELETE requests built by the base
 * class. Process takes the single path when the query's delete statement is present and its R() is
 * null: it sends a DeleteRequest for one id and reports one affected row. Otherwise ProcessBatch
 * runs, and each AddRequest call also records a DeleteItem holding the keys it used, which
 * SendChangeSet passes on with the responses.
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
    class DeleteOperation : BatchOperationBase
    {
        protected internal string ExplicitId = "";
        protected internal DeleteList DeleteItems = new DeleteList();

        public string GetBasePath()
        {
            string p = "";
            return p;
        }

        public void ExecuteDelete(IRequestContext p)
        {
            bv(p);
            Process(p);
        }

        public override void Process(IRequestContext p)
        {
            // OperationKind.def also turns off IncludeContentType, so batched deletes carry no
            // body or Content-Type.
            ApplyOperation(p, OperationKind.def);
            IQueryContext v = (IQueryContext)p.QD("query");

            i.YN("useidurl", "" + g);
            
            IRequestInfo w = BatchHelper.c(dgc, p, i, v.U().AC().k(), v.U().AC().d(), v.U().R(), true);
            if (v.KK() != null && v.KK().R() == null)
            {
                v.KK().AY();
                string @as = pY(v.KK().Ah(), w, m());  
                
                // ExplicitId, when StringHelper.Dt rejects it, takes precedence over the id
                // derived by pY.
                i.YN("id", !StringHelper.Dt(ExplicitId) ? ExplicitId : @as);
                S(i);
                I(i, w);
                
                try
                { 
                    n(new DeleteRequest(), null);
                }
                catch (ConnectorException be)
                {
                    // Known not-found and malformed-id messages become DeleteFailedException; any
                    // other ConnectorException is rethrown unchanged.
                    if (StringHelper.ts(be).Contains("Resource not found for the segment") ||
                        StringHelper.ts(be).Contains("The specified entity does not exist.") ||
                        StringHelper.ts(be).Contains("Resource could not be discovered.") ||
                        StringHelper.ts(be).Contains("Id is malformed."))
                    {
                        throw new DeleteFailedException(StringHelper.ts(be));
                    }

                    throw;
                }

                // Reached only when the DeleteRequest did not throw, so exactly one row is
                // reported.
                p.Cz("@affectedrows", "1");
                p.bf();
            }
            else
            {
                ProcessBatch(p);
            }
        }

        protected internal override string GetMethodName()
        {
            // StringHelper.xT chooses between the unnamed setting and "DELETE" as the method for
            // every request in the builder.
            string p = StringHelper.xT(i.vr(""), "DELETE");
            return p;
        }

        protected internal override void SendChangeSet(IBatchContainer p, IBatchResponse[] v)
        {
            k(C, p, Properties, v, g, DeleteItems);
        }

        protected internal override void AddRequest(int p, string v, BatchRequestBuilder w, IResultSet @as, ColumnMapping be, string bg)
        {
            IBatchResponse bj = BatchHelper.O(C, @as, be);
            // The id produced by h, followed by P(), forms the request path that StringHelper.xT
            // combines with bg.
            string bl = h(Bindings, RequestInfo, m(), false, bj, "");
            base.AddRequest(p, v, w, @as, be, StringHelper.xT(bg, bl + P()));

            DeleteItem bn = new DeleteItem();
            // With g set, the item keeps only the id; otherwise it keeps each property value whose
            // lowercase form is a result column with a non-null value, keyed by that property
            // value.
            if (g)
            {
                if (bl != null)
                {
                    bn.d("Id", bl);
                }
            }
            else
            {
                IKeyEnumerator bo = Properties.q();
                while (bo.wl())
                {
                    string bs = (string)bo.wJ();
                    string bx = Properties.m(bs);
                    if (@as.ew(bx.ToLower()) > -1)
                    {
                        string cb = @as.eN(@as.ew(bx.ToLower()));
                        if (cb != null)
                        {
                            bn.d(bx, cb);
                        }
                    }
                }
            }

            // Every request adds one item, even when no key matched.
            DeleteItems.Add(bn);
        }
    }
}
