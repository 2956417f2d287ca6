/*
 * Translates one parsed SQL statement into either a request path with key/value parameters or a
 * piped search command string, depending on whether X(Ntl) finds a path map for the statement.
 * Callers set the table with m(AU), optionally v(bool) and u(bool), then the definition with
 * s(NAN), which also picks the mode, and then call n(). n() runs P() for SELECT or
 * PrepareModification for INSERT and UPDATE, analyses the filter with n(NtA), and returns
 * requestPath. For search tables the work goes into shared UxQ buffers and flags (filterSupported,
 * aggregationSupported, useSavedSearch), which t() later joins into the final "search" parameter.
 * Because later steps read flags set by earlier ones, the call order matters.
 */
namespace fu200M
{
    using System;

    internal class ltI : llh
    {
        /// <summary>
        /// Codes compared against the value columnInfo.X() or column.Ux().X() returns; they choose
        /// how a literal is quoted or reformatted in BuildCondition, BuildSearchCore and
        /// RenderInValues, and, for the boolean code, when PrepareModification lower-cases a value.
        /// </summary>
        private const int BooleanColumnType = 3;
        private const int DateColumnType = 5;
        private const int DateTimeColumnType = 6;
        private const int StringColumnType = 16;
        private const int TimestampColumnType = 17;

        /// <summary>
        /// Chooses the work n() does: Select runs P(), Delete skips both preparation steps, and
        /// every other type runs PrepareModification.
        /// </summary>
        private NeV statementType;
        /// <summary>
        /// When true, P() leaves out the " | fields - ..." stage that drops internal fields; set
        /// through u(bool), so it must be set before n().
        /// </summary>
        public bool cuh;
        /// <summary>
        /// Set to true by P() whenever a function column appears in the SELECT list.
        /// </summary>
        public bool cui;
        /// <summary>
        /// Column metadata used for every column lookup; m(AU) must set it before n(), or the
        /// lookups fail on null.
        /// </summary>
        private AU tableInfo;
        /// <summary>
        /// Table properties such as "savedSearch", "OTHER:TABLEPATH" and the per-key parameter
        /// templates read in t(); set by s(NAN).
        /// </summary>
        private NAN tableDefinition;
        private Ntl statement;
        /// <summary>
        /// Column/value pairs gathered by PrepareModification and, in data model mode, by
        /// objectname filters; v() returns this list itself.
        /// </summary>
        private NQy<mX> objectColumns;
        /// <summary>
        /// Equality pairs taken from the filter for API tables; Pg.J uses them to build
        /// requestPath, and PrepareModification may add a datamodelid pair.
        /// </summary>
        private NQy<KZ> apiParameters;
        /// <summary>
        /// Maps a field or function text such as "sum(amount)" to its lower-cased alias; only the
        /// first alias is kept here, and later ones become eval assignments in AddAlias.
        /// </summary>
        private UNB<String,String> columnAliases;
        /// <summary>
        /// Values to write for INSERT or UPDATE, keyed by lower-case column name or by "custom."
        /// plus a key; g() copies them out.
        /// </summary>
        private UyV modifiedValues;
        /// <summary>
        /// Field names for the " | fields" stage in select order; a name seen a second time goes to
        /// repeatedFields instead of being added again.
        /// </summary>
        private NQy<String> selectedFields;
        private NQy<String> repeatedFields;
        /// <summary>
        /// Search-language text for the filter on search tables; t() adds it after " | search "
        /// only when filterSupported holds.
        /// </summary>
        private UxQ searchClause;
        /// <summary>
        /// Space-joined conditions on search-param columns, used only when savedSearchSupported is
        /// true.
        /// </summary>
        private UxQ savedSearchClause;
        /// <summary>
        /// Commands that P() builds piece by piece, each starting with " | "; t() adds it after the
        /// search and where text.
        /// </summary>
        private UxQ pipeline;
        /// <summary>
        /// Null, not-null and like conditions built in where mode; BuildSearchCore leaves them out
        /// of searchClause.
        /// </summary>
        private UxQ whereClause;
        private UxQ dedupFields;
        private UxQ statsFunctions;
        private UxQ groupByFields;
        private UxQ sortFields;
        private UxQ havingClause;
        private UxQ evalClause;
        /// <summary>
        /// Starts true and drops to false when the filter cannot be fully translated; it gates the
        /// dedup, stats, rename, eval, having, sort and head stages as well as the search text.
        /// </summary>
        private bool filterSupported;
        private bool savedSearchSupported;
        private bool dataModelMode;
        /// <summary>
        /// True until s(NAN) recomputes it with X(statement); API tables take the request-path
        /// route and skip the search pipeline.
        /// </summary>
        private bool isApiTable;
        private String dataModelId;
        /// <summary>
        /// Set by AddFunction when count(*) falls back to the table's first column, so P() can emit
        /// " | fillnull" on that column before stats.
        /// </summary>
        private String fillNullField;
        /// <summary>
        /// Filter value taken in data model mode from a column where column.C.Lp() holds and
        /// column.C.LM() is empty; returned by X().
        /// </summary>
        private String keyValue;
        private String requestPath;
        /// <summary>
        /// Cleared once any plain select column is not covered by GROUP BY; it is overwritten with
        /// E() &amp;&amp; grouped, so after it turns false it stays false.
        /// </summary>
        private bool aggregationSupported;
        /// <summary>
        /// Set by t(NtV, NhB) for a one-argument function; it makes E() return false until
        /// statsFunctions gets some text.
        /// </summary>
        private bool hasAggregate;
        /// <summary>
        /// Set when the definition names a saved search; BuildCondition then writes operators with
        /// no spaces around them, e.g. "age&gt;=30 " instead of "age &gt;= 30 ".
        /// </summary>
        private bool useSavedSearch;
        /// <summary>
        /// Columns marked "issearchparam", looked up by the name GetFilterColumnName returns; their
        /// conditions go to savedSearchClause, not searchClause.
        /// </summary>
        private UNB<String,NyI> searchParamColumns;
        /// <summary>
        /// Search-param values for columns marked "other:mirror", keyed by column name; f() hands
        /// this map out.
        /// </summary>
        private UNB<String,String> mirroredValues;

        /// <summary>
        /// Pairs a lower-cased column name with the value object built for it.
        /// </summary>
        public sealed class mX
        {
            public String c;

            public VP cvf;

            public mX(String name, VP value)
            {
                c = name;
                cvf = value;
            }
        }

        /// <summary>
        /// A mutable flag passed through the BuildSearchCore recursion; the copy constructor lets
        /// each branch of a junction start from its parent's value without changing it.
        /// </summary>
        public sealed class mF
        {
            public bool d;

            public mF(mF other)
            {
                d = other.d;
            }

            public mF()
            {
                d = false;
            }
        }

