/*
 * Reads and writes worksheet cells through a sheet provider (Skd) and reports results as output
 * rows on a cef context. Each command gets a workbook session (SZh) from the static cache in SZn
 * and opens it. It then gets a per-sheet SZX and that sheet's cursor, writes or lists data, and
 * may recalculate and save. In a finally block it closes the session unless the session is
 * registered under a handle. SZX lazily builds an SZc or SZt cursor, the second with the two axes
 * exchanged, and reads field metadata through a header cursor. SZe and SZR form an
 * element-callback parser over the workbook part that collects sheets, defined names and the
 * date1904 flag.
 */
using System;
using System.Collections.Generic;

namespace rxo220u
{
    /// <summary>
    /// Cursor that mirrors each Bc, BB and to() position into the provider: the Bc coordinate goes
    /// to provider.Bv and the BB coordinate to provider.Br. SZt swaps both of these targets and the
    /// range axes. SZX uses this class when the sheet layout is "vertical".
    /// </summary>
    class SZc : Skk
    {

        /// <summary>
        /// Provider that receives the mirrored coordinates and answers the value and type queries;
        /// it is the same provider the SZX that built this cursor holds.
        /// </summary>
        private Skd provider;

            public SZc(Skd sheetProvider, Skc range) : base()
            {

                provider = sheetProvider;

                // y is set to the range, then the cursor is moved to its start (y.s, y.k); Bc and
                // BB are the overrides below, so the provider is positioned as soon as
                // construction ends.
                y = range;


                this.Bc(y.s);

                this.BB(y.k);

            }

            /// <summary>
            /// Advances through the base cursor, then pushes the new tr()/tv() pair to the provider
            /// so the following BF, tk and tu calls read the new cell; the provider is updated even
            /// when the base returns false.
            /// </summary>
            public override bool to()
            {

                bool R = base.to();


                provider.Bv(tr());

                provider.Br(tv());


                return R;

            }

            /// <summary>
            /// The value query is answered by the provider at its current position; the type string
            /// is passed through unchanged.
            /// </summary>
            public override string BF(string type)
            {

                string z;

                z = provider.Bo(type);


                return z;

            }

            public override string tu()
            {

                string z;

                z = provider.ta();


                return z;

            }

            /// <summary>
            /// The tk() result is what SZX.ReadField stores as a field type and what
            /// InferFieldTypes merges per field.
            /// </summary>
            public override string tk()
            {

                string z;

                z = provider.tN();


                return z;

            }

            /// <summary>
            /// The base is updated first, then the same coordinate goes to provider.Bv, so base and
            /// provider agree; SZt sends this value to Br instead.
            /// </summary>
            public override void Bc(int rowToken)
            {

                base.Bc(rowToken);

                provider.Bv(rowToken);

            }

            public override void BB(int columnToken)
            {

                base.BB(columnToken);

                provider.Br(columnToken);

            }

            /// <summary>
            /// Bt, BP, BQ and Bg follow one pattern: update the base, then forward the string
            /// unchanged to the matching provider method.
            /// </summary>
            public override void Bt(string key)
            {

                base.Bt(key);

                provider.Bu(key);

            }

            public override void BP(string endKey)
            {

                base.BP(endKey);

                provider.Bk(endKey);

            }

            public override void BQ(string len)
            {

                base.BQ(len);

                provider.BM(len);

            }

            public override void Bg(string cache)
            {

                base.Bg(cache);


                provider.BJ(cache);

            }

            /// <summary>
            /// The four e* methods bypass the base and call the provider directly: eQ goes to eJ,
            /// eg to eF, eX to ec and eZ to eB, while SZt exchanges each pair.
            /// </summary>
            public override void eQ(int width, int height)
            {

                provider.eJ(width,height);

            }

            public override void eg(int width, int height)
            {

                provider.eF(width, height);

            }

            public override void eX(int width, int height)
            {

                provider.ec(width, height);

            }

            public override void eZ(int width, int height)
            {

                provider.eB(width, height);

            }

            /// <summary>
            /// Returns false; when SZW appends without a rowid and its cursor answers with this
            /// method, writing starts at y.q + 1.
            /// </summary>
            public override bool tM()
            {

                bool z = false;


                return z;

            }
    }

    /// <summary>
    /// Holds no state, and its constructor does nothing.
    /// </summary>
    class SZS {

        public SZS()
        {
        }

    }

    /// <summary>
    /// Append command: writes one or more rows of values into named cells of a sheet, either after
    /// the range end or from a given rowid, then recalculates and saves or leaves the save to
    /// session close.
    /// </summary>
    class SZW : SkS, fV
    {
        /// <summary>
        /// Returns an empty string; each command class here has the same body.
        /// </summary>
        public string yg()
        {
            string z = "";

            return z;
        }

