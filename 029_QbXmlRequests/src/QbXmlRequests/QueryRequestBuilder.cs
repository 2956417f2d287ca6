/*
 * Turns a parsed query into the parts of a QuickBooks request: a comma-separated list of return
 * columns and a set of filter values. Callers first supply column metadata, star-select mode,
 * normalize flag, version and object prefix. ApplyQuery then computes the column list, walks the
 * aggregate expression to capture id, date, name, reference-number, balance and entity, item,
 * account and class filters, and sets the count mode. The getters read these results back.
 * ApplyColumns and ApplyColumnClause only recompute columns and append paging columns, and
 * ApplyItem only parses filters. The state persists on the instance, so reusing one instance lets
 * earlier values carry over.
 */
using System;
using System.Windows.Forms;

namespace QbXmlRequests
{
    /// <summary>
    /// Collects the returned columns and the filters of a query.
    /// </summary>
    internal partial class QueryRequestBuilder
    {
        /// <summary>
        /// Stays null until SetResultColumns is called. While it is null,
        /// determineIncludeRetEltsText returns an empty column list.
        /// </summary>
        private ColumnCollection entityMetadata = null;

        /// <summary>
        /// The column list returned by GetSelectedColumns. It is replaced on each Apply call, and
        /// iPageHandle then appends to it.
        /// </summary>
        private string imCOLUMNS = "";
        /// <summary>
        /// Empty unless SetStarSelectMode supplies a value. buildIncludeRetElts may set it to
        /// "selectindividualcolumns" for shippingaddresses tables, and that value stays for later
        /// calls on this instance.
        /// </summary>
        private string selectColumnsMode = "";
        private string objectPrefix = "";
        /// <summary>
        /// Defaults to 8.0 and is replaced through SetRowLimit. A column is requested only if this
        /// value is at least the column's minimum version.
        /// </summary>
        private double minimumFieldVersion = 8.0;

        private bool normalizeSchema = false;
        /// <summary>
        /// Stays NONE unless processPropertyRequests finds count groups. It is never reset back to
        /// NONE.
        /// </summary>
        private CountMode countMode = CountMode.NONE;

        /// <summary>
        /// These filters start empty, so their getters return "" when no condition matched.
        /// </summary>
        private string idValue = "";
        private string startModifiedDate = "";
        private string endModifiedDate = "";
        private string startTxnDate = "";
        private string endTxnDate = "";
        private string nameMatchType = "";
        private string referenceNumberMatchType = "";
        private string totalBalance = "";
        private string minBalance = "";
        private string maxBalance = "";

        /// <summary>
        /// These fields have no initializer, so their getters return null until a matching
        /// condition assigns them.
        /// </summary>
        private string nameFilter;
        private string referenceNumber;
        private string entityFilter;
        private string itemFilter;
        private string accountFilter;
        private string classFilter;
        private string entityIdFilter;
        private string accountIdFilter;
        private string itemIdFilter;
        private string classIdFilter;

        /// <summary>
        /// Collects TxnDelType and ListDelType equality values as comma-separated text, across
        /// every comparison parsed.
        /// </summary>
        private InfoBuilder deleteTypes = new InfoBuilder();

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="c">The query.</param>
        public void ApplyQuery(Png c)
        {
            // The order matters. Columns are computed first from the metadata, then the aggregate
            // expression fills the filters, and last the top-level elements set the count mode.
            imCOLUMNS = determineIncludeRetEltsText(c);
            SetPropertyRequests(c);
            processPropertyRequests(c);
        }

        /// <summary>
        /// Sets the options.
        /// </summary>
        /// <param name="c">The query.</param>
        /// <param name="nextPageValue">The nextPage value from the previous call.</param>
        public void ApplyColumns(SelectClause c, string nextPageValue)
        {
            // Unlike ApplyQuery, this leaves the filters and count mode untouched. It recomputes
            // the columns and adds the paging columns.
            imCOLUMNS = determineIncludeRetEltsText(c);
            iPageHandle(nextPageValue);
        }

        public void ApplyColumnClause(ColumnClause c, string nextPageValue)
        {
            imCOLUMNS = determineIncludeRetEltsText(c);
            iPageHandle(nextPageValue);
        }

        public void ApplyItem(QueryItem c)
        {
            // Only the filters are parsed here. The column list and count mode keep their earlier
            // values.
            SetPropertyRequests(c);
        }

