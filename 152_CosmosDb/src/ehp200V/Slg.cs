/*
 * Turns an Sdx query model over one table into SQL text wrapped in a KS request for "/json/query".
 * t() is the entry point. It chooses the FROM source: a plain alias, "alias IN path" for a dotted
 * table name, or join clauses. It then joins SELECT, an optional TOP, the select list, the WHERE
 * text and the GROUP BY text. Select items are columns, literals, functions rendered by the static
 * S (with argument types checked by k) or aggregates gathered into one VALUE object. While items
 * are built, columnAliases and aliasMap record renamed columns; Y exposes the first map, and the
 * flags read by v and a are set only during t.
 */
namespace ehp200V
{
    internal class Slg
    {
        /// <summary>
        /// Maps comparison operator codes to SQL text. The codes 1 to 6 and 11 are the only ones
        /// listed; any other code yields an empty string, so BuildWhere would place just two spaces
        /// between column and value.
        /// </summary>
        public static class WQ
        {
            public static string v(ndC op)
            {
                string result;
                switch (op)
                {
                    case (ndC)1:
                        {
                            result = "=";
                            break;
                        }

                    case (ndC)6:
                        {
                            result = "!=";
                            break;
                        }

                    case (ndC)5:
                        {
                            result = "<";
                            break;
                        }

                    case (ndC)4:
                        {
                            result = "<=";
                            break;
                        }

                    case (ndC)3:
                        {
                            result = ">";
                            break;
                        }

                    case (ndC)2:
                        {
                            result = ">=";
                            break;
                        }

                    case (ndC)11:
                        {
                            result = "IN";
                            break;
                        }

                    default:
                        {
                            result = "";
                            break;
                        }
                }

                return result;
            }
        }

        /// <summary>
        /// Maps logical connector codes to SQL text: 1 gives AND and 2 gives OR. Any other code,
        /// including 0, gives an empty string. BuildWhere treats 0 as "start a WHERE".
        /// </summary>
        public static class Wu
        {
            public static string U(npr logic)
            {
                string result;
                switch (logic)
                {
                    case (npr)1:
                        {
                            result = "AND";
                            break;
                        }

                    case (npr)2:
                        {
                            result = "OR";
                            break;
                        }

                    default:
                        {
                            result = "";
                            break;
                        }
                }

                return result;
            }
        }

        /// <summary>
        /// The alias under which AppendAggregates adds its count item. k() returns it.
        /// </summary>
        private readonly string countAlias = "EVDEFEN_COUNT";
        /// <summary>
        /// The default FROM alias. t() replaces it with the table's p() alias when p() differs from
        /// N(). Every column, group and WHERE reference built after that point uses the current
        /// value.
        /// </summary>
        private string tableAlias = "C";
        private Sdx query;
        private nMh table;
        /// <summary>
        /// Stays null until G is called. When it is null, t and AppendColumn skip all join
        /// handling.
        /// </summary>
        private nlQ<Slp> joins = null;

        /// <summary>
        /// Set by BuildWhere once its first AND/OR condition is written to rest. Every later
        /// condition then gets a leading space, while the first relies on the space BuildWhere
        /// inserts between where and rest.
        /// </summary>
        private bool conditionAppended = false;
        private BZ schema;
        private string tableName;
        private string dateFormat;
        /// <summary>
        /// Set by t() when the table name contains a dot and is not the _rid column's m() value.
        /// a() returns it.
        /// </summary>
        private bool nestedCollection = false;
        private bool aliased;
        /// <summary>
        /// Set by AppendColumn when an nMY item belongs to a table other than tableName. v()
        /// returns it.
        /// </summary>
        private bool projectsOtherTable;
        /// <summary>
        /// Keyed by a bare column, leaf or udf name. AppendColumn uses its keys to spot a second
        /// unaliased use of the same path.
        /// </summary>
        private gYv aliasMap = new gYv();
        /// <summary>
        /// Maps lower-cased paths and udf names to the names they carry in the output. Y() returns
        /// this map.
        /// </summary>
        private gYv columnAliases = new gYv();
        public Slg(BZ schema, Sdx query, nMh table, string dateFormat)
        {
            this.schema = schema;
            this.query = query;
            this.table = table;
            this.tableName = table.N();
            this.dateFormat = dateFormat;
        }

