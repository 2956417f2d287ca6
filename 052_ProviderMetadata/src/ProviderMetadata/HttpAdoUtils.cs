using System;
using System.Text.RegularExpressions;

namespace ProviderMetadata
{
    /* Represents a "$filter" URI parameter */
    internal sealed class FilterParameters : ParameterSourceBase
    {
        // maps query params (column names) to their operators
        private KeyedMap<string, string[]> operatorMap = new KeyedMap<string, string[]>();

        /// <summary>
        /// Parses a spec such as "a:&lt;,&lt;=;b" into a -&gt; ["&lt;", "&lt;="] and b -&gt; ["="].
        /// Each name may appear only once, so several operators for one name must be
        /// comma-separated in a single entry.
        /// </summary>
        internal FilterParameters(string filterValues)
        {
            // parse the filter parameter into query params and operator dictionary
            string[] operators = filterValues.Split(';');
            foreach (string filter in operators)
            {
                // Only the first two colon-separated parts are read; any text after a second colon
                // is ignored.
                string[] keyArray = filter.Split(':');
                string[] valueArray;
                // a name without operators defaults to "="
                if (keyArray.Length == 1 || keyArray.Length == 2 && StringUtil.Jf(keyArray[1]))
                {
                    valueArray = new string[] { "=" };
                }
                else
                {
                    valueArray = keyArray[1].Split(',');
                }
                // should not have duplicate columns in the parameter
                if (this.operatorMap.ContainsKey(keyArray[0]))
                    throw new ConnectorException("HttpadoUtils", "other:filter must contain a single instance of a query parameter name. If multiple operations map to that name, separate them by commas. e.g other:filter=\"param:<,<=\"");
                // Keys keep their text exactly as written, including any braces or "header-"
                // prefix, because AddCondition uses that text to decide where the value goes.
                this.operatorMap.rZ(keyArray[0], valueArray);
            }
        }

        /* Returns the query params whose operators match the specified operator. */
        public IndexedList<string> NamesMatching(string _Operator)
        {
            IndexedList<string> queryList = new IndexedList<string>();

            // A name is added once for each of its operators that matches, so it can appear more
            // than once in the result.
            foreach (string key in this.operatorMap.U())
            {
                foreach (string op in this.operatorMap.Q(key))
                {
                    if (PathUtil.o(op, _Operator))
                    {
                        queryList.Add(key);
                    }
                }
            }
            return queryList;
        }
    }

    /* Writes the "selectedcolumns" query parameter */
    internal sealed class SelectedColumnsWriter
    {
        internal static void WriteSelectedColumns(HttpRequest _dbConn, Operation _connection, ColumnSource _docProp)
        {
            if (!StringUtil.Jf(_dbConn.uu("selectedcolumns")))
            {
                ColumnSet<Column> columns = _docProp.Yr();
                string colNames = "";
                string selectedColumns = _dbConn.uu("selectedcolumns");
                if (selectedColumns.Length < 1)
                {
                    throw new ConnectorException("HttpAdoUtils", "selectedcolumns the api name of query parameter input for specifying selected columns.");
                }

                using (ColumnEnumerator<Column> it = columns.l())
                {
                    while (it.MoveNext())
                    {
                        Column oseColumn = it.Current;

                        string paramName = oseColumn.y();

                        // Attempt to grab the source column name from the API. If that is not present, the document column name is used.
                        ColumnDefinition2 colConfig = _connection.M(paramName);

                        string apiName = "";
                        if (!StringUtil.Jf(colConfig.Ys("other:apiname")))
                        {
                            apiName = colConfig.Ys("other:apiname");
                        }
                        else
                        {
                            apiName = paramName;
                        }

                        // The first name is written without a leading comma. Later names are
                        // joined with ",", for example "id,name".
                        if (colNames.Equals(""))
                        {
                            colNames = colNames + apiName;
                        }
                        else if (!StringUtil.aO(colNames, apiName, false))
                        {
                            colNames = colNames + "," + apiName;
                        }
                    }
                }
                // The "paramname#" and "paramvalue#" pair adds one query parameter, whose name
                // comes from "selectedcolumns" and whose value is the joined list.
                _dbConn.OL("paramname#", selectedColumns);
                _dbConn.OL("paramvalue#", colNames);
            }
        }
    }