        public string GetSelectedColumns()
        {
            string g = imCOLUMNS;
            return g;
        }

        public string GetIdValue()
        {
            string g = idValue;
            return g;
        }

        public string GetStartModifiedDate()
        {
            string g = startModifiedDate;
            return g;
        }

        public string GetEndModifiedDate()
        {
            string g = endModifiedDate;
            return g;
        }

        public string GetStartTxnDate()
        {
            string g = startTxnDate;
            return g;
        }

        public string GetEndTxnDate()
        {
            string g = endTxnDate;
            return g;
        }

        public string GetNameMatchType()
        {
            string g = nameMatchType;
            return g;
        }

        public string GetReferenceNumberMatchType()
        {
            string g = referenceNumberMatchType;
            return g;
        }

        public string GetTotalBalance()
        {
            string g = totalBalance;
            return g;
        }

        public string GetMinBalance()
        {
            string g = minBalance;
            return g;
        }

        public string GetMaxBalance()
        {
            string g = maxBalance;
            return g;
        }

        public string GetNameFilter()
        {
            string g = nameFilter;
            return g;
        }

        public string GetReferenceNumberFilter()
        {
            string g = referenceNumber;
            return g;
        }

        public string GetEntityFilter()
        {
            string g = entityFilter;
            return g;
        }

        public string GetItemFilter()
        {
            string g = itemFilter;
            return g;
        }

        public string GetAccountFilter()
        {
            string g = accountFilter;
            return g;
        }

        public string GetClassFilter()
        {
            string g = classFilter;
            return g;
        }

        public string GetEntityIdFilter()
        {
            string g = entityIdFilter;
            return g;
        }

        public string GetAccountIdFilter()
        {
            string g = accountIdFilter;
            return g;
        }

        public string GetItemIdFilter()
        {
            string g = itemIdFilter;
            return g;
        }

        public string GetClassIdFilter()
        {
            string g = classIdFilter;
            return g;
        }

        public string GetCountModeName()
        {
            string g;
            // The mapping is INLINE_COUNT to "InlineCount", COUNT_ONLY to "CountOnly", and
            // anything else to "None".
            bool i = !(countMode == CountMode.INLINE_COUNT);
            if (!i)
            {
                g = "InlineCount";
            }
            else
            {
                i = !(countMode == CountMode.COUNT_ONLY);
                if (!i)
                {
                    g = "CountOnly";
                }
                else
                {
                    g = "None";
                }
            }

            return g;
        }


        /// <summary>
        /// Sets the object prefix.
        /// </summary>
        /// <param name="eltPrefix">The prefix to use.</param>
        public void SetObjectPrefix(string eltPrefix)
        {
            objectPrefix = eltPrefix;
        }

        /// <summary>
        /// Sets the entity metadata.
        /// </summary>
        /// <param name="entityObject">The entityObject containing the metadata.</param>
        public void SetResultColumns(ColumnCollection entityObject)
        {
            entityMetadata = entityObject;
        }

        /// <summary>
        /// Sets the star select mode.
        /// </summary>
        /// <param name="starSelectMode">The mode.</param>
        public void SetStarSelectMode(string starSelectMode)
        {
            // A null argument is ignored, so an earlier mode or the shippingaddresses default is
            // kept.
            if (starSelectMode != null)
            {
                selectColumnsMode = starSelectMode;
            }
        }

        /// <summary>
        /// Sets whether normalized columns are left out.
        /// </summary>
        /// <param name="val">The value.</param>
        public void SetNormalizeSchema(bool val)
        {
            normalizeSchema = val;
        }

        /// <summary>
        /// Sets the minimum field version.
        /// </summary>
        /// <param name="val">The value.</param>
        public void SetRowLimit(double val)
        {
            // The name says row limit, but the value is stored as minimumFieldVersion. That field
            // filters columns by version in addSelectColumns.
            minimumFieldVersion = val;
        }


        private void iPageHandle(string nextPageValue)
        {
            // The ID and EditSequence names are appended on every call, even when no paging value
            // is given.
            imCOLUMNS += ",ListID,TxnID,EditSequence,";

            // Add the columns named by the next page value.
            if (!FlagHelper.rW(nextPageValue))
            {
                // Each entry that tC returns for the paging value is looked up in the metadata,
                // and its other:selectcolumnname is appended. This needs entityMetadata to be set.
                string[] columnSet = FlagHelper.tC(nextPageValue, true);
                foreach (string column in columnSet)
                {
                    imCOLUMNS += "," + entityMetadata.y(column).f("other:selectcolumnname");
                }
            }
        }