        public void HQ(cef ec)
        {



            // Validations
            if (!SkS.m(ec))
            {
                // Raised before any session exists, so the finally block below has nothing to
                // close on this path.
                throw Skh.Y("AppendException", "This Excel file version is not supported.");
            }

            string sheet = ec.kc("sheet");

            // Unlike SZM, which checks through SkM.b, this check is done inline with pO.YF and
            // raises an AppendException.
            if (pO.YF(sheet))
            {
                throw Skh.Y("AppendException", "You must specify a sheet");
            }


            // get options

            bool allowFormula = pO.QH(ec.kc("allowformula"), true);




            // Set up

            Skn options = SkS.b(ec);

            // Declared outside the try so the finally block can reach it; if SZn.G throws it stays
            // null and nothing is closed.
            SZh customizer = null;

            try
            {

                // Returns the cached session when options.F names a registered handle, otherwise a
                // fresh one; m() then opens the provider only on its first call while the session
                // is closed.
                customizer = SZn.G(options, false);


                customizer.m();


                SZX sheetCustomizer = SkS.S(customizer, sheet);

                // j() builds the sheet's cursors on first use, so the cursor starts at the sheet's
                // range start.
                Skk cursor = sheetCustomizer.j();


                // Parse the specified cell names

                SkM.C("cell", ec.JQ());

                int[] cellCols = SkS.p(sheetCustomizer, SkS.E(ec, "cell"));


                // parse the datatypes for the cells
                string[] dataTypes = SkS.E(ec, "dataType");

                // Checked after both parses, so an empty cell list fails here, before any value is
                // written.
                if (cellCols.Length == 0)
                {
                    throw Skh.Y("AppendException", "No cells specified");
                }

                // parse the row id
                int rowToken;

                // -1 is the default for a missing rowid; in that case the target row follows the
                // current range end.
                int rowId = pO.Qw(ec.kc("rowid"), -1);

                if (rowId == -1)
                {

                    // When tM() is false the first row gets token y.q + 1; e.g. y.q = 10 writes
                    // the first value attribute at 11 and a second one at 12.
                    if (cursor.tM())
                    {
                        rowToken = cursor.y.q;
                    }
                    else
                    {
                        rowToken = cursor.y.q + 1;
                    }
                }
                else
                {
                    // An explicit rowid is turned into a cursor token by SkS.S.
                    rowToken = SkS.S(rowId);

                    // eQ(token, 1) goes straight to the provider, through the SZc or SZt mapping,
                    // before any value is written.
                    cursor.eQ(rowToken, 1);
                }




                // Try to get value attrs from detail cursor

                string[] rowValues = SkS.E(ec, "RowValueAttr");

                // Without RowValueAttr a single row is read from the "value" attribute.
                if (rowValues.Length == 0)
                {
                    rowValues = new string[] { "value" };

                    SkM.C("value", ec.JQ());
                }

                // Each value attribute becomes one row at consecutive tokens starting from
                // rowToken, and each row adds a RowId# output converted back from its token by
                // SkS.V.
                for (int i = 0; i < rowValues.Length; i++)
                {

                    string[] objValue = SkS.E(ec, rowValues[i]);

                    // A mismatch on any row throws before the save steps below run; for a session
                    // without a handle, the finally block then closes it without the saveOnClose
                    // set here.
                    if (cellCols.Length != objValue.Length)
                    {
                        throw Skh.Y("AppendException", "The cells and values must match.");
                    }

                    this.n(cursor, rowToken, cellCols, objValue, dataTypes, allowFormula);

                    ec.aa("RowId#", "" + SkS.V(rowToken));

                    rowToken++;

                }

                // Saving Workbook
                bool recalculate = pO.QH(ec.kc("recalculate"), true);

                // Recalculation defaults to on and runs before the save choice.
                if (recalculate)
                {
                    customizer.R();
                }

                bool closeFile = pO.QH(ec.kc("CloseFile"), false);

                // CloseFile true saves at once through Y(true). Otherwise saveOnClose is set, so
                // SZh.n() saves when the session closes, which the finally block does right away
                // unless the session is held under a handle.
                if (closeFile)
                {
                    customizer.Y(true);
                }
                else
                {
                    customizer.f(true);
                }



                ec.aa("file", options.x);

                ec.aa("sheet", sheetCustomizer.f());

                ec.aa("range", sheetCustomizer.S());

                //And message:
                ec.aN("Updated workbook: " + options.x, "Cell updated in " + sheetCustomizer.f());

            }
            finally
            {
                // A session registered under a handle, such as one SZl creates, stays open for
                // later commands; only sessions without a cached handle are closed here.
                if (customizer != null && !SZn.U(options.F))
                {
                    customizer.n();
                }
            }



        }

    }

    /// <summary>
    /// Listing command: emits one output row per sheet and, on request, one per defined name, each
    /// marked TableType TABLE.
    /// </summary>
    class SZA : SkS, fV
    {
        public string yg()
        {
            string z = "";

            return z;
        }

        public void HQ(cef ec)
        {
            if (!SkS.m(ec))
            {
                throw Skh.Y("ListSheetsException", "This Excel file version is not supported.");
            }


            // Defined names are left out unless requested.
            bool includeCustomNames = pO.QH(ec.kc("includecustomnames"), false);

            Skn options = SkS.b(ec);

            SZh customizer = null;

            try
            {


                customizer = SZn.G(options, false);

                customizer.m();

                // The sheet list comes from the provider through SZh.i(); FL() after each group of
                // aa calls ends one output row.
                SZQ[] sheets = customizer.i();

                for (int i = 0; i < sheets.Length; i++)
                {
                    ec.aa("sheet", sheets[i].X);
                    ec.aa("ishidden", "" + sheets[i].e);
                    ec.aa("TableType", "TABLE");
                    ec.FL();
                }

                if (includeCustomNames)
                {

                    // The map comes from the provider's tD(); each key is written as a sheet
                    // entry, with its mapped string as value.
                    clp<string, string> tableList = customizer.A();

                    cuV names = tableList.U();

                    while (names.Ft())
                    {
                        string name = (string)names.FB();

                        ec.aa("sheet", name);
                        ec.aa("value", tableList.m(name));
                        ec.aa("TableType", "TABLE");
                        ec.FL();
                    }
                }

            }
            finally
            {
                // Same closing rule as the other commands: a session cached under a handle is left
                // open.
                if (customizer != null && !SZn.U(options.F))
                {
                    customizer.n();
                }
            }


        }
    }

    /// <summary>
    /// Thin dictionary wrapper: f tests for a key, and h inserts or overwrites, so a duplicate key
    /// replaces the earlier value instead of throwing.
    /// </summary>
    class SZB<TKey, TValue>

    {

        System.Collections.Generic.Dictionary<TKey, TValue> items;

        public SZB()
        {
            items = new System.Collections.Generic.Dictionary<TKey, TValue>();
        }

        public bool f(TKey key)
        {

            bool z = items.ContainsKey(key);

            return z;

        }

        public void h(TKey key, TValue value)
        {

            items[key] = value;

        }

    }

    class SZl : SkS, fV
    {
        public string yg()
        {
            string z = "";

            return z;
        }

        /// <summary>
        /// Opens a workbook under a new handle. The generated id is stored in options.F before
        /// SZn.G, which makes SZn cache the session under that id, and a later call with the same
        /// options.F reuses it. The provider itself is opened only when a later m() runs.
        /// </summary>
        public void HQ(cef ec)
        {
            if (SkS.m(ec))
            {

                // Create a unique identifier for this connection
                string id = SkS.b();

                // Load Excel
                Skn options = SkS.b(ec);
                options.F = id;
                // The returned session is not kept here; SZn's static cache holds it.
                SZn.G(options, false);

                // The id is returned to the caller as the handle for later commands.
                ec.aa("handle", id);

                ec.FL();

            }
            else
            {
                throw Skh.Y("OpenException", "This Excel file version is not supported.");
            }
        }
    }

