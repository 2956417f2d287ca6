/*
 * Routes a request's text, character runs and values to one writer object per handler. It also
 * holds transform settings loaded from an entry, runs commands that gather rows through a
 * RunScript callback and write them to a document node, and applies a family of row processors to
 * IEntry rows. The handlers expect Start before WriteText, WriteChars, SetValue and Complete, and
 * their subclasses pick a writer by assigning it before calling the base Start, whose null check
 * then keeps it. PagedQueryCommand holds back the first page of rows so column types can be
 * inferred from them before any row is written. Row processors share a RowProcessor base, and each
 * subclass overrides IsEnabled, ObserveRow, BeginRows or the output flags as it needs.
 */
namespace QueryEngine
{
    using System;
    using System.Collections;

    /// <summary>
    /// Forwards each callback to Sink. Start builds a Sink only when none is assigned, so
    /// BufferedRecordHandler and StreamRecordHandler set their own writer first and inherit the
    /// rest of the flow.
    /// </summary>
    internal class RecordHandler : IRequestDefinition
    {
        /// <summary>
        /// Null until Start or a subclass assigns it. Initialize, WriteText, WriteChars, Complete
        /// and GetResult use it without checking, so a sink has to exist before they run.
        /// </summary>
        public zA Sink;

        public RecordHandler()
        {
        }

        public RecordHandler(IDocumentNode node) : base(node)
        {

        }

        public override void Initialize()
        {
            base.Initialize();
            // Hands h, cast to Jk, to the sink after the base setup; Sink has to be assigned by
            // this point.
            this.Sink.e((Jk) this.h);
        }

        public override void WriteText(string text)
        {
            this.Sink.a(text);
        }

        public override void Start(IDocumentNode node)
        {
            // k(node) runs first, and the reads of j.r() and d below come after it.
            this.k(node);
            if (this.Sink == null)
            {
                // When j.r() is 0 a zA is built, otherwise a zs; for example, j.r() of 2 gives a
                // zs, which then also receives j through Nb below.
                this.Sink = j.r() == 0 ? new zA(node) : new zs(node);
            }

            T.t(d);

            // Uses the same test as the sink choice, so Nb(j) reaches either a zs built above or a
            // sink a subclass supplied.
            if (j.r() > 0)
            {
                this.Sink.Nb(j);
            }
        }

        public override void SetValue(object obj)
        {
            // Values that are not ITableSink, null included, are ignored.
            if (obj != null && obj is ITableSink)
            {
                this.Sink.j((Jq) obj);
            }
        }

        public override void Complete()
        {
            // T goes to i before E goes to Nb; the subclasses override Complete to pass T alone.
            this.Sink.i(T);
            this.Sink.Nb(E);
        }

        public override void WriteChars(char[] chars, int index, int count)
        {
            this.Sink.F(chars, index, count);
        }

        public override void Close()
        {
            // Lets Close run even if Start never created a sink.
            if (this.Sink != null)
            {
                this.Sink.e();
            }
        }

        public override string GetResult()
        {
            string result = this.Sink.V();
            return result;
        }
    }

    /// <summary>
    /// Writes through a zb sink instead of the zA or zs that RecordHandler.Start would choose, and
    /// on Complete hands the sink only T, never E.
    /// </summary>
    internal class BufferedRecordHandler : RecordHandler
    {
        public BufferedRecordHandler(IDocumentNode node) : base(node)
        {

        }

        public override void Start(IDocumentNode node)
        {
            // Set before base.Start, whose null check then keeps this zb; base.Start still runs k,
            // T.t and, when j.r() is above 0, Nb.
            this.Sink = new zb(node);
            base.Start(node);
        }

        public override void Complete()
        {
            this.Sink.i(T);
        }
    }

    /// <summary>
    /// Works like BufferedRecordHandler but with a zG sink; Complete again passes only T.
    /// </summary>
    internal class StreamRecordHandler : RecordHandler
    {
        public StreamRecordHandler(IDocumentNode node) : base(node)
        {

        }

        public override void Start(IDocumentNode node)
        {
            // Assigned ahead of base.Start for the same reason as in BufferedRecordHandler.
            this.Sink = new zG(node);
            base.Start(node);
        }

        public override void Complete()
        {
            this.Sink.i(T);
        }
    }

    /// <summary>
    /// Holds request settings (request type, base URL, post data, URL, transform sink flag, output
    /// format) and several path maps and lists. LoadSettings copies from an entry only into fields
    /// that pass a test on their current value: StringHelper.Ev for strings, and S() or j()
    /// returning 0 for lists and maps.
    /// </summary>
    internal class TransformSettings : Jf
    {
        private string requestType = "";
        private string baseUrl = "";
        private string postData = "";
        private bool useTransformSink = false;
        private AliasMap<string, string> elementPaths = new AliasMap<string, string>();
        private AliasMap<string, string> aggregatePaths = new AliasMap<string, string>();
        private AliasMap<string, string> delimitedPaths = new AliasMap<string, string>();
        private Off<string> subRepeatElements = new Off<string>();
        private Off<string> repeatElementXPaths = new Off<string>();
        /// <summary>
        /// Starts as IPD.Xml and can be read or replaced directly by subclasses as well as through
        /// GetFormat and SetFormat.
        /// </summary>
        protected internal IPD Format = IPD.Xml;
        private string reserved = "";
        private AliasMap<string, string> reservedMap = new AliasMap<string, string>();
        public TransformSettings()
        {
        }

        public void SetBaseUrl(string value)
        {
            this.baseUrl = value;
        }

        public string GetRequestType()
        {
            string value = requestType;
            return value;
        }

        public void SetRequestType(string value)
        {
            requestType = value;
        }

        public AliasMap<string, string> GetElementPaths()
        {
            AliasMap<string, string> map = elementPaths;
            return map;
        }

        public AliasMap<string, string> GetAggregatePaths()
        {
            AliasMap<string, string> map = aggregatePaths;
            return map;
        }

        /// <summary>
        /// Passes path first and name second to j, the same order LoadSettings uses for aggregate
        /// entries.
        /// </summary>
        public void AddAggregatePath(string name, string path)
        {
            aggregatePaths.j(path, name);
        }

        public AliasMap<string, string> GetDelimitedPaths()
        {
            AliasMap<string, string> map = delimitedPaths;
            return map;
        }

        /// <summary>
        /// The parameters are declared (path, name) but passed to j as (name, path), which matches
        /// the delimited loop in LoadSettings and is the reverse of AddAggregatePath.
        /// </summary>
        public void AddDelimitedPath(string path, string name)
        {
            delimitedPaths.j(name, path);
        }

        public Off<string> GetSubRepeatElements()
        {
            Off<string> list = subRepeatElements;
            return list;
        }

        public void AddSubRepeatElement(string value)
        {
            subRepeatElements.Add(value);
        }

