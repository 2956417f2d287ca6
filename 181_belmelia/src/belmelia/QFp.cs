/*
 * Turns a stored-procedure call into the settings for one HTTP request. Wf runs the base D and
 * then this class's D, which loads the query into B, its inputs into N, the procedure metadata
 * into b and the parameter list into S. p works only when UseDynamicStoredProcedures is set. It
 * sorts the inputs into bound key inputs and named parameter groups, builds a URL from an
 * associated table, a keyed bound entity or the service root, and then either appends the
 * parameters to the URL or builds a JSON or XML body. It writes url, httpmethod, postdata and
 * output-shaping values into base.N and hands them to context.gJ.
 */
using System;
using System.Runtime.InteropServices;


namespace belmelia
{
#pragma warning disable 1591
    internal class QFp : QFF, Yl
    {
        public string WI()
        {
            return "";
        }

        /// <summary>
        /// The base D runs first, then this class's D, so B, N, b and S are loaded before p reads
        /// them.
        /// </summary>
        public void Wf(QQU context)
        {
            base.D(context);
            D(context);

            p(context);
        }

        /// <summary>
        /// Uses the odatabodyformat object stored on dsn when there is one. Otherwise it creates
        /// QGG for versions up to 3.0 and QGz above, so 4.0 gives QGz, and calls D(true) on it. In
        /// both cases w is called when the A() value fails the rH.Le check.
        /// </summary>
        private QGp GetBodyFormat(double version)
        {
            QGp format = (QGp)dsn.Ox("odatabodyformat");

            if (format == null)
            {
                if (version <= 3.0)
                    format = new QGG();
                else
                    format = new QGz();
                format.D(true);
            }
            if (rH.Le(format.A()))
                format.w(F(), X(), s(), L(), base.O);
            return format;
        }

