/*
 * Turns a parsed request into query text for a document collection. BuildSelectStatement settles
 * the root alias and the FROM source first, then asks BuildSelectList for the projection (or uses
 * "*" for wildcards), appends BuildWhereClause and BuildGroupByClause, and writes the whole text
 * under "/json/query" into a StringBuilderSink. While columns are built it fills columnAliases and
 * columnPaths, which callers read afterwards through GetColumnAliases, and it sets the flags read
 * by HasComputedColumn and IsRootAliased. SetJoins must be called before BuildSelectStatement for
 * joins to take effect. Because alias and conditionJoined are left changed, a second build on the
 * same instance starts from that state.
 */
namespace CosmosDb.Metadata
{
    internal class SelectQueryBuilder
    {
        /// <summary>
        /// Alias given to the count entry appended to aggregate queries; GetCountAlias exposes it.
        /// </summary>
        private string countAlias = "EVDEFEN_COUNT";

        private SqlRequestBuilder request;
        private readonly PartitionKeyRef table;
        private RBH<PartitionKeyRange> joins;

        private readonly SchemaCatalog catalog;
        private readonly string tableName;
        private readonly string dateFormat;

        /// <summary>
        /// Prefix written before every column path. It starts as "C" and becomes table.f() whenever
        /// jA says that differs from table.B().
        /// </summary>
        private string alias = "C";
        /// <summary>
        /// Set once the first AND/OR predicate is written, so each later one gets a leading space.
        /// It is never reset.
        /// </summary>
        private bool conditionJoined = false;

        /// <summary>
        /// rootAliased makes the FROM source "&lt;alias&gt; IN &lt;table&gt;". hasComputedColumn
        /// records that an RGR column produced a projection other than "*". hasAlias records that
        /// table.f() differs from table.B().
        /// </summary>
        private bool rootAliased;
        private bool hasComputedColumn;
        private bool hasAlias;

        /// <summary>
        /// columnAliases maps lowercased output names to their emitted alias text. columnPaths maps
        /// a leaf or plain column name to its path or alias clause, and is also used to spot
        /// repeated plain columns.
        /// </summary>
        private KeyIndex columnAliases = new KeyIndex();
        private KeyIndex columnPaths = new KeyIndex();

        public SelectQueryBuilder(SchemaCatalog catalog, SqlRequestBuilder request, PartitionKeyRef table, string dateFormat)
        {
            this.catalog = catalog;
            this.request = request;
            this.table = table;
            this.tableName = table.B();
            this.dateFormat = dateFormat;
        }