        /// <summary>
        /// Renders a function call as functionName(arg, arg, ...), optionally followed by " AS
        /// name". Column arguments become alias.column. Literals become their text, or dZ.qd of it
        /// for type 16. Nested npj arguments recurse with nested set to true, so they never get an
        /// AS suffix. Before each argument is written, k checks its type code against category and
        /// the argument's position.
        /// </summary>
        public static string S(npj function, string category, bool nested, BZ schema, string alias, bool omitAlias, gYv columnAliases, gYv aliasMap)
        {
            string functionName = function.k();
            gBS builder = new gBS(functionName).Md("(");
            string name = ((nlv)function).m();
            nlB parameter;
            string argument;
            bool first;
            npQ column;
            int columnType;
            nMf literal;
            int literalType;
            bool quote;
            string value, result;
            // When dZ.gP reports that name begins with "udf.", the text after the first dot
            // becomes the AS name. Both maps then record it against the full name; e.g. "udf.tax"
            // gives name "tax" and the entry tax -> "udf.tax". The call text itself still uses
            // functionName from function.k().
            bool flag = dZ.gP(name, "udf.", true);
            if (flag)
            {
                name = gYZ.G(name, name.IndexOf(".") + 1);
                columnAliases.s(name, "udf." + name);
                aliasMap.s(name, "udf." + name);
            }

            nlT<nlB> parameters = function.L().w();
            try
            {
                while (parameters.MoveNext())
                {
                    parameter = parameters.get_Current();
                    argument = "";
                    // first compares builder.B() with functionName.Length + 1, the length of the
                    // opening text functionName + "(". For "LOWER" that is 6. No argument rendered
                    // here is empty, so the value changes as soon as one argument has gone in.
                    first = (builder.B() == (functionName.Length + 1));
                    flag = (parameter is npQ);
                    if (flag)
                    {
                        column = (npQ)parameter;
                        // The type code comes from the schema entry for the column's J() name.
                        // That same name is used after the alias, e.g. C.city.
                        columnType = schema.h(column.J()).a();
                        Slg.k(functionName, category, first, columnType);
                        argument = alias + "." + column.J();
                    }
                    else
                    {
                        flag = parameter is nMf;
                        if (flag)
                        {
                            literal = (nMf)parameter;
                            literalType = literal.U();
                            quote = true;
                            Slg.k(functionName, category, first, literalType);
                            value = literal.I();
                            flag = dZ.rK(value);
                            if (flag)
                            {
                                // An empty literal is replaced by the two characters "" and quote
                                // is cleared, so dZ.qd is not applied on top of it.
                                value = "\"\"";
                                quote = false;
                            }

                            // Only non-empty type-16 literals pass through dZ.qd. Literals of any
                            // other type code are written as their raw I() text; e.g. a literal 3
                            // stays 3.
                            argument = ((literalType == 16 && quote != false)
                                        ? dZ.qd(value)
                                        : value);
                        }
                        else
                        {
                            flag = parameter is npj;
                            if (flag)
                            {
                                argument = Slg.S((npj)parameter, category, true, schema, alias, false, columnAliases, aliasMap);
                            }
                            else
                            {
                                // Any parameter that is not a column, a literal or a function
                                // stops the whole build with error code "500".
                                throw SlI.U("500", "Function parameter is not supported.", new object[0]);
                            }
                        }
                    }

                    flag = !first;
                    if (flag)
                    {
                        builder.Md(", ");
                    }

                    builder.Md(argument);
                }
            }
            finally
            {
                flag = (parameters != null);
                if (flag)
                {
                    ((System.IDisposable)parameters).Dispose();
                }
            }

            builder.Md(")");
            // Nested calls and callers passing omitAlias get no suffix. At the top level, e.g.
            // UPPER on column city with name up under alias C, the result is "UPPER(C.city) AS
            // up".
            flag = nested || omitAlias;
            if (!flag)
            {
                builder.Md(" AS ").Md(name);
            }

            result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Checks one function argument's type code against its function category and throws with
        /// code "500" on a mismatch. Under "string", the first argument must be code 16. Later
        /// arguments must be code 11 for substring, left, right and replicate, and code 16 for
        /// every other string function. Under "mathematical", each argument's code must satisfy
        /// t(int). Any other category passes unchecked. For SUBSTRING(name, 1, 3), name must be 16
        /// and both literals 11.
        /// </summary>
        public static void k(string functionName, string category, bool first, int dataType)
        {
            bool check = !dZ.Ik(category, "string");
            if (!check)
            {
                if (first)
                {
                    check = dataType == 16;
                    if (!check)
                    {
                        throw SlI.U("500", "The requested string function perform an operation only on string input values.", new object[0]);
                    }
                }
                else
                {
                    // functionName is lower-cased before each comparison, so SUBSTRING and
                    // Substring fall under the same rule.
                    check = !dZ.Ik(functionName.ToLower(), "substring") && !dZ.Ik(functionName.ToLower(), "left") && !dZ.Ik(functionName.ToLower(), "right") && !dZ.Ik(functionName.ToLower(), "replicate");
                    if (!check)
                    {
                        check = dataType == 11;
                        if (!check)
                        {
                            throw SlI.U("500", "The requested string function requires a number as second input value.", new object[0]);
                        }
                    }
                    else
                    {
                        check = dataType == 16;
                        if (!check)
                        {
                            throw SlI.U("500", "The requested string function perform an operation only on string input values.", new object[0]);
                        }
                    }
                }
            }
            else
            {
                // check starts out true for every category except "mathematical", so only that
                // category reaches the t(dataType) test.
                check = (!dZ.Ik(category, "mathematical") || Slg.t(dataType));
                if (!check)
                {
                    throw SlI.U("500", "The requested mathematical function perform an operation only on a number input value.", new object[0]);
                }
            }
        }

        /// <summary>
        /// Lists the seven type codes that k accepts for mathematical functions: 11, 8, 7, 15, 10,
        /// 2 and 12.
        /// </summary>
        public static bool t(int dataType)
        {
            bool result = dataType == 11
                        || dataType == 8
                        || dataType == 7
                        || dataType == 15
                        || dataType == 10
                        || dataType == 2
                        || dataType == 12;
            return result;
        }

        /// <summary>
        /// Builds the request text and changes instance state on the way: tableAlias, aliased,
        /// nestedCollection, the alias maps and projectsOtherTable. The select list is built only
        /// after the alias has been settled, so its column references use the final alias.
        /// </summary>
        public string t()
        {
            KS request = new KS();
            gBS source;
            string columns, top;
            Slp join;
            string clause, result;
            // A dotted table name counts as a nested collection unless it equals the _rid schema
            // column's m() value. In that case source starts empty and is later filled as "alias
            // IN path". Otherwise source starts with the current alias, which is still "C" at this
            // point.
            bool flag = !tableName.Contains(".") || dZ.Ik(this.schema.h("_rid").m(), tableName);
            if (!flag)
            {
                this.nestedCollection = true;
                source = new gBS();
            }
            else
            {
                source = new gBS(tableAlias);
            }

            // The table's own alias replaces "C" before BuildSelectList runs, and aliased records
            // that this happened.
            flag = dZ.Ik(table.p(), table.N());
            if (!flag)
            {
                tableAlias = table.p();
                aliased = true;
            }

            // query.EA() gives "*". TOP appears only when x() is above 0; e.g. x() = 10 gives
            // "SELECT TOP 10 ", and x() = 0 gives "SELECT ".
            columns = query.EA() ? "*" : BuildSelectList();
            top = query.x() > 0 ? "TOP " + query.x() + " " : "";
            flag = !nestedCollection;
            nlT<Slp> joinEnumerator;
            if (!flag)
            {
                flag = !aliased;
                if (!flag)
                {
                    // When aliased is true, tableAlias already equals p(), so both branches write
                    // the current alias. A table "c.items" with no alias of its own gives "C IN
                    // c.items".
                    source.Md(table.p()).Md(" IN ").Md(table.N());
                }
                else
                {
                    source.Md(tableAlias).Md(" IN ").Md(table.N());
                }
            }
            else
            {
                // For a non-nested table with its own alias, source becomes "C AS alias"; e.g. N
                // "orders" with p "o" gives "C AS o". Joins are read only on this path.
                flag = dZ.Ik(table.p(), table.N());
                if (!flag)
                {
                    tableAlias = table.p();
                    source.Md(" AS ").Md(tableAlias);
                    flag = (joins == null);
                    if (!flag)
                    {
                        joinEnumerator = joins.w();
                        try
                        {
                            while (joinEnumerator.MoveNext())
                            {
                                join = joinEnumerator.get_Current();
                                clause = join.p();
                                // A clause that dZ.gP finds starting with "JOIN" is added after a
                                // space, e.g. "C AS o JOIN i IN o.items". Any other clause
                                // discards the source built so far and becomes the whole source on
                                // its own.
                                flag = dZ.gP(clause, "JOIN", true);
                                if (!flag)
                                {
                                    source = new gBS();
                                }
                                else
                                {
                                    source.Md(" ");
                                }

                                source.Md(clause);
                            }
                        }
                        finally
                        {
                            flag = (joinEnumerator == null);
                            if (!flag)
                            {
                                ((System.IDisposable)joinEnumerator).Dispose();
                            }
                        }
                    }
                }
            }

            // Assembles the query text in the order SELECT, TOP, columns, FROM, source, then the
            // WHERE text and the GROUP BY text, each of which is empty when there is nothing to
            // add.
            request.U("/json/query", (("SELECT " + top) + columns + " FROM " + source) + this.BuildWhere() + this.BuildGroupBy(), So<Sx>.x);
            result = request.ToString();
            return result;
        }

        /// <summary>
        /// Produces " GROUP BY " followed by alias.name for each group item, separated by ", ". It
        /// produces empty text when there are no groups; e.g. city and state give " GROUP BY
        /// C.city, C.state". Each name goes through schema.t, and a CQ from that call keeps the
        /// original name.
        /// </summary>
        private string BuildGroupBy()
        {
            gBS builder = new gBS();
            gYp<Sdx.WK> groups = query.t();
            int index = 0;

            while (index < groups.L())
            {
                Sdx.WK item = groups.D(index);
                nlv expression = item.E();
                builder.Md(builder.B() > 0 ? ", " : " GROUP BY ");
                string name = expression.J();
                try
                {
                    name = this.schema.t(name);
                }
                catch (CQ)
                {
                }

                builder.Md(tableAlias).Md(".").Md(name);
                index++;
            }

            string result;
            result = builder.ToString();
            return result;
        }

        public gYv Y()
        {
            gYv result = columnAliases;
            return result;
        }

        /// <summary>
        /// Builds the column list. When query.U() or query.ES() holds, the whole list comes from
        /// AppendAggregates. Otherwise each select item is rendered by its kind: a comma-named
        /// item, a column, or a function. Items of any other kind add nothing.
        /// </summary>
        private string BuildSelectList()
        {
            gBS builder = new gBS();
            if (query.U() || query.ES())
            {
                AppendAggregates(builder);
            }
            else
            {
                int index = 0;
                while (index < query.c().L())
                {
                    Sdx.WK item = query.c().D(index);
                    nlv expression = item.E();
                    string name = expression.J();
                    // A name containing a comma is written as "[name] AS alias" and needs an m()
                    // alias that differs from it; e.g. "a,b" with alias ab gives "[a,b] AS ab". A
                    // missing alias throws "Expected alias name.".
                    bool flag = !name.Contains(",");
                    if (!flag)
                    {
                        string alias = expression.m();
                        flag = dZ.Ik(name, alias);
                        if (!flag)
                        {
                            flag = (builder.B() == 0);
                            if (!flag)
                            {
                                builder.Md(", ");
                            }

                            builder.Md("[").Md(name).Md("] AS ").Md(alias);
                        }
                        else
                        {
                            throw SlI.U("500", "Expected alias name.", new object[0]);
                        }
                    }
                    else
                    {
                        flag = expression is npQ;
                        if (flag)
                        {
                            AppendColumn(builder, expression, name);
                        }
                        else
                        {
                            flag = expression is npj;
                            if (flag)
                            {
                                npj function = (npj)expression;
                                string functionName = function.J();
                                string category = Sda.q().c(functionName.ToLower());
                                bool known = !dZ.rK(category);

                                // A "document" function ends the list at once. It calls query.s
                                // with the function's m(), records each select item's m() -> J()
                                // in columnAliases, and returns "*". Any items built before it are
                                // dropped.
                                if (dZ.Ik(functionName, "document"))
                                {
                                    this.query.s(((nlv)function).m());

                                    for (int selectedIndex = 0; selectedIndex < this.query.c().L(); selectedIndex++)
                                    {
                                        Sdx.WK selected = query.c().D(selectedIndex);
                                        nlv column = selected.E();
                                        columnAliases.s(column.m(), column.J());
                                    }

                                    return "*";
                                }

                                // A function whose lowered name has a category from Sda.q().c is
                                // rendered by S with that category, so its arguments are
                                // type-checked.
                                if (known)
                                {
                                    string text = S(function, category, false, this.schema, tableAlias, false, this.columnAliases, this.aliasMap);
                                    flag = (builder.B() == 0);
                                    if (!flag)
                                    {
                                        builder.Md(", ");
                                    }
                                    builder.Md(text);
                                }
                                else
                                {
                                    // An uncategorised function is kept only when its name starts
                                    // with "udf."; it then goes through S with a null category.
                                    // Other unknown functions are left out without an error.
                                    flag = dZ.gP(functionName, "udf.", true);
                                    if (flag)
                                    {
                                        string text = S(function, null, false, this.schema, tableAlias, false, this.columnAliases, this.aliasMap);
                                        flag = (builder.B() == 0);
                                        if (!flag)
                                        {
                                            builder.Md(", ");
                                        }

                                        builder.Md(text);
                                    }
                                }
                            }
                        }
                    }

                    index++;
                }
            }

            string result;
            result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Writes one column item, preceded by ", " when the builder already holds text. An SlK
        /// item writes its literal text and name. An nMY item writes "*" for the main table, or the
        /// other table's p(). A plain column resolves a schema path and becomes either a path under
        /// the alias or a source["name"] access, with an optional AS.
        /// </summary>
        private void AppendColumn(gBS builder, nlv expression, string name)
        {
            npQ column = (npQ)expression;
            string path, alias, leaf, source;
            bool matchesJoin;
            bool flag = !(column is SlK);
            if (!flag)
            {
                SlK literal = (SlK)column;
                flag = (builder.B() == 0);
                if (!flag)
                {
                    builder.Md(", ");
                }

                // The output is the cached literal text, a space, and m() as its alias.
                builder.Md(literal.J()).Md(" ").Md(literal.m());
            }
            else
            {
                // When expression.E() matches tableName, the item is "*". Otherwise it is the
                // other table's p() text and projectsOtherTable is set.
                flag = !(expression is nMY);
                if (!flag)
                {
                    flag = (builder.B() == 0);
                    if (!flag)
                    {
                        builder.Md(", ");
                    }

                    flag = dZ.Ik(this.tableName, expression.E());
                    if (!flag)
                    {
                        builder.Md(expression.eg().p());
                        this.projectsOtherTable = true;
                    }
                    else
                    {
                        builder.Md("*");
                    }
                }
                else
                {
                    // path is schema.t(name) when schema.q(name) holds, and otherwise the name
                    // itself. alias is " AS " + m() only when m() differs from J().
                    path = this.schema.q(name) ? this.schema.t(name) : name;
                    alias = !dZ.Ik(column.J(), column.m()) ? " AS " + column.m() : "";
                    // An alias containing the Sda.cse character is rejected with error code "500"
                    // before anything is written.
                    flag = !alias.Contains(Sda.cse + "");
                    if (flag)
                    {
                        // For a path containing Sda.cse, leaf is the text after the last
                        // occurrence. When no alias was given, it defaults to " AS " +
                        // dZ.qL(path). columnAliases gets the lower-cased path and aliasMap maps
                        // leaf to path before the path is rewritten.
                        flag = path.Contains(Sda.cse + "");
                        if (flag)
                        {
                            leaf = gYZ.G(path, path.LastIndexOf(Sda.cse + "") + 1);
                            flag = dZ.rK(alias);
                            if (flag)
                            {
                                alias = " AS " + dZ.qL(path);
                            }

                            this.columnAliases.s(path.ToLower(), dZ.qL(path));
                            this.aliasMap.s(leaf, path);
                            // When Sda.m(path) holds, BuildPath gives the bracketed form, e.g.
                            // C["a"]["b"] followed by the alias. Otherwise the output is alias +
                            // "." + Sda.I(path, ".").
                            flag = Sda.m(path);
                            if (flag)
                            {
                                path = this.BuildPath(path);
                                path = this.tableAlias + path + alias;
                            }
                            else
                            {
                                path = Sda.I(path, ".");
                                path = this.tableAlias + "." + path + alias;
                            }
                        }
                        else
                        {
                            // The source is tableAlias, unless the column's own table eg() has an
                            // alias p() that differs from its name N(); then that alias is used.
                            source = this.tableAlias;
                            flag = (expression.eg() != null);
                            if (flag)
                            {
                                flag = dZ.Ik(expression.eg().N(), expression.eg().p());
                                source = flag
                                        ? this.tableAlias
                                        : expression.eg().p();
                            }

                            // An unaliased column whose path is already a key in aliasMap is
                            // renamed path + "_1", and that name is recorded in columnAliases. For
                            // example, a second price column becomes C["price"] AS price_1.
                            flag = dZ.rK(alias) && this.aliasMap.ContainsKey(path);
                            if (flag)
                            {
                                alias = " AS " + path + "_1";
                                this.columnAliases.s(path.ToLower(), path + "_1");
                            }

                            // Recording every plain path here is what lets the duplicate check
                            // above catch a later unaliased use of the same column.
                            this.aliasMap.s(path, alias);
                            matchesJoin = false;
                            flag = (this.joins != null);
                            if (flag)
                            {
                                nlT<Slp> joinEnumerator = this.joins.w();
                                try
                                {
                                    // The loop stops at the first join whose o() equals the path.
                                    while (!matchesJoin && joinEnumerator.MoveNext())
                                    {
                                        Slp join = joinEnumerator.get_Current();
                                        string joinColumn = join.o();
                                        if (dZ.Ik(joinColumn, path))
                                        {
                                            matchesJoin = true;
                                        }
                                    }
                                }
                                finally
                                {
                                    flag = (joinEnumerator != null);
                                    if (flag)
                                    {
                                        ((System.IDisposable)joinEnumerator).Dispose();
                                    }
                                }
                            }

                            // A column that matches a join is written as path + alias, without a
                            // source. Any other column is written as source["path"] + alias, e.g.
                            // C["name"] AS n.
                            path = matchesJoin
                                    ? path + alias
                                    : source + "[\"" + path + "\"]" + alias;
                        }

                        flag = (builder.B() == 0);
                        if (!flag)
                        {
                            builder.Md(", ");
                        }

                        builder.Md(path);
                    }
                    else
                    {
                        throw SlI.U("500", "Column aliases, cannot contain special characters like '.'", new object[0]);
                    }
                }
            }
        }

        /// <summary>
        /// Builds one "VALUE {...}" object as the whole select list. Column items become "m()":
        /// alias.schemaName, and function items go through BuildAggregate, which writes its own
        /// "alias": prefix. When query.U() holds, a count item named countAlias is added last. That
        /// item is parsed from a small count(*) statement, so it takes the same BuildAggregate path
        /// as the user's aggregates.
        /// </summary>
        private void AppendAggregates(gBS builder)
        {
            gBS value = new gBS("VALUE {");
            int index = 0;
            bool flag;
            while (index < query.c().L())
            {
                Sdx.WK item = query.c().D(index);
                nlv expression = item.E();
                string name = expression.J();
                // "VALUE {" is 7 characters long, so ", " is added only once something longer than
                // the opening text is present.
                flag = value.B() <= ("VALUE {").Length;
                if (!flag)
                {
                    value.Md(", ");
                }

                flag = expression is npj;
                if (!flag)
                {
                    flag = expression is npQ;
                    if (flag)
                    {
                        string key = "\"" + expression.m() + "\": ";
                        // Unlike BuildGroupBy, there is no catch around schema.t here, so a
                        // failing lookup ends the build.
                        name = this.schema.t(name);
                        value.Md(key).Md(this.tableAlias).Md(".").Md(name);
                    }
                }
                else
                {
                    string aggregate = BuildAggregate(expression);
                    value.Md(aggregate);
                }

                index++;
            }

            flag = !query.U();
            if (!flag)
            {
                // The count expression is the item reached through count.D().Vj().Y(0) in the
                // parsed statement.
                njY count = njY.o(dZ.Pu("select count(*) as {0} from dummy", new string[] { countAlias }));
                value.Md(", ").Md(BuildAggregate(count.D().Vj().Y(0)));
            }

            value.Md("}");
            builder.Md(value);
        }

        /// <summary>
        /// Splits a column on Sda.cse and writes each part for which dZ.AG is false as ["part"].
        /// For example, parts a and b give ["a"]["b"]; callers put the alias in front, giving
        /// C["a"]["b"].
        /// </summary>
        private string BuildPath(string column)
        {
            gBS path = new gBS();
            string[] parts = dZ.Pr(column, Sda.cse);
            int index = 0;
            while (index < parts.Length)
            {
                string part = parts[index];
                bool empty = dZ.AG(part);
                if (!empty)
                {
                    path.Md("[\"").Md(part).Md("\"]");
                }

                index++;
            }

            string result;
            result = path.ToString();
            return result;
        }

        /// <summary>
        /// Renders one aggregate as "alias": FUNC(arg). Column arguments use the c() name of
        /// schema.h's definition, or the raw name when that lookup throws CQ. nMY columns give
        /// FUNC(1), and literals go through dZ.qd. Functions or other expressions as arguments
        /// throw error "500". Only one ")" is written after the loop; e.g. SUM over amount aliased
        /// total gives "total": SUM(C.amount).
        /// </summary>
        private string BuildAggregate(nlv aggregate)
        {
            string functionName = aggregate.k();
            string alias = aggregate.m();
            string prefix = "\"" + alias + "\": ";
            gBS builder = new gBS(prefix);
            nlT<nlB> parameters = ((npj)aggregate).L().w();
            bool flag;
            try
            {
                while (parameters.MoveNext())
                {
                    nlB parameter = parameters.get_Current();
                    flag = parameter is npQ;
                    if (!flag)
                    {
                        flag = parameter is nMf;
                        if (!flag)
                        {
                            throw SlI.U("500", "Cannot perform aggregations over functions or expressions.", new object[0]);
                        }
                        else
                        {
                            string value = ((nMf)parameter).I();
                            builder.Md(functionName).Md("(").Md(dZ.qd(value));
                        }
                    }
                    else
                    {
                        npQ column = (npQ)parameter;
                        flag = column is nMY;
                        if (!flag)
                        {
                            string name = column.J();
                            try
                            {
                                nYU definition = schema.h(name);
                                name = definition.c();
                            }
                            catch (CQ)
                            {
                            }

                            builder.Md(functionName).Md("(").Md(tableAlias).Md(".").Md(name);
                        }
                        else
                        {
                            builder.Md(functionName).Md("(1");
                        }
                    }
                }
            }
            finally
            {
                flag = (parameters != null);
                if (flag)
                {
                    ((System.IDisposable)parameters).Dispose();
                }
            }

            builder.Md(")");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Builds the WHERE text from query.B(). A criterion goes into where when its logic code is
        /// 0 or where is still empty; otherwise it goes into rest behind the AND/OR text from Wu.U.
        /// The result is where, then a space, then rest. For example, a = 1 followed by OR b = 2
        /// gives " WHERE C.a = 1 OR C.b = 2".
        /// </summary>
        private string BuildWhere()
        {
            gBS result = new gBS();
            gBS where = new gBS();
            gBS rest = new gBS();
            bool flag;
            System.Collections.IEnumerator enumerator = query.B().GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    CALDAVIO criterion = (CALDAVIO)enumerator.Current;
                    string column = criterion.B();
                    string value = this.FormatValue(criterion);
                    string op = " " + Slg.WQ.v(criterion.q()) + " ";
                    npr logic = criterion.s();
                    string target;
                    // The target is chosen in order. When Sda.m holds, it is the bracketed path
                    // under the alias. A dotted name, while Sda.cse is not ".", gives
                    // alias["a.b"]. A "BUILTIN:" prefix leaves the text after the first colon
                    // unchanged and without an alias. Anything else gives alias + "." +
                    // Sda.I(column, ".").
                    flag = Sda.m(column);
                    if (flag)
                    {
                        target = tableAlias + BuildPath(column);
                    }
                    else if (column.Contains(".") && !dZ.Ik(Sda.cse + "", "."))
                    {
                        target = tableAlias + "[\"" + column + "\"]";
                    }
                    else if (dZ.gP(column, "BUILTIN:", true))
                    {
                        target = gYZ.G(column, column.IndexOf(":") + 1);
                    }
                    else
                    {
                        target = tableAlias + "." + Sda.I(column, ".");
                    }

                    // A criterion with logic 0, or the first criterion of all, takes the WHERE
                    // branch.
                    flag = (logic != (npr)0) && (where.B() != 0);
                    if (!flag)
                    {
                        where.Md(" WHERE ").Md(target).Md(op).Md(value);
                    }
                    else
                    {
                        flag = conditionAppended;
                        if (!flag)
                        {
                            rest.Md(Slg.Wu.U(logic)).Md(" ").Md(target).Md(op).Md(value);
                            conditionAppended = true;
                        }
                        else
                        {
                            rest.Md(" ").Md(Slg.Wu.U(logic)).Md(" ").Md(target).Md(op).Md(value);
                        }
                    }
                }
            }
            finally
            {
                System.IDisposable disposable = (enumerator as System.IDisposable);
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // rest is added only when it holds text, so a query with a single condition gets no
            // trailing space.
            result.Md(where);
            flag = rest.B() == 0;
            if (!flag)
            {
                result.Md(" ").Md(rest);
            }

            string text;
            text = result.ToString();
            return text;
        }

        /// <summary>
        /// Formats a criterion value by the schema column's type code. Code 6 passes through
        /// CT.B(value).q with Sda.L(dateFormat) and then dZ.qd. Codes 5 and 16 go through dZ.qd,
        /// item by item for operator 11 (IN). Other codes stay raw, and IN wraps the raw text in
        /// parentheses. With no schema column, dZ.rm decides between the raw value and dZ.qd of it.
        /// </summary>
        private string FormatValue(CALDAVIO criterion)
        {
            nYU column = criterion.c();
            string value = criterion.a();
            ndC op = criterion.q();
            gBS builder;
            string item, result;
            bool flag = (column == null);
            if (!flag)
            {
                switch (column.a())
                {
                    case 6:
                        {
                            result = dZ.qd(CT.B(value).q(Sda.L(dateFormat), true));
                            break;
                        }

                    case 5:
                    case 16:
                        {
                            flag = !(op == (ndC)(11));
                            if (!flag)
                            {
                                builder = new gBS("(");
                                // The IN value is split on commas and each item goes through
                                // dZ.qd, so "a,b" becomes "(" + qd(a) + ", " + qd(b) + ")".
                                string[] values = dZ.PP(value, ",");
                                int index = 0;
                                while (index < values.Length)
                                {
                                    item = values[index];
                                    // While B() is still 1, only "(" is present, so the first item
                                    // gets no leading comma.
                                    flag = (builder.B() == 1);
                                    if (!flag)
                                    {
                                        builder.Md(", ");
                                    }

                                    builder.Md(dZ.qd(item));
                                    index++;
                                }

                                result = builder.Md(")").ToString();
                            }
                            else
                            {
                                result = dZ.qd(value);
                            }

                            break;
                        }

                    default:
                        {
                            flag = !(op == (ndC)(11));
                            if (!flag)
                            {
                                // For raw types, IN keeps the caller's comma list as it is, e.g.
                                // "1,2" becomes "(1,2)".
                                result = "(" + value + ")";
                            }
                            else
                            {
                                result = value;
                            }

                            break;
                        }
                }
            }
            else
            {
                flag = dZ.rm(value);
                if (flag)
                {
                    result = value;
                }
                else
                {
                    result = dZ.qd(value);
                }
            }

            return result;
        }

        /// <summary>
        /// This must be called before t() for joins to shape FROM or the way AppendColumn renders
        /// columns.
        /// </summary>
        public void G(nlQ<Slp> joins)
        {
            this.joins = joins;
        }

        /// <summary>
        /// This is set only while t() builds the select list, so it reads false until then.
        /// </summary>
        public bool v()
        {
            bool result = projectsOtherTable;
            return result;
        }

        /// <summary>
        /// This is set only by t(), so it reads false until then.
        /// </summary>
        public bool a()
        {
            bool result = nestedCollection;
            return result;
        }

        public string k()
        {
            string result = countAlias;
            return result;
        }
    }
}