    /*
	* Represents a filter of a resource. Provides methods for checking the presence of
	* a query parameter, and also maps a query parameter to its value.
	*/
    internal sealed class OperationFilterCache : ParameterSourceBase
    {
        private KeyedMap<string, FilterParameters> filters = new KeyedMap<string, FilterParameters>();
        private KeyedMap<string, FormatSpec> formats = new KeyedMap<string, FormatSpec>();

        public OperationFilterCache(ColumnDefinition2 _config)
        {
            Load(_config);
        }

        /* Resets the values of config */
        public void Reset()
        {
            this.filters.Clear();
            formats.Clear();
        }

        /* Sets new config. Mainly used when config changes (For eg, when a new input of the same column is given) */
        public void Reload(ColumnDefinition2 _config)
        {
            Load(_config);
        }

        /*
		* Checks if a column has a filter
		* @param _config Column definition
		*/
        public bool HasFilter(ColumnDefinition2 _config)
        {
            string pseudocolumnName = _config.X();

            bool exists = filters.ContainsKey(pseudocolumnName);

            return exists;
        }

        /* Attempt to read a value given a pseudocolumn name and an operator */
        public IndexedList<string> GetFilteredNames(string srcColName, string _Operator)
        {
            if (filters.ContainsKey(srcColName))
            {
                return filters.Q(srcColName).NamesMatching(_Operator);
            }
            return null;
        }

        /* Obtains the value given a pseudocolumn and a value */
        public string ResolveFormat(string srcColName, string value)
        {
            if (formats.ContainsKey(srcColName))
            {
                return formats.Q(srcColName).D(value);
            }
            return value;
        }

        private void Load(ColumnDefinition2 _config)
        {
            AddColumnConfig(_config);
        }

        private void AddColumnConfig(ColumnDefinition2 _config)
        {
            string pseudocolumnName = _config.X();

            if (!StringUtil.Jf(_config.Ys("other:filter")))
            {
                string filterOpt = _config.Ys("other:filter");

                if (!filters.ContainsKey(pseudocolumnName))
                    filters.rZ(pseudocolumnName, new FilterParameters(filterOpt));
            }
            // Repeat the same for format
            if (!StringUtil.Jf(_config.Ys("other:format")))
            {
                string formatOpt = _config.Ys("other:format");

                if (!formats.ContainsKey(pseudocolumnName))
                    formats.rZ(pseudocolumnName, new FormatSpec(formatOpt, _config.Q()));
            }
        }
    }

    /* Query filter helper class. */
    internal sealed class RequestBuilder
    {
        // Document props
        private ColumnSource documentProperties;
        private KeyedMap<string, string> conditions_reflectedElementMap;
        private KeyedMap<string, string> conditions_paramMap;
        private OperationFilterCache reflectedElementFilter;
        private Operation conn;
        private HttpRequest dbConn;
        private ContextInfo context;
        private KeyedMap<string, string> headerMap;
        private ParamList<ParamPair> paramList = new ParamList<ParamPair>();

        /*
		* Constructs a new instance and writes the filter conditions into the request.
		* @param _documentProperties Source of the columns and the filter.
		* @param _conn Operation being called.
		* @param _context Context information.
		* @param _db Request object to store the results.
		*/
        public RequestBuilder(ColumnSource _documentProperties, Operation _conn, ContextInfo _context, HttpRequest _db)
        {
            this.documentProperties = _documentProperties;
            this.context = _context;
            this.conn = _conn;
            this.dbConn = _db;

            // If any node cannot be sent, all query parameters collected so far are discarded. The
            // header map and the URI template map keep what they already hold.
            if (!ApplyFilter(_documentProperties.Yv()))
            {
                paramList.Clear();
            }

            // Defaults run after the filter. ApplyDefaults stores a pseudocolumn default only when
            // no value is recorded for that column yet, so a value taken from the filter takes
            // priority.
            ApplyDefaults(_db, _conn);
            WriteReflectedElements(_db);
            SelectedColumnsWriter.WriteSelectedColumns(_db, _conn, _documentProperties);
        }