        public Off<string> GetRepeatElementXPaths()
        {
            Off<string> list = this.repeatElementXPaths;
            return list;
        }

        public void AddRepeatElementXPath(string value)
        {
            this.repeatElementXPaths.Add(value);
        }

        public string GetPostData()
        {
            string value = postData;
            return value;
        }

        public bool UsesTransformSink()
        {
            bool value = useTransformSink;
            return value;
        }

        public IPD GetFormat()
        {
            IPD format = Format;
            return format;
        }

        public void SetFormat(IPD format)
        {
            Format = format;
        }

        public void LoadSettings(IEntry entry)
        {
            // Each scalar setting follows one pattern: it is overwritten only when StringHelper.Ev
            // is true for its current value and false for the entry's value under the lowercase
            // key. Otherwise the current value stays.
            bool skip = !StringHelper.Ev(requestType) || StringHelper.Ev(entry.hA("requesttype"));
            if (!skip)
            {
                requestType = entry.hA("requesttype");
            }

            skip = !StringHelper.Ev(postData) || StringHelper.Ev(entry.hA("postdata"));
            if (!skip)
            {
                postData = entry.hA("postdata");
            }

            skip = !StringHelper.Ev(this.baseUrl) || StringHelper.Ev(entry.hA("baseurl"));
            if (!skip)
            {
                this.baseUrl = entry.hA("baseurl");
            }

            // Ip comes from the base type Jf and is filled from the entry's "url" value by the
            // same rule.
            skip = !StringHelper.Ev(Ip) || StringHelper.Ev(entry.hA("url"));
            if (!skip)
            {
                Ip = entry.hA("url");
            }

            // Skipped once the flag is already true; otherwise an entry value for which Ev is
            // false is parsed by StringHelper.mg with false as the second argument.
            skip = useTransformSink || StringHelper.Ev(entry.hA("usetransformsink"));
            if (!skip)
            {
                useTransformSink = StringHelper.mg(entry.hA("usetransformsink"), false);
            }

            // Repeated values are loaded only while the list's S() returns 0; hQ gives the loop
            // bound for the key, and sQ reads each value by index, keeping entry order.
            skip = !(this.repeatElementXPaths.S() == 0);
            if (!skip)
            {
                int i;
                for (i = 0; i < entry.hQ("repeatelementxpath"); i++)
                {
                    this.repeatElementXPaths.Add(entry.sQ("repeatelementxpath", i));
                }
            }

            skip = !(subRepeatElements.S() == 0);
            if (!skip)
            {
                int i;
                for (i = 0; i < entry.hQ("subrepeatelement"); i++)
                {
                    subRepeatElements.Add(entry.sQ("subrepeatelement", i));
                }
            }

            skip = !(elementPaths.j() == 0);
            if (!skip)
            {
                int i;
                // The loop bound comes from "elementname", and "elementpath" is read at the same
                // index, so the two keys are paired by position, with the path going first to j.
                for (i = 0; i < entry.hQ("elementname"); i++)
                {
                    elementPaths.j(entry.sQ("elementpath", i), entry.sQ("elementname", i));
                }
            }

            skip = !(aggregatePaths.j() == 0);
            if (!skip)
            {
                int i;
                // Here the bound comes from "aggregatepath", and "aggregatename" is read at the
                // matching index.
                for (i = 0; i < entry.hQ("aggregatepath"); i++)
                {
                    aggregatePaths.j(entry.sQ("aggregatepath", i), entry.sQ("aggregatename", i));
                }
            }

            skip = !(delimitedPaths.j() == 0);
            if (!skip)
            {
                int i;
                // Bounded by "delimitedpath", but the name is passed first and the path second, as
                // in AddDelimitedPath.
                for (i = 0; i < entry.hQ("delimitedpath"); i++)
                {
                    delimitedPaths.j(entry.sQ("delimitedname", i), entry.sQ("delimitedpath", i));
                }
            }
        }
    }

    /// <summary>
    /// Discards every callback except WriteChars, whose character runs collect in Buffer, and on
    /// Close writes the gathered text as one value named by ResponseName.
    /// </summary>
    internal class ResponseCollector : IRequestDefinition
    {
        protected internal LogBuffer Buffer = new LogBuffer();
        private bool collectResponse = true;
        public ResponseCollector(IDocumentNode node) : base(node)
        {

        }

        public override void WriteText(string text)
        {

        }

        public override void Start(IDocumentNode node)
        {

        }

        public override void SetValue(object obj)
        {

        }

        public override void Complete()
        {

        }

        public override void WriteChars(char[] chars, int index, int count)
        {
            // Each run becomes a new string of count characters starting at index, appended in
            // arrival order.
            Buffer.B(new string(chars, index, count));
        }
        public override void Close()
        {
            bool skip = !collectResponse;
            if (!skip)
            {
                // The calls run in a fixed sequence: hl(true) on the entry from hf(), the Nl write
                // of Buffer.o() under ResponseName, then hh().
                exf.hf().hl(true);
                exf.Nl(ResponseName, Buffer.o());
                exf.hh();
            }
        }

        /// <summary>
        /// Static and writable, so changing it alters the value name used by the Close of every
        /// ResponseCollector.
        /// </summary>
        public static string ResponseName = "response";
    }

    /// <summary>
    /// Runs innerBuilder through node.Jh with itself as the runner, so each row reported back
    /// arrives in RunScript and is kept in rows. Afterwards it writes an affected-row entry
    /// followed by each collected row.
    /// </summary>
    internal class UpdateCommand : IStatementBuilder, IScriptRunner

    {
        private readonly bool assumeOneRow;
        private IStatementBuilder innerBuilder;
        private Off<IEntry> rows;
        public void SetStatement(IDocumentNode node)
        {
            // node.hP() and the new session entry go through StringHelper.SH, and the entry is
            // marked FromRecordsAffected "true" before node.Jh runs the inner builder with it.
            IEntry entry = ConfigurationFactory.CreateSession();
            StringHelper.SH(node.hP(), entry, false);
            entry.sh("FromRecordsAffected", "true");
            node.Jh(innerBuilder, entry, this);
            // Writes rows.S() unless assumeOneRow is set and rows.S() is 0, in which case 1 is
            // written. With assumeOneRow, 0 rows give 1 and 3 rows give 3; without it, 0 rows give
            // 0.
            if (!this.assumeOneRow || rows.S() != 0)
            {
                WriteAffectedRows(node, rows.S());
            }
            else
            {
                WriteAffectedRows(node, 1);
            }

            // Rows follow the count entry, in the order RunScript received them.
            UpdateCommand.WriteRows(node, rows);
        }

