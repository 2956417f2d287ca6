/*
 * Fetches rows from a named table or a cell range through one of two request paths and emits them
 * as output rows, alongside helpers for parsing, page-size search, reader chains and block-cipher
 * transforms. vGq.Bv checks inputs and settles a row limit. It then either builds a range URL
 * whose page size is tuned by a vGB held in a state store, or fills query inputs from a vrO
 * builder, and on both paths passes itself to a.Wd. mg collects entries into the shared rows list
 * under that limit, and WriteRows maps them to columns and values on q's output.
 */
using System;
using MelmeTro;
using System.Text;
using System.Security.Cryptography;
namespace dto220g {
    /// <summary>
    /// Runs one query in three steps that share state through rows, rowCount, maxRows, pageSize and
    /// isNamedTable: Bv prepares the request and calls a.Wd, mg accepts entries into rows, and
    /// WriteRows emits them. G picks between two paths. The range path keys an entry's values by
    /// column position, and the query path looks them up by column name.
    /// </summary>
    class vGq : MelmeTro.vtw, MelmeTro.Oe, MelmeTro.jk
    {
        /// <summary>
        /// Entries accepted by mg, in arrival order. WriteRows walks this list by index and treats
        /// index 0 specially, since that is where it fills the column maps.
        /// </summary>
        private ajB rows = new ajB();
        /// <summary>
        /// Created on first use in the query path and kept for later calls on the same instance.
        /// </summary>
        private MelmeTro.vrO queryBuilder = null;

        /// <summary>
        /// Entries accepted so far. On the query path Bv sets it from the second part of rows@next,
        /// so the row limit counts earlier pages too, not just this one.
        /// </summary>
        private int rowCount = 0;
        /// <summary>
        /// Effective row limit; 0 or less means no limit.
        /// </summary>
        private int maxRows = 0;
        /// <summary>
        /// Start row from base.e.s().w(), or 0 when that is -1 or lower; BuildRange adds it to the
        /// first row.
        /// </summary>
        private int startOffset = 0;

        /// <summary>
        /// Set in Bv from useRESTAPI. When true it selects the paged range path in Bv, the
        /// position-keyed layout in WriteRows and the rows@next sum in mg.
        /// </summary>
        internal bool G = false;
        /// <summary>
        /// Stays true until mg has handled its first entry on the query path, so the
        /// content_properties_ copy runs once per instance.
        /// </summary>
        internal bool F = true;

        /// <summary>
        /// Rows asked for per range request. Bv may replace it from stored state, from the pageSize
        /// input or with the range's last row.
        /// </summary>
        private int pageSize = 1000;
        /// <summary>
        /// Set when LH.nT(tableRef, tableName) holds during the lookup in Bv. It skips the range
        /// bounds checks, the 413 retries and the rows@next column, and lets WriteRows drop a
        /// header entry.
        /// </summary>
        private bool isNamedTable = false;

        /// <summary>
        /// Value read from the MaxRows property; only positive values affect maxRows.
        /// </summary>
        private int maxRowsProperty =0;

        public string my()
        {
            string a ="";
            return a;
        }