        public void p(QQU context)
        {
            dsu.L("insert,update,delete", "ExecProcedure");

            bool useDynamicProcedures = dsu.TC("UseDynamicStoredProcedures", false);

            // When the setting is off (its default), the method returns without producing a
            // request.
            if (!useDynamicProcedures)
                return;
            // Metadata is reloaded only when all three fields are still null, which is the case
            // when p is called without going through Wf.
            if (B == null && b == null && S == null) D(context);

            if (B.c() == true)
            {
                bool unqualified = true;
                vQM procedure = b[0];
                HBv<HYY> boundInputs = new HBv<HYY>();
                vJd<string, QFG> groups = new vJd<string, QFG>();

                // Requests are built only for exactly one procedure entry with a parameter list.
                if (b != null && b.Length == 1 && S != null)
                {
                    string method = procedure.dE("");
                    string boundTable = null;
                    string associatedTable = procedure.dE("other:associatedtable");
                    string boundParamName = null;
                    Hpd<HYY> inputs = null;

                    // Inputs come from N when the query supplied them. Otherwise one string-valued
                    // input is made for each parameter in S whose context value passes the rH.Le
                    // check.
                    if (N != null)
                    {
                        inputs = N.Pg();
                    }
                    else
                    {
                        inputs = new Hpd<HYY>();

                        for (int i = 0; i < S.h(); i++)
                        {
                            string paramName = S.p(i);
                            if (!rH.Le(context.OO(paramName)))
                            {
                                HYY input = new HGI(paramName, new vUM(vUW.String, context.OO(paramName)));
                                inputs.Add(input);
                            }
                        }
                    }

                    string optionTable = null;

                    // Without an associated table on the procedure, this first pass looks for the
                    // table the call is bound to. Each parameter with metadata first takes its own
                    // associatedtable value. A first-bound parameter with X() equal to 1, a name
                    // ending in _table and a value instead takes that value, which must appear
                    // among its other:values options or the call fails. The loop stops at the
                    // first parameter that yields a table.
                    if (rH.Le(associatedTable))
                    {
                        foreach (HYY input in inputs)
                        {
                            string name = input.c();
                            if (name.StartsWith("@"))
                                name = QTA.M(name, 1);

                            var paramInfo = S.w(name);
                            if (paramInfo != null)
                            {
                                bool isFirstBound = rH.DF(paramInfo.dE("other:isfirstbound"), false);

                                optionTable = paramInfo.dE("other:associatedtable");
                                if (isFirstBound == true && optionTable == null && paramInfo.X() == 1 && paramInfo.k().EndsWith("_table") && input.PQ() != null)
                                {
                                    optionTable = input.PQ().PE().F(null);
                                    var options = rH.sg(rH.Ac(paramInfo.dE("other:values"), true));
                                    if (!rH.Ca(options, optionTable, true))
                                    {
                                        throw QzQ.D("500", "Table option [ {0} ] specified for {1} is not available. Please pick from the available options of [ {2} ]", optionTable, paramInfo.k(), paramInfo.dE("other:values"));
                                    }
                                }
                                if (!rH.Le(optionTable))
                                    break;
                            }
                        }
                    }

                    // The second pass sorts every input: first-bound inputs feed the key lookup
                    // and fix the bound or associated table, and all others are grouped by their
                    // odataparamname.
                    foreach (HYY input in inputs)
                    {
                        string name = input.c();
                        if (name.StartsWith("@"))
                            name = QTA.M(name, 1);

                        var paramInfo = S.w(name);

                        bool isFirstBound = false;
                        bool isCollection = false;

                        // The flags are read only when the procedure has no associated table, so
                        // with one every input counts as not first-bound and lands in a group.
                        if (paramInfo != null && rH.Le(associatedTable))
                        {
                            isCollection = paramInfo.dE("other:odataparamtype").StartsWith("Collection(");
                            isFirstBound = rH.DF(paramInfo.dE("other:isfirstbound"), false);
                        }
                        // The _table selector only names the table, so only the other first-bound
                        // inputs are kept as key candidates.
                        if (isFirstBound && !rH.Le(optionTable))
                        {
                            if (!name.EndsWith("_table"))
                                boundInputs.Add(input);
                        }
                        // The first non-collection bound parameter sets boundTable, and a
                        // collection one sets associatedTable. A later bound parameter naming a
                        // different table is accepted only if it is the _table selector of the
                        // same parameter; otherwise the request is rejected.
                        if (isFirstBound && !rH.Le(optionTable) && boundTable == null && !isCollection)
                        {
                            boundTable = optionTable;
                            boundParamName = paramInfo.dE("other:odataparamname");
                        }
                        else if (isFirstBound && !rH.Le(optionTable) && associatedTable == null && isCollection)
                        {
                            associatedTable = optionTable;
                            boundParamName = paramInfo.dE("other:odataparamname");
                        }
                        else if (isFirstBound && !rH.Le(optionTable) && !boundTable.Equals(optionTable))
                        {
                            if (paramInfo.dE("other:odataparamname").Equals(boundParamName) && name.EndsWith("_table"))
                                boundTable = optionTable;
                            else
                                throw new OW("500", string.Concat("Unable to honor the request. Keys from tables [", boundTable, "] and [", optionTable, "] were referenced, but only one may be used at a time."));
                        }
                        else if (!isFirstBound)
                        {

                            // Inputs with the same odataparamname share one QFG. The group keeps
                            // the associatedtable of the first input that created it, and maps
                            // each input to its metadata.
                            string groupName = paramInfo.dE("other:odataparamname");

                            QFG group = null;
                            if (groups.ContainsKey(groupName))
                            {
                                group = groups.b(groupName);
                            }
                            else
                            {
                                group = new QFG();
                                group.w = paramInfo.dE("other:associatedtable");
                                group.i = groupName;
                                groups.k(group.i, group);
                            }
                            group.c.k(input, paramInfo);
                        }
                    }

                    QTT url = new QTT();
                    string postData = null;

                    // URL base, in order of preference: the associated table's href, the bound
                    // table's href with its keys, or the service root from dso or base.N's url.
                    if (!rH.Le(associatedTable))
                    {
                        var tableInfo = ez.G(context, associatedTable, false);
                        url.BK(tableInfo.dE("other:TableHref"));
                        unqualified = false;
                    }
                    else if (!rH.Le(boundTable))
                    {
                        var tableInfo = ez.G(context, boundTable, false);

                        var keyColumns = ez.sT(context, boundTable);

                        if (tableInfo == null || keyColumns == null)
                        {
                            throw new OW("500", string.Concat("Unable to find metadata for a table name matching [", boundTable, "]."));
                        }

                        var keyInputs = new vJd<string, HYY>();

                        // Every key column that passes bA must be matched by a bound input. When
                        // an input's hierarchy contains a dot, it is cut after the first dot with
                        // QTA.M and its dots become underscores. The result is compared with the
                        // key column's w(). A key with no matching input, or with an input value
                        // that fails the rH.Le check, stops the request.
                        for (int i = 0; i < keyColumns.h(); i++)
                        {
                            if (!keyColumns.bA(i))
                                continue;

                            var keyColumn = keyColumns.b(i);
                            HYY keyInput = null;
                            string keyName = null;
                            foreach (HYY input in boundInputs)
                            {
                                string name = input.c();
                                if (name.IndexOf('@') == 0)
                                    name = QTA.M(name, 1);

                                var paramInfo = S.w(name);

                                string hierarchy = paramInfo.dE("other:heirarchy");
                                if (!rH.Le(hierarchy) && hierarchy.IndexOf('.') > (-1))
                                {
                                    hierarchy = QTA.M(hierarchy, (hierarchy.IndexOf('.') + 1));
                                    hierarchy = hierarchy.Replace('.', '_');
                                }

                                if (rH.Dm(keyColumn.w(), hierarchy))
                                {
                                    keyInput = input;
                                    keyName = keyColumn.w();
                                    break;
                                }
                            }

                            if (keyInput == null)
                            {
                                throw new OW("500", string.Concat("Missing primary key input for [", keyColumn.i(), ".", keyColumn.w(), "]."));
                            }

                            if (rH.Le(keyInput.PQ().PE().F(null)))
                            {
                                throw new OW("500", string.Concat("Missing primary key input for parameter [", keyInput.c(), "]."));
                            }

                            keyInputs.k(keyName, keyInput);
                        }

                        var tableHref = tableInfo.dE("other:TableHref");

                        // With h true, keys go in parentheses separated by commas; otherwise they
                        // follow ? and are separated by &. A single key is written bare, as
                        // Orders(<v>), and several keys as name=value pairs, as
                        // Orders(Id=<v1>,Code=<v2>).
                        if (keyInputs.n() > 0)
                        {
                            QOJ keys = keyInputs.b();
                            while (keys.yf())
                            {
                                string keyName = (string)keys.yC();
                                var keyInput = keyInputs.b(keyName);
                                string name = keyInput.c();
                                if (name.IndexOf('@') == 0)
                                    name = QTA.M(name, 1);

                                var paramInfo = S.w(name);

                                string paramType = paramInfo.dE("other:odataparamtype");

                                string keyValue = Qzl.F(paramType, keyInput.PQ().PE().F(null), e(), "", false, F(), X(), L(), base.O, true);
                                if (url.i() == 0)
                                {
                                    url.BK(tableHref).BK(h ? '(' : '?');
                                    unqualified = false;
                                }
                                else if (h)
                                    url.BK(',');
                                else
                                    url.BK('&');

                                if (keyInputs.n() > 1)
                                {
                                    url.BK(rH.Lp(keyName)).BK('=').BK(keyValue);
                                }
                                else
                                    url.BK(keyValue);
                            }
                            if (h)
                                url.BK(')');
                        }
                        else
                        {
                            unqualified = false;
                            url.BK(tableHref);
                        }
                    }
                    else
                    {
                        if (!rH.Le(dso))
                            url.BK(dso);
                        else if (!rH.Le(base.N.BI("url")))
                            url.BK(base.N.BI("url"));
                    }

                    // A slash separates the base from the procedure name and is added unless
                    // url.L("/") equals i() - 1.
                    if (url.L("/") != url.i() - 1)
                        url.BK('/');

                    // The procedure name is prefixed with its schema namespace whenever a table
                    // href was written; it stays unqualified only for the service-root case.
                    url.BK(unqualified ? procedure.k() : string.Concat(procedure.dE("other:schemanamespace"), ".", procedure.k()));
                    if (h)
                        url.BK('(');
                    else
                        url.BK('?');

                    // For GET, or when O is set, every grouped input goes into the URL as
                    // odataparamname=value. Pairs are separated by commas when h is true and by &
                    // otherwise. Collection( wrappers are removed from the type before formatting,
                    // and enumeration parameters pass their type as the enum type.
                    if (method.Equals("GET") || O)
                    {
                        bool first = true;

                        QOJ groupNames = groups.b();
                        while (groupNames.yf())
                        {
                            string groupName = (string)groupNames.yC();
                            var group = groups.b(groupName);

                            QOJ groupInputs = group.c.b();
                            while (groupInputs.yf())
                            {
                                HYY input = (HYY)groupInputs.yC();
                                var paramInfo = group.c.b(input);
                                string paramType = paramInfo.dE("other:odataparamtype");
                                if (paramType.StartsWith("Collection("))
                                    paramType = QTA.X(paramType, 11, paramType.Length - 1);

                                string enumType = "";

                                bool isEnumeration = rH.DF(paramInfo.dE("other:isenumeration"), false);
                                if (isEnumeration)
                                    enumType = paramType;

                                string value = Qzl.F(paramType, input.PQ().PE().F(null), e(), enumType, false, F(), X(), L(), base.O, true);
                                url.BK((!first) ? ((h) ? (",") : ("&")) : "").BK(paramInfo.dE("other:odataparamname")).BK('=').BK(value);
                                first = false;
                            }
                        }
                    }
                    else
                    {
                        // Other methods send the parameters in a body whose format comes from the
                        // first entry dsu.JS returns. A failure there is rethrown as OW 500 with
                        // the original message and inner exception.
                        QTT body = new QTT();
                        vQl[] formats = null;

                        try
                        {
                            formats = dsu.JS(null, null, null);
                        }
                        catch (Exception ex)
                        {
                            throw new OW("500", rH.sF(ex), ex);
                        }

                        string format = o(formats[0]);

                        vJd<string, QzU> columnValues = new vJd<string, QzU>();

                        QOJ groupNames = groups.b();
                        while (groupNames.yf())
                        {
                            string groupName = (string)groupNames.yC();
                            var group = groups.b(groupName);

                            columnValues.Clear();

                            pd groupColumns = null;
                            vQl groupTable = null;
                            Qpd entity = null;

                            // A group with an associated table is written as one entity. Its
                            // namespace and entity name are taken through rH.Do from the table
                            // info and from the first column's values.
                            if (!rH.Le(group.w))
                            {
                                entity = new Qpd();
                                groupTable = ez.G(context, group.w, true);
                                groupColumns = ez.n(context, groupTable.X(), groupTable.L(), group.w);
                                entity.w = rH.Do(groupTable.dE("other:schemanamespace"), groupColumns.TK(0, "other:schemanamespace"));
                                entity.P = rH.Do(groupTable.dE("other:entityname"), groupColumns.TK(0, "other:entityname"));
                            }

                            QOJ groupInputs = group.c.b();
                            while (groupInputs.yf())
                            {
                                HYY input = (HYY)groupInputs.yC();
                                var paramInfo = group.c.b(input);

                                string hierarchy = paramInfo.dE("other:heirarchy");

                                // Inputs whose hierarchy contains a dot fill a column of the group
                                // table. The hierarchy, reduced as in the key lookup, must name an
                                // existing column. A vUW.Null input sets the column value to null.
                                // Columns are collected under the lower-cased name J, so a later
                                // input for the same column uses the same key.
                                if (groupColumns != null && hierarchy != null && hierarchy.IndexOf('.') > (-1))
                                {
                                    hierarchy = QTA.M(hierarchy, (hierarchy.IndexOf('.') + 1));
                                    hierarchy = hierarchy.Replace('.', '_');
                                    if (groupColumns.s(hierarchy) == false)
                                    {
                                        throw new OW("500", string.Concat("Unable to determine how to reference the parameter [", paramInfo.k(), "] against the table [", group.w, "]."));
                                    }
                                    QzU column = k(context, groupColumns.A(hierarchy));

                                    if (input.PQ().PE().X() == vUW.Null)
                                        column.F = null;
                                    else
                                        column.F = input.PQ().PE().F(null);

                                    columnValues.k(column.J.ToLower(), column);
                                }
                                else
                                {
                                    // Other inputs need a type starting with Edm., Collection(Edm.
                                    // or #Collection(Edm.; they are written straight into the
                                    // body, with JSON entries separated by a comma and CRLF.
                                    string paramType = paramInfo.dE("other:odataparamtype");
                                    if ((rH.Le(paramType)) || (!paramType.StartsWith("Edm.") && !paramType.StartsWith("Collection(Edm.") && !paramType.StartsWith("#Collection(Edm.")))
                                        throw new OW("500", string.Concat("Unable to determine how to handle the parameter [", paramInfo.k(), "]."));

                                    QzU column = new QzU();
                                    column.J = paramInfo.k();
                                    column.o = paramType;
                                    column.w = paramInfo.k();
                                    column.F = input.PQ().PE().F(null);
                                    if (format.Contains("xml"))
                                        body.BK(Qzl.e(column, "  ", e()));
                                    else
                                        body.BK(body.i() > 0 ? ",\r\n" : "").BK(Qzl.q(column, "  ", e()));
                                }
                            }

                            // The collected column values of a table group become one nested
                            // element or property named after the group, formatted with the body
                            // format from GetBodyFormat.
                            if (groupColumns != null)
                            {
                                if (format.Contains("xml"))
                                {
                                    body.BK("  <" + group.i + ">" + Qzl.d("", "", "  ", null, null, columnValues, e(), GetBodyFormat(e()), "") + "  </" + group.i + ">");
                                }
                                else
                                {
                                    body.BK((body.i() > 0 ? ",\r\n" : "") + "  \"" + group.i + "\": " + Qzl.p("", "", "  ", entity.w, entity.P, columnValues, e(), GetBodyFormat(e()), dst, "storedprocedure"));
                                }
                            }
                        }

                        // JSON entries are wrapped in braces on their own lines; an XML body is
                        // used as built.
                        if (format.Contains("xml"))
                        {
                            postData = body.ToString();
                        }
                        else
                        {
                            postData = "{\r\n" + body.ToString() + "\r\n}";
                        }
                    }

                    // Closes the parenthesis opened after the procedure name, covering both the
                    // inline-parameter and the body case.
                    if (h)
                        url.BK(')');

                    int outputCount = 0;
                    bool isPrimitiveCollection = false;
                    string collectionName = "";

                    bool returnsComplexType = rH.DF(procedure.dE("other:returnscomplextype"), false);
                    bool usesCustomPaths = rH.DF(procedure.dE(""), false);

                    // Output shaping applies only while the virtual D() returns false. A complex
                    // return type with a name is pushed as a navigation entity. The custom-paths
                    // case maps the first Array or CustomType parameter under d/<procedure>.
                    // Otherwise each output parameter picks EntitySet or Singleton.
                    if (!D())
                    {
                        if (returnsComplexType && !rH.Le(procedure.dE("other:returnsname")))
                        {
                            base.N.gx("parenttype", "NavigationEntity");
                            base.N.gx("pushonnavigation", procedure.dE("other:returnsname"));
                        }
                        else if (usesCustomPaths)
                        {
                            string outputName = "";
                            for (int i = 0; i < S.h(); i++)
                            {
                                if (S.c(i) == vUW.Array || S.c(i) == vUW.CustomType)
                                {
                                    outputName = S.p(i); break;
                                }
                            }

                            base.N.gH("setcustompaths", "/json/d/");
                            base.N.gH("elementmap:path", "d/" + procedure.k()); base.N.gH("elementmap:name", outputName);
                            base.N.gx("repeatpath", procedure.k());
                            base.N.gH("elementmap:path", procedure.k()); base.N.gH("elementmap:name", outputName);
                        }
                        else
                        {
                            for (int i = 0; i < S.h(); i++)
                            {
                                if (S.c(i) == vUW.Array || S.c(i) == vUW.CustomType)
                                {
                                    outputCount++;
                                    var outputParam = S.r(i);
                                    string outputType = outputParam.dE("other:odataparamtype");
                                    bool isCollection = rH.DF(outputParam.dE("other:iscollection"), false);
                                    // Because && binds tighter than ||, Collection(Edm.String)
                                    // without the iscollection flag counts as Singleton, while
                                    // Collection(NS.Order) counts as EntitySet.
                                    if (isCollection || (outputType.StartsWith("Collection(")) && !outputType.StartsWith("Collection(Edm."))
                                        base.N.gx("parenttype", "EntitySet");
                                    else
                                        base.N.gx("parenttype", "Singleton");

                                    if (outputType.StartsWith("Collection(Edm."))
                                    {
                                        isPrimitiveCollection = true;
                                        collectionName = outputParam.dE("other:odataparamname");
                                    }

                                    // The scan stops after the second output parameter, which
                                    // keeps outputCount at 2 and skips the primitive-collection
                                    // path below.
                                    if (outputCount > 1) break;
                                }
                            }
                        }
                    }
                    // A single primitive-collection output is located by its name with dots turned
                    // into slashes, so "a.b" becomes "/a/b".
                    if (isPrimitiveCollection == true && outputCount == 1)
                    {
                        base.N.gx("xpathentityname", string.Concat("/", collectionName.Replace(".", "/")));
                    }

                    // postdata stays null when the parameters were placed in the URL.
                    base.N.gx("url", url.ToString());
                    base.N.gx("httpmethod", method);
                    base.N.gx("postdata", postData);
                    base.N.gx("addHeadersToOutput", "false");

                    context.gJ(new QpS(), base.N);
                }
            }
        }

