/*
 * Turns a parsed SELECT into a REST request URI. Filters pushed down through VisitExpression and
 * IsFilterSupported build the q text in _requestQuery, and AddOrderBy builds orderBy.
 * InitializeRequestUri then combines the table's URI template, these texts, and a field list or
 * count request. Because it reads both builders, filters and ordering must be pushed before it
 * runs. Child tables skip filtering, ordering and field selection and request the parent with
 * expand instead. The count flag, the count alias and the since-modified flag are exposed
 * afterwards.
 */
using EvdeFen.ODBCStream.Base;
using System;
using System.Text;

internal class RestApiOperation : BaseOperation
{
    /// <summary>
    /// Terms end with a space. VisitExpression joins them with and or or.
    /// </summary>
    private readonly StringBuilder _requestQuery = new StringBuilder();
    private readonly StringBuilder _orderBy = new StringBuilder();
    /// <summary>
    /// Set once an equality filter on a since-modified column has been pushed. It is never cleared.
    /// </summary>
    private bool _isSinceModifiedSatisfied = false;
    private bool _isCountQuery = false;
    private string _countAlias = "";

    public RestApiOperation(Request request, DataformatService dataformatService) : base(request, dataformatService)
    {
    }

    protected internal override void InitializeRequestUri()
    {
        // URI template is stored under other: plus the lower-cased operation name. It may hold
        // several semicolon-separated pieces, which are split before BuildUri.
        _requestUri = _tableAttributes["other:" + Utils.GetOperationName(_operationType).ToLower()];
        if (StringUtils.IsNullOrEmpty(_requestUri))
        {
            throw ErrorBuilder.Create("400", "This Operation is not supported.", new object[0]);
        }
        AddParameter("onlyData", "true");

        // Only top-level tables, with no parent-table attribute, send q, orderBy, fields or a
        // count.
        if (StringUtils.IsNullOrEmpty(_tableAttributes[RestApiSharedInstance.ParentTable]))
        {
            if (_requestQuery.Length != 0)
            {
                AddParameter("q", _requestQuery.ToString());
            }
            if (_orderBy.Length != 0)
            {
                AddParameter("orderBy", _orderBy.ToString());
            }

            ItemList<SelectColumn> columns = _query.GetColumns();
            // A single COUNT aggregate asks for totals with one row. For example, SELECT COUNT(*)
            // AS n gives totalResults=true and limit=1, and keeps n as _countAlias.
            if (columns.Size() == 1 && columns.Get(0) is AggregateColumn && StringUtils.EqualsIgnoreCase("Count", columns.Get(0).GetName()))
            {
                _isCountQuery = true;
                AddParameter("totalResults", "true");
                AddParameter("limit", "1");
                _countAlias = columns.Get(0).GetAlias();
            }
            else if ((columns.Size() == 1 && !StringUtils.EqualsIgnoreCase(columns.Get(0).GetName(), "*")) || columns.Size() > 1)
            {
                StringBuilder fields = new StringBuilder();
                for (int index = 0; index < columns.Size(); index++)
                {
                    fields.Append(_tableSchema.GetColumnAttribute(columns.Get(index).GetName(), "other:internalname"));
                    fields.Append(",");
                }
                // Drops the trailing comma. At least one name was appended, so the builder is
                // never empty here.
                fields.Length = fields.Length - 1;
                AddParameter("fields", fields.ToString());
            }
        }
        else
        {
            // Child tables request the parent resource with the child collection named for
            // expansion.
            AddParameter("expand", _tableAttributes[RestApiSharedInstance.ChildApiName]);
        }

        // After BuildUri assembles the URI, every %20 is replaced with +.
        _requestUri = StringUtils.Replace(BaseOperation.BuildUri(_parameters, StringUtils.Split(_requestUri, ";"), false, false, true, true, true), "%20", "+");
    }