        /* Resets the Parameter and the Header parameter lists. */
        public void Reset()
        {
            paramList.Clear();

            if (reflectedElementFilter != null)
            {
                reflectedElementFilter.Reset();
            }

            if (conditions_paramMap != null)
            {
                conditions_paramMap.Clear();
            }

            if (headerMap != null)
            {
                headerMap.Clear();
            }

            if (conditions_reflectedElementMap != null)
            {
                conditions_reflectedElementMap.Clear();
            }
        }

        public string GetMappedColumn(string _pseudocolumnName)
        {
            // Keys include braces, so callers pass the braced form, such as "{id}".
            if (conditions_paramMap != null && conditions_paramMap.ContainsKey(_pseudocolumnName))
            {
                return conditions_paramMap.Q(_pseudocolumnName);
            }
            else
            {
                return null;
            }
        }

        private void ApplyDefaults(HttpRequest _db, Operation _conn)
        {
            // 1. Gather Info from the configs

            ColumnDefinition2[] inputParams = _conn.K();
            foreach (ColumnDefinition2 config in inputParams)
            {
                if (config != null)
                {
                    string defaultValue = config.Ys("info:default");

                    if (!StringUtil.Jf(defaultValue))
                    {

                        if (!StringUtil.Jf(config.Ys("other:filter")))
                        {
                            string columnName = config.X();

                            string value = _db.uu(columnName);
                            // When the request has no value, or its value equals the default, the
                            // default is added only as a fallback. Any other request value adds
                            // nothing here.
                            if (value == null)
                            {
                                AddCondition(config, "=", defaultValue, true);
                            }
                            else if (value.Equals(defaultValue))
                            {
                                AddCondition(config, "=", value, true);
                            }
                        }

                        // Check for a pseudocolumn, if so, set parameter to the default value.
                        if (StringUtil.fG(config.Ys("other:pseudocolumn"), false))
                        {
                            // Names are normalized so the same column recorded from a filter and
                            // from a default map to one key.
                            string normalizedColName = StringUtil.fh(config.X());

                            if (conditions_reflectedElementMap == null)
                            {
                                conditions_reflectedElementMap = new KeyedMap<string, string>();
                            }

                            if (!conditions_reflectedElementMap.ContainsKey(normalizedColName))
                            {
                                conditions_reflectedElementMap.rZ(normalizedColName, defaultValue);
                            }
                        }
                    }
                }

            }
        }

        private void WriteReflectedElements(HttpRequest _db)
        {
            if (conditions_reflectedElementMap != null)
            {
                foreach (string param in conditions_reflectedElementMap.U())
                {
                    _db.OL("reflectedelementname#", param);
                    _db.OL("reflectedelementvalue#", conditions_reflectedElementMap.Q(param));
                }
            }
        }

        // turns a list into a string delimited by the specified separator
        private string Join(ParamList<string> list, string delimeter)
        {
            QueryStringBuilder sb = new QueryStringBuilder();
            int i = 0;
            using (ItemEnumerator<string> it = list.i())
            {
                while (it.MoveNext())
                {
                    string s = it.Current;
                    if (i == 0)
                    {
                        sb.gE(s);
                    }
                    else
                    {
                        sb.gE(delimeter);
                        sb.gE(s);
                    }
                    i++;
                }
            }
            return sb.ToString();
        }