        /// <summary>
        /// Every buffer and collection starts empty, filterSupported and aggregationSupported start
        /// true, and isApiTable stays true until s(NAN) is called.
        /// </summary>
        public ltI(Ntl query, NeV type)
        {
            statement = query;
            statementType = type;
            cuh = false;
            cui = false;
            tableInfo = null;
            tableDefinition = null;
            objectColumns = new NQy<mX>();
            apiParameters = new NQy<KZ>();
            columnAliases = new UNB<String,String>();
            modifiedValues = new UyV();
            selectedFields = new NQy<String>();
            repeatedFields = new NQy<String>();
            searchClause = new UxQ();
            savedSearchClause = new UxQ();
            pipeline = new UxQ();
            whereClause = new UxQ();
            dedupFields = new UxQ();
            statsFunctions = new UxQ();
            groupByFields = new UxQ();
            sortFields = new UxQ();
            havingClause = new UxQ();
            evalClause = new UxQ();
            filterSupported = true;
            savedSearchSupported = false;
            dataModelMode = false;
            isApiTable = true;
            dataModelId = "";
            fillNullField = "";
            keyValue = "";
            requestPath = "";
            aggregationSupported = true;
            hasAggregate = false;
            useSavedSearch = false;
            searchParamColumns = new UNB<String,NyI>();
            mirroredValues = new UNB<String,String>();
        }

        /// <summary>
        /// useSavedSearch is set before P() runs, because BuildCondition, reached from P() through
        /// HAVING, reads it for operator spacing. P() runs before n(NtA), so filterSupported still
        /// holds its initial true while P() decides on the dedup, stats, sort and head stages.
        /// </summary>
        public String n()
        {
            String retString;

            if (!tN.Iw(tableDefinition.jH("savedSearch")))
            {
                useSavedSearch = true;
            }

            if (statementType.Equals(NeV.Select))
            {
                this.P();
            }
            else
            {
                if (!statementType.Equals(NeV.Delete))
                {
                    this.PrepareModification();
                }
            }

            // The node from statement.jM() is analysed last for every statement type, DELETE
            // included; this fills searchClause, whereClause or apiParameters and sets
            // requestPath.
            this.n((NtA)statement.jM());

            retString = requestPath;

            return retString;
        }

        /// <summary>
        /// Returns the mirroredValues field itself, so the caller sees values added later and any
        /// change it makes shows up here.
        /// </summary>
        public UNB<String,String> f()
        {
            UNB<String,String> retUNB;

            retUNB = mirroredValues;

            return retUNB;
        }

        /// <summary>
        /// API tables take their parameters from equality filters and look up the path for this
        /// statement type. Search tables build the saved search, search and where clauses. The
        /// result is true only when every needed part could be translated.
        /// </summary>
        public bool n(NtA filter)
        {
            bool retBool;

            if (isApiTable)
            {
                filterSupported = this.CollectApiParameters(filter);
                // The path map is keyed by the lower-cased value of statement.f() and then by
                // statement type; X(Ntl) uses the same lookup to decide isApiTable.
                UNB<NeV,String[]> paths = lRh.e.s(statement.f().ToLower());
                String[] pathParts = paths.s(statementType);
                requestPath = Pg.J(apiParameters, pathParts, true);

                // Any entry still in apiParameters after Pg.J makes the filter count as
                // unsupported.
                if (apiParameters.jL() > 0)
                {
                    filterSupported = false;
                }

                retBool = filterSupported;
            }
            else
            {
                // Same test as in n(); only this path loads searchParamColumns, so IsSearchParam
                // finds nothing for tables without a saved search.
                if (!tN.Iw(tableDefinition.jH("savedSearch")))
                {
                    useSavedSearch = true;
                    this.LoadSearchParamColumns();
                }

                if (useSavedSearch)
                {
                    savedSearchSupported = this.BuildSavedSearchParameters(filter, savedSearchClause, false);
                }

                filterSupported = this.BuildSearch(filter, searchClause, false, false);

                // The where clause is built only after the search clause succeeds; it uses the
                // same tree in where mode, so only null, not-null and like conditions produce
                // text.
                if (filterSupported)
                {
                    this.BuildSearch(filter, whereClause, false, true);
                }

                requestPath = tableDefinition.jH("OTHER:TABLEPATH");

                // With a saved search, both the plain filter and the saved-search parameters must
                // succeed; without one, only the plain filter counts.
                retBool = filterSupported && (!useSavedSearch || savedSearchSupported);
            }

            return retBool;
        }

        /// <summary>
        /// Keys each flagged column by column.E(); columns whose "issearchparam" property is empty
        /// or false are skipped, as tN.MJ gets false as its fallback.
        /// </summary>
        private void LoadSearchParamColumns()
        {
            NyI[] columns = tableInfo.t();

            for (int index = 0; index < columns.Length; index++)
            {
                NyI column = columns[index];

                if (tN.MJ(column.jH("issearchparam"), false))
                {
                    searchParamColumns.f(column.E(), column);
                }
            }
        }

        private bool IsSearchParam(String columnName)
        {
            bool returnValue = searchParamColumns.ContainsKey(columnName);

            return returnValue;
        }

        /// <summary>
        /// Collects equality comparisons into apiParameters. Only AND junctions are accepted; an OR
        /// anywhere makes the whole filter unsupported, as does a NOT. Filter nodes of any other
        /// kind are accepted without adding anything.
        /// </summary>
        private bool CollectApiParameters(NtA filter)
        {
            bool returnValue;

            if (filter is NtI)
            {
                NtI junction = (NtI)filter;

                if (junction.s().Equals(NRF.And))
                {
                    bool leftResult = this.CollectApiParameters(junction.X());
                    bool rightResult = this.CollectApiParameters(junction.t());

                    returnValue = leftResult && rightResult;
                }
                else
                {
                    returnValue = false;
                }
            }
            else if (filter is NtZ)
            {
                NtZ comparison = (NtZ)filter;
                VP column = new VP();
                VP value = new VP();
                NKK op = comparison.h();

                // When Pg.b cannot resolve the comparison into a column and a value, the whole
                // filter is reported unsupported.
                if (!Pg.b(comparison, column, value, tableInfo, op, "other:filtername"))
                {
                    return false;
                }

                // Only equality can become a request parameter; <, IN, null checks and the rest
                // make the filter unsupported.
                if (!op.Equals(NKK.Eq))
                {
                    return false;
                }

                // An empty name means the column is not the target side, has no value, or is not
                // marked "other:searchable", so no parameter can be formed.
                String columnName = this.GetFilterColumnName(column, value);

                if (tN.Iw(columnName))
                {
                    return false;
                }

                String valueText = value.Uj();

                // Parameter names are lower-cased, so a filter on DataModelId becomes the key
                // "datamodelid".
                apiParameters.Add(new KZ(columnName.ToLower(), valueText));

                if (dataModelMode)
                {
                    if (column.C.Lp() && tN.Iw(column.C.LM()))
                    {
                        keyValue = valueText;
                    }

                    if (UxM.a(columnName, "datamodelid"))
                    {
                        dataModelId = valueText;
                    }

                    // Except for DELETE, an objectname filter is also recorded as an object
                    // column, with its value stored on column.X.
                    if (!statementType.Equals(NeV.Delete) && UxM.a(columnName, "objectname"))
                    {
                        column.X = valueText;
                        objectColumns.Add(new mX(columnName.ToLower(), column));
                    }
                }

                returnValue = true;
            }
            else
            {
                returnValue = !(filter is NRN);
            }

            return returnValue;
        }

        /// <summary>
        /// Each top-level call gets fresh state and mixed-AND flags, so the search pass and the
        /// where pass do not affect each other.
        /// </summary>
        private bool BuildSearch(NtA filter, UxQ output, bool negated, bool whereMode)
        {
            bool returnValue = this.BuildSearchCore(filter, output, negated, new mF(), new mF(), whereMode);

            return returnValue;
        }

