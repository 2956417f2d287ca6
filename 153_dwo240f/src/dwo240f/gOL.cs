/*
 * Turns pages of RSBItem results, which subclasses fetch through LJ() while ED() reports more,
 * into the content that EV() returns. It also produces any leading schema items (V) and a column
 * table (Y). The constructor registers the instance in the context as "pageprovider" and takes
 * paging state from the connection. EV() caches its answer in d until Eg() clears it. The first
 * call runs the full loop that shapes content by mode u and builds columns through CreateTable;
 * later calls after Eg() only skip ahead to the next non-empty page. Static helpers run request
 * runners, throwing the first reported error, and copy JAC maps.
 */
namespace dwo240f
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// <para>Provides shared members for the derived classes.</para>
    /// </summary>
    internal abstract class gOL : gDf, gDZ, qM
    {
        protected internal hf y;

        protected internal fk s;

        protected internal JAC bpq;

        protected internal MelmeTro.RSBContext D;

        protected internal object bpr;

        protected internal kY bps;

        protected internal DJC M;

        /// <summary>
        /// Mode flags tested by Yq.e and Yq.o in EV(); when neither matches, the whole page becomes
        /// the content.
        /// </summary>
        protected internal int u;

        protected internal int bpt;

        protected internal long bpu;

        /// <summary>
        /// Timestamp from JAA.t(), taken when the provider is constructed.
        /// </summary>
        protected internal long bpv;

        /// <summary>
        /// Exception that EV() swallowed when it turned a matching not-found error into an empty
        /// page; EA() returns it.
        /// </summary>
        protected internal Exception bpw;

        /// <summary>
        /// Set once the first EV() pass has produced a non-empty page or run out of pages; after
        /// that, EV() takes the shorter branch that only skips empty pages.
        /// </summary>
        protected internal bool O = false;

        /// <summary>
        /// Content cached by EV(); null means the next EV() call fetches again, which is what Eg()
        /// arranges.
        /// </summary>
        protected internal gEA<MelmeTro.RSBItem> d = null;

        protected internal gEA<MelmeTro.RSBItem> V = null;

        /// <summary>
        /// Column table from CreateTable on the table path, set to null there when the page carried
        /// schema items; EO() returns it.
        /// </summary>
        protected internal XM Y = null;

        protected internal Queue<String> K;

        /// <summary>
        /// Paging object from the connection; it stays null when the connection has no gOI for
        /// DDN.bBf.
        /// </summary>
        protected internal gOT bpx;

        /// <summary>
        /// Reports whether another page can be fetched; EV() only calls LJ() again while this is
        /// true.
        /// </summary>
        public abstract bool ED();

        public abstract string EJ();

        /// <summary>
        /// Fetches the next page; EV() calls it once up front and again for each further page it
        /// needs.
        /// </summary>
        protected internal abstract gEA<MelmeTro.RSBItem> LJ();

        public abstract void DX(string value);

        /// <summary>
        /// Starts true; Q() clears it.
        /// </summary>
        protected internal bool c = true;

        /// <summary>
        /// Stores the collaborators as given. The context must not be null, because the instance
        /// registers itself there before it returns.
        /// </summary>
        protected internal gOL(hf host, fk connection, MelmeTro.RSBContext context, JAC parameters, kY planner, DJC statement, object state, int mode)
        {
            y = host;
            s = connection;
            bpq = parameters;
            bps = planner;
            M = statement;
            u = mode;
            D = context;
            bpr = state;

            // check time
            bpv = JAA.t();

            K = new Queue<String>();

            // let any other thread find me
            D.SetObject("pageprovider", this);

            // The cast expects WN to return a gOI or null for this key; bpx stays null when there
            // is none.
            gOI paging = (gOI)s.WN((DDP)DDN.bBf);
            if (paging != null)
            {
                bpx = paging.y();
            }
        }

        /// <summary>
        /// <para>Get schema from the last statement</para>
        /// </summary>
        public gEA<MelmeTro.RSBItem> EW()
        {
            // V as last set by EV(); null until a non-table page with schema items has been
            // processed.
            gEA<MelmeTro.RSBItem> schema = V;
            return schema;
        }

        /// <summary>
        /// <para>Create a table if the result is all schema definition</para>
        /// </summary>
        public XM EO()
        {
            // Only the table path of EV() assigns Y.
            XM table = Y;
            return table;
        }

        /// <summary>
        /// <para>Creates content</para>
        /// </summary>
        public gEA<MelmeTro.RSBItem> EV()
        {
            gEA<MelmeTro.RSBItem> page;

            // already has content
            bool t = d != null;
            // A cached result is returned as is, so repeated calls fetch nothing new until Eg()
            // clears d.
            if (t)
            {
                return d;
            }

            page = null;
            try
            {
                // The first page always comes from LJ(), even on the later skip-empty-pages
                // branch.
                page = LJ();
            }
            catch (MelmeTro.RSBException ex)
            {
                // an empty result unless configured to throw
                var missing = LA.TM(ex, typeof(gJT)); 
                // Only an RSBException that LA.TM matches to gJT is softened, and only while the
                // ThrowsKeyNotFound setting (read with false as the default) is false. The page
                // then starts empty and the exception is kept for EA(); any other RSBException
                // propagates unchanged.
                if (missing && !s.Jg("ThrowsKeyNotFound", false))
                {
                    page = new gEA<MelmeTro.RSBItem>();
                    bpw = ex;
                }
                else
                {
                    throw;
                }
            }

            // The first pass after construction shapes content and columns; once O is set, later
            // passes only look for the next non-empty page.
            if (!O)
            {
                // one page at a time
                while (!O)
                {
                    // IO.aL chooses between the table path, which also builds a column table, and
                    // the plain path, which splits leading schema items from data.
                    bool isTable = IO.aL(M, s);
                    if (isTable)
                    {
                        DsJ target = null;
                        // The target comes from the statement body's uM() when a body exists,
                        // otherwise from the SpName entry of M.BB(); the cast expects a DsJ there.
                        t = M.BM().b() == null;
                        if (t)
                        {
                            target = (DsJ)M.BB().S("SpName");
                        }
                        else
                        {
                            target = M.BM().b().uM();
                        }

                        t = target == null;
                        if (t)
                        {
                            // A DUMMY target still gives CreateTable catalog, schema and table
                            // values when neither source supplies one.
                            target = DsJ.i("DUMMY").v();
                        }

                        // header
                        t = b(page);
                        // A page with any @isschema item gets no column table. Otherwise
                        // CreateTable derives columns from metadata and, when allowed, from the
                        // rows' own attributes.
                        if (t)
                        {
                            // schema only when parsing the header
                            Y = null;
                        }
                        else
                        {
                            // rows
                            Y = CreateTable(target.S(), target.l(), target.e(), page);
                        }

                        // schema only
                        t = Yq.e(u);
                        // Yq.e(u) gives empty content, Yq.o(u) keeps only the first row, and any
                        // other mode keeps the whole page. In the first-row case a null or empty
                        // page leaves d unchanged.
                        if (t)
                        {
                            d = new gEA<MelmeTro.RSBItem>();
                        }
                        else
                        {
                            t = Yq.o(u);
                            if (t)
                            {
                                t = page != null && page.Lq() > 0;
                                if (t)
                                {
                                    gEA<MelmeTro.RSBItem> first = new gEA<MelmeTro.RSBItem>();
                                    first.Add(page.EN(0));
                                    d = first;
                                }
                            }
                            else
                            {
                                d = page;
                            }
                        }
                    }
                    else
                    {
                        // not a table
                        t = b(page);
                        if (t)
                        {
                            bool leading = true;
                            V = new gEA<MelmeTro.RSBItem>();
                            gEA<MelmeTro.RSBItem> dataRows = new gEA<MelmeTro.RSBItem>();
                            int index = 0;
                            // Schema items that come before the first data row following a schema
                            // item go to V; everything else goes to dataRows. For example, [S1,
                            // S2, R1, S3] gives V=[S1,S2] and rows [R1,S3]. [R1, S1, R2] gives
                            // V=[S1] and rows [R1,R2], because a data row seen while V is still
                            // empty does not end the leading run.
                            while (index < page.Lq())
                            {
                                MelmeTro.RSBItem item = page.EN(index);
                                t = leading && item.GetAttr("@isschema") != null;
                                if (t)
                                {
                                    V.Add(item);
                                }
                                else
                                {
                                    t = V.Lq() > 0;
                                    if (t)
                                    {
                                        leading = false;
                                    }

                                    dataRows.Add(item);
                                }

                                index++;
                            }

                            // Same mode rules as the table path, applied to the data rows instead
                            // of the whole page.
                            t = Yq.e(u);
                            if (t)
                            {
                                // schema only
                                d = new gEA<MelmeTro.RSBItem>();
                            }
                            else
                            {
                                t = Yq.o(u);
                                if (t)
                                {
                                    // header only
                                    t = dataRows != null && dataRows.Lq() > 0;
                                    if (t)
                                    {
                                        // one row only
                                        gEA<MelmeTro.RSBItem> firstRow = new gEA<MelmeTro.RSBItem>();
                                        firstRow.Add(dataRows.EN(0));
                                        d = firstRow;
                                    }
                                }
                                else
                                {
                                    d = dataRows;
                                }
                            }
                        }
                        else
                        {
                            // all rows
                            t = Yq.e(u);
                            if (t)
                            {
                                // schema only
                                d = new gEA<MelmeTro.RSBItem>();
                            }
                            else
                            {
                                t = Yq.o(u);
                                if (t)
                                {
                                    // header only
                                    t = page != null && page.Lq() > 0;
                                    if (t)
                                    {
                                        //one row only
                                        gEA<MelmeTro.RSBItem> single = new gEA<MelmeTro.RSBItem>();
                                        single.Add(page.EN(0));
                                        d = single;
                                    }
                                }
                                else
                                {
                                    d = page;
                                }
                            }
                        }
                    }

                    // A non-empty page ends the loop even if the mode left d empty; continue
                    // re-tests the loop condition, which is now false.
                    t = page != null && page.Lq() > 0;
                    if (t)
                    {
                        O = true;
                        continue;
                    }

                    // paging?
                    t = this.ED();
                    // A null or empty page is replaced by the next one while ED() allows, so empty
                    // pages are skipped and the d they produced is overwritten on the next pass.
                    if (t)
                    {
                        page = this.LJ();
                    }
                    else
                    {
                        O = true;
                    }
                }
            }
            else
            {
                // skip empty pages
                while (page == null || page.Lq() == 0)
                {
                    // Calls reach this branch only after Eg() has cleared d. They keep fetching
                    // until a page is non-empty or ED() is false, so d can end up null or empty
                    // once the source is exhausted.
                    t = this.ED();
                    if (t)
                    {
                        page = this.LJ();
                    }
                    else
                    {
                        break;
                    }
                }

                // remember
                d = page;
            }

            // Null is possible when the first-row mode met an empty page, or when the source ran
            // dry on the skip branch.
            return d;
        }

        /// <summary>
        /// <para>Runs a request and throws its first error, if any</para>
        /// </summary>
        protected internal static void U(fk connection, gDu request)
        {
            // The connection is cast to kE for the runner, and qZ() runs before errors are read
            // from a(). Only the first error is thrown, so Er must be an exception type.
            gqW runner = new gqW((kE)connection, request);
            runner.qZ();
            gEA<Er> errors = runner.a();
            bool failed = errors.Lq() > 0;
            if (failed)
            {
                throw errors.EN(0);
            }
        }

        protected internal gEA<MelmeTro.RSBItem> w(gqW runner)
        {
            // Items are read before errors are checked, but they are returned only when the error
            // list is empty.
            gEA<MelmeTro.RSBItem> items = runner.Es();
            gEA<Er> errors = runner.a();
            gEA<MelmeTro.RSBItem> result;

            // we have an problem, report it
            bool failed = errors.Lq() > 0;
            if (failed)
            {
                throw errors.EN(0);
            }

            result = items;
            return result;
        }

        protected internal static JAC a(JAC source)
        {
            JAC copy;
            JAN keys;
            object key;

            // bypass
            bool empty = source == null;
            // A null source yields a new empty JAC rather than null.
            if (empty)
            {
                JAC fresh = new JAC();
                return fresh;
            }

            // clone
            copy = new JAC();
            keys = source.H();
            // Copies each key from source.H() into the new map, together with the value
            // source.S(key) returns for it.
            while (keys.Tq())
            {
                key = keys.TA();
                copy.j(key, source.S(key));
            }

            return copy;
        }

        /// <summary>
        /// <para>Refreshes the current content</para>
        /// </summary>
        public virtual void Eg()
        {
            // reset results so we could re-output
            bool has = d != null;
            // Clearing d makes the next EV() fetch again; because O stays set, that call takes the
            // skip-empty-pages branch.
            if (has)
            {
                d = null;
            }

            // refresh handle if we have one 
            gJE store = (gJE)D.GetObject("statestore");
            // If the context holds an object under statestore, EY() is called on it; the cast
            // expects a gJE.
            has = store != null;
            if (has)
            {
                store.EY();
            }
        }

        /// <summary>
        /// <para>Called by outside interruption</para>
        /// </summary>
        public virtual void Q()
        {
            // Only clears the flag; the cached content and pages stay as they are.
            c = false;
        }

        /// <summary>
        /// <para>Reports exception for scan failure</para>
        /// </summary>
        public Exception EA()
        {
            // Non-null only after EV() has turned a matching not-found error into an empty page.
            Exception error = bpw;
            return error;
        }

        protected internal bool b(gEA<MelmeTro.RSBItem> items)
        {
            // header detect
            bool any = items != null;
            // Null or empty lists never count as headers.
            if (any)
            {
                any = items.Lq() > 0;
                if (any)
                {
                    for (int index = 0; index < items.Lq(); index++)
                    {
                        MelmeTro.RSBItem item = items.EN(index);
                        try
                        {
                            // An RSBException from GetAttr counts as no schema attribute for that
                            // item, and the scan moves on to the next item.
                            if (item.GetAttr("@isschema") != null)
                            {
                                return true;
                            }
                        }
                        catch (MelmeTro.RSBException)
                        {
                        }
                    }
                }
            }

            return false;
        }

        private XM CreateTable(string catalog, string schema, string table, gEA<MelmeTro.RSBItem> rows)
        {
            // Starts from the connection's column metadata for the table and keeps only rows whose
            // b(r) equals 6. Each kept row becomes a DDW with its declared type, size and ordinal,
            // and its name is recorded for later duplicate checks.
            gEg columns = s.t(catalog, schema, table);
            gEA<DDW> columnList = new gEA<DDW>();
            string catalogName;
            string schemaName;
            int ordinal;
            gEA<string> names = new gEA<string>();
            for (int r = 0; r < columns.c(); r++)
            {
                if (columns.b(r) == 6)
                {
                    // column
                    catalogName = columns.x(r);
                    schemaName = columns.d(r);
                    string tableName = columns.e(r);
                    string columnName = columns.w(r);
                    int dataType = columns.l(r);
                    int size = columns.K(r);
                    ordinal = columns.F(r);
                    string typeName = gWf.EM(columns.v(r));
                    columnList.Add(gWf.s(catalogName, schemaName, tableName, columnName, dataType + "", ordinal, typeName, false, true, null, "", "", size + "", false, null, false));
                    names.Add(columnName);
                }
            }

            // Columns are taken from the rows only when fixed columns are off. With them on, a
            // table for which gWf.EC is false and s.DB returns definitions turns discovery back on
            // when the first definition's WildcardOutput value is true.
            bool fixedColumns = s.JW(DDP.bBM, false);
            bool skip = !fixedColumns || gWf.EC(table);
            if (!skip)
            {
                DJk[] definitions = s.DB(catalog, schema, table);
                skip = definitions.Length > 0;
                if (skip)
                {
                    fixedColumns = !LA.LS(definitions[0].ML("WildcardOutput"), false);
                }
            }

            // A null catalog or schema falls back to the connection's WD() or WJ() value; these
            // are used only for the columns added below.
            catalogName = catalog;
            skip = catalogName == null;
            if (skip)
            {
                catalogName = s.WD();
            }

            schemaName = schema;
            skip = schemaName == null;
            if (skip)
            {
                schemaName = s.WJ();
            }

            ordinal = 0;
            Hashtable keyIndex = null;

            // use keyindex to gather key columns
            if (!fixedColumns)
            {
                // The first row decides the route. If it is a JWL vector item with a key index,
                // the key names become the extra columns; otherwise every attribute of every row
                // is scanned.
                skip = rows != null && rows.Lq() > 0 && ((JWL)rows.EN(0)).IsVectorItem();
                if (skip)
                {
                    keyIndex = ((JWL)rows.EN(0)).GetKeyIndex();
                }

                skip = keyIndex != null;
                if (skip)
                {
                    // Keys are read through gqN after H() is called, and each name not yet present
                    // becomes a string column.
                    gqN keys = new gqN(keyIndex);
                    keys.H();
                    for (int r = 0; r < keys.c(); r++)
                    {
                        string keyName = keys.v(r);
                        skip = !Contains(names, keyName);
                        if (skip)
                        {
                            // Added columns are numbered from 0 in the order first met, separately
                            // from the metadata ordinals.
                            columnList.Add(gWf.s(catalogName, schemaName, table, keys.v(r), "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                            names.Add(keyName);
                        }
                    }
                }
                else if (rows != null)
                {
                    JAf<MelmeTro.RSBItem> items = rows.H();
                    try
                    {
                        while (items.MoveNext())
                        {
                            MelmeTro.RSBItem item = items.Current;
                            string[] attrs = item.ListAttrs();
                            for (int ak = 0; ak < attrs.Length; ak++)
                            {
                                string attr = attrs[ak];
                                // keyIndex is always null in this branch, so count comes from
                                // GetAttrCount; when s.t() is true, the count is reduced to 0 or
                                // 1.
                                int count = keyIndex == null ? item.GetAttrCount(attr) : 1;

                                // Look at the type ordinal to enable indexing on documents
                                skip = s.t();
                                if (skip)
                                {
                                    count = count > 0 ? 1 : 0;
                                }

                                skip = count > 1;
                                // A repeated attribute gets a plain attr# column plus one column
                                // per occurrence. For example, tag with count 3 adds tag#, then
                                // tag# followed by LA.Gj(1), LA.Gj(2) and LA.Gj(3). A count of 0
                                // adds nothing for that attribute.
                                if (skip)
                                {
                                    string countColumn = attr + "#";
                                    skip = !Contains(names, countColumn);
                                    if (skip)
                                    {
                                        columnList.Add(gWf.s(catalogName, schemaName, table, countColumn, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                        names.Add(countColumn);
                                    }
                                }

                                for (int ap = 0; ap < count; ap++)
                                {
                                    string columnName;
                                    skip = count > 1;
                                    if (skip)
                                    {
                                        columnName = attr + "#" + LA.Gj(ap + 1);
                                    }
                                    else
                                    {
                                        columnName = attr;
                                    }

                                    // Names that match rows@next under LA.NL never become columns.
                                    skip = LA.NL(columnName, "rows@next");
                                    if (skip)
                                    {
                                        continue;
                                    }

                                    skip = !Contains(names, columnName);
                                    if (skip)
                                    {
                                        columnList.Add(gWf.s(catalogName, schemaName, table, columnName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                        names.Add(columnName);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator from H() is disposed even when reading a row throws.
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }
                }
            }

            // The collected columns, metadata columns first, become the XM table.
            XM @as = new XM(columnList.t(typeof(DDW)));
            return @as;
        }

        /// <summary>
        /// Linear scan comparing names with LA.NL; every duplicate check in CreateTable goes
        /// through it.
        /// </summary>
        private bool Contains(gEA<string> names, string name)
        {
            JAf<string> items = names.H();
            try
            {
                while (items.MoveNext())
                {
                    bool match = LA.NL(items.Current, name);
                    if (match)
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            return false;
        }
    }
}