        /// <summary>
        /// Prepares and sends one request, then emits whatever mg collected through WriteRows.
        /// Throws when url or the table name is empty. The early returns for an exhausted range or
        /// a reached row limit skip WriteRows as well, so nothing is written on that call.
        /// </summary>
        public void Bv(MelmeTro.aUG a)
        {
            this.L(a);

            this.G = LH.nq(dow.ga("useRESTAPI"), true);

            string tableName = D();
            string url = dow.ga("url");

            if (LH.Xf(url))
            {
                throw vtv.Y("adoQuery", "The URL is required");
            }

            if (LH.Xf(tableName))
            {
                throw vtv.Y("adoQuery", "The table name is required");
            }

            // A value of -1 or lower from base.e.s().U() is taken as no limit (0).
            maxRows = (base.e.s().U() > -1) ? base.e.s().U() : 0;

            maxRowsProperty =  LH.nd(j.lg("MaxRows"), 0);

            // Keeps the smaller of two positive limits: U() of 50 with MaxRows 20 gives 20, U() of
            // -1 with MaxRows 20 gives 20, and MaxRows 0 leaves the U() value.
            if (maxRowsProperty > 0)
            {
                if (maxRows > 0)
                {
                    maxRows = (maxRowsProperty < maxRows) ? maxRowsProperty : maxRows;
                }
                else
                {
                    maxRows = maxRowsProperty;
                }
            }


            if (G)
            {

                // Each pass issues one request. A 413 failure adjusts the stored page state and
                // continues to retry with a new size; every other outcome breaks, returns or
                // throws.
                while (true)
                {

                    // Page state persists in the statestore under the key from wD(), so a size
                    // learned on one call is reused by later calls with the same key.
                    BSY stateStore = (BSY) q.gS("statestore");
                    String stateKey = ((Nq)j).wD();
                    vGB pageState = (vGB) stateStore.ry(stateKey);
                    if (pageState != null)
                    {
                        // A stored vGB overrides the pageSize input.
                        pageSize = pageState.V();
                    }
                    else
                    {
                        pageSize = LH.nd(dow.ga("pageSize"), 1000);

                        // Only zero is rejected here.
                        if (pageSize == 0)
                        {
                            throw new YG("Excel Services Error", "PageSize has to be greater than 0");
                        }
                    }



                    startOffset = (base.e.s().w() > -1) ? base.e.s().w() : 0;

                    int nextRow = LH.nd(dow.ga("rows@next"), 0);
                    string[] range = null;

                    // When vtf.t accepts the name itself, the range comes straight from it.
                    // Otherwise the name is looked up among the tables from M().
                    if (vtf.t(tableName))
                    {
                        range = LH.Kl(LH.gD(vtf.E(tableName)[1], ":", "|"), "|");
                    }
                    else
                    {
                        MelmeTro.ajI tables = this.M();
                        MelmeTro.ajY keys;
                        keys=tables.k();
                        string tableRef = null;

                        // Takes the first key that LH.nU pairs with tableName, so iteration order
                        // decides between several matches.
                        while (keys.HT())
                        {

                            string key = keys.HH().ToString();

                            if (LH.nU(key, tableName))
                            {
                                tableRef = tables.M(key).ToString();
                                break;
                            }

                        }

                        if (tableRef == null)
                        {
                            throw new YG("Query", "The table or spread sheet'" + tableName + "' does not exist.");
                        }

                        // A named table has no cell part, so range stays null and the bounds
                        // checks below are skipped.
                        if (LH.nT(tableRef, tableName))
                        {
                            isNamedTable = true;
                        }
                        else
                        {
                            range = LH.Kl(LH.gD(vtf.E(tableRef)[1], ":", "|"), "|");
                        }
                    }



                    // range[0] and range[1] are the corner cells; only their digits are used,
                    // giving the first and last row.
                    if (!isNamedTable)
                    {
                        int firstRow = LH.nd(SplitCell(range[0])[1], 0);

                        int lastRow = LH.nd(SplitCell(range[1])[1], 0);

                        bool header = LH.nq(dow.ga("header"), true);

                        // Stops when the next first row reaches the last row. With firstRow 1,
                        // lastRow 100, header true and startOffset 0, nextRow 99 gives 100, so
                        // nothing is requested. Without a header the sum is one lower, so one more
                        // row stays reachable.
                        if (startOffset + nextRow + firstRow - (header ? 0 : 1) >= lastRow)
                        {
                            return;
                        }

                        // Stops once the carried offset reaches a positive maxRows.
                        if (!(maxRows <= 0 || nextRow < maxRows))
                        {
                            return;
                        }

                        // A page at least as large as the row span is cut to lastRow: firstRow 1,
                        // lastRow 200 and pageSize 1000 give a pageSize of 200.
                        if (pageSize >= lastRow - firstRow)
                        {
                            pageSize = lastRow;
                        }
                    }

                    dow.OB("queryURL", BuildQueryUrl(nextRow));
                    dow.OB("format", dow.ga("format"));

                    try
                    {
                        // The vGq goes in as the jk argument. A YG thrown here is handled below,
                        // and any other exception propagates out of Bv.
                        a.Wd((MelmeTro.Oe)new MelmeTro.vtU(), dow, (MelmeTro.jk)this);
                    }
                    catch (MelmeTro.YG ex)
                    {

                        // Retries apply only to range requests with a page above one row, and only
                        // when the message contains the 413 text. Every other YG is rethrown.
                        if (!isNamedTable && pageSize != 1) // We probably have a data set that is too large to handle so reduce PageSize
                        {

                            if (ex.C().Contains("413 Request Entity Too Large"))
                            {
                                // A settled state falls back to its lower bound, the last size
                                // that succeeded.
                                if (pageState != null && pageState.M()) // Only decrement the pagesize if a paging failure has occured
                                {
                                    pageState.X(pageState.C());
                                }
                                else if (pageState != null && pageState.C() != -1)
                                {
                                    pageState.b(pageSize);
                                    pageState.X(pageState.C() + ((pageState.o() - pageState.C()) / 2));
                                }
                                else
                                {
                                    // A first failure with no state halves the size: if 1000
                                    // fails, the next pass reads a stored size of 500 with no
                                    // bounds set.
                                    stateStore.lj(stateKey, new MelmeTro.vGB(pageSize / 2));
                                }

                                continue;
                            }
                        }

                        throw ex;
                    }

                    // After a success the state grows toward the largest size that works.
                    if (pageState != null)
                    {
                        if (!pageState.M())
                        {
                            // With both bounds set, the size that just worked becomes the lower
                            // bound and the next size is the midpoint: 1250 working under upper
                            // 1500 gives 1375. Once the gap is under 50 the state is settled and
                            // no longer changes on success.
                            if (pageState.o() != -1 && pageState.C() != -1)
                            {
                                pageState.s(pageSize);
                                pageState.X(pageState.C() + ((pageState.o() - pageState.C()) / 2));

                                if ((pageState.o() - pageState.C()) < 50)
                                {
                                    pageState.N(true);
                                }
                            }
                            else
                            {
                                // Bounds not both set, as after a first halving: 500 succeeds, so
                                // the next size is 750 with a lower bound of 500.
                                pageState.X(pageSize + pageSize / 2); // for initial iteration to find the suitable row size
                                pageState.s(pageSize);
                            }
                        }
                    }
                    else
                    {
                        // A first success creates state whose next size is 1.5 times the current
                        // one, so 1000 gives 1500. A size of 1 grows to 2, since 1 / 2 is 0 in
                        // integer division.
                        MelmeTro.vGB newState = new MelmeTro.vGB(pageSize + ((pageSize == 1) ? 1 : pageSize / 2));
                        newState.s(pageSize);
                        stateStore.lj(stateKey, newState);


                    }

                    break;

                } // end while 

            }
            else
            {
                // Query path: vrO is given vtw.M(a, base.e.s().h()) and base.e.s(), and supplies
                // the select, orderby, count and filter inputs.
                if (this.queryBuilder == null) this.queryBuilder = new MelmeTro.vrO();
                this.queryBuilder.L(MelmeTro.vtw.M(a, base.e.s().h()));
                this.queryBuilder.Y(base.e.s());
                string select =queryBuilder.Y();
                MelmeTro.aOX input=dow;
                // skip gets w() as text when w() is 0 or more; otherwise it is empty.
                input.OB("skip",(base.e.s().w() > -1 ? base.e.s().w().ToString(): (""))+"");

                string tableHref = LH.U(url, V(tableName));

                // A select containing '*' is cleared, so an empty select is sent instead of a
                // wildcard list.
                if (!LH.Xf(select) && select.IndexOf('*') > -1)
                {
                    select = "";
                }



                dow.OB("select", select);
                dow.OB("orderby", queryBuilder.k());
                dow.OB("count", queryBuilder.M());
                dow.OB("filter", queryBuilder.L());
                dow.OB("tablehref", tableHref);
                dow.OB("entityset", V(tableName));
                dow.OB("urltype", "search");
                // rows@next from q has two '|' parts: the link that mg wrote and the row count at
                // that point. The count restores rowCount so the limit check below includes
                // earlier pages.
                if (!LH.Xf(q.gl("rows@next")))
                {
                    String[] nextParts = LH.gu(q.gl("rows@next"), true, "|");
                    dow.OB("skiptoken", GetSkipToken(nextParts[0]));
                    this.rowCount = LH.nd(nextParts[1], 0);
                }

                // Returns before sending when the carried count has reached a positive maxRows.
                if (!(maxRows <= 0 || this.rowCount < maxRows))
                {
                    return;
                }

                string cookies = dow.ga("cookies");
                if (!LH.Xf(cookies))
                {
                    // The position passed to ajU.h is 9 past the match, the length of the searched
                    // prefix including '=', so it points just past the '='.
                    int cookieIndex = cookies.IndexOf("SPOIDCRL=");
                    if (cookieIndex > -1)
                    {
                        dow.OB("cookiename", "SPOIDCRL");
                        dow.OB("cookievalue", MelmeTro.ajU.h(cookies, cookieIndex + 9));
                    }
                }
                // A new vIG is used here where the range path uses a vtU.
                a.Wd((MelmeTro.Oe)new vIG(), dow, (MelmeTro.jk)this);

            }
            WriteRows();

        }