        /// <summary>
        /// Each entry goes through IIz.x into the node's hf() entry and is closed with hh(), giving
        /// one output per row; the enumerator is disposed even if a write throws.
        /// </summary>
        public static void WriteRows(IDocumentNode node, Off<IEntry> list)
        {
            ItemEnumerator<IEntry> enumerator = list.d();
            try
            {
                while (enumerator.MoveNext())
                {
                    IEntry entry = enumerator.get_Current();
                    IIz.x(entry, node.hf());
                    node.hh();
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }

        public static void WriteAffectedRows(IDocumentNode node, int count)
        {
            IEntry entry = node.hf();
            // string.Concat renders the count as text, so 3 is written as "3" under
            // "@affectedrows".
            entry.sh("@affectedrows", string.Concat(count));
            node.hh();
        }

        /// <summary>
        /// Always returns null; the work happens in SetStatement.
        /// </summary>
        public string GetStatement()
        {
            string statement = null;
            return statement;
        }

        /// <summary>
        /// Called back by node.Jh for each row; rows are kept in arrival order.
        /// </summary>
        public void RunScript(IEntry entry)
        {
            rows.Add(entry);
        }
    }

    /// <summary>
    /// Refreshes through JwtSettings and writes the resulting access token, refresh token and
    /// expiry as one output.
    /// </summary>
    internal class TokenRefreshCommand : IStatementBuilder
    {
        public string GetStatement()
        {
            string statement = null;
            return statement;
        }

        public void SetStatement(IDocumentNode node)
        {
            JwtSettings settings = JwtSettings.oX(node);
            // The order is fixed: Io("refresh") on the settings, the WriteResult hook, Ihs.t, then
            // WriteTokens. The hook therefore sees the settings before Ihs.t runs, and WriteTokens
            // sees them after.
            settings.Io("refresh");
            this.WriteResult(node, settings);
            Ihs.t(settings, node, true, 0);
            this.WriteTokens(node, settings);
        }

        /// <summary>
        /// Empty hook for subclasses; it runs before Ihs.t.
        /// </summary>
        public virtual void WriteResult(IDocumentNode node, JwtSettings settings)
        {

        }

        public virtual void WriteTokens(IDocumentNode node, JwtSettings settings)
        {
            node.Nl("OAuthAccessToken", settings.M());
            node.Nl("OAuthRefreshToken", settings.te());
            // string.Concat turns the tI() value into text; all three values go into a single
            // output closed by hh().
            node.Nl("ExpiresIn", string.Concat(settings.tI()));
            node.hh();
        }
    }

    /// <summary>
    /// Gathers rows through RunScript from the builder that CreateQueryCommand returns and keeps
    /// the first page in pendingRows so column types can be inferred from it. Once pageSize rows
    /// have arrived, the schema is written once and later rows are written directly.
    /// </summary>
    internal abstract class PagedQueryCommand : IStatementBuilder, IScriptRunner
    {
        private Off<IEntry> pendingRows;
        private int pageSize;
        private int rowCount;
        private IDocumentNode document;
        private bool schemaWritten;
        private string tableName;
        /// <summary>
        /// Supplies the builder that node.DP runs with this object as the row callback.
        /// </summary>
        public abstract IStatementBuilder CreateQueryCommand();
        public void SetStatement(IDocumentNode node)
        {
            ColumnCheck query = (ColumnCheck) node.hb("query");
            ConnectionBase connection = (ConnectionBase) node.hb("connection");
            // Without a "query" item the table name comes from the node's "TableName" value;
            // otherwise it comes from query.U().vT().
            tableName = query == null ? node.hI("TableName") : query.U().vT();
            schemaWritten = false;
            document = node;
            pendingRows = new Off<IEntry>();
            // Page size comes from the connection's PageSize setting, with 100 passed as the
            // fallback argument.
            pageSize = connection.GetIntSetting("PageSize", 100);
            // When the rows@next value fails the Ev test, rowCount starts at pageSize + 1, so
            // every row is written as it arrives. The first Flush finds pendingRows empty, so
            // WriteSchema adds no column definitions.
            bool isEmpty = StringHelper.Ev(node.hI("rows@next"));
            if (!isEmpty)
            {
                rowCount = pageSize + 1;
                node.DP(CreateQueryCommand(), node.hP(), this, null);
            }
            else
            {
                // Trace with pageSize 100 and 250 rows: rows 1 to 100 are buffered, and row 101
                // finds rowCount at 100 and triggers Flush. That Flush writes the schema from the
                // 100 buffered rows, then those rows, then row 101, and the remaining rows are
                // written directly. The Flush after DP then has nothing left. With 30 rows, all
                // are buffered and this final Flush writes the schema and the rows.
                rowCount = 0;
                node.DP(CreateQueryCommand(), node.hP(), this, null);
                this.Flush();
            }
        }

        public string GetStatement()
        {
            string statement = null;
            return statement;
        }

        /// <summary>
        /// Rows are buffered while rowCount is below pageSize. After that, each call flushes
        /// whatever is pending before writing the new row, so output order matches arrival order.
        /// </summary>
        public void RunScript(IEntry entry)
        {
            if (rowCount >= pageSize)
            {
                this.Flush();
                this.WriteRow(entry);
            }
            else
            {
                pendingRows.Add(entry);
            }

            rowCount++;
        }

        /// <summary>
        /// Does its work only on the first call per SetStatement. Every name and value of every
        /// pending row is fed to a yyf detector, then one ColumnDefinition is written per name that
        /// detector.d().d() yields, skipping names mK-matched to "rows@next".
        /// </summary>
        private void WriteSchema()
        {
            if (!schemaWritten)
            {
                yyf detector = new yyf();
                ItemEnumerator<IEntry> enumerator = pendingRows.d();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IEntry entry = enumerator.get_Current();
                        string[] names = entry.hO();
                        int i;
                        for (i = 0; i < names.Length; i++)
                        {
                            string name = names[i];
                            detector.H(name, entry.hA(name));
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable) enumerator).Dispose();
                    }
                }

                int ordinal = 0;
                ItemEnumerator<string> nameEnumerator = detector.d().d();
                try
                {
                    while (nameEnumerator.MoveNext())
                    {
                        string name = nameEnumerator.get_Current();
                        bool isNextLink = StringHelper.mK(name, "rows@next");
                        if (!isNextLink)
                        {
                            // Ordinals count only written columns, starting at 0, so a skipped
                            // rows@next name leaves no gap; the table name fills both table slots
                            // and the column name fills both name slots.
                            IIz.q(document, new ColumnDefinition(ordinal++, tableName,
                                tableName, name, name,
                                SchemaUtil.a(detector.d(name)), detector.q(name)));
                        }
                    }
                }
                finally
                {
                    if (nameEnumerator != null)
                    {
                        ((IDisposable) nameEnumerator).Dispose();
                    }
                }
            }

            // Set outside the check, so later Flush calls skip schema work even when the first one
            // had no rows to inspect.
            schemaWritten = true;
        }

        private void Flush()
        {
            this.WriteSchema();
            this.WritePendingRows();
        }

