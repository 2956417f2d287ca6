/*
 * Specialises the batch writer in ytK for inserts. Hs sets up an Insert statement and then either
 * writes through the non-batch path or builds batched insert requests. For batches, it overrides
 * the per-row URL, the body serialisation and the request method. It also turns off the ETag
 * If-Match headers.
 */
using System;
using EvdeFen.ODBC;
using EvdeFen.ODBC.Olingo;
using EvdeFen.ODBC.Client;
namespace ue230D {
    internal class ytH : ytK {
        public string b() {
            string result = "";
            return result;
        }

        protected internal override string kM() {
            // POST is the fallback passed to pd.AM alongside the empty-keyed dew setting, so
            // inserts default to POST.
            string str = pd.AM(base.dew.sL(""), "POST");
            return str;
        }

        public override void Hs(ue134D.rvI request) {
            D(request, Mcs.Insert);
            insertQuery = (ue113d.MLy) request.NX("query");
            dew.Aq("useidurl", dey + "");
            // Batching is used when there is no statement or when the insert statement's b() value
            // is non-null; otherwise the row-by-row E overload runs with the "insert" operation.
            useBatch = statement == null || ((ue194D.MNr) statement).b() != null;
            if (!useBatch) {
                E(request, columnMap, new yKO(), insertTable, insertPath, "", "insert", null);
            } else {
                insertTableHref = pd.AM(dew.sL("batch_tablehref"), tableInfo.ck("other:TableHref"));
                // Clearing dfa stops ytK.F from adding If-Match headers, since the rows being
                // inserted carry no existing ETag.
                dfa = false;
                E(request);
            }
        }

        protected internal override void F(int index, string contentType, ydt batch, uI reader, uy columns, string requestUrl) {
            string rowPath = aa(reader);
            // overrideHref, when set, replaces the table href; the row path and an optional
            // trailing slash follow, and the result goes through pd.AM together with the incoming
            // requestUrl.
            string url = ((!pd.bF(overrideHref)) ? overrideHref : insertTableHref) + rowPath + (appendSlash ? "/" : "");
            base.F(index, contentType, batch, reader, columns, pd.AM(requestUrl, url));
        }

        protected internal override string dp(string contentType, uI reader, uy columns) {
            // Unlike the base dp, inserts serialise with resolveForeignKeys set to true.
            return E(contentType, reader, columns, true);
        }

        protected internal override void kp() {
            rOb info = ytJ.N(dfc, base.l, dew, statement.eH().I(), statement.P(), true);
            string name = g(info);
            // For XML content types, RepeatPath points result parsing at the Atom entry properties
            // element.
            if (name.Contains("xml")) {
                dew.Aq("RepeatPath", "/entry/content/properties");
            }
        }

        internal rtH<string, ue133d.Mze> columnMap = new rtH<string, ue133d.Mze>();
        protected internal string insertPath = "";
        protected internal string insertTable = "";
        protected internal string overrideHref;
        protected internal string insertTableHref;
        protected internal ue113d.MLy insertQuery;
        protected internal bool appendSlash = true;
    }
}
