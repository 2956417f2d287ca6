/*
 * Reads a table's rows through paged HTTP requests. xB loads the table info and schema, then
 * builds a request carrying limit, offset and an optional finder. It chooses one of three paging
 * paths and sends the request through an lja client. That client gets a handler from lao.g, which
 * receives this instance as its Cr callback and the xpath map from CreateXPathMap. cN handles a
 * record: it publishes the next page token once, builds columnMap from the first record and writes
 * rows. After the request, xB re-adds child-table keys from columnMap under their last segment.
 */
using System;
using System.Runtime.CompilerServices;

namespace ks230A {
    /// <summary>
    /// Reads the rows of a table page by page.
    /// </summary>
    internal class laN : ljN, Cr {
        private XFM tableInfo;
        private MeldaNix pageProvider;
        private PdC pageRequest;
        private lau requestBuilder;
        /// <summary>
        /// Token read from the rows@next input; it drives offset in both paging paths.
        /// </summary>
        private string nextPage;
        private int pageSize;
        private int limit;
        private int offset;
        private gl tableSchema;
        /// <summary>
        /// Stays null until cN sees its first record; xB's post-processing is skipped if cN never
        /// ran.
        /// </summary>
        private lXe columnMap = null;
        /// <summary>
        /// Cleared only in ApplyPaging's first branch, so that xB does not call client.s().
        /// </summary>
        private bool executeRequest = true;
        /// <summary>
        /// Guards cN so that pageProvider.uT is given a next-page token at most once per instance.
        /// </summary>
        private bool nextPageSet = false;
        private bool hasParent = false;
        /// <summary>
        /// Set only by FindKeyColumn, for tables with a parent; otherwise cN's key lookups use the
        /// empty string.
        /// </summary>
        private string keyColumn = "";
        private lXe valueMap = new lXe();