        /// <summary>
        /// B is always read from the query. N, a, u, c, b and S are set only when B.c() is true and
        /// keep their values otherwise. A missing procedure, a b that does not hold exactly one
        /// entry, or a null S, along with any other exception in the lookup, ends up wrapped in a
        /// new Bd.
        /// </summary>
        protected internal void D(QQU context)
        {
            B = (Hzr)context.Ox("query");

            if (B.c() == true)
            {
                N = B.aD();

                try
                {
                    HzG procedureInfo = B.V();
                    if (procedureInfo == null)
                        throw GT.k("GetProcedureName", "The \"{0}\" Stored Procedure is not found.", B.e());
                    a = rH.Do(procedureInfo.s(), dsu.Iz());
                    u = rH.Do(procedureInfo.j(), dsu.aC());

                    c = procedureInfo.M();
                    b = dsu.Jv(a, u, c);
                    S = dsu.M(a, u, c);

                    if (!(b != null && b.Length == 1 && S != null))
                        throw new Bd("Unable to retrieve metadata about the stored procedure " + c + ".");
                }
                catch (Exception ex)
                {
                    throw new Bd(ex);
                }
            }
        }

        /// <summary>
        /// Copies a column's metadata into a new QzU. j is set only when the iscollection value
        /// passes the rH.Le check. The three navigation fields are copied for navigation columns,
        /// and also when navproperty passes the check and dsy is set.
        /// </summary>
        protected internal QzU k(QQU context, vvU columnInfo)
        {
            QzU column = new QzU();

            column.J = columnInfo.w();
            column.w = columnInfo.dE("other:internalcolumnname");
            column.b = columnInfo.i();
            column.D = columnInfo.Y();
            column.o = columnInfo.dE("other:internaldatatype");
            column.c = columnInfo.dE("other:schemanamespace");
            if (!rH.Le(columnInfo.dE("other:iscollection")))
                column.j = rH.DF(columnInfo.dE("other:iscollection"), false);
            column.M = columnInfo.G();
            column.dyy = rH.DF(columnInfo.dE("other:isnavigation"), false);
            if (column.dyy == true || (!rH.Le(columnInfo.dE("other:navproperty")) && (dsy)))
            {
                column.k = columnInfo.dE("other:navigationentityset");
                column.r = columnInfo.dE("other:naviscollection");
                column.h = columnInfo.dE("other:navproperty");
            }
            return column;
        }

        /// <summary>
        /// p skips all output shaping when this returns true.
        /// </summary>
        protected internal virtual bool D()
        {
            return false;
        }

        /// <summary>
        /// With h true, keys and parameters use parenthesised, comma-separated syntax; with h false
        /// they use ? and &amp;. O forces parameters into the URL even for methods other than GET.
        /// </summary>
        protected internal bool h = true;
        protected internal bool O = false;

        protected internal Hzr B = null;
        protected internal HGQ N = null;
        protected internal vQM[] b = null;
        protected internal HTY S = null;
        protected internal string c = null;
        protected internal string a = null;
        protected internal string u = null;
    }

    /// <summary>
    /// One parameter group: i is its odataparamname, w the associated table of the input that
    /// created it, and c maps each input to its parameter metadata in the order used when the URL
    /// or body is written.
    /// </summary>
    internal sealed class QFG
    {
        public string i = null;
        public string w = null;
        public vJd<HYY, vQW> c = new vJd<HYY, vQW>();
    }
#pragma warning restore 1591
}