        /// <summary>
        /// Parse entity property requests.
        /// </summary>
        /// <param name="c">The query.</param>
        private void processPropertyRequests(Png c)
        {
            // Every top-level element is classified. A count group together with any other element
            // gives INLINE_COUNT; count groups alone give COUNT_ONLY; with no count group,
            // countMode keeps its current value.
            bool hasCount = false;
            bool hasNonCount = false;

            using (QueryEnumerator<QueryElement> enumerator = c.xl().i())
            {
                while (enumerator.MoveNext())
                {
                    QueryElement pr = enumerator.Current;

                    // An element counts as a count request only if it is a GroupClause whose X()
                    // passes FlagHelper.tp against "count". Any other element sets hasNonCount.
                    if (pr is GroupClause && FlagHelper.tp(pr.X(), "count"))
                    {
                        hasCount = true;
                    }
                    else
                    {
                        hasNonCount = true;
                    }
                }
            }

            if (hasCount && hasNonCount)
            {
                countMode = CountMode.INLINE_COUNT;
            }
            else if (hasCount)
            {
                countMode = CountMode.COUNT_ONLY;
            }
        }

        /// <summary>
        /// Determine the IncludeRetElts text.
        /// </summary>
        /// <param name="c">The query.</param>
        /// <returns></returns>
        private string determineIncludeRetEltsText(Png c)
        {
            // Returns an empty string when no metadata has been set. Otherwise it gathers the
            // explicitly named columns and then builds the request list from them.
            StringSet<string> includeColumnSet = new StringSet<string>();
            bool scanAtLevel = false;
            string returnString = "";

            // If we have entity metadata, use it to determine what to send to QuickBooks.
            if (entityMetadata != null)
            {
                using (QueryEnumerator<QueryElement> enumerator = c.xl().i())
                {
                    while (enumerator.MoveNext())
                    {
                        QueryElement pr = enumerator.Current;

                        if (pr is SelectAllClause)
                        {
                            // A select-all element discards any columns already gathered and ends
                            // the walk. This lets buildIncludeRetElts decide, from the star-select
                            // mode, whether to list every column.
                            includeColumnSet.Clear();
                            scanAtLevel = true;
                            break;
                        }

                        collectColumns(includeColumnSet, pr);
                    }
                }

                returnString = buildIncludeRetElts(c, includeColumnSet, scanAtLevel);
            }

            return returnString;
        }

        /// <summary>
        /// Adds columns to the set.
        /// </summary>
        /// <param name="includeColumnSet">The set of columns.</param>
        /// <param name="pr">The pass object.</param>
        private void collectColumns(StringSet<string> includeColumnSet, QueryNodeBase pr)
        {
            // Walks one query element recursively. Named fields are lowercased and deduplicated,
            // groups recurse into their children, and range or wrapper elements recurse into both
            // operands. Other element kinds add nothing.
            if (pr is SelectAllClause)
            {
                // Don't do anything.
            }
            else if (pr is NamedField)
            {
                NamedField cp = (NamedField)pr;

                if (!includeColumnSet.Contains(cp.X().ToLower()))
                {
                    includeColumnSet.Add(cp.X().ToLower());
                }
            }
            else if (pr is GroupClause)
            {
                // Check children.
                GroupClause sr = (GroupClause)pr;

                using (QueryEnumerator<QueryNodeBase> enumerator = sr.D().i())
                {
                    while (enumerator.MoveNext())
                    {
                        QueryNodeBase cr = enumerator.Current;

                        collectColumns(includeColumnSet, cr);
                    }
                }
            }
            else if (pr is WrapperClause || pr is RangeClause)
            {
                // Nested aggregate entity property requests.
                RangeClause sr = null;
                if (pr is RangeClause)
                {
                    sr = (RangeClause)pr;
                }
                else if (pr is WrapperClause)
                {
                    // A wrapper is unwrapped through xQ and cast to RangeClause. A wrapped value
                    // of another type throws InvalidCastException here.
                    sr = (RangeClause)((WrapperClause)pr).xQ();
                }

                collectColumns(includeColumnSet, sr.i());
                collectColumns(includeColumnSet, sr.e());
            }
        }