        // records the value of a pseudocolumn compared with "="
        private void RecordReflectedElement(ColumnDefinition2 docCol, ResolvedParam value, ParamReference node)
        {
            if (docCol != null)
            {
                try
                {

                    // check pseudocolumn directly here
                    if (StringUtil.fG(docCol.Ys("other:pseudocolumn"), false))
                    {

                        string nodeOperator = node.n();

                        if (nodeOperator.Equals("="))
                        {
                            string normalizedColName = StringUtil.fh(docCol.X());
                            if (conditions_reflectedElementMap == null)
                            {
                                conditions_reflectedElementMap = new KeyedMap<string, string>();
                            }

                            // Saves the reflected element with the value.
                            conditions_reflectedElementMap.rZ(normalizedColName, value.tF());

                        }

                    }
                }
                catch (Exception) { }

            }
        }

        private string ResolveColumnName(Operation _conn, string colName)
        {
            bool nameMatched = false;
            // Builds the braced form, so "id" becomes "{id}". The doubled braces in the
            // interpolated string are literal braces.
            string returnColumnName = $@"{{{colName}}}";
            int fullLength = returnColumnName.Length;

            // this section converts a braced parameter reference into the name of the column whose filter uses it

            ColumnDefinition2[] docColumns = _conn.K();
            foreach (ColumnDefinition2 curDocColumn in docColumns)
            {   // locate associated column object
                string curFilter = StringUtil.fd(curDocColumn.Ys("other:filter"), "");

                // case where filter might contain the document column name
                if (!StringUtil.Jf(curFilter))
                {
                    curFilter = curFilter.Trim();

                    if (curFilter.Contains(returnColumnName))
                    {
                        int idx = curFilter.IndexOf(returnColumnName);

                        // the reference must end the filter or be followed by ":="
                        if (curFilter.Length == idx + fullLength || PathUtil.B(curFilter, idx + fullLength).Replace(" ", "").StartsWith(":="))
                        {
                            // Returns the first column whose filter refers to the name, so column
                            // order decides ties.
                            return curDocColumn.X();
                        }
                    }
                }

                if (StringUtil.fB(colName, curDocColumn.X()))
                {   // matched column name
                    nameMatched = true;
                }
            }

            // alternate case: encountered original column name; in this case pass through
            if (!nameMatched)
            {
                // Thrown when the name is neither referenced by any filter nor a column of the
                // operation.
                throw new ConnectorException("Httpadoutils", "No column mapping found for " + returnColumnName);
            }

            // The name is itself a column, so it is reported as given.
            return colName;
        }