    /// <summary>
    /// Pushes a filter only when it is not excluded, the column's supported-operators attribute
    /// allows opr, and the column is marked filterable, which defaults to false. A supported filter
    /// is appended to q as part of this check, so each call adds one term.
    /// </summary>
    public override bool IsFilterSupported(FilterSqlOperator opr, Row aEntity, Row filter, bool isExcludedExpression)
    {
        bool isSupportedUriHereEquals = isExcludedExpression == false
            && Utils.IsOperatorSupported(aEntity.Select["other:supportedoperators"], opr)
            && StringUtils.ToBoolean(aEntity.Select[RestApiSharedInstance.Filterable], false);

        if (isSupportedUriHereEquals)
            UriHereEqualsExpression(opr, aEntity, filter);

        return isSupportedUriHereEquals;
    }

    private void UriHereEqualsExpression(FilterSqlOperator opr, Row aEntity, Row filter)
    {
        string filterName = aEntity.Select["other:internalname"];
        string value = filter.Value;

        // Data type 6 values are parsed as dates and reformatted to DateTimeFormat before being
        // quoted.
        if (aEntity.Select.DataType == 6)
        {
            value = JSONFormatter.ParseDate(value, false, true).Format(RestApiSharedInstance.DateTimeFormat);
        }

        if (!_isSinceModifiedSatisfied
        && opr == FilterSqlOperator.Equal
        && aEntity.Select.IsSinceModified())
        {
            _isSinceModifiedSatisfied = true;
        }

        if (opr == FilterSqlOperator.Equal || opr == FilterSqlOperator.LessThan || opr == FilterSqlOperator.GreaterThan || opr == FilterSqlOperator.LessThanEquals || opr == FilterSqlOperator.GreaterThanEquals || opr == FilterSqlOperator.NotEqual)
        {
            // Data types 16, 6 and 5 are quoted with single quotes doubled, so the value O'Brien
            // becomes 'O''Brien'. Other types are written bare.
            if (aEntity.Select.DataType == 16 || aEntity.Select.DataType == 6 || aEntity.Select.DataType == 5)
            {
                _requestQuery.Append(filterName).Append(opr.GetValue()).Append("'").Append(EscapeLiteral(value)).Append("' ");
            }
            else
            {
                _requestQuery.Append(filterName).Append(opr.GetValue()).Append(value).Append(" ");
            }
        }
        else if (opr == FilterSqlOperator.Like)
        {
            _requestQuery.Append(filterName).Append(" like '").Append(EscapeLiteral(value)).Append("' ");
        }
        else if (opr == FilterSqlOperator.In || opr == FilterSqlOperator.NotIn)
        {
            int count = 0;

            // Operator name, with underscores turned into spaces, comes before a parenthesised,
            // comma-separated list. The list is quoted by the same data-type rule.
            _requestQuery.Append(filterName).Append(" " + StringUtils.Replace(opr + " ", "_", " ")).Append("(");
            foreach (string valueInIn in filter.Values)
            {
                if (count != 0)
                {
                    _requestQuery.Append(",");
                }
                if (aEntity.Select.DataType == 16 || aEntity.Select.DataType == 6 || aEntity.Select.DataType == 5)
                {
                    _requestQuery.Append("'").Append(EscapeLiteral(valueInIn)).Append("'");
                }
                else
                {
                    _requestQuery.Append(valueInIn);
                }
                count++;
            }
            _requestQuery.Append(")");
        }
        else if (opr == FilterSqlOperator.IsNot || opr == FilterSqlOperator.Is)
        {
            // A null value is written as the word null. For example, Is with a null value appends
            // the column name, then is null.
            string separatedValue = (value == null ? "null" : value);
            if (opr == FilterSqlOperator.Is)
            {
                _requestQuery.Append(filterName).Append(" is ").Append(separatedValue).Append(" ");
            }
            else
            {
                _requestQuery.Append(filterName).Append(" is not ").Append(separatedValue).Append(" ");
            }
        }
    }