        /// <summary>
        /// Builds the comma separated list of columns to request.
        /// </summary>
        /// <param name="c">The query.</param>
        /// <param name="includeColumnSet">The requested columns.</param>
        /// <param name="scanAtLevel">Whether all columns were requested.</param>
        private string buildIncludeRetElts(Png c, StringSet<string> includeColumnSet, bool scanAtLevel)
        {
            StringSet<string> selectColumns = new StringSet<string>();

            // When no star-select mode was set and the table name ends in "shippingaddresses",
            // individual-column mode is switched on. The change stays on the instance.
            if (selectColumnsMode.Equals(""))
            {
                string tableName = c.U();
                if (tableName.EndsWith("shippingaddresses"))
                {
                    selectColumnsMode = "selectindividualcolumns";
                }
            }

            // There are three outcomes. Explicitly named columns are looked up one by one. A
            // select-all in individual-column mode lists every metadata column. Any other
            // select-all produces an empty list.
            if (!scanAtLevel)
            {
                using (StringEnumerator<string> enumerator = includeColumnSet.w())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnDescriptor column = findColumn(enumerator.Current);
                        // A column is skipped when Ks() is true for it. It is also skipped when
                        // normalizeSchema is on and FlagHelper.Z is true for its "normalized"
                        // attribute.
                        if (!column.Ks() && (!normalizeSchema || !FlagHelper.Z(column.f("normalized"), false)))
                        {
                            addSelectColumns(column, minimumFieldVersion, selectColumns);
                        }
                    }
                }
            }
            else if (StringHelpers.w(selectColumnsMode, "selectindividualcolumns"))
            {
                for (int index = 0; index < entityMetadata.D(); index++)
                {
                    ColumnDescriptor column = entityMetadata.X(index);
                    if (!column.Ks() && (!normalizeSchema || !FlagHelper.Z(column.f("normalized"), false)))
                    {
                        addSelectColumns(column, minimumFieldVersion, selectColumns);
                    }
                }
            }

            InfoBuilder builder = new InfoBuilder();
            using (StringEnumerator<string> enumerator = selectColumns.w())
            {
                while (enumerator.MoveNext())
                {
                    string column = enumerator.Current;
                    // The comma prefix depends on builder.p() being positive, so each column after
                    // the first is preceded by a comma. Because selectColumns is a set, names
                    // shared by several columns appear once.
                    builder.MP(builder.p() > 0 ? "," + column : column);
                }
            }