        /*
		* Applies each filter node to the request.
		* Returns false when a condition cannot be sent to the API.
		*/
        private bool ApplyFilter(IFilterNode sourceElement)
        {
            bool singleCondition = true;

            if (sourceElement is BinaryFilterNode)
            {
                // AND operator
                BinaryFilterNode logicalAnd = (BinaryFilterNode)sourceElement;
                if (logicalAnd.B() == NodeKind.And)
                {
                    // Both sides of an AND must be sendable. Because && short-circuits, the right
                    // side is never applied once the left side fails. Any other binary kind, such
                    // as OR, returns false.
                    return ApplyFilter(logicalAnd.K()) && ApplyFilter(logicalAnd.P());
                }
                return false;
            }
            else if (sourceElement is WrapperFilterNode)
            {
                // An op inside
                WrapperFilterNode op = (WrapperFilterNode)sourceElement;
                // The wrapped node's result is ignored, so this branch always reports success.
                ApplyFilter(op.S());
            }
            else if (sourceElement is ParamReference)
            {
                // standard operator like > < ...
                ParamReference op = (ParamReference)sourceElement;
                ParamKind op1 = op.e();

                if (!IsSupportedKind(op1))
                {
                    return false;
                }

                string convName = null;
                string paramName = null;
                string value = null;
                ColumnDefinition2 docCol;

                ResolvedParam track1 = new ResolvedParam();
                ResolvedParam track2 = new ResolvedParam();
                bool status = ConnectionHelper.g(op, track1, track2, conn, op1, "");

                if (!status)
                {
                    // A comparison the resolver cannot handle adds no parameter but still counts
                    // as sendable.
                    return true;
                }

                if (track1.A == ConnectionHelper.ResolverKind.SourceColumn || track1.A == ConnectionHelper.ResolverKind.FunctionSourceColumn)
                {
                    // both sides are columns
                    if (track2.A == ConnectionHelper.ResolverKind.SourceColumn || track2.A == ConnectionHelper.ResolverKind.FunctionSourceColumn)
                    {
                        // A column compared with another column produces no request parameter.
                        return true;
                    }

                    convName = track1.h;
                    docCol = ConnectionHelper.K(convName, conn);

                    // Only "=" comparisons on pseudocolumns are recorded. A later "=" on the same
                    // column overwrites the earlier value.
                    RecordReflectedElement(docCol, track2, op);

                    // handle RHS
                    if (track2.A == ConnectionHelper.ResolverKind.MultiColumn)
                    {
                        // The column's "inDelimiter" decides how an IN list is sent. With no
                        // delimiter set it is ",", and "multi" repeats the parameter once per
                        // item.
                        string delim = StringUtil.fd(docCol.Ys("inDelimiter"), ",");

                        if (delim.Equals("multi"))
                        {
                            // col in (207, 222) => col=207&col=222
                            paramName = op.n();
                            using (ItemEnumerator<string> it = track2.tI().i())
                            {
                                while (it.MoveNext())
                                {
                                    string item = it.Current;
                                    AddCondition(docCol, paramName, item);
                                }
                            }
                            // Each item has already been added on its own, so the single
                            // AddCondition at the end is skipped.
                            singleCondition = false;
                        }
                        else
                        {
                            // col in (207, 222) => col=207,222
                            value = Join(track2.tI(), delim);
                        }
                    }
                    else
                    {
                        value = track2.h;
                    }
                }
                else
                {
                    // RHS could be pseudocolumn
                    if (track2.A != ConnectionHelper.ResolverKind.SourceColumn && track2.A != ConnectionHelper.ResolverKind.FunctionSourceColumn)
                    {
                        // Neither side is a column, so there is nothing to map to a parameter.
                        return true;
                    }

                    convName = track2.h;
                    docCol = ConnectionHelper.K(convName, conn);

                    RecordReflectedElement(docCol, track1, op);

                    // handle reverse RHS
                    if (track1.A == ConnectionHelper.ResolverKind.MultiColumn)
                    {
                        string delim = StringUtil.fd(docCol.Ys("inDelimiter"), ",");

                        if (delim.Equals("multi"))
                        {
                            paramName = op.n();
                            using (ItemEnumerator<string> it = track1.tI().i())
                            {
                                while (it.MoveNext())
                                {
                                    string item = it.Current;
                                    AddCondition(docCol, paramName, item);
                                }
                            }
                            singleCondition = false;
                        }
                        else
                        {
                            value = Join(track1.tI(), delim);
                        }
                    }
                    else
                    {
                        value = track1.h;
                    }
                }

                // set value inside
                if (singleCondition)
                {
                    // The operator text is passed as paramName. AddCondition uses it to find every
                    // filter name that lists this operator.
                    paramName = op.n();
                    AddCondition(docCol, paramName, value);
                }
            }
            return true;
        }

        private void AddCondition(ColumnDefinition2 docCol, string paramName, string paramValue)
        {
            AddCondition(docCol, paramName, paramValue, false);
        }

