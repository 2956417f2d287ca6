/*
 * Turns parsed queries into SharePoint CAML text and decides which filters run on the server and
 * which run on the client. CamlQueryBuilder picks its output from the request format string:
 * either a <Query> element holding Where and OrderBy, or a comma-separated list of column names.
 * BuildFilterCaml walks And/Or trees recursively and returns null for any comparison it cannot
 * express, so a parent node can fall back to the side that remains. ListViewFilter marks each
 * expression as server- or client-side, and IsAllowedExpression reads flags that Prepare resets
 * for each query. ListItemQueryRewriter splits an IN filter on a related list's key column into
 * one cloned statement per value, using LookupNodeRewriter to turn the IN into an equality.
 */
using System; 

namespace SharePointConnector {
/// <summary>
/// Builds CAML fragments from query descriptors using table metadata, which maps the names the
/// caller uses to SharePoint internal column names.
/// </summary>
internal class CamlQueryBuilder : QueryFormatter
        {
            #region Methods to Generate CAML for SharePoint

            /// <summary>
            /// Generate CAML to be used in a SharePoint Query
            /// </summary>
            /// <param name="queryType">Type of Query, determines the format for the request</param>
            /// <param name="query">The query containing the query elements</param>
            /// <param name="tableMetadata">Metadata to map filter columns to their "InternalColumnNames". </param>
            /// <param name="edition">The SharePoint edition, e.g. "online".</param>
            /// <param name="requireFilter">If specified an always-true filter is used when the query has no filter.</param>
            /// <param name="defaultOrder">If specified the rows are sorted by ID when no order is given.</param>
            /// <param name="omitAllColumns">True if "*" should not be expanded into all columns.</param>
            /// <returns>A valid CAML as required by SharePoint. </returns>
            public String BuildViewQuery(String queryType, QueryDescriptor query, RowArray tableMetadata, String edition, Boolean requireFilter, Boolean defaultOrder, Boolean omitAllColumns)
            {
                // The format names are compared ordinal and case-insensitive. "CAMLQuery" yields a
                // <Query> element, "SPSelectColumns" yields a column list, and any other value
                // yields an empty string.
                if (StringUtil.OrdinalEqualsIgnoreCase(queryType, GetRequestFormat))
                {
                    // Both strings start empty so they can be concatenated without null checks,
                    // and a Where or OrderBy is only added when it has content.
                    String order = "";
                    String where = "";
                    String filter = null;

                    // With a null query neither Where nor OrderBy is built, so control reaches the
                    // final return of an empty string.
                    if (query != null) //Test for Where Clause
                    {
                        if (query.GetFilter() == null)
                        {
                             // CamlTrue is an IsNotNull test on the ID field. It gives SharePoint
                             // a Where clause even when the caller sent no filter.
                             filter = (requireFilter ? CamlTrue : null);
                        }
                        else
                        {
                             // A null result means the filter cannot be expressed in CAML, so no
                             // Where is emitted and the server returns rows unfiltered.
                             filter = BuildFilterCaml(query, query.GetFilter(), tableMetadata, edition);
                        }
                    }

                    if (!ODataHelper.IsNullOrEmpty(filter))
                    {
                        where = ODataHelper.Format("<Where>{0}</Where>", filter.ToString());
                    }

                    // Order by the sort items of the query
                    if (query != null && query.GetOrderBy() != null)
                    {
                        // The default ID order is applied only inside this block. A query whose
                        // order-by collection is null gets no OrderBy, even when defaultOrder is
                        // true.
                        ColumnSet<QueryItem> sortItems = query.GetOrderBy();
                        foreach (QueryItem sortItem in sortItems)
                        {
                            // Only plain column references can be sorted. Expression sort items
                            // are skipped without an error.
                            if ((sortItem.GetExpression() is DocumentNode))
                            {
                                String columnName = ((DocumentNode)sortItem.GetExpression()).GetName();
                                // Sort columns missing from the metadata are dropped. For a known
                                // column the internal name is used; for example, a descending sort
                                // on a column whose internal name is Title gives <FieldRef
                                // Name='Title' Ascending='False'/>.
                                ColumnDefinition column = tableMetadata.GetColumn(columnName);
                                if (column != null)
                                {
                                    columnName = column.GetAttribute("internalcolumnname");
                                    order += ODataHelper.Format("<FieldRef Name='{0}' Ascending='{1}'/>", columnName, (sortItem.GetSortOrder() == SortDirection.Ascending ? "True" : "False"));
                                }
                            }
                        }
                        // When none of the sort items resolved to a known column, the ID ordering
                        // is used instead if either flag is set.
                        if (!ODataHelper.IsNullOrEmpty(order))
                        {
                            order = "<OrderBy>" + order + "</OrderBy>";
                        }
                        else if (requireFilter || defaultOrder)
                        {
                            order = CamlDefaultOrderBy;
                        }
                        else
                        {
                            order = "";
                        }
                    }

                    // When there is neither a Where nor an OrderBy, execution falls through to the
                    // last return, so the caller gets an empty string rather than an empty <Query>
                    // element.
                    if (where.Length > 0 || order.Length > 0)
                    {
                        return "<Query>" + where + order + "</Query>";
                    }
                }
                else if (StringUtil.OrdinalEqualsIgnoreCase(queryType, SelectColumns))
                {
                    // Builds a comma-separated list of column names for the selected columns.
                    TextBuffer columns = new TextBuffer();

                    // A value of * selects all columns
                    if (query != null && query.GetColumns() != null)
                    {
                        ColumnSet<ColumnInfo> selected = query.GetColumns();
                        // The "*" check looks only at the first selected entry.
                        if (selected.Get(0).Equals("*"))
                        {
                            // When omitAllColumns is set, "*" produces an empty list instead of
                            // every column.
                            if (!omitAllColumns)
                            {
                                // Add all of the Columns from the Metadata
                                Int32 count = tableMetadata.GetColumnCount();
                                for (Int32 index = 0; index < count; ++index)
                                {
                                    ColumnDefinition column = tableMetadata.GetColumnAt(index);
                                    // A comma is written only before the second and later names;
                                    // for example, columns A, B and C give "A,B,C".
                                    if (columns.Length() > 0)
                                    {
                                        columns.Append(",");
                                    }
                                    // GetColumnName chooses between the internal name, the
                                    // other:internalname attribute and the key.
                                    columns.Append(GetColumnName(column));
                                }
                            }
                        }
                        else
                        {
                            foreach (ColumnInfo selectedColumn in selected)
                            {
                                String columnName = selectedColumn.GetName();
                                // An unknown column gives a null definition here and is left
                                // out of the list.
                                ColumnDefinition column = tableMetadata.GetColumn(columnName);
                                if (column == null)
                                {
                                    continue;
                                }
                                if (columns.Length() > 0)
                                {
                                    columns.Append(",");
                                }
                                columns.Append(GetColumnName(column));
                            }
                        }
                    }
                    // The result can be empty when there are no selected columns or none of them
                    // are found in the metadata.
                    return columns.ToString();
                }
                else
                {
                    return "";
                }
                // Reached from the CAML branch when it produced neither a Where nor an OrderBy.
                return "";
            }