            string returnString = builder.ToString();
            return returnString;
        }

        /// <summary>
        /// Adds the select column names of a column if its version is supported.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="version">The version in use.</param>
        /// <param name="selectColumns">The set of select columns.</param>
        private void addSelectColumns(ColumnDescriptor column, double version, StringSet<string> selectColumns)
        {
            string selectColumnName = column.f("other:selectcolumnname");
            // Columns without a version attribute default to a minimum of 1, so every positive
            // configured version includes them.
            double minVersion = 1d;

            if (!FlagHelper.rW(column.f("")))
            {
                minVersion = FlagHelper.V(column.f(""), 1d);
            }

            // For example, with a configured version of 8.0, a column whose minimum is 10.0 is
            // left out, while one whose minimum is 6.0 is added. A column whose select name makes
            // rW true is always left out.
            if (version >= minVersion && !FlagHelper.rW(selectColumnName))
            {
                // A select name that contains a comma after its first character is expanded
                // through tC into several names, each added once. Other names are added whole if
                // not already present.
                if (selectColumnName.IndexOf(',') > 0)
                {
                    string[] names = FlagHelper.tC(selectColumnName, true);
                    foreach (string name in names)
                    {
                        if (!selectColumns.Contains(name))
                        {
                            selectColumns.Add(name);
                        }
                    }
                }
                else if (!selectColumns.Contains(selectColumnName))
                {
                    selectColumns.Add(selectColumnName);
                }
            }
        }


        /// <summary>
        /// Parses the aggregate expression for QuickBooks-specific fields.
        /// </summary>
        /// <param name="c">The query.</param>
        private void SetPropertyRequests(Png c)
        {
            // When the query has no aggregate expression, no filters are parsed and every filter
            // keeps its current value.
            if (c.xr() != null)
            {
                ParseAggregateExpression(c.xr(), false);
            }
        }

        /// <summary>
        /// Parses the aggregate expression for QuickBooks-specific fields.
        /// Intended for recursion.
        /// </summary>
        /// <param name="p">The p value.</param>
        /// <param name="withinOr">Indicates whether we are within an or condition.</param>
        private bool ParseAggregateExpression(QueryNodeBase p, bool withinOr)
        {
            // The return value is true for an empty clause or a comparison that is not between a
            // named field and a reference. The recursive calls ignore it, so these cases only make
            // that single comparison contribute nothing.
            bool hasProblems = false;

            // Parses the where clause and sets some properties accordingly.
            if (p is CompoundClause)
            {
                CompoundClause ag = (CompoundClause)p;
                ConnectorKind clauseOperator = ag.S();

                // Determine or condition.
                if (clauseOperator == ConnectorKind.OR)
                {
                    // An OR compound is not descended into, so conditions under an OR set no
                    // filters and add no delete types. Only AND-style chains are walked.
                    withinOr = true;
                }
                else
                {
                    ParseAggregateExpression(ag.c(), withinOr);
                    ParseAggregateExpression(ag.N(), withinOr);
                }
            }
            else if (p is EmptyClause)
            {
                hasProblems = true;
            }
            else if (p is ComparisonClause)
            {
                ComparisonClause ann = (ComparisonClause)p;

                // Only field-versus-reference comparisons are used; a field compared with another
                // field, for example, is skipped.
                if ((ann.i() is NamedField && ann.j() is ReferenceClause || ann.i() is ReferenceClause && ann.j() is NamedField) == false)
                {
                    hasProblems = true;
                }

                if (hasProblems == false)
                {
                    string columnName = "";
                    string columnValue = "";

                    MatchKind comparisonOperator = ann.S();

                    if (ann.i() is NamedField)
                    {
                        columnName = ((NamedField)ann.i()).X();
                        columnValue = ((ReferenceClause)ann.j()).xT().X("");
                    }
                    else
                    {
                        // With the reference on the left the comparison is mirrored so that it
                        // always reads field-operator-value. For example, 5 < Balance becomes
                        // Balance > 5, which then sets minBalance to "5".
                        columnName = ((NamedField)ann.j()).X();
                        columnValue = ((ReferenceClause)ann.i()).xT().X("");

                        // Flip the comparison operator if the column reference is on the right.
                        if (comparisonOperator == MatchKind.GT)
                        {
                            comparisonOperator = MatchKind.LT;
                        }
                        else if (comparisonOperator == MatchKind.LT)
                        {
                            comparisonOperator = MatchKind.GT;
                        }
                        else if (comparisonOperator == MatchKind.GE)
                        {
                            comparisonOperator = MatchKind.LE;
                        }
                        else if (comparisonOperator == MatchKind.LE)
                        {
                            comparisonOperator = MatchKind.GE;
                        }
                    }

                    if (withinOr == false)
                    {
                        // An id is captured only with equality, either on "id" or on the object
                        // prefix followed by "id". A later matching condition overwrites an
                        // earlier one.
                        if ((StringHelpers.w(columnName, "id") || StringHelpers.w(columnName, objectPrefix + "id")) && comparisonOperator == MatchKind.EQ)
                        {
                            idValue = columnValue;
                        }
                        // For modified dates and transaction dates, GT or GE sets the start and LT
                        // or LE sets the end. Equality on a date sets neither bound.
                        if (StringHelpers.w(columnName, "timemodified"))
                        {
                            if (comparisonOperator == MatchKind.GT || comparisonOperator == MatchKind.GE)
                            {
                                startModifiedDate = columnValue;
                            }
                            else if (comparisonOperator == MatchKind.LT || comparisonOperator == MatchKind.LE)
                            {
                                endModifiedDate = columnValue;
                            }
                        }
                        else if (StringHelpers.w(columnName, "date") || StringHelpers.w(columnName, "txndate"))
                        {
                            if (comparisonOperator == MatchKind.GT || comparisonOperator == MatchKind.GE)
                            {
                                startTxnDate = columnValue;
                            }
                            else if (comparisonOperator == MatchKind.LT || comparisonOperator == MatchKind.LE)
                            {
                                endTxnDate = columnValue;
                            }
                        }
                        else if ((StringHelpers.w(columnName, "name") || StringHelpers.w(columnName, "fullname") || StringHelpers.w(columnName, "parentname") || StringHelpers.w(columnName, "Initial")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            // An equality on parentname becomes a STARTSWITH match on the value
                            // with a trailing colon. For example, "Parent" becomes "Parent:",
                            // which matches the names under it. A LIKE on parentname passes the
                            // value through unchanged and leaves nameMatchType as it was.
                            if (StringHelpers.w(columnName, "parentname"))
                            {
                                // An equal parent name looks for the children of that parent.
                                if (comparisonOperator == MatchKind.EQ)
                                {
                                    // NameFilter.MatchCriterion
                                    nameMatchType = "STARTSWITH";
                                    if (columnValue.EndsWith(":") == false)
                                    {
                                        columnValue += ":";
                                    }
                                }
                            }
                            else
                            {
                                if (comparisonOperator == MatchKind.EQ)
                                {
                                    nameMatchType = "EXACT";
                                }
                                else if (comparisonOperator == MatchKind.LIKE)
                                {
                                    // Based upon whether the user has prepended or appended a percentage sign...
                                    nameMatchType = WhereFilterPercentage(columnValue);

                                    // For example, "%Smith" gives ENDSWITH, and the stored value
                                    // has its leading percent sign removed.
                                    columnValue = RemovePercentage(columnValue);
                                }
                            }

                            nameFilter = columnValue;
                        }
                        else if ((StringHelpers.w(columnName, "referencenumber") || StringHelpers.w(columnName, "refnumber")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            // Reference numbers follow the same rules as names: equality gives
                            // EXACT, and LIKE derives the match type from the percent signs.
                            if (comparisonOperator == MatchKind.EQ)
                            {
                                referenceNumberMatchType = "EXACT";
                            }
                            else if (comparisonOperator == MatchKind.LIKE)
                            {
                                // Based upon whether the user has prepended or appended a percentage sign...
                                referenceNumberMatchType = WhereFilterPercentage(columnValue);
                                columnValue = RemovePercentage(columnValue);
                            }

                            referenceNumber = columnValue;
                        }
                        else if (StringHelpers.w(columnName, "balance"))
                        {
                            // Equality sets the total balance, GT or GE sets the minimum, and LT
                            // or LE sets the maximum. Any other operator is ignored.
                            if (comparisonOperator == MatchKind.EQ)
                            {
                                totalBalance = columnValue;
                            }
                            else if (comparisonOperator == MatchKind.GT || comparisonOperator == MatchKind.GE)
                            {
                                minBalance = columnValue;
                            }
                            else if (comparisonOperator == MatchKind.LT || comparisonOperator == MatchKind.LE)
                            {
                                maxBalance = columnValue;
                            }
                        }
                        else if ((StringHelpers.w(columnName, "entity") || StringHelpers.w(columnName, "entityid")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            // The value and the kind are computed from the same arguments so they
                            // stay paired. For example, entity LIKE 'Acme:%' gives the value
                            // "Acme" and the kind "NameWithChildren". A LIKE without ":%" sets
                            // both to "".
                            entityFilter = getFilterValue(columnName, columnValue, "entity", "entityid", comparisonOperator);
                            entityIdFilter = getFilterKind(columnName, columnValue, "entity", "entityid", comparisonOperator);
                        }
                        else if ((StringHelpers.w(columnName, "item") || StringHelpers.w(columnName, "itemid")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            itemFilter = getFilterValue(columnName, columnValue, "item", "itemid", comparisonOperator);
                            itemIdFilter = getFilterKind(columnName, columnValue, "item", "itemid", comparisonOperator);
                        }
                        else if ((StringHelpers.w(columnName, "account") || StringHelpers.w(columnName, "accountid")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            accountFilter = getFilterValue(columnName, columnValue, "account", "accountid", comparisonOperator);
                            accountIdFilter = getFilterKind(columnName, columnValue, "account", "accountid", comparisonOperator);
                        }
                        else if ((StringHelpers.w(columnName, "class") || StringHelpers.w(columnName, "classid")) && (comparisonOperator == MatchKind.EQ || comparisonOperator == MatchKind.LIKE))
                        {
                            classFilter = getFilterValue(columnName, columnValue, "class", "classid", comparisonOperator);
                            classIdFilter = getFilterKind(columnName, columnValue, "class", "classid", comparisonOperator);
                        }
                    }

                    // This check sits outside the withinOr test, so delete-type values are
                    // collected regardless of that flag.
                    if ((StringHelpers.w(columnName, "TxnDelType") || StringHelpers.w(columnName, "ListDelType")) && comparisonOperator == MatchKind.EQ)
                    {
                        deleteTypes.MP(deleteTypes.p() > 0 ? "," + columnValue : columnValue);
                    }
                }
            }

            return hasProblems;
        }

        /// <summary>
        /// The match type follows the percent signs. "%abc%" gives CONTAINS, "%abc" gives ENDSWITH,
        /// "abc%" gives STARTSWITH, and no percent sign gives EXACT. A lone "%" both starts and
        /// ends with one, so it gives CONTAINS.
        /// </summary>
        private string WhereFilterPercentage(string columnValue)
        {
            string returnString = "EXACT";
            if (columnValue.StartsWith("%") && columnValue.EndsWith("%"))
            {
                returnString = "CONTAINS";

            }
            else if (columnValue.StartsWith("%"))
            {
                returnString = "ENDSWITH";

            }
            else if (columnValue.EndsWith("%"))
            {
                returnString = "STARTSWITH";
            }
            else
            {
                returnString = "EXACT";
            }

            return returnString;
        }

        private string RemovePercentage(string columnValue)
        {
            string returnString;
            // The cases are checked in the same order as in WhereFilterPercentage, so the ends
            // removed here match the match type chosen there.
            if (columnValue.StartsWith("%") && columnValue.EndsWith("%"))
            {
                columnValue = StringHelpers.q(columnValue, 1, columnValue.Length - 1);
            }
            else if (columnValue.StartsWith("%"))
            {
                columnValue = StringHelpers.e(columnValue, 1);
            }
            else if (columnValue.EndsWith("%"))
            {
                columnValue = StringHelpers.q(columnValue, 0, columnValue.Length - 1);
            }

            returnString = columnValue;
            return returnString;
        }

        /// <summary>
        /// Equality on the plain name field gives "Name". LIKE on it with a trailing ":%" gives
        /// "NameWithChildren". Equality on the id field gives "ID". Every other combination gives
        /// "".
        /// </summary>
        private string getFilterKind(string fieldName, string columnValue, string operand1, string operand2, MatchKind comparisonOperator)
        {
            string returnString = "";
            if (StringHelpers.w(fieldName, operand1) && comparisonOperator == MatchKind.EQ)
            {
                returnString = "Name";
            }
            else if (StringHelpers.w(fieldName, operand1) && comparisonOperator == MatchKind.LIKE
                && columnValue.EndsWith(":%"))
            {
                returnString = "NameWithChildren";
            }
            else if (StringHelpers.w(fieldName, operand2) && comparisonOperator == MatchKind.EQ)
            {
                returnString = "ID";
            }

            return returnString;
        }


        private string getFilterValue(string fieldName, string columnValue, string operand1, string operand2, MatchKind comparisonOperator)
        {
            string returnString = "";
            if (StringHelpers.w(fieldName, operand1) && comparisonOperator == MatchKind.EQ)
            {
                // A null value on an equality becomes "", so the value getter never hands null
                // onward for an equality match.
                if (columnValue == null)
                {
                    columnValue = "";
                }
                returnString = columnValue;
            }
            else if (StringHelpers.w(fieldName, operand1) && comparisonOperator == MatchKind.LIKE
                && columnValue.EndsWith(":%"))
            {
                // If the user is looking for Parent:%, drop the trailing :%.
                returnString = StringHelpers.q(columnValue, 0, columnValue.Length - 2);

            }
            else if (StringHelpers.w(fieldName, operand2) && comparisonOperator == MatchKind.EQ)
            {
                if (columnValue == null)
                {
                    columnValue = "";
                }
                returnString = columnValue;
            }

            return returnString;
        }


        /// <summary>
        /// Looks up the column descriptor for a column name.
        /// </summary>
        /// <param name="columnName">The column name.</param>
        private ColumnDescriptor findColumn(string columnName)
        {
            ColumnDescriptor g;
            // Make sure column name doesn't contain '#' char.
            bool e = columnName.IndexOf('#') > 0;
            // The name is cut at '#' only when the '#' is not the first character. A name starting
            // with '#' is looked up unchanged.
            if (e)
            {
                columnName = StringHelpers.q(columnName, 0, columnName.IndexOf('#'));
            }
            // buildIncludeRetElts calls Ks() and f() on the result without a null check.
            g = QueryHelpers.L(columnName, entityMetadata);
            return g;
        }
    }
}
