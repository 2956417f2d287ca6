using System;

namespace CodeMessages
{
    /// <summary>
    /// Builds the attributes necessary to support an Elasticsearch REST request.
    /// </summary>
    internal class ElasticSearchQueryBuilder : QueryBuilderBase
    {
        /// <summary>
        /// Gets the root aggregations to be issued.
        /// </summary>
        /// <returns>The list of root aggregations.</returns>
        public AggregationList<AggregationNode> GetAggregationRoots()
        {
            AggregationList<AggregationNode> result = this.aggregationRoots;
            return result;
        }

        /// <summary>
        /// Determines the columns to be returned in an Elasticsearch query.
        /// </summary>
        /// <returns>The column list.</returns>
        public string GetSourceFilter()
        {
            string result = sourceFilter;
            return result;
        }

        /// <summary>
        /// Gets the sort clause of an Elasticsearch query.
        /// </summary>
        /// <returns>The sort clause.</returns>
        public string GetSortClause()
        {
            string result = sortClause;
            return result;
        }

        /// <summary>
        /// Determines if the matching documents should be returned.
        /// </summary>
        /// <returns>A flag indicating whether the matching documents are returned.</returns>
        public bool IncludeHits()
        {
            bool result = includeHits;
            return result;
        }

        /// <summary>
        /// Determines if the document sources should be returned.
        /// </summary>
        /// <returns>A flag indicating whether the document sources are returned.</returns>
        public bool IncludeSource()
        {
            bool result = includeSource;
            return result;
        }

        /// <summary>
        /// Determines if the document score is required by the query.
        /// </summary>
        /// <returns>A flag indicating whether the document score is required.</returns>
        public bool RequiresScoreColumn()
        {
            bool result = requiresScore;
            return result;
        }

        /// <summary>
        /// Gets the minimum score that documents must have.
        /// </summary>
        /// <returns>The minimum score.</returns>
        public string GetMinScore()
        {
            string result = this.minScore;
            return result;
        }

        /// <summary>
        /// Get the COUNT() function that was called (if any).
        /// </summary>
        /// <returns>The COUNT() function.</returns>
        public FunctionCall GetCountFunction()
        {
            FunctionCall result = countFunction;
            return result;
        }

        /// <summary>
        /// Parses the projection of a query.
        /// </summary>
        /// <param name="query">The object to parse.</param>
        /// <param name="columns">The set of columns in the query.</param>
        public void BuildProjection(Query query, ColumnSet columns)
        {
            // Cleared first so the check below can tell whether BuildDistinctProjection filled it
            // during this call. Only the GROUP BY path creates it, through BuildSortClause(...,
            // true).
            orderByColumns = null;

            // Both flags stay false for any query that is not a QueryExpression. Such a query gets
            // neither buckets nor hit suppression.
            bool isDistinct = false;
            bool isGrouped = false;
            if (query is QueryExpression)
            {
                // Determine if the object to parse is a SELECT statement.
                limit = ((QueryExpression)query).pe() > 0 ? ((QueryExpression)query).pe() : 0; // Determine if a LIMIT has been specified.
                // Values that are not positive clamp to 0, so limit and offset are never negative
                // after this. A limit of 0 is later copied into bucket sizes unchanged.
                offset = ((QueryExpression)query).pd() > 0 ? ((QueryExpression)query).pd() : 0; // Determine if an OFFSET has been specified.
                isDistinct = ((QueryExpression)query).pI(); // Determine if any DISTINCT columns are being selected.
                if (((QueryExpression)query).pW() != null && ((QueryExpression)query).pW().F() > 0)
                { // Determine if any GROUP BY clauses are being used.
                    isGrouped = true;
                }
            }

            // Begin building the query.
            this.aggregationRoots = new AggregationList<AggregationNode>();
            AggregationNode bucket = null;
            // GROUP BY takes precedence over DISTINCT. BuildDistinctProjection rejects the two
            // together anyway.
            if (isGrouped)
            { // Determine if GROUP BY clauses are used in the query.
                // Returns the innermost terms bucket. Aggregate functions are later nested under
                // it, and any remaining ORDER BY entries are applied to it.
                bucket = BuildDistinctProjection(query, columns);
                includeHits = false;
                includeSource = false;
            }
            else if (isDistinct)
            { // Otherwise, determine if SELECT DISTINCT was used.
                // DISTINCT builds its buckets later, one per selected column, inside the select
                // loop.
                includeHits = false;
                includeSource = false;
            }

            // Apply the ordering columns to the bucket.
            if (orderByColumns != null)
            {
                KeyEnumerator keys = orderByColumns.g();
                while (keys.vJ())
                {
                    string key = (string)keys.vb();
                    // Each remaining key overwrites Order, so with several remaining keys only the
                    // last one enumerated takes effect. Example: key "total" with "desc" gives
                    // {"total":"desc"}.
                    bucket.Order = "{\"" + key + "\":\"" + orderByColumns.H(key) + "\"}";
                }
            }
            else if (bucket == null)
            {
                sortClause = BuildSortClause(query, columns, false);
            }

            // Reset on every call, so a query without a select list leaves an empty filter rather
            // than a previous value.
            sourceFilter = "";
            AggregationList<FunctionCall> functions = new AggregationList<FunctionCall>();

            if (query.hT() != null)
            {
                // Determine if the object to parse has any columns.
                TextBuilder sourceFields = new TextBuilder();
                bool selectAll = false;
                ExpressionList<ISelectItem> selectItems = query.hT();

                // Items are handled in select-list order. An asterisk seen earlier sets selectAll,
                // which makes any later plain column fall through to the "not a valid column"
                // error.
                for (int i = 0; i < selectItems.F(); i++)
                { // Iterate over the columns and create Elasticsearch compatible output for each column specified.
                    if (selectItems.E(i) is AllColumnsExpression)
                    { // Determine if an asterisk was used in the query.
                        if (isDistinct)
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "SELECT DISTINCT cannot be used with an asterisk query.");
                        }

                        if (isGrouped)
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "GROUP BY cannot be used with an asterisk query as non-aggregated columns will be selected.");
                        }

