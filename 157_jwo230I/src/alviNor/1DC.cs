/*
 * Translates a parsed SQL statement into a WQL query, posts it as JSON to a "/data?" URL with
 * limit and offset parameters, and turns the JSON responses into rows. AYi.Ug drives a request: it
 * configures an AYz translator, builds the WQL, and maps response paths to column names. It then
 * runs an AYt reader and, on a first request, queues "offset|count" page tokens for the remaining
 * rows. AYi.vX receives each response row, reads the "@total" count, and passes the row through
 * the ID index or through pA, which merges descriptor and id values. AYk reads the "/dataSources"
 * listing, and AYL is an ordinal string comparer.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Security;
using System.Collections.Generic;
namespace alviNor{
/// <summary>
/// Compares strings by raw character code, ignoring culture; for example "B" sorts before "a"
/// because 66 &lt; 97.
/// </summary>
internal sealed class AYL : IComparer<String> {
    public int Compare(string first, string second) {
        int result = String.CompareOrdinal(first, second);
        return result;
    }
    public AYL() : base() {
    }
}
}
namespace alviNor{
/// <summary>
/// Runs one translated WQL request and streams its rows. Its state is set in Ug, then read by vX
/// and pA as each response row arrives, so Ug must run first.
/// </summary>
internal class AYi : Wzz , LP , zL , FY {
    private RzP query;
    private AYz translator;
    /// <summary>
    /// Flat list of pairs: each descriptor column name at an even index, followed by its matching
    /// ".id" column name. pA depends on this layout.
    /// </summary>
    private RCR<String> descriptorColumns;
    private bool indexById = false;
    private bool expandDescriptors = false;
    /// <summary>
    /// Stays null unless indexById was enabled in Ug; vX uses it to decide how a row is forwarded.
    /// </summary>
    private Wij idIndex = null;
    /// <summary>
    /// Counts responses forwarded by vX. On a first request it becomes the starting offset for the
    /// queued page tokens.
    /// </summary>
    private int rowCount = 0;
    private int totalRows = 0;
    public void Ug(WWY request) {
        base.XW(request);
        MC logger = base.o.JA();
        var statement = (Rzs) request.dH("query");
        this.query = statement.B();
        // A statement with no table produces no request and no rows.
        bool flag = this.query.cp() == null;
        if (flag) {
            return;
        }
        Rzk table = this.query.cp();
        string pageToken = request.dd("rows@next");
        // The page size comes from "PageSize" with 10000 as the fallback. Anything outside
        // 1..10000 is replaced by 10000: 0 or 20000 become 10000, while 500 stays.
        int pageSize = sR.Rm(dmz.Wy("PageSize"), 10000);
        flag = pageSize >= 1 && !(pageSize > 10000);
        if (!flag) {
            pageSize = 10000;
        }
        string catalog = sR.RL(table.I(), base.o.yz());
        string schema = sR.RL(table.k(), "WQL");
        xWP tableInfo = Hk.M((DW) base.o, catalog, schema, table.G(), true, true);
        // The "other:alias" property of the resolved table is the name the translator writes after
        // FROM.
        string alias = tableInfo.KO("other:alias");
        iF columns = Hk.a((DW) base.o, tableInfo.f(), tableInfo.n(), tableInfo.Q());
        this.translator = new AYz(alias, columns, pageSize, pageToken, base.o.JA());
        string enforceLimit = base.o.JJ("EnforceWQLRowLimit");
        this.translator.f(sR.RY(enforceLimit, false));
        this.indexById = WiR.L(base.o);
        flag = this.indexById;
        if (flag) {
            this.idIndex = new Wij(null, "workdayIDIndex", WiR.I(base.o));
        }
        // These flags must reach the translator before BuildQuery, because AYz.k reads them while
        // building the limit and the conditions.
        this.translator.T(this.indexById);
        this.expandDescriptors = WiR.R(base.o);
        this.translator.s(this.expandDescriptors);
        Wee url = new Wee();
        url.WF(this.n()).WF("/data?");
        // BuildQuery appends the limit and offset parameters to url. It must run before
        // translator.u() is read for the reader, because translation is what collects the prompt
        // values and fake columns.
        string wql = this.BuildQuery(this.query, url);
        flag = logger != null;
        if (flag) {
            logger.i(2, eu.ea, "Finished translating input query into WQL.", new object[0]);
            logger.i(2, eu.ea, sR.kk("Normalized input query: [{0}].", new string[] {statement.o().ToString()}), new object[0]);
            logger.i(2, eu.ea, sR.kk("Output query: [{0}].", new string[] {wql}), new object[0]);
        }
        // An empty WQL string means the translator refused the page because the offset reached
        // 1,000,000. Nothing is sent in that case.
        flag = !sR.TV(wql);
        if (!flag) {
        }
        else {
            flag = wql.Length <= 16000;
            if (!flag) {
                throw WiL.n("This query is too large for Workday to execute. SELECT fewer columns or simplify the WHERE clause.", new string[0]);
            }
            // The WQL is wrapped as the "query" member of a JSON object and sent as the post body.
            dmz.tH("PostData", AYz.e(wql));
            dmz.tH("URL", url.ToString());
            this.descriptorColumns = new RCR<String>();
            // Response paths handed to the reader. The mappings pair JSON paths with output column
            // names, with the reported total always exposed as "@total".
            RCR<String> paths = new RCR<String>();
            paths.Add("/");
            paths.Add("/data");
            paths.Add("/errors/");
            WMN mappings = new WMN();
            mappings.k("/total", "@total");
            // Each SELECT item adds its own mappings. A star maps every table column, a column
            // reference maps that one column, and an aggregate maps its alias. Other kinds of item
            // add nothing.
            foreach (RLL selected in this.query.ct()) {
                flag = selected is xYO;
                if (flag) {
                    for (int index = 0; index < columns.P(); index++) {
                        this.AddColumnMapping(columns.x(index), mappings);
                    }
                }
                else {
                    flag = selected is Rkt;
                    if (flag) {
                        xxY column = columns.Y(selected.T());
                        this.AddColumnMapping(column, mappings);
                    }
                    else {
                        flag = selected is RLi;
                        if (flag) {
                            this.AddAggregateMapping((RLi) selected, columns, mappings);
                        }
                    }
                }
            }
            AYt reader;
            reader = new AYt(request, this.dmz, this);
            reader.V(this.translator.u());
            reader.k(paths, mappings, 3);
            // Any failure while reading is rethrown wrapped by WiL.V.
            try {
                reader.m();
            }
            catch (System.Exception ex) {
                throw WiL.V(ex);
            }
            // Only a first request, one without a page token, schedules further pages.
            // Continuation pages just return their own rows.
            flag = !sR.TV(pageToken);
            if (!flag) {
                RxH pages = (RxH) request.dH("pageprovider");
                int maxRows;
                int skipRows;
                // With the ID index on, no row cap applies. Otherwise the statement's limit D()
                // and its non-negative skip j() bound how many rows are wanted.
                flag = this.indexById;
                if (flag) {
                    maxRows = -1;
                    skipRows = 0;
                }
                else {
                    maxRows = this.query.D();
                    skipRows = Math.Max(0, this.query.j());
                }
                // The total is capped only when limit minus skip is positive. For example, total
                // 50000 with limit 25000 and skip 5000 gives 20000.
                flag = maxRows - skipRows <= 0;
                if (!flag) {
                    this.totalRows = Math.Min(this.totalRows, maxRows - skipRows);
                }
                // Tokens start after the rows already received and step by pageSize. With total
                // 25000, rowCount 10000 and pageSize 10000, the tokens are "10000|15000" and
                // "20000|5000". AYz.k reads each token back as an offset and a row count.
                for (int offset = this.rowCount; (this.totalRows - offset) > 0; offset += pageSize) {
                    pages.gl(String.Concat(offset, "|", this.totalRows - offset));
                }
            }
        }
    }
    /// <summary>
    /// Records which JSON path fills which output column. Columns without an "other:xpath" are not
    /// mapped at all.
    /// </summary>
    private void AddColumnMapping(xxY column, WMN mappings) {
        string xpath = column.KO("other:xpath");
        bool flag = sR.TV(xpath);
        if (flag) {
            return;
        }
        string subRepeat = column.KO("other:subrepeat");
        string name = column.C().ToLower();
        // With descriptor expansion on, a "x.descriptor" column also gets a companion "x.id"
        // column. Both names are stored as a pair for pA.
        flag = this.expandDescriptors && name.EndsWith(".descriptor");
        if (!flag) {
        }
        else {
            int dot = name.LastIndexOf('.');
            string prefix = WeA.Y(name, 0, dot);
            this.descriptorColumns.Add(name);
            this.descriptorColumns.Add(prefix + ".id");
            // The id path drops the last 11 characters of the xpath (the length of ".descriptor")
            // and appends "/id". A hypothetical "/data/x/descriptor" would become "/data/x/id".
            mappings.k(WeA.Y(xpath, 0, xpath.Length - 11) + "/id", prefix + ".id");
        }
        mappings.k(xpath, name);
        flag = sR.TV(subRepeat);
        // Columns that carry a sub-repeat path are registered with the ID index under their
        // lowercase name.
        if (!flag) {
            this.idIndex.L(name, subRepeat);
        }
    }
    /// <summary>
    /// Maps an aggregate's result path to its alias. For count, no argument column is looked up.
    /// </summary>
    private void AddAggregateMapping(RLi function, iF columns, WMN mappings) {
        bool isCount = sR.Rj(((RLL) function).T(), "count");
        string wqlType = null;
        if (!isCount) {
            Rkt argument = (Rkt) function.Q().Y(0);
            xxY column = columns.Y(argument.T());
            wqlType = column.KO("other:wqltype");
        }
        // Aggregates over a column whose "other:wqltype" is "currency" read "/data/<alias>/value".
        // Every other aggregate reads "/data/<alias>".
        bool plain = isCount || !sR.Rj(wqlType, "currency");
        if (!plain) {
            mappings.k("/data/" + function.I() + "/value", function.I());
        }
        else {
            mappings.k("/data/" + function.I(), function.I());
        }
    }
    /// <summary>
    /// Tries to swap the table reference for the canonical catalog, schema and name returned by
    /// o.gK. If the lookup finds nothing or throws, the table reference from the statement is used
    /// unchanged.
    /// </summary>
    private string BuildQuery(RzP statement, Wee url) {
        Rzk table = statement.cp();
        string catalog, schema;
        xWP[] tables;
        try {
            catalog = sR.RL(table.I(), this.o.yz());
            schema = sR.RL(table.k(), "WQL");
            tables = this.o.gK(catalog, schema, table.G());
            bool flag = tables.Length < 1;
            if (!flag) {
                string name = tables[0].Q();
                table = Rzk.k(tables[0].f(), tables[0].n(), name).V();
            }
        }
        catch (System.Exception) {
        }
        string result = this.translator.k((Rzg) statement, table, url);
        return result;
    }
    public void vX(WWY response) {
        WFQ row = response.Xy();
        ARx.o(row);
        string total = row.Wy("@total");
        bool flag = sR.TV(total);
        if (!flag) {
            this.totalRows = sR.VH(total);
        }
        // While the total is zero, rows are not forwarded and rowCount does not advance.
        flag = this.totalRows == 0;
        if (flag) {
            return;
        }
        flag = this.idIndex != null;
        if (flag) {
            this.idIndex.Y(response, this);
        }
        else {
            this.pA(response.Xy());
        }
        // The counter advances once per forwarded row, which is what Ug's page loop takes as the
        // first offset still to fetch.
        this.rowCount++;
    }
    /// <summary>
    /// Walks the descriptor/id pairs. Where the id is non-empty, the descriptor becomes "descriptor
    /// / id", so "Sales" with id "42" becomes "Sales / 42". Pairs with an empty id are left as they
    /// are. dmy.XU() is then called once per row.
    /// </summary>
    public void pA(WFQ row) {
        for (int index = 0; index < this.descriptorColumns.iU(); index += 2) {
            string descriptor = this.descriptorColumns.tX(index);
            string idColumn = this.descriptorColumns.tX(index + 1);
            string id = row.Wy(idColumn);
            bool flag = !sR.TV(id);
            if (!flag) {
                continue;
            }
            string combined = row.Wy(descriptor) + " / " + id;
            row.tH(descriptor, combined);
        }
        this.dmy.XU();
    }
    public string Uy() {
        string result = "";
        return result;
    }
}
}
namespace alviNor{
/// <summary>
/// Fetches the "/dataSources" listing, reading only the "/data" path and using no column mappings.
/// Each row is handed to ARx.o and nothing else.
/// </summary>
internal class AYk : Wzz , LP , FY {
    public void Ug(WWY request) {
        base.XW(request);
        string url = n() + "/dataSources";
        dmz.tH("URL", url);
        var paths = new RCR<String>();
        paths.Add("/data");
        AYt reader;
        reader = new AYt(request, dmz, this);
        reader.k(paths, null, 1);
        try {
            reader.m();
        }
        catch (System.Exception ex) {
            throw WiL.V(ex);
        }
    }
    public void vX(WWY response) {
        WFQ row = response.Xy();
        ARx.o(row);
    }
    public string Uy() {
        string result = "";
        return result;
    }
}
}
namespace alviNor{
/// <summary>
/// Builds the WQL text and the URL paging parameters from a parsed statement. Along the way it
/// collects prompt values and fake columns, which u() later returns.
/// </summary>
internal class AYz {
    private string tableName;
    private iF columns;
    private string pageToken;
    private int pageSize;
    private MC logger;
    /// <summary>
    /// selectColumns and selectAliases are parallel lists filled by BuildSelect. An empty alias
    /// means no "as" label.
    /// </summary>
    private RCR<String> selectColumns;
    private RCR<String> selectAliases;
    /// <summary>
    /// Names of columns flagged "other:isfake". They are left out of the WQL and reported through
    /// u() instead.
    /// </summary>
    private RCR<String> fakeColumns;
    private ARY prompts;
    private bool enforceRowLimit;
    private bool indexById;
    private bool expandDescriptors;
    public AYz(string tableName, iF columns, int pageSize, string pageToken, MC logger) : base() {
        this.tableName = tableName;
        this.columns = columns;
        this.prompts = new ARY(columns);
        this.fakeColumns = new RCR<String>();
        this.pageSize = pageSize;
        this.pageToken = pageToken;
        this.logger = logger;
    }
    /// <summary>
    /// Wraps a query as the value of a "query" member in a JSON object, encoded by sR.mk.
    /// </summary>
    public static string e(string query) {
        Wee json = new Wee();
        json.WF("{\"query\":");
        sR.mk(query, json);
        json.WF("}");
        string result = json.ToString();
        return result;
    }
    /// <summary>
    /// Returns the prompt list unchanged when there are no fake columns. Otherwise it returns a
    /// copy with two entries appended per fake column: the name and then null.
    /// </summary>
    public RCR<String> u() {
        RCR<String> promptValues;
        promptValues = this.prompts.FJ();
        bool hasFakeColumns = !(this.fakeColumns.iU() == 0);
        RCR<String> result;
        if (!hasFakeColumns) {
            result = promptValues;
        }
        else {
            result = new RCR<String>((IEnumerable<String>) promptValues);
            foreach (string name in this.fakeColumns) {
                result.Add(name);
                result.Add(null);
            }
        }
        return result;
    }
    public void f(bool value) {
        this.enforceRowLimit = value;
    }
    public void T(bool value) {
        this.indexById = value;
    }
    public void s(bool value) {
        this.expandDescriptors = value;
    }
    /// <summary>
    /// Rewrites a one-element IN as = and a one-element NOT IN as !=, so "x IN (5)" becomes "x =
    /// 5". Any other condition is returned as the same instance.
    /// </summary>
    public static Rij I(Rij condition) {
        bool flag = condition.n() is RkA;
        if (!flag) {
            return condition;
        }
        var list = (RkA) condition.n();
        RLN[] values = list.P();
        flag = values.Length == 1;
        if (!flag) {
            return condition;
        }
        RNN op = condition.k();
        flag = op == RNN.L || op == RNN.I;
        if (!flag) {
            return condition;
        }
        RNN single = (op == RNN.L ? RNN.J : RNN.Q);
        var result = new Rij(condition.f(), single, values[0]);
        return result;
    }
    public string k(Rzg statement, Rzk table, Wee url) {
        Wee wql = new Wee();
        try {
            RiF<RLL> selected;
            selected = statement.ct();
            int limit = this.pageSize;
            // The statement's positive limit D() narrows the page size, except when the ID index
            // is used. For example, a LIMIT 200 with page size 10000 gives 200.
            bool flag = this.indexById || !(statement.D() > 0);
            if (!flag) {
                limit = Math.Min(statement.D(), limit);
            }
            int offset = 0;
            // A page token "offset|count" overrides both values, and the count is still capped at
            // the page size. "20000|5000" gives offset 20000 and limit 5000.
            flag = sR.TV(this.pageToken);
            if (!flag) {
                string[] parts = sR.mL(this.pageToken, "|");
                offset = sR.VH(parts[0]);
                limit = Math.Min(sR.VH(parts[1]), this.pageSize);
            }
            // Offsets of 1,000,000 or more give an empty result, which Ug treats as nothing to
            // send.
            flag = offset < 1000000;
            if (!flag) {
                if (this.logger != null) {
                    this.logger.i(2, eu.ea, "WQL queries return a maximum of 1,000,000 rows.", new object[0]);
                }
                return "";
            }
            // The page is trimmed so it never runs past row 1,000,000. Offset 995000 with limit
            // 10000 becomes limit 5000.
            flag = limit + offset <= 1000000;
            if (!flag) {
                limit = 1000000 - offset;
            }
            string limitParameter = BuildLimit(limit);
            url.WF(limitParameter);
            string offsetParameter = BuildOffset(offset);
            // The separator is added only when there is an offset parameter and the URL already
            // has text.
            flag = sR.TV(offsetParameter) || !(url.Y() > 0);
            if (!flag) {
                url.WF("&");
            }
            url.WF(offsetParameter);
            wql.WF(this.BuildSelect(selected));
            // WHERE is built before FROM although it is written after it, because AppendCondition
            // stores prompt values that BuildFrom then writes via prompts.C.
            string where = BuildWhere(statement.ci());
            wql.WF(this.BuildFrom());
            wql.WF(where);
            wql.WF(this.BuildGroupBy(statement.rg()));
            wql.WF(this.BuildHaving(statement.B()));
            wql.WF(this.BuildOrderBy(statement.cz()));
            flag = this.enforceRowLimit;
            if (flag) {
                // Adds an explicit row cap to the WQL only when "EnforceWQLRowLimit" was turned
                // on.
                wql.WF(" LIMIT 1000000");
            }
            string result = wql.ToString();
            return result;
        }
        catch (System.Exception ex) {
            throw WiL.V(ex);
        }
    }
    /// <summary>
    /// Returns an empty clause when there is no condition, or when AppendCondition consumed the
    /// whole condition as prompt values.
    /// </summary>
    private string BuildWhere(RLN condition) {
        Wee text = new Wee();
        Wee clause = new Wee();
        bool flag = condition != null;
        if (flag) {
            flag = this.AppendCondition(condition, text);
            if (!flag) {
                clause.WF(" WHERE ");
                clause.WF(text).WF(" ");
            }
        }
        string result = clause.ToString();
        return result;
    }
    /// <summary>
    /// Writes a condition as WQL text and returns true when the condition was consumed instead, for
    /// example as a prompt value. Callers then discard whatever text it produced.
    /// </summary>
    private bool AppendCondition(RLN condition, Wee text) {
        bool flag = condition is RiP;
        if (flag) {
            var leftText = new Wee();
            var rightText = new Wee();
            var logical = (RiP) condition;
            RkB logicalOp;
            logicalOp = logical.k();
            bool leftIsPrompt = this.AppendCondition(logical.I(), leftText);
            bool rightIsPrompt = this.AppendCondition(logical.x(), rightText);
            // RkB.K is the branch rejected for prompts, and RkB.O is written as " And ". A prompt
            // under the other operator throws.
            flag = logicalOp == RkB.K && (leftIsPrompt || rightIsPrompt);
            if (flag) {
                throw WiL.n("Prompt values cannot be inside an OR.", new string[0]);
            }
            flag = leftIsPrompt && rightIsPrompt;
            if (flag) {
                return true;
            }
            // When one side is a prompt, only the other side is written, with no parentheses or
            // operator. "a = 1 And p = 'x'", with p as a prompt, becomes "a = 1". When neither
            // side is a prompt, the result is "(left And right)".
            flag = leftIsPrompt || rightIsPrompt;
            if (!flag) {
                text.WF("(");
            }
            flag = leftIsPrompt;
            if (!flag) {
                text.WF(leftText);
            }
            flag = leftIsPrompt || rightIsPrompt;
            if (!flag) {
                flag = logicalOp == RkB.O;
                if (flag) {
                    text.WF(" And ");
                }
                else {
                    text.WF(" Or ");
                }
            }
            flag = rightIsPrompt;
            if (!flag) {
                text.WF(rightText);
            }
            flag = leftIsPrompt || rightIsPrompt;
            if (!flag) {
                text.WF(")");
            }
        }
        else {
            Rij comparison = AYz.I((Rij) condition);
            // When either side is an aggregate, both sides are written by BuildExpression, and an
            // operator with no WQL form throws.
            flag = comparison.f() is RLi || comparison.n() is RLi;
            if (flag) {
                text.WF(this.BuildExpression(comparison.f(), true));
                flag = sR.TV(this.GetOperator(comparison.k()));
                if (!flag) {
                    text.WF(" ").WF(this.GetOperator(comparison.k()));
                }
                else {
                    throw WiL.n("The following function is not supported: {0}.", new string[0]);
                }
                text.WF(" ").WF(this.BuildExpression(comparison.n(), true));
            }
            else {
                var left = new kj();
                var right = new kj();
                RNN op;
                op = comparison.k();
                // Hk.k resolves the comparison into the column name (left.M) and the value
                // (right.M).
                Hk.k(comparison, left, right, this.columns, op, null);
                // A prompt column accepts IN only when prompts.R allows lists and the operator is
                // IN. That needs a literal list, stored with prompts.D. Otherwise only = is
                // accepted, and the single value is stored with prompts.e.
                flag = this.prompts.e(left.M);
                if (flag) {
                    flag = this.prompts.R(left.M) && op == RNN.L;
                    if (!flag) {
                        flag = op == RNN.J;
                        if (!flag) {
                            string[] arguments = new string[2];
                            arguments[0] = left.h.C();
                            arguments[1] = Rij.e(op);
                            throw WiL.n("Prompt [{0}] does not support the {1} operator.", arguments);
                        }
                        this.prompts.e(left.M, right.M);
                    }
                    else {
                        flag = comparison.n() is RkA;
                        if (!flag) {
                            string[] arguments = new string[1];
                            arguments[0] = left.h.C();
                            throw WiL.n("Prompt [{0}] requires a list or subquery when filtering with IN.", arguments);
                        }
                        this.prompts.D(left.M, (RkA) comparison.n());
                    }
                    return true;
                }
                flag = comparison.f() is Rkt || comparison.f() is RLi;
                if (flag) {
                    text.WF(this.BuildExpression(comparison.f(), true));
                }
                else {
                    text.WF(this.BuildExpression(comparison.n(), true));
                    switch (op) {
                    case RNN.O:
                        op = RNN.K;
                        break;
                    case RNN.P:
                        op = RNN.N;
                        break;
                    case RNN.K:
                        op = RNN.O;
                        break;
                    case RNN.N:
                        op = RNN.P;
                        break;
                    }
                }
                flag = op == RNN.L || op == RNN.I;
                if (flag) {
                    text.WF(" ").WF(this.GetOperator(op)).WF(" ").WF(this.BuildList(this.columns.Y(left.M).s(), (RkA) comparison.n()));
                }
                else {
                    flag = sR.TV(this.GetOperator(op));
                    if (!flag) {
                        text.WF(" ").WF(this.GetOperator(op)).WF(" ");
                        // Empty tests take no value, so the text ends right after "is empty" or
                        // "is not empty".
                        flag = op == RNN.M || op == RNN.H;
                        if (flag) {
                            return false;
                        }
                        xxY column = this.columns.Y(left.M);
                        flag = this.expandDescriptors && column.C().EndsWith(".descriptor");
                        // For an expanded descriptor column, the value is first converted by
                        // Wzz.o. A null conversion returns true, so the caller drops the whole
                        // comparison; BuildHaving throws instead.
                        if (flag) {
                            right.M = Wzz.o(right.M);
                            flag = right.M == null;
                            if (flag) {
                                return true;
                            }
                        }
                        int type = column.s();
                        text.WF(AYz.n(right.M, type));
                    }
                    else {
                        throw new Mu("", op.ToString() + " NOT YET IMPLEMENTED");
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Writes FROM with the table alias, then lets the prompt store append the prompt values
    /// gathered during WHERE.
    /// </summary>
    private string BuildFrom() {
        Wee text = new Wee();
        text.WF(" FROM ").WF(tableName);
        this.prompts.C(text);
        string result = text.ToString();
        return result;
    }
    /// <summary>
    /// First collects the select list, then writes it. A star expands every column, and columns
    /// already listed by alias are not repeated. Aggregates keep their query alias as an "as"
    /// label.
    /// </summary>
    private string BuildSelect(RiF<RLL> selected) {
        Wee text = new Wee();
        this.selectColumns = new RCR<String>();
        this.selectAliases = new RCR<String>();
        int index = 0;
        for (; index < selected.h(); index++) {
            string name;
            bool flag = selected.Y(index) is xYO;
            if (flag) {
                for (int i = 0; i < this.columns.P(); i++) {
                    xxY column;
                    column = this.columns.x(i);
                    bool isFake = sR.RY(column.KO("other:isfake"), false);
                    if (isFake) {
                        this.fakeColumns.Add(column.C());
                    }
                    else {
                        bool known = this.selectColumns.Contains(column.KO("other:alias"));
                        if (!known) {
                            this.selectColumns.Add(column.KO("other:alias"));
                            this.selectAliases.Add("");
                        }
                    }
                }
            }
            else {
                flag = selected.Y(index) is Rkt;
                if (flag) {
                    name = selected.Y(index).T();
                    bool exists = this.columns.w(name);
                    if (!exists) {
                        string[] arguments = new string[1];
                        arguments[0] = name;
                        throw WiL.n("No column found with column name matching: {0}.", arguments);
                    }
                    var column = this.columns.Y(name);
                    bool isFake = sR.RY(column.KO("other:isfake"), false);
                    if (isFake) {
                        this.fakeColumns.Add(column.C());
                    }
                    else {
                        bool known = this.selectColumns.Contains(column.KO("other:alias"));
                        if (!known) {
                            this.selectColumns.Add(column.KO("other:alias"));
                            this.selectAliases.Add("");
                        }
                    }
                }
                else {
                    flag = selected.Y(index) is RLi;
                    if (flag) {
                        name = this.BuildFunction((RLi) selected.Y(index));
                        this.selectColumns.Add(name);
                        this.selectAliases.Add(selected.Y(index).I());
                    }
                }
            }
        }
        text.WF("SELECT ");
        int count = 0;
        for (index = 0; index < this.selectColumns.iU(); index++) {
            bool empty = sR.TV(this.selectColumns.tX(index));
            string columnName;
            if (!empty) {
                columnName = this.selectColumns.tX(index);
                string label = this.selectAliases.tX(index);
                // Prompt columns are never selected, and empty aliases are skipped.
                bool isPrompt = this.prompts.e(columnName);
                if (isPrompt) {
                    continue;
                }
                bool needsComma = (count > 0);
                if (needsComma) {
                    text.WF(",");
                }
                count++;
                text.WF(columnName);
                bool noLabel = sR.TV(label);
                if (!noLabel) {
                    text.WF(" as ").WF(label);
                }
            }
        }
        // If nothing remains to select, "workdayID" is selected so the query is still valid.
        bool nothingSelected = count == 0;
        if (nothingSelected) {
            text.WF("workdayID");
        }
        string result = text.ToString();
        return result;
    }
    /// <summary>
    /// Only the first argument that is an expression is used. A nested function gives
    /// "outer(inner)", and sum over a column with alias "amt" gives "sum(amt)".
    /// </summary>
    private string BuildFunction(RLi function) {
        RiF<RLN> arguments;
        string inner, result;
        arguments = function.Q();
        foreach (RLN argument in arguments) {
            bool flag = argument is RLL;
            if (flag) {
                var expression = (RLL) argument;
                bool matched = expression is RLi;
                if (matched) {
                    inner = this.BuildFunction((RLi) expression);
                    result = ((RLL) function).T() + "(" + inner + ")";
                    return result;
                }
                matched = expression is xYO;
                if (matched) {
                    bool isCount = sR.Rj(((RLL) function).T(), "count");
                    if (!isCount) {
                        throw WiL.n("The following function is not supported: {0}.", new string[] {((RLL) function).T()});
                    }
                    result = ((RLL) function).T() + "()";
                    return result;
                }
                matched = this.prompts.e(expression.T());
                if (matched) {
                    throw WiL.n("Unsupported use of prompt [{0}].", new string[] {expression.T()});
                }
                string name;
                name = expression.T().ToLower();
                var column = this.columns.Y(name);
                string alias = column.KO("other:alias");
                // count never names its column: count(*) and count(amount) both become "count()".
                bool countOnly = sR.Rj(((RLL) function).T(), "count");
                if (countOnly) {
                    alias = "";
                }
                result = ((RLL) function).T() + "(" + alias + ")";
                return result;
            }
        }
        throw WiL.n("The following function is not supported: {0}.", new string[] {((RLL) function).T()});
    }
    /// <summary>
    /// Turns a column, aggregate or literal into WQL text, and returns empty text for other
    /// expression kinds. allowAggregates is false only for GROUP BY, where aggregates and
    /// "Multi-instance" or "currency" columns throw.
    /// </summary>
    private string BuildExpression(RLN expression, bool allowAggregates) {
        string text = "";
        bool flag = expression is Rkt;
        if (flag) {
            var columnRef = (Rkt) expression;
            flag = !prompts.e(columnRef.T());
            if (!flag) {
                throw WiL.n("Unsupported use of prompt [{0}].", new string[] {columnRef.T()});
            }
            var column = this.columns.Y(columnRef.T());
            string type = column.KO("type");
            bool multiValued;
            multiValued = sR.Rj(type, "Multi-instance") || sR.Rj(type, "currency");
            flag = allowAggregates || !multiValued;
            if (!flag) {
                throw WiL.n("The following attribute is multi-instance and Group By is not supported: {0}.", new string[] {column.C()});
            }
            text += column.KO("other:alias");
        }
        flag = expression is RLi;
        if (flag) {
            flag = allowAggregates;
            if (!flag) {
                throw WiL.n("The following function is not supported: {0}.", new string[] {((RLL) expression).T()});
            }
            text = this.BuildFunction((RLi) expression);
        }
        flag = expression is xYQ;
        if (flag) {
            var literal = new kj();
            Hk.G((xYQ) expression, literal);
            text = literal.M;
        }
        string result = text;
        return result;
    }
    /// <summary>
    /// Formats a value as a WQL literal according to the column's type code. Codes 5 and 6 are
    /// parsed by Mv.n and quoted, and code 6 also turns "Z" into "-0000". Code 16 is escaped and
    /// quoted, and code 3 becomes TRUE or FALSE, with false as the fallback.
    /// </summary>
    public static string n(string value, int type) {
        string result;
        int kind = type;
        switch (kind) {
        case 5:
            result = "'" + Mv.n(value).gO(ARR.c) + "'";
            break;
        case 6:
            result = "'" + Mv.n(value).gO(ARR.S).Replace("Z", "-0000") + "'";
            break;
        case 16:
            result = "'" + AYz.u(value) + "'";
            break;
        case 3:
            result = (sR.RY(value, false))?"TRUE":"FALSE";
            break;
        default:
            result = value;
            break;
        }
        return result;
    }
    /// <summary>
    /// Same type handling as n, but without quotes. Code 6 is formatted with an empty pattern, and
    /// code 16 falls through unchanged.
    /// </summary>
    public static string f(string value, int type) {
        string result;
        int kind = type;
        switch (kind) {
        case 5:
            result = Mv.n(value).gO(ARR.c);
            break;
        case 6:
            result = Mv.n(value).gO("");
            break;
        case 3:
            result = (sR.RY(value, false))?"TRUE":"FALSE";
            break;
        default:
            result = value;
            break;
        }
        return result;
    }
    public static string u(string value) {
        // Backslashes are doubled before quotes are escaped; otherwise the backslash added before
        // each quote would be doubled too. "it's" becomes "it\'s".
        string result = value.Replace("\\", "\\\\").Replace("'", "\\'");
        return result;
    }
    /// <summary>
    /// Returns null for operators with no WQL form, which callers either reject or report as not
    /// implemented.
    /// </summary>
    private string GetOperator(RNN op) {
        string result;
        switch (op) {
        case RNN.J:
            result = "=";
            break;
        case RNN.Q:
            result = "!=";
            break;
        case RNN.K:
            result = ">=";
            break;
        case RNN.O:
            result = "<=";
            break;
        case RNN.P:
            result = "<";
            break;
        case RNN.N:
            result = ">";
            break;
        case RNN.M:
            result = "is empty";
            break;
        case RNN.H:
            result = "is not empty";
            break;
        case RNN.L:
            result = "in";
            break;
        case RNN.I:
            result = "not in";
            break;
        case RNN.R:
            result = "contains";
            break;
        default:
            result = null;
            break;
        }
        return result;
    }
    private string BuildList(int type, RkA list) {
        RLN[] values = list.P();
        var text = new Wee();
        text.WF("(");
        foreach (var value in values) {
            // A comma is added once the buffer holds more than "(". Values of type 3 give
            // "(TRUE,FALSE)". Each list element must be a literal.
            bool flag = text.Y() > 1;
            if (flag) {
                text.WF(",");
            }
            var literal = (xYQ) value;
            text.WF(AYz.n(literal.R(), type));
        }
        text.WF(")");
        string result = text.ToString();
        return result;
    }
    /// <summary>
    /// A zero offset produces no parameter, so a first page carries only a limit.
    /// </summary>
    private string BuildOffset(int offset) {
        string text = "";
        bool flag = offset > 0;
        if (flag) {
            text = "offset=" + offset;
        }
        string result = text;
        return result;
    }
    private string BuildLimit(int limit) {
        string text = "";
        bool flag = limit > 0;
        if (flag) {
            text = "limit=" + limit;
        }
        string result = text;
        return result;
    }
    /// <summary>
    /// Prompts are not allowed in HAVING: a consumed condition there throws.
    /// </summary>
    private string BuildHaving(Riv having) {
        Wee text = new Wee();
        bool isPrompt;
        bool flag = having != null;
        if (flag) {
            text.WF(" HAVING ");
            isPrompt = this.AppendCondition(having, text);
            flag = !isPrompt;
            if (!flag) {
                throw WiL.n("Unsupported condition in {0} clause.", new string[] {"HAVING"});
            }
        }
        string result = text.ToString();
        return result;
    }
    private string BuildGroupBy(RiF<RLN> groups) {
        Wee text = new Wee();
        bool flag = groups.h() > 0;
        if (flag) {
            text.WF(" GROUP BY ");
            for (int index = 0; index < groups.h(); index++) {
                bool needsComma = index > 0;
                if (needsComma) {
                    text.WF(" , ");
                }
                text.WF(this.BuildExpression(groups.Y(index), false));
            }
            text.WF(" ");
        }
        string result = text.ToString();
        return result;
    }
    /// <summary>
    /// RLD.N is written as " Asc" and any other direction as " Desc". Aggregates are allowed as
    /// sort keys.
    /// </summary>
    private string BuildOrderBy(RiF<RzM> orders) {
        Wee text = new Wee();
        bool flag = orders.h() > 0;
        if (flag) {
            text.WF(" ORDER BY ");
            for (int index = 0; index < orders.h(); index++) {
                bool needsComma = index > 0;
                if (needsComma) {
                    text.WF(" , ");
                }
                text.WF(this.BuildExpression(orders.Y(index).o(), true));
                bool ascending = orders.Y(index).R() == RLD.N;
                if (!ascending) {
                    text.WF(" Desc");
                }
                else {
                    text.WF(" Asc");
                }
            }
            text.WF(" ");
        }
        string result = text.ToString();
        return result;
    }
}
}
