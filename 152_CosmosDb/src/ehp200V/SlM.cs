/*
 * Runs a document request against one collection. rn builds the /dbs/{db}/colls/{coll}/docs URL
 * from properties on the _rid column. It lets l describe the request (type, body, document id,
 * partition key) and fills S before calling g.dW. rz buffers rows in pendingRows, or in
 * multi-threaded mode emits continuation and document-count rows instead. rn then pushes the
 * buffer through PushRow, capped at maxRows. When l.U() or l.ES() holds, a separate branch splits
 * work over partition key ranges or follows an internal continuation. Session tokens are kept in
 * the engine's state store.
 */
using System;
using System.Data;
using System.Linq;

namespace ehp200V
{
	internal class SlM : Sda, Bx, aM
    {
        /// <summary>
        /// Guards the read, update and write of the shared session token in the state store.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Filled by rz until rn pushes it, and replaced with an empty list when the aggregate
        /// branch reads a next token.
        /// </summary>
        private gYp<Sda.WT> pendingRows = new gYp<Sda.WT>();
        /// <summary>
        /// Read from onMultiThread. It switches rz from buffering rows to emitting continuation
        /// rows.
        /// </summary>
        private bool multiThreaded = false;
        /// <summary>
        /// Maps lowercased column names and plain selected field names to their columns; it is
        /// built by MapColumns and passed to c.
        /// </summary>
        private gYv columnMap = new gYv();
        private gYv aliasMap = new gYv();
        public Slg ctk;
        private Sla response;
        /// <summary>
        /// Read from rows@next. In single-threaded mode it has the form token|pushedCount.
        /// </summary>
        private string continuation;
        /// <summary>
        /// Row cap; any value of 0 or less means no cap. It is set only for cross-partition
        /// selections that have no partition key.
        /// </summary>
        private int maxRows = -1;
        private int pushedCount = 0;
        /// <summary>
        /// Size of csm when aliases were last mapped, so rz remaps only after csm grows.
        /// </summary>
        private int mappedColumnCount = 0;
        private string resourceUrl;
        private string documentId;