        public virtual void xB(du connection, PNz query, ljt procedure) {
            XgF output = procedure.s();
            string tableName = query.l().a();
            bool includeCustomObjects = connection.up("includeCustomObjects", false);
            bool includeCustomChildObjects = connection.up("includeCustomChildObjects", false);
            this.pageProvider = (MeldaNix)output.DN("PageProvider");
            string schemaName = SH.El(query.X().Af().k(), connection.xQ());
            tableInfo = wj.R((bX)connection, connection.xe(), schemaName, tableName, true, true);
            tableSchema = wj.q(output, connection.xe(), schemaName, tableName);
            
            // Read before ApplyPaging and the W() branch, because both take offset from this
            // value.
            nextPage = output.DT("rows@next");
            pageSize = SH.Ed(connection.xr("pagesize"), lao.dit);
            hasParent = !SH.PP(tableInfo.ID(lao.o));
            string metadataPath = tableInfo.ID(lao.diq);
            // FindKeyColumn reads tableSchema, so it must run after the wj.q call above.
            if (hasParent) FindKeyColumn();
            lw httpRequest = null;
            pageRequest = (PdC)query.l();
            // Both values are 0 when the request has no limit or offset node. A limit of 0 means
            // no explicit limit/offset pair is added at the next step.
            limit = pageRequest.g() == null ? 0 : SH.Ed((string)((PwF)pageRequest.g()).R(), 0);
            offset = pageRequest.l() == null ? 0 : SH.Ed((string)((PwF)pageRequest.l()).R(), 0);
            requestBuilder = lao.y(query.l(), tableSchema, tableInfo, query.R());
            if (limit > 0) {
                requestBuilder.P("limit", "" + limit);
                requestBuilder.P("offset", "" + offset);
            }
            string finder = wj.qD(query.l().AY(), "finder");

            if (!SH.PP(finder))
                requestBuilder.l(finder);
            ((lju)requestBuilder).W();
            
            // Paging is applied only when no explicit limit was given and the builder's H, a and W
            // checks are all false.
            if (limit == 0 && !requestBuilder.H() && !requestBuilder.a() && !requestBuilder.W())
                ApplyPaging();
            
            // When W() is true, the page provider is flagged with C(true), offset is taken from
            // nextPage, and limit is forced to pageSize. These values overwrite any limit and
            // offset set earlier.
            if (requestBuilder.W()) {
                ((Pvb)pageProvider).C(true);
                if (!SH.PP(nextPage))
                    offset = SH.Ed(nextPage, -1);
                requestBuilder.P("limit", "" + pageSize);
                requestBuilder.P("offset", "" + offset);
                requestBuilder.KL();
            }

            // The third argument to lao.R is false when includeCustomChildObjects is set, or when
            // includeCustomObjects is set and the table name is matched by SH.DU against "_c". In
            // every other case it is true.
            if (includeCustomChildObjects || (includeCustomObjects && SH.DU(tableName, "_c", false)))
                httpRequest = lao.R(connection, SH.DP(((lju)requestBuilder).i(), "+", "%20"), false);
            else
                httpRequest = lao.R(connection, SH.DP(((lju)requestBuilder).i(), "+", "%20"), true);
            
            // With a() true the metadata path is cleared; CreateXPathMap then maps only the
            // total-results count.
            if (requestBuilder.a())
                metadataPath = "";
            
            // laS is installed as the response handler, so a host error is rethrown with code 500
            // and an "Invalid JSON markup." error on status 200 is ignored.
            lja client = new lja(httpRequest, (vP)lao.g(output, (Cr)this, metadataPath, false, CreateXPathMap()));
            client.v(new laS());
            if (executeRequest)
                client.s();
            if (columnMap != null) {
                wj.d(columnMap, tableSchema, "other:internalname", false);
                if (hasParent) {
                    string[] keys = SH.Bo(columnMap);
                    foreach (string key in keys) {
                        // For child tables, a key such as items.OrderId is re-added under OrderId
                        // when tableSchema's E and AL checks pass for that name. The value stored
                        // under the original key is reused.
                        if (SH.Dr(key, "items.", false)) {
                            string[] parts = SH.fN(key, ".");
                            string name = parts[parts.Length - 1];
                            if (tableSchema.E(name) && tableSchema.AL(name)) {
                                columnMap.l(SH.Ba(name), columnMap.H(key));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first schema column whose XQ() is true and whose lao.C attribute fails the
        /// SH.EG check, then stops.
        /// </summary>
        private void FindKeyColumn() {
            Pzi[] columns = tableSchema.a();
            foreach (Pzi column in columns)
                if (column.XQ() && !SH.EG(column.ID(lao.C), false)) {
                    keyColumn = column.i();
                    break;
                }
        }

        /// <summary>
        /// In the first branch the page provider gets pageSize and offset, and the request is
        /// suppressed. In the other branch, nextPage is decoded by Pvb.X into an offset and a
        /// limit. The limit comes back through the one-element array.
        /// </summary>
        private void ApplyPaging() {
            int[] pageLimit;
            if (SH.PP(nextPage)) {
                ((Pvb)pageProvider).v(pageSize);
                ((Pvb)pageProvider).q(offset);
                pageProvider.uT("foo");
                executeRequest = false;
            } else {
                pageLimit = new int[1];
                offset = Pvb.X(nextPage, pageLimit);
                requestBuilder.P("offset", SH.BD(offset));
                requestBuilder.P("limit", SH.BD(pageLimit[0]));
                requestBuilder.KL();
            }
        }        
        /// <summary>
        /// Example: with pageSize 100 and offset 200, a record with rowcount 100 and hasMore true
        /// sets the next token to "300". Later records cannot change it.
        /// </summary>
        public void cN(XgF output) {
            lFk record = output.NM();
            if (!nextPageSet && SH.Ed(record.DZ("rowcount"), 0) == pageSize && SH.EG(record.DZ("hasMore"), false)) {
                nextPageSet = true;
                pageProvider.uT(SH.BD(offset + pageSize));
            }
            if (columnMap == null) {
                columnMap = (lXe)record.ND();
                wj.l(columnMap, tableSchema, (PoS)pageRequest, valueMap, lao.L);
            }
            // Rows are written only when rowcount differs from 0 or hasMore is true. A page that
            // reports zero rows therefore produces no output.
            if (SH.Ed(record.DZ("rowcount"), -1) != 0 || SH.EG(record.DZ("hasMore"), false)) {
                // With a parent, a row is written only if either keyColumn or items.keyColumn
                // yields a value that passes the negated SH.PP check.
                if (!hasParent || !SH.PP(record.DZ(keyColumn)) || !SH.PP(record.DZ("items." + keyColumn))) {
                    wj.F(columnMap, (lXj)record.Nf(), valueMap);
                    output.NJ();
                }
            }
        }

        /// <summary>
        /// When a() is true, the total-results path maps to requestBuilder.i(), or to "count".
        /// Otherwise count and hasMore are mapped. For a three-part parent path, each child named
        /// in lao.h is also mapped under the nested items path. With parents A, B, C and child D,
        /// the key is /json/items/A/items/B/items/C/items/D/items/ and the value is D.
        /// </summary>
        private lXe CreateXPathMap() {
            lXe xpaths = new lXe();
            if (requestBuilder.a())
                xpaths.l("/json/totalResults", SH.PP(requestBuilder.i()) ? "count": requestBuilder.i());
            else {
                if (hasParent) {
                    String[] parents = SH.fN(SH.El(tableInfo.ID(lao.U), ""), ".");
                    if (parents.Length == 3) {
                        lly path = new lly();
                        path.ff("/json/items/");
                        foreach (String parent in parents)
                            path.ff(parent).ff("/items/");
                        String[] children = SH.fN(SH.El(tableInfo.ID(lao.h),""), ",");
                        foreach (String child in children)
                            xpaths.l(path + child + "/items/", child);
                    }
                }
                xpaths.l("/json/count", "rowcount");
                xpaths.l("/json/hasMore", "hasMore");
            }
            return xpaths;
        }
    }
}