        /// <summary>
        /// Turns the entries in rows into output rows. For each entry it fills values by column,
        /// hands the shared columns map and the values to output via gi and gy, then calls q.au.
        /// The column maps are filled from the first entry only and reused for every later one. Any
        /// exception is rethrown as a YG in category Query.
        /// </summary>
        private void WriteRows()
        {
            try
            {
                aOX output = q.av();
                bool ignoreCalcError = LH.nq(q.gl("IgnoreCalcError"), true);
                MelmeTro.aIq<string, Int32> columns =
                new MelmeTro.aIq<string, Int32>();
                MelmeTro.aIq<int, string> columnNames =
                  new MelmeTro.aIq<int, string>();

                output.gv(true);

                string tableName = D();
                // The column list from CY.M fixes the count and order of values for every row.
                MelmeTro.Bda[] columnInfo = MelmeTro.CY.M(this.j, this.j.Wc(), this.j.Wd(), tableName);

                if (this.G)
                {

                    // Named tables with header true start at entry 1, so entry 0 is dropped. mg's
                    // <= limit test for named tables admits that extra entry.
                    bool skipHeader = LH.nq(dow.ga("header"), true) && isNamedTable;
                    for (int row = (skipHeader) ? 1 : 0; row < this.rows.L(); row++)
                       {
                        afS entry = (afS)this.rows.M(row);

                        MelmeTro.ajB values = new MelmeTro.ajB();

                        for (int col = 0; col < columnInfo.Length; col++)
                        {
                            MelmeTro.Bda column = columnInfo[col];
                            // Column positions are recorded only while the first written entry is
                            // processed.
                            if (row == 0 || (skipHeader && row == 1))
                            {
                                columns.BT(column.M(), col);
                            }
                            int dataType = column.G();
                            String valueKey = null;
                            String formattedKey = null;
                            // Keys follow column position. Column 0 reads _0_v and _0_fv, and
                            // column 2 reads _2_v and _2_fv. With format atom these become c_v and
                            // c_fv for column 0, but c_2_v and c_2_fv for column 2.
                            if (col == 0)
                            {
                                valueKey = "_0_v";
                                formattedKey = "_0_fv";
                                if (dow.ga("format").Equals("atom"))
                                {
                                    valueKey = "c_v";
                                    formattedKey = "c_fv";
                                }
                            }
                            else
                            {
                                valueKey = ("_" + col) + "_v";
                                formattedKey = ("_" + col) + "_fv";
                                if (dow.ga("format").Equals("atom"))
                                {
                                    valueKey = ("c_" + col) + "_v";
                                    formattedKey = ("c_" + col) + "_fv";
                                }
                            }
                            String value = entry.s(valueKey);

                            // The formatted key is used when the raw value is missing or the
                            // column type is 5 or 6.
                            if (value == null || dataType == 5 || dataType == 6) value = entry.s(formattedKey);

                            // When ignoreCalcError is true, a value that LH.nT matches to #REF! is
                            // written as null.
                            if (ignoreCalcError && value != null && LH.nT(value, ("#REF!")))
                            {
                                value = null;
                            }
                            values.k(col, value);
                        }

                        if (columns != null && values != null)
                        {
                            // On the last entry of a range result, a rows@next column is appended
                            // at the next free position. Its value is rowCount plus the entry's
                            // own rows@next, so rowCount 3 and rows@next 500 give 503.
                            if (row == (this.rows.L() - 1) && !isNamedTable)
                            {
                                columns.BT(("rows@next"), columns.M());
                                values.Y(columns.M());
                                int nextRow = LH.nd(entry.s("rows@next"), 0);
                                values.L(columns.t("rows@next"), (object)("" + ((this.rowCount + nextRow))));
                            }
                            output.gi(columns);
                            output.gy(values);
                            q.au();
                        }
                    }
                }
                else
                {
                    // Query path: values are looked up by column name through entry.k with
                    // argument 1. The count is read on the first entry from count, or from
                    // odata:count when that is empty.
                    string count = null;
                    for (int row = 0; row < this.rows.L(); row++)
                       {
                        MelmeTro.ajB values = new MelmeTro.ajB();
                        MelmeTro.afS entry = (MelmeTro.afS)this.rows.M(row);
                        for (int col = 0; col < columnInfo.Length; col++)
                        {
                            MelmeTro.Bda column = columnInfo[col];
                            if (row == 0)
                            {

                                columns.BT(column.M(),col);
                                columnNames.BT(col, column.M());

                                count = entry.s("count");
                                if (LH.Xf(count))
                                {
                                    count = entry.s("odata:count");
                                }

                            }
                            values.Add(entry.k(columnNames.t(col), 1));
                        }
                        // The count column is added only when both a count and a count alias
                        // exist. Its position is fixed on the first entry, and the same count
                        // repeats on every row.
                        if (!LH.Xf(count) && !LH.Xf(GetCountAlias()))
                        {
                            if (row == 0) columns.BT(GetCountAlias(), columns.M());
                            values.Add(count);
                        }


                        // rows@next is appended only on the last entry, and only when that entry
                        // carries a rows@next value.
                        if (row == (this.rows.L() - 1) && entry.s("rows@next") != null)
                        {
                            int nextIndex = columns.M();
                            columns.BT("rows@next", nextIndex);
                            values.Add(entry.s("rows@next"));
                        }
                        if (columns != null && values != null)
                        {
                            output.gi(columns);output.gy(values);q.au();
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                throw new YG("Query", aXC.Y(ex));
            }

        }


        /// <summary>
        /// Scans base.e.s().Ki() and returns the lower-cased M() of the first BGZ item whose D()
        /// satisfies LH.nT against count and whose M() is not empty. Returns null when base.e is
        /// null or nothing matches. The finally block disposes the iterator even when a match
        /// returns early.
        /// </summary>
        private string GetCountAlias()
        {


            if (base.e == null)
            {
                return null;
            }

            MelmeTro.BGq<MelmeTro.BGY> items = base.e.s().Ki();
            MelmeTro.BGa<MelmeTro.BGY> iterator = items.s();

            try
            {

                while (iterator.MoveNext())
                {

                    MelmeTro.BGY item = iterator.get_Current();



                    if (item is MelmeTro.BGZ)
                    {
                        string function = (item).D();
                        if (!LH.Xf(function) && LH.nT(function, "count"))
                        {
                            if (!LH.Xf(item.M()))
                            {
                                return item.M().ToLower();
                            }
                        }
                    }
                }
            }
            finally
            {
                if (iterator != null)
                {
                    ((IDisposable)iterator).Dispose();
                }
            }
            return null;
        }
        /// <summary>
        /// Accepts the entry from the aOZ record a when the row limit allows, bumping rowCount
        /// before adding the entry to rows. On the range path the limit counts rowCount plus the
        /// rows@next offset from q; on the query path it counts rowCount alone.
        /// </summary>
        public void mg(MelmeTro.aOX a)
        {
            MelmeTro.afS entry = ((MelmeTro.aOZ)a).Y();
            int current = 0;

            if (this.G)
            {
                current = this.rowCount + LH.nd((String)q.gS("rows@next"), 0);
            }
            else
            {
                current = this.rowCount;
            }

            // Named tables use <= so one entry beyond maxRows gets in, matching the header entry
            // that WriteRows drops. For ranges, current 10 with maxRows 10 is refused.
            if (maxRows <= 0 || (isNamedTable ? current <= maxRows : current < maxRows))
            {
                this.rowCount++;


                if (!this.G)
                {
                    if (F)
                    {
                        // On the first entry only, attributes named content_properties_X are
                        // copied into the a.HB() properties as X; 19 is the length of that prefix.
                        if (a.HW())
                        {
                            MelmeTro.ajI properties = (MelmeTro.ajI)a.HB();
                            String[] names = a.Hl();
                            foreach (string name in names)
                            {
                                if (name.StartsWith("content_properties_"))
                                {
                                    properties.L(ajU.h(name, 19), properties.M(name));
                                }
                            }
                        }
                        F = false;
                    }

                    // Each accepted entry with a next-page link sets rows@next on a to the link, a
                    // '|' and the count after this entry, as in link|42.
                    string nextPage = a.ga("meta:nextpage");
                    if (!LH.Xf(nextPage))
                    {
                        a.OB("rows@next", "" + nextPage + "|" + this.rowCount);
                    }
                }
                this.rows.Add((object)entry);
            }
        }

        /// <summary>
        /// Passes ajU.h the position where $skiptoken= begins rather than the position after it,
        /// and -1 when the link lacks that text.
        /// </summary>
        private static string GetSkipToken(string link)
        {
            string token = "";
            int index = link.IndexOf("$skiptoken=");
            token = ajU.h(link, index);
            return token;
        }

        /// <summary>
        /// Builds the request URL for the page starting at offset. A table name that maps to a
        /// reference in M() gives a Ranges URL over the reference's cells, or a Tables URL when the
        /// reference has no cell part. Without a match, a name that vtf.t accepts gives a Ranges
        /// URL from its own cells, and any other name gives a Ranges URL over A1 to Z100 of that
        /// sheet.
        /// </summary>
        private string BuildQueryUrl(int offset)
        {
            string queryUrl = null;
            string table = q.gl("tableName");
            if (table == null) table = D();

            // A name with a cell part is rewritten as parts[0]!parts[1] before the lookup.
            if (vtf.t(table))
            {
                string[] parts = vtf.E(table);
                table = parts[0] + "!" + parts[1];
            }

            MelmeTro.ajI tables = this.M();
            String tableRef = null;
            if (tables != null && tables.Q() > 0)
            {
                MelmeTro.ajY keys = tables.k();

                while (keys.HT())
                {

                    string key = keys.HH().ToString();

                    if (LH.nU(key, table))
                    {
                        tableRef = tables.M(key).ToString();
                        break;
                    }

                }

                if (!LH.Xf(tableRef))
                {

                    string[] parts = vtf.E(tableRef);
                    if (parts[1] != null)
                    {
                        parts[0] = vtf.M(parts[0], true);
                        string cells = BuildRange(offset, LH.gD(parts[1], ":", "|"));


                        queryUrl = LH.Kx(dow.ga("url") + "/Model/Ranges({0})?$format={1}", new string[] { vtf.M((parts[0] + "!" + LH.Xz(cells)), false), dow.ga("format") });
                    }
                    else
                    {
                        queryUrl = LH.Kx(dow.ga("url") + "/Model/Tables({0})?$format={1}", new string[] { vtf.M(table, true), dow.ga("format") });
                    }
                }
            }

            if (queryUrl == null)
            {
                if (!LH.Xf(table) && vtf.t(table))
                {
                    string[] parts = vtf.E(table);
                    parts[0] = vtf.M(parts[0], true);
                    string cells = BuildRange(offset, LH.gD(parts[1], ":", "|"));
                    queryUrl = LH.Kx(dow.ga("url") + "/Model/Ranges({0})?$format={1}", new string[] { vtf.M((parts[0] + "!" + LH.Xz(cells)), false), dow.ga("format") });
                }
                else
                {
                    string sheet = vtf.M(table, true);
                    // The fallback block of A1 to Z100 is still paged by BuildRange.
                    string cells = BuildRange(offset, "A1|Z100");

                    queryUrl = LH.Kx(dow.ga("url") + "/Model/Ranges({0})?$format={1}", new string[] { vtf.M((sheet + "!" + LH.Xz(cells)), false), dow.ga("format") });
                }
            }
            string result = queryUrl;
            return result;
        }

        /// <summary>
        /// Turns a cell pair such as A1|C200 into the page to request, as column plus row on each
        /// side. The first row moves by offset, by one more when header is true, and by
        /// startOffset. The last row is capped by pageSize, by maxRows minus offset when a limit is
        /// set, and by the end row. With A1|C200, offset 0, header true, no limit and pageSize
        /// 1000, the result is A2|C200.
        /// </summary>
        private string BuildRange(int offset, string cells)
        {

            string[] bounds = LH.Kl(cells, "|");
            string[] start = SplitCell(bounds[0]);
            string[] end = SplitCell(bounds[1]);

            int startRow = LH.nd(start[1], -1);
            int endRow = LH.nd(end[1], -1);

            string startColumn = start[0];
            string endColumn = end[0];

            int firstRow = startRow + offset;
            int lastRow = 0;

            bool header = LH.nq(dow.ga("header"), true);


            if (header)
            {
                firstRow++;
            }
            if (startOffset > 0)
            {
                firstRow += startOffset;
            }

            // When there is a limit and the page would pass the end row, the end row is used as it
            // is. With maxRows 50, startRow 1, offset 10, header true, endRow 200 and pageSize
            // 1000, the first row is 12 and the page ends at 200.
            if (maxRows > 0 && (firstRow + pageSize > endRow))
            {

                lastRow = endRow;

            }
            else
            {
               // Otherwise the smaller of pageSize and the rows left under the limit is taken:
               // maxRows 50, offset 10, pageSize 20 and first row 12 give min(40, 20) = 20 rows,
               // 12 to 31.
               int count = pageSize;
               if (maxRows > 0) count = maxRows - offset;

                lastRow = firstRow + ((count) < pageSize ? (count) : (pageSize)) - 1;

                if (lastRow >= endRow)
                {
                    lastRow = endRow;
                }
            }

            return startColumn + firstRow + "|" + endColumn + lastRow;

        }

        /// <summary>
        /// Splits a cell reference into its ASCII letters and its digits, dropping everything else
        /// and ignoring position. b12 gives b and 12, $A$10 gives A and 10, and A1B2 gives AB and
        /// 12. Null input returns null, so callers that index the result throw on null.
        /// </summary>
        private static string[] SplitCell(string a)
        {

            if (a == null)
            {
                return null;
            }

            System.Text.StringBuilder letters =
              new System.Text.StringBuilder();
            StringBuilder digits =
              new StringBuilder();

            for (int t = 0; t < a.Length; t++)
            {

                char j = a[t];


                if ((j >= 97) && (j <= 122))
                {
                    letters.Append(j);
                }
                else if ((j >= 65) && (j <= 90))
                {
                    letters.Append(j);
                }
                else if ((j >= 48) && (j <= 57))
                {
                    digits.Append(j);
                }
            }

            String[] parts ={letters.ToString(),digits.ToString()};
            return parts;

        }



    }

    /// <summary>
    /// Y raises a volatile flag to true; volatile makes the write visible to other threads without
    /// a lock, and nothing here clears it.
    /// </summary>
    class vGv
    {

        public void Y()
        {
            this.j = true;
        }

        private volatile bool j;
    }

    /// <summary>
    /// Static registry filled once by the type initializer. G maps upper-case operation names to
    /// the types that run them, including vGq for QUERY, and j receives option values under numeric
    /// BdI codes.
    /// </summary>
    class vGa
    {

        public static MelmeTro.aIq<string, System.Type> G =
              new MelmeTro.aIq<string, System.Type>();

        public static MelmeTro.aIq<string, System.Type> F =
              null;

        public static MelmeTro.Bdr j =
              new MelmeTro.Bdr();

        static vGa()
        {
            j.Q((MelmeTro.BdI)115, new string[] { "COUNT" });
            j.Q((MelmeTro.BdI)70, Bte.bzx);
            j.Q((MelmeTro.BdI)108, (object)false);
            j.Q((MelmeTro.BdI)64, "Url", "User", "File");

            j.Q((MelmeTro.BdI)158, (object)true);
            j.Q((MelmeTro.BdI)91, typeof(MelmeTro.vtj));

            G.BT("MELMETRO.EXCELSERVICESADOOPS.QUERY", typeof(dto220g.vGq));
            G.BT("MELMETRO.EXCELSERVICESADOOPS.LISTCOLUMNS", typeof(MelmeTro.vtX));
            G.BT("MELMETRO.EXCELSERVICESADOOPS.LISTTABLES", typeof(MelmeTro.vtZ));
        }

        /// <summary>
        /// Builds a reader chain in which each new reader wraps the one before it: BIt, then BII,
        /// then aSO only when b is BdY.X, then ZU outermost, which is returned as rB.
        /// </summary>
        public static MelmeTro.rB Y(MelmeTro.ta a, MelmeTro.BdY b)
        {
            if (b == MelmeTro.BdY.X)
            {
                MelmeTro.BIt baseReader = new MelmeTro.BIt(a, null);
                MelmeTro.BII cachingReader = new MelmeTro.BII(a, baseReader);
                MelmeTro.aSO extraReader = new MelmeTro.aSO(a, cachingReader);
                MelmeTro.ZU outerReader = new MelmeTro.ZU(a, extraReader);
                return (MelmeTro.rB)outerReader;
            }
            else
            {
                MelmeTro.BIt baseReader = new MelmeTro.BIt(a, null);
                MelmeTro.BII cachingReader = new MelmeTro.BII(a, baseReader);
                MelmeTro.ZU outerReader = new MelmeTro.ZU(a, cachingReader);
                return (MelmeTro.rB)outerReader;
            }
        }
    }
    /// <summary>
    /// String parsers that treat null as 0 or false and report bad text as a YG in category
    /// rsb:StrFormat, quoting the input.
    /// </summary>
    class vGL
    {

        public static int b(string a)
        {
            if (a == null)
            {
                return 0;
            }
            try
            {
                // Surrounding spaces are trimmed. Text outside the int range, such as 3000000000,
                // fails and is reported the same way as non-numeric text.
                return int.Parse(a.Trim());
            }
            catch (System.Exception)
            {
                throw new YG("rsb:StrFormat", "Error parsing integer value [" + a + "]");
            }
        }

        public static long M(string a)
        {
            if (a == null)
            {
                return 0;
            }
            try
            {
                return long.Parse(a.Trim());
            }
            catch (System.Exception)
            {
                throw new YG("rsb:StrFormat", "Error parsing long value [" + a + "]");
            }
        }

        public static bool Y(string a)
        {
            if (a == null)
            {
                return false;
            }

            a = a.Trim();
            // 1 and 0 must match exactly after trimming, while yes, no, true and false match in
            // any case, so ' TRUE ' gives true. Empty or other text throws.
            if (a.Equals("1") || a.ToLower().Equals("yes") || a.ToLower().Equals("true"))
            {
                return true;
            }

            if (a.Equals("0") || a.ToLower().Equals("no") || a.ToLower().Equals("false"))
            {
                return false;
            }

            throw new YG("rsb:StrFormat",
               "Error parsing boolean value [" + a + "]");
        }


    }
    /// <summary>
    /// Page-size search state kept in the statestore between calls. pageSize is the next size to
    /// try, lowerBound the last size that worked and upperBound the last that failed, with -1
    /// meaning unset. settled is set once the bounds are within 50, after which a failure drops
    /// back to lowerBound.
    /// </summary>
    sealed class vGB : Ck
    {

        private int pageSize = 0;
        private int lowerBound = -1;
        private int upperBound = -1;
        private bool settled = false;

        public vGB(int a)
        {
            this.pageSize = a;
        }

        public int V()
        {
            return this.pageSize;
        }

        public int C()
        {
            return lowerBound;
        }


        public int o()
        {
            return upperBound;
        }


        public bool M()
        {
            return settled;
        }

        public void X(int a)
        {
            this.pageSize = a;
        }


        public void s(int a)
        {
            lowerBound = a;
        }

        public void b(int a)
        {
            upperBound = a;
        }

        public void N(bool a)
        {
            settled = a;
        }

        public void mW()
        {
        }
    }


    /// <summary>
    /// SymmetricAlgorithm base that adds method pairs for the size, key and IV properties. Hq and
    /// Hg store a clone of the given array, so later changes by the caller do not reach the stored
    /// key or IV; a null array throws on Clone.
    /// </summary>
    abstract class vGr : SymmetricAlgorithm
    {

        public virtual int G()
        {
            return KeySize;
        }
        public virtual void C(int t)
        {
            KeySize = t;
        }
        public virtual int F()
        {
            return BlockSize;
        }
        public virtual void Y(int t)
        {
            BlockSize = t;
        }

        public virtual int o()
        {
            return FeedbackSize;
        }
        public virtual void k(int a)
        {
            FeedbackSize = a;
        }

        public virtual byte[] Tj()
        {
            return (byte[])IV;
        }
        public virtual void Hq(byte[] a)
        {
            IV = (byte[])a.Clone();
        }

        public virtual byte[] J()
        {
            return (byte[])Key;
        }
        public virtual void Hg(byte[] a)
        {
            Key = (byte[])a.Clone();
        }

        public override CipherMode Mode
        {
            get
            {
                return base.Mode;
            }
            // For CTS, for CBC through CFB and for the values 6 and 7, the base setter is skipped
            // and only ModeValue is written. Any other value also goes through base.Mode.
            set
            {
                if ((value != CipherMode.CTS) &&
                    (value != (CipherMode)6) &&
                    !((value >= CipherMode.CBC) &&
                      (value <= CipherMode.CFB)) &&
                    (value != (CipherMode)7))
                {
                    base.Mode = value;
                }

                ModeValue = value;
            }
        }
    }


    /// <summary>
    /// Fixes the sizes to keys of 128, 192 or 256 bits (step 64), a single 128-bit block and
    /// feedback 128, with defaults of a 256-bit key, CBC and no padding. Mode value 7 gets a vGw
    /// transform with a direction flag. Every other mode gets vGH for decryption or vGt for
    /// encryption, built from the key, IV, mode, padding and feedback size.
    /// </summary>
    class vGI : vGr
    {

        public vGI()
        {
            LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
            LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            FeedbackSizeValue = 128;
            KeySizeValue = 256;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.None;
        }

        /// <summary>
        /// Key length in bytes is KeySizeValue / 8, so 32 bytes for the 256-bit default. The bytes
        /// come from vHt.A and are stored as a clone through Hg.
        /// </summary>
        public override void GenerateKey()
        {
            Hg(vHt.A(KeySizeValue / 8));
        }

        public override void GenerateIV()
        {
            // IV length is BlockSizeValue / 8, which is 16 bytes for the fixed 128-bit block.
            Hq(vHt.A(BlockSizeValue / 8));
        }

        public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
        {
            if (ModeValue == (CipherMode)7)
            {

                return new vGw(key, false);

            }
            else
            {

                return new vGH(key, iv, ModeValue, PaddingValue,
                                              FeedbackSizeValue);
            }
        }

        public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
        {
            if (ModeValue == (CipherMode)7)
            {
                return new vGw(key, true);
            }
            else
            {
                return new vGt(key, iv, ModeValue, PaddingValue,
                                              FeedbackSizeValue);
            }
        }

    }

    /// <summary>
    /// Base for block transforms. It copies the key, keeps a one-block work buffer and a two-block
    /// carry buffer, and checks buffer bounds. It then trims input to whole blocks where the mode
    /// needs it and dispatches by cipher mode to abstract per-mode methods.
    /// </summary>
    abstract class vGS : System.Security.Cryptography.ICryptoTransform
    {

        /// <summary>
        /// Reported as CanReuseTransform and CanTransformMultipleBlocks through p and Q; both stay
        /// false here.
        /// </summary>
        protected bool dpa = false;
        protected bool dpb = false;

        /// <summary>
        /// Input block size in bytes; it is also the unit that input is trimmed to and the length
        /// of dpe.
        /// </summary>
        protected int dpc = 0;
        protected int l = 0;
        protected int dpd = 0;

        protected byte[] dpe = null;
        protected byte[] I = null;
        protected System.Security.Cryptography.CipherMode dpf = System.Security.Cryptography.CipherMode.ECB;
        protected System.Security.Cryptography.PaddingMode dpg = System.Security.Cryptography.PaddingMode.None;
        /// <summary>
        /// When true, TransformBlock hands the whole input to ce, with no trimming or mode
        /// dispatch.
        /// </summary>
        protected bool dph = false;
        /// <summary>
        /// Carry buffer for CTS, two blocks long, with dpj bytes in use.
        /// </summary>
        protected byte[] dpi = null;
        protected int dpj = 0;
        protected int a = 0;

        /// <summary>
        /// Set on the first M call so that later calls return at once.
        /// </summary>
        private bool dpk = false;

        protected vGS(byte[] key, int blockSize,
                      int outputBlockSize,
                      System.Security.Cryptography.CipherMode cipherMode,
                      System.Security.Cryptography.PaddingMode paddingMode,
                      int feedbackSize)
        {

            dpc = blockSize;
            l = outputBlockSize;
            dpd = feedbackSize;
            dpf = cipherMode;
            dpg = paddingMode;
            // The key is cloned so the caller's array can change without affecting this transform;
            // a null key stays null.
            I = key != null ? (byte[])key.Clone() : null;
            dpe = new byte[dpc];
            dpi = new byte[dpc * 2];
            dpj = 0;
            a = 0;

        }

        public virtual bool p()
        {
            return dpa;
        }

        public virtual bool Q()
        {
            return dpb;
        }

        public virtual int o()
        {
            return dpc;
        }

        public virtual int M()
        {
            return l;
        }

        public virtual bool CanReuseTransform
        {
            get
            {
                return p();
            }
        }

        public virtual bool CanTransformMultipleBlocks
        {
            get
            {
                return Q();
            }
        }

        public virtual int InputBlockSize
        {
            get
            {
                return o();
            }
        }

        public virtual int OutputBlockSize
        {
            get
            {
                return M();
            }
        }

        protected virtual void M(bool b)
        {

            if (dpk)
            {
                return;
            }


            dpk = true;
        }

        /// <summary>
        /// The finalizer and Dispose both go through M, passing false and true, and dpk stops any
        /// second call.
        /// </summary>
        ~vGS()
        {
            M(false);
        }

        public void Dispose()
        {
            M(true);
        }

        /// <summary>
        /// Checks that the input and output ranges fit, using inputCount for the output as well,
        /// and throws System.Exception otherwise. For example, offset 10 with count 8 on a 16-byte
        /// array fails.
        /// </summary>
        public int TransformBlock(byte[] inputBuffer, int inputOffset,
                int inputCount, byte[] outputBuffer,
                int outputOffset)
        {

            if (inputOffset + inputCount > inputBuffer.Length)
            {
                throw new System.Exception(
                        "Input offset and length combination goes " +
                        "beyond bounds of array.");
            }

            if (outputOffset + inputCount > outputBuffer.Length)
            {
                throw new System.Exception(
                        "Output offset and length combination goes " +
                        "beyond bounds of array.");
            }

            if (dph)
            {
                ce(inputBuffer, inputOffset, inputCount,
                               outputBuffer, outputOffset);

                return inputCount;
            }

            // Modes other than CFB, OFB and value 6 without padding are cut to whole blocks. With
            // 16-byte blocks, 40 bytes become 32, and the 8 left over are neither processed nor
            // counted in the return.
            if ((dpf != System.Security.Cryptography.CipherMode.CFB) &&
                (dpf != System.Security.Cryptography.CipherMode.OFB) &&
                !(dpf == (System.Security.Cryptography.CipherMode)6 &&
                  dpg == System.Security.Cryptography.PaddingMode.None))
            {
                inputCount = inputCount / dpc * dpc;
            }

            return X(inputBuffer, inputOffset, inputCount,
                                 outputBuffer, outputOffset);
        }

        /// <summary>
        /// Dispatches by mode. OFB and CFB use y or Z when dpd is 8, and i or u otherwise. Every
        /// branch except CTS reports inputCount as processed, and a mode matching no branch also
        /// returns inputCount without writing anything.
        /// </summary>
        public int X(byte[] inputBuffer, int inputOffset,
                int inputCount, byte[] outputBuffer,
                int outputOffset)
        {

            if (dpf == System.Security.Cryptography.CipherMode.ECB)
            {
                j(inputBuffer, inputOffset, inputCount,
                               outputBuffer, outputOffset);
            }
            else if (dpf == System.Security.Cryptography.CipherMode.CBC)
            {
                v(inputBuffer, inputOffset, inputCount,
                               outputBuffer, outputOffset);
            }
            else if (dpf == System.Security.Cryptography.CipherMode.OFB)
            {
                if (dpd == 8)
                {
                    y(inputBuffer, inputOffset, inputCount,
                                    outputBuffer, outputOffset);
                }
                else
                {
                    i(inputBuffer, inputOffset, inputCount,
                                   outputBuffer, outputOffset);
                }
            }
            else if (dpf == System.Security.Cryptography.CipherMode.CFB)
            {
                if (dpd == 8)
                {
                    Z(inputBuffer, inputOffset, inputCount,
                                    outputBuffer, outputOffset);
                }
                else
                {
                    u(inputBuffer, inputOffset, inputCount,
                                   outputBuffer, outputOffset);
                }
            }
            else if (dpf == System.Security.Cryptography.CipherMode.CTS)
            {
                return E(inputBuffer, inputOffset,
                                      inputCount, outputBuffer,
                                      outputOffset);
            }
            else if (dpf == (System.Security.Cryptography.CipherMode)6)
            {
                cc(inputBuffer, inputOffset, inputCount,
                                 outputBuffer, outputOffset);
            }

            return inputCount;
        }

        /// <summary>
        /// CTS input is buffered so that, once anything is processed, more than one block and at
        /// most two blocks stay held in dpi. With dpc 16, an empty carry and 48 input bytes, 16
        /// bytes go through v into the output, 32 are held, and 16 is returned. When carry plus
        /// input fit in two blocks, everything is appended to dpi and 0 is returned, so dpj never
        /// exceeds the 2 * dpc length of dpi.
        /// </summary>
        protected int E(byte[] i, int iO,
                                     int iC, byte[] b,
                                     int bO)
        {

            int processed = 0;

            while (this.dpj + iC - processed > 2 * this.dpc)
            {

                processed += this.dpc;
            }

            if (processed > 0)
            {
                byte[] buffer = new byte[this.dpj + iC];
                Array.Copy(this.dpi, 0, buffer, 0, this.dpj);
                Array.Copy(i, iO, buffer, this.dpj, iC);
                this.v(buffer, 0, processed, b, bO);
                this.dpj = buffer.Length - processed;
                Array.Copy(buffer, processed, this.dpi, 0, this.dpj);
            }
            else
            {
                Array.Copy(i, iO, this.dpi, this.dpj, iC);
                this.dpj += iC;
            }
            return processed;

        }

        /// <summary>
        /// Adds one to the array read as a big-endian number, carrying leftward while a byte wraps
        /// to 0. So 00 FF becomes 01 00, and all FF bytes wrap to all zeros.
        /// </summary>
        protected void L(byte[] b)
        {

            for (int t = (b.Length - 1); t >= 0; t--)
            {

                b[t] = (byte)(b[t] + 1 & 255);
                if (b[t] != 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Receives whole ranges unchanged in size when dph is true.
        /// </summary>
        protected abstract void ce(byte[] i,
                                               int iO,
                                               int iC,
                                               byte[] b,
                                               int bO);

        public abstract byte[] TransformFinalBlock(byte[] i,
                                                   int iO,
                                                   int iC);

        protected abstract void j(byte[] i,
                                               int iO,
                                               int iC,
                                               byte[] b,
                                               int bO);

        protected abstract void v(byte[] i,
                                               int iO,
                                               int iC,
                                               byte[] b,
                                               int bO);

        protected abstract void i(byte[] i,
                                               int iO,
                                               int iC,
                                               byte[] b,
                                               int bO);

        protected abstract void y(byte[] i,
                                                int iO,
                                                int iC,
                                                byte[] b,
                                                int bO);

        protected abstract void Z(byte[] i,
                                                int iO,
                                                int iC,
                                                byte[] b,
                                                int bO);


        protected abstract void u(byte[] i,
                                               int iO,
                                               int iC,
                                               byte[] b,
                                               int bO);

        protected abstract byte[] Wf(byte[] i,
                                                 int iO,
                                                 int iC);

        protected abstract void cc(byte[] i,
                                                 int iO,
                                                 int iC,
                                                 byte[] b,
                                                 int bO);

    }
}