        private void AddCondition(ColumnDefinition2 docCol, string paramName, string paramValue, bool onlyAddReflectedCondition)
        {

            IndexedList<string> srcColsContainingOp;

            if (reflectedElementFilter == null)
            {
                // The first column seen creates the cache. Later columns are added through Reload,
                // which never replaces entries that are already cached.
                reflectedElementFilter = new OperationFilterCache(docCol);
            }
            else
            {
                // This is used for defaults: when the request already holds the default value, it
                // is added only if no filter is cached for this column yet.
                if (onlyAddReflectedCondition && reflectedElementFilter.HasFilter(docCol))
                {
                    return;
                }

                reflectedElementFilter.Reload(docCol);
            }

            // "!=" is sent as "<>"
            if (paramName.Equals("!="))
            {
                // Filter specs must list "<>" rather than "!=" for not-equal comparisons to match.
                paramName = "<>";
            }

            /* Gets all names in the filter that use the operator */
            srcColsContainingOp = reflectedElementFilter.GetFilteredNames(docCol.X(), paramName);

            // When the column has an "other:format", the value is converted before it is stored.
            // Otherwise it passes through unchanged.
            paramValue = reflectedElementFilter.ResolveFormat(docCol.X(), paramValue);

            if (srcColsContainingOp != null && srcColsContainingOp.P() > 0)
            {
                foreach (string item in srcColsContainingOp)
                {
                    // Routing rule: a braced name goes to the URI template map, a "header-" name
                    // becomes a header, and anything else becomes a query parameter.
                    if (item.StartsWith("{") && item.EndsWith("}"))
                    {
                        if (conditions_paramMap == null)
                        {
                            conditions_paramMap = new KeyedMap<string, string>();
                        }
                        // The key keeps its braces, for example "{id}", so it matches the text
                        // found in the URI template. A later value for the same key replaces the
                        // earlier one.
                        conditions_paramMap.rZ(item, paramValue);
                    }
                    else if (item.StartsWith("header-"))
                    {
                        // Trim header- prefix
                        if (headerMap == null)
                        {
                            headerMap = new KeyedMap<string, string>();
                        }
                        // Skips the 7 characters of "header-", so "header-X-Key" becomes a header
                        // named "X-Key".
                        headerMap.rZ(PathUtil.B(item, 7), paramValue);
                    }
                    else
                    {
                        // Query parameters are a list, so repeated names are kept. The "multi" IN
                        // form relies on this.
                        paramList.Add(new ParamPair(item, paramValue));
                    }
                }
            }
        }

        private static bool IsSupportedKind(ParamKind kind)
        {
            return kind == ParamKind.LessThan
                || kind == ParamKind.In
                || kind == ParamKind.IsNull
                || kind == ParamKind.IsNotNull
                || kind == ParamKind.GreaterThan
                || kind == ParamKind.NotEqual
                || kind == ParamKind.Like
                || kind == ParamKind.NotLike
                || kind == ParamKind.LessThanOrEqual
                || kind == ParamKind.Equal
                || kind == ParamKind.GreaterThanOrEqual;
        }

        /*
		* Writes the collected query parameters into the request.
		* @param conn Request object that is used to store the results.
		*/
        public void WriteParams(HttpRequest conn)
        {
            using (ItemEnumerator<ParamPair> it = paramList.i())
            {
                while (it.MoveNext())
                {
                    ParamPair item = it.Current;
                    conn.OL("paramname#", item.w);
                    conn.OL("paramvalue#", item.l);
                }
            }
        }

        // Writes the collected headers into the request
        public void WriteHeaders(HttpRequest conn)
        {
            if (headerMap != null)
            {
                foreach (string item in headerMap.U())
                {
                    conn.OL("header:name#", item);
                    conn.OL("header:value#", headerMap.Q(item));
                }
            }
        }

        // Replace URL with supplied arguments
        public void SubstituteUriTemplates(HttpRequest conn, Operation _parent)
        {
            // Each uri entry is rewritten separately and stored back at the same index.
            for (int i = 0; i < conn.ug("uri"); i++)
            {
                string url = conn.Oq("uri", i);

                // regex used to parse out { }
                Regex regex = new Regex("(\\{.*?\\})");

                foreach (Match match in regex.Matches(url))
                {
                    string _m = match.ToString();
                    // strips the surrounding braces
                    string paramSpecified = PathUtil.J(_m, 1, _m.Length - 1);

                    // The match includes both braces, so length 2 means "{}".
                    if (_m.Length == 2)
                    {
                        throw new ConnectorException("HttpAdoUtils", "Invalid URI: cannot contain empty braces {}");
                    }

                    try
                    {
                        // Values from filter conditions take priority over a value set directly on
                        // the request under the bare name.
                        string replacementValue = GetMappedColumn(_m);
                        // Find matching query parameter
                        if (replacementValue != null)
                        {
                            url = url.Replace(_m, StringUtil.JP(replacementValue));
                        }
                        else if (!StringUtil.Jf(conn.uu(paramSpecified)))
                        {
                            // build out the correct url
                            url = url.Replace(_m, StringUtil.JP(conn.uu(paramSpecified)));
                        }
                        else
                        {
                            // This exception is caught just below and rethrown with the same
                            // message.
                            throw new ConnectorException("HttpAdoUtils", $@"The parameter {ResolveColumnName(_parent, paramSpecified)} is required to be set for this operation.");
                        }
                    }
                    catch (Exception e)
                    {
                        // Every failure, including the missing-parameter error above, reaches the
                        // caller as a ConnectorException.
                        throw new ConnectorException("HttpAdoUtils", e.Message, e);
                    }
                }
                conn.su("uri", url, i);
            }
        }
    }

