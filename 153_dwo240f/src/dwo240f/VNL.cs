/*
 * Reads delimited or fixed-width text row by row and pushes each accepted row to the context as a
 * vector output item. VNM finds, caches and parses a schema.ini file for such text. In VNL, Exec
 * runs gqW with the object itself as the callback, and gqW calls qZ. qZ builds the options (n) and
 * the parser D, then IT streams the input through a writer and finishes the parse. Values arrive
 * one at a time through JA and each row is closed by DL. DL resolves the column layout on the
 * first row, pushes later rows and keeps any row error in d, which qZ raises only after the whole
 * input has been read.
 */
namespace dwo240f
{
    using System;
    using System.IO;
    using MelmeTro;

    /// <summary>
    /// Per-row state lives in the fields below and is reset by InitializeWriter. firstRow,
    /// rowValues and columnMap change together between JA, DL and ResolveColumns.
    /// </summary>
    internal class VNL : RSBOperation, LB, VC, gDu
    {
        protected internal RSBContext i;
        protected internal fk dwq;
        protected internal Ak M;
        /// <summary>
        /// Parser built in InitializeWriter. It is an LP when n.X is set and an Lk otherwise, and
        /// it receives characters through gs.
        /// </summary>
        protected internal WM D;
        /// <summary>
        /// Set by If once parsing ends, and by DL when the row limit is reached.
        /// </summary>
        protected internal bool K;
        /// <summary>
        /// First deferred error from column resolution or from PushRow. Rows keep being read, and
        /// qZ rethrows it as a "300" error at the end.
        /// </summary>
        protected internal Exception d;
        protected internal VNE n;
        /// <summary>
        /// Buffer for the current row. During the first row it grows with each JA call; after that
        /// its slots are overwritten by position.
        /// </summary>
        private JAL rowValues;
        private ColumnMap columnMap;
        private bool firstRow;
        /// <summary>
        /// Marks value positions whose text passes through CleanValue. It is indexed by valueIndex
        /// and may be shorter than the row, which CleanValue guards against.
        /// </summary>
        private bool[] numericColumns;
        private bool rowHasValues;
        private VgD writer;
        /// <summary>
        /// Running total that caps LogBuffer output at 2,097,152.
        /// </summary>
        private int loggedBytes = 0;
        /// <summary>
        /// Slot in rowValues that the next value of a non-first row is written to. DL resets it.
        /// </summary>
        private int valueIndex = 0;
        private int pushedRows = 0;
        /// <summary>
        /// Counts every closed row that reaches the limit checks, including skipped leading rows.
        /// pushedRows counts only rows actually pushed.
        /// </summary>
        private int rowCount = 0;
        private string[] inputColumnNames = null;
        private int nextPageIndex = -1;
        private int rowNumberIndex = -1;
        /// <summary>
        /// Set when the first row is a header that must not be pushed. DL clears it once it has
        /// dropped that row.
        /// </summary>
        private bool skipHeaderRow = false;
        private int resourceUriIndex = -1;
        /// <summary>
        /// -1 disables the completeness check in DL. Otherwise it holds the number of values a row
        /// must have before it is pushed.
        /// </summary>
        private int expectedColumnCount = -1;
        /// <summary>
        /// Number of JA calls since the last DL. It is compared with expectedColumnCount.
        /// </summary>
        private int columnCount = 0;

        /// <summary>
        /// Takes the connection and M from the context before the callback runs, because
        /// InitializeWriter and LogDebug depend on them. RSBException passes through unchanged; any
        /// other exception is wrapped as a "500" error.
        /// </summary>
        public void Exec(RSBContext context)
        {
            i = context;
            dwq = (fk)i.GetObject("connection");
            M = dwq.WO();

            try
            {
                new gqW((kE)dwq, (gDu)this).qZ();
            }
            catch (RSBException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new RSBException("500", LA.hx(e));
            }
        }

        /// <summary>
        /// The order is required. InitializeWriter creates n and D, which IT needs. PushEmptyRow
        /// must come after reading because it tests pushedRows and columnMap. The deferred error is
        /// raised last, so rows pushed before the failure have already gone out.
        /// </summary>
        public void qZ()
        {
            InitializeWriter();
            IT();
            PushEmptyRow();

            if (d != null)
            {
                throw new RSBException("300", LA.hx(d));
            }
        }

        public gEA<RSBItem> Es()
        {
            gEA<RSBItem> rsbitemEnumerator = null;
            return rsbitemEnumerator;
        }

        /// <summary>
        /// Binds D to the input target and builds the writer for it. writer.Tr then delivers the
        /// input, which reaches gs. The finally block runs writer.Ag() even if Tr throws, but If()
        /// runs only when Tr completes.
        /// </summary>
        protected internal void IT()
        {
            RSBItem inputItem = i.GetInputItem();
            VVO target = new VVO(i, inputItem);
            target.R(D);
            writer = VVW.w().n(target);
            JAC storageExtraInfo = (JAC)i.GetObject("StorageExtraInfo");
            VVD itemFormatSettings = new VVD(target.H(), target.t(), storageExtraInfo);

            try
            {
                writer.Tr(itemFormatSettings);
            }
            finally
            {
                writer.Ag();
            }

            If();
        }

        /// <summary>
        /// Exceptions from D.gJ() are swallowed, so K is set to true whether or not finishing the
        /// parser succeeds.
        /// </summary>
        protected internal virtual void If()
        {
            if (D != null)
            {
                try
                {
                    D.gJ();
                }
                catch (Exception)
                {
                }
            }

            K = true;
        }