        public void rn(gMn engine)
        {
            B(engine);
            nKv stateStore = (nKv)engine.Hn("statestore");
            nYU ridColumn = p.h("_rid");
            string databaseRid = ridColumn.VA("OTHER:DBRID");
            string collectionRid = ridColumn.VA("OTHER:COLLRID");
            // The URL uses the RIDs as stored, while the signing resource name below is
            // lowercased.
            resourceUrl = cso + "/dbs/" + databaseRid + "/colls/" + collectionRid;
            string partitionPath = Sda.U(ridColumn.VA("OTHER:PARTITIONPATH"));
            if (!dZ.rK(partitionPath))
                l.L(partitionPath);
            string tableSchema = ridColumn.G();
            string schemaName;
            string xpath;
            string resourceName;
            string dateFormat;
            string requestType;
            bool isQuery;
            schemaName = dZ.rK(s.dd("schema")) ? tableSchema : s.dd("schema");
            xpath = "/json/Documents";
            resourceName = collectionRid.ToLower();
            dateFormat = dZ.rK(s.dd("DateFormat")) ? "yyyy-MM-ddTHH:mm:ss.fff zzz" : s.dd("DateFormat");
            l.h(dateFormat);
            l.N(s.fl("StripJsonQuotes", true));
            l.EU();
            requestType = l.EE();
            isQuery = l.Z();
            string body = l.Ec();
            documentId = l.k();
            // MapColumns resets csg and fills columnMap before any rows arrive through rz.
            MapColumns();
            resourceUrl = resourceUrl + ("/docs");
            // With a document id, the URL, signing name and xpath all target that single document,
            // and a PUT first merges the changes into the stored JSON.
            if (!dZ.rK(documentId))
            {
                resourceUrl = resourceUrl + ("/" + documentId);
                resourceName = documentId.ToLower();
                xpath = "/json";
                if (dZ.Ik(requestType, "PUT"))
                    body = MergeDocument();
            }
            string token = U(requestType, resourceName, "docs");
            multiThreaded = dZ.Ij(engine.Wu("onMultiThread"), false);
            // Example: "abc|40" resumes from token abc with pushedCount 40; in multi-threaded mode
            // the parts are read later instead.
            continuation = S.HX("rows@next");
            string[] continuationParts = dZ.PP(continuation, "|");
            if (!dZ.rK(continuation) && !multiThreaded)
            {
                pushedCount = dZ.II(continuationParts[1], 0);
                S.yT("x-ms-continuation", continuationParts[0]);
            }
            // A token saved by an earlier call in the same state store is sent back as
            // x-ms-session-token.
            SessionState storedSession = (SessionState)stateStore.yr("sessionToken");
            if (storedSession != null)
            {
                S.yT("x-ms-session-token", storedSession.Y());
            }
            Sdx.Wj partitionKey = l.E();
            // A partitioned collection read without a partition key needs cross-partition mode.
            if (!dZ.rK(partitionPath) && partitionKey == null)
            {
                S.yT("enablecrosspartition", "true");
            }
            // Queries post Slg's JSON text. Slg's alias map replaces aliasMap, and an Slj
            // selection hands its schema columns to Slg.
            if (isQuery)
            {
                ctk = new Slg(p, l, csk, dateFormat);
                aliasMap = ctk.Y();
                if (C.N() is Slj)
                {
                    ctk.G(((Slj)C.N()).p());
                }
                S.yT("content-type", "application/query+json");
                S.yT("x-ms-documentdb-isquery", "true");
                S.yT("postdata", ctk.t());
            }
            else
            if (!dZ.rK(body))
            {
                xpath = "/json";
                S.yT("postdata", body);
                // A write with a body must name a partition key; this is checked before any
                // request is sent.
                if (partitionKey == null)
                {
                    throw SlI.U("500", "Partition key value parameter is required in order to execute the operation.");
                }
            }
            SetPartitionKey(partitionKey);
            if (!dZ.rK(partitionPath) && partitionKey == null && C.N() is njx)
            {
                maxRows = ((njx)C.N()).o();
            }
            csg = new dC();
            S.yT("token", token);
            S.yT("x-ms-date", csn);
            S.yT("x-ms-max-item-count", dZ.IF(S.HX("pagesize"), maxRows + ""));
            S.yT("repeatelementxpath", xpath);
            S.yT("requesttype", requestType);
            S.yT("separatorcharacter", Sda.cse + "");
            S.yT("pushedItems", dZ.rX(pushedCount));
            S.yT("url", resourceUrl);
            // Execute operations use a plain UTF-8 text content type; all others use the query
            // JSON type.
            csf.ui(O == nMv.Execute ? "text/plain; charset=UTF-8" : "application/query+json");
            csf.D(SKU.Json);
            if (!dZ.rK(l.EW()))
            {
                csf.D(SKU.JsonPath);
                csf.U(l.EW(), "/json/Documents");
            }
            // Example: maxRows 100 with pushedCount 100 from the continuation means nothing more
            // is requested.
            if (maxRows > 0 && !(pushedCount < maxRows))
            {
                return;
            }
            // This branch returns at its end, so its rows go through v and J instead of PushRow.
            if (l.U() || l.ES())
            {
                gna<npj, string> aggregates = new gna<npj, string>();
                if (!dZ.rK(partitionPath) && multiThreaded)
                {
                    // A listRangesCall only lists the partition key ranges and emits their ids as
                    // one comma-separated "ranges" row.
                    if (dZ.Ij(S.HX("listRangesCall"), false))
                    {
                        // Cutting at the last '/' drops /docs, giving .../colls/{rid}/pkranges.
                        string rangesUrl = resourceUrl.Substring(0, resourceUrl.LastIndexOf('/')) + "/pkranges";
                        gfd[] ranges = FetchResource(rangesUrl, collectionRid.ToLower(), "pkranges", "/json/PartitionKeyRanges", true);
                        gBS rangeIds = new gBS();
                        foreach (gfd range in ranges)
                        {
                            // A comma is added only when rangeIds.B() is not 0, so the first id
                            // has no leading separator.
                            rangeIds.Md(rangeIds.B() == 0 ? "" : ",").Md(range.HX("id"));
                        }
                        engine.Mn().HO(true);
                        engine.PC("ranges", rangeIds.ToString());
                        engine.My();
                    }
                    else
                    if (!dZ.rK(continuation))
                    {
                        // Example: "3|tok" sends tok as x-ms-continuation and partitionid
                        // "{collRid},3"; a plain "3" reads range 3 from its start.
                        if (continuation.Contains("|"))
                        {
                            S.yT("x-ms-continuation", continuationParts[1]);
                            S.yT("partitionid", collectionRid + "," + continuationParts[0]);
                        }
                        else
                        {
                            S.yT("partitionid", collectionRid + "," + continuation);
                        }
                        response = new Sla();
                        // Pages are fetched until response.F() is non-zero or response.G() is
                        // empty.
                        do
                        {
                            if (!dZ.rK(response.G()))
                                S.yT("x-ms-continuation", response.G());
                            g.yS("opSettings", csf);
                            g.dW(response = new Sla(), S, this);
                        } while (!dZ.rK(response.G()) && response.F() == 0);
                    }
                }
                else
                {
                    string internalToken = s.dd("_internalToken");
                    if (!dZ.rK(internalToken))
                        S.yT("x-ms-continuation", internalToken);
                    g.dW(response = new Sla(), S, this);
                    // Only the first buffered row is read. Its rows@next column, when the index is
                    // in range, becomes the next continuation and the buffer is reset.
                    Sda.WT first = pendingRows.D(0);
                    gYv columnIndexes = first.I();
                    gYl values = first.q();
                    object next = columnIndexes.B("rows@next");
                    if (next != null)
                    {
                        int nextIndex = (int)next;
                        if (nextIndex >= 0 && values.I() > nextIndex)
                        {
                            continuation = (string)values.R(nextIndex);
                            pendingRows = new gYp<Sda.WT>();
                        }
                        else
                        {
                            continuation = null;
                        }
                    }
                    v(aggregates, columnIndexes, values);
                    S.yT("x-ms-continuation", continuation);
                    // Storing the token in _internalToken lets the next call resume from it.
                    s.fK("_internalToken", continuation);
                    J(engine, aggregates);
                }
                return;
            }
            g.dW(response = new Sla(), S, this);
            // When csl is "session", the response's token replaces the stored one under syncRoot,
            // so parallel calls do not interleave the read, update and write.
            if (dZ.Ik(csl, "session"))
            {
                lock (syncRoot)
                {
                    SessionState session = (SessionState)stateStore.yr("sessionToken");
                    if (session == null)
                        session = new SessionState();
                    session.k(response.o());
                    stateStore.de("sessionToken", session);
                }
            }
            if (response.L())
            {
                return;
            }
            // Schema rows are emitted only for the first page (no continuation) of a Select that
            // returned rows.
            if (dZ.rK(continuation) && pendingRows.L() > 0 && C.q() == nMv.Select)
            {
                bool withSchema = (ctk != null && ctk.a()) || a(C.N().Vj());
                if (C.N() is Slj)
                {
                    // When ctk.v() holds, one schema row is emitted per selected column, with
                    // @isschema set; otherwise F runs once per table of the selection.
                    if (ctk.v())
                    {
                        F(csk.N(), schemaName, true);
                        Slj selection = (Slj)C.N();
                        nlT<Slp> columns = selection.p().w();
                        try
                        {
                            while (columns.MoveNext())
                            {
                                Slp column = columns.get_Current();
                                g.PC("TableName", column.N());
                                g.PC("ColumnName", column.o());
                                g.PC("@isschema", "true");
                                g.My();
                            }
                        }
                        finally
                        {
                            if (columns != null)
                                ((IDisposable)columns).Dispose();
                        }
                    }
                    else
                    {
                        nlT<nMh> tables = ((njx)C.N()).s().w();
                        try
                        {
                            while (tables.MoveNext())
                            {
                                nMh table = tables.get_Current();
                                F(table.N(), schemaName, true);
                            }
                        }
                        finally
                        {
                            if (tables != null)
                                ((IDisposable)tables).Dispose();
                        }
                    }
                }
                else
                if (withSchema)
                {
                    F(csk.N(), schemaName, true);
                }
            }
            // Example: maxRows 100, pushedCount 90 and 20 buffered rows means only 10 are pushed.
            int pushed = 0;
            foreach (Sda.WT row in pendingRows)
            {
                if (maxRows > 0 && pushedCount + pushed >= maxRows)
                    break;
                PushRow(row);
                pushed++;
            }
            if (pendingRows.E() && O == nMv.Delete)
            {
                g.Mn().yT("@affectedrows", "1");
                g.My();
            }
        }