            /// <summary>
            /// Generate a CAML expression from the supplied filter
            /// </summary>
            /// <param name="statement">The statement used to resolve the filter columns</param>
            /// <param name="filter">An Expression to be processed</param>
            /// <param name="tableMetadata">Metadata to map filter columns to their "InternalColumnNames". </param>
            /// <param name="edition">The SharePoint edition, e.g. "online".</param>
            /// <returns>A valid CAML as required by SharePoint, or null if the filter cannot be sent. </returns>
            public static String BuildFilterCaml(ODataStatement statement, ExpressionNode filter, RowArray tableMetadata, String edition)
            {
                // A single comparison becomes one CAML element. Any case that cannot be expressed
                // returns null instead of throwing, so the And/Or handling below can drop it. The
                // exception is a column missing from the metadata, which throws.
                if (filter is ComparisonNode)
                {
                    ComparisonNode comparison = (ComparisonNode)filter;

                    #region Verify Comparison is a valid SharePoint construct within a filter
                    // Only column-versus-constant or column-versus-list comparisons are accepted,
                    // with the column on either side.
                    if (!IsColumnComparison(comparison))
                    {
                        return null;
                    }
                    #endregion

                    DocumentNode columnNode = GetColumn(comparison);
                    // The resolved name is used only when the statement resolves the column to a
                    // DocumentNode. Otherwise the name as written in the filter is kept.
                    ColumnInfo resolved = statement.ResolveColumn(columnNode.GetTable(), columnNode.GetName());
                    String column = (resolved is DocumentNode) ? resolved.GetName() : columnNode.GetName();

                    // The pseudo column list is read from provider settings on every call and
                    // compared ignoring case. A comparison on a pseudo column is never sent to the
                    // server.
                    String[] pseudoColumns = ConnectorRegistry.ProviderSettings.GetStringList(ExpandFlag.PseudoColumns, new String[0]);
                    for (Int32 index = 0; index < pseudoColumns.Length; index++)
                    {
                        if (ODataHelper.EqualsIgnoreCase(column, pseudoColumns[index]))
                        {
                            return null;
                        }
                    }

                    String dataSourceType = "";
                    // A column that is not in the metadata, or a null metadata table, aborts the
                    // whole query with an exception rather than returning null.
                    if (tableMetadata != null && tableMetadata.IndexOf(column, column) != -1)
                    {
                        ColumnDefinition definition = tableMetadata.GetColumn(column);
                        // The internal column name falls back to the resolved name when the
                        // attribute is empty. The data source type then decides how values are
                        // formatted.
                        column = ODataHelper.DefaultIfEmpty(definition.GetAttribute("internalcolumnname"), column);
                        dataSourceType = definition.GetAttribute("other:dataSourceDataType");
                    }
                    else
                    {
                        throw ErrorFactory.Create("SharePointException", "The {0} column is not found.", new Object[] { column });
                    }
                    // A missing data source type is treated as "text". Lowercasing lets the later
                    // checks match "datetime" and "boolean" exactly.
                    String dataType = ODataHelper.IsNullOrEmpty(dataSourceType) ? "text" : dataSourceType.ToLower();
                    if (dataType.StartsWith("calculated"))
                    {
                        if (dataType.Contains("(") && dataType.EndsWith(")"))
                        {
                            // "calculated(x)" is reduced to the type in the brackets. This runs
                            // before FormatValue, so values are formatted as x.
                            dataType = StringUtil.SubString(dataType, dataType.IndexOf("(") + 1, dataType.IndexOf(")"));
                        }
                        else // the calculated data type is not specified.
                        {
                            // "Calculated" keeps its capital letter and matches neither "datetime"
                            // nor "boolean", so its values are XML-escaped like text.
                            dataType = "Calculated";
                        }
                    }

                    ComparisonOperator op = comparison.GetOperator();
                    ColumnList<String> values = new ColumnList<String>();
                    // For IN, every list item is formatted. If any item is not a constant,
                    // GetConstants returns null and the whole comparison is treated as unsendable.
                    if (op == ComparisonOperator.In)
                    {
                        LiteralValue[] constants = GetConstants(comparison);
                        if (constants == null)
                        {
                            return null;
                        }

                        for (Int32 index = 0; index < constants.Length; index++)
                        {
                            // Values are rendered with the invariant culture, so the text of
                            // numbers and dates does not depend on the thread's culture.
                            values.Add(FormatValue(op, dataType, constants[index].GetText("", System.Globalization.CultureInfo.InvariantCulture)));
                        }
                    }
                    else
                    {
                        LiteralValue constant = GetConstant(comparison);
                        if (constant == null)
                        {
                            return null;
                        }

                        // A NULL literal adds no value. The values list stays empty, which suits
                        // IsNull and IsNotNull, since those elements carry no Value.
                        if (constant.GetLiteralType() != LiteralType.Null) // value is not NULL.
                        {
                            values.Add(FormatValue(op, dataType, constant.GetText("", System.Globalization.CultureInfo.InvariantCulture)));
                        }
                    }

                    // A null search type, such as a Like pattern with a leading % only, makes the
                    // comparison unsendable.
                    String searchType = DetectSearchType(comparison);
                    if (searchType == null)
                    {
                        return null;
                    }
                    return BuildComparison(column, dataType, searchType, values, edition);
                }

                #region handled And/Or filters.
                // And/Or nodes are built by recursing into both children and combining their CAML.
                if (filter is BinaryFilterNode)
                {
                    BinaryFilterNode combined = (BinaryFilterNode)filter;
                    Boolean wrap = true;

                    // Wrapping is turned off when either child is a queryoptions or viewid
                    // comparison, or when the operator is None. In that case the children's CAML
                    // is returned without an enclosing And/Or tag.
                    if ((combined.GetRight() is ComparisonNode &&
                        (((ComparisonNode)combined.GetRight()).GetLeftName().ToLower().Equals("queryoptions") ||
                         ((ComparisonNode)combined.GetRight()).GetLeftName().ToLower().Equals("viewid"))) ||
                       (combined.GetLeft() is ComparisonNode &&
                        (((ComparisonNode)combined.GetLeft()).GetLeftName().ToLower().Equals("queryoptions") ||
                         ((ComparisonNode)combined.GetLeft()).GetLeftName().ToLower().Equals("viewid"))) ||
                      combined.GetOperator() == LogicalOperator.None)
                    {
                        wrap = false;
                    }

                    // Each side stays null when it is a queryoptions comparison, which is skipped
                    // entirely, or when its CAML cannot be built. A viewid comparison is still
                    // built.
                    String left = null;
                    String right = null;

                    // Don't add the query options - they alter behavior.
                    if (combined.GetLeft() is ComparisonNode && ((ComparisonNode)combined.GetLeft()).GetLeftName().ToLower().Equals("queryoptions"))
                    {
                        // Ignore this column
                    }
                    else
                    {
                        left = BuildFilterCaml(statement, combined.GetLeft(), tableMetadata, edition);
                    }

                    if (combined.GetRight() is ComparisonNode && ((ComparisonNode)combined.GetRight()).GetLeftName().ToLower().Equals("queryoptions"))
                    {
                        // Ignore this column
                    }
                    else
                    {
                        right = BuildFilterCaml(statement, combined.GetRight(), tableMetadata, edition);
                    }

                    // A CAML And or Or needs two children, so the tag is dropped when either side
                    // is missing.
                    if (left == null || right == null)
                    {
                        wrap = false;
                    }

                    TextBuffer inner = new TextBuffer();
                    String tag = "";
                    switch (combined.GetOperator())
                    {
                        // And keeps whichever sides exist. For example, A AND (unsendable B)
                        // returns only A's CAML, so the server filter is looser than requested.
                        case LogicalOperator.And:
                            if (left != null)
                            {
                                inner.Append(left);
                            }
                            if (right != null)
                            {
                                inner.Append(right);
                            }
                            tag = "And";
                            break;
                        // Or emits nothing unless both sides exist, because dropping one side
                        // would exclude rows that only the other side matches. The empty result
                        // then becomes null below.
                        case LogicalOperator.Or:
                            tag = "Or";
                            if (left != null && right != null)
                            {
                                inner.Append(left);
                                inner.Append(right);
                            }
                            break;
                        // Unsupported Logical Operators
                        default:
                            // Other logical operators add no content, and the tag stays empty.
                            break;
                    }
                    if (wrap)
                    {
                        // For example, A And B with both sides built gives "<And>" + A + B +
                        // "</And>".
                        return "<" + tag + ">" + inner.ToString() + "</" + tag + ">";
                    }
                    else
                    {
                        ///  The parent filter isn't supported - however its inner filter CAML exists.
                        ///  Here we try to give a best effort recover and still give some data back to the user.
                        if (inner.Length() == 0)
                        {
                            // With nothing usable, null goes up to the caller, which either drops
                            // this side or omits the Where clause.
                            return null;
                        }
                        else
                        {
                            return inner.ToString();
                        }
                    }
                }

                #endregion

                // Node types other than comparisons and And/Or nodes cannot be translated.
                return null;
            } // end BuildFilterCaml