                        selectAll = true;
                        // The score is needed whenever every field is returned or any function is
                        // selected.
                        requiresScore = true;
                    }
                    else if (selectItems.E(i) is FunctionCall)
                    { // Determine if the object to parse is a function.
                        FunctionCall function = (FunctionCall)selectItems.E(i);
                        if (function.g().ToLower().Equals("count"))
                        { // Determine if the object to parse is a COUNT().
                            // Only a bare COUNT(*) in a plain query is kept as the count function.
                            // Counts under DISTINCT or GROUP BY become value_count aggregations
                            // instead.
                            if (function.F().F() == 1 && function.F().E(0) is AllColumnsExpression)
                            {
                                if (!isDistinct && !isGrouped)
                                {
                                    countFunction = function;
                                }
                            }
                        }

                        // The count function itself is left out of the aggregation list.
                        if (function != countFunction)
                        {
                            functions.Add(function);
                        }

                        requiresScore = true;
                    }
                    else if (columns.P(selectItems.E(i).g()) && !selectAll)
                    { // Otherwise, determine if the column is valid.
                        int columnIndex = columns.B(selectItems.E(i).g());
                        string sourceField = columns.uZ(columnIndex, "other:sourcefield");
                        // A column with no source field is skipped without error. It is neither
                        // returned nor validated against GROUP BY.
                        if (!StringUtil.SB(sourceField))
                        {
                            if (isGrouped)
                            { // Determine if any column must be within the GROUP BY clause.
                                // The check uses the name as written in the select list.
                                // groupByColumns is keyed the same way in BuildDistinctProjection.
                                if (!groupByColumns.ContainsKey(selectItems.E(i).g()))
                                {
                                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + selectItems.E(i).g() + "' is not specified in the GROUP BY clause and thus cannot be selected.");
                                }
                            }
                            else if (isDistinct)
                            { // Otherwise, determine if DISTINCT columns are being selected.
                                // Each DISTINCT column nests a new terms bucket under the previous
                                // one. Select order therefore sets the bucket nesting.
                                bucket = AddAggregation(selectItems.E(i), columns, bucket);
                                // With an OFFSET the bucket keeps its default size, since buckets
                                // cannot skip rows. Without one, the LIMIT caps the number of
                                // buckets.
                                if (offset <= 0)
                                {
                                    bucket.Size = limit; // Determine if a LIMIT has been specified.
                                }
                            }
                            else
                            { // Otherwise, add the non-aggregated column to the query.
                                if (sourceFields.E() > 0)
                                {
                                    sourceFields.Ic(", ");
                                }

                                // Builds a comma-separated quoted list, for example "name",
                                // "price".
                                sourceFields.Ic("\"").Ic(sourceField).Ic("\"");
                            }

                            if (sourceField.Equals("_score"))
                            {
                                requiresScore = true;
                            }
                        }
                    }
                    else
                    {
                        throw new CacheException("ElasticSearchAttributeBuilder", "'" + selectItems.E(i).g() + "' is not a valid column.");
                    }
                }

                // Functions run after the loop, so under DISTINCT they attach to the innermost
                // bucket built from all selected columns, whatever their position in the list.
                for (int i = 0; i < functions.U(); i++)
                { // Iterate over the aggregation functions and construct the Elasticsearch compatible query.
                    AddAggregation((ISelectItem)functions.R(i), columns, bucket);
                }

                // A grouped query never reaches this with selectAll set, because an asterisk there
                // throws earlier.
                if (selectAll && !isGrouped)
                {
                    sourceFilter = "*";
                }
                else if (sourceFields.E() > 0)
                {
                    // Example: columns name and price give [ "name", "price" ]. With no plain
                    // columns the filter stays "".
                    sourceFilter = "[ " + sourceFields.ToString() + " ]";
                }
            }
        }

        /// <summary>
        /// Builds an aggregation query to support GROUP BY clauses and aggregation functions.
        /// </summary>
        /// <param name="query">The object to parse.</param>
        /// <param name="columns">The set of columns in the query.</param>
        /// <returns>The innermost bucket of the aggregation.</returns>
        public AggregationNode BuildDistinctProjection(Query query, ColumnSet columns)
        {
            // Recreated on every call, so membership checks in BuildProjection reflect only this
            // query's GROUP BY.
            groupByColumns = new ColumnDictionary<string, string>();

            AggregationNode bucket = null;
            // Buckets are built only for ordered select statements. Any other query returns null,
            // and aggregates then become root-level metrics.
            if (query is OrderedSelectStatement)
            {
                QueryExpression select = (QueryExpression)query;
                if (select.pW() != null && select.pW().F() > 0)
                { // Determine if the columns are to be grouped.
                    if (select.pI())
                    {
                        throw new CacheException("ElasticSearchAttributeBuilder", "Unable to combine a DISTINCT query with a GROUP BY.");
                    }

                    ExpressionList<Expression> groupBy = select.pW();
                    if (groupBy.F() > 0)
                    {
                        // Fills orderByColumns, which is read below and in BuildProjection. It
                        // must run before the GROUP BY loop. The returned string is discarded
                        // because grouped results are ordered per bucket.
                        BuildSortClause(query, columns, true); // Loop through and find the "columns" to use for sorting (if any).
                    }

                    using (ExpressionCursor<Expression> groupCursor = groupBy.g())
                    {
                        // GROUP BY order sets nesting: the first column is the outermost terms
                        // bucket and each later one becomes a sub-aggregation of the one before.
                        while (groupCursor.MoveNext())
                        { // Iterate over the columns in the GROUP BY and construct the Elasticsearch compatible output.
                            Expression groupItem = groupCursor.Current;
                            if (groupItem is ISelectItem)
                            {
                                ISelectItem column = (ISelectItem)groupItem;
                                bool isSelected = false;

                                using (ExpressionCursor<ISelectItem> selectCursor = query.hT().g())
                                {
                                    while (selectCursor.MoveNext())
                                    { // Determine if any of the selected columns are also in the GROUP BY clause.
                                        ISelectItem selectItem = selectCursor.Current;
                                        // Compares the select and group items through i().
                                        // isSelected only matters for function items, since the
                                        // condition below passes every non-function column.
                                        if (selectItem.i().Equals(column.i()))
                                        {
                                            isSelected = true;
                                        }
                                    }
                                }

                                // A non-function column always gets a bucket. A function becomes a
                                // bucket only when it is not also in the select list, where it
                                // would already be aggregated.
                                if (!isSelected || !(column is FunctionCall))
                                {
                                    bucket = AddAggregation(column, columns, bucket);
                                    if (offset <= 0)
                                    {
                                        bucket.Size = limit; // Determine if a LIMIT has been specified.
                                    }

                                    // Add the columns to be used for ordering the results (if specified).
                                    if (!groupByColumns.ContainsKey(column.g()))
                                    {
                                        groupByColumns.U(column.g(), "");
                                    }

                                    // Lookup is by K() while BuildSortClause keys the dictionary
                                    // by lower-cased name. Removing the entry stops
                                    // BuildProjection from applying the same ordering again to the
                                    // innermost bucket.
                                    if (orderByColumns.ContainsKey(column.K()))
                                    {
                                        // Orders this bucket by its own key, for example
                                        // {"_term":"asc"}.
                                        bucket.Order = "{\"_term\":\"" + orderByColumns.H(column.K()) + "\"}";
                                        orderByColumns.j(column.K());
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return bucket;
        }

        /// <summary>
        /// Construct an Elasticsearch aggregation query.
        /// </summary>
        /// <param name="item">The function to parse.</param>
        /// <param name="columns">The set of columns in the REST query.</param>
        /// <param name="parent">The parent bucket.</param>
        /// <returns>An Elasticsearch aggregation query.</returns>
        private AggregationNode AddAggregation(ISelectItem item, ColumnSet columns, AggregationNode parent)
        {
            if (item is FunctionCall)
            { // Determine if the field is ultimately going to be used in a function (e.g. AVG()).
                FunctionCall function = (FunctionCall)item;
                string aggType = item.g().ToLower();

                // These four names pass through unchanged as aggregation types.
                if (aggType.Equals("avg") || aggType.Equals("sum") || aggType.Equals("min") || aggType.Equals("max"))
                { // Determine if one of the supported aggregate functions is being invoked.
                }
                else if (aggType.Equals("count"))
                { // Determine if the object to parse is a COUNT().
                    aggType = "value_count";
                }
                else if (aggType.Equals("count_distinct"))
                { // Determine if the object to parse is a COUNT_DISTINCT().
                    aggType = "cardinality";
                }
                else
                {
                    throw new CacheException("ElasticSearchAttributeBuilder", "The '" + item.g() + "' function is not applicable to the projection.");
                }

                // Every supported aggregate takes exactly one argument, including COUNT(*).
                if (function.F().F() != 1)
                {
                    throw new CacheException("ElasticSearchAttributeBuilder", "Only one parameter can be used in the '" + function.g() + "' function.");
                }

                ISelectItem argument = (ISelectItem)function.F().E(0);

                // COUNT(DISTINCT col) is rewritten to a cardinality aggregation on col. Other
                // nested functions are left as they are and fail the column check below.
                if (aggType.Equals("value_count") && argument is FunctionCall)
                {
                    FunctionCall innerFunction = (FunctionCall)argument;
                    if (innerFunction.g().ToLower().Equals("distinct") && innerFunction.F().F() == 1 && innerFunction.F().E(0) is ColumnReference)
                    {
                        aggType = "cardinality";
                        argument = (ISelectItem)innerFunction.F().E(0);
                    }
                }

                if (argument is ColumnReference)
                {
                    ISelectItem column = (ISelectItem)argument;
                    if (!columns.P(column.g()))
                    {
                        // COUNT(*) is accepted only inside a bucket, where it reads the bucket's
                        // document count. At the root it throws here.
                        if (!(parent != null && aggType.Equals("value_count") && column is AllColumnsExpression))
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "'" + column.g() + "' is not a valid column.");
                        }
                    }
                    else if (StringUtil.Cx(columns.uZ(column.g(), "other:isdocmetadata"), false) && (!aggType.Equals("value_count") || !column.g().Equals("_id")))
                    {
                        throw new CacheException("ElasticSearchAttributeBuilder", "The '" + column.g() + "' column is not applicable to the " + function.g() + " function.");
                    }

                    AggregationNode node = new AggregationNode(AggregationNode.ModeNone);
                    // The alias, lower-cased, names the aggregation and its response path. Without
                    // an alias the column name is used, so two aggregates on the same column
                    // without aliases get the same name.
                    if (!StringUtil.SB(function.K()))
                    {
                        node.Name = function.K().ToLower();
                    }
                    else
                    {
                        node.Name = column.g().ToLower();
                    }

                    // No aggregation is sent for COUNT(*) under a bucket. Its value is read from
                    // the bucket's doc_count, for example
                    // "/json/aggregations/city/buckets/doc_count".
                    if (parent != null && aggType.Equals("value_count") && column is AllColumnsExpression)
                    {
                        node.ResponsePath = parent.RepeatElement + "doc_count";
                        parent.SubAggregations.Add(node);
                    }
                    else
                    {
                        // Field holds the aggregation type and AggBody holds the mapped column
                        // name. Example: AVG(price) gives type "avg" with body "price".
                        node.Field = aggType;
                        node.AggType = "field";
                        node.AggBody = "\"" + columns.R(column.g()) + "\"";
                        if (parent == null)
                        {
                            // Example: an aggregate named avg_price at the root reads
                            // "/json/aggregations/avg_price/value".
                            node.ResponsePath = "/json/aggregations/" + node.Name + "/value";
                            this.aggregationRoots.Add(node);
                        }
                        else
                        {
                            // Nested values are read per bucket. Example: under city it becomes
                            // "/json/aggregations/city/buckets/avg_price/value".
                            node.ResponsePath = parent.RepeatElement + node.Name + "/value";
                            parent.SubAggregations.Add(node);
                        }
                    }
                }
                else
                {
                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + function.g() + "' syntax is invalid.  A column must be specified as a parameter.");
                }
            }
            else
            { // Otherwise, just construct a term bucket using the specified column.
                // This branch is used for GROUP BY and DISTINCT columns. It returns the new terms
                // node so the caller can nest the next column under it.
                if (columns.P(item.g()))
                {
                    int columnIndex = columns.B(item.g());
                    string sourceField = columns.uZ(columnIndex, "other:sourcefield");
                    // A column without a source field adds no bucket, and the parent is returned
                    // unchanged.
                    if (!StringUtil.SB(sourceField))
                    {
                        AggregationNode termsNode = new AggregationNode(AggregationNode.ModeSingle, sourceField, "terms", "field", "\"" + sourceField + "\"");
                        // Size 0 is the default. Callers overwrite it with the LIMIT only when
                        // there is no OFFSET.
                        termsNode.Size = 0;

                        string keyName = "";
                        // These three type codes read the formatted bucket key. All other types
                        // read the raw key.
                        if (columns.Y(columnIndex) == 5 || columns.Y(columnIndex) == 17 || columns.Y(columnIndex) == 6)
                        { // Determine if timestamps can be used in the aggregation.
                            keyName = "key_as_string";
                        }
                        else
                        {
                            keyName = "key";
                        }

                        if (parent == null)
                        {
                            // Example: a root bucket on city reads keys at
                            // "/json/aggregations/city/buckets/key". RepeatElement ends at
                            // "buckets/" so children append their own names.
                            termsNode.ResponsePath = "/json/aggregations/" + sourceField + "/buckets/" + keyName;
                            termsNode.RepeatElement = "/json/aggregations/" + sourceField + "/buckets/";
                            parent = termsNode;
                            this.aggregationRoots.Add(parent);
                        }
                        else
                        {
                            // Example: state under city reads
                            // "/json/aggregations/city/buckets/state/buckets/key".
                            termsNode.ResponsePath = parent.RepeatElement + sourceField + "/buckets/" + keyName;
                            termsNode.RepeatElement = parent.RepeatElement + sourceField + "/buckets/";
                            parent.SubAggregations.Add(termsNode);
                            parent = termsNode;
                        }
                    }
                }
                else
                {
                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + item.g() + "' is not a valid column.");
                }
            }

            // For function items this is the parent passed in. For column items it is the new
            // innermost terms node, or the unchanged parent if no node was built.
            return parent;
        }

        /// <summary>
        /// Parses the ORDER BY clauses (if any) in a query.
        /// </summary>
        /// <param name="query">The object to parse.</param>
        /// <param name="columns">The set of columns in the query.</param>
        /// <param name="collectOrdering">Whether the ordering columns are only collected.</param>
        /// <returns>The ORDER BY list.</returns>
        public string BuildSortClause(Query query, ColumnSet columns, bool collectOrdering)
        {
            if (collectOrdering)
            {
                // Collect mode replaces the dictionary. In this mode the method always returns ""
                // because nothing is appended to sortBuilder.
                orderByColumns = new ColumnDictionary<string, string>();
            }

            TextBuilder sortBuilder = new TextBuilder();

            if (query is OrderedSelectStatement)
            {
                OrderedSelectStatement statement = (OrderedSelectStatement)query;
                if (statement.ph() != null)
                { // Determine if an ORDER BY list is defined in the query.
                    ExpressionList<OrderItem> orderItems = statement.ph();
                    int count = 0;

                    using (ExpressionCursor<OrderItem> cursor = orderItems.g())
                    {
                        while (cursor.MoveNext())
                        { // Iterate over the columns and construct the ORDER BY list.
                            OrderItem orderItem = cursor.Current;
                            string fieldName = "";

                            if (orderItem.q() is FunctionCall)
                            {
                                FunctionCall function = (FunctionCall)orderItem.q();
                                // A function in ORDER BY must have a column as its first argument.
                                // The sort then uses the function's alias, lower-cased, so the
                                // alias must match an aggregation name.
                                if (function.F().F() > 0 && function.F().E(0) is ColumnReference)
                                {
                                    if (!columns.P(((ColumnReference)function.F().E(0)).g()))
                                    {
                                        throw new CacheException("ElasticSearchAttributeBuilder", "'" + ((ColumnReference)function.F().E(0)).g() + "' is not a valid column.");
                                    }
                                }
                                else
                                {
                                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + function.g() + "' is not a valid for use in the ORDER BY clause.");
                                }

                                fieldName = function.K().ToLower();
                            }
                            else
                            {
                                // Plain columns are lower-cased before validation, so the check
                                // relies on ColumnSet accepting the lower-cased name.
                                fieldName = orderItem.V().ToLower();
                                if (!columns.P(fieldName))
                                {
                                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + orderItem.V() + "' is not a valid column.");
                                }
                            }

                            if (collectOrdering)
                            { // Determine if the ordering columns are being requested.
                                // The first ORDER BY entry for a name wins and later duplicates
                                // are ignored.
                                if (!orderByColumns.ContainsKey(fieldName))
                                {
                                    // An ordering value of 0 means ascending. Any other value
                                    // means descending.
                                    orderByColumns.U(fieldName, (int)orderItem.H() == 0 ? "asc" : "desc");
                                }
                            }
                            else
                            { // Otherwise, iterate over the real ordering columns.
                                // Separates entries. Example:
                                // [{"price":{"order":"desc"}},{"name":{"order":"asc"}}].
                                if (count++ > 0)
                                {
                                    sortBuilder.Ic(",");
                                }

                                sortBuilder.Ic("{\"" + fieldName + "\":{\"order\":");
                                sortBuilder.Ic((int)orderItem.H() == 0 ? "\"asc\"" : "\"desc\"");
                                sortBuilder.Ic("}}");
                            }
                        }
                    }
                }
            }

            string result;
            // With no ORDER BY the result is "" rather than an empty array, so callers can leave
            // the sort out of the request.
            if (sortBuilder.E() > 0)
            {
                result = "[" + sortBuilder.ToString() + "]";
            }
            else
            {
                result = "";
            }

            return result;
        }

        /// <summary>
        /// Builds the filter of a query.
        /// </summary>
        /// <param name="query">The object to parse.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="columns">The set of columns in the query.</param>
        /// <returns>The filter output.</returns>
        public string BuildQueryFilter(Query query, ItemList<ParameterValue> parameters, ColumnSet columns)
        {
            Expression condition = query.hy();
            if (countFunction != null && !(countFunction.F().E(0) is AllColumnsExpression))
            { // Determine if a COUNT() function was used as a filter.
                condition = new LogicalExpression(query.hy(), LogicalOperator.and, new ComparisonExpression(countFunction.F().E(0), ComparisonOperator.is_not_null, new LiteralExpression(LiteralKind.integer_, null)));
            }

            return BuildFilter(condition, parameters, columns, false, null);
        }

        /// <summary>
        /// Parses the conditional expressions in a query.
        /// </summary>
        /// <param name="expression">The conditional expression.</param>
        /// <param name="parameters">The query parameters.</param>
        /// <param name="columns">The set of columns in the query.</param>
        /// <param name="wrapped">Whether the expression was enclosed in a wrapping expression.</param>
        /// <param name="parent">The current filter object.</param>
        /// <returns>The query output.</returns>
        private string BuildFilter(Expression expression, ItemList<ParameterValue> parameters, ColumnSet columns, bool wrapped, JsonValueType parent)
        {
            // A query without WHERE produces null, as does any call whose expression is missing.
            if (expression == null)
            {
                return null;
            }

            JsonValueType root = null;
            JsonValueType node = null;
            // Only the outermost call creates the query/bool root and returns JSON text. Recursive
            // calls add their clauses to the parent they receive and return null.
            if (parent == null)
            { // Initialize the filter object if a parent object wasn't passed to this method.
                root = new JsonValueType(JsonValueType.j, "query");
                parent = root;
                node = new JsonValueType(JsonValueType.j, "bool");
                parent.g(node);
                parent = node;
            }

            if (expression is WrappedExpression)
            { // If a cast expression exists, pull out the enclosed function.
                // Once set, wrapped is passed to every nested call. Each comparison underneath is
                // then emitted as must_not.
                wrapped = true;
                expression = ((WrappedExpression)expression).F();

                // A wrapped group below the top level gets its own nested bool, unless it is a
                // filter() comparison, which builds its own filter/bool nodes later.
                if (!parent.q().Equals("bool"))
                { // Set the current filter name so that 'filter' aliases know where to filter out the documents.
                    bool isFilter = false;
                    if (expression is ComparisonExpression)
                    {
                        if (((ComparisonExpression)expression).V() is FunctionCall)
                        {
                            if (((FunctionCall)((ComparisonExpression)expression).V()).g().ToLower().Equals("filter"))
                            {
                                isFilter = true;
                            }
                        }
                        else if (((ComparisonExpression)expression).t() is FunctionCall)
                        {
                            if (((FunctionCall)((ComparisonExpression)expression).t()).g().ToLower().Equals("filter"))
                            {
                                isFilter = true;
                            }
                        }
                    }

                    if (!isFilter)
                    {
                        node = new JsonValueType(JsonValueType.j, "");
                        parent.g(node);
                        parent = node;
                        node = new JsonValueType(JsonValueType.j, "query");
                        parent.g(node);
                        parent = node;
                        node = new JsonValueType(JsonValueType.j, "bool");
                        parent.g(node);
                        parent = node;
                    }
                }
            }

            if (expression is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)expression;
                // Only the leftmost comparison of each side is checked. A _score term deeper in a
                // side is not detected here.
                string leftColumn = GetLeftColumnName(logical.g());
                string rightColumn = GetLeftColumnName(logical.U());

                switch (logical.a())
                {
                    case LogicalOperator.and:
                        // A _score comparison adds no clause and only sets minScore. No must array
                        // is opened for it, so the other side's clause goes straight into the
                        // current node.
                        if (!(leftColumn.ToLower().Equals("_score") || rightColumn.ToLower().Equals("_score")))
                        { // Determine if _score is an operand.
                            // A must array cannot sit directly inside a should array. The AND
                            // group is wrapped in a new bool object first.
                            if (parent.q().Equals("should"))
                            { // Insert a new 'bool' + 'must' since 'should' is already being used.
                                node = new JsonValueType(JsonValueType.j, "");
                                parent.g(node);
                                parent = node;
                                node = new JsonValueType(JsonValueType.j, "query");
                                parent.g(node);
                                parent = node;
                                node = new JsonValueType(JsonValueType.j, "bool");
                                parent.g(node);
                                parent = node;
                            }

                            // Consecutive ANDs share one must array instead of nesting a new one
                            // per operator.
                            if (!parent.q().Equals("must"))
                            {
                                node = new JsonValueType(JsonValueType.u, "must");
                                parent.g(node);
                                parent = node;
                            }
                        }
                        break;
                    case LogicalOperator.or:
                        if (leftColumn.ToLower().Equals("_score") || rightColumn.ToLower().Equals("_score"))
                        { // _score isn't filterable, so don't allow OR operators when using it in a predicate.
                            throw new CacheException("ElasticSearchAttributeBuilder", "The _score column is only filterable using the AND operator.");
                        }

                        // An OR under an AND gets its own bool so its clauses are alternatives
                        // within a single must entry.
                        if (parent.q().Equals("must"))
                        { // Insert a new 'bool' and 'should' since 'must' is already being used.
                            node = new JsonValueType(JsonValueType.j, "");
                            parent.g(node);
                            parent = node;
                            node = new JsonValueType(JsonValueType.j, "query");
                            parent.g(node);
                            parent = node;
                            node = new JsonValueType(JsonValueType.j, "bool");
                            parent.g(node);
                            parent = node;
                        }

                        if (!parent.q().Equals("should"))
                        {
                            node = new JsonValueType(JsonValueType.u, "should");
                            parent.g(node);
                            parent = node;
                        }
                        break;
                    default:
                        throw new CacheException("ElasticSearchAttributeBuilder", "Invalid logical operator.  Only the AND and OR operators are supported.");
                }

                // Left before right keeps the emitted clauses in source order within the shared
                // array.
                BuildFilter(logical.g(), parameters, columns, wrapped, parent);
                BuildFilter(logical.U(), parameters, columns, wrapped, parent);
            }
            else if (expression is ComparisonExpression)
            { // Otherwise, determine if the expression has no logical operators.
                ComparisonExpression comparison = (ComparisonExpression)expression;

                // Determine if the terminal expression has functions.
                ISelectItem column = null;
                Expression operand = null;
                ItemList<JsonValueType> commonParameters = new ItemList<JsonValueType>();
                string occurrence = "";
                string queryType = "";
                bool usesFunction = false;
                FunctionCall function = null;

                // Determine if the filter list contains functions or simple values.
                if (comparison.V() is FunctionCall)
                { // Determine if the left column is a function.
                    function = (FunctionCall)comparison.V();
                    operand = comparison.t();
                }
                else if (comparison.t() is FunctionCall)
                { // Otherwise, determine if the right column is a function.
                    function = (FunctionCall)comparison.t();
                    operand = comparison.V();
                }

                if (function != null)
                { // Determine if the column expression is a function.
                    // filter(...) moves the comparison into a filter context. The inner function,
                    // if any, then decides the query type.
                    if (function.g().ToLower().Equals("filter"))
                    { // Set the current filter name so that 'filter' aliases know where to filter out the documents.
                        // A filter key cannot be added straight into a must/should array, so a
                        // wrapping object with a bool is added first.
                        if (!parent.q().Equals("bool"))
                        {
                            node = new JsonValueType(JsonValueType.j, "");
                            parent.g(node);
                            parent = node;
                            node = new JsonValueType(JsonValueType.j, "bool");
                            parent.g(node);
                            parent = node;
                        }

                        node = new JsonValueType(JsonValueType.j, "filter");
                        parent.g(node);
                        parent = node;
                        node = new JsonValueType(JsonValueType.j, "bool");
                        parent.g(node);
                        parent = node;

                        // filter(match(col)) is unwrapped to match(col). filter(col) keeps filter
                        // itself, and its column argument is used below.
                        if (function.F().F() == 1 && function.F().E(0) is FunctionCall)
                        { // Determine if the parameter is a function.
                            function = (FunctionCall)function.F().E(0);
                        }
                    }

                    string functionName = function.g().ToLower();
                    if (functionName.Equals("common"))
                    { // Determine if the predicate uses the COMMON() function.
                        queryType = "common";
                    }
                    else if (functionName.Equals("match"))
                    { // Determine if the predicate uses the MATCH() function.
                        queryType = "match";
                    }
                    else if (functionName.Equals("match_phrase"))
                    { // Determine if the predicate uses the MATCH_PHRASE() function.
                        queryType = "match_phrase";
                    }
                    else if (functionName.Equals("match_phrase_prefix"))
                    { // Determine if the predicate uses the MATCH_PHRASE_PREFIX() function.
                        queryType = "match_phrase_prefix";
                    }
                    else if (functionName.Equals("regexp"))
                    { // Determine if the predicate uses the REGEXP() function.
                        queryType = "regexp";
                    }
                    else if (functionName.Equals("term"))
                    { // Determine if the predicate uses the TERM() function.
                        queryType = "term";
                    }
                    else if (!functionName.Equals("filter"))
                    { // If nothing applied, throw an exception as the function is not valid.
                        throw new CacheException("ElasticSearchAttributeBuilder", "The " + function.g() + " function is not applicable to the predicate.");
                    }

                    if (queryType.Equals("common"))
                    { // Determine if the COMMON() function was used in the expression.
                        // COMMON accepts an optional second argument for the cutoff frequency.
                        // Every other predicate function takes exactly one argument.
                        if (function.F().F() < 1 || function.F().F() > 2)
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "The COMMON function must be in one of the following forms: COMMON(column) or COMMON(column, cutoff_frequency).");
                        }
                        else if (function.F().F() == 2)
                        { // Determine if a cutoff frequency was specified.
                            if (function.F().E(1) is LiteralExpression)
                            {
                                // The literal becomes a numeric cutoff_frequency. "0.001" is
                                // passed along with the value to a(), whose handling is not shown.
                                JsonValueType cutoff = new JsonValueType(JsonValueType.v, "cutoff_frequency", ((LiteralExpression)function.F().E(1)).hZ().a("0.001"), JsonValueType.a);
                                commonParameters.Add(cutoff);
                            }
                            else
                            {
                                throw new CacheException("ElasticSearchAttributeBuilder", "The COMMON 'cutoff_frequency' parameter must be a numeric value.");
                            }
                        }
                    }
                    else if (function.F().F() != 1)
                    { // Otherwise, determine if multiple parameters were supplied.
                        throw new CacheException("ElasticSearchAttributeBuilder", "Only one parameter can be used in the " + queryType.ToUpper() + " function.");
                    }

                    if (function.F().E(0) is ColumnReference)
                    { // Determine if the function parameter is a valid column.
                        column = (ISelectItem)function.F().E(0);
                    }
                    else
                    {
                        throw new CacheException("ElasticSearchAttributeBuilder", function.g() + " syntax is invalid.  The parameter must be a valid column.");
                    }

                    usesFunction = true;
                }
                else if (comparison.V() is ISelectItem)
                { // Otherwise, assume the left column is simply a column name.
                    column = (ISelectItem)comparison.V();
                    operand = comparison.t();
                }
                else if (comparison.t() is ISelectItem)
                { // Or that the right column is a column name.
                    column = (ISelectItem)comparison.t();
                    operand = comparison.V();
                }
                else
                { // If nothing was found to be valid, skip the expression.
                    // A comparison with no column on either side, such as literal to literal, adds
                    // no clause and is not rejected.
                    return null;
                }

                // Determine if the column name is valid.
                string fieldName = column.g();
                // These defaults are overwritten before use, because an unknown column throws
                // below.
                int dataType = 16;
                bool analyzed = true;
                if (columns != null && columns.P(fieldName))
                {
                    // From here fieldName holds the mapped field name. The type and analyzed
                    // lookups use that mapped name.
                    fieldName = columns.R(fieldName);
                    dataType = columns.U(fieldName); // Determine the data type of the column.
                    // A column without the analyzed setting is treated as analyzed.
                    analyzed = StringUtil.Cx(columns.uZ(fieldName, "other:analyzed"), true); // Determine if the column is analyzed.
                }
                else
                {
                    throw new CacheException("ElasticSearchAttributeBuilder", "'" + fieldName + "' is not a valid column.");
                }

                // Determine the operand/operator in the expression.
                if (fieldName.Equals("_score"))
                { // Determine if we are filtering on _score.
                    if (comparison.S() != ComparisonOperator.greater_than_equal)
                    { // Don't permit any operators other than greater than or equals to.
                        throw new CacheException("ElasticSearchAttributeBuilder", "The _score column is only filterable using the >= operator.");
                    }

                    try
                    {
                        LiteralValue literal = operand.hZ();
                        this.minScore = literal.a("");
                    }
                    catch (System.Exception ex)
                    { // Determine if we can't use the value specified in the expression.
                        throw new CacheException("ElasticSearchAttributeBuilder", ErrorFormatter.j(ex));
                    }

                    // No clause is added for _score, so the surrounding must array may hold only
                    // the other comparisons.
                    return null;
                }
                else
                {
                    // Any comparison under a wrapper, and every negative operator, is emitted as
                    // must_not.
                    if (wrapped || comparison.S() == ComparisonOperator.not_equal || comparison.S() == ComparisonOperator.not_equal_left || comparison.S() == ComparisonOperator.is_null)
                    { // Determine if we need to use the MUST_NOT entity.
                        occurrence = "must_not";
                    }
                    else if (comparison.S() == ComparisonOperator.or)
                    { // Otherwise, determine if it is an OR expression.
                        occurrence = "should";
                    }

                    // _id uses an ids query, which only supports equality, inequality and lists.
                    if (fieldName.Equals("_id"))
                    { // Determine if the _id field is being used (simply so that we can use the ids function).
                        if (comparison.S() != ComparisonOperator.equal && comparison.S() != ComparisonOperator.not_equal && comparison.S() != ComparisonOperator.or && comparison.S() != ComparisonOperator.not_equal_left)
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "The " + comparison.i() + " operator is not available for the _id column.");
                        }

                        queryType = "ids";
                    }
                    else if (comparison.S() == ComparisonOperator.less_than || comparison.S() == ComparisonOperator.less_than_equal || comparison.S() == ComparisonOperator.greater_than || comparison.S() == ComparisonOperator.greater_than_equal)
                    { // Determine if ranges are being used in the expression.
                        // A predicate function such as MATCH cannot be combined with a range
                        // operator.
                        if (!StringUtil.SB(queryType))
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "The " + queryType.ToUpper() + " function cannot be used with >, >=, <, or <= operators.");
                        }

                        queryType = "range";
                    }
                    else if (comparison.S() == ComparisonOperator.like || comparison.S() == ComparisonOperator.contains)
                    { // Determine if 'LIKE' operators are being used in the expressions.
                        if (!StringUtil.SB(queryType))
                        {
                            throw new CacheException("ElasticSearchAttributeBuilder", "The " + queryType.ToUpper() + " function cannot be used with the " + (comparison.S() == ComparisonOperator.contains ? "CONTAINS" : "LIKE") + " operator.");
                        }
                        else
                        {
                            queryType = "wildcard";
                        }
                    }
                    else if (comparison.S() == ComparisonOperator.is_not_null || comparison.S() == ComparisonOperator.is_null)
                    {
                        queryType = "exists";
                    }
                    else if (StringUtil.SB(queryType))
                    { // Otherwise, it must just be a GT, LT, GTE, LTE, or EQUALS operator being used.
                        queryType = "query_string";
                    }
                }

                // Construct the query.
                JsonValueType clause = null;
                // Directly under a bool, a new occurrence array is opened, with must by default.
                // Otherwise the clause goes into the current array, or into a nested bool when the
                // occurrence differs from it.
                if (parent.q().Equals("bool"))
                { // Determine if any of the clauses conditional logic is already established.
                    if (StringUtil.SB(occurrence))
                    {
                        clause = new JsonValueType(JsonValueType.u, "must");
                    }
                    else
                    {
                        clause = new JsonValueType(JsonValueType.u, occurrence);
                    }

                    parent.g(clause);
                    parent = clause;
                    clause = new JsonValueType(JsonValueType.j, "");
                }
                else
                {
                    clause = new JsonValueType(JsonValueType.j, "");
                    if (!(StringUtil.SB(occurrence) || parent.q().Equals(occurrence)))
                    {
                        parent.g(clause);
                        parent = clause;
                        clause = new JsonValueType(JsonValueType.j, "query");
                        parent.g(clause);
                        parent = clause;
                        clause = new JsonValueType(JsonValueType.j, "bool");
                        parent.g(clause);
                        parent = clause;
                        clause = new JsonValueType(JsonValueType.u, occurrence);
                        parent.g(clause);
                        parent = clause;
                        clause = new JsonValueType(JsonValueType.j, "");
                    }
                }

                // An IN list. _id values are gathered into one ids query, while other fields get
                // one clause per value.
                if (operand is ArrayLiteral)
                { // Determine if multiple values are specified.
                    ItemList<string> values = new ItemList<string>();
                    ArrayLiteral array = (ArrayLiteral)operand;
                    for (int index = 0; index < array.S().Length; index++)
                    { // Iterate over all of the values and create the query for an WHERE IN() list.
                        LiteralValue literal;
                        try
                        {
                            literal = array.S()[index].hZ();
                        }
                        catch (System.Exception ex)
                        { // Determine if we can't use the value specified in the expression.
                            throw new CacheException("ElasticSearchAttributeBuilder", ErrorFormatter.j(ex));
                        }

                        // Each value is converted separately, and one bad element fails the whole
                        // filter.
                        values.Add(literal.a(""));
                    }

                    if (queryType.Equals("ids"))
                    { // Determine if IDs are being searched for (within a list of values).
                        JsonValueType idsNode = new JsonValueType(JsonValueType.j, queryType);
                        clause.g(idsNode);
                        JsonValueType valuesNode = new JsonValueType(JsonValueType.u, "values");
                        idsNode.g(valuesNode);

                        using (ItemEnumerator<string> valueCursor = values.U())
                        {
                            while (valueCursor.MoveNext())
                            { // Iterate over all of the values.
                                string value = valueCursor.Current;
                                valuesNode.g(new JsonValueType(JsonValueType.v, "", value, GetValueFormat(dataType)));
                            }
                        }

                        parent.g(clause);
                    }
                    else
                    { // Otherwise, something other than the _id column is being searched for.
                        string valueQueryType = queryType;
                        string queryValue = "";
                        bool addedClause = false;
                        using (ItemEnumerator<string> valueCursor = values.U())
                        {
                            while (valueCursor.MoveNext())
                            { // Iterate over all of the values.
                                string value = valueCursor.Current;
                                queryValue = value;
                                // Plain equality on text columns is rewritten per value. Function
                                // queries keep the value as given.
                                if (!usesFunction && queryType.Equals("query_string"))
                                { // Otherwise, since we are handling LIKE statements, we need to handle them differently.
                                    string[] textQuery = BuildTextQuery(queryType, value, dataType, analyzed);
                                    valueQueryType = textQuery[0];
                                    queryValue = textQuery[1];
                                }

                                // In should or must_not arrays each value is its own entry.
                                // Otherwise entries are added to the parent directly, so in a must
                                // array all values would have to match.
                                if (clause.q().Equals("should") || clause.q().Equals("must_not"))
                                {
                                    node = new JsonValueType(JsonValueType.j, "");
                                    AppendQueryClause(node, valueQueryType, comparison.S(), fieldName, queryValue, dataType, commonParameters);
                                    clause.g(node);
                                    addedClause = true;
                                }
                                else
                                {
                                    node = new JsonValueType(JsonValueType.j, "");
                                    AppendQueryClause(node, valueQueryType, comparison.S(), fieldName, queryValue, dataType, commonParameters);
                                    parent.g(node);
                                }
                            }
                        }

                        // The array is attached only once it holds entries, which avoids an empty
                        // should or must_not.
                        if (addedClause)
                        {
                            parent.g(clause);
                        }
                    }
                }
                else
                { // Otherwise, only a single value is involved in the expression.
                    try
                    {
                        LiteralValue literal = operand.hZ();
                        string value = literal.a("");

                        // LIKE without % or _ is an exact match, so it is handled as plain
                        // equality. CONTAINS always stays a wildcard query.
                        if (queryType.Equals("wildcard") && comparison.S() != ComparisonOperator.contains && value.IndexOf('%') < 0 && value.IndexOf('_') < 0)
                        { // Determine if we are handling an equal/not equal expression with no wildcards.
                            queryType = "query_string";
                        }

                        if (queryType.Equals("wildcard"))
                        { // Determine if we are handling a wildcard/like query.
                            // Example: CONTAINS 'abc' gives *abc*.
                            if (comparison.S() == ComparisonOperator.contains)
                            {
                                value = "*" + value + "*";
                            }
                            else
                            {
                                // SQL wildcards are mapped to query syntax. Example: 'ab%c_' gives
                                // ab*c?.
                                value = StringUtil.j(value, "%", "*");
                                value = StringUtil.j(value, "_", "?");
                            }

                            // Analyzed fields run the pattern through query_string rather than a
                            // wildcard query.
                            if (analyzed)
                            {
                                queryType = "query_string";
                            }
                        }
                        else if (!usesFunction && queryType.Equals("query_string"))
                        { // Otherwise, since we are handling LIKE statements, we need to handle them differently.
                            string[] textQuery = BuildTextQuery(queryType, value, dataType, analyzed);
                            queryType = textQuery[0];
                            value = textQuery[1];
                        }

                        AppendQueryClause(clause, queryType, comparison.S(), fieldName, value, dataType, commonParameters);
                        parent.g(clause);
                    }
                    catch (System.Exception ex)
                    { // Determine if we can't use the value specified in the expression.
                        // Conversion failures in any step of this block are reported as a builder
                        // error with the formatted message.
                        throw new CacheException("ElasticSearchAttributeBuilder", ErrorFormatter.j(ex));
                    }
                }
            }

            // Only the top-level call serializes the whole tree. Nested calls return null.
            if (root != null)
            {
                TextBuilder output = new TextBuilder();
                root.F("", output, false);
                return output.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Traverses a tree of conditional expressions in a query.
        /// </summary>
        /// <param name="expression">The conditional object.</param>
        /// <returns>A column name if found, otherwise "".</returns>
        private string GetLeftColumnName(Expression expression)
        {
            // Follows only the left operand at each level, so in (a OR b) AND c the name returned
            // is a's column.
            while (expression is LogicalExpression)
            { // Iterate over the expression to determine if the left operand is a column name.
                expression = ((LogicalExpression)expression).g();
            }

            // Unwraps only one wrapper level.
            if (expression is WrappedExpression)
            { // If a cast expression exists, pull out the enclosed function.
                expression = ((WrappedExpression)expression).F();
            }

            string columnName = "";
            if (expression is ComparisonExpression)
            {
                if (((ComparisonExpression)expression).V() is ISelectItem)
                {
                    columnName = ((ComparisonExpression)expression).E();
                }
                else if (((ComparisonExpression)expression).t() is ISelectItem)
                {
                    columnName = ((ComparisonExpression)expression).Y();
                }
            }

            return columnName;
        }

        /// <summary>
        /// Constructs the query output to support 'LIKE' functions.
        /// </summary>
        /// <param name="queryType">The query mode.</param>
        /// <param name="value">The value to be queried.</param>
        /// <param name="dataType">The column data type.</param>
        /// <param name="analyzed">The column analysis flag.</param>
        /// <returns>The updated query mode and value.</returns>
        private string[] BuildTextQuery(string queryType, string value, int dataType, bool analyzed)
        {
            string[] result;

            // Only data type 16 is rewritten. Values of other types pass through unchanged.
            if (dataType == 16)
            { // Determine if we need to do a case-insensitive query on a text column (might not work with the uppercase_normalizer).
                // A space after the first character makes the value a phrase, which is left
                // unquoted. A leading space alone does not count as a phrase.
                if (value.IndexOf(' ') > 0)
                { // Determine if the query is a phrase filter.
                    if (analyzed)
                    {
                        queryType = "match_phrase";
                    }
                    else
                    {
                        queryType = "wildcard";
                    }
                }
                else
                {
                    // Escapes backslashes first and then quotes, so the added backslashes are not
                    // escaped twice.
                    string escaped = value.Replace("\\", "\\\\").Replace("\"", "\\\"");
                    if (analyzed)
                    {
                        value = "\"" + escaped + "\"";
                    }
                    else
                    {
                        // For fields that are not analyzed, the query matches several case forms
                        // of the value, joined with OR. Example: hello gives "HELLO" OR "hello"
                        // and a third, mixed-case form.
                        value = "\"" + escaped.ToUpper() + "\" OR \"" + escaped.ToLower() + "\" OR \"" + JsonUtil.t(escaped, 0, 1).ToUpper() + JsonUtil.l(escaped, 1).ToLower() + "\"";
                    }
                }
            }

            result = new string[] { queryType, value };
            return result;
        }

        /// <summary>
        /// Performs the actual constructing of the query.
        /// </summary>
        /// <param name="parent">The Elasticsearch query object so far.</param>
        /// <param name="queryType">The query mode.</param>
        /// <param name="op">The conditional operator (e.g. EQUAL, etc.)</param>
        /// <param name="field">The column to query.</param>
        /// <param name="value">The value to query.</param>
        /// <param name="dataType">The column data type.</param>
        /// <param name="commonParameters">The list of parameters to an Elasticsearch REST 'common' function.</param>
        private void AppendQueryClause(JsonValueType parent, string queryType, ComparisonOperator op, string field, string value, int dataType, ItemList<JsonValueType> commonParameters)
        {
            JsonValueType queryNode = new JsonValueType(JsonValueType.j, queryType);
            parent.g(queryNode);

            if (queryType.Equals("range"))
            { // Determine if we are setting a range.
                JsonValueType rangeNode = new JsonValueType(JsonValueType.j, field);
                // Only the four range operators add a bound. Any other operator leaves an empty
                // field object.
                if (op == ComparisonOperator.greater_than)
                {
                    rangeNode.g(new JsonValueType(JsonValueType.v, "gt", value, GetValueFormat(dataType)));
                }
                else if (op == ComparisonOperator.greater_than_equal)
                {
                    rangeNode.g(new JsonValueType(JsonValueType.v, "gte", value, GetValueFormat(dataType)));
                }
                else if (op == ComparisonOperator.less_than)
                {
                    rangeNode.g(new JsonValueType(JsonValueType.v, "lt", value, GetValueFormat(dataType)));
                }
                else if (op == ComparisonOperator.less_than_equal)
                {
                    rangeNode.g(new JsonValueType(JsonValueType.v, "lte", value, GetValueFormat(dataType)));
                }

                queryNode.g(rangeNode);
            }
            else if (queryType.Equals("exists"))
            { // Determine if only existence queries are desired.
                // Exists queries take the field name as a string value.
                queryNode.g(new JsonValueType(JsonValueType.v, "field", field, JsonValueType.c));
            }
            else if (queryType.Equals("common"))
            { // Determine if the COMMON() function is being used.
                JsonValueType commonNode = new JsonValueType(JsonValueType.j, field);
                queryNode.g(commonNode);
                // Cutoff parameters collected in BuildFilter follow the query text inside the same
                // field object.
                commonNode.g(new JsonValueType(JsonValueType.v, "query", value, JsonValueType.c));

                using (ItemEnumerator<JsonValueType> cursor = commonParameters.U())
                {
                    while (cursor.MoveNext())
                    { // Iterate over the parameters to the 'common' function (if any).
                        JsonValueType parameter = cursor.Current;
                        commonNode.g(parameter);
                    }
                }
            }
            else if (queryType.Equals("ids"))
            { // Determine if the name _id is being queried.
                JsonValueType valuesNode = new JsonValueType(JsonValueType.u, "values");
                // A single _id value is still sent as a one-element values array.
                valuesNode.g(new JsonValueType(JsonValueType.v, "", value, JsonValueType.c));
                queryNode.g(valuesNode);
            }
            else if (queryType.Equals("query_string"))
            { // Determine if we are constructing a LIKE query.
                queryNode.g(new JsonValueType(JsonValueType.v, "default_field", field, JsonValueType.c));
                queryNode.g(new JsonValueType(JsonValueType.v, "query", value, JsonValueType.c));
            }
            else
            { // Otherwise, handle a standard query string.
                // Used for term, match, regexp and similar types: one field/value pair, formatted
                // by the column type.
                queryNode.g(new JsonValueType(JsonValueType.v, field, value, GetValueFormat(dataType)));
            }
        }

        /// <summary>
        /// Determines what value type to use when constructing the query.
        /// </summary>
        /// <param name="dataType">The column type.</param>
        /// <returns>The value type.</returns>
        public int GetValueFormat(int dataType)
        {
            int format;

            // Type 3 and the listed codes get their own value formats. Every other type, including
            // unknown codes, uses the default format.
            switch (dataType)
            {
                case 3:
                    {
                        format = JsonValueType.bfu;
                        break;
                    }
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                    {
                        format = JsonValueType.a;
                        break;
                    }
                default:
                    {
                        format = JsonValueType.c;
                        break;
                    }
            }

            return format;
        }

        // Variable declarations
        private AggregationList<AggregationNode> aggregationRoots = null;
        private string sourceFilter = "";
        private string sortClause = "";
        /// <summary>
        /// Set to at least 0 by BuildProjection. The -1 remains only if that method is never called
        /// on a QueryExpression.
        /// </summary>
        private int limit = -1;
        private int offset = -1;
        private bool includeHits = true;
        private bool includeSource = true;
        private bool requiresScore = false;
        private string minScore = "";
        private FunctionCall countFunction = null;
        internal ColumnDictionary<string, string> groupByColumns = null;
        internal ColumnDictionary<string, string> orderByColumns = null;
    }
}