    /* Sets paging parameters given a "other:paging*" parameters */
    internal class PagingHelper
    {
        /* Stores paging information such as current page etc */
        private PagingInfo pagingData;

        /*
		* Reads the last page values from the context, when present, and sets up the paging information.
		* @param conn Request object.
		* @param _odh Paging context.
		*/
        public PagingHelper(HttpRequest conn, IPagingContext _odh)
        {
            if (conn != null)
            {
                // Both stay 0 when the context holds no PagingInfo2, so paging starts fresh.
                int lastpage = 0;
                int last_page_max = 0;

                // Gathers last_page and last_page_max values for offset paging (if present)
                ColumnSource resource = _odh == null ? null : _odh.Yg();
                if (resource is PagingInfo2)
                {
                    PagingInfo2 http_res = (PagingInfo2)resource;
                    lastpage = http_res.l();
                    last_page_max = http_res.K();
                }

                // pagingData stays null when no request was given, and every other method then
                // does nothing or returns false.
                pagingData = new PagingInfo(conn, lastpage, last_page_max);
            }
        }

        /* Simplest version of SetPagingParams. */
        public void ApplyInput(HttpRequest conn, ActionContext _rows)
        {
            ApplyPagingParams(conn, _rows, false);
        }

        /*
		* An overload of ApplyInput that accepts an additional parameter called "extraParam".
		*/
        public void ApplyPagingParams(HttpRequest conn, ActionContext _rows, bool extraParam)
        {
            if (pagingData != null && conn != null && _rows != null)
            {
                // Nothing happens unless paging is configured with a mode above 0. The order
                // matters: the next value is read from the rows, the response mappings are added,
                // and only then is the next request set up.
                if (pagingData.GetPagingMode() > 0)
                {
                    pagingData.ReadNextValue(_rows);
                    pagingData.AddResponseMappings(conn, extraParam);
                    pagingData.ApplyNextRequest(conn);
                }
            }
        }

        /*
		* Updates the inner pagingData object once a request is done.
		*/
        public void Finish(HttpRequest conn)
        {
            if (pagingData != null)
            {
                pagingData.UpdateNextOffset(conn);
            }
        }

        /*
		* A version of SetPagingParams that takes the response mappings from another request.
		* @param conn The current request object.
		* @param _rows The current context.
		* @param _conn The other request object.
		*/
        public void ApplyTokenInput(HttpRequest conn, ActionContext _rows, bool extraParam, HttpRequest _conn)
        {
            if (pagingData != null)
            {
                int pagingType = this.pagingData.GetPagingMode();
                // only tokenized paging is supported
                if (pagingType != 2)
                {
                    throw new ConnectorException("HttpAdoPager", "SetPagingParams with both input and _input need only be called for TOKEN type");
                }

                this.pagingData.ReadNextValue(_rows);
                this.pagingData.AddResponseMappings(_conn, extraParam);
                this.pagingData.ApplyNextRequest(conn);
            }
        }


        public bool HasMorePages(HttpRequest conn)
        {
            if (pagingData != null)
            {
                return pagingData.P(conn);
            }
            // With no paging data, a single page is assumed.
            return false;
        }
    }
}