        /// <summary>
        /// Wraps the key value in a JSON array. The value stays unquoted when h() is set and its
        /// a() is not 16, and is quoted otherwise, so 42 becomes [42] or ["42"]. A null key leaves
        /// the partitionkey entry unchanged.
        /// </summary>
        private void SetPartitionKey(Sdx.Wj partitionKey)
        {
            if (partitionKey != null)
            {
                if (partitionKey.h() != null && partitionKey.h().a() != 16)
                {
                    string unquoted = "[" + partitionKey.R() + "]";
                    S.yT("partitionkey", unquoted);
                }
                else
                {
                    string quoted = "[\"" + partitionKey.R() + "\"]";
                    S.yT("partitionkey", quoted);
                }
            }
        }

        /// <summary>
        /// Resets csg with one empty entry per selected item. Each column's lowercased name maps to
        /// its column, and so does each plain field expression that is not nMY or SlK, and only
        /// when csh is false. An item whose U() names no column throws CQ, which is ignored, so
        /// that item simply stays unmapped.
        /// </summary>
        private void MapColumns()
        {
            csg = new dC();
            foreach (nYU column in p.U())
                columnMap.s(column.c().ToLower(), column);
            gYp<Sdx.WK> selected = l.c();
            for (int d = 0; d < selected.L(); d++)
            {
                Sdx.WK item = selected.D(d);
                nlv expression = item.E();
                csg.U(item.U(), "");
                if (expression is npQ && !(expression is nMY) && !(expression is SlK) && !csh)
                {
                    try
                    {
                        nYU target = p.h(item.U());
                        columnMap.s(expression.m().ToLower(), target);
                    }
                    catch (CQ)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Used for PUT on one document. It fetches the stored JSON raw, parses it, and lets l
        /// collect changes against it. SlU.v then applies the changes, and the serialized result
        /// becomes the new body. Only the first fetched document is used.
        /// </summary>
        private string MergeDocument()
        {
            gfd[] documents = FetchResource(resourceUrl, documentId.ToLower(), "docs", "/json", false);
            gfd current = documents[0];
            string json = current.HX("result");
            Slo parser = new Slo();
            gYp<Slx> changes = new gYp<Slx>();
            gYp<Slx> existing = parser.k("/json", "json", json, false);
            l.E(changes, existing, (KS)null);
            SlU.v(existing, changes, 1);
            string merged = SlU.w(existing, false);
            return merged;
        }

        /// <summary>
        /// Builds a separate GET from g.MP(), applying dZ.Ig(S, request, false) after
        /// SetPartitionKey has updated S. It then sets its own token, xpath and URL. Raw mode is
        /// set on csf for documents but not for partition key ranges. Any empty result throws a 500
        /// error.
        /// </summary>
        private gfd[] FetchResource(string url, string resourceName, string resourceType, string xpath, bool partitionRanges)
        {
            gfd request = g.MP();
            SetPartitionKey(l.E());
            dZ.Ig(S, request, false);
            request.yT("token", U("GET", resourceName, resourceType));
            request.yT("x-ms-date", csn);
            request.yT("repeatelementxpath", xpath);
            request.yT("requesttype", "GET");
            if (!partitionRanges)
                csf.D(SKU.Raw);
            request.yT("url", url);
            gfd[] results = g.Pz(new Sla(), request);
            if (results.Length == 0)
                throw SlI.U("500", "The requested document, does not exist.");
            else
                return results;
        }

        /// <summary>
        /// In single-threaded mode, rows are buffered while pushedCount is below maxRows, after
        /// aliases are remapped whenever csm has gained columns. The first csj rows of a fresh
        /// request also go to c with columnMap. In multi-threaded mode nothing is buffered; instead
        /// the method emits continuationToken as range|nextToken when a next token exists, plus
        /// documentsCount from x-ms-resource-usage.
        /// </summary>
        public void rz(gfd row)
        {
            if (csm == null)
                csm = (gYv)row.MH();
            gYl values = (gYl)row.MM();
            string nextToken = response.G();
            if (!multiThreaded)
            {
                // Example: maxRows 100 accepts pushedCount 0 through 99.
                if (maxRows <= 0 || pushedCount <= maxRows - 1)
                {
                    if (mappedColumnCount < csm.L())
                    {
                        gYp<Sdx.WK> selected = l.c();
                        for (int n = 0; n < selected.L(); n++)
                        {
                            Sdx.WK item = selected.D(n);
                            nlv expression = item.E();
                            if (expression is npQ)
                            {
                                npQ field = (npQ)expression;
                                string fieldName = field.m();
                                MapAlias(fieldName.ToLower());
                            }
                            else
                            if (expression is npj)
                            {
                                npj function = (npj)expression;
                                string functionName = ((nlv)function).m();
                                MapAlias(functionName.ToLower());
                            }
                        }
                        mappedColumnCount = csm.L();
                    }
                    if (j < csj && dZ.rK(continuation))
                    {
                        c(values, columnMap, csi);
                    }
                    j++;
                    pendingRows.Add(new Sda.WT(csm, values));
                }
            }
            else
            {
                if (!dZ.rK(nextToken))
                {
                    // Only the range part before "|" is kept, so a resumed "3|tok" continues as
                    // "3|{nextToken}".
                    if (continuation.Contains("|"))
                        continuation = dZ.PP(continuation, "|")[0];
                    lock (csm)
                    {
                        g.PC("continuationToken", continuation + "|" + nextToken);
                    }
                }
                gYv headers = response.l.x();
                string usage = (string)headers.B("x-ms-resource-usage");
                string documentsCount = "";
                if (!dZ.rK(usage))
                {
                    // Example: a part "documentsCount=250" that dZ.gP matches yields "250", the
                    // text after its first '='.
                    string[] parts = dZ.PP(usage, ";");
                    foreach (string part in parts)
                    {
                        if (dZ.gP(part, "documentsCount", true))
                        {
                            documentsCount = part.Substring(part.IndexOf("=") + 1);
                            break;
                        }
                    }
                }
                lock (csm)
                {
                    g.PC("documentsCount", documentsCount);
                }
                g.My();
            }
        }

        /// <summary>
        /// Points an alias at the csm position of the column it names. An alias containing Sda.cse
        /// and absent from aliasMap reuses the index of the text after the last separator. An alias
        /// in aliasMap uses its mapped name, lowercased. Nothing changes when that target name is
        /// absent from csm.
        /// </summary>
        private void MapAlias(string alias)
        {
            if (alias.Contains(Sda.cse + "") && !aliasMap.ContainsKey(alias))
            {
                string columnName = alias.Substring(alias.LastIndexOf(Sda.cse) + 1);
                if (csm.ContainsKey(columnName))
                {
                    int index = (int)csm.B(columnName);
                    csm.s(alias, index);
                }
            }
            else
            if (aliasMap.ContainsKey(alias))
            {
                string mapped = (string)aliasMap.B(alias);
                string key = mapped.ToLower();
                if (csm.B(key) != null)
                {
                    int position = (int)csm.B(key);
                    csm.s(alias, position);
                }
            }
        }

        private void PushRow(Sda.WT row)
        {
            if (csm == null)
                csm = row.I();
            gYl values = row.q();
            if (C != null && C.q() != nMv.Select)
            {
                g.Mn().yT("@affectedrows", j + "");
                g.My();
            }
            g.Mn().Hb(csm);
            g.Mn().HT(values);
            g.My();
        }

        public string rl()
        {
            String rval = default(String);
            return rval;
        }

		/// <summary>
		/// Holds the session token kept in the state store between calls; it starts empty, and yn
		/// resets it to empty.
		/// </summary>
		internal sealed class SessionState : ox
		{
			private string token;

			public SessionState()
			{
				token = "";
			}

			public string Y()
			{
				string rval = token;
				return rval;
			}

			public void k(string value)
			{
				token = value;
			}

			public void yn()
			{
				token = "";
			}
		}
    }
}
