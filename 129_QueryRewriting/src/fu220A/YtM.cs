/*
 * Turns a parsed statement on one table into request data: for API tables, those whose lower-cased
 * u() name Ygc.x.f maps, equality filters become name/value pairs and ME.A gives the path; for
 * other tables it writes piped query text from search, where, fields, rename, dedup, stats, eval,
 * sort and head stages. The caller sets the table with lX and the table info with lD, then calls
 * f. f parses the select list or SET values, then the condition. k then joins the SET values with
 * the built text. Support flags carry between these steps, and R reads filterSupported before X
 * sets it.
 */
namespace fu220A
{
    using dx2061;
    using System;
    internal class YtM : Ypu
    {
        /// <summary>
        /// Data-type codes compared with on(): boolean SET values are lower-cased, and string
        /// values are quoted and escaped in comparisons and IN lists.
        /// </summary>
        private const int BooleanType = 3;
        private const int StringType = 16;
        /// <summary>
        /// Statement kind: Select builds the pipeline in R, Delete skips SET parsing, and every
        /// other kind goes through ParseSetValues.
        /// </summary>
        private WOp operation;
        /// <summary>
        /// Set through lM; when true, R leaves out the stage that removes the listed internal
        /// fields.
        /// </summary>
        public bool x = false;
        /// <summary>
        /// Set by R when the select list holds a function; CheckGroupedField then skips its check.
        /// </summary>
        public bool don = false;
        private global::fu220A.Qr table = null;
        private WJn tableInfo = null;
        private WtL statement = null;
        /// <summary>
        /// Field and JW pairs from SET values, and from objectname filters when trackIdentifiers is
        /// on; read through v().
        /// </summary>
        private WhI<YtM.wJ> objectValues = new WhI<YtM.wJ>();
        /// <summary>
        /// Name/value pairs for API tables, from equality filters and from the datamodelid added on
        /// INSERT.
        /// </summary>
        private WhI<pt> requestParameters = new WhI<pt>();
        /// <summary>
        /// Maps a field or aggregate text to a pair, the alias and "true" or "false"; only "true"
        /// entries are written in the rename stage, since aggregates already get their alias
        /// through AS in the stats clause.
        /// </summary>
        private cXs<string, string[]> renames = new cXs<string, string[]>();
        /// <summary>
        /// SET values keyed by lower-cased column name, filter name or custom.&lt;key&gt;; h copies
        /// them and k adds the query text to that copy.
        /// </summary>
        private cvn values = new cvn();
        private WhI<string> fields = new WhI<string>();
        /// <summary>
        /// Names seen more than once in the select list or as aggregate arguments; with renames
        /// they decide which eval assignments R writes.
        /// </summary>
        private WhI<string> duplicateFields = new WhI<string>();
        /// <summary>
        /// searchClause holds plain comparisons and whereClause holds isnull, isnotnull and like
        /// calls; savedSearchClause holds saved-search parameter terms; the other builders feed the
        /// stages R appends to pipeline.
        /// </summary>
        private cvk searchClause = new cvk();
        private cvk savedSearchClause = new cvk();
        private cvk pipeline = new cvk();
        private cvk whereClause = new cvk();
        private cvk dedupFields = new cvk();
        private cvk statsClause = new cvk();
        private cvk groupByFields = new cvk();
        private cvk sortClause = new cvk();
        private cvk havingClause = new cvk();
        private cvk evalClause = new cvk();
        /// <summary>
        /// Cleared when a condition can't be expressed; R, g and k then leave out the stages that
        /// depend on it.
        /// </summary>
        private bool filterSupported = true;
        private bool savedSearchSupported = false;
        private bool trackIdentifiers = false;
        /// <summary>
        /// Starts true; lD resets it from the statement through T.
        /// </summary>
        private bool isApiTable = true;
        private string dataModelId = "";
        /// <summary>
        /// Column given to fillnull when COUNT(*) runs on a table without _time; set by
        /// BuildAggregate.
        /// </summary>
        private string fillNullField = "";
        private string keyValue = "";
        private string tablePath = "";
        private bool aggregationSupported = true;
        /// <summary>
        /// Set by B(column, query) for one-argument functions; while the stats clause is empty it
        /// makes I() report aggregation as unsupported.
        /// </summary>
        private bool hasAggregate = false;
        private bool isSavedSearch = false;
        /// <summary>
        /// Columns flagged issearchparam, keyed by C(); loaded in X for saved-search tables and
        /// used to split conditions between the two filter builders.
        /// </summary>
        private cXs<string, WuI> searchParameters = new cXs<string, WuI>();
        /// <summary>
        /// Field to value pairs for saved-search parameters whose column has other:mirror set; read
        /// through s().
        /// </summary>
        private cXs<string, string> mirroredValues = new cXs<string, string>();
        /// <summary>
        /// Only stores its arguments. lX and lD must follow before f, because f reads tableInfo and
        /// the filter builders read table.
        /// </summary>
        public YtM(WtL statement, WOp operation)
        {
            this.statement = statement;
            this.operation = operation;
        }
        /// <summary>
        /// Sets isSavedSearch from the table info, builds the select pipeline or the SET values,
        /// then builds the condition filter and returns the path that X set.
        /// </summary>
        public string f()
        {
            this.isSavedSearch = pf.vQ(this.tableInfo.SU("other:savedsearch"), false);
            if (this.operation.Equals(WOp.Select))
            {
                this.R();
            }
            else if (!this.operation.Equals(WOp.Delete))
            {
                this.ParseSetValues();
            }
            // The condition from VO is cast to Wgc; X also sets tablePath for both kinds of table.
            this.X((Wgc)this.statement.VO());
            return this.tablePath;
        }
        public cXs<string, string> s()
        {
            return this.mirroredValues;
        }
        /// <summary>
        /// Builds the condition's text and returns false when any part can't be pushed into the
        /// request. For API tables the equality pairs become request parameters. For other tables a
        /// saved-search pass runs first, then the condition is built twice: once as search
        /// comparisons and once as function calls for the where stage.
        /// </summary>
        public bool X(Wgc condition)
        {
            if (this.isApiTable)
            {
                // CollectRestParameters fills requestParameters as it walks the tree.
                this.filterSupported = this.CollectRestParameters(condition);
                // Looks up the names this statement lists per operation; parameterNames is the
                // list for the current operation.
                cXs<WOp, string[]> operations = Ygc.x.f(this.statement.u().ToLower());
                string[] parameterNames = operations.f(this.operation);
                this.tablePath = ME.A(this.requestParameters, parameterNames, true);
                // If requestParameters.Vd() is above zero after ME.A, the filter is reported as
                // unsupported, whatever CollectRestParameters returned.
                if (this.requestParameters.Vd() > 0)
                {
                    this.filterSupported = false;
                }
                return this.filterSupported;
            }
            else
            {
                // Repeats the saved-search check from f and loads the search-parameter columns, so
                // that IsSearchParameter can route each comparison.
                if (pf.vQ(this.tableInfo.SU("other:savedsearch"), false))
                {
                    this.isSavedSearch = true;
                    this.LoadSearchParameters();
                }
                if (this.isSavedSearch)
                {
                    // Saved-search terms go to savedSearchClause; BuildFilter skips those fields,
                    // so each comparison lands in only one clause.
                    this.savedSearchSupported = this.BuildSavedSearchFilter(condition, this.savedSearchClause, false);
                }
                this.filterSupported = this.BuildFilter(condition, this.searchClause, false, false);
                if (this.filterSupported)
                {
                    // The second pass, with functionsOnly true, writes isnull, isnotnull and like
                    // calls into whereClause. It runs only when the first pass succeeded, and its
                    // return value is not checked.
                    this.BuildFilter(condition, this.whereClause, false, true);
                }
                this.tablePath = this.tableInfo.SU("OTHER:TABLEPATH");
                // A plain table with a supported filter returns true; a saved-search table also
                // needs its saved-search terms to succeed.
                return this.filterSupported && (!this.isSavedSearch || this.savedSearchSupported);
            }
        }
        /// <summary>
        /// Collects the table's columns whose issearchparam setting passes pf.vQ, keyed by C().
        /// </summary>
        private void LoadSearchParameters()
        {
            WuI[] columns = this.table.g();
            for (int index = 0; index < columns.Length; index++)
            {
                if (pf.vQ(columns[index].SU("issearchparam"), false))
                {
                    this.searchParameters.em(columns[index].C(), columns[index]);
                }
            }
        }
        private bool IsSearchParameter(string name)
        {
            return this.searchParameters.ContainsKey(name);
        }
        /// <summary>
        /// Accepts only a tree of AND nodes over equality comparisons; an OR, a NOT, another
        /// operator or an unmapped field gives false. Each accepted equality adds a lower-cased
        /// field and value pair, so Name = 'x' AND Id = '5' yields (name, x) and (id, 5). A null
        /// condition or any other node kind yields true and adds nothing.
        /// </summary>
        private bool CollectRestParameters(Wgc condition)
        {
            if (condition is Wgb)
            {
                Wgb binary = (Wgb)condition;
                if (binary.h().Equals(Wfa.And))
                {
                    // Both sides are walked before the results are combined, so pairs from the
                    // left side stay in requestParameters even when the right side fails.
                    bool left = this.CollectRestParameters(binary.f());
                    bool right = this.CollectRestParameters(binary.n());
                    return left && right;
                }
                return false;
            }
            else if (condition is Wga)
            {
                Wga comparison = (Wga)condition;
                JW column = new JW();
                JW value = new JW();
                WaM op = comparison.Wm();
                // ME.Y fills column and value from the comparison; when it returns false the
                // comparison can't be mapped.
                if (!ME.Y(comparison, column, value, this.table, op, "other:filtername"))
                {
                    return false;
                }
                if (!op.Equals(WaM.Equal))
                {
                    return false;
                }
                string field = this.GetFilterField(column, value);
                if (pf.DY(field))
                {
                    return false;
                }
                string text = value.jb();
                this.requestParameters.Add(new pt(field.ToLower(), text));
                // With trackIdentifiers on, the value also feeds keyValue, dataModelId or
                // objectValues, which X(), g() and v() return.
                if (this.trackIdentifiers)
                {
                    if (column.Y.oi() && pf.DY(column.Y.oB()))
                    {
                        this.keyValue = text;
                    }
                    if (cvL.M(field, "datamodelid"))
                    {
                        this.dataModelId = text;
                    }
                    if (!this.operation.Equals(WOp.Delete) && cvL.M(field, "objectname"))
                    {
                        // For objectname, on any operation but Delete, the column's x is set to
                        // the text before the column is stored in objectValues.
                        column.x = text;
                        this.objectValues.Add(new YtM.wJ(field.ToLower(), column));
                    }
                }
            }
            return !(condition is Wgg);
        }
        /// <summary>
        /// Starts a walk with a fresh branch state and a fresh shared state, so flags from one pass
        /// don't leak into the next.
        /// </summary>
        private bool BuildFilter(Wgc condition, cvk output, bool negated, bool functionsOnly)
        {
            return this.BuildFilterNode(condition, output, negated, new YtM.wG(), new YtM.wG(), functionsOnly);
        }
        /// <summary>
        /// Writes the condition as nested, parenthesised text and returns whether all of it could
        /// be written. state.L marks a branch that holds an isnull, isnotnull or like test, and
        /// shared.L marks an AND that joined such a branch with a plain one. Plain and function
        /// parts go to different clauses, search and where. For that reason an OR over branches
        /// that differ in the mark, or anywhere after such an AND, returns false.
        /// </summary>
        private bool BuildFilterNode(Wgc condition, cvk output, bool negated, YtM.wG state, YtM.wG shared, bool functionsOnly)
        {
            if (condition is Wgb)
            {
                Wgb binary = (Wgb)condition;
                cvk left = new cvk();
                cvk right = new cvk();
                // Each side gets its own copy of the state, so a mark from one side shows only
                // when the two are compared below.
                YtM.wG leftState = new YtM.wG(state);
                YtM.wG rightState = new YtM.wG(state);
                bool leftOk = this.BuildFilterNode(binary.f(), left, negated, leftState, shared, functionsOnly);
                bool rightOk = this.BuildFilterNode(binary.n(), right, negated, rightState, shared, functionsOnly);
                string joiner = " ";
                // Under negation AND and OR swap places, by De Morgan: NOT (a = 1 AND b = 2) takes
                // the OR branch with negated children and gives ' NOT a = 1 ' OR ' NOT b = 2 '.
                if (binary.h() == (negated ? Wfa.Or : Wfa.And))
                {
                    joiner = " AND ";
                    if (leftState.L != rightState.L)
                    {
                        shared.L = true;
                    }
                }
                else if (binary.h() == (negated ? Wfa.And : Wfa.Or))
                {
                    joiner = " OR ";
                    if (leftState.L != rightState.L || shared.L)
                    {
                        return false;
                    }
                }
                // The joiner is padded once more, so AND becomes '  AND  '. If either side is
                // empty there is no joiner, so a = 1 with an empty right side gives '((a = 1 ))'.
                joiner = left.M() == 0 || right.M() == 0 ? "" : " " + joiner + " ";
                output.db("(");
                if (left.M() != 0)
                {
                    output.db("(" + left + ")");
                }
                output.db(joiner);
                if (right.M() != 0)
                {
                    output.db("(" + right + ")");
                }
                output.db(")");
                // The parent sees the combined mark of both sides.
                state.L = leftState.L || rightState.L;
                // When both sides are empty the output is just '()', and it is handed to P over
                // its full length so that it counts as an empty side for the parent.
                if (output.ToString().Equals("()"))
                {
                    output.P(0, output.M());
                }
                return leftOk && rightOk;
            }
            else if (condition is Wgg)
            {
                // A NOT node flips negation for its child, so a NOT inside a NOT is undone.
                return this.BuildFilterNode(((Wgg)condition).f(), output, !negated, state, shared, functionsOnly);
            }
            else if (condition is Wga)
            {
                Wga comparison = (Wga)condition;
                JW column = new JW();
                JW value = new JW();
                WaM op = comparison.Wm();
                if (!ME.Y(comparison, column, value, this.table, op, "other:filtername"))
                {
                    return false;
                }
                // An empty field means the comparison can't be mapped, so the whole filter is
                // reported as unsupported.
                string field = this.GetFilterField(column, value);
                if (pf.DY(field))
                {
                    return false;
                }
                // Search-parameter fields are left to BuildSavedSearchFilter; for them this branch
                // writes nothing and the node returns true.
                if (!this.IsSearchParameter(field))
                {
                    // These operators have a form only as function calls, so the branch is marked
                    // for the AND and OR checks above.
                    if (op.Equals(WaM.IsNull)
                    || op.Equals(WaM.IsNotNull)
                    || op.Equals(WaM.Like)
                    )
                    {
                        state.L = true;
                    }
                    int dataType = column.jV().on();
                    string text = value.jb();
                    // IN list items are appended after value.jb(), each followed by a comma.
                    // Strings are escaped and quoted, date types become the two pieces of pf.Dq's
                    // text joined by a dot, and other types are kept as given. Items x and y on a
                    // string column add '"x","y",', and the last character, a comma, is then cut.
                    if (op.Equals(WaM.In))
                    {
                        WhI<string> items = value.jW();
                        if (items.Vd() > 0)
                        {
                            cvX<string> itemIterator = items.I();
                            try
                            {
                                while (itemIterator.MoveNext())
                                {
                                    string item = itemIterator.Current;
                                    if (dataType == StringType)
                                    {
                                        text = text + "\"" + YtM.EscapeValue(item) + "\",";
                                    }
                                    else if (YtM.IsDateType(dataType))
                                    {
                                        long time = DL.P(item, false, true).WU();
                                        string epoch = pf.Dq(time);
                                        text = text + cvL.QW(epoch, 0, 10) + "." + cvL.QW(epoch, 10, 13) + ",";
                                    }
                                    else
                                    {
                                        text = text + item + ",";
                                    }
                                }
                            }
                            finally
                            {
                                if (itemIterator != null)
                                {
                                    ((IDisposable)itemIterator).Dispose();
                                }
                            }
                            text = cvL.QW(text, 0, text.Length - 1);
                        }
                    }
                    // The search pass and the where pass walk the same tree and differ only here:
                    // one writes comparisons, the other writes function calls.
                    if (functionsOnly)
                    {
                        string functionCondition = this.BuildFunctionCondition(field, text, op, dataType, negated);
                        output.db(functionCondition);
                        // Empty text means the operator has no function form, so a plain
                        // comparison fails in this pass. isnull, isnotnull and like are exempt
                        // only when not negated.
                        return !pf.DY(functionCondition) || (op.Equals(WaM.IsNull) || op.Equals(WaM.IsNotNull) || op.Equals(WaM.Like)) && !negated;
                    }
                    else
                    {
                        string comparisonText = this.BuildComparison(field, text, op, dataType, negated);
                        output.db(comparisonText);
                        // In this pass isnull, isnotnull and like give no text but still pass when
                        // not negated, because the where pass writes them. Under NOT they have no
                        // form in either pass, and a negated IN also gives no text, so the node
                        // fails.
                        return !pf.DY(comparisonText) || (op.Equals(WaM.IsNull) || op.Equals(WaM.IsNotNull) || op.Equals(WaM.Like)) && !negated;
                    }
                }
            }
            // Comparisons on search-parameter fields, and node kinds other than binary, NOT and
            // comparison, add nothing and count as supported.
            return true;
        }
        /// <summary>
        /// Writes the where-stage form of isnull, isnotnull and like, padded with spaces; the like
        /// pattern is escaped and double-quoted and the field is single-quoted. Every other
        /// operator, and any negated one, gives empty text.
        /// </summary>
        private string BuildFunctionCondition(string field, string value, WaM op, int dataType, bool negated)
        {
            cvk result = new cvk();
            if (!negated)
            {
                if (op.Equals(WaM.IsNull))
                {
                    result.db(" isnull(" + field + ") ");
                }
                else if (op.Equals(WaM.IsNotNull))
                {
                    result.db(" isnotnull(" + field + ") ");
                }
                else if (op.Equals(WaM.Like))
                {
                    result.db(" like('" + field + "',\"" + YtM.EscapeValue(value) + "\") ");
                }
            }
            string text = result.ToString();
            return text;
        }
        /// <summary>
        /// Writes only comparisons on search-parameter fields, using operators without spaces, and
        /// places the terms from both sides one after the other, separated by a space.
        /// </summary>
        private bool BuildSavedSearchFilter(Wgc condition, cvk output, bool negated)
        {
            if (condition is Wgb)
            {
                Wgb binary = (Wgb)condition;
                cvk left = new cvk();
                cvk right = new cvk();
                bool leftOk = this.BuildSavedSearchFilter(binary.f(), left, negated);
                bool rightOk = this.BuildSavedSearchFilter(binary.n(), right, negated);
                // A side with terms under an OR, or under an AND once negated, fails. For example,
                // p = 1 OR q = 2 on search parameters returns false, while an OR whose sides hold
                // no search-parameter terms passes.
                if ((left.M() != 0 || right.M() != 0) && binary.h() == (negated ? Wfa.And : Wfa.Or))
                {
                    return false;
                }
                if (left.M() != 0)
                {
                    // Saved-search terms are joined with a space only, with no AND, OR or
                    // parentheses, so an OR over saved-search terms is not handled here.
                    output.db(left).db(" ");
                }
                if (right.M() != 0)
                {
                    output.db(right);
                }
                return leftOk && rightOk;
            }
            else if (condition is Wgg)
            {
                return this.BuildSavedSearchFilter(((Wgg)condition).f(), output, !negated);
            }
            else if (condition is Wga)
            {
                Wga comparison = (Wga)condition;
                JW column = new JW();
                JW value = new JW();
                WaM op = comparison.Wm();
                if (!ME.Y(comparison, column, value, this.table, op, "other:filtername"))
                {
                    return false;
                }
                WuI columnInfo = column.jV();
                string field = this.GetFilterField(column, value);
                if (pf.DY(field))
                {
                    return false;
                }
                if (this.IsSearchParameter(field))
                {
                    int dataType = columnInfo.on();
                    string text = value.jb();
                    // A non-null value on a column with other:mirror is recorded in mirroredValues
                    // under the field name before the comparison text is built.
                    if (text != null && pf.vQ(columnInfo.SU("other:mirror"), false))
                    {
                        this.mirroredValues.em(field, text);
                    }
                    string comparisonText = this.BuildComparison(field, text, op, dataType, negated);
                    output.db(comparisonText);
                    // isnull and isnotnull give no text here yet still pass; like and a negated IN
                    // give none and fail.
                    if (pf.DY(comparisonText) && !(op.Equals(WaM.IsNull) || op.Equals(WaM.IsNotNull)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Formats the field, operator and value as a comparison. The value is quoted, converted or
        /// padded first, except for IN, whose value is the list already prepared. Saved-search text
        /// uses operators without spaces, as in name="Bob", while the search stage gets name =
        /// "Bob". Under negation each operator is replaced by its complement, so NOT a &lt; 5
        /// becomes a &gt;= 5. An operator with no branch, such as like or a negated IN, gives empty
        /// text.
        /// </summary>
        private string BuildComparison(string field, string value, WaM op, int dataType, bool negated)
        {
            cvk result = new cvk();
            if (!op.Equals(WaM.In))
            {
                if (dataType == StringType)
                {
                    value = "\"" + YtM.EscapeValue(value) + "\" ";
                }
                else if (YtM.IsDateType(dataType))
                {
                    long time = DL.P(value, false, true).WU();
                    value = pf.Dq(time);
                    // The text from pf.Dq is cut by cvL.QW at offsets 0 to 10 and 10 to 13, and
                    // the two pieces are joined with a dot.
                    value = cvL.QW(value, 0, 10) + "." + cvL.QW(value, 10, 13);
                }
                else
                {
                    value = value + " ";
                }
            }
            // Only names that contain a space get quoted.
            field = this.QuoteField(field);
            if (!negated)
            {
                if (op.Equals(WaM.Equal))
                {
                    result.db(field + (this.isSavedSearch ? "=" : " = ") + value);
                }
                else if (op.Equals(WaM.LessOrEqual))
                {
                    result.db(field + (this.isSavedSearch ? "<=" : " <= ") + value);
                }
                else if (op.Equals(WaM.GreaterOrEqual))
                {
                    result.db(field + (this.isSavedSearch ? ">=" : " >= ") + value);
                }
                else if (op.Equals(WaM.NotEqual))
                {
                    // NOT EQUAL is written as NOT before an equality, and a negated NOT EQUAL
                    // drops that prefix.
                    result.db(" NOT " + field + (this.isSavedSearch ? "=" : " = ") + value);
                }
                else if (op.Equals(WaM.Less))
                {
                    result.db(field + (this.isSavedSearch ? "<" : " < ") + value);
                }
                else if (op.Equals(WaM.Greater))
                {
                    result.db(field + (this.isSavedSearch ? ">" : " > ") + value);
                }
                else if (op.Equals(WaM.In))
                {
                    result.db(field + " IN (" + value + " ) ");
                }
            }
            else
            {
                if (op.Equals(WaM.Equal))
                {
                    result.db(" NOT " + field + (this.isSavedSearch ? "=" : " = ") + value);
                }
                else if (op.Equals(WaM.LessOrEqual))
                {
                    result.db(field + (this.isSavedSearch ? ">" : " > ") + value);
                }
                else if (op.Equals(WaM.GreaterOrEqual))
                {
                    result.db(field + (this.isSavedSearch ? "<" : " < ") + value);
                }
                else if (op.Equals(WaM.NotEqual))
                {
                    result.db(field + (this.isSavedSearch ? "=" : " = ") + value);
                }
                else if (op.Equals(WaM.Less))
                {
                    result.db(field + (this.isSavedSearch ? ">=" : " >= ") + value);
                }
                else if (op.Equals(WaM.Greater))
                {
                    result.db(field + (this.isSavedSearch ? "<=" : " <= ") + value);
                }
            }
            string text = result.ToString();
            return text;
        }
        /// <summary>
        /// Type codes 5, 6 and 17 take the date conversion in BuildComparison and in IN lists.
        /// </summary>
        private static bool IsDateType(int dataType)
        {
            return dataType == 5 || dataType == 6 || dataType == 17;
        }
        /// <summary>
        /// Backslashes are doubled before quotes are escaped; in the other order, the backslash
        /// added for each quote would be doubled too. a"b\c becomes a\"b\\c. Null passes through as
        /// null.
        /// </summary>
        private static string EscapeValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
        /// <summary>
        /// Reads the SET list of an INSERT or UPDATE into values and objectValues, rejects columns
        /// that can't be set, and checks that every column flagged required for this operation is
        /// assigned. Names are compared lower-cased, so SET Name = 'x' satisfies a required column
        /// name.
        /// </summary>
        private void ParseSetValues()
        {
            WhI<string> assigned = new WhI<string>();
            WuI[] columns = this.table.g();
            WhI<string> required = new WhI<string>();
            // UPDATE reads OTHER:REQUIREUPDATE, and every other operation that reaches here reads
            // OTHER:REQUIREINSERT.
            string requiredKey = this.operation.Equals(WOp.Update) ? "OTHER:REQUIREUPDATE" : "OTHER:REQUIREINSERT";
            for (int columnIndex = 0; columnIndex < columns.Length; columnIndex++)
            {
                if (pf.vQ(columns[columnIndex].SU(requiredKey), false))
                {
                    required.Add(columns[columnIndex].C().ToLower());
                }
            }
            WgI<WgY> setIterator = this.statement.Va().h();
            try
            {
                while (setIterator.MoveNext())
                {
                    WgY setColumn = setIterator.Current;
                    try
                    {
                        string name = setColumn.o();
                        assigned.Add(name.ToLower());
                        WuI columnInfo = this.table.M(name);
                        JW columnValue = new JW();
                        // The SET expression is cast to WOY for ME.B, which yields the JW that
                        // goes into objectValues; its Y is then set to the table column.
                        columnValue = ((JW)(ME.B((WOY)setColumn.We(), columnValue)));
                        columnValue.Y = this.table.M(name);
                        string text = setColumn.A().D("");
                        if (columnInfo.on() == BooleanType)
                        {
                            text = text.ToLower();
                        }
                        // Columns whose oa() is true are refused for every operation. On UPDATE a
                        // column must also have an OTHER:ALLOWUPDATE setting that passes pf.DY.
                        if (columnInfo.oa())
                        {
                            throw YgW.o("Invalid Statement", "'{0}' column can not be set or changed.", new object[1]
                            {
                            name
                            });
                        }
                        if (this.operation.Equals(WOp.Update) && pf.DY(columnInfo.SU("OTHER:ALLOWUPDATE")))
                        {
                            throw YgW.o("Invalid Statement", "'{0}' column can not be changed.", new object[1]
                            {
                            name
                            });
                        }
                        // When a filter name is set, it replaces the column name as the key in
                        // values.
                        if (!pf.DY(columnInfo.SU("other:filtername")))
                        {
                            name = columnInfo.SU("other:filtername");
                        }
                        // Custom columns take text such as 'a=1,b=2', given to pf.JS with ',' for
                        // the pieces and '=' for each pair, and give custom.a = 1 and custom.b =
                        // 2. A piece without a second part fails at parts[1] and ends in the catch
                        // below.
                        if (pf.vQ(columnInfo.SU("OTHER:CUSTOM"), false))
                        {
                            string[] pairs = pf.DS(pf.JS(text, true, ","));
                            for (int pairIndex = 0; pairIndex < pairs.Length; pairIndex++)
                            {
                                string pair = pairs[pairIndex];
                                string[] parts = pf.DS(pf.JS(pair, true, "="));
                                this.values.C("custom." + parts[0], parts[1]);
                            }
                        }
                        else
                        {
                            if (cvL.M(name, "datamodelid"))
                            {
                                this.dataModelId = text;
                            }
                            this.values.C(name.ToLower(), text);
                            this.objectValues.Add(new YtM.wJ(name.ToLower(), columnValue));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure in a column, including the Invalid Statement errors thrown
                        // above, is rethrown as Invalid Statement with only the inner message.
                        throw YgW.o("Invalid Statement", ex.Message, new object[0]);
                    }
                }
            }
            finally
            {
                if (setIterator != null)
                {
                    ((IDisposable)setIterator).Dispose();
                }
            }
            // On INSERT, a datamodels table gets a default description of '{}'. Other tables, when
            // identifiers are tracked, get the datamodelid from SET as a request parameter.
            if (this.operation.Equals(WOp.Insert))
            {
                if (pf.vH(this.tableInfo.A(), "datamodels"))
                {
                    this.values.C("description", "{}");
                }
                else if (this.trackIdentifiers)
                {
                    this.requestParameters.Add(new pt("datamodelid", this.dataModelId));
                }
            }
            // Missing names are joined with commas and the trailing comma is cut, so missing name
            // and id give 'name,id'.
            string missing = "";
            cvX<string> requiredIterator = required.I();
            try
            {
                while (requiredIterator.MoveNext())
                {
                    string name = requiredIterator.Current;
                    if (!assigned.Contains(name))
                    {
                        missing = missing + name + ",";
                    }
                }
            }
            finally
            {
                if (requiredIterator != null)
                {
                    ((IDisposable)requiredIterator).Dispose();
                }
            }
            if (!pf.DY(missing))
            {
                throw YgW.o("Invalid Statement", "{0} column is required in INSERT statement.", new object[1]
                {
                cvL.QW(missing, 0, missing.Length - 1)
                });
            }
        }
        /// <summary>
        /// Starts from a copy of the SET values and adds, for each name from YpM.S.R(), the table
        /// info value stored under the upper-cased name. For the search entry, that value is
        /// followed by the filters and then the pipeline: value + ' | search (a = 1 )' + ' | where
        /// …' + R's stages.
        /// </summary>
        public cvn k()
        {
            cvn parameters = this.h();
            cvc names = YpM.S.R();
            while (names.tm())
            {
                string name = (string)names.tt();
                string pipelineText = "";
                string filters = "";
                string value = this.tableInfo.SU(name.ToUpper());
                // G is set again from the table name on each pass; the saved-search text quotes
                // it.
                this.G = pf.vb(this.tableInfo.SU("tablename"), "");
                if (!pf.DY(value))
                {
                    if (cvL.M(name, "search"))
                    {
                        pipelineText = this.pipeline.ToString();
                        // When the saved-search filter is supported, the table's value is replaced
                        // by a savedsearch call on G, followed by its terms.
                        if (this.savedSearchSupported)
                        {
                            value = " savedsearch \"" + this.G + "\" ";
                            filters = filters + " " + this.savedSearchClause.ToString();
                        }
                        if (this.filterSupported)
                        {
                            // A search clause made only of parentheses and spaces is left out.
                            if (this.searchClause.M() > 0 && !pf.vH(this.searchClause.ToString().Replace(" ", ""), "()"))
                            {
                                filters = filters + " | search " + this.searchClause.ToString();
                            }
                            if (this.whereClause.M() > 0)
                            {
                                filters = filters + " | where " + this.whereClause.ToString();
                            }
                        }
                    }
                    parameters.C(name, value + filters + pipelineText);
                }
            }
            return parameters;
        }
        /// <summary>
        /// Returns a new collection holding each key and value of values, so k's additions leave
        /// values unchanged.
        /// </summary>
        public cvn h()
        {
            cvn copy = new cvn();
            cvc keys = this.values.T();
            while (keys.tm())
            {
                string key = (string)keys.tt();
                string value = (string)this.values.L(key);
                copy.C(key, value);
            }
            return copy;
        }
        /// <summary>
        /// Builds the pipeline for a SELECT on a non-API table. ORDER BY goes into sortClause
        /// first, and the select list fills fields, renames, dedup and stats. The stages are then
        /// appended in this order: fields, removal of internal fields, rename, dedup, fillnull and
        /// stats, eval, HAVING search and sort. head from the limit comes last.
        /// </summary>
        protected internal void R()
        {
            WLp query = (WLp)this.statement;
            Wts<Wgc> groupBy = query.Wi();
            // B returns at once on API tables, so sortClause stays empty there.
            this.B(query.Wp());
            if (!this.isApiTable)
            {
                Wts<WgY> columns = query.Va();
                bool selectAll = false;
                bool havingBuilt = false;
                WgI<WgY> columnIterator = columns.h();
                try
                {
                    while (columnIterator.MoveNext())
                    {
                        WgY column = columnIterator.Current;
                        string name = this.GetFieldName(column);
                        // Star, plain-column and function items are handled separately; other item
                        // kinds add nothing.
                        if (column is WOD)
                        {
                            this.fields.Add("*");
                            selectAll = true;
                        }
                        else if (column is Wgz)
                        {
                            // A repeated column is kept once in fields and recorded in
                            // duplicateFields.
                            if (!this.fields.Contains(name))
                            {
                                this.fields.Add(name);
                            }
                            else
                            {
                                this.duplicateFields.Add(name);
                            }
                            // An aliased column gets a rename entry flagged true; a second alias
                            // for the same column becomes an eval assignment in AddRename.
                            if (column.WS())
                            {
                                this.AddRename(name, new string[2]
                                {
                                column.J(),
                                "true"
                                });
                            }
                            // When query.E() is true, each selected field joins the dedup list.
                            if (query.E())
                            {
                                this.dedupFields.db(name + " ");
                            }
                            bool grouped = this.IsInGroupBy(column, groupBy);
                            // Once aggregation is off it stays off, because the new value includes
                            // I().
                            this.SetAggregationSupported(this.I() && grouped);
                        }
                        else if (column is Wgv)
                        {
                            Wgv function = (Wgv)column;
                            string aggregate = this.BuildAggregate(function, false);
                            // A function that is also listed in GROUP BY turns aggregation off.
                            bool groupedFunction = this.IsGroupedFunction(function, groupBy);
                            if (groupedFunction)
                            {
                                this.SetAggregationSupported(false);
                            }
                            if (query.E())
                            {
                                this.dedupFields.db(aggregate + " ");
                            }
                            this.don = true;
                        }
                    }
                }
                finally
                {
                    if (columnIterator != null)
                    {
                        ((IDisposable)columnIterator).Dispose();
                    }
                }
                if (this.fields.Vd() > 0)
                {
                    this.CheckGroupedField(groupBy);
                    this.pipeline.db(" | fields ");
                    cvX<string> fieldIterator = this.fields.I();
                    try
                    {
                        while (fieldIterator.MoveNext())
                        {
                            string field = fieldIterator.Current;
                            if ("*".Equals(field))
                            {
                                this.pipeline.db(field + " ");
                            }
                            else
                            {
                                this.pipeline.db("\"" + field + "\" ");
                            }
                            // A renamed field that appears more than once gets 'field=alias' in
                            // the eval clause.
                            if (this.renames.ContainsKey(field) && this.duplicateFields.Contains(field))
                            {
                                if (this.evalClause.M() > 0)
                                {
                                    this.evalClause.db(" , ");
                                }
                                this.evalClause.db(field + "=" + this.renames.f(field)[0] + " ");
                            }
                        }
                    }
                    finally
                    {
                        if (fieldIterator != null)
                        {
                            ((IDisposable)fieldIterator).Dispose();
                        }
                    }
                    // With filtering and aggregation supported and no star, HAVING is built here,
                    // and GROUP BY fields missing from the fields stage are appended so that stats
                    // can group by them.
                    if (this.filterSupported && this.I() && !selectAll)
                    {
                        WgX having = ((WLh)query).f();
                        this.h(having, this.havingClause);
                        havingBuilt = true;
                        WgI<Wgc> groupIterator = groupBy.h();
                        try
                        {
                            while (groupIterator.MoveNext())
                            {
                                string groupName = this.GetFieldName((WgY)groupIterator.Current);
                                // Adds group fields not already in the pipeline text; the check
                                // looks for the quoted field as written in the fields stage.
                                if (!pf.Je(this.pipeline.ToString(), "\"" + groupName + "\" ", true))
                                {
                                    this.pipeline.db("\"" + groupName + "\" ");
                                }
                            }
                        }
                        finally
                        {
                            if (groupIterator != null)
                            {
                                ((IDisposable)groupIterator).Dispose();
                            }
                        }
                    }
                }
                // These internal fields are removed unless the table has a _raw column; a lookup
                // that throws is ignored, and the removal stays.
                string removedFields = " | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ";
                try
                {
                    WuI rawColumn = this.table.M("_raw");
                    if (rawColumn != null)
                    {
                        removedFields = "";
                    }
                }
                catch (Exception)
                {
                }
                if (!this.x)
                {
                    this.pipeline.db(removedFields);
                }
                // Only aliases flagged true are written. If none are, the pipeline goes back ten
                // characters, the length of ' | rename ', through R(lengthBefore - 10).
                if (this.renames.P() > 0)
                {
                    this.pipeline.db(" | rename ");
                    int lengthBefore = this.pipeline.M();
                    cvc renameKeys = this.renames.R();
                    while (renameKeys.tm())
                    {
                        string key = (string)renameKeys.tt();
                        string[] rename = this.renames.f(key);
                        if (pf.vQ(rename[1], true))
                        {
                            this.pipeline.db(key + " AS " + rename[0] + " ");
                        }
                    }
                    if (this.pipeline.M() == lengthBefore)
                    {
                        this.pipeline.R(lengthBefore - 10);
                    }
                }
                // When R is reached through f, filterSupported still holds its starting value
                // here, because X runs afterwards.
                if (this.filterSupported)
                {
                    if (this.dedupFields.M() > 0)
                    {
                        this.pipeline.db(" | dedup " + this.dedupFields.ToString());
                    }
                    if (this.I())
                    {
                        WgX having = ((WLh)query).f();
                        if (!havingBuilt)
                        {
                            // Skipped when HAVING was already built above, so havingClause is
                            // filled only once.
                            this.h(having, this.havingClause);
                        }
                        WgI<Wgc> groupIterator = groupBy.h();
                        try
                        {
                            while (groupIterator.MoveNext())
                            {
                                WgY groupColumn = (WgY)groupIterator.Current;
                                this.groupByFields.db(this.QuoteField(this.GetFieldName(groupColumn))).db(" ");
                            }
                        }
                        finally
                        {
                            if (groupIterator != null)
                            {
                                ((IDisposable)groupIterator).Dispose();
                            }
                        }
                        // stats is written only when an aggregate exists, and fillnull for
                        // COUNT(*) comes before it. SELECT a, count(b) AS c GROUP BY a gives ' |
                        // stats count(b) AS c by a '.
                        if (this.statsClause.M() > 0 && this.filterSupported)
                        {
                            string byClause = this.groupByFields.M() > 0 ? "by " + this.groupByFields.ToString() : "";
                            if (!pf.DY(this.fillNullField))
                            {
                                this.pipeline.db(" | fillnull " + this.fillNullField);
                            }
                            this.pipeline.db(" | stats " + this.statsClause.ToString() + byClause);
                        }
                    }
                    if (this.evalClause.M() > 0)
                    {
                        this.pipeline.db(" | eval " + this.evalClause.ToString());
                    }
                    if (this.havingClause.M() > 0)
                    {
                        this.pipeline.db(" | search " + this.havingClause.ToString());
                    }
                    if (this.sortClause.M() > 0)
                    {
                        // sort 0 is written ahead of the sort fields; descending fields carry a
                        // '-'.
                        this.pipeline.db(" | sort 0 " + this.sortClause.ToString());
                    }
                }
            }
            // Adds head with the statement's limit when g's conditions hold.
            this.g(query.T());
        }
        /// <summary>
        /// With exactly one field and no function in the select list, a match between that field
        /// and a plain GROUP BY column turns aggregation off.
        /// </summary>
        private void CheckGroupedField(Wts<Wgc> groupBy)
        {
            if (this.fields.Vd() != 1 || this.don)
            {
                return;
            }
            WgI<Wgc> groupIterator = groupBy.h();
            try
            {
                while (groupIterator.MoveNext())
                {
                    Wgc item = groupIterator.Current;
                    if (item is Wgz)
                    {
                        if (pf.vH(this.fields.bG(0), ((Wgz)item).o()))
                        {
                            this.SetAggregationSupported(false);
                        }
                    }
                }
            }
            finally
            {
                if (groupIterator != null)
                {
                    ((IDisposable)groupIterator).Dispose();
                }
            }
        }
        /// <summary>
        /// True when a function item in GROUP BY has the same o() text as the selected function,
        /// compared with pf.vH.
        /// </summary>
        private bool IsGroupedFunction(Wgv function, Wts<Wgc> groupBy)
        {
            WgI<Wgc> groupIterator = groupBy.h();
            try
            {
                while (groupIterator.MoveNext())
                {
                    Wgc item = groupIterator.Current;
                    if (item is Wgv)
                    {
                        if (pf.vH(((Wgv)item).o(), function.o()))
                        {
                            return true;
                        }
                    }
                }
            }
            finally
            {
                if (groupIterator != null)
                {
                    ((IDisposable)groupIterator).Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// The first alias for a name is stored. A later one becomes 'newAlias=firstAlias' in the
        /// eval clause, with eval terms separated by ' , '.
        /// </summary>
        private void AddRename(string name, string[] rename)
        {
            if (!this.renames.ContainsKey(name))
            {
                this.renames.em(name, rename);
            }
            else
            {
                if (this.evalClause.M() > 0)
                {
                    this.evalClause.db(" , ");
                }
                this.evalClause.db(rename[0] + "=" + this.renames.f(name)[0] + " ");
            }
        }
        /// <summary>
        /// Turns a select or HAVING function into stats text. A function whose argument count isn't
        /// one must be expr, and it becomes an eval assignment. A one-argument function becomes
        /// name(field) and is added to statsClause with its alias, once per distinct text. With
        /// useAlias the alias is returned instead, and HAVING compares against it.
        /// </summary>
        private string BuildAggregate(Wgv function, bool useAlias)
        {
            if (function.T().A() != 1)
            {
                if (!pf.vH(function.o(), "expr"))
                {
                    throw YgW.o("500", "Function type is not supported.", new object[0]);
                }
                cvk expression = new cvk();
                this.AppendExpression(expression, function);
                if (this.evalClause.M() > 0)
                {
                    this.evalClause.db(" , ");
                }
                this.evalClause.db(function.J() + "=" + expression.ToString() + " ");
            }
            else
            {
                string aggregate = function.o() + "(";
                WgY argument = (WgY)function.T().w(0);
                string argumentName = this.GetFieldName(argument);
                if (argument is Wgv)
                {
                    Wgv inner = (Wgv)argument;
                    argument = (WgY)inner.T().w(0);
                    // count(DISTINCT x) becomes count(x), and x is added to the dedup list.
                    if (pf.vH(argumentName, "DISTINCT"))
                    {
                        argumentName = this.GetFieldName(argument);
                        this.dedupFields.db(this.QuoteField(argumentName) + " ");
                    }
                    aggregate = aggregate + this.QuoteField(argumentName) + ")";
                }
                else if (argument is WOD)
                {
                    // Star is allowed only for count. It becomes count(_time) when the table has
                    // _time; otherwise it counts column s(0) and sets fillNullField to that
                    // column.
                    if (!pf.vH(function.o(), "count"))
                    {
                        return "";
                    }
                    if (this.table.B("_time"))
                    {
                        aggregate = aggregate + "_time)";
                    }
                    else
                    {
                        aggregate = aggregate + this.table.s(0) + ")";
                        this.fillNullField = this.table.s(0);
                    }
                }
                else
                {
                    aggregate = aggregate + this.QuoteField(argumentName) + ")";
                }
                // An aggregate already in renames isn't added to stats again. Otherwise its
                // argument is recorded in fields, so that the fields stage keeps it.
                if (!this.renames.ContainsKey(aggregate))
                {
                    this.statsClause.db(aggregate + " AS " + function.J() + " ");
                    if (!(argument is WOD))
                    {
                        if (!this.fields.Contains(argumentName))
                        {
                            this.fields.Add(argumentName);
                        }
                        else
                        {
                            this.duplicateFields.Add(argumentName);
                        }
                    }
                }
                // Stored with the flag false, because the stats clause's AS already applies the
                // alias.
                this.AddRename(aggregate, new string[2]
                {
                function.J(),
                "false"
                });
                return useAlias ? function.J() : aggregate;
            }
            return "";
        }
        /// <summary>
        /// Writes an expr function as (left op right): arguments 1 and 2 are the operands and
        /// argument 0 carries the operator, so price times 2 becomes (price*2).
        /// </summary>
        private void AppendExpression(cvk output, Wgv expression)
        {
            output.db("(");
            output.db(this.FormatOperand(expression.T().w(1)));
            output.db(expression.T().w(0).Wc().g().ToString());
            output.db(this.FormatOperand(expression.T().w(2)));
            output.db(")");
        }
        /// <summary>
        /// A column gives its internal name, a literal gives X(), and a nested expr gives its own
        /// parenthesised text; any other operand gives an empty string.
        /// </summary>
        private string FormatOperand(Wgc operand)
        {
            string text = "";
            if (operand is Wgz)
            {
                text = this.GetFieldName((Wgz)operand);
            }
            else if (operand is WOY)
            {
                text = ((WOY)operand).X();
            }
            else if (operand is Wgv)
            {
                cvk expression = new cvk();
                this.AppendExpression(expression, (Wgv)operand);
                text = expression.ToString();
            }
            return text;
        }
        /// <summary>
        /// Tells whether one select item can be pushed down. API tables accept only star. A
        /// function with one argument sets hasAggregate, and any other function must be expr.
        /// Non-function items are checked against GROUP BY, which can turn aggregation off.
        /// </summary>
        public bool B(WgY column, WLp query)
        {
            if (this.isApiTable)
            {
                return column is WOD;
            }
            if (column is Wgv)
            {
                Wgv function = (Wgv)column;
                if (function.T().A() != 1)
                {
                    if (!pf.vH(function.o(), "expr"))
                    {
                        return false;
                    }
                }
                else
                {
                    this.hasAggregate = true;
                }
                return this.I();
            }
            bool grouped = this.IsInGroupBy(column, query.Wi());
            this.SetAggregationSupported(this.I() && grouped);
            return this.I();
        }
        /// <summary>
        /// Appends each ORDER BY item to sortClause and returns true on non-API tables.
        /// </summary>
        public bool B(Wts<Wfz> orderBy)
        {
            if (this.isApiTable)
            {
                return false;
            }
            WgI<Wfz> sortIterator = orderBy.h();
            try
            {
                while (sortIterator.MoveNext())
                {
                    Wfz sort = sortIterator.Current;
                    // A WH() of zero means ascending with no prefix; any other value writes '-',
                    // as in '-name '.
                    string direction = ((int)sort.WH()) == 0 ? "" : "-";
                    string name = null;
                    // An aliased function sorts by its alias; an unaliased one, or an item that is
                    // neither function nor WgY, sorts by the text from Wp().
                    if (sort.Wl() is Wgv)
                    {
                        if (((Wgv)sort.Wl()).WS())
                        {
                            name = ((Wgv)sort.Wl()).J();
                        }
                        else
                        {
                            name = sort.Wp();
                        }
                    }
                    else if (sort.Wl() is WgY)
                    {
                        name = this.GetFieldName((WgY)sort.Wl());
                    }
                    else
                    {
                        name = sort.Wp();
                    }
                    this.sortClause.db(direction + this.QuoteField(name) + " ");
                }
            }
            finally
            {
                if (sortIterator != null)
                {
                    ((IDisposable)sortIterator).Dispose();
                }
            }
            return true;
        }
        /// <summary>
        /// Appends head only on non-API tables with aggregation and filtering supported and a limit
        /// of zero or more; a limit of -1 adds nothing and returns false.
        /// </summary>
        public bool g(int limit)
        {
            if (!this.isApiTable && limit > -1 && this.I() && this.filterSupported)
            {
                this.pipeline.db(" | head " + limit);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds HAVING text in the same nested form as BuildFilterNode, without negation. A null
        /// condition gives true with no text, and API tables give false. A comparison with a
        /// function on its left is written against the alias, so HAVING count(x) &gt; 5 with alias
        /// c gives 'c &gt; 5 '. A comparison on a plain column throws, and other node kinds give
        /// false.
        /// </summary>
        public bool h(Wgc condition, cvk output)
        {
            if (condition == null)
            {
                return true;
            }
            if (this.isApiTable)
            {
                return false;
            }
            if (condition is Wgb)
            {
                Wgb binary = (Wgb)condition;
                cvk left = new cvk();
                cvk right = new cvk();
                bool leftOk = this.h(binary.f(), left);
                bool rightOk = this.h(binary.n(), right);
                string joiner = " ";
                if (binary.h().Equals(Wfa.And))
                {
                    joiner = " AND ";
                }
                if (binary.h().Equals(Wfa.Or))
                {
                    joiner = " OR ";
                }
                joiner = left.M() == 0 || right.M() == 0 ? "" : " " + joiner + " ";
                output.db("(");
                if (left.M() != 0)
                {
                    output.db("(" + left + ")");
                }
                output.db(joiner);
                if (right.M() != 0)
                {
                    output.db("(" + right + ")");
                }
                output.db(")");
                return leftOk && rightOk;
            }
            if (condition is Wga)
            {
                Wga comparison = (Wga)condition;
                Wgc operand = comparison.Wp();
                // The right side is cast to a literal; its type code, literal.h(), picks the
                // quoting in BuildComparison.
                WOY literal = (WOY)comparison.WH();
                if (operand is Wgv)
                {
                    Wgv function = (Wgv)operand;
                    string aggregate = this.BuildAggregate(function, true);
                    // The literal value is converted to invariant text.
                    string value = Convert.ToString(literal.n(), System.Globalization.CultureInfo.InvariantCulture);
                    output.db(this.BuildComparison(aggregate, value, comparison.Wm(), literal.h(), false));
                }
                else
                {
                    throw YgW.o("500", "HAVING is supported only for aggregate functions", new object[0]);
                }
                return this.I();
            }
            return false;
        }
        /// <summary>
        /// Returns the field name for a column compared with a value, a list or a parameter.
        /// Non-API tables get the internal name, and API tables get the column text when the
        /// column's other:searchable setting passes pf.vQ. Otherwise it returns an empty string,
        /// which callers treat as unsupported.
        /// </summary>
        private string GetFilterField(JI column, JI value)
        {
            bool hasValue = false;
            if (!pf.DY(value.jb()))
            {
                hasValue = true;
            }
            else
            {
                WhI<string> items = value.jW();
                if (items != null)
                {
                    hasValue = true;
                }
                else if (value.jS().Equals(ME.ix.Parameter))
                {
                    hasValue = true;
                }
            }
            if (column.jS().Equals(ME.ix.Column) && hasValue)
            {
                if (!this.isApiTable)
                {
                    return this.GetInternalName(column.jV());
                }
                else if (pf.vQ(column.jV().SU("other:searchable"), false))
                {
                    return column.jb();
                }
            }
            return "";
        }
        /// <summary>
        /// A plain column is looked up in the table to get its internal name; a Dg error from the
        /// lookup falls back to the item's own o() text, which star items and functions also use.
        /// </summary>
        private string GetFieldName(WgY column)
        {
            if (column is Wgz && !(column is WOD))
            {
                try
                {
                    return this.GetInternalName(this.table.M(column.o()));
                }
                catch (Dg)
                {
                }
            }
            return column.o();
        }
        private string GetInternalName(WuI column)
        {
            // pf.vb is given the column's other:internalname setting and its C() name.
            string name = pf.vb(column.SU("other:internalname"), column.C());
            return name;
        }
        private string QuoteField(string name)
        {
            // first name becomes "first name", while age stays age.
            return name.Contains(" ") ? "\"" + name + "\"" : name;
        }
        public WhI<YtM.wJ> v()
        {
            return this.objectValues;
        }
        /// <summary>
        /// An empty GROUP BY counts as a match. A function is compared through its first argument.
        /// Function items in GROUP BY are skipped, and the first other item decides the result
        /// through pf.vH.
        /// </summary>
        private bool IsInGroupBy(WgY column, Wts<Wgc> groupBy)
        {
            if (groupBy.A() == 0)
            {
                return true;
            }
            if (column is Wgv)
            {
                column = (WgY)((Wgv)column).T().w(0);
            }
            for (int index = 0; index < groupBy.A(); index++)
            {
                WgY item = (WgY)groupBy.w(index);
                if (item is Wgv)
                {
                    continue;
                }
                string columnName = pf.vb(column.J(), column.o());
                string groupName = pf.vb(item.J(), item.J());
                return pf.vH(columnName, groupName);
            }
            return false;
        }
        /// <summary>
        /// A statement counts as API when Ygc.x.f finds an entry for its lower-cased u() name; X
        /// reads the same entry for parameter names.
        /// </summary>
        public static bool T(WtL statement)
        {
            return !(Ygc.x.f(statement.u().ToLower()) == null);
        }
        public void lX(global::fu220A.Qr table)
        {
            this.table = table;
        }
        public bool M()
        {
            return this.trackIdentifiers;
        }
        /// <summary>
        /// Turns on recording of key, datamodelid and objectname values in CollectRestParameters,
        /// and of the datamodelid request pair on INSERT.
        /// </summary>
        public void ls(bool value)
        {
            this.trackIdentifiers = value;
        }
        /// <summary>
        /// Stores the table info and derives isApiTable from the statement; this must run before f,
        /// which reads both.
        /// </summary>
        public void lD(WJn info)
        {
            this.tableInfo = info;
            this.isApiTable = YtM.T(this.statement);
        }
        public bool w()
        {
            return this.isApiTable;
        }
        public string X()
        {
            return this.keyValue;
        }
        public string g()
        {
            return this.dataModelId;
        }
        /// <summary>
        /// Aggregation counts as unsupported when B saw a one-argument function but no stats text
        /// exists yet; otherwise the flag set by the GROUP BY checks decides.
        /// </summary>
        public bool I()
        {
            if (this.hasAggregate && this.statsClause.M() == 0)
            {
                return false;
            }
            return this.aggregationSupported;
        }
        public void lM(bool value)
        {
            this.x = value;
        }
        private void SetAggregationSupported(bool value)
        {
            this.aggregationSupported = value;
        }
        public cXs<string, string[]> L()
        {
            return this.renames;
        }
        /// <summary>
        /// Pairs a lower-cased field name with its JW value for v().
        /// </summary>
        public sealed class wJ
        {
            public string s;
            public JW G;
            public wJ(string name, JW value)
            {
                this.s = name;
                this.G = value;
            }
        }
        /// <summary>
        /// Flag holder for BuildFilterNode; the copy constructor gives each branch its own copy of
        /// the parent's mark.
        /// </summary>
        public sealed class wG
        {
            public bool L = false;
            public wG(YtM.wG other)
            {
                this.L = other.L;
            }
            public wG()
            {
            }
        }
    }
}