    /// <summary>
    /// Sheet entry returned by the provider: X is the name that SZA outputs and SZh.K compares, and
    /// e is output as ishidden.
    /// </summary>
    class SZQ
    {
        public int Y;
        public string X;
        public bool e;
    }

    class SZV : SkS, fV
    {
        public string yg()
        {
            string z = "";

            return z;
        }

        /// <summary>
        /// Describes a sheet's columns for a query. It opens a cursor through the user connection,
        /// reads column names and metadata, and closes the cursor. It then emits a synthetic RowId
        /// key column followed by one row per remaining column.
        /// </summary>
        public void HQ(cef ec)
        {

            // Parse the Intenal Connection
            Xl conn = (Xl)ec.kX("connection");

            // Retrieve the object instance
            WYM api;

            try
            {
                // Any failure to resolve the connection object is rethrown as Af under
                // FastGetHeader, the same error kind used for cursor failures below.
                api = dou.R(conn.DJ("_userconnection"), ec);
            }
            catch (System.Exception ex)
            {
                throw new Af("FastGetHeader", pO.Fh(ex));
            }


            // Validation
            SkM.b("sheet", ec);

            string sheetname = ec.kc("sheet");

            WYu cursor = null;

            WYO[] columns;
            object[] columnnames;


            // Header defaults to true, so first-row names are used unless the connection turns
            // them off.
            bool hasHeader = pO.QH(conn.DJ("Header"), true);

            string dimension = conn.DJ("Dimension");

            bool ignoreErrors = pO.QH(conn.DJ("ignorecalcerror"), false);

            string queryId = (string)ec.kX("queryid");

            try
            {
                WJJ options = new WJJ();
                options.r = ignoreErrors;
                // options.r carries the ignore-calc-error flag; -1, 0 and the dimension string are
                // passed unchanged to api.w.
                cursor = api.w(queryId, sheetname, -1, 0, dimension, options);


                // tg, tX, tQ and tt are called in this order while the cursor is open; the results
                // are used only after it is closed.
                cursor.tg();

                // add the fields
                cursor.tX();
                columnnames = cursor.tQ();
                columns = cursor.tt();

            }
            catch (System.Exception ex)
            {
                throw new Af("FastGetHeader", pO.Fh(ex));
            }
            finally
            {
                // The cursor is closed on success and on failure; an error from tZ itself is
                // swallowed so it cannot replace the original exception.
                if (cursor != null)
                {
                    try
                    {
                        cursor.tZ();
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
            // The synthetic RowId row is emitted first, marked as key and read-only.
            ec.aa("ColumnName", "RowId");

            ec.aa("InternalColumnName", "RowId");

            ec.aa("DataTypeName", "int");

            ec.aa("IsKey", "true");
            ec.aa("IsReadOnly", "true");

            ec.aa("Description", "The auto generated primary key of the table");

            ec.FL();

            // Starts at 1, so index 0 of columns is not emitted and the RowId row stands first
            // instead; columnnames must have at least as many entries as columns when hasHeader is
            // set.
            for (int i = 1; i < columns.Length; i++)
            {
                WYO col = columns[i];

                if (hasHeader)
                {
                    ec.aa("ColumnName", "" + columnnames[i]);
                }
                else
                {
                    ec.aa("ColumnName", col.dqz);
                }

                ec.aa("InternalColumnName", col.dqz);

                // JWO.d maps the column's Y() value to the type name written out.
                ec.aa("DataTypeName", JWO.d(col.Y()));

                ec.aa("IsKey", "false");
                ec.aa("IsReadOnly", "false");


                ec.aa("Description", "The column is auto generated and mapped to a column in the worksheet");

                ec.FL();
            }

        }
    }

    /// <summary>
    /// Per-sheet state within a session. It resolves the layout, range and header setting for one
    /// sheet, builds the data cursor and a header cursor on first use, and keeps the field list
    /// read from the header.
    /// </summary>
    class SZX
    {

        private Skd provider;
        private Skn options;
        private string sheetName;

        /// <summary>
        /// With a header, cursor is wrapped in SkZ, while headerCursor keeps the unwrapped cursor
        /// it was built on.
        /// </summary>
        private Skk cursor; private SZJ headerCursor;
        /// <summary>
        /// Built by the first p() call and kept afterwards.
        /// </summary>
        private cud<SZY> fields;

        /// <summary>
        /// initialized guards Initialize; created is true for sheets made through SZh.p; tableRange
        /// narrows the range when non-empty.
        /// </summary>
        private bool initialized = false;
        private bool created = false;
        private string tableRange = "";

        public SZX(string sheetName, Skd provider, Skn options, bool create)
        {

            this.provider = provider; this.options = options; this.sheetName = sheetName; created = create;

        }


        public string f()
        {

            string z = sheetName;

            return z;

        }

        /// <summary>
        /// Setting a table range clears initialized, so the next j(), G() or p() rebuilds both
        /// cursors with the new range.
        /// </summary>
        public void p(string tableRange)
        {

            this.tableRange = tableRange;

            this.initialized = false;

        }

        public string S()
        {

            string z = tableRange;

            return z;

        }


        public Skk j()
        {

            this.EnsureInitialized();

            Skk z = cursor;

            return z;

        }

        /// <summary>
        /// Selects this sheet on the provider and moves the cursor back to its range start, BB
        /// before Bc.
        /// </summary>
        public void G()
        {

            this.EnsureInitialized();

            provider.Be(sheetName);

            cursor.BB(cursor.y.k);

            cursor.Bc(cursor.y.s);

        }

        /// <summary>
        /// Reads the header on first call. headerCursor is reset to its start and each step adds
        /// one field; the do-while adds at least one field even when to() is false at once.
        /// </summary>
        public cud<SZY> p()
        {

            this.EnsureInitialized();



            if (fields == null)
            {

                fields = new cud<SZY>();

                // Scanning tokens from the start

                headerCursor.Bc(headerCursor.y.s);

                headerCursor.BB(headerCursor.y.k);


                do
                {

                    // With options.R == 0 each field is typed "string"; otherwise the reader's own
                    // type is used and then refined by sampling below.
                    fields.Add(ReadField(headerCursor, options.R == 0));


                } while (headerCursor.to());



                // Determine datatypes from cells

                if (options.R > 0)
                {
                    // keepFieldTypes is !options.e: without a header the types just read seed the
                    // sampling, and with a header sampling starts empty.
                    string[] types = InferFieldTypes(this.fields, options.R, !options.e);

                    for (int z = 0; z < types.Length; z++)
                    {
                        // One inferred type per field, in field order, replaces the type read from
                        // the header.
                        this.fields.A(z).W = types[z];
                    }
                }



            }

            return fields;

        }

        /// <summary>
        /// Resolves a cell name through the header cursor.
        /// </summary>
        public int b(string cellName)
        {

            int z = headerCursor.m(cellName);

            return z;

        }

        /// <summary>
        /// Builds one field from the reader's current position. Y takes tv() and J takes tr(),
        /// followed by the type and the BF value for that type, trimmed when non-null; dpf comes
        /// from reader.n on the tr() coordinate.
        /// </summary>
        private SZY ReadField(SZJ reader, bool useStringType)
        {

            SZY fld = new SZY();
            fld.Y = reader.tv();
            fld.J = reader.tr();
            fld.W = useStringType ? "string" : reader.tk();
            fld.I = reader.BF(fld.W);


            // Trim spaces if this is a text field

            if (fld.I != null)
            {
                fld.I = fld.I.Trim();
            }

            fld.dpf = reader.n(reader.tr());


            return fld;
        }

        /// <summary>
        /// Samples data cells to settle one type per field. The first non-empty cell in a field
        /// sets its type from tk(), and a later cell whose type differs (pO.QN false) turns it into
        /// "string".
        /// </summary>
        private string[] InferFieldTypes(cud<SZY> fields, int sampleRows, bool keepFieldTypes)
        {

            string[] fieldTypes = new string[fields.w()];


            if (keepFieldTypes)
            {
                for (int i = 0; i < fieldTypes.Length; i++)
                {
                    fieldTypes[i] = fields.A(i).W;
                }
            }


            // Switch to normal cursor

            this.cursor.Bc(this.cursor.y.s);
            // The data cursor, not the header cursor, is reset to its range start, and sampling
            // leaves it wherever the loop stops.
            this.cursor.BB(this.cursor.y.k);





            // Determine field max lengths and infer types

            int currentRow = this.cursor.tv();
            // rowCount counts changes of the tv() value; the starting value is not counted.
            int rowCount = 0;



            // With sampleRows = 2, cells are read at the first two tv() values; the first
            // non-empty cell at a third value lifts rowCount to 2 and is still merged, then the
            // loop ends. It also ends when to() returns false.
            do
            {

                // A null BF("string") marks an empty cell, which neither counts toward rowCount
                // nor affects a type.
                if (this.cursor.BF("string") != null)
                {

                    string cellValue = this.cursor.tk();


                    if (currentRow != this.cursor.tv())
                    {
                        rowCount++;
                    }

                    currentRow = this.cursor.tv();


                    // Retrieve the control for the sheet column
                    // We do this rather than using the tokens directly so that
                    // we don't pick up any invisible columns

                    int s = this.cursor.tr() - this.cursor.y.s;


                    // s is tr() minus y.s, the field index; e.g. y.s = 3 and tr() = 5 give field
                    // 2.
                    if (pO.YF(fieldTypes[s]))
                    {
                        fieldTypes[s] = cellValue;
                    }
                    else
                    {
                        if (!pO.QN(fieldTypes[s], cellValue))
                        {
                            fieldTypes[s] = "string";
                        }
                    }

                }



            } while (this.cursor.to() && rowCount < sampleRows);





            for (int x = 0; x < fieldTypes.Length; x++)
            {

                // Fields with no non-empty sampled cell are still null and default to "string".
                if (fieldTypes[x] == null)
                {
                    fieldTypes[x] = "string";
                }

            }


            string[] z = fieldTypes;

            return z;

        }

        /// <summary>
        /// Runs Initialize once; initialized is set only after it returns, so an Initialize that
        /// throws runs again on the next call.
        /// </summary>
        private void EnsureInitialized()
        {

            if (initialized)
            {
                return;
            }

            Initialize();

            initialized = true;

        }


        /// <summary>
        /// Builds the cursors from options: header and layout come from the global settings unless
        /// a per-sheet entry in options.l or options.dpb overrides them.
        /// </summary>
        private void Initialize()
        {

            // Set up sheet data source
            if (!created)
            {
                // Sheets made through SZh.p were already created by provider.By and skip
                // provider.Be here.
                provider.Be(sheetName);
            }

            bool header = options.e;
            if (options.l.ContainsKey(sheetName))
            {
                header = options.l.m(sheetName);
            }

            string type = options.t;
            if (options.dpb.ContainsKey(sheetName))
            {
                type = options.dpb.m(sheetName);
            }

            // Only a type matching "vertical" under pO.QN selects SZc; any other value selects
            // SZt.
            bool vertical = pO.QN(type, "vertical");


            // Merge skc with user options
            // Fill empty spaces in other with non-empty ones from this
            Skc skc;
            // With no dpc, the provider's own range from tI() is used as is.
            if (pO.YF(options.dpc))
            {
                skc = Skc.G(provider.tI());
            }
            else
            {
                Skc other = Skc.G(options.dpc);
                Skc thiskc = Skc.G(provider.tI());
                // A k or q of -1 in dpc counts as unset and is filled from the provider's range.
                // For example, a dpc with k = -1 and q = -1 over a provider range with k = 1 and q
                // = 20 keeps dpc's s and m and takes k = 1 and q = 20.
                if (other.k == -1)
                {
                    other.k = thiskc.k;
                }
                if (other.q == -1)
                {
                    other.q = thiskc.q;
                }
                skc = other;
            }


            if (!pO.YF(tableRange))
            {
                // A table range set through p(string) is applied last, combined with the merged
                // range by SkM.Y.
                skc = SkM.Y(Skc.G(tableRange), skc);
            }


            // Provide cursors
            if (vertical)
            {

                cursor = new SZc(provider, skc);

            }
            else
            {

                cursor = new SZt(provider, skc);

            }



            // The header reader gets the cursor before any SkZ wrapping, so it works on the plain
            // cursor while the data cursor is wrapped when header is on.
            this.headerCursor = new SZJ(cursor, header, vertical);


            if (header)
            {
                cursor = new SkZ(cursor);
            }

        }


    }

    /// <summary>
    /// Workbook session: owns one lazily created provider and tracks whether it is open and whether
    /// to save on close. It also caches SZX objects by normalized sheet name until it closes.
    /// </summary>
    class SZh
    {

        private Skd provider;

        private Skn options;

        private bool opened;
        private bool saveOnClose;

        /// <summary>
        /// Chooses SkX over SkQ when the provider is created; fixed at construction.
        /// </summary>
        private bool useAlternateProvider;

        /// <summary>
        /// Cleared by n(), so SZX objects and their cursors do not outlive one open/close cycle.
        /// </summary>
        private clp<string, SZX> sheetCustomizers = new clp<string, SZX>();

        public SZh(Skn skn, bool alternate)
        {

            options = skn;

            saveOnClose = false;

            useAlternateProvider = alternate;

        }



        /// <summary>
        /// The provider is opened with tL() only on the first call while the session is closed;
        /// repeat calls return early.
        /// </summary>
        public void m()
        {
            this.EnsureProvider();

            if (this.opened)
            {
                return;
            }

            opened = true;

            provider.tL();

        }

        /// <summary>
        /// Does nothing when the session is not open. Otherwise it saves first if saveOnClose is
        /// set, then clears the sheet cache and closes the provider with ts(). saveOnClose keeps
        /// its value for a later reopen.
        /// </summary>
        public void n()
        {
            EnsureProvider();

            if (!opened)
            {
                return;
            }

            if (saveOnClose)
            {
                this.Y(true);
            }

            opened = false;

            sheetCustomizers.Clear();

            provider.ts();

        }

        /// <summary>
        /// Saves through provider.BH without opening anything; if the provider was never created,
        /// nothing happens.
        /// </summary>
        public void Y(bool t)
        {

            if (provider != null)
            {
                provider.BH(t);
            }

        }

        public Skn G()
        {

            Skn z = options;

            return z;

        }

        public bool C()
        {

            bool z = useAlternateProvider;

            return z;

        }

        public bool T()
        {

            bool z = this.opened;

            return z;

        }

        public void f(bool v)
        {

            saveOnClose = v;

        }

        /// <summary>
        /// Checks the name against the provider's sheet list with pO.QN, then returns the cached
        /// SZX or creates one with create=false. A null list skips the check; the raw name is
        /// compared, while the normalized name is the cache key.
        /// </summary>
        public SZX K(string sheetName)
        {

            EnsureProvider();

            SZX customizer;

            // Validate sheet name
            string name = pO.Wg(sheetName);

            SZQ[] sheetInfos = i();

            if (sheetInfos != null)
            {

                int index = -1;

                // The loop does not stop at a match; only whether any match exists is used.
                for (int i = 0; i < sheetInfos.Length; i++)
                {
                    if (pO.QN(sheetName, sheetInfos[i].X))
                    {
                        index = i;

                    }
                }

                if (index == -1)
                {
                    throw Skh.Y("ExcelException", "Sheet is invalid: {0}", sheetName);
                }
            }


            // Check to see if there is a cached customizer


            if (sheetCustomizers.ContainsKey(name))
            {

                customizer = sheetCustomizers.m(name);

            }
            else
            {

                customizer = new SZX(name, provider, options, false);

                sheetCustomizers.HJ(name, customizer);

            }


            SZX z = customizer;


            return z;

        }

        /// <summary>
        /// Creates the sheet on the provider, then registers a new SZX with create=true under the
        /// normalized name, so its Initialize skips provider.Be.
        /// </summary>
        public SZX p(string sheetName)
        {

            EnsureProvider();

            string name = pO.Wg(sheetName);

            provider.By(sheetName);

            SZX customizer = new SZX(name, provider, options, true);

            sheetCustomizers.HJ(name, customizer);

            SZX z = customizer;

            return z;
        }

        public void l(string sheetName)
        {
         
            EnsureProvider();

            provider.Ba(sheetName);

        }

        public string n(string rangeName)
        {

            EnsureProvider();

            string z = provider.BN(rangeName);

            return z;

        }

        public SZQ[] i()
        {

            EnsureProvider();

            SZQ[] z = provider.tW();

            return z;

        }

        public clp<string, string> A()
        {

            EnsureProvider();

            clp<string, string> z = provider.tD();

            return z;
        }


        public void R()
        {

            if (provider != null)
            {
                provider.te();
            }
        }




        /// <summary>
        /// Creates the provider on first need, wrapping a new WXd (alternate) or WXp built with
        /// null and a new object.
        /// </summary>
        private void EnsureProvider()
        {

            if (provider == null)
            {

                if (useAlternateProvider)
                {
                    provider = new SkX(new WXd(null, new object()), options);
                }
                else
                {
                    provider = new SkQ(new WXp(null, new object()), options);
                }

            }
        }
    }

    /// <summary>
    /// Static registry of sessions keyed by handle (options.F); a session whose options have an
    /// empty F is never cached.
    /// </summary>
    sealed class SZn
    {

        public static SZh G(Skn options, bool alternate)
        {

            SZh z = n(options, alternate, false);
            return z;

        }


        /// <summary>
        /// Reuses a cached session unless a standard session is requested while the cached one is
        /// alternate, or forceNew is set. In those cases the cached session is closed and removed,
        /// and the new one is built from its options rather than from a. With an empty a.F, a fresh
        /// session is created on every call.
        /// </summary>
        public static SZh n(Skn a, bool alternate, bool forceNew)
        {

            if (a == null)
            {
                throw new Af("ExcelException", "The ExcelOptions is null.");
            }


            SZh selected = null;
            Skn effectiveOptions = a;
            bool effectiveAlternate = alternate;

            if (!pO.YF(a.F) && cache.ContainsKey(a.F))
            {
                selected = cache.m(a.F);
            }

            if (selected != null && ((!alternate && selected.C()) || forceNew))
            {
                effectiveOptions = selected.G();
                selected = null;
                SZn.n(a);
            }

            if (selected == null)
            {
                selected = O(effectiveOptions, effectiveAlternate);
            }


            // The key is effectiveOptions.F, which for a replaced session comes from the cached
            // session's options.
            if (!pO.YF(a.F))
            {
                cache.HJ(effectiveOptions.F, selected);
            }



            SZh z = selected;

            return z;

        }

        /// <summary>
        /// True only for a non-empty handle present in the cache; the commands use it to decide
        /// whether to leave a session open.
        /// </summary>
        public static bool U(string handle)
        {

            bool z = !pO.YF(handle) && cache.ContainsKey(handle);

            return z;

        }

        /// <summary>
        /// Closes the cached session if it is open, then removes it; an unknown or empty handle is
        /// ignored.
        /// </summary>
        public static void n(Skn a)
        {
            if (U(a.F))
            {
                SZh existing = cache.m(a.F);

                if (existing.T() == true)
                {
                    existing.n();
                }

                cache.n(a.F);

            }
        }
        public static SZh O(Skn a, bool alternate)
        {

            SZh z = new SZh(a, alternate);
            return z;

        }


        /// <summary>
        /// Static, so one registry is shared by all callers; within this class only SZn.n(Skn)
        /// removes entries.
        /// </summary>
        private static clp<string, SZh> cache = new clp<string, SZh>();

    }

    class SZM : SkS, fV
    {
        public string yg()
        {
            string z = "";

            return z;
        }

        /// <summary>
        /// Update command: writes values to named cells of existing rows, pairing the i-th value
        /// attribute with the i-th rowid, then recalculates and saves as SZW does.
        /// </summary>
        public void HQ(cef ec)
        {



            // Validations
            if (!SkS.m(ec))
            {
                throw Skh.Y("UpdateRowException", "This Excel file version is not supported.");
            }

            // The sheet attribute is checked by SkM.b before any session is opened.
            SkM.b("sheet", ec);


            string sheet = ec.kc("sheet");

            // get options

            bool allowFormula = pO.QH(ec.kc("allowformula"), true);




            // Set up

            Skn options = SkS.b(ec);

            SZh customizer = null;

            try
            {

                customizer = SZn.G(options, false);


                customizer.m();


                SZX sheetCustomizer = SkS.S(customizer, sheet);


                // Set datasource to use custom cursor

                Skk cursor = sheetCustomizer.j();


                // Parse the specified cell names

                SkM.C("cell", ec.JQ());

                int[] cellCols = SkS.p(sheetCustomizer, SkS.E(ec, "cell"));


                // parse the datatypes for the cells
                string[] dataTypes = SkS.E(ec, "dataType");


                if (cellCols.Length == 0)
                {
                    throw Skh.Y("CoreException", "No cells specified");
                }


                // Try to get value attrs from detail cursor

                string[] rowValues = SkS.E(ec, "RowValueAttr");

                if (rowValues.Length == 0)
                {
                    rowValues = new string[] { "value" };

                    SkM.C("value", ec.JQ());
                }



                // Get rowid and update row cells, one by one

                for (int i = 0; i < rowValues.Length; i++)
                {
                    
                    string[] objValue = SkS.E(ec, rowValues[i]);

                    if (cellCols.Length != objValue.Length)
                    {
                        throw Skh.Y("CoreException", "The cells and values must match.");
                    }

                    // parse the row id
                    int rowId = pO.Qw(ec.ay("rowid", i), -1);
                    // rowid is read per row at index i, so RowValueAttr entries pair with rowid
                    // values by position; a missing one gives -1, which is still passed to SkS.S.
                    int rowToken = SkS.S(rowId);

                    this.n(cursor, rowToken, cellCols, objValue, dataTypes, allowFormula);
                    // Unlike SZW, the output is the rowid as given, not a value converted back
                    // from the token.
                    ec.aa("RowId#", "" + rowId);


                }


                // Saving Workbook
                bool recalculate = pO.QH(ec.kc("recalculate"), true);

                if (recalculate)
                {
                    customizer.R();
                }

                bool closeFile = pO.QH(ec.kc("CloseFile"), false);

                if (closeFile)
                {
                    customizer.Y(true);
                }
                else
                {
                    customizer.f(true);
                }



                ec.aa("file", options.x);

                ec.aa("sheet", sheetCustomizer.f());

                ec.aa("range", sheetCustomizer.S());

                //And message:
                ec.aN("Updated workbook: " + options.x, "Cell updated in " + sheetCustomizer.f());

            }
            finally
            {
                if (customizer != null && !SZn.U(options.F))
                {
                    customizer.n();
                }
            }



        }

    }

    /// <summary>
    /// Cursor with the two axes exchanged: the range's s/k and m/q pairs are swapped on
    /// construction, Bc goes to provider.Br and BB to provider.Bv. SZX chooses it for any layout
    /// other than vertical.
    /// </summary>
    class SZt : Skk
    {

        private Skd provider;

        public SZt(Skd sheetProvider, Skc range) : base()
        {

            provider = sheetProvider;

            // Copies the range into the base y with axes exchanged; e.g. a range with s = 1 and k
            // = 4 gives y.s = 4 and y.k = 1 here.
            y.s = range.k;
            y.m = range.q;
            y.k = range.s;
            y.q = range.m;

            this.Bc(y.s);
            this.BB(y.k);

        }

        /// <summary>
        /// After advancing, tv() goes to Bv and tr() to Br, the reverse of SZc, matching the
        /// swapped Bc/BB mapping below.
        /// </summary>
        public override bool to()
        {

            bool R = base.to();

            provider.Bv(tv());
            provider.Br(tr());


            return R;
        }

        public override string BF(string type)
        {

            string z;

            z = provider.Bo(type);

            return z;

        }

        public override string tu()
        {

            string z;

            z = provider.ta();

            return z;

        }

        public override string tk()
        {

            string z;

            z = provider.tN();

            return z;

        }

        public override void Bc(int rowToken)
        {

            base.Bc(rowToken);

            provider.Br(rowToken);

        }

        public override void BB(int columnToken)
        {

            base.BB(columnToken);

            provider.Bv(columnToken);

        }

        public override void Bt(string key)
        {

            base.Bt(key);

            provider.Bu(key);

        }


        public override void BP(string endKey)
        {

            base.BP(endKey);

            provider.Bk(endKey);

        }



        public override void BQ(string len)
        {

            base.BQ(len);

            provider.BM(len);

        }



        /// <summary>
        /// Each e* call goes to the partner of SZc's target: eQ to eF, eg to eJ, eX to eB and eZ to
        /// ec.
        /// </summary>
        public override void eQ(int width, int height)
        {

            provider.eF(width, height);
        }

        public override void eg(int width, int height)
        {

            provider.eJ(width, height);
        }

        public override void eX(int width, int height)
        {

            provider.eB(width, height);
        }

        public override void eZ(int width, int height)
        {

            provider.ec(width, height);
        }

        public override bool tM()
        {

            bool z = false;


            return z;

        }
    }

    /// <summary>
    /// Base for element-callback handlers over a package part. It registers itself with the
    /// listener and owns an AIf driver. It strips an "x:" prefix from element names before the oL
    /// and os hooks, and collects text into H while dpp is set.
    /// </summary>
    abstract class SZe : Wh, SZI
    {
        protected WYS dpm;

        protected AIf dpn;

        protected ckS H;

        protected object dpo;

        /// <summary>
        /// When true, sa and so append incoming text to H; subclasses switch it on and off around
        /// elements whose text they need.
        /// </summary>
        protected bool dpp;

        /// <summary>
        /// Null until an element with the "x:" prefix arrives; S() returns it.
        /// </summary>
        private string prefix = null;

        protected SZe(WYS listener, object connection) : base()
        {
            this.dpm = listener;

            // The handler registers itself with the listener before its AIf driver is created.
            dpm.w(this);


            this.dpo = connection;

            dpn = new AIf(this);

            // The driver is set up with content caching and pending-exception checks turned off,
            // and with A and G set to false.
            dpn.AV("CacheContent=false");
            dpn.AV("CheckPendingException=false");
            dpn.A(false);
            dpn.G(false);

            H = new ckS();


            dpp = false;

        }

        public virtual void tJ()
        {


            dpm.tB();


        }

        public virtual void BX(string file)
        {
          
            dpn.Ax(file);


        }

        public virtual void oL(string elem, bool flag)
        {
        }

        public virtual void os(string elem, bool flag)
        {
        }

        public void sN(string package)
        {
        }

        public void se(string package)
        {
        }

        public void ss(int type, string e)
        {
        }

        public void sW(string elem, string[] attrs)
        {



        }

        public void sr(string text)
        {
        }

        public void sv(string text)
        {
        }

        public void sD(string enc, string ver)
        {
        }

        public void sI(string path, string name)
        {
        }

        /// <summary>
        /// Strips "x:" and records the prefix the first time only; e.g. "x:sheet" reaches oL as
        /// "sheet". Names without the prefix pass through unchanged.
        /// </summary>
        public virtual void I(string enc, string elem, string attr, bool flag)
        {

            if (elem.StartsWith("x:"))
            {
                elem = elem.Substring("x:".Length);


                if (null == prefix)
                {
                    prefix = "x:";
                }
            }

            oL(elem, flag);


        }


        public virtual void D(string enc, string elem, string attr, bool flag)
        {


            // Unlike I, this writes prefix on every prefixed element, always with the same value.
            if (elem.StartsWith("x:"))
            {
                elem = elem.Substring("x:".Length);
                prefix = "x:";
            }


            os(elem, flag);

        }


        public string S()
        {
            string z = prefix;


            return z;
        }

        /// <summary>
        /// sa and so behave alike: text is kept only while dpp is true, so text outside the wanted
        /// elements is dropped.
        /// </summary>
        public virtual void sa(string s)
        {

            if (dpp)
            {
                H.Mg(s);
            }
        }

        public virtual void so(string s)
        {

            if (dpp)
            {
                H.Mg(s);
            }
        }
        /// <summary>
        /// Disposes the driver before notifying the listener with tc().
        /// </summary>
        public virtual void tF()
        {


            dpn.Dispose();

            dpm.tc();


        }



    }

    /// <summary>
    /// Parses the workbook part. It records each sheet's name, sheetId, id attribute and hidden
    /// state, the date1904 flag, and defined names with their reference text. It then answers
    /// lookups by sheet name, defined name and range.
    /// </summary>
    sealed class SZR : SZe
    {
        /// <summary>
        /// Attributes of the definedName element currently open; its text arrives later and is
        /// combined with them in os.
        /// </summary>
        private string definedNameName;
        private string definedNameSheetId;
        private string definedNameHidden;

        private JQl<St> sheets = new JQl<St>();

        private JQl<Su> definedNames = new JQl<Su>();

        private bool date1904 = false;

        public SZR(WYS listener, object connection) : base(listener, connection)
        {


            // Points the listener at the workbook part of the package.
            this.dpm.ts("xl/workbook.xml");


        }
        /// <summary>
        /// Returns the N value (the element's id attribute) of the first sheet whose name matches
        /// under pO.QN, or null.
        /// </summary>
        public string n(string name)
        {
            for (int i = 0; i < sheets.oc(); i++)
            {
                St stt = sheets.Nu(i);
                if (pO.QN(stt.j, name))
                {
                    return stt.N;
                }
            }

            return null;
        }

        /// <summary>
        /// With v set, a name that is not a sheet is looked up among the defined names and resolved
        /// to the sheet named before the "!" in its reference. For example, a name whose reference
        /// is "Data!$A$1:$B$5" resolves to sheet Data's entry. Without v, only sheet names count.
        /// </summary>
        public string q(string name, bool v)
        {

            if (v)
            {
                string rId = n(name);
                if (!pO.YF(rId))
                {
                    return rId;
                }


                for (int i = 0; i < definedNames.oc(); i++)
                {

                    Su refer = definedNames.Nu(i);

                    if (pO.QN(refer.Name, name))
                    {
                        return (n(refer.Reference.Substring(0, refer.Reference.IndexOf("!"))));
                    }
                }

            }
            else
            {
                return n(name);
            }



            return null;
        }


        public JQl<St> f()
        {
            return sheets;
        }

        public override void oL(string elem, bool flag)
        {



            if (elem.Equals("sheet"))
            {



                // pO.YT is applied to the name before it is stored; sheets keep document order,
                // which E and IsValidReference index into.
                string name = pO.YT(dpn.AQ("name"));

                string sheetId = dpn.AQ("sheetId");

                string rId = dpn.AQ("id");

                string state = dpn.AQ("state");

                St sheet = new St();

                sheet.j = name;

                sheet.v = sheetId;

                sheet.N = rId;

                // Only a state matching "hidden" under pO.QN sets A; no state or any other value
                // leaves it false.
                if (!pO.YF(state) && pO.QN(state, "hidden"))
                {
                    sheet.A = true;
                }
                else
                {
                    sheet.A = false;
                }

                sheets.Add(sheet);



            }
            else if (elem.Equals("workbookPr"))
            {

                // Both "1" and "true" are accepted; any other value, or none, leaves date1904 as
                // it was.
                if ("1".Equals(dpn.AQ("date1904")) || "true".Equals(dpn.AQ("date1904")))
                {
                    date1904 = true;
                }

            }
            else if (elem.Equals("definedName"))
            {



                definedNameName = dpn.AQ("name");

                definedNameSheetId = dpn.AQ("localSheetId");

                definedNameHidden = dpn.AQ("hidden");

                // Text collection starts here and ends in os, so the reference becomes the
                // element's text content.
                dpp = true;

            }

        }

        public override void os(string elem, bool flag)
        {

            if (elem.Equals("definedName"))
            {


                // Collection stops before the buffer is read, so no later text is added to this
                // reference.
                dpp = false;


                Su rn = new Su();


                rn.Name = definedNameName;

                rn.LocalSheetId = definedNameSheetId;

                rn.Reference = H.ToString();

                // Only "1" (under pO.QN) marks a name hidden.
                rn.Hidden = pO.QN(definedNameHidden, "1");

                // A name that pO.U matches against the empty string is not added.
                if (!pO.U(definedNameName, "", true))
                {

                    definedNames.Add(rn);
                }



                // Runs after Reference has taken the buffer text and before the next definedName
                // collects into H.
                H.U(0);

            }

        }

        /// <summary>
        /// Finds a defined name's reference, or null when none matches. "Sheet!Name" splits into
        /// sheet and name; with a sheet, only a name scoped to that sheet matches. Without a sheet,
        /// the first name match wins whatever its scope.
        /// </summary>
        public string E(string range)
        {

            string sheetName = null;
            string rangeName = range;

            if (range.Contains("!"))
            {
                string[] tokens = cuZ.q(range, "!");

                // Any split other than exactly two parts leaves the whole string as the name, with
                // no sheet.
                if (tokens != null && tokens.Length == 2)
                {
                    sheetName = tokens[0]; rangeName = tokens[1];
                }
            }

            for (int i = 0; i < definedNames.oc(); i++)
            {

                Su refer = definedNames.Nu(i);

                if (pO.QN(refer.Name, rangeName))
                {
                    if (sheetName != null)
                    {
                        int z = pO.Qw(refer.LocalSheetId, -1);


                        // LocalSheetId is read as a zero-based index into sheets; e.g. "0" with
                        // sheets[0] named Data matches "Data!Totals". A name with no LocalSheetId
                        // parses to -1 and never matches when a sheet is given.
                        if (z != -1 && z < sheets.oc())
                        {

                            if (pO.QN(sheetName, sheets.Nu(z).j))
                            {

                                return refer.Reference;

                            }

                        }
                    }
                    else
                    {

                        return refer.Reference;


                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Despite the parameter name, matches against the sheetId field v, not the id attribute N.
        /// </summary>
        private string FindSheetName(string sheetRId)
        {
            for (int i = 0; i < sheets.oc(); i++)
            {
                St stt = sheets.Nu(i);
                if (pO.QN(stt.v, sheetRId))
                {
                    return stt.j;
                }
            }

            return null;
        }
        /// <summary>
        /// Builds a map from display names to references for visible, valid defined names. Names
        /// without a scope keep their name, and scoped ones become "Sheet!Name", with the sheet
        /// found from localSheetId + 1 as a sheetId. Keys are normalized by pO.Wg.
        /// </summary>
        public clp<string, string> V()
        {

            clp<string, string> z = new clp<string, string>();



            if (this.definedNames != null)
            {



                for (int i = 0; i < this.definedNames.oc(); i++)
                {

                    Su rangeInfo = this.definedNames.Nu(i);

                    ckS str = new ckS();


                    if (!rangeInfo.Hidden && IsValidReference(rangeInfo.Reference, rangeInfo.LocalSheetId))
                    {

                        if (pO.YF(rangeInfo.LocalSheetId))
                        {
                            str.Mg(rangeInfo.Name);
                        }
                        else
                        {
                            // E.g. LocalSheetId "0" gives index 1, passed through pO.Wz to
                            // FindSheetName, which compares it with sheetId values; this relies on
                            // sheetIds following sheet order from 1.
                            int index = pO.WN(rangeInfo.LocalSheetId) + 1;
                            str.Mg(FindSheetName(pO.Wz(index))).Mg("!").Mg(rangeInfo.Name);
                        }

                        z.HJ(pO.Wg(str.ToString()), rangeInfo.Reference);
                    }


                }
            }

            return z;

        }

        /// <summary>
        /// The second argument is a LocalSheetId used as an index into sheets, not a name. A
        /// reference is valid when it has a "!" and no "#REF!", and its sheet part matches the
        /// scoped sheet if one is given. The part after "!" must be one cell or two joined by ":"
        /// that WJS.i accepts. Anything else, including any exception, gives false.
        /// </summary>
        private bool IsValidReference(string fullname, string sheetName)
        {

            int indx = fullname.IndexOf("!");

            try
            {
                if (indx != -1 && !fullname.Contains("#REF!"))
                {

                    // WJS.l is applied to the text before "!" before it is compared with the
                    // scoped sheet's name.
                    string sheet = WJS.l(cuZ.m(fullname, 0, indx));


                    if (!pO.YF(sheetName) && !pO.QN(sheet, sheets.Nu(pO.WN(sheetName)).j))
                    {
                        return false;
                    }


                    string hyper = cuZ.l(fullname, indx + 1);

                    // E.g. "Data!$A$1:$C$9" yields two bounds; an empty split or three or more
                    // parts give false.
                    string[] bounds = pO.bE(hyper, ":");
                    if (bounds.Length == 2)
                    {
                        WJS.i(bounds[0]); WJS.i(bounds[1]);

                        return true;
                    }
                    else if (bounds.Length == 1)
                    {
                        WJS.i(bounds[0]);

                        return true;
                    }
                }

                return false;

            }
            catch (System.Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// True once a workbookPr element marked date1904 has been parsed.
        /// </summary>
        public bool j()
        {

            return date1904;
        }

        /// <summary>
        /// Sheet record: j is the name, v the sheetId, N the id attribute, A the hidden flag.
        /// </summary>
        public sealed class St
        {
            public string j;
            public string v;
            public string N;
            public bool A;
        }

        /// <summary>
        /// Defined-name record: Reference is the element's text, and Hidden is set when the hidden
        /// attribute is "1".
        /// </summary>
        sealed class Su
        {
            public string Name;
            public string LocalSheetId;
            public string Reference;
            public bool Hidden;
        }

    }
}
