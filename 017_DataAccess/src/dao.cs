/*
 * Turns a parsed SQL SELECT into the text values of a set of Analytics query attributes, and runs
 * the OAuth and connection-test operations of the same data layer. AnalyticsQueryBuilder answers
 * GetQueryValue for each attribute it lists. It walks the WHERE tree of options.F with
 * ConvertFilter, ConvertList and CollectCriteriaFields, and mostly falls back to the base class
 * when its own text is empty. Its hasDimensions flag and its three converted-name sets stay alive
 * across calls on one instance, so the order in which attributes are requested changes what later
 * ones return. OAuthOperation picks an inner operation by name, remaps its inputs and renames
 * token fields on each result before passing it on. The static constructor of OperationRegistry
 * fills the operation table, and SnapshotHelper swaps a context's input record, carrying its state
 * over when snapshots are on.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Xml.XPath;

namespace DataAccess {
    /// <summary>
    /// Builds each Analytics attribute value from the parse tree and column definitions in
    /// QueryOptions. After construction, hasDimensions is only ever set to true, and the converted
    /// sets only grow. Reusing one instance for a second query therefore carries names and the flag
    /// over from the first.
    /// </summary>
    internal class AnalyticsQueryBuilder : QueryItem {
        /// <summary>
        /// Set to true whenever a dimension name is written, whether from select columns, a
        /// dimensions condition or a default filter that yields dimensions, and never reset. It
        /// decides whether the two dimension attributes return text, an empty string or null.
        /// </summary>
        private bool hasDimensions;
        
        /// <summary>
        /// Lower-cased column name mapped to its dimension flag, loaded from options.G by
        /// LoadColumnKinds. ConvertFilter treats a name missing from this map as a dimension.
        /// </summary>
        private KeyedMap<string, bool> dimensionColumns;
        
        /// <summary>
        /// Filters that apply to column names whose filters have already been converted.
        /// </summary>
        private ItemSet<string> convertedColumns;
        
        /// <summary>
        /// Filters that apply to dimension names whose filters have already been converted.
        /// </summary>
        private ItemSet<string> convertedDimensions;
        
        /// <summary>
        /// Filters that apply to metric names whose filters have already been converted.
        /// </summary>
        private ItemSet<string> convertedMetrics;
        
        /// <summary>
        /// Starts with no dimensions and empty name sets; dimensionColumns stays empty until
        /// LoadColumnKinds runs.
        /// </summary>
        public AnalyticsQueryBuilder() {
            this.hasDimensions = false;
            dimensionColumns = new KeyedMap<string, bool>();
            convertedColumns = new ItemSet<string>();
            this.convertedDimensions = new ItemSet<string>();
            convertedMetrics = new ItemSet<string>();
        }
        
        /// <summary>
        /// Adds nine Analytics attributes to the base list. BuildQueryValue returns an empty string
        /// for any attribute outside these nine, and GetQueryValue then answers such an attribute
        /// from the base class.
        /// </summary>
        public override ItemList<string> GetQueryAttributes() {
            ItemList<string> attributes = base.GetQueryAttributes();
            
            // Query Table properties
            attributes.Add(FilterAttribute); // AnalyticsFilter
            attributes.Add(DimensionsSelectColsAttribute); // AnalyticsDimensionsSelectCols
            attributes.Add(DimensionsWhereAttribute); // AnalyticsDimensionsWhere
            attributes.Add(MetricsAttribute); // AnalyticsMetrics
            attributes.Add(StartDateAttribute); // AnalyticsStartDate
            attributes.Add(EndDateAttribute); // AnalyticsEndDate
            attributes.Add(SegmentsAttribute); // AnalyticsSegments
            attributes.Add(OrderByAttribute); // AnalyticsOrderBy
            attributes.Add(CriteriaFieldsAttribute); // AnalyticsCriteriaFields
            
            ItemList<string> result = attributes;
            return result;
        }
        
        /// <summary>
        /// Uses the built value when it is non-empty; otherwise it asks the base class. The one
        /// exception is the dimensions WHERE attribute while hasDimensions is false, which yields
        /// null. Example: with no dimension seen, BuildQueryValue gives null for
        /// AnalyticsDimensionsWhere and this method returns null instead of any base value.
        /// </summary>
        public override string GetQueryValue(string attribute, QueryOptions options) {
            string value = this.BuildQueryValue(attribute, options);
            string result;
            bool test = value != null && value.Length > 0;
            if (!test) {
                test = this.hasDimensions || !StringHelper.g(attribute, DimensionsWhereAttribute);
                // For Where clause generation, its OK if the value is null or empty.
                
                if (!test) {
                    return null;
                }
                value = base.GetQueryValue(attribute, options);
            }
            result = value;
            return result;
        }
        
        /// <summary>
        /// Dispatches on the attribute through a chain of StringHelper.g tests and returns the text
        /// for the matching branch. The WHERE tree comes from options.F.f().awu, column definitions
        /// from options.G, parameter values from options.t, and the table's defaultFilter from
        /// options.T.b. Several branches read or write the instance's shared sets and flag, so
        /// results depend on which attributes were built before.
        /// </summary>
        private string BuildQueryValue(string attribute, QueryOptions options) {
            ColumnListBuilder whereFilters, defaultFilters;
            string defaultFilter, whereText, defaultText;
            ColumnListBuilder list;
            ItemList<ResultColumn> selectColumns;
            ResultColumn column;
            string columnName;
            ColumnListBuilder metrics;
            KeyedMap<string, bool> metricColumns;
            ColumnDefinition definition;
            string pseudoColumn;
            ColumnListBuilder queryValues;
            string queryText, defaultValuesText;
            ColumnListBuilder orderBy;
            string[] orderItems;
            string orderItem;
            string[] parts;
            ColumnListBuilder criteria;
            string result;
            // Which property is being converted?
            // Filters need to be a concatenated version of the query filter property plus all where clauses.
            // We need to stop dupe where clause conversions, so have a member var to track filters that have already been converted.
            bool test = !StringHelper.g(attribute, FilterAttribute);
            
            // AnalyticsFilter
            if (!test) {
                // WHERE conditions and defaultFilter conditions go to separate builders, so each
                // text can be checked for a trailing separator on its own before the two are
                // joined.
                whereFilters = new ColumnListBuilder();
                defaultFilters = new ColumnListBuilder();
                
                // Iterate through 'schema.Columns' and process WHERE clauses
                test = options.F == null || options.F.f() == null;
                // LoadColumnKinds must run before ConvertFilter, because ConvertFilter chooses
                // dimension or metric operators from dimensionColumns.
                if (!test) {
                    this.LoadColumnKinds(options);
                    // With isDefault false, every WHERE condition is written and its column
                    // recorded in convertedColumns. Running this before the default filter means a
                    // column named in both keeps only the WHERE version.
                    this.ConvertFilter(options.F.f().awu, whereFilters, options.t, false);
                }
                
                defaultFilter = options.T.b("defaultFilter");
                test = StringHelper2.wU(defaultFilter);
                // When StringHelper2.wU(defaultFilter) is false, the text is parsed as a WHERE
                // fragment by ParseWhere and converted as default conditions.
                if (!test) {
                    // Passing null for the parameters means no condition value in defaultFilter is
                    // replaced from a parameter; the literal text is always used.
                    this.ConvertFilter(this.ParseWhere(defaultFilter).f().awu, defaultFilters, null, true);
                }
                
                whereText = whereFilters.ToString();
                defaultText = defaultFilters.ToString();
                
                // A trailing ';' or ',' is left when a group's last child wrote nothing, because
                // ConvertFilter writes its separator before each child. In that case the text is
                // passed through StringHelper.K with bounds 0 and Length - 1.
                test = whereText.Length <= 0 || (!whereText.EndsWith(";") && !whereText.EndsWith(","));
                if (!test) {
                    whereText = StringHelper.K(whereText, 0, whereText.Length - 1);
                }
                test = defaultText.Length <= 0 || (!defaultText.EndsWith(";") && !defaultText.EndsWith(","));
                if (!test) {
                    defaultText = StringHelper.K(defaultText, 0, defaultText.Length - 1);
                }
                // Joined with ';', the same separator ConvertFilter writes for And, so WHERE
                // conditions and default conditions combine as an And.
                result = (whereText + (";" + defaultText));
            }
            else {
                // AnalyticsDimensionsWhere
                test = !StringHelper.g(attribute, DimensionsWhereAttribute);
                if (!test) {
                    // Default-filter names go to their own builder, and that builder is used only
                    // when the WHERE clause yields no dimension names.
                    list = new ColumnListBuilder();
                    defaultFilters = new ColumnListBuilder();
                    
                    // Deal with top-level filters for providers that don't support filter maps.
                    defaultFilter = options.T.b("defaultFilter");
                    test = StringHelper2.wU(defaultFilter);
                    if (!test) {
                        // Names from a dimensions condition in defaultFilter mark the query as
                        // having dimensions even if the WHERE clause later supplies its own list.
                        this.ConvertList(this.ParseWhere(defaultFilter).f().awu, defaultFilters, null, "dimensions");
                        test = defaultFilters.m() <= 0;
                        if (!test) {
                            this.hasDimensions = true;
                        }
                    }
                    
                    this.LoadColumnKinds(options);
                    test = options.F == null || options.F.f() == null;
                    if (!test) {
                        // ConvertList with "dimensions" skips names already in
                        // convertedDimensions, so names written earlier by the select-columns
                        // attribute are not repeated in this list.
                        this.ConvertList(options.F.f().awu, list, options.t, "dimensions");
                    }
                    // Null when no dimension has been seen. Otherwise the result is the WHERE list
                    // if it has content, else the default list. If the chosen list is empty,
                    // GetQueryValue asks the base class because hasDimensions is then true.
                    result = this.hasDimensions ? (list.m() > 0 ? list.ToString() : defaultFilters.ToString()) : null;
                }
                else {
                    // AnalyticsDimensionsSelectCols
                    test = !StringHelper.g(attribute, DimensionsSelectColsAttribute);
                    ItemEnumerator<ResultColumn> columns;
                    if (!test) {
                        list = new ColumnListBuilder();
                        this.LoadColumnKinds(options);
                        // Walks the SELECT list in options.F.axj.P. A column is written only when
                        // dimensionColumns has it and dimensionColumns.p gives true for it, so
                        // metrics and columns missing from the definitions are left out.
                        selectColumns = options.F.axj.P;
                        columns = selectColumns.d();
                        try {
                            while (columns.MoveNext()) {
                                column = columns.Current;
                                // Lower-cased to match the keys that LoadColumnKinds stores.
                                columnName = column.J.ToLower();
                                test = !dimensionColumns.ContainsKey(columnName);
                                if (!test) {
                                    test = !dimensionColumns.p(columnName);
                                    if (!test) {
                                        test = list.m() <= 0;
                                        if (!test) {
                                            list.CJ(",");
                                        }
                                        // Recording the name lets a later dimensions condition in
                                        // the WHERE clause skip it. Each name written also sets
                                        // hasDimensions.
                                        this.convertedDimensions.Add(columnName);
                                        list.CJ(columnName);
                                        this.hasDimensions = true;
                                    }
                                }
                            }
                        }
                        finally {
                            // The enumerator is disposed in finally, so it is released even when a
                            // step of the loop throws.
                            test = columns == null;
                            if (!test) {
                                ((IDisposable)(columns)).Dispose();
                            }
                        }
                        // Returns an empty string rather than null when hasDimensions was already
                        // set by an earlier call but no select column here is a dimension.
                        // GetQueryValue then answers from the base class.
                        result = this.hasDimensions ? (list.m() > 0 ? list.ToString() : "") : null;
                    }
                    else {
                        // AnalyticsMetrics
                        test = !StringHelper.g(attribute, MetricsAttribute);
                        if (!test) {
                            metrics = new ColumnListBuilder();
                            // Built anew on each call from options.G, unlike dimensionColumns,
                            // which is loaded once per instance.
                            metricColumns = new KeyedMap<string, bool>();
                            ItemEnumerator<ColumnDefinition> definitions = options.G.d();
                            try {
                                while (definitions.MoveNext()) {
                                    definition = definitions.Current;
                                    // Here a column counts as a metric unless its
                                    // "other:dimension" flag is true; the default passed for a
                                    // missing flag is false, matching LoadColumnKinds.
                                    metricColumns.I(definition.CB("columnname").ToLower(), !StringHelper2.Z(definition.CB("other:dimension"), false));
                                }
                            }
                            finally {
                                test = (definitions == null);
                                if (!test) {
                                    ((IDisposable)(definitions)).Dispose();
                                }
                            }
                            // Select columns whose metricColumns entry is true are written in
                            // SELECT order and recorded in convertedMetrics before the WHERE
                            // clause is read.
                            selectColumns = options.F.axj.P;
                            columns = selectColumns.d();
                            try {
                                while (columns.MoveNext()) {
                                    column = columns.Current;
                                    columnName = column.J.ToLower();
                                    test = !metricColumns.ContainsKey(columnName);
                                    if (!test) {
                                        test = !metricColumns.p(columnName);
                                        if (!test) {
                                            test = metrics.m() <= 0;
                                            if (!test) {
                                                metrics.CJ(",");
                                            }
                                            this.convertedMetrics.Add(columnName);
                                            metrics.CJ(columnName);
                                        }
                                    }
                                }
                            }
                            finally {
                                test = columns == null;
                                if (!test) {
                                    ((IDisposable)(columns)).Dispose();
                                }
                            }

                            // Runs after the select loop, so a metrics condition in the WHERE
                            // clause adds only names not yet recorded. Example: with
                            // "sessions,users" already written, a condition whose names are
                            // sessions and pageviews adds only pageviews, giving
                            // "sessions,users,pageviews". Unlike the date branch, defaultFilter is
                            // not read here.
                            this.ConvertList(options.F.f().awu, metrics, options.t, "metrics");
                            result = metrics.ToString();
                        }
                        else {
                            // Date range
                            test = (!StringHelper.g(attribute, StartDateAttribute) && (!StringHelper.g(attribute, EndDateAttribute) && !StringHelper.g(attribute, SegmentsAttribute)));
                            // AnalyticsStartDate, AnalyticsEndDate, AnalyticsSegments
                            if (!test) {
                                // pseudoColumn names the WHERE column whose value becomes this
                                // attribute: startdate, enddate or segments, chosen by the same
                                // StringHelper.g tests as the outer check.
                                pseudoColumn = "";
                                test = !StringHelper.g(attribute, StartDateAttribute);
                                if (!test) {
                                    pseudoColumn = "startdate";
                                }
                                else {
                                    test = !StringHelper.g(attribute, EndDateAttribute);
                                    if (!test) {
                                        pseudoColumn = "enddate";
                                    }
                                    else {
                                        test = !StringHelper.g(attribute, SegmentsAttribute);
                                        if (!test) {
                                            pseudoColumn = "segments";
                                        }
                                        else {
                                            throw new ConversionException("QueryItemImplException", ("Unrecognized query attribute: [" 
                                                            + (attribute + "]")));
                                        }
                                    }
                                }
                                // Deal with top-level filters for providers that don't support filter maps.
                                queryValues = new ColumnListBuilder();
                                defaultFilters = new ColumnListBuilder();
                                defaultFilter = options.T.b("defaultFilter");
                                test = StringHelper2.wU(defaultFilter);
                                if (!test) {
                                    // No parameters are passed, so default values keep their
                                    // literal text.
                                    this.ConvertList(this.ParseWhere(defaultFilter).f().awu, defaultFilters, null, pseudoColumn);
                                }

                                // Parameters are passed here, so a bound parameter in a date
                                // or segment condition is read from its bound value.
                                this.ConvertList(options.F.f().awu, queryValues, options.t, pseudoColumn);
                                
                                // A trailing ',' can remain when the last child of a group wrote
                                // nothing, since ConvertList writes its separator before each
                                // child. StringHelper.K is then given 0 and Length - 1 for each
                                // text.
                                queryText = queryValues.ToString();
                                defaultValuesText = defaultFilters.ToString();
                                test = queryText.Length <= 0 || !queryText.EndsWith(",");
                                if (!test) {
                                    queryText = StringHelper.K(queryText, 0, (queryText.Length - 1));
                                }
                                test = defaultValuesText.Length <= 0 || !defaultValuesText.EndsWith(",");
                                if (!test) {
                                    defaultValuesText = StringHelper.K(defaultValuesText, 0, (defaultValuesText.Length - 1));
                                }
                                // The WHERE value takes precedence; defaultFilter supplies the
                                // value only when the WHERE clause gives nothing for this
                                // pseudo-column. An enddate condition in both places therefore
                                // returns the WHERE one.
                                result = ((queryText.Length > 0)
                                            ? queryText
                                            : defaultValuesText);
                            }
                            else {
                                // AnalyticsOrderBy
                                test = !StringHelper.g(attribute, OrderByAttribute);
                                if (!test) {
                                    orderBy = new ColumnListBuilder();
                                    // Each ORDER BY item is "name direction"; an item without
                                    // a direction is taken as ascending.
                                    // Example: "sessions DESC" becomes "-ga:sessions", "country
                                    // ASC" becomes "ga:country".
                                    orderItems = StringHelper2.L(base.GetQueryValue("orderby", options), true, ",");
                                    // The separator goes before every item after the first, so the
                                    // items keep the order of the ORDER BY clause.
                                    for (int index = 0; index < orderItems.Length; index++) {
                                        orderItem = orderItems[index];
                                        parts = StringHelper2.L(orderItem, true, " ");
                                        test = orderBy.m() <= 0;
                                        if (!test) {
                                            orderBy.CJ(",");
                                        }
                                        // The direction word is trimmed and upper-cased before the
                                        // test, so "asc" also gives the plain prefix. Any second
                                        // word other than ASC, not just DESC, gives the "-ga:"
                                        // prefix.
                                        orderBy.CJ(((parts.Length < 2 || parts[1].Trim().ToUpper().Equals("ASC")) 
                                                    ? ("ga:" + parts[0]) 
                                                    : ("-ga:" + parts[0])));
                                    }
                                    result = orderBy.ToString();
                                }
                                else {
                                    // AnalyticsCriteriaFields
                                    test = !StringHelper.g(attribute, CriteriaFieldsAttribute);
                                    if (!test) {
                                        criteria = new ColumnListBuilder();
                                        // Lists the column of every WHERE condition; ParseWhere is
                                        // not used, so defaultFilter columns are not included.
                                        this.CollectCriteriaFields(options.F.f().awu, criteria);
                                        result = criteria.ToString();
                                    }
                                    else {
                                        // Any attribute outside the known set yields an empty
                                        // string, which GetQueryValue replaces with the base class
                                        // value.
                                        result = "";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Writes the WHERE tree as filter text. A group puts ';' for And or ',' for Or before each
        /// child, and a condition becomes "ga:" + column + operator + escaped value. Conditions on
        /// the pseudo-columns write nothing. The operator set depends on whether dimensionColumns
        /// marks the column as a dimension. Default conditions (isDefault true) are skipped for
        /// columns already in convertedColumns.
        /// </summary>
        private void ConvertFilter(FilterNode node, ColumnListBuilder output, ItemList<ParameterValue> parameters, bool isDefault) {
            FilterGroup group;
            string symbol;
            FilterCondition condition;
            string columnName, value;
            object parameter;
            string gaOperator;
            bool isDimension;
            bool test = node != null;
            
            if (!test) {
                return;
            }
            
            test = !(node is FilterGroup);
            if (!test) {
                group = ((FilterGroup)(node));
                symbol = "";
                
                // Example: a = 1 AND (b = 2 OR c = 3), with a, b and c all dimensions, writes
                // "ga:a==1;ga:b==2,ga:c==3". The left side writes "ga:a==1", then ';' goes in. The
                // inner group adds nothing before b because the text ends in ';', and then puts
                // ',' before c.
                switch (group.C) {
                    case LogicalOperator.And:
                        symbol = ";";
                        break;
                    case LogicalOperator.Or:
                        symbol = ",";
                        break;
                }
                
                // Testing the current text keeps separators from doubling when an earlier child
                // wrote nothing or already ended with one.
                test = output.m() <= 0 || (output.ToString().EndsWith(",") || output.ToString().EndsWith(";"));
                if (!test) {
                    output.CJ(symbol);
                }
                this.ConvertFilter(group.Q, output, parameters, isDefault);
                
                test = output.m() <= 0 || (output.ToString().EndsWith(",") || output.ToString().EndsWith(";"));
                if (!test) {
                    output.CJ(symbol);
                }
                this.ConvertFilter(group.K, output, parameters, isDefault);
            }
            else {
                condition = ((FilterCondition)(node));
                // The operator is upper-cased so "like" and "LIKE" compare alike; the column keeps
                // its own case.
                symbol = condition.E.ToUpper();
                columnName = condition.m.p;
                value = condition.i.p.ToString();
                
                // When condition.i.V() holds and parameters is non-null, the value is replaced by
                // the t of the ParameterValue that CommandFactory.o returns. If that object or its
                // t is null, the literal text is kept.
                test = !condition.i.V() || parameters == null;
                if (!test) {
                    parameter = CommandFactory.o(parameters, condition.i.p);
                    test = parameter == null || ((ParameterValue)(parameter)).t == null;
                    if (!test) {
                        value = ((ParameterValue)(parameter)).t.ToString();
                    }
                }
                
                // Conditions on dimensions, metrics, startdate, enddate or segments are handled by
                // ConvertList for other attributes. They write nothing here and never enter
                // convertedColumns.
                test = (StringHelper.g(columnName, "dimensions") || 
                            (StringHelper.g(columnName, "metrics") || 
                                (StringHelper.g(columnName, "startdate") || 
                                    (StringHelper.g(columnName, "enddate") || StringHelper.g(columnName, "segments")))));
                if (!test) {
                    gaOperator = "";
                    // Starts as a dimension, so a column absent from dimensionColumns accepts only
                    // =, <>, !=, LIKE and NOT LIKE.
                    isDimension = true;
                    test = !dimensionColumns.ContainsKey(columnName.ToLower());
                    if (!test) {
                        isDimension = dimensionColumns.p(columnName.ToLower());
                    }
                    
                    test = !isDimension;
                    if (!test) {
                        test = !symbol.Equals("=");
                        if (!test) {
                            gaOperator = "==";
                        }
                        else {
                            test = (!symbol.Equals("<>") && !symbol.Equals("!="));
                            if (!test) {
                                gaOperator = "!=";
                            }
                            else {
                                test = !symbol.Equals("LIKE");
                                if (!test) {
                                    // LIKE maps by where '%' sits. "%x%" gives "=@x", "%x" gives
                                    // "=~x$", "x%" gives "=~^x", and a value with no '%' at either
                                    // end gives "==".
                                    test = (!value.StartsWith("%") || !value.EndsWith("%"));
                                    if (!test) {
                                        gaOperator = "=@";
                                    }
                                    else {
                                        test = !value.StartsWith("%");
                                        if (!test) {
                                            gaOperator = "=~";
                                            value = value + "$";
                                        }
                                        else {
                                            test = !value.EndsWith("%");
                                            if (!test) {
                                                gaOperator = "=~";
                                                value = "^" + value;
                                            }
                                            else {
                                                gaOperator = "==";
                                            }
                                        }
                                    }
                                    // Every '%' is removed, including any inside the value, after
                                    // the anchor has been added.
                                    value = value.Replace("%", "");
                                }
                                else {
                                    test = !symbol.Equals("NOT LIKE");
                                    if (!test) {
                                        // Mirrors the LIKE mapping with "!@", "!~" and "!=", using
                                        // the same '%' positions and anchors.
                                        test = (!value.StartsWith("%") || !value.EndsWith("%"));
                                        if (!test) {
                                            gaOperator = "!@";
                                        }
                                        else {
                                            test = !value.StartsWith("%");
                                            if (!test) {
                                                gaOperator = "!~";
                                                value = value + "$";
                                            }
                                            else {
                                                test = !value.EndsWith("%");
                                                if (!test) {
                                                    gaOperator = "!~";
                                                    value = "^" + value;
                                                }
                                                else {
                                                    gaOperator = "!=";
                                                }
                                            }
                                        }
                                        value = value.Replace("%", "");
                                    }
                                    else {
                                        // Range operators on a dimension raise a
                                        // dimension-specific error; any other operator raises the
                                        // general unrecognized-operator error.
                                        test = (!symbol.Equals(">=") && 
                                                (!symbol.Equals("<=") && 
                                                    (!symbol.Equals("<") && !symbol.Equals(">"))));
                                        if (!test) {
                                            throw ErrorMessages.CreateException("QueryItemImplException", "The operator \'{0}\' is not supported for Dimensions.", new object[] {
                                                        symbol});
                                        }
                                        throw ErrorMessages.CreateException("QueryItemImplException", "Unrecognized operator in WHERE clause: \'{0}\'.", new object[] {
                                                    symbol});
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // Metric columns accept six comparisons. Only "=" and "<>" are rewritten,
                        // to "==" and "!=", and the range operators pass through unchanged.
                        test = !symbol.Equals("=");
                        if (!test) {
                            gaOperator = "==";
                        }
                        else {
                            test = (!symbol.Equals("<>") && !symbol.Equals("!="));
                            if (!test) {
                                gaOperator = "!=";
                            }
                            else {
                                test = !symbol.Equals(">=");
                                if (!test) {
                                    gaOperator = ">=";
                                }
                                else {
                                    test = !symbol.Equals("<=");
                                    if (!test) {
                                        gaOperator = "<=";
                                    }
                                    else {
                                        test = !symbol.Equals("<");
                                        if (!test) {
                                            gaOperator = "<";
                                        }
                                        else {
                                            test = !symbol.Equals(">");
                                            if (!test) {
                                                gaOperator = ">";
                                            }
                                            else {
                                                // LIKE and NOT LIKE raise a metrics-specific error;
                                                // anything else raises a ConversionException.
                                                test = (!symbol.Equals("LIKE") && !symbol.Equals("NOT LIKE"));
                                                if (!test) {
                                                    throw ErrorMessages.CreateException("QueryItemImplException", "The operator \'{0}\' is not supported for Metrics.", new object[] {
                                                                symbol});
                                                }
                                                throw new ConversionException("QueryItemImplException", ("Unrecognised operator in WHERE clause: \'" 
                                                                + (symbol + "\'.")));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    // Backslashes are doubled first, so the backslashes added before ',' and ';'
                    // are not doubled again. Escaping keeps those characters from being read as Or
                    // and And separators. Example: "a,b;c" becomes "a\,b\;c".
                    value = value.Replace("\\", "\\\\").Replace(",", "\\,").Replace(";", "\\;");
                    // Only default conditions are skipped, and only when their column was already
                    // written, either by the WHERE clause or by an earlier condition of the same
                    // default filter.
                    test = isDefault && this.convertedColumns.Contains(columnName.ToLower());
                    // Skip already converted where clauses
                    if (!test) {
                        // The column is written in its original case; only the convertedColumns
                        // key is lower-cased.
                        output.CJ(("ga:" 
                                        + (columnName + (gaOperator + value))));
                        this.convertedColumns.Add(columnName.ToLower());
                    }
                }
            }
        }
        
        /// <summary>
        /// Collects the values of '=' conditions on one pseudo-column into a comma list, walking
        /// the tree like ConvertFilter but using ',' for both And and Or. Conditions on other
        /// columns are ignored, and any other operator on the pseudo-column throws. For dimensions
        /// and metrics, the names from StringHelper2.L are filtered against convertedDimensions or
        /// convertedMetrics.
        /// </summary>
        private void ConvertList(FilterNode node, ColumnListBuilder output, ItemList<ParameterValue> parameters, string pseudoColumn) {
            FilterGroup group;
            string separator;
            FilterCondition condition;
            string columnName, value;
            object parameter;
            string[] names;
            string name;
            bool test = node != null;
            
            if (!test) {
                return;
            }
            
            test = !(node is FilterGroup);
            if (!test) {
                group = ((FilterGroup)(node));
                separator = "";
                
                switch (group.C) {
                    case LogicalOperator.And:
                        separator = ",";
                        break;
                    case LogicalOperator.Or:
                        separator = ",";
                        break;
                }
                
                // A separator goes in only when the output is non-empty and does not already end
                // in ',', so a child that writes nothing does not leave ",,".
                test = output.m() <= 0 || output.ToString().EndsWith(",");
                if (!test) {
                    output.CJ(separator);
                }
                this.ConvertList(group.Q, output, parameters, pseudoColumn);
                
                test = output.m() <= 0 || output.ToString().EndsWith(",");
                if (!test) {
                    output.CJ(separator);
                }
                this.ConvertList(group.K, output, parameters, pseudoColumn);
            }
            else {
                condition = ((FilterCondition)(node));
                columnName = condition.m.p;
                value = condition.i.p.ToString();
                
                test = !condition.i.V() || parameters == null;
                if (!test) {
                    parameter = CommandFactory.o(parameters, condition.i.p);
                    test = parameter == null || ((ParameterValue)(parameter)).t == null;
                    if (!test) {
                        value = ((ParameterValue)(parameter)).t.ToString();
                    }
                }
                
                // pseudoColumn is lower-cased before StringHelper.g compares it, which lets the
                // caller pass either case.
                test = !StringHelper.g(columnName, pseudoColumn.ToLower());
                if (!test) {
                    test = condition.E.ToUpper().Equals("=");
                    if (!test) {
                        // Thrown for any operator other than '=', even when the condition would
                        // add nothing.
                        throw ErrorMessages.CreateException("QueryItemImplException", "Only \'equals\' is supported for [{0}] in the WHERE clause.", new object[] {
                                    pseudoColumn});
                    }
                    
                    test = !StringHelper.g(columnName, "dimensions");
                    if (!test) {
                        // Set as soon as a dimensions condition is met, even if every name in it
                        // is then skipped as already converted.
                        this.hasDimensions = true;
                        
                        names = StringHelper2.L(value, true, ",");
                        
                        for (int index = 0; index < names.Length; index++) {
                            name = names[index];
                            // Names are checked lower-cased against the set but written trimmed in
                            // their own case. Names written here are not added to
                            // convertedDimensions.
                            test = this.convertedDimensions.Contains(name.ToLower());
                            // Skip already converted where clauses
                            
                            if (!test) {
                                test = output.m() <= 0 || output.ToString().EndsWith(",");
                                if (!test) {
                                    output.CJ(",");
                                }
                                output.CJ(name.Trim());
                            }
                        }
                    }
                    else {
                        test = !StringHelper.g(columnName, "metrics");
                        if (!test) {
                            // Add the metrics filter here
                            names = StringHelper2.L(value, true, ",");
                            
                            for (int index = 0; index < names.Length; index++) {
                                name = names[index];
                                // Same check as for dimensions, against the metric names recorded
                                // by the metrics select loop.
                                test = this.convertedMetrics.Contains(name.ToLower());
                                // Skip already converted where clauses
                                
                                if (!test) {
                                    test = output.m() <= 0 || output.ToString().EndsWith(",");
                                    if (!test) {
                                        output.CJ(",");
                                    }
                                    output.CJ(name.Trim());
                                }
                            }
                        }
                        else {
                            // For startdate, enddate and segments the whole trimmed value is one
                            // entry. Several matching conditions are joined by ','.
                            test = output.m() <= 0 || output.ToString().EndsWith(",");
                            if (!test) {
                                output.CJ(",");
                            }
                            output.CJ(value.Trim());
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Visits the left child before the right and writes each condition's column followed by
        /// ','. Example: a = 1 AND b = 2 writes "a,b,". Repeated columns and pseudo-columns are
        /// written as they occur.
        /// </summary>
        private void CollectCriteriaFields(FilterNode node, ColumnListBuilder output) {
            FilterGroup group;
            FilterCondition condition;
            bool test = node != null;
            
            if (!test) {
                return;
            }
            
            test = !(node is FilterGroup);
            if (!test) {
                group = ((FilterGroup)(node));
                this.CollectCriteriaFields(group.Q, output);
                this.CollectCriteriaFields(group.K, output);
            }
            else {
                condition = ((FilterCondition)(node));
                output.CJ((condition.m.p + ","));
            }
        }
        
        private ParsedQuery ParseWhere(string where) {
            try {
                // Prefixes the fragment with a fixed "SELECT * FROM Foo WHERE " so it parses as a
                // complete SELECT; callers read the WHERE tree from the result's f().awu.
                SqlLexer lexer = new SqlLexer(("SELECT * FROM Foo WHERE " + where));
                SqlParser parser = new SqlParser(lexer);
                return new ParsedQuery(("SELECT * FROM Foo WHERE " + where), parser, ParsedQuery.ParseMode.Select);
            }
            catch (Exception ex) {
                // Any failure while building the lexer, parser or ParsedQuery is rethrown as a
                // QueryItemImplException carrying StringHelper2.Iv(ex).
                throw ErrorMessages.CreateException("QueryItemImplException", "The SQL could not be parsed: {0}", new object[] {
                            StringHelper2.Iv(ex)});
            }
        }
        
        private void LoadColumnKinds(QueryOptions options) {
            ColumnDefinition definition;
            // Loads only when dimensionColumns is null or dimensionColumns.j() is 0. The
            // definitions seen by the first load stay in force for the life of the instance, even
            // when a later call passes other options.
            bool test = (dimensionColumns != null && dimensionColumns.j() != 0);
            if (!test) {
                dimensionColumns = new KeyedMap<string, bool>();
                ItemEnumerator<ColumnDefinition> definitions = options.G.d();
                try {
                    while (definitions.MoveNext()) {
                        definition = definitions.Current;
                        // The key is the lower-cased columnname, so lookups in ConvertFilter and
                        // the select loops lower-case their names too.
                        dimensionColumns.I(definition.CB("columnname").ToLower(), StringHelper2.Z(definition.CB("other:dimension"), false));
                    }
                }
                finally {
                    test = definitions == null;
                    if (!test) {
                        ((IDisposable)(definitions)).Dispose();
                    }
                }
            }
        }
        
        // Table properties
        private static string FilterAttribute = "AnalyticsFilter";
        
        private static string DimensionsSelectColsAttribute = "AnalyticsDimensionsSelectCols";
        
        private static string DimensionsWhereAttribute = "AnalyticsDimensionsWhere";
        
        private static string MetricsAttribute = "AnalyticsMetrics";
        
        private static string StartDateAttribute = "AnalyticsStartDate";
        
        private static string SegmentsAttribute = "AnalyticsSegments";
        
        private static string EndDateAttribute = "AnalyticsEndDate";
        
        private static string OrderByAttribute = "AnalyticsOrderBy";
        
        private static string CriteriaFieldsAttribute = "AnalyticsCriteriaFields";
    }
    /// <summary>
    /// Each call to CreateDataSource returns a new DelegatingAnalyticsSource; the static
    /// constructor of OperationRegistry passes an instance of this provider to ProviderRegistry.V.
    /// </summary>
    internal sealed class AnalyticsProvider : ProviderBase {
        public override DataSourceBase CreateDataSource() {
            DataSourceBase source = new DelegatingAnalyticsSource();
            return source;
        }
    }
    /// <summary>
    /// Runs one of two OAuth operations chosen by the Operation input. It also acts as the result
    /// sink, renaming token fields on each record before it is emitted.
    /// </summary>
    internal class OAuthOperation : IOperation, IQueryResultSink {
        /// <summary>
        /// Set by Execute so WriteResult reaches the same context; WriteResult needs Execute to
        /// have run first.
        /// </summary>
        protected internal ExecutionContext Context;
        
        protected internal string operationName;
        
        public string GetOperationInfo() {
            // Return an XML string that is the RSBScript documentation.
            ColumnListBuilder info = new ColumnListBuilder();
            info.CJ("<rsb:info                     desc=\'Performs the desired stored procedure, after first setting up the connection.\'>");
            info.CJ("<input name=\'*\'               desc=\'Inputs may vary for various operations.\' />");
            info.CJ("<output name=\'id\'             desc=\'Id of the returned entity.\' />");
            info.CJ("<output name=\'*\'              desc=\'Entities may be returned with many values.\' />");
            info.CJ("</rsb:info>");
            string result = info.ToString();
            return result;
        }
        
        /// <summary>
        /// The steps run in this order: the input record comes from context.vv() and gets
        /// context.vk() through CX, and the inner operation is picked by name. An unknown name
        /// throws before any settings are applied. OAuth settings and parameter mapping then change
        /// the input, and finally the operation, the input and this sink are handed to context.HY.
        /// </summary>
        public void Execute(ExecutionContext context) {
            this.operationName = "";
            this.Context = context;
            ColumnDefinition input = context.vv();
            input.CX(context.vk());
            this.operationName = context.vD("Operation");
            IOperation operation;
            // Names are compared with string Equals, so the match is case-sensitive.
            bool test = !this.operationName.Equals("googleauthGetOAuthAccessToken");
            if (!test) {
                operation = new AccessTokenOperation();
            }
            else {
                test = !this.operationName.Equals("googleauthGetOAuthAuthorizationURL");
                if (!test) {
                    operation = new AuthorizationUrlOperation();
                }
                else {
                    throw ErrorMessages.CreateException("OAuthException", "Unknown operation: {0}", new object[] {
                                this.operationName});
                }
            }
            // MapOAuthParameters runs after this, so it reads the input as ApplyOAuthSettings
            // leaves it.
            OAuthSettingsWriter.ApplyOAuthSettings(context, input);
            this.MapOAuthParameters(input);
            context.HY(operation, input, ((IQueryResultSink)(this)));
        }
        
        /// <summary>
        /// Called back with each result record: token fields are renamed first, then Context.vC()
        /// is called.
        /// </summary>
        public void WriteResult(ColumnDefinition record) {
            this.AddTokenFields(record);
            this.Context.vC();
        }
        
        /// <summary>
        /// For each of authtoken, refresh_token, expires_in and url not flagged by
        /// StringHelper2.wU, the value is passed to record.kz under OAuthAccessToken,
        /// OAuthRefreshToken, ExpiresIn or URL. record.CC is then called with the name prefixed by
        /// "ggl:". Fields that are flagged are left untouched.
        /// </summary>
        protected internal virtual void AddTokenFields(ColumnDefinition record) {
            bool test = StringHelper2.wU(record.CB("authtoken"));
            
            if (!test) {
                record.kz("OAuthAccessToken", record.CB("authtoken"));
                record.CC("ggl:authtoken");
            }
            
            test = StringHelper2.wU(record.CB("refresh_token"));
            if (!test) {
                record.kz("OAuthRefreshToken", record.CB("refresh_token"));
                record.CC("ggl:refresh_token");
            }
            
            test = StringHelper2.wU(record.CB("expires_in"));
            if (!test) {
                record.kz("ExpiresIn", record.CB("expires_in"));
                record.CC("ggl:expires_in");
            }
            
            test = StringHelper2.wU(record.CB("url"));
            if (!test) {
                record.kz("URL", record.CB("url"));
                record.CC("ggl:url");
            }
        }
        
        /// <summary>
        /// Writes each setting through input.kz under the lower-case name the code uses. AuthMode,
        /// ApprovalPrompt, ResponseType and AccessType are upper-cased, Scope and CallbackURL keep
        /// their text, and OAuthRefreshToken and Verifier become refreshToken and code. A setting
        /// flagged by StringHelper2.wU is not written.
        /// </summary>
        protected internal virtual void MapOAuthParameters(ColumnDefinition input) {
            string authMode;
            bool test = StringHelper2.wU(input.CB("AuthMode"));
            
            if (!test) {
                input.kz("authmode", input.CB("AuthMode").ToUpper());
            }
            
            test = StringHelper2.wU(input.CB("Scope"));
            if (!test) {
                input.kz("scope", input.CB("Scope"));
            }
            
            test = StringHelper2.wU(input.CB("CallbackURL"));
            if (!test) {
                input.kz("redirect_uri", input.CB("CallbackURL"));
            }
            
            test = StringHelper2.wU(input.CB("ApprovalPrompt"));
            if (!test) {
                input.kz("approval_prompt", input.CB("ApprovalPrompt").ToUpper());
            }
            
            test = StringHelper2.wU(input.CB("ResponseType"));
            if (!test) {
                input.kz("response_type", input.CB("ResponseType").ToUpper());
            }
            
            test = StringHelper2.wU(input.CB("AccessType"));
            if (!test) {
                input.kz("access_type", input.CB("AccessType").ToUpper());
            }
            
            // Checked after the AuthMode and AccessType steps, so for an APP mode the access_type
            // written here, OFFLINE, is the last access_type written.
            test = StringHelper2.wU(input.CB("authmode"));
            if (!test) {
                authMode = input.CB("authmode");
                test = !StringHelper.g(authMode, "APP");
                if (!test) {
                    input.kz("access_type", "OFFLINE");
                }
            }
            
            test = StringHelper2.wU(input.CB("OAuthRefreshToken"));
            if (!test) {
                input.kz("refreshToken", input.CB("OAuthRefreshToken"));
            }
            
            test = StringHelper2.wU(input.CB("Verifier"));
            if (!test) {
                input.kz("code", input.CB("Verifier"));
            }
        }
    }
    
    /// <summary>
    /// Static tables set up once by the static constructor before the class is first used.
    /// </summary>
    internal class OperationRegistry {
        public static bool IsRegistered;
        
        public static bool IsLoaded;
        
        public static string[] ExtraArguments;
        
        public static string[] RequiredSchemas;
        
        public static KeyedMap<string, Type> OperationTypes;
        
        public static KeyedMap<string, Type> OperationTypeCache;
        
        public static ProviderOptions DefaultOptions;
        
        /// <summary>
        /// Sets both flags to false, makes ExtraArguments empty and lists one required schema. It
        /// leaves OperationTypeCache null, passes "UseOAuth=*" to DefaultOptions.p and hands a new
        /// AnalyticsProvider to ProviderRegistry.V. It then passes five upper-case operation names,
        /// each with its handler type, to OperationTypes.I.
        /// </summary>
        static OperationRegistry() {
            OperationRegistry.IsRegistered = false;
            OperationRegistry.IsLoaded = false;
            OperationRegistry.ExtraArguments = new string[0];
            string[] schemas = new string[1];
            schemas[0] = "CreateCustomSchema.RSB";
            OperationRegistry.RequiredSchemas = schemas;
            OperationRegistry.OperationTypes = new KeyedMap<string, Type>();
            OperationRegistry.OperationTypeCache = null;
            OperationRegistry.DefaultOptions = new ProviderOptions();
            OperationRegistry.DefaultOptions.p("UseOAuth=*");
            ProviderRegistry.V(new AnalyticsProvider());
            OperationRegistry.OperationTypes.I("MELMETRO.GOOGLEANALYTICSADOOPS.GETANALYTICSDATA", typeof(AnalyticsQueryHandler));
            OperationRegistry.OperationTypes.I("MELMETRO.GOOGLEANALYTICSADOOPS.CREATESCHEMA", typeof(GoogleAnalyticsSchemaBuilder));
            OperationRegistry.OperationTypes.I("MELMETRO.GOOGLEANALYTICSADOOPS.OAUTH", typeof(OAuthOperation));
            OperationRegistry.OperationTypes.I("MELMETRO.GOOGLEANALYTICSADOOPS.TESTCONNECTION", typeof(TestConnectionOperation));
            OperationRegistry.OperationTypes.I("MELMETRO.GOOGLEANALYTICSOPS.CLOSEHTTPCONNECTION", typeof(CloseConnectionOperation));
        }
    }
    /// <summary>
    /// Checks for an OAuth access token, then runs an AccountsListConnector request and reports
    /// success as "true".
    /// </summary>
    internal class TestConnectionOperation : ScriptBase, IOperation {
        public void Execute(ExecutionContext context) {
            // The record comes from context.vv() and is kept in the inherited Connection member so
            // the settings and the request share it.
            this.Connection = context.vv();
            OAuthSettingsWriter.ApplyOAuthSettings(context, this.Connection);
            // The token check runs after ApplyOAuthSettings. When StringHelper2.wU flags
            // oauthaccesstoken, the operation throws before any request is made.
            bool test = !StringHelper2.wU(this.Connection.CB("oauthaccesstoken"));
            if (!test) {
                throw ErrorMessages.CreateException("TestConnectionException", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.", new object[0]);
            }
            try {
                // service is set to management before the request. Any failure inside, including
                // from kC or vC, is rethrown as a TestConnectionException that keeps only the
                // original message.
                this.Connection.kz("service", "management");
                context.kC(new AccountsListConnector(), this.Connection);
                context.kP("success", "true");
                context.vC();
            }
            catch (Exception ex) {
                throw ErrorMessages.CreateException("TestConnectionException", "Connection failed: {0}", new object[] {
                            ex.Message});
            }
        }
        
        /// <summary>
        /// Fixed documentation XML naming the single success output; it reads no state.
        /// </summary>
        public string GetOperationInfo() {
            // Return an XML string that is the RSBScript documentation.
            ColumnListBuilder info = new ColumnListBuilder();
            info.CJ("<rsb:info                     desc=\'Test the connection to Google Analytics.\'>");
            info.CJ("<output name=\'success\'        desc=\'Whether the test was successful or not.\' />");
            info.CJ("</rsb:info>");
            string result = info.ToString();
            return result;
        }
    }
    
    /// <summary>
    /// Holds a snapshot switch read by PrepareContext and HasContent, and two static helpers that
    /// rebuild a map with lower-cased keys.
    /// </summary>
    internal class SnapshotHelper {
        /// <summary>
        /// False until SetUseSnapshot(true); only then do PrepareContext and HasContent take their
        /// snapshot paths.
        /// </summary>
        private bool useSnapshot = false;
        
        protected internal void SetUseSnapshot(bool value) {
            this.useSnapshot = value;
        }
        
        protected internal bool GetUseSnapshot() {
            bool result;
            result = this.useSnapshot;
            return result;
        }
        
        /// <summary>
        /// Returns a copy of the map whose keys are lower case.
        /// </summary>
        /// <param name="source">The map to copy.</param>
        /// <returns>The map with lower-case keys.</returns>
        protected internal static KeyedMap<string, ColumnListBuilder> LowerCaseKeys(KeyedMap<string, ColumnListBuilder> source) {
            KeyedMap<string, ColumnListBuilder> copy = new KeyedMap<string, ColumnListBuilder>();
            // Keys are walked with vO and vn. Two keys that differ only by case lower to the same
            // key, and the later one is passed to copy.I last.
            KeyEnumerator keys = ((KeyEnumerator)(source.p()));
            while (keys.vO()) {
                string key = ((string)(keys.vn()));
                copy.I(key.ToLower(), source.p(key));
            }
            KeyedMap<string, ColumnListBuilder> result = copy;
            return result;
        }
        
        /// <summary>
        /// Returns a copy of the map whose keys are lower case.
        /// </summary>
        /// <param name="source">The map to copy.</param>
        /// <returns>The map with lower-case keys.</returns>
        protected internal static KeyedMap<string, ItemSet<string>> LowerCaseKeys2(KeyedMap<string, ItemSet<string>> source) {
            KeyedMap<string, ItemSet<string>> copy = new KeyedMap<string, ItemSet<string>>();
            // Same walk as LowerCaseKeys, for maps whose values are string sets.
            KeyEnumerator keys = ((KeyEnumerator)(source.p()));
            while (keys.vO()) {
                string key = ((string)(keys.vn()));
                copy.I(key.ToLower(), source.p(key));
            }
            KeyedMap<string, ItemSet<string>> result = copy;
            return result;
        }
        
        /// <summary>
        /// Replaces the input with context.vv() and returns the new record. With snapshots on, the
        /// old input's vS() state is read first, because the parameter is overwritten next, and is
        /// then given to the new record through CF(true) and Ca. With snapshots off, the passed
        /// input is not read at all.
        /// </summary>
        protected internal ColumnDefinition PrepareContext(ExecutionContext context, ColumnDefinition input) {
            PersistStringReader state = null;
            ColumnDefinition result;
            bool test = !this.useSnapshot;
            if (!test) {
                state = ((PersistStringReader)(input.vS()));
            }
            input = context.vv();
            test = !this.useSnapshot;
            if (!test) {
                input.CF(true);
                input.Ca(state);
            }
            result = input;
            return result;
        }
        
        protected internal bool HasContent(ColumnDefinition input) {
            bool found = false;
            ResultCollection records;
            bool result;
            bool test = !this.useSnapshot;
            if (!test) {
                // With snapshots on, content means the ResultCollection from input.vw() has I()
                // above 0.
                records = ((ResultCollection)(input.vw()));
                test = records.I() <= 0;
                if (!test) {
                    found = true;
                }
            }
            else {
                // Without snapshots, content means input.vM() has a positive Length.
                test = input.vM().Length <= 0;
                if (!test) {
                    found = true;
                }
            }
            result = found;
            return result;
        }
    }
}