        private void WritePendingRows()
        {
            ItemEnumerator<IEntry> enumerator = pendingRows.d();
            try
            {
                while (enumerator.MoveNext())
                {
                    IEntry entry = enumerator.get_Current();
                    this.WriteRow(entry);
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }

            // Cleared so a later Flush does not write these rows again.
            pendingRows.Clear();
        }

        private void WriteRow(IEntry entry)
        {
            // Each row becomes one output: hY(null), hl(true), the row's hm() through hT and its
            // hZ() through hO on the node's hf() entry, then hh().
            document.hf().hY(null);
            document.hf().hl(true);
            document.hf().hT(entry.hm());
            document.hf().hO(entry.hZ());
            document.hh();
        }
    }

    internal class EmptyHelper
    {
        public EmptyHelper()
        {
        }
    }

    /// <summary>
    /// Appends its parameters to baseUrl as a query string.
    /// </summary>
    internal class QueryStringBuilder
    {
        private readonly string baseUrl;
        private bool encodeValues;
        private AliasMap<string, string> parameters;
        public override string ToString()
        {
            // With no parameters the base URL comes back unchanged.
            bool hasParameters = !(parameters.j() == 0);
            if (!hasParameters)
            {
                return baseUrl;
            }
            
            bool first;
            TextBuilder builder = new TextBuilder(baseUrl);
            IValueHolder keys = parameters.q();
            // The first separator is "&" when baseUrl already contains "?", otherwise "?". For
            // example, base "items" with a=1 and b=2 gives "items?a=1&b=2", and base "items?x=0"
            // gives "items?x=0&a=1&b=2", with pairs in the order the keys enumerate.
            builder.Ys(baseUrl.Contains("?") ? "&" : "?");
            for (first = true; keys.YK(); )
            {
                string key = (string) keys.Yg();
                string value = parameters.U(key);
                // The first pair gets no "&" because the separator was written above.
                if (first)
                {
                    first = false;
                }
                else
                {
                    builder.Ys("&");
                }

                builder.Ys(key);
                builder.Ys("=");
                // Keys are written as they are; values go through StringHelper.Eo only when
                // encodeValues is set.
                builder.Ys(encodeValues ? StringHelper.Eo(value) : value);
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Forwards callbacks to an XmlLoader created in Start, passing list-valued members as a single
    /// element when the list holds one item and as the whole list otherwise. Close stores
    /// ColumnWriter.V() into N.
    /// </summary>
    internal class ColumnWriterHandler : IRequestDefinition
    {
        public XmlLoader ColumnWriter;
        public ColumnWriterHandler()
        {
        }

        public ColumnWriterHandler(IDocumentNode node) : base(node)
        {

        }

        public override void Start(IDocumentNode node)
        {
            // A new loader is built on every Start and configured with x(true) and C(false) before
            // k(node) runs.
            ColumnWriter = new XmlLoader(node);
            ColumnWriter.x(true);
            ColumnWriter.C(false);
            k(node);
            // One item goes through y as d.PQ(0); any other count, zero included, goes through i
            // as the list.
            if (d.S() == 1)
            {
                ColumnWriter.y(d.PQ(0));
            }
            else
            {
                ColumnWriter.i(d);
            }

            ColumnWriter.V(j);
            ColumnWriter.d(q);
        }

        public override void SetValue(object obj)
        {
            // Only TableSinkBase values reach the loader; anything else is ignored.
            if (obj != null && obj is TableSinkBase)
            {
                ColumnWriter.W((TableSinkBase) obj);
            }
        }

        public override void WriteText(string text)
        {
            ColumnWriter.r(text);
        }

        public override void Complete()
        {
            // Same single-versus-list split as in Start, applied to T, with E and true passed
            // along.
            if (T.S() == 1)
            {
                ColumnWriter.e(E, T.PQ(0), true);
            }
            else
            {
                ColumnWriter.t(E, T, true);
            }
        }

        public override void WriteChars(char[] chars, int index, int count)
        {
            ColumnWriter.p(new string(chars, index, count));
        }

        public override void Close()
        {
            // N takes ColumnWriter.V() before p() is called on the loader.
            N = ColumnWriter.V();
            if (ColumnWriter != null)
            {
                ColumnWriter.p();
            }
        }
    }

    /// <summary>
    /// Forwards callbacks to a yMP writer created in Start and also implements Jq itself. Complete
    /// configures the writer from T, d, j and E, and CountRow adds one to N for each counted row.
    /// </summary>
    internal class ValueWriterHandler : IRequestDefinition, Jq
    {
        public yMP ValueWriter;
        public ValueWriterHandler()
        {
        }

        public ValueWriterHandler(IDocumentNode node) : base(node)
        {

        }

        public override void WriteText(string text)
        {
            ValueWriter.p(text);
        }

        public override void Start(IDocumentNode node)
        {
            // The writer is created before k(node) runs, whereas RecordHandler calls k first.
            ValueWriter = new yMP(node);
            k(node);
        }

        public override void SetValue(object obj)
        {
            // Only Jq values are passed on; null and other types are ignored.
            if (obj != null && obj is Jq)
            {
                ValueWriter.y((Jq) obj);
            }
        }

        public override void Complete()
        {
            // T.t(d) runs before T is read, then j goes to NP and E goes to NK. A one-item T is
            // passed through L as T.PQ(0), and any other count goes through Ng as the list.
            T.t(d);
            ValueWriter.NP(j);
            ValueWriter.NK(E);
            if (T.S() == 1)
            {
                ValueWriter.L(T.PQ(0));
            }
            else
            {
                ValueWriter.Ng(T);
            }
        }

        public override void WriteChars(char[] chars, int index, int count)
        {
            ValueWriter.n(new string(chars, index, count));
        }

        public override void Close()
        {
            if (ValueWriter != null)
            {
                ValueWriter.wb();
            }
        }

        /// <summary>
        /// Adds one to N and calls node.hh() for each counted row.
        /// </summary>
        public void CountRow(IDocumentNode node)
        {
            N++;
            node.hh();
        }
    }

    /// <summary>
    /// Forwards callbacks to a yMC writer that Start creates only when none is set, so subclasses
    /// can supply a yMh or yMI first; Complete passes T and then E.
    /// </summary>
    internal class TextWriterHandler : IRequestDefinition
    {
        public yMC TextWriter;
        public TextWriterHandler()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void WriteText(string text)
        {
            TextWriter.p(text);
        }

        public override void Start(IDocumentNode node)
        {
            // k(node) and T.t(d) run on every Start, before the writer is created.
            k(node);
            T.t(d);
            if (TextWriter == null)
            {
                TextWriter = new yMC(node);
            }
        }

        public override void SetValue(object obj)
        {
            // Forwarded only when obj is an IDataStream.
            if (obj != null && obj is IDataStream)
            {
                TextWriter.y((Jq) obj);
            }
        }

        public override void Complete()
        {
            TextWriter.Ng(T);
            TextWriter.NK(E);
        }

        public override void WriteChars(char[] chars, int index, int count)
        {
            TextWriter.M(chars, index, count);
        }

        public override void Close()
        {
            if (TextWriter != null)
            {
                TextWriter.wb();
            }
        }
    }

    /// <summary>
    /// Uses a yMh writer and passes only T on Complete.
    /// </summary>
    internal class MappedTextWriterHandler : TextWriterHandler
    {
        public MappedTextWriterHandler()
        {
        }

        public override void Start(IDocumentNode node)
        {

            // Assigned before base.Start so the base keeps it instead of making a yMC.
            if (TextWriter == null)
            {
                TextWriter = new yMh(node);
            }

            base.Start(node);
        }

        public override void Complete()
        {
            TextWriter.Ng(T);
        }
    }

    /// <summary>
    /// Uses a yMI writer and otherwise behaves like MappedTextWriterHandler.
    /// </summary>
    internal class StreamedTextWriterHandler : TextWriterHandler
    {
        public StreamedTextWriterHandler()
        {
        }

        public override void Start(IDocumentNode node)
        {

            // Assigned before base.Start for the same reason as in MappedTextWriterHandler.
            if (TextWriter == null)
            {
                TextWriter = new yMI(node);
            }

            base.Start(node);
        }

        public override void Complete()
        {
            TextWriter.Ng(T);
        }
    }

    /// <summary>
    /// Base for the row processors: subclasses must supply ProcessRow. BeginRows, Initialize and
    /// ObserveRow do nothing, IsEnabled returns true, and the two output flags return the values
    /// given to the constructor.
    /// </summary>
    internal abstract class RowProcessor : IPX
    {
        private bool hasPendingOutput;
        private bool isEmptyOutput;
        public abstract void ProcessRow(IEntry row);
        /// <summary>
        /// Both flags default to false.
        /// </summary>
        public RowProcessor() : this(false, false)
        {

        }

        public RowProcessor(bool hasPendingOutput, bool isEmptyOutput)
        {
            this.hasPendingOutput = hasPendingOutput;
            this.isEmptyOutput = isEmptyOutput;
        }

        public virtual void BeginRows(IDocumentNode node)
        {

        }

        public virtual void Initialize(IDocumentNode node)
        {

        }

        public virtual void ObserveRow(IEntry row)
        {

        }

        public virtual bool IsEnabled()
        {
            bool result = true;
            return result;
        }

        public virtual bool HasPendingOutput()
        {
            bool result = hasPendingOutput;
            return result;
        }

        public virtual bool IsEmptyOutput()
        {
            bool result = isEmptyOutput;
            return result;
        }
    }

    /// <summary>
    /// Maps each row onto a mirror column layout that is set up from the first processed row and
    /// reused for every row after it.
    /// </summary>
    internal class MirrorRowProcessor : RowProcessor
    {
        private ConnectionParams indexMap;
        private IDocumentNode document;
        private bool mirrored;
        private string tableName;
        private ColumnSet columns = new ColumnSet();
        public override void Initialize(IDocumentNode node)
        {
            // Initialize also resets mirrored, so the setup in ProcessRow runs again after each
            // Initialize.
            tableName = node.hI("transform:tableName");
            columns = ConnectionHelper.F(node, tableName);
            document = node;
            indexMap = new ConnectionParams();
            mirrored = false;
        }

        public override void ProcessRow(IEntry row)
        {
            if (!mirrored)
            {
                // Runs once per Initialize: ConnectionHelper.i receives the first row's hm() as
                // ConnectionParams, the table's columns, document.hP(), indexMap and
                // "other:mirror".
                ConnectionHelper.i((ConnectionParams) row.hm(), columns, document.hP(), indexMap, "other:mirror");
                mirrored = true;
            }

            // Every row, the first included, then goes through ConnectionHelper.y with its hm(),
            // its hZ() and the shared indexMap.
            ConnectionHelper.y((ConnectionParams) row.hm(), (NodeList) row.hZ(), indexMap);
        }
        public MirrorRowProcessor()
        {
        }
    }

    /// <summary>
    /// When the "header" setting is on, turns the first processed row into a column map and
    /// attaches that map to each row. Names are lower-cased unless "transform:respectcase" is set,
    /// and repeated names are made unique by appending a counter.
    /// </summary>
    internal class HeaderRowProcessor : RowProcessor
    {
        protected internal bool padRows;
        private bool hasHeader;
        private bool pushDummy;
        private bool headerRead;
        private ConnectionParams columnMap;
        private ConnectionParams nameCounts;
        private bool respectCase;
        public override void Initialize(IDocumentNode node)
        {
            // Each setting goes through StringHelper.mg with false as the second argument, and
            // padRows is reset to false on every Initialize.
            hasHeader = StringHelper.mg(node.hI("header"), false);
            pushDummy = StringHelper.mg(node.hI("transform:pushdummy"), false);
            columnMap = new ConnectionParams();
            nameCounts = new ConnectionParams();
            padRows = false;
            respectCase = StringHelper.mg(node.hI("transform:respectcase"), false);
        }

        public override void ProcessRow(IEntry row)
        {
            // Once columnMap holds entries, later rows only clear headerRead and pushDummy, so
            // headerRead is true only from the call that built the map until the next ProcessRow.
            if (!(columnMap.r() == 0))
            {
                headerRead = false;
                pushDummy = false;
            }
            else
            {
                headerRead = true;
                int ordinal = 0;
                // rows@next is placed at ordinal 0 directly, bypassing AddColumn, so it is neither
                // lower-cased nor entered in nameCounts; header values start at ordinal 1.
                columnMap.S("rows@next", ordinal++);
                System.Collections.IEnumerator enumerator = row.hZ().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        object current = enumerator.Current;
                        object value = current;
                        if (value != null && value is string)
                        {
                            // String values go through StringHelper.ML and then Mo before they are
                            // tested and used as names.
                            value = StringHelper.Mo(StringHelper.ML((string) value));
                        }

                        if (value == null ||
                            (value is string && ((string) value).Length == 0))
                        {
                            // Null or zero-length values take their name from GetEmptyValue, so
                            // repeated empty headers pass through the same duplicate handling in
                            // AddColumn.
                            this.AddColumn(this.GetEmptyValue(ordinal), ordinal++);
                        }
                        else if (value is NodeList)
                        {
                            // A NodeList contributes one column per item, each taking the next
                            // ordinal.
                            System.Collections.IEnumerator innerEnumerator =
                                ((NodeList) value).GetEnumerator();
                            try
                            {
                                while (innerEnumerator.MoveNext())
                                {
                                    object name = innerEnumerator.Current;
                                    this.AddColumn((string) name, ordinal++);
                                }
                            }
                            finally
                            {
                                System.IDisposable innerDisposable = innerEnumerator as System.IDisposable;
                                if (innerDisposable != null)
                                {
                                    innerDisposable.Dispose();
                                }
                            }
                        }
                        else
                        {
                            this.AddColumn((string) value, ordinal++);
                        }
                    }
                }
                finally
                {
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
            }

            // Padding runs only when padRows is set; it adds columns from index columnMap.r()
            // through the row's hZ().Count inclusive, each named by GetPaddingName.
            if (columnMap.r() <= row.hZ().Count && padRows)
            {
                int i = columnMap.r();

                for (; i <= row.hZ().Count; i++)
                {
                    this.AddColumn(this.GetPaddingName(i), i);
                }
            }

            // Every row, header or not, gets the same columnMap through hT.
            row.hT(columnMap);
        }

        protected internal virtual string GetPaddingName(int index)
        {
            string name = null;
            return name;
        }

        /// <summary>
        /// Duplicate detection ignores case because nameCounts keys are always lower-cased, even
        /// with respectCase on. Trace of "Id", "id", "id" without respectCase: "id" goes to 1, then
        /// "id1" to 2, then "id2" to 3. A later literal "id1" then finds a count of 2 and becomes
        /// "id12".
        /// </summary>
        private void AddColumn(string name, int ordinal)
        {
            if (!respectCase)
            {
                name = name.ToLower();
            }

            if (nameCounts.ContainsKey(name.ToLower()))
            {
                int count = (int) nameCounts.S(name.ToLower());
                string uniqueName = this.MakeUniqueName(name, count);
                columnMap.S(uniqueName, ordinal);
                nameCounts.S(name.ToLower(), count + 1);
                nameCounts.S(uniqueName.ToLower(), count + 1);
            }
            else
            {
                columnMap.S(name, ordinal);
                nameCounts.S(name.ToLower(), 1);
            }
        }

        private string MakeUniqueName(string name, int count)
        {
            // string.Concat joins name and count with nothing between them, so "id" and 2 give
            // "id2".
            string uniqueName = string.Concat(name, count);
            return uniqueName;
        }

        protected internal virtual string GetEmptyValue(int index)
        {
            string value = "";
            return value;
        }

        /// <summary>
        /// Enabled only when the "header" setting was true at Initialize.
        /// </summary>
        public override bool IsEnabled()
        {
            bool result = hasHeader;
            return result;
        }

        /// <summary>
        /// Both output flags report headerRead, so they are true only right after the call that
        /// built the map.
        /// </summary>
        public override bool IsEmptyOutput()
        {
            bool result = headerRead;
            return result;
        }

        public override bool HasPendingOutput()
        {
            bool result = headerRead;
            return result;
        }

        public override void BeginRows(IDocumentNode node)
        {
            // pushDummy stays true only until a ProcessRow call finds the map already built. While
            // it is true, a NodeList of "a" strings, one per columnMap entry including rows@next,
            // goes to the node's hf() entry through hO.
            if (pushDummy)
            {
                NodeList dummyRow = new NodeList();
                int i;
                for (i = 0; i < columnMap.Count; i++)
                {
                    dummyRow.Add("a");
                }

                node.hf().hO(dummyRow);
            }
        }
        public HeaderRowProcessor()
        {
        }
    }

    /// <summary>
    /// Initialize collects the columns of the "tablename" table whose "iscurrency" property passes
    /// StringHelper.mg. ProcessRow then replaces each such value for which Ev is false with IIz.o
    /// of that value.
    /// </summary>
    internal class ColumnFormatProcessor : RowProcessor
    {
        private Off<string> currencyColumns = new Off<string>();
        public override void Initialize(IDocumentNode node)
        {
            ColumnDefinition[] columns = ConnectionHelper.U(node, node.hI("tablename"));
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                ColumnDefinition column = columns[i];
                bool isCurrency = StringHelper.mg(column.vh("iscurrency"), false);
                if (isCurrency)
                {
                    currencyColumns.Add(column.H());
                }
            }
        }

        public override void ProcessRow(IEntry row)
        {
            ItemEnumerator<string> enumerator = currencyColumns.d();
            try
            {
                while (enumerator.MoveNext())
                {
                    string column = enumerator.get_Current();
                    string value = row.hA(column);
                    bool isEmpty = StringHelper.Ev(value);
                    if (!isEmpty)
                    {
                        row.sh(column, IIz.o(row.hA(column)));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Initialize collects the columns of the "tablename" table whose G() is 7, 8 or 15. For each
    /// row, every such value for which Ev is false is replaced with StringHelper.Sw(value, "%",
    /// "").
    /// </summary>
    internal class PercentStripProcessor : RowProcessor
    {
        private Off<string> percentColumns = new Off<string>();
        public override void Initialize(IDocumentNode node)
        {
            ColumnDefinition[] columns = ConnectionHelper.U(node, node.hI("tablename"));
            int i;
            for (i = 0; i < columns.Length; i++)
            {
                ColumnDefinition column = columns[i];
                int dataType = column.G();
                bool skip = dataType != 7 && dataType != 8 && dataType != 15;
                if (!skip)
                {
                    percentColumns.Add(column.H());
                }
            }
        }

        public override void ProcessRow(IEntry row)
        {
            ItemEnumerator<string> enumerator = percentColumns.d();
            try
            {
                while (enumerator.MoveNext())
                {
                    string column = enumerator.get_Current();
                    string value = row.hA(column);
                    bool isEmpty = StringHelper.Ev(value);
                    if (!isEmpty)
                    {
                        row.sh(column, StringHelper.Sw(value, "%", ""));
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable) enumerator).Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Fills columns from text held in another column. A column whose "other:isInsideAggregate"
    /// property is set is recorded with a source column and property name taken from it, and each
    /// row's source value is loaded into JsonWriter to supply the target value.
    /// </summary>
    internal class JsonColumnProcessor : RowProcessor
    {
        internal JsonLoader JsonWriter;
        public override void Initialize(IDocumentNode node)
        {
            ReaderFactory factory = new ReaderFactory();
            // One JsonLoader is built per Initialize and reused for every row.
            JsonWriter = new JsonLoader(factory.W());
            JsonWriter.z(false);
            ColumnDefinition[] columns = ConnectionHelper.F(node, node.hI("TableName")).o();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnDefinition column = columns[i];
                bool isEmpty = StringHelper.Ev(column.vh("other:isInsideAggregate"));
                if (!isEmpty)
                {
                    // parts[0] names the source column and parts[1] the property read from it;
                    // each mapping is stored as target name, source, property.
                    string[] parts = StringHelper.mv(column.vh("other:isInsideAggregate"), "_");
                    string sourceColumn = parts[0];
                    string property = parts[1];
                    this.jsonColumns.Add(new string[]{column.H(), sourceColumn, property});
                }
            }
        }

        public override void ProcessRow(IEntry row)
        {
            string[] mapping;
            for (int i = 0; i < this.jsonColumns.o(); i++)
            {
                mapping = this.jsonColumns.o(i);
                bool isEmpty = StringHelper.Ev(row.hA(mapping[1]));
                if (!isEmpty)
                {
                    // The source text goes into JsonWriter with "/json", and the target column
                    // receives the property named in the mapping, read from the first item of
                    // JsonWriter.i().
                    JsonWriter.Ib(row.hA(mapping[1]), "/json");
                    row.sh(mapping[0], JsonWriter.i().PQ(0).hA(mapping[2]));
                }
            }
        }

        public override bool IsEnabled()
        {
            // Enabled only when jsonColumns.o() is not 0.
            bool result = !(this.jsonColumns.o() == 0);
            return result;
        }
        protected internal ConstraintStateList<string[]> jsonColumns = new ConstraintStateList<string[]>();
        public JsonColumnProcessor()
        {
        }
    }

    /// <summary>
    /// Infers a column schema from up to RowScanDepth observed rows. Each processed row's named
    /// values feed a yyf type detector and record name-to-ordinal mappings in both directions.
    /// BeginRows then writes one column description per name, preceded by a string primary key
    /// column when PrimaryKey is set.
    /// </summary>
    internal class ColumnSchemaProcessor : RowProcessor
    {
        private bool orderByOrdinal;
        private yyf typeDetector;
        private AliasMap<int, string> namesByOrdinal;
        private int rowScanDepth;
        private int rowsScanned;
        private string tableName;
        private string primaryKey;
        private bool useSimpleNames;
        private string typeDetectionScheme;
        private AliasMap<string, int> ordinalsByName;

        /// <summary>
        /// Starts with HasPendingOutput false and IsEmptyOutput true.
        /// </summary>
        public ColumnSchemaProcessor() : base(false, true)
        {

        }

        public override void Initialize(IDocumentNode node)
        {
            // All state is rebuilt here, so each Initialize starts a new scan; a culture for which
            // Ev is false is handed to the detector through i.
            typeDetector = new yyf();
            typeDetector.U(StringHelper.mg(node.hI("PercentageToDecimal"), false));
            rowScanDepth = StringHelper.S(node.hI("RowScanDepth"), 100);
            rowsScanned = 0;
            tableName = node.hI("TableName");
            useSimpleNames = StringHelper.mg(node.hI("UseSimpleNames"), false);
            primaryKey = StringHelper.mH(node.hI("PrimaryKey"), "");
            typeDetectionScheme = node.hI("TypeDetectionScheme");
            namesByOrdinal = new AliasMap<int, string>();
            ordinalsByName = new AliasMap<string, int>();
            string culture = node.hI("culture");
            bool isEmpty = StringHelper.Ev(culture);
            if (!isEmpty)
            {
                typeDetector.i(culture);
            }
        }

        public override void ObserveRow(IEntry row)
        {
            rowsScanned++;
        }

        public override void ProcessRow(IEntry row)
        {
            string[] names = row.hO();
            int i;
            string name;
            int ordinal;
            for (i = 0; i < names.Length; i++)
            {
                name = names[i];
                // Only names that are keys of hm() and fail the Ev test are used. A later row with
                // the same name overwrites both mappings, while its value still reaches the
                // detector.
                bool skip = !row.hm().ContainsKey(name) || StringHelper.Ev(name);
                if (!skip)
                {
                    ordinal = (int) row.hm()[name];
                    ordinalsByName.j(name, ordinal);
                    namesByOrdinal.j(ordinal, name);
                    typeDetector.H(name, row.hA(name));
                }
            }
        }

        public override bool IsEnabled()
        {
            // With RowScanDepth 100 this holds through 100 observed rows and fails from the 101st.
            bool result = rowsScanned <= rowScanDepth;
            return result;
        }

        public override void BeginRows(IDocumentNode node)
        {
            // The node's current hf() entry is processed first when its hZ() holds items, so its
            // values also count toward the schema.
            bool skip = node.hf().hZ().Count <= 0;
            if (!skip)
            {
                this.ProcessRow(node.hf());
            }

            skip = StringHelper.Ev(primaryKey);
            if (!skip)
            {
                // When primaryKey fails the Ev test, a yyr column typed "string" is written for it
                // before any other column.
                yyr keyColumn = new yyr(primaryKey);
                keyColumn.k("string");
                this.WriteColumn(node, keyColumn, 1);
            }

            // In the ordinal branch, names are looked up for i from 0 to namesByOrdinal.j() - 1
            // and written with i as the ordinal. Otherwise the detector's names, after
            // StringHelper.CK, are written with the ordinals recorded in ordinalsByName. Both
            // branches skip rows@next and the primary key.
            skip = !orderByOrdinal;
            if (!skip)
            {
                int i;
                for (i = 0; i < namesByOrdinal.j(); i++)
                {
                    string name = namesByOrdinal.U(i);
                    skip = StringHelper.mK(name, "rows@next") || StringHelper.mK(name, primaryKey) || name == null;
                    if (!skip)
                    {
                        this.WriteColumn(node, typeDetector.B().U(name), i);
                    }
                }
            }
            else
            {
                string[] names = StringHelper.CK(typeDetector.d().p());
                int i;
                for (i = 0; i < names.Length; i++)
                {
                    string name = names[i];
                    skip = StringHelper.mK(name, "rows@next") || StringHelper.mK(name, primaryKey);
                    if (!skip)
                    {
                        this.WriteColumn(node, typeDetector.B().U(name), ordinalsByName.U(name));
                    }
                }
            }
        }

        private void WriteColumn(IDocumentNode node, yyr column, int ordinal)
        {
            node.hf().hY(null);
            // A "none" TypeDetectionScheme forces "string"; otherwise the detected type name is
            // used, with "unknown" later mapped to "string" and "currency" to "decimal" plus
            // other:iscurrency.
            string typeName = StringHelper.mK(typeDetectionScheme, "none") ? "string" : column.k();
            string columnName = useSimpleNames ? StringHelper.ME(column.V()) : column.V();
            // A column matching primaryKey is written with ordinal 1 and IsKey "true", whatever
            // ordinal was passed in.
            bool isKey = StringHelper.mK(columnName, primaryKey);
            if (isKey)
            {
                node.Nl("ColumnName", columnName);
                ordinal = 1;
                node.Nl("IsKey", "true");
            }
            else
            {
                node.Nl("IsKey", "false");
            }

            node.Nl("Ordinal", string.Concat(ordinal));
            node.Nl("other:Ordinal", string.Concat(ordinal));
            node.Nl("ColumnName", columnName);
            node.Nl("TableName", tableName);
            // other:internalname keeps column.V() even when useSimpleNames changes ColumnName.
            node.Nl("other:internalname", column.V());
            bool matches = TextUtil.e(typeName, "unknown");
            if (matches)
            {
                typeName = "string";
            }
            else
            {
                matches = TextUtil.e(typeName, "currency");
                if (matches)
                {
                    typeName = "decimal";
                    node.Nl("other:iscurrency", "true");
                }
            }

            node.Nl("DataTypeName", typeName);
            node.Nl("IsReadOnly", "false");
            node.Nl("Description", "autogenerated.");
            node.hh();
        }
    }

    /// <summary>
    /// Reports whether the last observed row had no names, so empty rows can be left out unless
    /// "showemptyrows" is set; it changes no rows.
    /// </summary>
    internal class EmptyRowsProcessor : RowProcessor
    {
        protected internal bool lastRowEmpty;
        protected internal bool showEmptyRows;
        public EmptyRowsProcessor() : base(true, true)
        {

        }

        public override void Initialize(IDocumentNode node)
        {
            showEmptyRows = StringHelper.mg(node.hI("showemptyrows"), false);
        }

        public override void ObserveRow(IEntry row)
        {
            // Only the most recent row counts: a row whose hO() is empty sets the flag, and any
            // other row clears it.
            lastRowEmpty = row.hO().Length == 0;
        }

        public override void ProcessRow(IEntry row)
        {

        }

        public override bool IsEnabled()
        {
            // True for an empty last row when showemptyrows is off; IsEmptyOutput returns the same
            // value.
            bool result = lastRowEmpty && !showEmptyRows;
            return result;
        }

        public override bool IsEmptyOutput()
        {
            bool result = this.IsEnabled();
            return result;
        }
    }

    /// <summary>
    /// Tracks the key of the last processed row and, when more pages are expected, writes the next
    /// page's URL to the node's "pageprovider".
    /// </summary>
    internal class PagingProcessor : RowProcessor
    {
        private string lastKey;
        private string keyAttribute;
        private string urlParam;
        private int pageSize;
        private int rowCount;
        private bool isSingleRow;
        /// <summary>
        /// Initialize sets this to the opposite of isSingleRow, and ObserveRow recomputes it on
        /// each row.
        /// </summary>
        internal bool HasMorePages = true;
        public PagingProcessor()
        {
        }
        private static string PageSizeKey = "transform:pageSize";
        public override void Initialize(IDocumentNode node)
        {
            // The key attribute is read from "KeyAttr", with "Id" as the second argument to
            // StringHelper.mH.
            this.keyAttribute = StringHelper.mH(node.hI("KeyAttr"), "Id");
            urlParam = node.hI("UrlParam");
            rowCount = 0;
            pageSize = StringHelper.S(node.hI(PageSizeKey), -1);
            isSingleRow = StringHelper.mg(node.hI("isSingleRow"), false);
            HasMorePages = !isSingleRow;
        }

        public override void ObserveRow(IEntry row)
        {
            // HasMorePages stays true only while the count of rows seen reaches pageSize. With the
            // default pageSize of -1 it is true after every row, and with pageSize 100 it turns
            // true at the hundredth row. A single-row request never asks for more.
            HasMorePages = (rowCount = rowCount + 1) >= pageSize && !isSingleRow;
        }

        public override void ProcessRow(IEntry row)
        {
            // Overwritten on each processed row, so BeginRows uses the key of the last one.
            lastKey = row.hA(keyAttribute);
        }

        public override void BeginRows(IDocumentNode node)
        {
            string url = node.hI("url");
            // When lastKey passes the Ev test, nothing is written to pageprovider.
            if (!StringHelper.Ev(lastKey))
            {
                string marker = "&" + urlParam + "=";
                int index = url.IndexOf(marker);
                string nextUrl = "";
                // A marker found past index 0 takes the branch below. For "list?a=1&after=5" with
                // urlParam "after", "&after=" is found at 8, so 8 + 7 = 15 goes to TextUtil.t and
                // lastKey is appended. A URL without the marker, or with it at index 0, gets
                // marker and key appended: "list?a=1" with lastKey "9" becomes "list?a=1&after=9".
                if (index > 0)
                {
                    nextUrl = TextUtil.t(url, 0, index + marker.Length) + lastKey;
                }
                else
                {
                    nextUrl = url + marker + lastKey;
                }

                ((IStringSetter) node.hb("pageprovider")).SetText(nextUrl);
            }
        }

        public override bool IsEnabled()
        {
            // Also needs at least one observed row, so a result with no rows never asks for
            // another page.
            bool result = HasMorePages && rowCount > 0;
            return result;
        }
    }

    /// <summary>
    /// Initialize records, lower-cased, the output name of each column of the "query:table" table
    /// whose G() is 6: other:OutputName when it fails Ev, otherwise the column name. ProcessRow
    /// then rewrites each such value through DateTimeValue.
    /// </summary>
    internal class NumberFormatProcessor : RowProcessor
    {
        private ConstraintStateList<string> dateColumns = new ConstraintStateList<string>();
        public override void Initialize(IDocumentNode node)
        {
            ColumnDefinition[] columns = ConnectionHelper.F(node, node.hI("query:table")).o();
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnDefinition column = columns[i];
                string name = column.H();
                bool skip = !(column.G() == 6);
                if (!skip)
                {
                    this.dateColumns.Add(StringHelper.Ev(column.vh("other:OutputName")) ? name.ToLower() : column.vh("other:OutputName").ToLower());
                }
            }
        }

        public override void ProcessRow(IEntry row)
        {
            System.Collections.IEnumerator enumerator = this.dateColumns.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    string column = (string) enumerator.Current;
                    string value = row.hA(column);
                    bool isEmpty = StringHelper.Ev(value);
                    if (!isEmpty)
                    {
                        // long.Parse throws on text that is not an integer or lies outside the
                        // long range; values for which Ev is true are written back unchanged.
                        long ticks = long.Parse(value);
                        DateTimeValue date = DateTimeValue.M(ticks, true);
                        value = date.ToString();
                    }

                    row.sh(column, value);
                }
            }
            finally
            {
                System.IDisposable disposable = enumerator as System.IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }


    }

    /// <summary>
    /// Applies the schema of "transform:tableName", loaded through the node's connection, to the
    /// first processed row's hm() under "other:internalname"; after that IsEnabled returns false.
    /// </summary>
    internal class InternalNameProcessor : RowProcessor
    {
        protected internal ColumnSet Schema;
        protected internal string TableName;
        public override void Initialize(IDocumentNode node)
        {
            TableName = node.hI("transform:tableName");
            this.Schema = ConnectionHelper.On((ConnectionBase) node.hb("connection"), TableName);
        }

        public override void ProcessRow(IEntry row)
        {
            ConnectionHelper.o((ConnectionParams) row.hm(), this.Schema, "other:internalname");
            // Setting Done makes IsEnabled false, so when callers check IsEnabled this runs once
            // per instance; Initialize does not reset it.
            Done = true;
        }

        public override bool IsEnabled()
        {
            bool result = !Done;
            return result;
        }
        protected internal bool Done = false;
        public InternalNameProcessor()
        {
        }
    }

}