        /// <summary>
        /// state.d records that a subtree holds a null, not-null or SQL-pattern comparison. These
        /// go to whereClause while the others go to searchClause, and the two are combined with AND
        /// through the pipe. An OR that mixes the two kinds therefore cannot be expressed and
        /// fails. mixedAnd is a single object shared by the whole walk, so once an AND mixes the
        /// kinds, any OR checked after it fails too.
        /// </summary>
        private bool BuildSearchCore(NtA filter, UxQ output, bool negated, mF state, mF mixedAnd, bool whereMode)
        {
            bool returnValue;

            if (filter is NtI)
            {
                NtI junction = (NtI)filter;
                UxQ left = new UxQ();
                UxQ right = new UxQ();
                mF leftState = new mF(state);
                mF rightState = new mF(state);
                bool leftResult = this.BuildSearchCore(junction.X(), left, negated, leftState, mixedAnd, whereMode);
                bool rightResult = this.BuildSearchCore(junction.t(), right, negated, rightState, mixedAnd, whereMode);
                String separator = " ";

                // Under negation AND and OR trade places (De Morgan): NOT (a AND b) is written as
                // (NOT a) OR (NOT b), with each leaf inverting its own operator.
                if (negated ? junction.s() == NRF.Or : junction.s() == NRF.And)
                {
                    separator = " AND ";

                    if (leftState.d != rightState.d)
                    {
                        mixedAnd.d = true;
                    }
                }
                else
                {
                    if (negated ? junction.s() == NRF.And : junction.s() == NRF.Or)
                    {
                        separator = " OR ";

                        if (leftState.d != rightState.d || mixedAnd.d)
                        {
                            return false;
                        }
                    }
                }

                // An empty side drops the separator, so a junction whose right side produced
                // nothing gives "((x = 1 ))" rather than "((x = 1 )  AND  )"; a non-empty
                // separator is padded to "  AND  ".
                separator = (left.w() == 0 || right.w() == 0) ? "" : " " + separator + " ";
                output.FO("(");

                if (left.w() != 0)
                {
                    output.FO("(" + left + ")");
                }

                output.FO(separator);

                if (right.w() != 0)
                {
                    output.FO("(" + right + ")");
                }

                output.FO(")");
                state.d = leftState.d || rightState.d;

                // When both sides produced nothing the output is exactly "()", and output.f(0,
                // output.w()) is applied so no empty group is left behind.
                if (output.ToString().Equals("()"))
                {
                    output.f(0, output.w());
                }

                returnValue = leftResult && rightResult;
            }
            else if (filter is NRN)
            {
                // NOT is pushed down as a flag instead of being emitted. Each comparison then
                // rewrites its own operator, and a nested NOT flips the flag back.
                returnValue = this.BuildSearchCore((NtS)((NRN)filter).o(), output, !negated, state, mixedAnd,
                    whereMode);
            }
            else if (filter is NtZ)
            {
                // Leaf comparison: search-param columns are skipped here and handled by
                // BuildSavedSearchParameters; every other column is rendered as a condition.
                NtZ comparison = (NtZ)filter;
                VP column = new VP();
                VP value = new VP();
                NKK op = comparison.h();

                // Pg.b returning false for the comparison makes the filter unsupported.
                if (!Pg.b(comparison, column, value, tableInfo, op, "other:filtername"))
                {
                    return false;
                }

                String columnName = this.GetFilterColumnName(column, value);

                if (tN.Iw(columnName))
                {
                    return false;
                }

                if (!IsSearchParam(columnName))
                {
                    // These operators can only appear in the where clause, so this branch is
                    // marked as holding where-only content for the junction checks above.
                    if (op.Equals(NKK.Null) || op.Equals(NKK.NotNull) || op.Equals(NKK.Sql))
                    {
                        state.d = true;
                    }

                    int columnType = column.Ux().X();
                    String valueText = value.Uj();

                    // IN values are joined with commas into valueText: strings are quoted and
                    // escaped, date-like types go through Wx.P and tN.IQ, and other values through
                    // FormatLiteral; the trailing comma is then cut.
                    if (op.Equals(NKK.In))
                    {
                        NQy<String> values = value.UT();

                        if (values.jL() > 0)
                        {
                            UyB<String> valueEnumerator = values.B();

                            try
                            {
                                while (valueEnumerator.MoveNext())
                                {
                                    String item = valueEnumerator.get_Current();

                                    if (columnType == StringColumnType)
                                    {
                                        valueText = valueText + "\"" + EscapeValue(item) + "\",";
                                    }
                                    else if (columnType == DateTimeColumnType || columnType == TimestampColumnType || columnType == DateColumnType)
                                    {
                                        long timeValue = Wx.P(item, false, true).Ef();
                                        String formatted = tN.IQ(timeValue);
                                        valueText = valueText + UxM.h(formatted,0,10) + "." + UxM.h(formatted,10,13) + ",";
                                    }
                                    else
                                    {
                                        valueText = valueText + FormatLiteral(item) + ",";
                                    }
                                }
                            }
                            finally
                            {
                                if (valueEnumerator != null)
                                {
                                    ((IDisposable)valueEnumerator).Dispose();
                                }
                            }

                            valueText = UxM.h(valueText,0,valueText.Length - 1);
                        }
                    }

                    // The same leaf produces a where-style condition or a search-style one,
                    // depending on which clause is being built.
                    String condition = whereMode ? this.BuildWhereCondition(columnName, valueText, op, columnType, negated) : this.BuildCondition(columnName, valueText, op, columnType, negated);

                    output.FO(condition);

                    // Empty text is failure, except for non-negated null, not-null and SQL-pattern
                    // comparisons, which on purpose give no search text and appear only in the
                    // where pass; negated, they fail.
                    return !tN.Iw(condition) || (op.Equals(NKK.Null) || op.Equals(NKK.NotNull) || op.Equals(NKK.Sql)) && !negated;
                }

                returnValue = true;
            }
            else
            {
                // Node kinds other than junction, NOT and comparison add nothing and do not block
                // the filter.
                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Only non-negated null, not-null and SQL-pattern operators produce text, so any other
        /// case returns an empty string. For example Null on status gives " isnull(status) ", and
        /// Sql on name with abc% gives " like('name',"abc%") ", with the pattern escaped by
        /// EscapeValue.
        /// </summary>
        private String BuildWhereCondition(String columnName, String value, NKK op, int columnType, bool negated)
        {
            UxQ condition = new UxQ();

            String result;

            if (!negated)
            {
                if (op.Equals(NKK.Null))
                {
                    condition.FO(" isnull(" + columnName + ") ");
                }
                else if (op.Equals(NKK.NotNull))
                {
                    condition.FO(" isnotnull(" + columnName + ") ");
                }
                else if (op.Equals(NKK.Sql))
                {
                    condition.FO(" like('" + columnName + "',\"" + EscapeValue(value) + "\") ");
                }
            }

            result = condition.ToString();

            return result;
        }

        /// <summary>
        /// Collects only search-param columns, joined by a single space; other comparisons add
        /// nothing and still succeed. A NOT flips the negation flag, as in BuildSearchCore.
        /// </summary>
        private bool BuildSavedSearchParameters(NtA filter, UxQ output, bool negated)
        {
            bool retBool;
            if (filter is NtI)
            {
                NtI junction = (NtI)filter;
                UxQ left = new UxQ();
                UxQ right = new UxQ();
                bool leftResult = this.BuildSavedSearchParameters(junction.X(), left, negated);
                bool rightResult = this.BuildSavedSearchParameters(junction.t(), right, negated);

                // Terms are joined with a space only, which the search reads as AND, so an OR
                // over search-param terms is not handled here.
                if ((left.w() != 0 || right.w() != 0) && junction.s() == (negated ? NRF.And : NRF.Or))
                {
                    return false;
                }

                if (left.w() != 0)
                {
                    output.FO(left).FO(" ");
                }

                if (right.w() != 0)
                {
                    output.FO(right);
                }

                retBool = leftResult && rightResult;
            }
            else
            {
                if (filter is NRN)
                {
                    retBool = this.BuildSavedSearchParameters((NtS)((NRN)filter).o(), output, !negated);
                }
                else
                {
                    if (filter is NtZ)
                    {
                        NtZ comparison = (NtZ)filter;
                        VP column = new VP();
                        VP value = new VP();
                        NKK op = comparison.h();

                        if (!Pg.b(comparison, column, value, tableInfo, op, "other:filtername"))
                        {
                            return false;
                        }

                        NyI columnInfo = column.Ux();
                        String columnName = this.GetFilterColumnName(column, value);

                        if (tN.Iw(columnName))
                        {
                            return false;
                        }

                        if (IsSearchParam(columnName))
                        {
                            int columnType = columnInfo.X();
                            String valueText = value.Uj();

                            // Columns flagged "other:mirror" also have their raw value recorded
                            // for f().
                            if (valueText!=null && tN.MJ(columnInfo.jH("other:mirror"), false))
                            {
                                mirroredValues.f(columnName, valueText);
                            }

                            // IN lists are pre-rendered, so BuildCondition leaves the value as
                            // given and writes "col IN (... ) ".
                            if (op.Equals(NKK.In) && value.UT() != null)
                            {
                                valueText = this.RenderInValues(value.UT(), columnType);
                            }

                            String condition = this.BuildCondition(columnName, valueText, op, columnType, negated);
                            output.FO(condition);

                            // An empty condition fails except for null and not-null. A like
                            // comparison on a search-param column therefore makes the saved search
                            // unsupported.
                            if (tN.Iw(condition) && !(op.Equals(NKK.Null) || op.Equals(NKK.NotNull)))
                            {
                                return false;
                            }
                        }
                    }

                    retBool = true;
                }
            }

            return retBool;
        }

        /// <summary>
        /// Renders IN values comma-joined, quoted and formatted the same way as in BuildSearchCore.
        /// </summary>
        private String RenderInValues(NQy<String> values, int columnType)
        {
            // For a string column with values a and b the result is "a","b" with each value
            // quoted; an empty list returns "" without cutting a character.
            String valueText = "";
            UyB<String> valueEnumerator = values.B();

            try
            {
                while (valueEnumerator.MoveNext())
                {
                    String item = valueEnumerator.get_Current();

                    if (columnType == StringColumnType)
                    {
                        valueText = valueText + "\"" + EscapeValue(item) + "\",";
                    }
                    else if (columnType == DateTimeColumnType || columnType == TimestampColumnType
                        || columnType == DateColumnType)
                    {
                        String formatted = tN.IQ(Wx.P(item, false, true).Ef());
                        valueText = valueText + UxM.h(formatted,0,10) + "." + UxM.h(formatted,10,13) + ",";
                    }
                    else
                    {
                        valueText = valueText + FormatLiteral(item) + ",";
                    }
                }
            }
            finally
            {
                if (valueEnumerator != null)
                {
                    ((IDisposable)valueEnumerator).Dispose();
                }
            }

            return valueText.Length > 0 ? UxM.h(valueText,0,valueText.Length - 1) : valueText;
        }

        /// <summary>
        /// Formats the value by column type, then writes the operator; useSavedSearch removes the
        /// spaces around it. Negation inverts the operator: NOT (age &lt; 30) becomes "age &gt;= 30
        /// ", and NOT (x = 1) becomes " NOT x = 1 ". IN, null, not-null and SQL-pattern operators
        /// have no negated form here, and null, not-null and SQL-pattern have no plain form either,
        /// so those cases return "" and the callers decide what that means.
        /// </summary>
        private String BuildCondition(String columnName, String value, NKK op, int columnType, bool negated)
        {
            UxQ condition = new UxQ();

            if (!op.Equals(NKK.In))
            {
                // String values are quoted and escaped, and numbers and other types go through
                // FormatLiteral; both get a trailing space, while date-like values are rebuilt
                // with a '.' and get none.
                if (columnType == StringColumnType)
                {
                    value = "\"" + EscapeValue(value) + "\" ";
                }
                else if (columnType == DateTimeColumnType || columnType == TimestampColumnType || columnType == DateColumnType)
                {
                    long timeValue = Wx.P(value, false, true).Ef();
                    value = tN.IQ(timeValue);
                    value = UxM.h(value,0,10) + "." + UxM.h(value,10,13);
                }
                else
                {
                    value = FormatLiteral(value) + " ";
                }
            }

            // Quoting happens after the value is formatted, so a name such as first name becomes
            // "first name" while amount stays as it is.
            columnName = QuoteName(columnName);

            if (!negated)
            {
                if (op.Equals(NKK.Eq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "=" : " = ") + value);
                }
                else if (op.Equals(NKK.LtEq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "<=" : " <= ") + value);
                }
                else if (op.Equals(NKK.GtEq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? ">=" : " >= ") + value);
                }
                else if (op.Equals(NKK.NotEq))
                {
                    condition.FO(" NOT " + columnName + ((useSavedSearch) ? "=" : " = ") + value);
                }
                else if (op.Equals(NKK.Lt))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "<" : " < ") + value);
                }
                else if (op.Equals(NKK.Gt))
                {
                    condition.FO(columnName + ((useSavedSearch) ? ">" : " > ") + value);
                }
                else if (op.Equals(NKK.In))
                {
                    condition.FO(columnName + " IN (" + value + " ) ");
                }
            }
            else
            {
                if (op.Equals(NKK.Eq))
                {
                    condition.FO(" NOT " + columnName + ((useSavedSearch) ? "=" : " = ") + value);
                }
                else if (op.Equals(NKK.LtEq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? ">" : " > ") + value);
                }
                else if (op.Equals(NKK.GtEq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "<" : " < ") + value);
                }
                else if (op.Equals(NKK.NotEq))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "=" : " = ") + value);
                }
                else if (op.Equals(NKK.Lt))
                {
                    condition.FO(columnName + ((useSavedSearch) ? ">=" : " >= ") + value);
                }
                else if (op.Equals(NKK.Gt))
                {
                    condition.FO(columnName + ((useSavedSearch) ? "<=" : " <= ") + value);
                }
            }

            String returnString = condition.ToString();

            return returnString;
        }

        /// <summary>
        /// Checks each assigned column and fills modifiedValues and objectColumns for INSERT or
        /// UPDATE, then reports any column flagged as required for this statement type that was not
        /// assigned.
        /// </summary>
        private void PrepareModification()
        {
            NQy<String> providedColumns = new NQy<String>();
            NyI[] columns = tableInfo.t();
            NQy<String> requiredColumns = new NQy<String>();
            // The flag name used to find required columns depends on the statement type, so UPDATE
            // and INSERT can require different columns.
            String requireKey = statementType.Equals(NeV.Update) ? "OTHER:REQUIREUPDATE" : "OTHER:REQUIREINSERT";

            for (int index = 0; index < columns.Length; index++)
            {
                NyI column = columns[index];

                if (tN.MJ(column.jH(requireKey), false))
                {
                    requiredColumns.Add(column.E().ToLower());
                }
            }

            Nty<NtV> columnEnumerator = statement.je().s();

            try
            {
                while (columnEnumerator.MoveNext())
                {
                    NtV item = columnEnumerator.get_Current();

                    try
                    {
                        String columnName = item.J();

                        // The name is recorded before any "other:filtername" rename, so the
                        // required-column check compares the SQL column names, lower-cased on both
                        // sides.
                        providedColumns.Add(columnName.ToLower());

                        NyI columnInfo = tableInfo.Q(columnName);

                        VP columnValue = new VP();
                        columnValue = (VP)Pg.BB((NeP)item.Hk(), columnValue);
                        columnValue.C = tableInfo.Q(columnName);

                        String valueText = item.d().a("");

                        // Boolean values are lower-cased, so TRUE is sent as true.
                        if (columnInfo.X() == BooleanColumnType)
                        {
                            valueText = valueText.ToLower();
                        }

                        // Any exception thrown inside this loop, including these two, is caught
                        // below and thrown again as "Invalid Statement" carrying the inner
                        // message.
                        if (columnInfo.LR())
                        {
                            throw lRR.o("Invalid Statement", "'{0}' column can not be set or changed.", new Object[] { columnName });
                        }

                        // On UPDATE a column is rejected when its "OTHER:ALLOWUPDATE" property is
                        // empty.
                        if (statementType.Equals(NeV.Update) && tN.Iw(columnInfo.jH("OTHER:ALLOWUPDATE")))
                        {
                            throw lRR.o("Invalid Statement", "'{0}' column can not be changed.", new Object[] { columnName });
                        }

                        if (!tN.Iw(columnInfo.jH("other:filtername")))
                        {
                            columnName = columnInfo.jH("other:filtername");
                        }

                        // Custom columns hold a list: the value is broken at "," and each piece at
                        // "=", and each entry is stored under "custom." plus parts[0]. A piece
                        // with fewer than two parts makes parts[1] throw, which the catch turns
                        // into Invalid Statement.
                        if (tN.MJ(columnInfo.jH("OTHER:CUSTOM"), false))
                        {
                            String[] pairs = tN.JJ(tN.FQ(valueText, true, ","));

                            String[] pairList = pairs;

                            for (int pairIndex = 0; pairIndex < pairList.Length; pairIndex++)
                            {
                                String pair = pairList[pairIndex];
                                String[] parts = tN.JJ(tN.FQ(pair, true, "="));

                                modifiedValues.E("custom." + parts[0], parts[1]);
                            }
                        }
                        else
                        {
                            // A datamodelid assignment is kept, so the INSERT branch below can
                            // pass it on as a request parameter.
                            if (UxM.a(columnName, "datamodelid"))
                            {
                                dataModelId = valueText;
                            }

                            modifiedValues.E(columnName.ToLower(), valueText);
                            objectColumns.Add(new mX(columnName.ToLower(), columnValue));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw lRR.o("Invalid Statement", ex.Message);
                    }
                }
            }
            finally
            {
                if (columnEnumerator != null)
                {
                    ((IDisposable)columnEnumerator).Dispose();
                }
            }

            // Inserting into the datamodels table adds an empty JSON "description"; any other
            // table in data model mode gets datamodelid as a parameter, holding "" when no such
            // column was assigned.
            if (statementType.Equals(NeV.Insert))
            {
                if (tN.MS(tableDefinition.R(), "datamodels"))
                {
                    modifiedValues.E("description", "{}");
                }
                else
                {
                    if (dataModelMode)
                    {
                        apiParameters.Add(new KZ("datamodelid", dataModelId));
                    }
                }
            }

            // Missing names are joined with commas and the last comma is cut, e.g. "name,owner";
            // one exception lists them all.
            String missingColumns = "";
            UyB<String> requiredEnumerator = requiredColumns.B();

            try
            {
                while (requiredEnumerator.MoveNext())
                {
                    String requiredColumn = requiredEnumerator.get_Current();

                    if (!providedColumns.Contains(requiredColumn))
                    {
                        missingColumns = missingColumns + requiredColumn + ",";
                    }
                }
            }
            finally
            {
                if (requiredEnumerator != null)
                {
                    ((IDisposable)requiredEnumerator).Dispose();
                }
            }

            if (!tN.Iw(missingColumns))
            {
                throw lRR.o("Invalid Statement", "{0} column is required in INSERT statement.", new Object[] { UxM.h(missingColumns,0,missingColumns.Length - 1) });
            }
        }

        /// <summary>
        /// Starts from a copy of modifiedValues and adds one entry for every key from llW.W.o()
        /// whose upper-cased property on the definition is not empty. For the "search" key the text
        /// becomes the template, or a savedsearch command when savedSearchSupported, then " |
        /// search" and " | where" parts when the filter is supported, then pipeline. For example,
        /// "search index=main" with searchClause "(x = 1 )" and pipeline " | head 10" gives "search
        /// index=main | search (x = 1 ) | head 10".
        /// </summary>
        public UyV t()
        {
            UyV retUyV;

            UyV parameters = this.g();
            Uyg keys = llW.W.o();

            while (keys.SA())
            {
                String key = (String)keys.SV();
                String pipelineText = "";
                String searchText = "";

                String value = tableDefinition.jH(key.ToUpper());

                cqf = tN.MB(tableDefinition.jH("tablename"), "");

                if (tN.Iw(value))
                {
                    continue;
                }

                if (UxM.a(key, "search"))
                {
                    pipelineText = pipeline.ToString();

                    if (savedSearchSupported)
                    {
                        value = " savedsearch \"" + cqf + "\" ";
                        searchText = searchText + " " + savedSearchClause.ToString();
                    }

                    if (filterSupported)
                    {
                        // A search clause that is only "()" once spaces are removed is left out,
                        // so no empty " | search ()" is emitted.
                        if (searchClause.w() > 0 && !tN.MS(searchClause.ToString().Replace(" ", ""), "()"))
                        {
                            searchText = searchText + " | search " + searchClause.ToString();
                        }

                        if (whereClause.w() > 0)
                        {
                            searchText = searchText + " | where " + whereClause.ToString();
                        }
                    }
                }

                // The pipeline is added even when the filter is unsupported; only the search and
                // where parts depend on filterSupported.
                parameters.E(key, value + searchText + pipelineText);
            }

            retUyV = parameters;

            return retUyV;
        }

        /// <summary>
        /// Copies modifiedValues into a new UyV, so t() can add parameters without changing the
        /// stored values.
        /// </summary>
        public UyV g()
        {
            UyV retUyV = new UyV();
            Uyg keys = modifiedValues.E();

            while (keys.SA())
            {
                String key = (String)keys.SV();
                String value = (String)modifiedValues.s(key);

                retUyV.E(key, value);
            }

            return retUyV;
        }

        /// <summary>
        /// Builds pipeline for search tables in a fixed order: fields, dropped internal fields,
        /// dedup, fillnull, stats, rename, eval, search for HAVING, sort, and head last through
        /// P(int). ORDER BY is read first into sortFields, and the limit is handled for every
        /// table, API ones included.
        /// </summary>
        protected internal void P()
        {
            NhB select = (NhB)statement;
            Ntg<NtA> groupBy = select.HL();
            this.o(select.HH());

            if (!isApiTable)
            {
                Ntg<NtV> columns = select.je();
                bool selectAll = false;
                bool havingBuilt = false;
                Nty<NtV> columnEnumerator = columns.s();

                try
                {
                    while (columnEnumerator.MoveNext())
                    {
                        NtV column = columnEnumerator.get_Current();
                        String columnName = GetColumnName(column);

                        // A star adds "*" and disables the HAVING and group-name handling in the
                        // fields stage below.
                        if (column is Nex)
                        {
                            selectedFields.Add("*");
                            selectAll = true;
                        }
                        else if (column is NRg)
                        {
                            if (selectedFields.Contains(columnName))
                            {
                                repeatedFields.Add(columnName);
                            }
                            else
                            {
                                selectedFields.Add(columnName);
                            }

                            // Aliases are registered for plain columns here; function aliases are
                            // registered inside AddFunction.
                            if (column.Hq())
                            {
                                AddAlias(columnName,column.t());
                            }

                            // With DISTINCT, every selected field and function text becomes a
                            // dedup field.
                            if (select.s())
                            {
                                dedupFields.FO(columnName + " ");
                            }

                            bool grouped = this.IsGroupedColumn(column, groupBy);

                            // A plain column missing from a non-empty GROUP BY turns aggregation
                            // off for the rest of the query.
                            SetAggregationSupported(E() && grouped);
                        }
                        else if (column is NRe)
                        {
                            NRe function = (NRe)column;
                            String functionText = AddFunction(function, false);

                            if (select.s())
                            {
                                dedupFields.FO(functionText + " ");
                            }

                            cui = true;
                        }
                    }
                }
                finally
                {
                    if (columnEnumerator != null)
                    {
                        ((IDisposable)columnEnumerator).Dispose();
                    }
                }

                if (selectedFields.jL() > 0)
                {
                    pipeline.FO(" | fields ");

                    UyB<String> fieldEnumerator = selectedFields.B();

                    try
                    {
                        while (fieldEnumerator.MoveNext())
                        {
                            String field = fieldEnumerator.get_Current();

                            if ("*".Equals(field))
                            {
                                pipeline.FO(field + " ");
                            }
                            else
                            {
                                pipeline.FO("\"" + field + "\" ");
                            }

                            // A field that is both aliased and selected more than once also gets
                            // an eval copy, so every occurrence stays visible after rename.
                            if (columnAliases.ContainsKey(field) && repeatedFields.Contains(field))
                            {
                                if (evalClause.w() > 0)
                                {
                                    evalClause.FO(" , ");
                                }

                                evalClause.FO(field + "="+columnAliases.s(field)+" ");
                            }
                        }
                    }
                    finally
                    {
                        if (fieldEnumerator != null)
                        {
                            ((IDisposable)fieldEnumerator).Dispose();
                        }
                    }

                    // HAVING is built here so that its aggregate arguments are registered before
                    // stats is emitted, and GROUP BY names are added to the fields list unless
                    // already present, so stats can group on them.
                    if (filterSupported && E() && !selectAll)
                    {
                        NtS havingFilter = ((NhS)select).J();

                        E(havingFilter, havingClause);
                        havingBuilt = true;

                        Nty<NtA> groupEnumerator = groupBy.s();

                        try
                        {
                            while (groupEnumerator.MoveNext())
                            {
                                NtA groupItem = groupEnumerator.get_Current();
                                String groupName = GetColumnName((NRg)groupItem);

                                if (!tN.FX(pipeline.ToString(), "\"" + groupName + "\"", true))
                                {
                                    pipeline.FO("\"" + groupName + "\" ");
                                }
                            }
                        }
                        finally
                        {
                            if (groupEnumerator != null)
                            {
                                ((IDisposable)groupEnumerator).Dispose();
                            }
                        }
                    }
                }

                // These internal fields are dropped unless the table defines a _raw column; when
                // the lookup throws, the catch keeps the list.
                String excludedFields = " | fields - index, user, eventtype, _bkt, _cd, _indextime, _kv, _raw, _serial, _si, _sourcetype, _subsecond ";

                try
                {
                    NyI rawColumn = tableInfo.Q("_raw");

                    if (rawColumn != null)
                    {
                        excludedFields = "";
                    }
                }
                catch (Exception)
                {
                }

                if (!cuh)
                {
                    pipeline.FO(excludedFields);
                }

                if (filterSupported)
                {
                    if (dedupFields.w() > 0)
                    {
                        pipeline.FO(" | dedup " + dedupFields.ToString());
                    }

                    if (E())
                    {
                        NtS havingCondition = ((NhS)select).J();

                        // havingBuilt stops the HAVING tree from being added to havingClause a
                        // second time.
                        if (!havingBuilt)
                        {
                            E(havingCondition, havingClause);
                        }

                        Nty<NtA> groupItems = groupBy.s();

                        try
                        {
                            while (groupItems.MoveNext())
                            {
                                NtA groupItem = groupItems.get_Current();
                                NRg groupColumn = (NRg)groupItem;
                                groupByFields.FO(QuoteName(GetColumnName(groupColumn))).FO(" ");
                            }
                        }
                        finally
                        {
                            if (groupItems != null)
                            {
                                ((IDisposable)groupItems).Dispose();
                            }
                        }

                        if (statsFunctions.w() > 0 && filterSupported)
                        {
                            // A group-by list gives text such as " | stats sum(amount)  by region
                            // "; without one, stats runs over all rows.
                            String byClause = (groupByFields.w() > 0) ? " by " + groupByFields.ToString() : "";

                            if (!tN.Iw(fillNullField))
                            {
                                pipeline.FO(" | fillnull " + fillNullField);
                            }

                            pipeline.FO(" | stats " + statsFunctions.ToString() + byClause);
                        }
                    }

                    // Renames come after stats, so stats output such as sum(amount) can be renamed
                    // to its alias, e.g. "sum(amount) AS total".
                    if (columnAliases.C() > 0)
                    {
                        pipeline.FO(" | rename ");

                        Uyg aliasKeys = columnAliases.o();

                        while (aliasKeys.SA())
                        {
                            String original = (String)aliasKeys.SV();
                            String alias = columnAliases.s(original);

                            pipeline.FO(original + " AS " + alias + " ");
                        }
                    }

                    if (evalClause.w() > 0)
                    {
                        pipeline.FO(" | eval " + evalClause.ToString());
                    }

                    // HAVING is applied after rename, so its conditions use the alias names that
                    // AddFunction returned in alias mode.
                    if (havingClause.w() > 0)
                    {
                        pipeline.FO(" | search " + havingClause.ToString());
                    }

                    if (sortFields.w() > 0)
                    {
                        pipeline.FO(" | sort 0 " + sortFields.ToString());
                    }
                }
            }

            this.P(select.C());
        }

        /// <summary>
        /// The alias is lower-cased. A second alias for the same name becomes an eval copy of the
        /// first one: SELECT a AS x, a AS y gives "rename a AS x" plus "eval y=x".
        /// </summary>
        private void AddAlias(String name, String alias)
        {
            alias = alias.ToLower();

            if (!columnAliases.ContainsKey(name))
            {
                columnAliases.f(name, alias);
            }
            else
            {
                if (evalClause.w() > 0)
                {
                    evalClause.FO(" , ");
                }

                evalClause.FO(alias + "=" + columnAliases.s(name) + " ");
            }
        }

        /// <summary>
        /// A function whose argument list gives X().B() other than 1 must be "expr" and is written
        /// into eval under its alias; anything else throws. A one-argument function becomes stats
        /// text such as sum(amount), is registered once together with its argument field, and is
        /// aliased. With useAlias the alias is returned instead of the stats text.
        /// </summary>
        private String AddFunction(NRe function, bool useAlias)
        {
            String returnValue;

            if (function.X().B() != 1)
            {
                if (tN.MS(function.J(), "expr"))
                {
                    UxQ expression = new UxQ();
                    this.AppendExpression(expression, function);

                    if (evalClause.w() > 0)
                    {
                        evalClause.FO(" , ");
                    }

                    evalClause.FO(function.t() + "=" + expression.ToString() + " ");
                }
                else
                {
                    throw lRR.o("500", "Function type is not supported.");
                }
            }
            else
            {
                String functionText = function.J() + "(";
                NtV argument = (NtV)function.X().Y(0);
                String argumentName = GetColumnName(argument);

                // A nested function such as count(DISTINCT x) unwraps one level; DISTINCT also
                // puts the inner column into dedup.
                if (argument is NRe)
                {
                    NRe inner = (NRe)argument;
                    argument = (NtV)inner.X().Y(0);

                    if (tN.MS(argumentName, "DISTINCT"))
                    {
                        argumentName = GetColumnName(argument);
                        dedupFields.FO(QuoteName(argumentName) + " ");
                    }

                    functionText += QuoteName(argumentName) + ")";
                }
                else if (argument is Nex)
                {
                    // count(*) counts _time when the table has it; otherwise it counts the first
                    // column and sets fillNullField, so the fillnull stage runs before stats. Any
                    // other function over * returns "" and adds no stats.
                    if (tN.MS(function.J(), "count"))
                    {
                        if (tableInfo.h("_time"))
                        {
                            functionText += "_time)";
                        }
                        else
                        {
                            functionText = functionText + tableInfo.J(0) + ")";

                            fillNullField = tableInfo.J(0);
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    functionText += QuoteName(argumentName) + ")";
                }

                // Stats text is added only the first time a function text is seen, because
                // AddAlias below records it in columnAliases.
                if (!columnAliases.ContainsKey(functionText))
                {
                    statsFunctions.FO(functionText + " ");

                    if (!(argument is Nex))
                    {
                        if (selectedFields.Contains(argumentName))
                        {
                            repeatedFields.Add(argumentName);
                        }
                        else
                        {
                            selectedFields.Add(argumentName);
                        }
                    }
                }

                this.AddAlias(functionText, function.t());

                if (useAlias)
                {
                    functionText = columnAliases.s(functionText);
                }

                return functionText;
            }

            returnValue = "";

            return returnValue;
        }

        /// <summary>
        /// Writes the element at index 0 of the argument list between the elements at 1 and 2,
        /// inside parentheses, so nested expressions keep their grouping, e.g. ((price*qty)+tax).
        /// </summary>
        private void AppendExpression(UxQ output, NRe expression)
        {
            output.FO("(");
            output.FO(this.ExpressionOperand(expression.X().Y(1)));
            output.FO(expression.X().Y(0).HA().g().ToString());
            output.FO(this.ExpressionOperand(expression.X().Y(2)));
            output.FO(")");
        }

        /// <summary>
        /// Column operands use internal names, NeP operands their X() text, and nested functions
        /// recurse; any other operand kind adds nothing.
        /// </summary>
        private String ExpressionOperand(NtA operand)
        {
            String text = "";

            if (operand is NRg)
            {
                text = GetColumnName((NRg)operand);
            }
            else if (operand is NeP)
            {
                text = ((NeP)operand).X();
            }
            else if (operand is NRe)
            {
                UxQ expression = new UxQ();
                this.AppendExpression(expression, (NRe)operand);
                text = expression.ToString();
            }

            String result = text;

            return result;
        }

        /// <summary>
        /// Tells whether a select column can be pushed down. API tables accept only star. On search
        /// tables, plain columns update the aggregation flag, multi-argument functions must be
        /// "expr", and one-argument functions set hasAggregate; the answer is then E().
        /// </summary>
        public bool t(NtV column, NhB select)
        {
            bool returnValue;

            if (isApiTable)
            {
                returnValue = column is Nex;
            }
            else
            {
                bool grouped;
                if (!(column is NRe))
                {
                    grouped = this.IsGroupedColumn(column, select.HL());

                    SetAggregationSupported(E() && grouped);
                }
                else
                {
                    NRe function = (NRe)column;

                    if (!function.X().B().Equals(1))
                    {
                        if (!tN.MS(function.J(), "expr"))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        hasAggregate = true;
                    }
                }

                returnValue = E();
            }

            return returnValue;
        }

        /// <summary>
        /// Fills sortFields for search tables and returns true; API tables return false, so nothing
        /// is sorted there.
        /// </summary>
        public bool o(Ntg<Nhg> orderBy)
        {
            bool returnValue;

            if (isApiTable)
            {
                returnValue = false;
            }
            else
            {
                Nty<Nhg> orderEnumerator = orderBy.s();

                try
                {
                    while (orderEnumerator.MoveNext())
                    {
                        Nhg order = orderEnumerator.get_Current();
                        // When order.E() is non-zero the name gets a leading "-", e.g. "-amount ".
                        String direction = ((int)order.E() == 0) ? "" : "-";

                        String sortName = null;

                        // Functions sort by their alias when they have one, matching the renamed
                        // stats output; otherwise by order.w(). Columns sort by their internal
                        // name.
                        if (order.n() is NRe)
                        {
                            if (((NRe)order.n()).Hq())
                            {
                                sortName = ((NRe)order.n()).t();
                            }
                            else
                            {
                                sortName = order.w();
                            }
                        }
                        else if (order.n() is NtV)
                        {
                            sortName = GetColumnName((NtV)order.n());
                        }
                        else
                        {
                            sortName = order.w();
                        }

                        sortFields.FO(direction + QuoteName(sortName) + " ");
                    }
                }
                finally
                {
                    if (orderEnumerator != null)
                    {
                        ((IDisposable)orderEnumerator).Dispose();
                    }
                }

                returnValue = true;
            }

            return returnValue;
        }

        /// <summary>
        /// Adds head only when the query can be pushed down. A limit of -1 adds nothing, while 0
        /// still adds " | head 0".
        /// </summary>
        public bool P(int limit)
        {
            bool retBool;

            if (!isApiTable && limit > -1 && E() && filterSupported)
            {
                pipeline.FO(" | head " + limit);
                retBool = true;
            }
            else
            {
                retBool = false;
            }

            return retBool;
        }

        /// <summary>
        /// Translates HAVING into search conditions on aggregate aliases. Null means no HAVING and
        /// succeeds. API tables, NOT nodes and other node kinds return false. AND and OR are joined
        /// the same way as in BuildSearchCore, with no negation handling and no where-only checks.
        /// </summary>
        public bool E(NtA having, UxQ output)
        {
            bool returnValue;

            if (having == null)
            {
                returnValue = true;
            }
            else
            {
                if (isApiTable)
                {
                    return false;
                }

                if (having is NtI)
                {
                    NtI junction = (NtI)having;
                    UxQ left = new UxQ();
                    UxQ right = new UxQ();
                    bool leftResult = this.E(junction.X(), left);
                    bool rightResult = this.E(junction.t(), right);
                    String separator = " ";

                    if (junction.s() == NRF.And)
                    {
                        separator = " AND ";
                    }

                    if (junction.s() == NRF.Or)
                    {
                        separator = " OR ";
                    }

                    separator = (left.w() == 0 || right.w() == 0) ? "" : " " + separator + " ";
                    output.FO("(");

                    if (left.w() != 0)
                    {
                        output.FO("(" + left + ")");
                    }

                    output.FO(separator);

                    if (right.w() != 0)
                    {
                        output.FO("(" + right + ")");
                    }

                    output.FO(")");

                    returnValue = leftResult && rightResult;
                }
                else if (having is NtZ)
                {
                    // The left side must be a function: AddFunction registers it in stats and
                    // returns its alias, and the right side must be an NeP literal whose P() value
                    // is used as the type code.
                    NtZ comparison = (NtZ)having;

                    NtA left = comparison.s();
                    NeP right = (NeP)comparison.J();

                    if (left is NRe)
                    {
                        NRe function = (NRe)left;

                        String functionName = AddFunction(function, true);
                        String valueText = (String)right.o();

                        output.FO(this.BuildCondition(functionName, valueText, comparison.h(), right.P(), false));
                    }
                    else
                    {
                        throw lRR.o("500", "HAVING is supported only for aggregate functions");
                    }

                    returnValue = E();
                }
                else
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// A name is returned only when the column side is the target column and there is a value,
        /// whether text, a list or a connected search parameter. Search tables get the internal
        /// name; API tables get column.Uj() only for columns marked "other:searchable". Otherwise
        /// the result is "", which callers treat as unsupported.
        /// </summary>
        private String GetFilterColumnName(Vg column, Vg value)
        {
            bool hasValue = false;

            if (tN.Iw(value.Uj()))
            {
                NQy<String> values = value.UT();

                if (values != null)
                {
                    hasValue = true;
                }
                else
                {
                    if (value.UH().Equals(Pg.bu.CONNECTED_SEARCH_PARAM))
                    {
                        hasValue = true;
                    }
                }
            }
            else
            {
                hasValue = true;
            }

            String returnString;

            if (column.UH().Equals(Pg.bu.TARGET_COLUMN) && hasValue)
            {
                if (!isApiTable)
                {
                    return GetInternalName(column.Ux());
                }

                if (tN.MJ(column.Ux().jH("other:searchable"), false))
                {
                    return column.Uj();
                }
            }

            returnString = "";

            return returnString;
        }

        /// <summary>
        /// A plain, non-star column resolves to its internal name; when the tableInfo.Q lookup
        /// throws WP, the parsed name from J() is used instead.
        /// </summary>
        private String GetColumnName(NtV column)
        {
            String returnString;

            if (column is NRg && !(column is Nex))
            {
                try
                {
                    NyI columnInfo = tableInfo.Q(column.J());

                    return GetInternalName(columnInfo);
                }
                catch (WP)
                {
                }
            }

            returnString = column.J();

            return returnString;
        }

        /// <summary>
        /// tN.MB picks between the "other:internalname" property and column.E().
        /// </summary>
        private String GetInternalName(NyI column)
        {
            String name = tN.MB(column.jH("other:internalname"), column.E());

            return name;
        }

        /// <summary>
        /// Only names containing a space are quoted; quotes inside the name are not escaped.
        /// </summary>
        private String QuoteName(String name)
        {
            String returnString = name.Contains(" ") ? "\"" + name + "\"" : name;

            return returnString;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped; the other order would double the
        /// backslash just added for a quote. a"b\c becomes a\"b\\c.
        /// </summary>
        private String EscapeValue(String value)
        {
            String returnString = value == null ? null : value.Replace("\\", "\\\\").Replace("\"", "\\\"");

            return returnString;
        }

        /// <summary>
        /// Values made only of letters, digits and . - + _ are left bare, e.g. 12.5 or v1_2;
        /// anything else, such as new york, is quoted and escaped.
        /// </summary>
        private String FormatLiteral(String value)
        {
            if (value == null)
            {
                return null;
            }

            foreach (char ch in value)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '.' && ch != '-' && ch != '+' && ch != '_')
                {
                    return "\"" + EscapeValue(value) + "\"";
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the objectColumns field itself, not a copy.
        /// </summary>
        public NQy<mX> v()
        {
            NQy<mX> retNQy;

            retNQy = objectColumns;

            return retNQy;
        }

        /// <summary>
        /// An empty GROUP BY covers every column. Otherwise a function column is first replaced by
        /// its first argument, and the raw name is compared with each group-by column's J().
        /// </summary>
        private bool IsGroupedColumn(NtV column, Ntg<NtA> groupBy)
        {
            bool retBool;

            if (groupBy.B() == 0)
            {
                retBool = true;
            }
            else
            {
                for (int index = 0; index < groupBy.B(); index++)
                {
                    if (column is NRe)
                    {
                        column = (NtV)((NRe)column).X().Y(0);
                    }

                    String groupName = ((NRg)groupBy.Y(index)).J();

                    if (tN.MS(column.J(), groupName))
                    {
                        return true;
                    }
                }

                retBool = false;
            }

            return retBool;
        }

        /// <summary>
        /// A table takes the request-path route exactly when the lower-cased value of statement.f()
        /// has an entry in the lRh.e path map.
        /// </summary>
        public static bool X(Ntl query)
        {
            bool returnValue = !(lRh.e.s(query.f().ToLower()) == null);

            return returnValue;
        }

        public void m(AU table)
        {
            tableInfo = table;
        }

        public bool m()
        {
            bool retBool;

            retBool = dataModelMode;

            return retBool;
        }

        /// <summary>
        /// Must be set before n(), since CollectApiParameters and PrepareModification read
        /// dataModelMode.
        /// </summary>
        public void v(bool enabled)
        {
            dataModelMode = enabled;
        }

        /// <summary>
        /// Also decides isApiTable, so it must be called before n() and before any pushdown checks.
        /// </summary>
        public void s(NAN definition)
        {
            tableDefinition = definition;

            isApiTable = X(statement);
        }

        public bool J()
        {
            bool retBool;

            retBool = isApiTable;

            return retBool;
        }

        public String X()
        {
            String retString;

            retString = keyValue;

            return retString;
        }

        public String R()
        {
            String retString;

            retString = dataModelId;

            return retString;
        }

        /// <summary>
        /// Aggregation is reported unsupported while an aggregate function was seen but no stats
        /// text exists yet, e.g. after t(NtV, NhB) set hasAggregate and before P() ran AddFunction.
        /// </summary>
        public bool E()
        {
            bool returnValue;

            if (hasAggregate && statsFunctions.w() == 0)
            {
                returnValue = false;
            }
            else
            {
                returnValue = aggregationSupported;
            }

            return returnValue;
        }

        /// <summary>
        /// Takes effect only if called before P() runs, because the fields-drop stage is decided
        /// there.
        /// </summary>
        public void u(bool value)
        {
            cuh = value;
        }

        private void SetAggregationSupported(bool value)
        {
            aggregationSupported = value;
        }
    }
}