            /// <summary>
            /// <return>true or false</return>
            /// <para>
            /// Simply checks if the categorydomain is set to "sharepointonline" or "online" both are valid</para>
            /// </summary>
            private static Boolean categoryDomain(String categoryDomain)
            {
                // The match is exact and case-sensitive on "sharepointonline" or "online", and
                // null gives false. A true result lets BuildComparison use the CAML In element.
                if (categoryDomain != null)
                {
                    if (categoryDomain.Equals("sharepointonline") || categoryDomain.Equals("online"))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            #region Formatting Functions
            /// <summary>
            /// Especially in SharePoint Online it is not allowed to choose a column with an internal name e.g. Title91
            /// Also in SharePoint 2013 it's not possible to query columns properly with that name. Therefore,
            /// the mapping should be translated back to it's column name.
            /// </summary>
            public String GetColumnName(ColumnDefinition column)
            {
                // Precedence is the internalcolumnname attribute first, then other:internalname,
                // and finally the column key when both are empty.
                String internal_name = ODataHelper.IsNullOrEmpty(column.GetAttribute("internalcolumnname")) ? "" : column.GetAttribute("internalcolumnname");
                // otherwise fall back to the internal name or the key
                if (ODataHelper.IsNullOrEmpty(internal_name))
                {
                    internal_name = ODataHelper.IsNullOrEmpty(column.GetAttribute("other:internalname")) ? column.GetKey() : column.GetAttribute("other:internalname");
                }
                return internal_name;
            }

            #endregion

            #endregion Methods to Generate CAML for SharePoint

            #region CEQ Expressions

            /// <summary>
            /// True if the comparison is between a column and a value or a list of values.
            /// </summary>
            private static Boolean IsColumnComparison(ComparisonNode comparison)
            {
                // Accepts a column on one side and a constant or value list on the other, in
                // either order. A comparison between two columns or two constants is rejected.
                if (comparison.GetLeft() is DocumentNode && (comparison.GetRight() is ConstantNode || comparison.GetRight() is ValueListNode))
                {
                    return true;
                }
                if ((comparison.GetLeft() is ConstantNode || comparison.GetLeft() is ValueListNode) && comparison.GetRight() is DocumentNode)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Returns the column side of the comparison, checking the left operand first.
            /// </summary>
            private static DocumentNode GetColumn(ComparisonNode comparison)
            {
                if (comparison.GetLeft() is DocumentNode)
                {
                    return (DocumentNode)comparison.GetLeft();
                }
                if (comparison.GetRight() is DocumentNode)
                {
                    return (DocumentNode)comparison.GetRight();
                }
                return null;
            }

            /// <summary>
            /// Returns the value side, checking the right operand first. This mirrors GetColumn, so
            /// that in column-versus-value comparisons the two return opposite operands.
            /// </summary>
            private static ExpressionNode GetValueOperand(ComparisonNode comparison)
            {
                if (comparison.GetRight() is ConstantNode || comparison.GetRight() is ValueListNode)
                {
                    return comparison.GetRight();
                }
                if (comparison.GetLeft() is ConstantNode || comparison.GetLeft() is ValueListNode)
                {
                    return comparison.GetLeft();
                }
                return null;
            }

            private static LiteralValue GetConstant(ComparisonNode comparison)
            {
                // The cast expects the value side to be a single constant; a missing value side
                // gives null.
                ConstantNode constant = (ConstantNode)GetValueOperand(comparison);
                return constant == null ? null : constant.GetValue();
            }

            /// <summary>
            /// Conversion is all-or-nothing: one non-constant item in the list makes the result
            /// null.
            /// </summary>
            private static LiteralValue[] GetConstants(ComparisonNode comparison)
            {
                ValueListNode list = (ValueListNode)GetValueOperand(comparison);
                if (list == null)
                {
                    return null;
                }
                ExpressionNode[] items = list.GetItems();
                LiteralValue[] constants = new LiteralValue[items.Length];
                for (Int32 index = 0; index < items.Length; index++)
                {
                    if (!(items[index] is ConstantNode))
                    {
                        return null;
                    }
                    constants[index] = ((ConstantNode)items[index]).GetValue();
                }
                return constants;
            }

            /// <summary>
            /// Formats a filter value for the data type of its column.
            /// </summary>
            private static String FormatValue(ComparisonOperator op, String dataType, String value)
            {
                // For Like, every % is stripped so that only the literal text remains;
                // DetectSearchType uses where the % stood. For example, "%abc%" becomes "abc"
                // searched with Contains.
                if (op == ComparisonOperator.Like)
                {
                    value = RemoveWildcards(value);
                }
                if (dataType.Equals("datetime"))
                {
                    // Date values are reparsed and written in this pattern so that SharePoint
                    // receives one fixed date layout regardless of the input form.
                    String format = "yyyy-MM-dd'T'HH:mm:ssZ";
                    DateTimeProvider date = DateTimeProvider.Parse(value, false, true);
                    return date.Format(format);
                }
                else if (dataType.Equals("boolean"))
                {
                    // Booleans are sent as "1" or "0".
                    return ValueConverter.ToBoolean(value) ? "1" : "0";
                }
                else
                {
                    // Escaping keeps characters such as < and & in values from breaking the CAML
                    // XML.
                    return ODataHelper.EscapeXml(value);
                }
            }

            private static String RemoveWildcards(String value)
            {
                // Removes every %, including ones in the middle of the text; null stays null.
                return value == null ? null : value.Replace("%", "");
            }

            /// <summary>
            /// Maps the comparison operator to the name of the CAML element. Null means the
            /// operator cannot be expressed.
            /// </summary>
            private static String DetectSearchType(ComparisonNode comparison)
            {
                String searchType = null;
                switch (comparison.GetOperator())
                {
                    case ComparisonOperator.Equal: // EQ
                        searchType = "Eq";
                        break;
                    case ComparisonOperator.GreaterThanOrEqual: // GEQ
                        searchType = "Geq";
                        break;
                    case ComparisonOperator.NotEqual: // NEQ
                        searchType = "Neq";
                        break;
                    case ComparisonOperator.LessThanOrEqual: // LEQ
                        searchType = "Leq";
                        break;
                    case ComparisonOperator.LessThan: // LT
                        searchType = "Lt";
                        break;
                    case ComparisonOperator.GreaterThan: // GT
                        searchType = "Gt";
                        break;
                    case ComparisonOperator.IsNull: // ISNULL
                        searchType = "IsNull";
                        break;
                    case ComparisonOperator.IsNotNull: // ISNOTNULL
                        searchType = "IsNotNull";
                        break;
                    case ComparisonOperator.Contains: // Contains
                        searchType = "Contains";
                        break;
                    case ComparisonOperator.In: // IN
                        searchType = "In";
                        break;
                    case ComparisonOperator.Like: // LK
                        // The pattern text decides the element: "%x%" gives Contains and "x%"
                        // gives BeginsWith, while "%x" or a pattern without % leaves the type
                        // null.
                        LiteralValue pattern = GetConstant(comparison);
                        if (pattern != null)
                        {
                            String text = pattern.GetText("");
                            if (text.StartsWith("%") && text.EndsWith("%"))
                            {
                                searchType = "Contains";
                            }
                            else if (text.EndsWith("%"))
                            {
                                searchType = "BeginsWith";
                            }
                        }
                        else
                        {
                            searchType = null;
                        }

                        break;
                    default:
                        // Operators outside the enumerated cases are matched by name, and only
                        // BEGINSWITH (any case) is accepted.
                        String operatorName = comparison.GetOperatorName();
                        if (!ODataHelper.IsNullOrEmpty(operatorName) && StringUtil.OrdinalEqualsIgnoreCase(operatorName, "BEGINSWITH"))
                        {
                            searchType = "BeginsWith";
                        }
                        else
                        {
                            // Null is returned here, so BuildFilterCaml treats the comparison as
                            // one that cannot be sent.
                            searchType = null;
                        }
                        break;
                }
                return searchType;
            }
            #endregion

		#region Build CEQ Expressions

		/// <summary>
		/// Assembles the final CAML element from an already mapped column name, data type, search
		/// type and formatted values.
		/// </summary>
		private static String BuildComparison(String column, String dataType, String searchType, ColumnList<String> values, String edition)
        {
            // Null tests carry no Value element, only the field reference.
            if (searchType.Equals("IsNull") || searchType.Equals("IsNotNull"))
            {
                return ODataHelper.Format("<{0}><FieldRef Name='{1}'/></{0}>", searchType, column);
            }

            if (searchType.Equals("In"))
            {
                TextBuffer builder = new TextBuffer();
                // Online editions get a single In element listing all values. Other editions get
                // Eq elements chained with Or.
                if (categoryDomain(edition))
                {
                    builder.Append(ODataHelper.Format("<{0}><FieldRef Name='{1}'/><Values>", searchType, column));
                    for (Int32 index = 0; index < values.Count(); index++)
                    {
                        if (dataType.Equals("datetime"))
                        {
                            // Date values carry IncludeTimeValue and StorageTZ so that the time
                            // part is compared, not only the date.
                            builder.Append(ODataHelper.Format("<Value IncludeTimeValue='TRUE' StorageTZ='TRUE' Type='{0}'>{1}</Value>", dataType, values.Get(index)));
                        }
                        else
                        {
                            builder.Append(ODataHelper.Format("<Value Type='{0}'>{1}</Value>", dataType, values.Get(index)));
                        }
                    }
                    builder.Append(ODataHelper.Format("</Values></{0}>", searchType));
                }
                else
                {
                    // without an In element the values are chained with Or
                    for (Int32 index = 0; index < values.Count(); index++)
                    {
                        builder.Append(ODataHelper.Format("<Eq><FieldRef Name='{0}'/>", column));
                        builder.Append(ODataHelper.Format("<Value Type='{0}'>{1}</Value></Eq>", dataType, values.Get(index)));
                        // Each value after the first wraps everything built so far in another Or.
                        // For values a, b and c this gives <Or><Or>Eq a Eq b</Or>Eq c</Or>, so
                        // every Or has exactly two children.
                        if (index > 0)
                        {
                            builder.Insert(0, "<Or>");
                            builder.Append("</Or>");
                        }
                    }
                }
                return builder.ToString();
            }

            // Single-value operators use only the first formatted value.
            String value = "";
            if (dataType.Equals("datetime"))
            {
                value = ODataHelper.Format("<Value IncludeTimeValue='TRUE' StorageTZ='TRUE' Type='{0}'>{1}</Value>", dataType, values.Get(0));
            }
            else
            {
                value = ODataHelper.Format("<Value Type='{0}'>{1}</Value>", dataType, values.Get(0));
            }

            // in case of user and lookup the LookupId should be fix to true
            if (dataType.Equals("user_id") ||
                    dataType.Equals("lookup_id") ||
                    dataType.Equals("taxonomyfieldtype_id"))
            {
                // User, lookup and taxonomy id types compare against the lookup ID, which
                // LookupId='TRUE' selects, rather than the display text.
                return ODataHelper.Format("<{0}><FieldRef Name='{1}' LookupId='TRUE'/>{2}</{0}>", searchType, column, value);
            }

            return ODataHelper.Format("<{0}><FieldRef Name='{1}'/>{2}</{0}>", searchType, column, value);
        }

        #endregion

        #region RequestFormatConstants

        // SELECT request
        private static String SelectColumns = "SPSelectColumns";
        // GET request
        private static String GetRequestFormat = "CAMLQuery";
        // Filtering
        private static String CamlTrue = "<IsNotNull><FieldRef Name='ID'/></IsNotNull>";
        // Default sort by id when top/limit is used.
        private static String CamlDefaultOrderBy = "<OrderBy><FieldRef Name=\"ID\" /></OrderBy>";

        #endregion

    } //End CamlQueryBuilder class
  
#region SPProcedural
    /// <summary>
    /// Reports which bulk pass-through operations a table supports.
    /// </summary>
    internal class BulkOperationCatalog : OperationCatalog
    {

        /// <summary>
        /// Which bulk operations are allowed for the table?
        /// </summary>
        public String[] GetBulkOperations(String theCategory, String procedureName, String tableName)
        {
            // Tables in UnsupportedTables get an empty array; every other table gets all three
            // bulk operations.
            if (!ODataHelper.ArrayContains(UnsupportedTables, tableName, true))
            {
                String[] allowPassThroughCalls = new string[] {
                   "BULK_INSERT",
                   "BULK_DELETE",
                   "BULK_UPDATE"
                };
                return allowPassThroughCalls; 
            }
            else
            {
                return new String[0];
            }
        }

        /// <summary>
        /// These are system tables that bulk operations are not offered on.
        /// </summary>
        private static String[] UnsupportedTables = new String[] { "Groups", "Roles", "Users", "Views", "Attachments" };
    }

    /// <summary>
    /// Decides for each filter expression whether it is sent to the server or evaluated on the
    /// client, based on per-query flags set in Prepare.
    /// </summary>
    internal class ListViewFilter : QueryConstants
    {

        /// <summary>
        /// Set for the _Versions table. Only equality filters on id are then allowed through to the
        /// base check.
        /// </summary>
        private Boolean forcenull;
        /// <summary>
        /// Connection-level FullClientFilter setting. It applies when the filter itself does not
        /// specify the mode.
        /// </summary>
        private bool fullClientFilter;
        /// <summary>
        /// When true, every comparison is kept on the client, including id equality on _Versions.
        /// </summary>
        private bool clientSideOnly = false;
        /// <summary>
        /// Tables on which column references are not hidden by IsHiddenField and
        /// ShouldHideFieldRef.
        /// </summary>
        private String[] ClientFilteredTables = new String[] { "Groups", "Roles", "Users", "Lists", "Subsites", "Documents", "VIEWS", "Attachments", "FileVersions", "GetValidTerms", "Permissions" };
        /// <summary>
        /// Read once when the type is initialized, unlike BuildFilterCaml, which reads the same
        /// setting on each call.
        /// </summary>
        private static String[] PseudoColumns = ConnectorRegistry.ProviderSettings.GetStringList(ExpandFlag.PseudoColumns, new String[0]);

        /// <summary>
        /// Reads the client filter settings before the query is processed.
        /// </summary>
        protected internal override FilterPlan Prepare(QueryDescriptor query)
        {
            // A missing or unparseable connection property counts as false.
            this.fullClientFilter = ODataHelper.ConvertToBoolean(this.Connection.GetProperty("FullClientFilter"), false);
            // Both flags are reset so that values from an earlier Prepare on this instance do not
            // carry over to this query.
            this.forcenull = false;
            this.clientSideOnly = false;

            if (this.Parameters.GetStatement() != null && this.Parameters.GetStatement().GetTable() != null)
            {
                QueryDefinition table = this.Parameters.GetStatement().GetTable().GetDefinition();
                // A query on the _Versions table switches to id-only server filtering.
                if (ODataHelper.TextEquals(table.GetName(), "_Versions", true))
                {
                    this.forcenull = true;
                }
            }

            if (query.GetFilter() != null)
            {
                // A non-empty mode on the filter wins over the connection setting. For example,
                // with the connection set to true and the filter set to "false", fullclient is
                // false and the mode is not empty, so filtering stays on the server.
                String fullclientfilter_mode = Capabilities.GetFilterProperty(query.GetFilter(), "FullClientFilter");
                Boolean fullclient = ODataHelper.ConvertToBoolean(fullclientfilter_mode, false);
                // A FullClientFilter property set on the filter itself overrides the connection
                // setting.
                if (fullclient || (ODataHelper.IsNullOrEmpty(fullclientfilter_mode) && this.fullClientFilter))
                {
                    this.clientSideOnly = true;
                }
            }
            // The base class finishes preparing the plan once the flags are set.
            return base.Prepare(query);
        }

        /// <summary>
        /// Decides whether a filter can be sent to the server.
        /// </summary>
        protected internal override Boolean IsAllowedExpression(ExpressionNode expression)
        {
            // On _Versions, only an equality between an id column and a value qualifies; anything
            // else is marked unsupported and then still passed to the base check below.
            if (this.forcenull)
            {
                // Only filters on the id are sent to the server.
                ComparisonNode comparison = expression as ComparisonNode;
                if (comparison != null && comparison.GetOperator() == ComparisonOperator.Equal)
                {
                    if (comparison.GetRight() is DocumentNode && ODataHelper.EqualsIgnoreCase(comparison.GetRightName(), "id"))
                    {
                        // Even id equality stays on the client when client-only filtering is on.
                        return !this.clientSideOnly;
                    }
                    if (comparison.GetLeft() is DocumentNode && ODataHelper.EqualsIgnoreCase(comparison.GetLeftName(), "id"))
                    {
                        return !this.clientSideOnly;
                    }
                }
                this.MarkUnsupported(expression);
            }
            else
            {
                // Both sides are evaluated before they are combined, so each side gets its own
                // result even when the other is rejected. The And/Or node returns without the base
                // check.
                if (expression is BinaryFilterNode)
                {
                    BinaryFilterNode combined = (BinaryFilterNode)expression;
                    Boolean left = IsAllowedExpression(combined.GetLeft());
                    Boolean right = IsAllowedExpression(combined.GetRight());
                    return left && right;
                }
                // Lookup expressions are never sent to the server.
                if (expression is LookupExpression)
                {
                    return false;
                }
                if (expression is ComparisonNode)
                {
                    try
                    {
                        Boolean clientFilter = false;
                        // Metadata is fetched for each comparison, using the statement's table.
                        RowArray tableMetadata = Capabilities.GetTableMetadata(this.Connection, this.Parameters.GetStatement().GetTable().GetTableName());
                        ComparisonNode comparison = (ComparisonNode)expression;
                        ColumnMatch values = new ColumnMatch();
                        ColumnMatch columns = new ColumnMatch();
                        ComparisonOperator op = comparison.GetOperator();
                        // Like comparisons are always filtered on the client here, even though
                        // BuildFilterCaml can translate some patterns.
                        if (op == ComparisonOperator.Like)
                        {
                            clientFilter = true;
                        }
                        else if (Capabilities.ResolveComparison(comparison, columns, values, tableMetadata, op, "internalcolumnname"))
                        {
                            // When the comparison resolves and yields values under any operator
                            // other than IN, it is evaluated on the client.
                            if (values.GetValues() != null && values.GetValues().Count() > 0)
                            {
                                if (comparison.GetOperator() != ComparisonOperator.In)
                                {
                                    clientFilter = true;
                                }
                            }
                        }
                        ColumnDefinition column = columns.GetColumn();
                        if (column != null)
                        {
                            // A column counts as filterable unless its other:filterable attribute
                            // says otherwise. A missing attribute defaults to true.
                            Boolean filterable = ODataHelper.ParseBoolean(column.GetAttribute("other:filterable"), true);
                            Boolean lookupId = ODataHelper.EqualsIgnoreCase("Lookup_Id", column.GetAttribute("other:dataSourceDataType"));
                            // A column that is not filterable, a Lookup_Id column, a client-side
                            // comparison or client-only mode each keeps the filter on the client.
                            Boolean unsupported = !filterable || lookupId || clientFilter || this.clientSideOnly;
                            String[] userTables = new String[] { "Groups", "Roles", "Users", "GetValidTerms" };
                            Boolean userTable = this.IsCurrentTable(userTables);
                            Boolean pseudoColumn = ODataHelper.Contains(PseudoColumns, column.GetKey());
                            // Pseudo columns on the user, group, role and term tables are exempt,
                            // so they can still go to the base check.
                            Boolean exempt = pseudoColumn && userTable;
                            if (unsupported && !exempt)
                            {
                                // The expression is recorded as client-side, and false keeps it
                                // out of the server query.
                                this.SetResult(expression, ResultCode.ClientSide);
                                return false;
                            }
                        }
                    }
                    catch (FeedState)
                    {
                        // When resolving fails, the comparison goes client-side; in client-only
                        // mode it falls through to the base check instead.
                        if (!this.clientSideOnly)
                        {
                            this.SetResult(expression, ResultCode.ClientSide);
                            return false;
                        }
                    }
                }
            }
            // Expressions that pass the checks above still need the base class's approval.
            return base.IsAllowedExpression(expression);
        }

        protected internal override Boolean IsExcludedExpression(ExpressionNode expr)
        {
            // No expression is ever excluded.
            Boolean retBool = false;
            return retBool;
        }

        protected internal override Boolean IsHiddenField(QueryItem item)
        {
            // Column sort items are hidden, except on the tables in ClientFilteredTables or in
            // client-only mode.
            return item.GetExpression() is DocumentNode && !this.IsCurrentTable(ClientFilteredTables) && !this.clientSideOnly;
        }

        protected internal override Boolean ShouldHideFieldRef(ExpressionNode expr)
        {
            // The decision depends only on the current table, not on the expression passed in.
            return !this.IsCurrentTable(ClientFilteredTables);
        }

        protected internal override Boolean IsCollapsedExpression(ExpressionNode expr)
        {
            // No expression is ever collapsed.
            Boolean retBool = false;
            return retBool;
        }

        private Boolean IsCurrentTable(String[] tables)
        {
            // With no parameters or no query, the table counts as not in the list. Names are
            // compared ordinal and case-insensitive.
            if (this.Parameters != null && this.Parameters.GetStatement().GetQuery() != null)
            {
                ODataStatement query = this.Parameters.GetStatement().GetQuery();
                String tableName = query.GetTableName();
                foreach (String table in tables)
                {
                    if (StringUtil.OrdinalEqualsIgnoreCase(tableName, table))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }  // End ListViewFilter class

    /// <summary>
    /// Splits a query on a related list into one query per key value, because these tables are
    /// queried per parent item.
    /// </summary>
    internal class ListItemQueryRewriter : QueryRewriter
    {
        /// <summary>
        /// Maps a lowercase table name to its key columns in the order they are tried.
        /// </summary>
        protected internal MessageTable<String, String[]> relationMap = new MessageTable<String, String[]>();

        /// <summary>
        /// Splits a query on a related list into one query per key value.
        /// </summary>
        public CommandParameters[] RewriteQuery(ClientConnection connection, CommandParameters parameters)
        {
            // Splitting only happens when the Schema property is SOAP, compared ignoring case.
            // Null tells the caller to run the query as it is.
            if (ODataHelper.EqualsIgnoreCase(connection.GetProperty("Schema"), "SOAP"))
            {
                // Relations are registered again on each call, before the split reads them.
                this.RegisterRelations();
                return this.SplitByRelation(parameters);
            }
            return null;
        }

        private void RegisterRelations()
        {
            relationMap.Put("attachments", new String[] { "itemid" });
            relationMap.Put("versions", new String[] { "file" });
            relationMap.Put("views", new String[] { "list", "id" });
        }

        private CommandParameters[] SplitByRelation(CommandParameters parameters)
        {
            // Only SELECT statements are split.
            if (parameters == null || parameters.GetStatement() == null || parameters.GetStatement().GetKind() != StatementKind.Select)
            {
                return null;
            }
            QueryDescriptor query = parameters.GetStatement().GetQuery();
            // Lowercased to match the lowercase keys in relationMap.
            String table = query.GetTableName().ToLower();
            ErrorHandler filter = query.GetFilter();
            ColumnList<CommandParameters> result = new ColumnList<CommandParameters>();
            // A table with no relation, or a query without a filter, is not split.
            if (!relationMap.ContainsKey(table) || filter == null)
            {
                return null;
            }
            // For "views", only the first key column that has an IN filter is split; an IN on a
            // later key column stays in each of the split queries.
            foreach (String keyColumn in relationMap.Get(table))
            {
                // Returns the first IN comparison on this key column in a depth-first search that
                // checks the left subtree first.
                ComparisonNode comparison = FindInFilter(filter, keyColumn);
                if (comparison != null)
                {
                    // FindInFilter only returns comparisons whose left side is a column and whose
                    // right side is a value list, so both casts match.
                    ColumnInfo column = (ColumnInfo)comparison.GetLeft();
                    ExpressionNode[] items = ((ValueListNode)comparison.GetRight()).GetItems();
                    for (Int32 index = 0; index < items.Length; index++)
                    {
                        // Each value gets its own clone, so rewriting one statement leaves the
                        // original and the other clones unchanged. For example, itemid IN (1, 2,
                        // 3) gives three statements with itemid = 1, 2 and 3.
                        QueryStatement statement = parameters.GetStatement().Clone();
                        LookupNodeRewriter rewriter = new LookupNodeRewriter(column, items[index]);
                        try
                        {
                            rewriter.Visit(statement);
                        }
                        catch (Exception ex)
                        {
                            // Any failure while rewriting is rethrown as a FeedState with
                            // "QuerySlicer" as its source and the original exception kept.
                            throw new FeedState("QuerySlicer", ODataHelper.GetMessage(ex), ex);
                        }
                        // Each split query reuses the original connection, parameters and options.
                        result.Add(new CommandParameters(statement, parameters.GetConnection(), parameters.GetParameters(), parameters.GetOptions()));
                    }
                    // Splitting stops after the first key column that has an IN filter.
                    break;
                }
            }
            // If no IN filter was found on a key column, null is returned, so the query runs
            // unsplit.
            CommandParameters[] split = result.ToArray(typeof(CommandParameters));
            // An empty IN list also yields no split queries and so returns null.
            return split.Length > 0 ? split : null;
        }

        private ComparisonNode FindInFilter(ErrorHandler filter, String columnName)
        {
            // Only IN comparisons with the column on the left and a value list on the right match;
            // names are compared ignoring case.
            if (filter is ComparisonNode)
            {
                ComparisonNode comparison = (ComparisonNode)filter;
                if (comparison.GetLeft() is DocumentNode && comparison.GetOperator() == ComparisonOperator.In && comparison.GetRight() is ValueListNode)
                {
                    DocumentNode column = (DocumentNode)comparison.GetLeft();
                    if (ODataHelper.EqualsIgnoreCase(column.GetName(), columnName))
                    {
                        return comparison;
                    }
                }
            }
            else if (filter is BinaryFilterNode)
            {
                BinaryFilterNode combined = (BinaryFilterNode)filter;
                // A child is searched only when it is an ErrorHandler. A match found on the left
                // returns before the right side is searched.
                if (combined.GetLeft() is ErrorHandler)
                {
                    ComparisonNode found = FindInFilter((ErrorHandler)combined.GetLeft(), columnName);
                    if (found != null)
                    {
                        return found;
                    }
                }
                if (combined.GetRight() is ErrorHandler)
                {
                    ComparisonNode found = FindInFilter((ErrorHandler)combined.GetRight(), columnName);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }  // End ListItemQueryRewriter class

    /// <summary>
    /// Rewrites one cloned statement so that an IN filter on the given column becomes an equality
    /// on a single value.
    /// </summary>
    internal sealed class LookupNodeRewriter : FilterRewriter
    {
        /// <summary>
        /// The key column whose IN filter is replaced; it is matched by name, ignoring case.
        /// </summary>
        private ColumnInfo column;
        /// <summary>
        /// The single list item that replaces the whole value list.
        /// </summary>
        private ExpressionNode value;
        internal LookupNodeRewriter(ColumnInfo column, ExpressionNode value)
        {
            this.column = column;
            this.value = value;
        }

        /// <summary>
        /// Replaces the IN filter on the key column with an equality on a single value.
        /// </summary>
        protected override ErrorHandler RewriteNode(ErrorHandler node)
        {
            // Every IN comparison on a column with this name is replaced. The column side,
            // operator name and flags are kept, and the value list becomes the single value.
            if (node is ComparisonNode)
            {
                ComparisonNode comparison = (ComparisonNode)node;
                if (comparison.GetLeft() is DocumentNode && comparison.GetOperator() == ComparisonOperator.In && comparison.GetRight() is ValueListNode)
                {
                    DocumentNode columnNode = (DocumentNode)comparison.GetLeft();
                    if (ODataHelper.EqualsIgnoreCase(columnNode.GetName(), this.column.GetName()))
                    {
                        if (comparison.GetRight() is ValueListNode)
                        {
                            return new ComparisonNode(comparison.GetLeft(), ComparisonOperator.Equal, comparison.GetOperatorName(), this.value, comparison.GetFlags());
                        }
                    }
                }
            }
            // Other nodes are handed to the base rewriter unchanged.
            return base.RewriteNode(node);
        }
    }  // End LookupNodeRewriter class

    #endregion

}//End SharePoint namespace