        /// <summary>
        /// Any value counts toward columnCount and rowHasValues, even one that is later dropped for
        /// being past the row's width.
        /// </summary>
        public void JA(string value)
        {
            columnCount++;
            rowHasValues = true;
            bool isNull;

            // The flags on n decide whether an empty value, a value matched against "null", or a
            // value matched against the n.Q list is treated as null.
            if ((n.S && value.Length == 0) || (n.t && LA.NL(value, "null")))
            {
                isNull = true;
            }
            else
            {
                isNull = !LA.Gh(n.Q) && LA.Nj(LA.NS(n.Q, ","), value);
            }

            // The first row is kept whole so ResolveColumns can use it as a header. With n.dwe
            // set, null-looking values stay as text because they become column names.
            if (firstRow)
            {
                if (!n.dwe && isNull)
                {
                    value = null;
                }

                rowValues.Add(value);
            }
            else
            {
                if (isNull)
                {
                    value = null;
                }

                // Values past the width recorded by rowValues.m() are dropped. For example, if the
                // first row had 3 values, a 4th value in a later row is ignored, but columnCount
                // still reaches 4. CleanValue runs before valueIndex is incremented, so it sees
                // this value's position.
                if (valueIndex < rowValues.m())
                {
                    rowValues.l(CleanValue(value), valueIndex);
                    valueIndex++;
                }
            }
        }

        /// <summary>
        /// Completeness is computed before columnCount is reset. For example, with
        /// expectedColumnCount 4 and n.w set, a row of 3 values is counted and resolved but not
        /// pushed.
        /// </summary>
        public void DL()
        {
            bool complete = expectedColumnCount == -1 || !n.w || columnCount == expectedColumnCount;
            columnCount = 0;

            // Rows with no values are ignored entirely when n.P is set: rowCount does not advance
            // and the buffer is left as it is.
            if (n.P && !rowHasValues)
            {
                return;
            }

            rowHasValues = false;
            valueIndex = 0;
            rowCount++;

            // Limit reached: once pushedRows is at n.dwh + n.j or more (n.dwh -1 means no limit),
            // K is set and writer.IV() is called.
            if (!(n.dwh == -1 || pushedRows < n.dwh + n.j))
            {
                K = true;
                writer.IV();
            }
            else if (!(n.j == 0 || rowCount > n.j))
            {
                rowValues.Clear();
            }
            else
            {
                try
                {
                    // A true result means the first row defined the columns and is not data. The
                    // buffer has already been rebuilt where that path needs it.
                    if (ResolveColumns())
                    {
                        return;
                    }
                }
                catch (RSBException e)
                {
                    d = e;
                    return;
                }

                // The header row flagged by ResolveColumns, or any row past n.dwh, is dropped here
                // without resetting the buffer.
                if (!(skipHeaderRow || (n.dwh != -1 && pushedRows >= n.dwh)))
                {
                    try
                    {
                        if (complete)
                        {
                            // pushedRows is incremented before PushRow, so the first pushed row
                            // carries 1 in the RowNumber and rows@next columns.
                            pushedRows++;
                            PushRow();
                        }
                    }
                    catch (Exception e)
                    {
                        d = e;
                    }
                }
                else
                {
                    skipHeaderRow = false;
                    return;
                }

                // Each pushed or incomplete row leaves behind a new buffer sized from
                // columnMap.Count(), which also covers the appended extra columns.
                rowValues = new JAL(columnMap.Count());
                rowValues.y(columnMap.Count());
            }
        }

        public string Info()
        {
            string info = null;
            return info;
        }

        public virtual void II()
        {
            If();
        }

        /// <summary>
        /// Every chunk goes to D before LogBuffer, so logging never delays or alters what is
        /// parsed.
        /// </summary>
        public void gs(char[] cbuf, int off, int len)
        {
            D.gD(cbuf, off, len);
            LogBuffer(cbuf, off, len);
        }

        private void InitializeWriter()
        {
            // Options are derived from the context, the input item and dwq.BL(). All later flag
            // tests read n.
            n = VNE.i(i, i.GetInputItem(), dwq.BL());

            if (n.X)
            {
                // Fixed-width mode: each schema column's "columnsize" attribute becomes one entry
                // of the sizes passed to LP, in schema order, with 0 given to LA.LQ as the
                // fallback.
                gEA<RSBItem> columns = n.H.c();
                int[] sizes = new int[columns.Lq()];

                for (int index = 0; index < columns.Lq(); index++)
                {
                    sizes[index] = LA.LQ(columns.EN(index).GetAttr("columnsize"), 0);
                }

                D = new LP(this, sizes, n.K);
            }
            else
            {
                D = new Lk((LB)this, n.dwd, n.K, n.B);
                ((Lk)D).S(n.h);
                ((Lk)D).a(n.dwm);
                ((Lk)D).Q(n.dwg);
                ((Lk)D).c(n.dwo);
            }

            loggedBytes = 0;
            columnMap = new ColumnMap();
            rowValues = new JAL();
            firstRow = true;
            rowHasValues = false;

            // Column names and types supplied as "colname" and "datatype" inputs, matched by
            // index. A "decimal" datatype marks that position for CleanValue.
            int inputCount = i.GetInputCount("colname");
            inputColumnNames = new string[inputCount];
            numericColumns = new bool[inputCount];

            for (int index = 0; index < inputCount; index++)
            {
                inputColumnNames[index] = i.GetInput("colname", index);
                string dataTypeName = i.GetInput("datatype", index);

                if (!LA.Gh(dataTypeName) && LA.NL(dataTypeName, "decimal"))
                {
                    numericColumns[index] = true;
                }
            }

            // With TypeDetectionScheme set to ColumnCount, rows must have the ColumnCount
            // setting's number of values (10 is passed as its fallback). A schema or header found
            // later replaces this value.
            bool flag = LA.NL(dwq.Wu("TypeDetectionScheme"), "ColumnCount");

            if (flag)
            {
                expectedColumnCount = dwq.JD("ColumnCount", 10);
            }
        }