        /// <summary>
        /// Produces "F(arg, arg)", where F is the node's W() text, and adds " AS name" only to
        /// top-level calls that are not already aliased. Identifier arguments become
        /// "&lt;alias&gt;.&lt;R()&gt;" after their catalog type code is checked, parameters become
        /// literals, and nested ColumnKey arguments recurse. Any other argument type throws "500".
        /// A name passing the Xs check for "udf." is cut after its first '.', and both maps then
        /// link the short name to "udf." plus that name. For "udf.tax", both maps get tax → udf.tax
        /// and the suffix becomes " AS tax".
        /// </summary>
        public static string BuildFunctionCall(ColumnKey function, string category, bool nested, SchemaCatalog catalog, string alias, bool isAliased, KeyIndex aliases, KeyIndex paths)
        {
            string functionName = ((ColumnNode)function).W();
            StringAccumulator sb = new StringAccumulator(functionName).ep("(");
            string name = function.E();
            if (ConnectionStringUtil.Xs(name, "udf.", true))
            {
                name = PathHelper.u(name, name.IndexOf(".") + 1);
                aliases.l(name, "udf." + name);
                paths.l(name, "udf." + name);
            }

            using (RBA<ExpressionNode> iterator = function.W().x())
            {
                while (iterator.MoveNext())
                {
                    ExpressionNode argument = iterator.Current;
                    string argumentText = "";
                    // An argument counts as first only while the text is still just "F(", whose
                    // length is the function name length plus one; for "LOWER" that is 6. Every
                    // argument text is non-empty, so the test turns false after the first append.
                    bool isFirst = (sb.H() == (functionName.Length + 1));
                    if (argument is IdentifierNode)
                    {
                        IdentifierNode column = (IdentifierNode)argument;
                        int dataType = catalog.q(column.R()).j();
                        ValidateFunctionInput(functionName, category, isFirst, dataType);
                        argumentText = alias + "." + column.R();
                    }
                    else if (argument is ParameterNode)
                    {
                        ParameterNode parameter = (ParameterNode)argument;
                        int dataType = parameter.R();
                        bool quote = true;

                        ValidateFunctionInput(functionName, category, isFirst, dataType);

                        string value = parameter.m();
                        // When cI holds for the value, the argument becomes the two-character
                        // literal "" and skips FH, even for type code 16.
                        if (ConnectionStringUtil.cI(value))
                        {
                            value = "\"\"";
                            quote = false;
                        }

                        // Only type code 16 values go through FH; values of other types are
                        // inserted as raw text.
                        argumentText = (dataType == 16 && quote != false) ? ConnectionStringUtil.FH(value) : value;
                    }
                    else if (argument is ColumnKey)
                    {
                        argumentText = BuildFunctionCall((ColumnKey)argument, category, true, catalog, alias, false, aliases, paths);
                    }
                    else
                    {
                        throw ErrorMessageFactory.CreateException("500", "Function parameter is not supported.");
                    }

                    if (!isFirst)
                    {
                        sb.ep(", ");
                    }

                    sb.ep(argumentText);
                }
            }

            sb.ep(")");

            // Nested calls pass nested=true and stop at ")", so only the outermost call ever
            // carries an alias.
            if (!(nested || isAliased))
            {
                sb.ep(" AS ").ep(name);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Enforces argument type codes by category. For "string", the first argument must be code
        /// 16; later arguments of substring, left, right and replicate must be code 11, and later
        /// arguments of other string functions must be code 16. For "mathematical", every argument
        /// must satisfy IsNumericOperand. Any other category, including the null passed for udf
        /// calls, checks nothing. For example, SUBSTRING(name, 1, 3) needs codes 16, 11 and 11.
        /// </summary>
        public static void ValidateFunctionInput(string functionName, string category, bool isFirst, int dataType)
        {
            // Check we can run this functions with the arguments supplied
            if (ConnectionStringUtil.jA(category, "string"))
            {
                if (isFirst)
                {
                    if (dataType != 16)
                        throw ErrorMessageFactory.CreateException("500", "The requested string function perform an operation only on string input values.");
                }
                else
                {
                    if (ConnectionStringUtil.jA(functionName.ToLower(), "substring") ||
                    ConnectionStringUtil.jA(functionName.ToLower(), "left") ||
                    ConnectionStringUtil.jA(functionName.ToLower(), "right") ||
                    ConnectionStringUtil.jA(functionName.ToLower(), "replicate"))
                    {
                        if (dataType != 11)
                            throw ErrorMessageFactory.CreateException("500", "The requested string function requires a number as second input value.");
                    }
                    else if (dataType != 16)
                    {
                        throw ErrorMessageFactory.CreateException("500", "The requested string function perform an operation only on string input values.");
                    }
                }
            }
            else if (ConnectionStringUtil.jA(category, "mathematical") && !IsNumericOperand(dataType))
            {
                throw ErrorMessageFactory.CreateException("500", "The requested mathematical function perform an operation only on a number input value.");
            }
        }

        /// <summary>
        /// The seven type codes that mathematical functions accept as numeric.
        /// </summary>
        public static bool IsNumericOperand(int dataType) =>
            dataType == 11 || dataType == 8 || dataType == 7 || dataType == 15 || dataType == 10 || dataType == 2 || dataType == 12;

        /// <summary>
        /// The alias is replaced before BuildSelectList runs, so projected columns already use the
        /// final alias. The output is "SELECT ", the TOP clause, the projection, " FROM ", the
        /// source, the WHERE text and the GROUP BY text. With a top count of 10, a wildcard
        /// request, no separate table alias and no predicates or grouping, this gives "SELECT TOP
        /// 10 * FROM C".
        /// </summary>
        public string BuildSelectStatement()
        {
            StringBuilderSink sb = new StringBuilderSink();

            // The source starts as the alias text held before any reassignment, so the later " AS"
            // branch yields "C AS <new alias>".
            StringAccumulator source = new StringAccumulator(this.alias);
            // A table name containing '.' that jA says differs from the catalog's "_rid" entry g()
            // is read as "<alias> IN <table>". The source text is therefore cleared here and
            // rebuilt below.
            if (tableName.Contains(".") && !ConnectionStringUtil.jA(catalog.q("_rid").g(), tableName))
            {
                rootAliased = true;
                source = new StringAccumulator();
            }

            if (!ConnectionStringUtil.jA(table.f(), table.B()))
            {
                alias = table.f();
                hasAlias = true;
            }

            string select = request.HasWildcard() ? "*" : BuildSelectList();
            // TOP is written only for a positive count, followed by a space before the projection.
            string top = request.GetTopCount() > 0 ? "TOP " + request.GetTopCount() + " " : "";

            if (rootAliased)
            {
                if (hasAlias)
                {
                    source.ep(table.f()).ep(" IN ").ep(table.B());
                }
                else
                {
                    source.ep(alias).ep(" IN ").ep(table.B());
                }
            }
            else if (!ConnectionStringUtil.jA(table.f(), table.B()))
            {
                alias = table.f();
                source.ep(" AS ").ep(alias);

                if (joins != null)
                {
                    using (RBA<PartitionKeyRange> it = joins.x())
                    {
                        while (it.MoveNext())
                        {
                            PartitionKeyRange joinTable = it.Current;
                            string join = joinTable.GetPartitionKey();

                            if (ConnectionStringUtil.Xs(join, "JOIN", true))
                            {
                                source.ep(" ");
                            }
                            else
                            {
                                source = new StringAccumulator();
                            }

                            source.ep(join);
                        }
                    }
                }
            }

            sb.f("/json/query", "SELECT " + top + select + " FROM " + source + BuildWhereClause() + BuildGroupByClause(), KindTable<JsonValueKind>.alf);
            return sb.ToString();
        }

        /// <summary>
        /// Each grouped column becomes "&lt;alias&gt;.&lt;name&gt;"; the first is preceded by "
        /// GROUP BY " and the rest by ", ". Columns a and b give " GROUP BY C.a, C.b" when
        /// catalog.x returns them unchanged. When catalog.x throws ConnectorException, the name
        /// stays as written.
        /// </summary>
        private string BuildGroupByClause()
        {
            StringAccumulator sb = new StringAccumulator();
            ValueList<SqlRequestBuilder.ExpressionEntry> groupBy = this.request.GetGroupByList();
            for (int i = 0; i < groupBy.u(); i++)
            {
                SqlRequestBuilder.ExpressionEntry entry = groupBy.R(i);
                ColumnNode column = entry.GetRecord();
                sb.ep(sb.H() > 0 ? ", " : " GROUP BY ");

                string name = column.R();
                try
                {
                    name = catalog.x(name);
                }
                catch (ConnectorException) { }
                sb.ep(alias).ep(".").ep(name);
            }

            return sb.ToString();
        }

        public KeyIndex GetColumnAliases() => columnAliases;

        /// <summary>
        /// Aggregate and nested-select requests get a single VALUE object instead of a column list.
        /// Otherwise entries are written in order, separated by ", ". Names containing "," become
        /// "[name] AS alias" and must carry a different alias, or "500" is thrown. Identifiers go
        /// to AppendColumn. ColumnKey functions go to BuildFunctionCall when they have a category,
        /// or when they pass the Xs check for "udf." (called with a null category, so no type
        /// checks run). A ColumnKey with neither adds nothing.
        /// </summary>
        private string BuildSelectList()
        {
            StringAccumulator sb = new StringAccumulator();
            if (request.IsAggregateQuery() || request.HasNestedSelect())
            {
                AppendValueObject(sb);
            }
            else
            {
                for (int i = 0; i < request.GetSelectList().u(); i++)
                {
                    SqlRequestBuilder.ExpressionEntry entry = request.GetSelectList().R(i);
                    ColumnNode column = entry.GetRecord();
                    string name = column.R();

                    if (name.Contains(","))
                    {
                        string aliasName = column.E();
                        if (!ConnectionStringUtil.jA(name, aliasName))
                        {
                            if (sb.H() > 0) sb.ep(", ");
                            sb.ep("[").ep(name).ep("] AS ").ep(aliasName);
                        }
                        else
                        {
                            throw ErrorMessageFactory.CreateException("500", "Expected alias name.");
                        }
                    }
                    else if (column is IdentifierNode)
                    {
                        AppendColumn(sb, column, name);
                    }
                    else if (column is ColumnKey)
                    {
                        ColumnKey key = (ColumnKey)column;
                        string functionName = key.R();
                        // The category is looked up by the lowercased function name, and
                        // hasCategory is true when cI does not hold for the result.
                        string category = DocumentDbBase.BuildFunctionCategories().B(functionName.ToLower());
                        bool hasCategory = !ConnectionStringUtil.cI(category);

                        // The "document" function replaces the whole projection. It sets the next
                        // token from the key, maps every select entry's E() to its R() in
                        // columnAliases, and returns "*" at once, dropping any columns already
                        // written.
                        if (ConnectionStringUtil.jA(functionName, "document"))
                        {
                            request.SetNextToken(key.E());
                            for (int j = 0; j < request.GetSelectList().u(); j++)
                            {
                                SqlRequestBuilder.ExpressionEntry selected = request.GetSelectList().R(j);
                                ColumnNode selectedColumn = selected.GetRecord();
                                columnAliases.l(selectedColumn.E(), selectedColumn.R());
                            }
                            return "*";
                        }
                        else if (hasCategory)
                        {
                            string functionCall = BuildFunctionCall(key, category, false, catalog, alias, false, columnAliases, columnPaths);
                            if (sb.H() > 0) sb.ep(", ");
                            sb.ep(functionCall);
                        }
                        else if (ConnectionStringUtil.Xs(functionName, "udf.", true))
                        {
                            string functionCall = BuildFunctionCall(key, null, false, catalog, alias, false, columnAliases, columnPaths);
                            if (sb.H() > 0) sb.ep(", ");
                            sb.ep(functionCall);
                        }
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Handles three identifier shapes. A FunctionColumn writes its cached expression text and
        /// its name. An RGR column writes aG().f() and sets hasComputedColumn when its m() differs
        /// from tableName, and writes "*" otherwise. Any other identifier is resolved through the
        /// catalog when catalog.n(name) holds, and gets " AS &lt;FP(E())&gt;" when R() and E()
        /// differ. Its lowercased E() is recorded in columnAliases, and it is written either as a
        /// bracketed nested path or as a single property. An alias containing the path separator
        /// throws "500".
        /// </summary>
        private void AppendColumn(StringAccumulator sb, ColumnNode column, string name)
        {
            IdentifierNode identifier = (IdentifierNode)column;
            if (identifier is FunctionColumn)
            {
                FunctionColumn functionColumn = (FunctionColumn)identifier;
                if (sb.H() > 0) sb.ep(", ");
                sb.ep(functionColumn.GetExpressionText()).ep(" ").ep(functionColumn.E());
            }
            else if (column is RGR)
            {
                if (sb.H() > 0) sb.ep(", ");
                if (!ConnectionStringUtil.jA(tableName, column.m()))
                {
                    sb.ep(column.aG().f());
                    hasComputedColumn = true;
                }
                else
                {
                    sb.ep("*");
                }
            }
            else
            {
                string path;
                if (catalog.n(name))
                    path = catalog.x(name);
                else
                    path = name;

                string aliasClause = !ConnectionStringUtil.jA(identifier.R(), identifier.E()) ? " AS " + ConnectionStringUtil.FP(identifier.E()) : "";
                columnAliases.l(identifier.E().ToLower(), ConnectionStringUtil.FP(identifier.E()));

                if (!aliasClause.Contains(DocumentDbBase.PathSeparator.ToString()))
                {
                    if (path.Contains(DocumentDbBase.PathSeparator.ToString()))
                    {
                        // For a nested path, the leaf after the last separator maps to the full
                        // path in columnPaths, and the alias defaults to FP of the full path. The
                        // output is the alias followed by BuildBracketedPath.
                        string leaf = PathHelper.u(path, path.LastIndexOf(DocumentDbBase.PathSeparator.ToString()) + 1);
                        if (ConnectionStringUtil.cI(aliasClause))
                        {
                            aliasClause = " AS " + ConnectionStringUtil.FP(path);
                        }

                        columnAliases.l(path.ToLower(), ConnectionStringUtil.FP(path));
                        columnPaths.l(leaf, path);

                        path = BuildBracketedPath(path);
                        path = alias + path + aliasClause;
                    }
                    else
                    {
                        string source;
                        if (column.aG() != null)
                        {
                            // The column's own source f() is used only when it differs from its
                            // B(); otherwise the builder alias applies.
                            source = ConnectionStringUtil.jA(column.aG().B(), column.aG().f()) ? alias : column.aG().f();
                        }
                        else
                        {
                            source = alias;
                        }

                        // A plain column that is already in columnPaths and has no alias of its
                        // own gets the alias "<path>_1", which is also recorded in columnAliases.
                        if (ConnectionStringUtil.cI(aliasClause) && columnPaths.ContainsKey(path))
                        {
                            aliasClause = " AS " + path + "_" + 1;
                            columnAliases.l(path.ToLower(), path + "_" + 1);
                        }

                        columnPaths.l(path, aliasClause);

                        // A path that jA matches to some join's GetMaxKey() is written bare,
                        // followed by its alias clause. All other paths become source["path"];
                        // "name" with source C gives C["name"].
                        bool isJoined = false;
                        if (joins != null)
                        {
                            using (RBA<PartitionKeyRange> it = joins.x())
                            {
                                while (it.MoveNext())
                                {
                                    PartitionKeyRange joinTable = it.Current;
                                    string joinKey = joinTable.GetMaxKey();

                                    if (ConnectionStringUtil.jA(joinKey, path))
                                    {
                                        isJoined = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (isJoined)
                        {
                            path = path + aliasClause;
                        }
                        else
                        {
                            path = source + "[\"" + path + "\"]" + aliasClause;
                        }
                    }

                    if (sb.H() > 0) sb.ep(", ");
                    sb.ep(path);

                }
                else
                {
                    throw ErrorMessageFactory.CreateException("500", "Column aliases, cannot contain special characters like '.'");
                }
            }
        }

        /// <summary>
        /// Builds "VALUE {...}" with one entry per select item: ColumnKey items go through
        /// BuildAggregate, and identifiers become "\"E()\": &lt;alias&gt;.&lt;catalog name&gt;". A
        /// separator is added only once the text is longer than "VALUE {". For aggregate queries,
        /// one more entry is appended after ", ", built by BuildAggregate from the parsed count
        /// query that is formatted with countAlias. Unlike in BuildGroupByClause, a
        /// ConnectorException from catalog.x propagates here.
        /// </summary>
        private void AppendValueObject(StringAccumulator target)
        {
            StringAccumulator sb = new StringAccumulator("VALUE {");
            for (int i = 0; i < request.GetSelectList().u(); i++)
            {
                SqlRequestBuilder.ExpressionEntry entry = request.GetSelectList().R(i);
                ColumnNode column = entry.GetRecord();
                string name = column.R();

                if (sb.H() > "VALUE {".Length) sb.ep(", ");
                if (column is ColumnKey)
                {
                    ColumnKey key = (ColumnKey)column;
                    string aggregate = BuildAggregate(key);
                    sb.ep(aggregate);
                }
                else if (column is IdentifierNode)
                {
                    string property = "\"" + column.E() + "\": ";
                    name = catalog.x(name);
                    sb.ep(property).ep(alias).ep(".").ep(name);
                }
            }

            if (request.IsAggregateQuery())
            {
                QueryParser countQuery = QueryParser.H(ConnectionStringUtil.wf("select count(*) as {0} from dummy", new string[] { this.countAlias }));
                sb.ep(", ").ep(BuildAggregate(countQuery.j().Cb().x(0)));
            }

            sb.ep("}");
            target.ep(sb);
        }

        /// <summary>
        /// Splits the path on the separator and wraps each part in brackets, with no leading alias;
        /// callers prepend it. The first loop joins the parts that come before the first part for
        /// which Pv holds, and catalog.n on that prefix decides known. A part is left unquoted, as
        /// [part], only when Pv holds for it and the prefix is known. Otherwise each part is
        /// quoted, so parts a and b give ["a"]["b"].
        /// </summary>
        private string BuildBracketedPath(string path)
        {
            StringAccumulator result = new StringAccumulator();

            string[] parts = ConnectionStringUtil.wx(path, DocumentDbBase.PathSeparator);
            int count = 0;
            StringAccumulator prefix = new StringAccumulator();
            foreach (string part in parts)
            {
                if (ConnectionStringUtil.Pv(part))
                {
                    break;
                }

                prefix.ep(count == 0 ? "" : DocumentDbBase.PathSeparator.ToString()).ep(part);
                count++;
            }

            bool known = catalog.n(prefix.ToString());
            foreach (string part in parts)
            {
                var flag = ConnectionStringUtil.Pv(part);

                result.ep("[").
                   ep(!flag || !known ? "\"" : "").
                   ep(part).
                   ep(!flag || !known ? "\"" : "").
                   ep("]");
            }

            return result.ToString();
        }

        /// <summary>
        /// Writes "\"E()\": " followed by the W() function text and its argument. An RGR argument
        /// gives "F(1". An identifier gives "F(&lt;alias&gt;.&lt;column&gt;", using the catalog's
        /// W() name when catalog.q succeeds. A parameter gives "F(" with FH of its value. The
        /// closing ")" is appended after the loop. Any other argument, such as a nested function,
        /// throws "500".
        /// </summary>
        private string BuildAggregate(ColumnNode column)
        {
            string functionName = column.W();
            string name = column.E();

            string property = "\"" + name + "\"" + ": ";
            StringAccumulator sb = new StringAccumulator(property);

            using (RBA<ExpressionNode> iterator = ((ColumnKey)column).W().x())
            {
                while (iterator.MoveNext())
                {
                    ExpressionNode argument = iterator.Current;
                    if (argument is IdentifierNode)
                    {
                        IdentifierNode identifier = (IdentifierNode)argument;
                        if (identifier is RGR) // RGR should be *
                        {
                            sb.ep(functionName).ep("(1");
                        }
                        else
                        {
                            string columnName = identifier.R();

                            try
                            {
                                ColumnInfo info = catalog.q(columnName);
                                columnName = info.W();
                            }
                            catch (ConnectorException) { }

                            sb.ep(functionName).ep("(").ep(alias).ep(".").ep(columnName);
                        }
                    }
                    else if (argument is ParameterNode)
                    {
                        string value = ((ParameterNode)argument).m();
                        sb.ep(functionName).ep("(").ep(ConnectionStringUtil.FH(value));
                    }
                    else
                    {
                        throw ErrorMessageFactory.CreateException("500", "Cannot perform aggregations over functions or expressions.");
                    }
                }
            }

            sb.ep(")");
            string result = sb.ToString();
            return result;
        }

        /// <summary>
        /// Writes predicates in list order. A column name that passes the Xs check for "BUILTIN:"
        /// is used as the text after its first ':'; other names become the alias plus
        /// BuildBracketedPath. The first predicate, or one whose logical value is 0, goes after "
        /// WHERE ". Later predicates go into a second buffer, each prefixed by its AND/OR keyword,
        /// and the two buffers are joined by one space. So a = v1 followed by b = v2 with RQC.And
        /// gives " WHERE C["a"] = &lt;v1&gt; AND C["b"] = &lt;v2&gt;", provided RQC.And is not 0
        /// and Pv holds for neither name.
        /// </summary>
        private string BuildWhereClause()
        {
            StringAccumulator sb = new StringAccumulator();

            StringAccumulator whereClause = new StringAccumulator();
            StringAccumulator joinedConditions = new StringAccumulator();

            foreach (FilterClause filter in this.request.GetPredicateList())
            {
                string columnName = filter.m();
                string value = FormatFilterValue(filter);
                // An operator with no symbol maps to "", which leaves two spaces between the
                // target and the value.
                string op = " " + ComparisonOperators.ToSymbol(filter.k()) + " ";
                RQC logical = filter.B();

                string target;
                if (ConnectionStringUtil.Xs(columnName, "BUILTIN:", true))
                {
                    target = PathHelper.u(columnName, columnName.IndexOf(":") + 1);
                }
                else
                {
                    target = alias + BuildBracketedPath(columnName);
                }

                if (logical == 0 || whereClause.H() == 0)
                {
                    whereClause.ep(" WHERE ").ep(target).ep(op).ep(value);
                }
                else if (conditionJoined == false)
                {
                    joinedConditions.ep(LogicalOperators.ToKeyword(logical)).ep(" ").ep(target).ep(op).ep(value);
                    conditionJoined = true;
                }
                else
                {
                    joinedConditions.ep(" ").ep(LogicalOperators.ToKeyword(logical)).ep(" ").ep(target).ep(op).ep(value);
                }
            }

            sb.ep(whereClause);
            if (joinedConditions.H() > 0)
            {
                sb.ep(" ").ep(joinedConditions);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Formats a predicate value by the column's type code. Without column info, the value is
        /// kept raw when cH holds and passed through FH otherwise. Codes 5 and 16 go through FH;
        /// for IN, the value is split by ww on "," into "(FH(a), FH(b))", where the length test
        /// against 1 means only "(" has been written so far. Code 6 is parsed by DateParser and
        /// reformatted with the escaped dateFormat before FH. Other codes stay raw and are wrapped
        /// in parentheses for IN.
        /// </summary>
        private string FormatFilterValue(FilterClause filter)
        {
            ColumnInfo column = filter.D();
            string value = filter.g();
            RmB comparison = filter.k();
            if (column == null)
            {
                return ConnectionStringUtil.cH(value) ? value : ConnectionStringUtil.FH(value);
            }

            switch (column.j())
            {
                case 5:
                case 16:
                    if (comparison == RmB.In)
                    {
                        StringAccumulator sb = new StringAccumulator("(");
                        string[] items = ConnectionStringUtil.ww(value, ",");
                        for (int i = 0; i < items.Length; i++)
                        {
                            string item = items[i];
                            if (sb.H() != 1)
                            {
                                sb.ep(", ");
                            }
                            sb.ep(ConnectionStringUtil.FH(item));
                        }
                        return sb.ep(")").ToString();
                    }
                    else
                    {
                        return ConnectionStringUtil.FH(value);
                    }

                case 6:
                    DateParser date = DateParser.A(value);
                    return ConnectionStringUtil.FH(date.W(DocumentDbBase.EscapeDateTimeFormat(dateFormat), true));

                default:
                    if (comparison == RmB.In)
                    {
                        return "(" + value + ")";
                    }
                    return value;
            }
        }

        /// <summary>
        /// Must be called before BuildSelectStatement, because the joins feed both the FROM source
        /// and the bare-path check in AppendColumn.
        /// </summary>
        public void SetJoins(RBH<PartitionKeyRange> joins)
        {
            this.joins = joins;
        }

        /// <summary>
        /// Meaningful only after BuildSelectStatement has run, since only that build sets it.
        /// </summary>
        public bool HasComputedColumn() => hasComputedColumn;

        public bool IsRootAliased() => rootAliased;

        public string GetCountAlias() => countAlias;

        public static class ComparisonOperators
        {
            public static string ToSymbol(RmB comparison)
            {
                switch (comparison)
                {
                    case RmB.Equal: return "=";
                    case RmB.NotEqual: return "!=";
                    case RmB.LessThan: return "<";
                    case RmB.LessThanOrEqual: return "<=";
                    case RmB.GreaterThan: return ">";
                    case RmB.GreaterThanOrEqual: return ">=";
                    // IN is written as a bare keyword; FormatFilterValue supplies the
                    // parenthesized list.
                    case RmB.In: return "IN";
                    default: return "";
                }
            }
        }

        public static class LogicalOperators
        {
            public static string ToKeyword(RQC logical)
            {
                switch (logical)
                {
                    case RQC.And: return "AND";
                    case RQC.Or: return "OR";
                    default: return "";
                }
            }
        }
    }
}