    #region VisitExpression

    /// <summary>
    /// Walks And/Or trees. The connector is appended after a pushed left side and removed again if
    /// the right side pushes nothing, so q never ends with a dangling connector.
    /// </summary>
    public override bool VisitExpression(IExpression expression, ParameterList<QueryParameter> parameters, bool isOrExpression)
    {
        if (expression is BinaryExpression)
        {
            BinaryExpression binaryExpression = (BinaryExpression)expression;
            FilterExpressionType kind = binaryExpression.Kind;
            ParameterList<QueryParameter> leftParameters = new ParameterList<QueryParameter>();
            bool isLeftConsumbale = false;
            bool isRightConsumbale = false;

            if (kind == FilterExpressionType.And || kind == FilterExpressionType.Or)
            {
                // Kept so that an OR which cannot be pushed as a whole can be removed completely.
                int startLength = _requestQuery.Length;
                string exprStr = null;
                isLeftConsumbale = VisitExpression(binaryExpression.Left, leftParameters, isOrExpression);
                if (isLeftConsumbale)
                {
                    exprStr = kind == FilterExpressionType.And ? "and" : "or";
                    if (_requestQuery.Length != 0)
                    {
                        _requestQuery.Append(kind == FilterExpressionType.And ? " and " : " or ");
                    }
                }
                int connectorEnd = _requestQuery.Length;
                isRightConsumbale = VisitExpression(binaryExpression.Right, parameters, isOrExpression);
                // The right side added nothing, so the connector just appended is cut off. For
                // example, and gives 3 + 2 spaces = 5 characters.
                if (isLeftConsumbale && !isRightConsumbale && _requestQuery.Length == connectorEnd)
                {
                    _requestQuery.Length -= (exprStr.Length + 2);
                }
                // Pushing only one half of an OR would narrow the results, so q rolls back to its
                // start unless both sides were pushed.
                if (kind == FilterExpressionType.Or && !(isLeftConsumbale && isRightConsumbale))
                {
                    _requestQuery.Length = startLength;
                }
            }
            // True only when both sides were pushed. For And, a pushed side stays in q even when
            // the result is false. Binary kinds other than And or Or return false without touching
            // q.
            return isRightConsumbale && isLeftConsumbale;
        }
        return base.VisitExpression(expression, parameters, isOrExpression);
    }

    #endregion

    public override bool AddOrderBy(OrderByItem orderByItem)
    {
        try
        {
            if (StringUtils.IsNullOrEmpty(_tableAttributes[RestApiSharedInstance.ParentTable]))
            {
                // An unknown column raises ProviderException, and the order is then not pushed.
                string columnName = _tableSchema.GetColumn(orderByItem.GetColumnName())["other:internalname"];
                if (_orderBy.Length > 0)
                {
                    _orderBy.Append(",");
                }
                // Each item is written as internalname:direction, with the direction lower-cased,
                // and items are comma-joined.
                _orderBy.Append(columnName).Append(":").Append(StringUtils.ToLowerCase(orderByItem.GetDirection().ToString()));
                return true;
            }
        }
        catch (ProviderException)
        {
            return false;
        }
        // Child tables never take ordering.
        return false;
    }

    public bool IsSinceModifiedSatisfied()
    {
        return _isSinceModifiedSatisfied;
    }

    public bool IsCountQuery()
    {
        return _isCountQuery;
    }

    public string GetCountAlias()
    {
        return _countAlias;
    }

    private static string EscapeLiteral(string value)
    {
        // Doubling quotes keeps the value inside its quoted literal. A null value is returned
        // unchanged.
        return value == null ? value : value.Replace("'", "''");
    }

    protected internal void AddParameter(string name, string value)
    {
        _parameters.Set(name, new QueryParameter(name, value, FilterSqlOperator.Equal, new ParameterValue(name, value)));
    }
}