        /// <summary>
        /// Runs only when nothing was pushed, some columns are known and the "pushempty" input
        /// allows it. It sends one row of empty strings so the output still carries the column
        /// layout.
        /// </summary>
        private void PushEmptyRow()
        {
            if (pushedRows == 0 && columnMap.Count() > 0 && LA.LS(i.GetInput("pushempty"), false))
            {
                i.GetOutputItem().UseVectorItem(true);
                JAM<string> valuesVector = new JAM<string>(columnMap.Count());
                valuesVector.Pu(columnMap.Count());

                for (int index = 0; index < columnMap.Count(); index++)
                {
                    valuesVector.EM("", index);
                }

                i.GetOutputItem().SetKeyIndex(columnMap.Map());
                i.GetOutputItem().SetValues(valuesVector);
                i.PushItem();
            }
        }

        /// <summary>
        /// Columns are numbered in schema order, and "currency" or "decimal" columns are marked
        /// numeric. The array is enlarged first so the schema can have more columns than the inputs
        /// did. Both branches return true, and ResolveColumns relies on that.
        /// </summary>
        private bool LoadColumnsFromSchema()
        {
            gEA<RSBItem> columns = n.H.c();
            int index = 0;

            if (numericColumns.Length < columns.Lq())
            {
                Array.Resize(ref numericColumns, columns.Lq());
            }

            foreach (RSBItem column in columns.i())
            {
                if (LA.NL(column.GetAttr("DataTypeName"), "currency") || LA.NL(column.GetAttr("DataTypeName"), "decimal"))
                {
                    numericColumns[index] = true;
                }

                columnMap.Put(column.GetAttr("ColumnName"), index++);
            }

            if (n.dwe)
            {
                AddNextPageColumn(true);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Adds rows@next after the existing columns. The ContainsKey guard stops a second call
        /// from adding it twice. resetValues rebuilds the buffer so the new slot exists.
        /// </summary>
        private void AddNextPageColumn(bool resetValues)
        {
            if (n.v && !columnMap.Map().ContainsKey("rows@next"))
            {
                nextPageIndex = columnMap.Count();
                columnMap.Put("rows@next", nextPageIndex);
            }

            if (resetValues)
            {
                rowValues = new JAL(columnMap.Count());
                rowValues.y(columnMap.Count());
            }
        }

        /// <summary>
        /// Gives each entry a distinct name in place. When generateNames is true, a blank entry
        /// becomes "Col" plus its index. A repeated name gets the smallest counter not yet used,
        /// always appended to the base name: Id, Id, Id becomes Id, Id1, Id2. A name for which
        /// LA.Gh is true skips the duplicate loop.
        /// </summary>
        private void MakeUniqueNames(JAL names, bool generateNames)
        {
            DPL<string, string> usedNames = new DPL<string, string>();

            for (int index = 0; index < names.m(); index++)
            {
                string name = "";

                if (generateNames)
                {
                    name = "Col" + index;
                }

                if (!LA.Gh((string)names.m(index)))
                {
                    name = (string)names.m(index);
                }

                string uniqueName = name;
                int counter = 0;

                while (!LA.Gh(uniqueName) && usedNames.ContainsKey(LA.jo(uniqueName)))
                {
                    counter++;
                    uniqueName = name + counter;
                }

                usedNames.e(LA.jo(uniqueName), "");
                names.o(index, uniqueName);
            }
        }

        /// <summary>
        /// Runs only on the first row that DL resolves. Either a schema defines the columns, or the
        /// row itself is taken as names (n.dwe without n.dwk), or names come from the inputs or
        /// from "Col0", "Col1" and so on. Returning false lets the row be treated as data.
        /// </summary>
        private bool ResolveColumns()
        {
            if (!firstRow)
            {
                return false;
            }

            firstRow = false;
            int schemaCount = n.H == null ? -1 : n.H.c().Lq();

            // Schema columns win. The row is consumed when n.dwe is set or n.H.l() is true;
            // otherwise it is pushed as data under the schema names.
            if (schemaCount > 0)
            {
                expectedColumnCount = schemaCount;

                if (LoadColumnsFromSchema())
                {
                    AddNextPageColumn(false);
                    return n.dwe || n.H.l();
                }

                AddNextPageColumn(true);
                return true;
            }

            // Header path: the first row supplies the expected width and, after MakeUniqueNames,
            // the column names in their positions. With n.l set, each name passes through LA.Gn
            // first.
            if (n.dwe && !n.dwk)
            {
                expectedColumnCount = rowValues.m();
                MakeUniqueNames(rowValues, n.dwf);

                for (int index = 0; index < rowValues.m(); index++)
                {
                    string valName = n.l ? LA.Gn((string)rowValues.m(index)) : (string)rowValues.m(index);
                    columnMap.Put(valName, index);
                }

                AddExtraColumns();
                AddNextPageColumn(true);
                return true;
            }

            // With n.dwe and n.dwk both set, the header is not used for naming here. It is only
            // marked so DL drops it.
            if (n.dwe)
            {
                skipHeaderRow = true;
            }

            XM tableInfo = new XM();

            if (n.dwk)
            {
                fk connection = (fk)i.GetObject("connection");
                gZr query = (gZr)i.GetObject("query");
                // Table metadata for the query's table, used below to map each field name to its
                // "other:internalname" attribute.
                tableInfo = connection.w(null, null, query.b().uY());
            }

            gEA<string> names = LA.sQ(inputColumnNames);
            gEA<string> defaultNames = new gEA<string>();

            // Default names follow the first row's width. For example, 3 values give Col0, Col1
            // and Col2, used when no "colname" inputs exist.
            for (int index = 0; index < rowValues.m(); index++)
            {
                defaultNames.Add("Col" + index);
            }

            if (names.Lq() == 0)
            {
                names = defaultNames;
            }

            if (expectedColumnCount == -1)
            {
                expectedColumnCount = names.Lq();
            }

            for (int index = 0; index < names.Lq(); index++)
            {
                string fieldName = names.EN(index);
                int position = index;

                // The position comes from the internal name's place in the header row, or in the
                // default names when there is no header. For example, Amount with internal name
                // Col2 maps to position 2. A name not found gives -1, which ColumnMap stores
                // without changing its count.
                if (n.dwk)
                {
                    string internalName = tableInfo.S(fieldName) != null ? tableInfo.S(fieldName).ML("other:internalname") : "";

                    if (!LA.Gh(internalName))
                    {
                        position = n.dwe ? rowValues.IndexOf(internalName) : defaultNames.IndexOf(internalName);
                    }
                }

                columnMap.Put(fieldName, position);

                // RowNumber and _ResourceURI are filled in by PushRow rather than read from input,
                // so each one found lowers the expected width by one. For example, five names
                // including RowNumber expect 4 values.
                if (n.dwi && LA.NL("RowNumber", fieldName))
                {
                    rowNumberIndex = position;
                    expectedColumnCount--;
                }

                if (n.R && LA.NL("_ResourceURI", fieldName))
                {
                    resourceUriIndex = position;
                    expectedColumnCount--;
                }
            }

            AddExtraColumns();
            AddNextPageColumn(false);
            return false;
        }

        /// <summary>
        /// Appends RowNumber and _ResourceURI after the last column only when n asks for them and
        /// no named column already took that role.
        /// </summary>
        private void AddExtraColumns()
        {
            if (n.dwi && rowNumberIndex == -1)
            {
                rowNumberIndex = columnMap.Count();
                columnMap.Put("RowNumber", rowNumberIndex);
            }

            if (n.R && resourceUriIndex == -1)
            {
                resourceUriIndex = columnMap.Count();
                columnMap.Put("_ResourceURI", resourceUriIndex);
            }
        }

        /// <summary>
        /// The output item is cleared and given the shared column map as its key index, then the
        /// buffer is sent as its values. Computed columns are written last, and the buffer is grown
        /// first when columnMap is wider than rowValues.m().
        /// </summary>
        private void PushRow()
        {
            RSBItem item = i.GetOutputItem();
            item.ClearAttrs((string)null);
            item.UseVectorItem(true);
            item.SetKeyIndex(columnMap.Map());

            if (n.v)
            {
                if (columnMap.Count() > rowValues.m())
                {
                    rowValues.y(columnMap.Count());
                }

                // rows@next receives the same pushed-row count as RowNumber.
                rowValues[nextPageIndex] = LA.Gj(pushedRows);
            }

            if (n.R && resourceUriIndex != -1)
            {
                if (columnMap.Count() > rowValues.m())
                {
                    rowValues.y(columnMap.Count());
                }

                // Every pushed row gets the same n.W value in the _ResourceURI column.
                rowValues[resourceUriIndex] = n.W;
            }

            if (n.dwi && rowNumberIndex != -1)
            {
                if (columnMap.Count() > rowValues.m())
                {
                    rowValues.y(columnMap.Count());
                }

                rowValues[rowNumberIndex] = LA.Gj(pushedRows);
            }

            item.SetValues(rowValues);
            i.PushItem();
        }

        /// <summary>
        /// Only positions marked in numericColumns are changed. They are passed to LA.oi with a
        /// pattern matching runs of characters other than digits, '-', '.' and ','. Null values are
        /// returned untouched.
        /// </summary>
        private string CleanValue(string v)
        {
            if (v != null)
            {
                if (numericColumns.Length > valueIndex && numericColumns[valueIndex])
                {
                    v = LA.oi(v, "[^\\d-.,]+", "");
                }
            }

            return v;
        }

        private void LogDebug(string msg)
        {
            if (M != null)
            {
                M.L(3, qC.P, "\r\n" + msg, new object[0]);
            }
        }

        /// <summary>
        /// Logs only when n.u is 3 or more and the running total is below the cap. The total grows
        /// by the whole array's length, not by length, and the chunk that crosses the cap is still
        /// logged.
        /// </summary>
        private void LogBuffer(char[] buf, int offset, int length)
        {
            if (loggedBytes < 2097152)
            {
                if (n.u >= 3)
                {
                    LogDebug("Current buffer data:");
                    LogDebug(new string(buf, offset, length));
                    loggedBytes += buf.Length;
                }
            }
        }

        /// <summary>
        /// Tracks the highest index plus one, not the number of names. For example, Put("a", 0)
        /// then Put("b", 4) gives Count() 5, and a negative index leaves the count unchanged. Map()
        /// is the same JAC instance that PushRow hands to each output item.
        /// </summary>
        private sealed class ColumnMap
        {
            private int count;
            private readonly JAC map = new JAC();

            public void Put(string name, int index)
            {
                if (index + 1 > count)
                {
                    count = index + 1;
                }

                map.j(name, index);
            }

            public int Count()
            {
                return count;
            }

            public JAC Map()
            {
                return map;
            }
        }
    }

    /// <summary>
    /// Works out where a file's schema.ini should be, checks or downloads it once per path through
    /// a shared cache, then reads its global and file-specific sections. These give the format,
    /// delimiter, charset, header flag and column definitions. n must return true before v is
    /// called.
    /// </summary>
    internal class VNM
    {
        /// <summary>
        /// Shared across instances. Entries are keyed "SCHEMA:" plus schemaPath, so every file in
        /// the same folder reuses one lookup and one parsed schema.
        /// </summary>
        private readonly gJE cache;
        private string fileName;
        private LL schemaIni;
        private string sectionName;
        private readonly gEA<RSBItem> columns;
        private readonly string extensions;
        private readonly fk connection;
        private readonly bool aggregated;
        private bool colNameHeader = false;
        private string format = "delimited(,)";
        private int maxScanRows = -1;
        private string charset = "UTF-8";
        private string delimiter = ",";
        private bool fixedLength = false;
        private string schemaPath = "";
        private bool hasColNameHeader = false;
        private bool hasFormat = false;
        private bool hasCharset = false;
        private bool isRemote = false;
        private JAE schemaTempFile = null;

        /// <summary>
        /// fileName comes from orig when it is given, otherwise from LA.i(path). Extensions come
        /// from param together with the list "CSV,TXT,TAB".
        /// </summary>
        public VNM(string path, string location, string orig, gJE feedback, fk connection, bool aggregated, string param)
        {
            this.connection = connection;
            this.aggregated = aggregated;
            this.extensions = LA.LU(param, "CSV,TXT,TAB");

            if (orig == null)
            {
                try
                {
                    fileName = LA.i(path);
                }
                catch (IOException)
                {
                    // Fallback when LA.i throws IOException: the text from one past the last '/'
                    // (or the last '\\' when path has no '/').
                    fileName = JqD.H(path, (path.Contains("/") ? path.LastIndexOf("/") : path.LastIndexOf("\\")) + 1);
                }
            }
            else
            {
                fileName = orig;
            }

            columns = new gEA<RSBItem>();
            cache = feedback;
            VVg storageType = VVq.K(LA.LU(location, path), null);
            // Http, Https and Stream sources get no schemaPath, so n returns false for them.
            bool supportsSchema = storageType != VVg.Http && storageType != VVg.Https && storageType != VVg.Stream;

            if (supportsSchema)
            {
                isRemote = storageType != VVg.Local;

                // An explicit location is used as the schema path itself when LA.a(location) is
                // non-empty. Otherwise schema.ini is placed inside it, joined with "/" for remote
                // storage and through LA.LL for local storage.
                if (!LA.Gh(location))
                {
                    if (!LA.Gh(LA.a(location)))
                    {
                        schemaPath = location;
                    }
                    else if (isRemote)
                    {
                        if (!location.EndsWith("/"))
                        {
                            location += "/";
                        }

                        schemaPath = location + "schema.ini";
                    }
                    else
                    {
                        schemaPath = LA.LL(location, "schema.ini");
                    }
                }
                else
                {
                    if (isRemote)
                    {
                        if (path.EndsWith("/"))
                        {
                            schemaPath = path + "schema.ini";
                        }
                        else
                        {
                            // Remote file path: the folder is rebuilt from VVI.t's root plus the
                            // rest of the path passed through LA.jY and LA.ot with JAE.Q() and
                            // "/", and schema.ini is appended.
                            string root = VVI.t(path);
                            string suffix = root.Length <= path.Length ? JqD.H(path, root.Length) : "";
                            string folder = root + LA.ot(LA.LU(LA.jY(suffix), ""), JAE.Q(), "/");

                            if (!folder.EndsWith("/"))
                            {
                                folder += "/";
                            }

                            schemaPath = folder + "schema.ini";
                        }
                    }
                    else
                    {
                        // Local path: a path that LA.jR accepts is used as the folder; otherwise
                        // LA.jY(path) is used.
                        string directory = LA.jR(path) ? path : LA.jY(path);
                        schemaPath = LA.LL(directory, "schema.ini");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a column item from one schema.ini entry. The key's number after "Col" is 1-based,
        /// so Col3 gives Ordinal 2. Col0, or a non-integer, leaves -1 and raises an error.
        /// </summary>
        public static RSBItem j(fk connection, string key, string value)
        {
            bool startsWith = key.ToLower().StartsWith("col");

            if (!startsWith)
            {
                throw new RSBException("300", "Cannot parse attribute.");
            }

            int ordinal = -1;

            try
            {
                ordinal = int.Parse(JqD.H(key, 3));
                ordinal--;
            }
            catch (Exception)
            {
            }

            if (ordinal == -1)
            {
                throw new RSBException("300", "Column index should start from 1 and be a valid integer.");
            }

            JqO name = new JqO();
            JqO type = new JqO();
            int pairState = 0;
            JqO attrKey = new JqO();
            JqO attrValue = new JqO();
            JAC attributes = new JAC();
            int part = 0;
            bool quoted = false;
            bool escaped = false;
            bool closedQuote = false;

            // A trailing space is appended so the last token is closed like the others.
            if (!value.EndsWith(" "))
            {
                value += " ";
            }

            char[] chars = value.ToCharArray();

            // Tokens are separated by spaces: first the name (optionally quoted, and spaces inside
            // the quotes are kept), then the type, then key and value pairs. For example, "Order
            // Id" Integer Width 10 gives the name Order Id, the type Integer and width = 10.
            for (int index = 0; index < chars.Length; index++)
            {
                char curChar = chars[index];

                switch (curChar)
                {
                    case ' ':
                        {
                            if (part >= 2)
                            {
                                // From the third token on, each space switches between filling a
                                // key and filling a value. A pair is stored with its key
                                // lowercased once both parts are non-empty.
                                pairState = (pairState != 0) ? 0 : 1;

                                if (attrKey.i() != 0 && attrValue.i() != 0)
                                {
                                    attributes.j(attrKey.ToString().ToLower(), attrValue.ToString());
                                    attrKey.Q(0);
                                    attrValue.Q(0);
                                }
                            }

                            // A space inside the opening quotes is part of the name. The space
                            // right after the closing quote only clears closedQuote, because part
                            // was already advanced when the quote closed.
                            if (quoted && (part == 0 || closedQuote))
                            {
                                closedQuote = false;

                                if (part == 0)
                                {
                                    AppendChar(name, type, attrKey, attrValue, part, closedQuote, curChar, pairState);
                                }
                            }
                            else
                            {
                                part++;
                            }
                            break;
                        }
                    case '\\':
                        {
                            // The backslash itself is dropped. A '"' that follows it at part 0 is
                            // appended rather than treated as opening a quote.
                            if (!escaped)
                            {
                                escaped = true;
                            }
                            break;
                        }
                    case '"':
                        {
                            if (!escaped && part == 0 && name.i() == 0)
                            {
                                quoted = true;
                            }
                            else if (quoted && part == 0)
                            {
                                closedQuote = true;
                                part++;
                            }
                            else
                            {
                                AppendChar(name, type, attrKey, attrValue, part, closedQuote, curChar, pairState);
                            }
                            break;
                        }
                    default:
                        escaped = false;
                        AppendChar(name, type, attrKey, attrValue, part, closedQuote, curChar, pairState);
                        break;
                }
            }

            // A missing type defaults to "Char", and a type matching "Currency" is stored as
            // "decimal" before its type id is looked up.
            if (type.i() == 0)
            {
                type.Pu("Char");
            }

            if (LA.NL(type.ToString(), "Currency"))
            {
                type = new JqO("decimal");
            }

            RSBItem rsbitem = gqf.Q();
            rsbitem.SetAttr("Ordinal", ordinal.ToString());
            rsbitem.SetAttr("ColumnName", name.ToString());
            rsbitem.SetAttr("IsKey", "false");
            rsbitem.SetAttr("DataTypeName", type.ToString());
            rsbitem.SetAttr("Description", "generated column.");
            int typeId = gWf.Eq(type.ToString());

            // A width must parse as an integer of 0 or more, or a "300" error is raised. The data
            // type descriptor is looked up only when a width is present, and supplies NumericScale
            // for the type ids that take one.
            if (attributes.ContainsKey("width"))
            {
                string width = attributes.S("width").ToString();

                try
                {
                    if (int.Parse(width) < 0)
                    {
                        throw new RSBException("300", "Invalid numeric value specified for variable: [width]. Value must be 0 or higher.");
                    }
                }
                catch (RSBException)
                {
                    throw;
                }
                catch (Exception)
                {
                    throw new RSBException("300", "Invalid numeric value specified for variable: [width].");
                }

                TP descriptors = new TC(connection);
                gYf descriptor;

                try
                {
                    descriptor = descriptors.U(typeId, -1, -1, -1);
                }
                catch (Exception e)
                {
                    throw new RSBException("DataTypeDescriptor", LA.hx(e), e);
                }

                // Depending on the type id, the width is recorded as NumericPrecision or as
                // ColumnSize.
                if (typeId == 11 || typeId == 10 || typeId == 14 || typeId == 12 || typeId == 15 || typeId == 8)
                {
                    rsbitem.SetAttr("NumericPrecision", width);
                }
                else if (typeId == 7)
                {
                    rsbitem.SetAttr("NumericPrecision", width);
                    rsbitem.SetAttr("NumericScale", "" + descriptor.cay);
                }
                else
                {
                    rsbitem.SetAttr("ColumnSize", width);

                    if (typeId == 17 || typeId == 6)
                    {
                        rsbitem.SetAttr("NumericScale", "" + descriptor.cay);
                    }
                }
            }

            return rsbitem;
        }

        private static void AppendChar(JqO name, JqO type, JqO attrKey, JqO attrValue, int part, bool closedQuote, char cur, int pairState)
        {
            // Any non-space character right after the closing quote fails. For example, "Id"x
            // raises "Expected end of string, found: [x]".
            if (closedQuote)
            {
                throw new RSBException("300", "Expected end of string, found: [" + cur + "].");
            }

            switch (part)
            {
                case 0:
                    name.Pu(cur);
                    break;
                case 1:
                    type.Pu(cur);
                    break;
                default:
                    if (pairState == 0)
                    {
                        attrKey.Pu(cur);
                    }
                    else
                    {
                        attrValue.Pu(cur);
                    }
                    break;
            }
        }

        /// <summary>
        /// Answers whether a schema file is available and caches the answer: status 1 means yes and
        /// 2 means no. A cached answer returns at once without touching storage.
        /// </summary>
        public bool n(RSBContext context, RSBItem attrItem)
        {
            if (LA.Gh(schemaPath))
            {
                return false;
            }

            tz cacheItem = (tz)cache.qY("SCHEMA:" + schemaPath);

            if (cacheItem != null)
            {
                if (cacheItem.O == 1)
                {
                    return true;
                }
                else if (cacheItem.O == 2)
                {
                    return false;
                }
            }

            // Remote schema files are copied into a temporary file whose handle is kept in the
            // cache entry for v to parse. If the copy fails, R() is called on that file and status
            // 2 is cached, so it is not retried.
            if (isRemote)
            {
                RSBItem schemaRequestAttrs = context.CreateItem();
                LA.bP(attrItem, schemaRequestAttrs, false);
                schemaRequestAttrs.SetAttr("URI", schemaPath);
                VVO readTarget = new VVO(context, schemaRequestAttrs);
                VgD schemaWriter = null;
                VsI schemaStream = null;

                try
                {
                    IO.vv(connection, "diskio", "SchemaDefinition");
                    schemaTempFile = JAE.w("schema", ".ini.tmp");
                    schemaStream = new VsX((Stream)new JqL(schemaTempFile));
                    readTarget.S(schemaStream);
                    schemaWriter = VVW.w().n(readTarget);
                    schemaWriter.Tr(new VVD(readTarget.H(), readTarget.t()));
                    cache.VT("SCHEMA:" + schemaPath, new tz(1, null, schemaTempFile));
                    return true;
                }
                catch (Exception)
                {
                    if (schemaTempFile != null)
                    {
                        schemaTempFile.R();
                    }

                    cache.VT("SCHEMA:" + schemaPath, new tz(2));
                    return false;
                }
                finally
                {
                    if (schemaStream != null)
                    {
                        try
                        {
                            schemaStream.Ag();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    if (schemaWriter != null)
                    {
                        schemaWriter.Ag();
                    }
                }
            }

            // Local schema paths are checked with LA.Q and only its result is cached, leaving the
            // file to be parsed later by v.
            bool exists = LA.Q(schemaPath);
            cache.VT("SCHEMA:" + schemaPath, new tz(exists ? 1 : 2));
            return exists;
        }

        /// <summary>
        /// Parsing happens once per cache entry: the parsed LL is stored in tz.A for later callers.
        /// For remote storage, R() is called on the temporary file after it has been parsed.
        /// Without a cache entry or a parsed schema, it throws.
        /// </summary>
        public bool v()
        {
            tz data = (tz)cache.qY("SCHEMA:" + schemaPath);

            if (data != null)
            {
                if (data.A == null)
                {
                    if (isRemote)
                    {
                        try
                        {
                            data.A = LL.S(new JqE(data.K));
                            data.K.R();
                        }
                        catch (FileNotFoundException)
                        {
                            throw new RSBException("SchemaIni", LA.EV("Cannot load schema file, the path: [{0}] does not exists.", new string[] { schemaPath }));
                        }
                    }
                    else
                    {
                        data.A = LL.o(schemaPath);
                    }
                }

                schemaIni = data.A;
            }

            if (schemaIni == null)
            {
                throw new RSBException("SchemaIni", LA.EV("Cannot load schema file, the path: [{0}] does not exists.", new string[] { schemaPath }));
            }

            // The [schema.ini] section supplies defaults first. The matched file section then
            // overrides each value, and a has* flag stays true if either section sets that key.
            if (schemaIni.F("schema.ini"))
            {
                hasColNameHeader = !LA.Gh(schemaIni.H("schema.ini", "ColNameHeader"));
                hasCharset = !LA.Gh(schemaIni.H("schema.ini", "CharacterSet"));
                hasFormat = !LA.Gh(schemaIni.H("schema.ini", "Format"));
                colNameHeader = LA.LS(schemaIni.H("schema.ini", "ColNameHeader"), colNameHeader);
                format = LA.LU(schemaIni.H("schema.ini", "Format"), format);
                maxScanRows = LA.LQ(schemaIni.H("schema.ini", "MaxScanRows"), maxScanRows);
                charset = LA.LU(schemaIni.H("schema.ini", "CharacterSet"), charset);
            }

            if (aggregated)
            {
                sectionName = "AggregatedFiles";
            }
            else
            {
                // The first section whose name passes the extension filter and matches fileName is
                // used, either directly or through its LA.o form. Sections that raise IOException
                // are skipped.
                JAM<string> sectionNames = schemaIni.t();

                foreach (string section in sectionNames)
                {
                    if (LA.Gh(section) || !MatchesExtension(section, extensions))
                    {
                        continue;
                    }

                    try
                    {
                        string shortName = LA.o(section);

                        if (MatchesName(section, fileName) || MatchesName(shortName, fileName))
                        {
                            sectionName = section;
                            break;
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            bool found = sectionName != null && schemaIni.F(sectionName);

            if (found)
            {
                hasColNameHeader = !LA.Gh(schemaIni.H(sectionName, "ColNameHeader")) || hasColNameHeader;
                hasCharset = !LA.Gh(schemaIni.H(sectionName, "CharacterSet")) || hasCharset;
                hasFormat = !LA.Gh(schemaIni.H(sectionName, "Format")) || hasFormat;
                colNameHeader = LA.LS(schemaIni.H(sectionName, "ColNameHeader"), colNameHeader);
                format = LA.LU(schemaIni.H(sectionName, "Format"), format);
                maxScanRows = LA.LQ(schemaIni.H(sectionName, "MaxScanRows"), maxScanRows);
                charset = LA.LU(schemaIni.H(sectionName, "CharacterSet"), charset);
                charset = LE.U(charset);
                // The format keyword is compared in lowercase, but a custom delimiter is read from
                // the original text. For example, Delimited(;) gives ";", while Delimited() or
                // text with no parentheses raises an error.
                string formatName = format.ToLower();

                if (formatName.Equals("csvdelimited"))
                {
                    delimiter = ",";
                }
                else if (formatName.Equals("tabdelimited"))
                {
                    delimiter = "\t";
                }
                else if (formatName.Equals("fixedlength"))
                {
                    fixedLength = true;
                }
                else if (formatName.StartsWith("delimited"))
                {
                    if (!(format.Contains("(") && format.Contains(")") && format.IndexOf("(") <= format.LastIndexOf(")")))
                    {
                        throw new RSBException("SchemaIni", LA.EV("Invalid {0} specified in: [{1}] at section [{2}]", new string[] { "format", schemaPath, sectionName }));
                    }

                    string customDelimiter = JqD.Q(format, format.IndexOf("(") + 1, format.LastIndexOf(")"));

                    if (customDelimiter.Length < 1)
                    {
                        throw new RSBException("SchemaIni", LA.EV("Invalid {0} specified in: [{1}] at section [{2}]", new string[] { "format", schemaPath, sectionName }));
                    }

                    delimiter = customDelimiter;
                }
                else
                {
                    throw new RSBException("SchemaIni", LA.EV("Invalid {0} specified in: [{1}] at section [{2}]", new string[] { "format", schemaPath, sectionName }));
                }

                // Every Col* key except ColNameHeader becomes a column, in the order schemaIni.Q
                // returns them.
                foreach (string key in schemaIni.Q(sectionName, "Col*"))
                {
                    if (!LA.NL(key, "ColNameHeader"))
                    {
                        columns.Add(j(connection, key, schemaIni.H(sectionName, key)));
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Reports whether a ColNameHeader key exists in either section; l() returns the value it
        /// was parsed to.
        /// </summary>
        public bool a()
        {
            return hasColNameHeader;
        }

        public bool K()
        {
            return hasCharset;
        }

        public bool l()
        {
            return colNameHeader;
        }

        public int Q()
        {
            return maxScanRows;
        }

        public string p()
        {
            return charset;
        }

        public string w()
        {
            return delimiter;
        }

        public gEA<RSBItem> c()
        {
            return columns;
        }

        public bool b()
        {
            return fixedLength;
        }

        /// <summary>
        /// checkStr is split into masks. NOEXT matches names with no '.'. Any other mask is tried
        /// as written, then in extension form: ".csv" and "csv" both become "*.csv", and a mask
        /// starting with '*' is left as it is. For example, orders.csv matches the mask CSV.
        /// </summary>
        private static bool MatchesExtension(string filter, string checkStr)
        {
            if (checkStr == null)
            {
                return false;
            }

            string[] masks = LA.oj(checkStr, true, ",");

            for (int index = 0; index < masks.Length; index++)
            {
                string mask = masks[index];

                if (LA.NL(mask, "NOEXT"))
                {
                    if (filter.IndexOf('.') == -1)
                    {
                        return true;
                    }

                    continue;
                }

                if (LA.Tw(mask, filter))
                {
                    return true;
                }

                string extensionMask = mask;

                if (extensionMask != null && extensionMask.Length > 0)
                {
                    char firstChar = extensionMask[0];

                    if (firstChar == '.')
                    {
                        extensionMask = "*" + extensionMask;
                    }
                    else if (firstChar != '*')
                    {
                        extensionMask = "*." + extensionMask;
                    }
                }

                if (LA.Tw(extensionMask, filter))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The section name goes in the first argument of LA.Tw, where MatchesExtension passes its
        /// masks.
        /// </summary>
        private static bool MatchesName(string filename, string filter)
        {
            return (LA.NL(filter, filename) || LA.Tw(filename, filter));
        }

        /// <summary>
        /// Cache entry for one schema path: O is the status (1 found, 2 not found), A is the parsed
        /// schema once v has loaded it, and K is the temporary copy of a remote file.
        /// </summary>
        public sealed class tz : IA
        {
            public readonly int O;
            public LL A;
            public JAE K;

            public tz(int arg)
            {
                this.O = arg;
            }

            public tz(int arg1, LL arg2, JAE arg3)
            {
                this.O = arg1;
                this.A = arg2;
                this.K = arg3;
            }

            public void Ag()
            {
            }
        }
    }
}
