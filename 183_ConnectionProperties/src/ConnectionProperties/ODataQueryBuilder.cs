/*
 * Turns a parsed SQL-style statement for one table into the parts of a REST request: a query
 * string (criteria, onlyData flag, orderBy, fields and finder parameters), a resource path and the
 * columns left for paging. SetMetadata and Initialize must run before any building step, because
 * later methods use dataSource and tableInfo without null checks. BuildRequest picks the work by
 * node kind. Filters whose columns are path parameters are collected in SelectedColumns rather
 * than the query, and BuildResourcePath then puts their values into the path's {name}
 * placeholders. Filters that cannot be expressed are added to Issues for the caller, and seenKeys
 * keeps one key from being accepted twice.
 */
using ConnectionProperties;

namespace ConnectionProperties {
   internal class ODataQueryBuilder {
      private string apiName;

      private string parentHref;

      /// <summary>
      /// Set by BuildRequest or SetMode; BuildFilterCriteria reads it to decide whether a path
      /// parameter can go in the query, and PathContainsParameters reads it to pick the base path.
      /// </summary>
      private string primaryEntityName; private SqlNodeKind mode;

      /// <summary>
      /// Scratch value reused by every date conversion in CollectColumns and BuildFilterCriteria.
      /// </summary>
      private DateTimeValue dateValue = new DateTimeValue();

      private string orderBy = "";

      private DataSource dataSource = null;

      private string queryString = "";

      /// <summary>
      /// Column values that belong in the resource path, filled by filters and CollectColumns.
      /// BuildResourcePath reads them, and FilterColumns keeps a path-parameter column only if it
      /// has an entry here.
      /// </summary>
      public ItemList2<ColumnValue> SelectedColumns = new ItemList2<ColumnValue>();

      /// <summary>
      /// Columns that CollectColumns did not turn into path values or search terms;
      /// GetPagingColumns returns them.
      /// </summary>
      public ItemList2<ColumnValue> expandedColumns = new ItemList2<ColumnValue>();

      private TableInfo tableInfo = null;

      private string resourcePath = "";

      private bool hasLinkedEntity = false;

      /// <summary>
      /// Each entry is {column name, field name, reference}, appended by AppendFields;
      /// GetDistinctParents reads the third slot.
      /// </summary>
      private ResultList<string[]> columnMappings = new ResultList<string[]>();

      private string whereClause = "";

      /// <summary>
      /// Keys checked by IsDuplicate; BuildOrderBy also looks here before adding a default sort
      /// column. Nothing in this class clears it, so a reused builder keeps earlier keys.
      /// </summary>
      private ContextVariables<string, int> seenKeys = new ContextVariables<string, int>();

      private bool includeFields = true;

      /// <summary>
      /// searchApplied is set by BuildRequest for kind 6 once a search text was built, so
      /// CollectColumns does not start a second "q=" search.
      /// </summary>
      private bool retrieveMode = false; private bool searchApplied = false; private bool includeLinks = false;

      /// <summary>
      /// Filter nodes that could not be expressed; ODataRequestHandler.ReportIssues reads this
      /// list.
      /// </summary>
      protected internal ItemList2<FilterIssue> Issues = new ItemList2<FilterIssue>();

      public void SetMetadata(DataSource source) {
         dataSource = source; }


      public void SetIncludeLinks(bool include)
      {
          this.includeLinks = include;
      }

       public void SetRetrieveMode(bool retrieve) {
         retrieveMode = retrieve;
      }

       public bool IsRetrieveMode() {
         bool result = retrieveMode;

         return result;
      }

       /// <summary>
       /// A null API name becomes "" so GetReference returns "" rather than null for columns with
       /// no "other:reference" option.
       /// </summary>
       public void Initialize(TableInfo table) {
         tableInfo = table;
         apiName = table.hA(BatchRequestProcessor.ApiNameKey); parentHref = table.hA(BatchRequestProcessor.ParentHrefKey);
         bool missing = apiName == null; if (missing) {
            apiName = "";
         }
      }

      public void SetPathOverride(string condition, bool enabled) {

         // && binds tighter than ||, so the condition is kept whenever enabled is false; when
         // enabled it is kept only if the dataSource.j check passes and the KR check on the table
         // name fails.
         bool useCondition = !enabled || dataSource.j("creationdate", "") && !PropertyNameValidator.KR(tableInfo.s(), "employeeresourceattachments");

            // BuildSelectQuery parses a non-empty whereClause and merges it into its criteria.
            if (useCondition) {
               whereClause = condition;
            } else {
               whereClause = "";
            }
      }
       public ItemList2<ColumnValue> GetSelectedColumns() {
         ItemList2<ColumnValue> result = SelectedColumns;

         return result;
      }

       public string GetItemsPath() {
         string result = "/json/items";

         return result;
      }

       public string GetResourcePath() {
         string result = resourcePath;

         return result;
      }

       public string GetQueryString() {
         string result = queryString;

         return result;
      }

       public ItemList2<ColumnValue> GetPagingColumns() {
         ItemList2<ColumnValue> result = expandedColumns;

         return result;
      }

       public bool HasLinkedEntity() {
         bool result = hasLinkedEntity;

         return result;
      }

       /// <summary>
       /// Keeps the first-seen order and skips empty references; for references "", "a", "b", "a"
       /// the result is ["a", "b"].
       /// </summary>
       public ResultList<string> GetDistinctParents() {
         ResultList<string> parents = new ResultList<string>();
         for (int index = 0; index < columnMappings.R(); index++) { string parent = columnMappings.y(index)[2];

               if (parent.Equals(""))
               {
                   continue;
               }
               bool found = false;
               for (int other = 0; other < parents.R(); other++) {
                  bool same = parents.y(other).Equals(parent);
                  if (same) {
                     found = true;
                     break;
                  }
               }

               if (!found) {
                  parents.Add(parent);
               }
         }

          ResultList<string> result = parents;
          return result;

      }

       public ResultList<string[]> GetColumnMappings() {
         ResultList<string[]> result = columnMappings;

         return result;
      }


       /// <summary>
       /// Kind 1 builds the whole query string, kind 4 only collects columns, kind 6 builds a
       /// search or filter and then collects columns, and kind 3 builds only the search or filter.
       /// Any other kind only rebuilds the path. The path is built last because every branch may
       /// add to SelectedColumns.
       /// </summary>
       public void BuildRequest(ParameterSetSource source, SqlNodeKind kind) {
         mode = kind;

         SqlTextBuilder search;
         bool matches = kind == (SqlNodeKind)1; if (matches) {
            queryString = BuildSelectQuery((FetchContext)source);
         } else {
            matches = kind == (SqlNodeKind)4; if (matches) {
               expandedColumns = CollectColumns(source.ut());
            } else {
               matches = kind == (SqlNodeKind)6; if (matches) {
                  if (retrieveMode) {
                    search = new SqlTextBuilder();

                    // In retrieve mode filters become one "q=" search text instead of criteria.
                    AppendSearchCriteria(source.uI(), search);

                     if (search.H() > 0) {
                        queryString = "q=" + PropertyNameValidator.an(search.ToString());
                     }

                     // CollectColumns runs right after this, so a non-empty search here keeps it
                     // from adding columns to a second search.
                     searchApplied = search.H() > 0;
                  } else {
                     // The criteria maps are thrown away; only the side effects count here:
                     // SelectedColumns, Issues, seenKeys and hasLinkedEntity.
                     BuildFilterCriteria((FilterNode)source.uI(), new PropertyMap(), new PropertyMap());
                  }

                  expandedColumns = CollectColumns(source.ut());
               } else {
                  matches = kind == (SqlNodeKind)3; if (matches) {
                     if (retrieveMode) {
                        search = new SqlTextBuilder();

                        AppendSearchCriteria(source.uI(), search);
                        if (search.H() > 0) {
                           queryString = "q=" + PropertyNameValidator.an(search.ToString());
                        }
                     } else {
                        BuildFilterCriteria((FilterNode)source.uI(), new PropertyMap(), new PropertyMap());
                     }
                  }
               }
            }
         }

         resourcePath = BuildResourcePath();
      }
       /// <summary>
       /// Only composites with logical operator 1 are walked; other composites add nothing and
       /// record no issue. Column filters marked with "other:parameterforuniqueid" go to
       /// SelectedColumns. Every other filter is written as column=value, joined by ";", so filters
       /// a=1 and b=2 give "a=1;b=2". The comparison operator is passed to TypeMapper.t but not
       /// checked here.
       /// </summary>
       private void AppendSearchCriteria(FilterNode node, SqlTextBuilder search) {

         if (node is CompositeFilter) {
            CompositeFilter composite = (CompositeFilter)node;
            LogicalOperator logical = composite.K();

            if (logical == (LogicalOperator)1) {
               AppendSearchCriteria(composite.L(), search);
               AppendSearchCriteria(composite.v(), search);
            }
         }
         else
         {
            if (node is ColumnFilter) {
               ColumnFilter filter = (ColumnFilter)node;

               ComparisonOperator comparison = filter.D();
               ExpressionBuilder columnExpression = new ExpressionBuilder();
               ExpressionBuilder valueExpression = new ExpressionBuilder();
               TypeMapper.t(filter, columnExpression, valueExpression, dataSource, comparison, null);

               ColumnValue value = new ColumnValue();
               value.Attribute = columnExpression.K;

               value.Value = valueExpression.Go();
               bool isUniqueIdParameter = PropertyNameValidator.Kp(columnExpression.K.hA("other:parameterforuniqueid"), false);
               if (isUniqueIdParameter) {
                  SelectedColumns.Add(value);
               } else
               {
                  if (search.H() != 0) {
                     search.SS(";");
                  }

                  search.SS(columnExpression.V).SS("=").SS(valueExpression.V);
               }
            }
         }
      }


       /// <summary>
       /// For each column, TypeMapper.P fills the expression, and the column is skipped when
       /// PropertyNameValidator.aE is true for its text. Path-parameter columns go to
       /// SelectedColumns. In retrieve mode, queryable columns also allowed by the
       /// "other:selectpathforuniqueid" check are added to the search unless BuildRequest already
       /// applied one. All other columns are returned.
       /// </summary>
       public ItemList2<ColumnValue> CollectColumns(ColumnCollection<ColumnDefinition2> columns) {
         ItemList2<ColumnValue> remaining = new ItemList2<ColumnValue>();

         SqlTextBuilder search = new SqlTextBuilder();
         using (ColumnEnumerator2<ColumnDefinition2> enumerator = columns.c()) {
            while (enumerator.MoveNext()) {
               ColumnDefinition2 column = enumerator.Current;

               ExpressionBuilder expression = new ExpressionBuilder();

               TypeMapper.P((ColumnDefinition)column.uk(), expression);
               if (PropertyNameValidator.aE(expression.V)) {
                  continue;
               }

               ColumnValue value = new ColumnValue();
               value.Attribute = dataSource.i(column.P());

               // When the attribute's y() is 5, the value is parsed and rewritten in
               // BatchRequestProcessor.DateFormat before it is stored.
               if (value.Attribute.y() == 5) {
                  dateValue = DateTimeValue.O(expression.V, false, true);
                  expression.V = dateValue.fq(BatchRequestProcessor.DateFormat);
               }

               value.Value = expression.V;

               // A path-parameter column whose name and value already appear in SelectedColumns is
               // not added again; it falls through to the search or the returned list.
               bool notPathParameter = !PropertyNameValidator.Kp(value.Attribute.hA(BatchRequestProcessor.PathParameterOption), false) || HasSelectedValue(value);
               if (!notPathParameter) {
                  SelectedColumns.Add(value);

               } else {
                  if (retrieveMode) {
                     bool searchable = PropertyNameValidator.Kp(value.Attribute.hA(BatchRequestProcessor.QueryableOption), true) &&
                        PropertyNameValidator.sh(tableInfo.hA("other:selectpathforuniqueid"), value.Attribute.s(), true);
                     if (searchable && !searchApplied) {

                        if (search.H() != 0) {
                           search.SS(";");
                        }

                        search.SS(value.Attribute.s()).SS("=").SS(value.Value);
                     } else {
                        remaining.Add(value);
                     }
                  } else {
                     remaining.Add(value);
                  }
               }
            }
         }

         // The path is rebuilt here because this method may have added entries to SelectedColumns
         // after BuildRequest's own path build.
         if (retrieveMode && !searchApplied) {
            if (search.H() > 0) {
               queryString = "q=" + PropertyNameValidator.an(search.ToString());
            }

            resourcePath = BuildResourcePath();
         }

         return remaining;
      }
       /// <summary>
       /// The criteria map is keyed by field name. Its entries come from the statement's filter
       /// tree, or, without a tree and without whereClause, from the first column with y() of 6 and
       /// the default-filter option. A non-empty whereClause is wrapped as "Select * From tmp where
       /// ..." and merged in either case. The result reads "q=c1;c2&amp;onlyData=true", then
       /// orderBy, fields and finder parts.
       /// </summary>
       private string BuildSelectQuery(FetchContext context) {
         SqlTextBuilder query = new SqlTextBuilder();
         PropertyMap criteria = new PropertyMap();
         PropertyMap finderParams = new PropertyMap();

         if (context.uI() != null) {
            BuildFilterCriteria((FilterNode)context.uI(), criteria, finderParams);
         } else {
            if (PropertyNameValidator.aE(whereClause)) {
             ColumnInfo[] columns = dataSource.U();
             for (int index = 0; index < columns.Length; index++) {
                ColumnInfo column = columns[index];

                bool isDefaultFilter = column.y() == 6 && PropertyNameValidator.Kp(column.hA(BatchRequestProcessor.DefaultFilterOption), false);
                if (isDefaultFilter) {

                   string field = GetFieldName(column);
                   criteria.j(field, PropertyNameValidator.an(field + ">1970-01-01T00:00:00.000"));

                   // Only the first qualifying column gets a default filter.
                   break;
                }

             }
            }
         }

         if (!PropertyNameValidator.aE(whereClause)) {
            string statementText = "Select * From tmp where " + whereClause;
            FetchContext statement = (FetchContext)SqlParser.g(statementText).U();
            BuildFilterCriteria((FilterNode)statement.uI(), criteria, finderParams);
         }

         ChildIterator keys = criteria.U();
         while (keys.Xm()) {
            query.SS(
               query.H() == 0
                  ? "q=" + criteria.a(keys.oz())
                  : ";" + criteria.a(keys.oz()));
         }

         // onlyData=true is always written; its separator depends on whether any "q=" criteria
         // came first.
         query.SS(query.H() == 0 ? "onlyData=true" : "&onlyData=true");

         orderBy = BuildOrderBy(context);
         if (!PropertyNameValidator.aE(orderBy)) {
            query.SS("&" + "orderBy=" + orderBy);
         }

         AppendFields((ParameterSetSource)context, query);
         AppendFinderParams(finderParams, query);

         string result = query.ToString(); return result;
      }
       /// <summary>
       /// Builds the column list: a SpecialNode in the select list takes every column and stops. An
       /// EntityReference adds its column when Ra() is false, and, without select-all, every column
       /// with Ra() true is added too. After FilterColumns, field names are grouped by reference
       /// and recorded in columnMappings. Root fields (empty reference) then some other reference
       /// would give "&amp;fields=Name,Id;Addresses:Street;".
       /// </summary>
       private void AppendFields(ParameterSetSource source, SqlTextBuilder query) {

         PropertyMap fieldsByReference = new PropertyMap();
         ItemList2<ColumnInfo> selected = new ItemList2<ColumnInfo>();

         ColumnInfo[] allColumns = dataSource.U();

         bool selectAll = false;

         using (ColumnEnumerator2<ColumnDefinition2> enumerator = source.ut().c())
         {
            while (enumerator.MoveNext())
            {
                ColumnDefinition2 column = enumerator.Current;

                    if (column is SpecialNode)
                    {
                        selectAll = true;
                        foreach (ColumnInfo info in allColumns)
                        {
                            selected.Add(info);
                        }

                        break;
                    }
                    if (column is EntityReference)
                    {
                        ColumnInfo info = dataSource.i(column.P());
                        if (!info.Ra()) {
                            selected.Add(info);
                        }
                    }
            }
         }

         if (!selectAll)
         {
             foreach (ColumnInfo info in allColumns)
             {
                 if (info.Ra())
                 {
                     selected.Add(info);
                 }
             }
         }

         // FilterColumns drops pseudo columns and path parameters that have no value in
         // SelectedColumns.
         using (ColumnEnumerator<ColumnInfo> enumerator = FilterColumns(selected).v()) {
            while (enumerator.MoveNext()) {
               ColumnInfo info = enumerator.Current;

               string reference = GetReference(info);

               SqlTextBuilder fields = (SqlTextBuilder)fieldsByReference.a(reference);

               if (fields == null) {
                  fields = new SqlTextBuilder();
                  fields.SS(GetFieldName(info));

               } else {
                  fields.SS("," + GetFieldName(info));

               }

               fieldsByReference.j(reference, fields);

               ResultList<string[]> mappings = columnMappings;

               string[] mapping = new string[3];
               mapping[0] = info.s();
               mapping[1] = GetFieldName(info);
               mapping[2] = reference;

               mappings.Add(mapping);
            }
         }

         // With select-all and SetIncludeFields(false), only "&expand=" plus the API name is
         // written, or nothing when that name is empty.
         if (selectAll && !includeFields) {
            query.SS(PropertyNameValidator.aE(tableInfo.hA(BatchRequestProcessor.ApiNameKey)) ? "" : "&" + "expand=" + tableInfo.hA(BatchRequestProcessor.ApiNameKey));
         } else {
            query.SS("&" + "fields=");
            ChildIterator references = fieldsByReference.U();
            while (references.Xm()) {
               string reference = (string)references.oz();

               SqlTextBuilder fields = (SqlTextBuilder)fieldsByReference.a(reference);

               bool isRoot = PropertyNameValidator.aE(reference) || reference.Equals("root");
               if (isRoot) {
                  // PathContainsParameters also resets resourcePath to the base href, so a later
                  // BuildResourcePath call is needed for the filled path.
                  if (!PathContainsParameters(fields.ToString())) {
                     query.SS(fields).SS(";");

                  }

               } else {

                  // The reference prefix is left out when every non-key selected column is a
                  // placeholder in the base path.
                  if (!PathContainsAllParameters()) {
                     query.SS(reference).SS(":");

                  }

                  query.SS(fields).SS(";");
               }
            }

            query.K(query.H() - 1);
         }
      }
       /// <summary>
       /// Keeps the list order. A pseudo column is always dropped, and a path-parameter column is
       /// kept only if some SelectedColumns entry has the same name.
       /// </summary>
       private ItemList2<ColumnInfo> FilterColumns(ItemList2<ColumnInfo> columns) {
         ItemList2<ColumnInfo> result = new ItemList2<ColumnInfo>();
         using (ColumnEnumerator<ColumnInfo> enumerator = columns.v()) {

            while (enumerator.MoveNext()) {
               ColumnInfo column = enumerator.Current;

               bool isPseudo = PropertyNameValidator.Kp(column.hA("IsPseudoColumn"), false);

               if (!isPseudo) {
                  bool isPathParameter = PropertyNameValidator.Kp(column.hA(BatchRequestProcessor.PathParameterOption), false);
                  if (isPathParameter) {
                     bool found = false;
                     using (ColumnEnumerator<ColumnValue> values = SelectedColumns.v()) {
                        while (values.MoveNext()) {
                           ColumnValue value = values.Current;

                           if (value.Attribute.s().Equals(column.s())) {
                              found = true;
                              break;
                           }
                        }
                     }

                     if (!found) {
                        continue;
                     }
                  }

                  result.Add(column);
               }
            }
         }

         return result;
      }
       /// <summary>
       /// When the statement has no order items, a default sort column is added ascending to the
       /// node's own list, unless seenKeys already holds it. Items that are not entity references,
       /// or whose column lookup throws QueueException or gives null, are skipped. Direction 0
       /// gives "asc" and any other "desc", so two items read "Name:asc,Date:desc". Names come from
       /// column.s(), not the field option.
       /// </summary>
       private string BuildOrderBy(ElementNode node) {
         string orderByText = "";
         ColumnCollection<OrderByItem> items = node.uV();
         if (items.F() == 0) {
            string sortColumn = GetDefaultSortColumn();
            bool known = seenKeys.ContainsKey(sortColumn);
            if (!known) {
               items.Add(new OrderByItem(new EntityReference(sortColumn), (SortDirection)0, false, false));
            }
         }

         using (ColumnEnumerator2<OrderByItem> enumerator = items.c()) {
            while (enumerator.MoveNext()) {
               OrderByItem item = enumerator.Current;

               if (item.D() is EntityReference) {
                  EntityReference reference = (EntityReference)item.D();
                  ColumnInfo column = null;
                  try {
                     column = dataSource.i(reference.P());
                  } catch (QueueException) {
                  }
                  if (column == null) {
                     continue;
                  }

                  string name = column.s();
                  string direction = ((int)item.M() == 0) ? "asc" : "desc";
                  orderByText += orderByText.Length == 0 ? name + ":" + direction : "," + name + ":" + direction;
               }
            }
         }

         string result = orderByText;
         return result;
      }
       /// <summary>
       /// Takes the first column whose "other:reference" passes the KR check against "root",
       /// skipping LastUpdateDate. Otherwise it takes the first GetNonPrimaryAttributes entry, and
       /// otherwise dataSource.U(0).
       /// </summary>
       private string GetDefaultSortColumn() {


         ColumnInfo[] columns = dataSource.U();
         for (int index = 0; index < columns.Length; index++) {
            ColumnInfo column = columns[index];
            bool isRootColumn = PropertyNameValidator.KR(column.hA("other:reference"), "root")
               	&& !PropertyNameValidator.sf(column.s(), "LastUpdateDate", true);
            if (isRootColumn) {
               string name = column.s();
               return name;
            }
         }

         columns = GetNonPrimaryAttributes();
         for (int index = 0; index < columns.Length; index++) {
            ColumnInfo column = columns[index];
            // Returns on the first pass, so this loop yields the first entry if there is one.
            string name = column.s(); return name;
         }

         string result = dataSource.U(0);
         return result;
      }
       /// <summary>
       /// Returns true when the node became a criterion, a finder parameter or a path value. For a
       /// composite with operator 1, both sides are evaluated before &amp;&amp; is applied, so
       /// issues from both sides are recorded. Other composites, empty values and non-queryable
       /// columns reach the final issue.
       /// </summary>
       public bool BuildFilterCriteria(FilterNode node, PropertyMap criteria, PropertyMap finderParams) {
         if (node is CompositeFilter) {
            CompositeFilter composite = (CompositeFilter)node;
            LogicalOperator logical = composite.K();

            if (logical == (LogicalOperator)1) {
               bool left = BuildFilterCriteria(composite.L(), criteria, finderParams);
               bool right = BuildFilterCriteria(composite.v(), criteria, finderParams);

               return left && right;
            }
         }


         if (node is ColumnFilter) {

            ColumnFilter filter = (ColumnFilter)node;

            ComparisonOperator comparison = filter.D();
            if (filter.x() is LinkedEntityMarker) {
               Issues.Add(new FilterIssue(((ColumnFilter)node).x(), (IssueKind)2));
               return false;
            }

            if (!this.IsSupportedOperator(comparison)) {
               Issues.Add(new FilterIssue(node, (IssueKind)2));
               return false;
            }



            ExpressionBuilder columnExpression = new ExpressionBuilder();
            ExpressionBuilder valueExpression = new ExpressionBuilder();
            TypeMapper.t(filter, columnExpression, valueExpression, dataSource, comparison, null);

            // Either side resolving to TypeMapper.Fx 9 means the filter cannot be expressed.
            bool resolved = columnExpression.GX() != (TypeMapper.Fx)9 && !(valueExpression.GX() == (TypeMapper.Fx)9);
            if (!resolved) {
               Issues.Add(new FilterIssue(node, (IssueKind)2));
               return false;
            }

            // Operator 3 on these two update-date columns returns false without recording an
            // issue.
            bool skipped = comparison == (ComparisonOperator)3 &&
               (PropertyNameValidator.KR(columnExpression.V, "AccountLastUpdateDate")
                  || PropertyNameValidator.KR(columnExpression.V, "ContactLastUpdateDate"));
            if (skipped) {
               return false;
            }



            if (!PropertyNameValidator.aE(valueExpression.V)) {
               bool queryable = columnExpression.K != null && PropertyNameValidator.Kp(columnExpression.K.hA(BatchRequestProcessor.QueryableOption), true);
               if (queryable) {
                  if (!hasLinkedEntity) {
                     hasLinkedEntity = columnExpression.K.Ra() && PropertyNameValidator.KR(columnExpression.K.s(), tableInfo.hA(BatchRequestProcessor.KeyColumnNameKey));
                  }
                  // A path-parameter column still goes into the query when links are included, or
                  // when building kind 1 outside retrieve mode.
                  bool isQueryParameter = (includeLinks || !PropertyNameValidator.Kp(columnExpression.K.hA(BatchRequestProcessor.PathParameterOption), false)) || (mode == (SqlNodeKind)1 && !retrieveMode);
                  if (!isQueryParameter) {

                     // IsDuplicate runs first, so the column name is recorded even when the
                     // operator is not 1 and the filter is rejected.
                     bool accepted = !IsDuplicate(columnExpression.K.s()) && comparison == (ComparisonOperator)1;
                     if (!accepted) {
                         Issues.Add(new FilterIssue(node, (IssueKind)2));
                         return false;
                     }

                     ColumnValue value = new ColumnValue();
                     value.Value = valueExpression.V;
                     value.Attribute = columnExpression.K;
                     SelectedColumns.Add(value);
                  } else {
                     string reference = GetReference(columnExpression.K);

                     bool isBinding = PropertyNameValidator.Kp(columnExpression.Ge().hA("other:bindingParameter"), false);
                     // GetReference gives "" for root columns and, after Initialize, for columns
                     // without a reference when the API name is empty.
                     bool usable = reference.Equals("") || isBinding;
                     if (!usable) {
                        Issues.Add(new FilterIssue(node, (IssueKind)2));
                        return false;
                     }

                     string field = GetFieldName(columnExpression.K);
                     string operatorText = this.GetOperatorText(comparison);

                     string text = valueExpression.V;

                     int dataType = columnExpression.K.y();
                     // Date types 6 and 5 are parsed and rewritten in
                     // BatchRequestProcessor.DateFormat.
                     if (dataType == 6 || dataType == 5) {
                        dateValue =
                           DateTimeValue.O(text, false, true);
                        text = dateValue.fq(BatchRequestProcessor.DateFormat);
                     }

                     // The key joins the field with the operator, so one field is accepted once
                     // per operator.
                     if (IsDuplicate(field + comparison)) {
                        Issues.Add(new FilterIssue(node, (IssueKind)2));
                        return false;
                     }

                     if (includeLinks && isBinding) {
                        finderParams.j(field, text);
                        return true;
                     }

                     // If criteria.j hands back a non-null string, the new condition is appended
                     // to it with " and " and stored back under the same field.
                     string existing = (string)criteria.j(field, PropertyNameValidator.an(field + operatorText + text));

                     if (existing != null) {
                        existing += PropertyNameValidator.an(" and " + operatorText + text);

                        criteria.j(field, existing);
                     }
                  }

                  return true;
               }
            }
         }


         Issues.Add(new FilterIssue(node, (IssueKind)2));
         return false;
      }
       /// <summary>
       /// Returns true when seenKeys already has the key; otherwise it passes the key to seenKeys.w
       /// and returns false.
       /// </summary>
       private bool IsDuplicate(string key) {
         bool result;
         if (seenKeys.ContainsKey(key)) {
            result = true;
         } else {
            seenKeys.w(key, 0);
            result = false;
         }

         return result;
      }
       /// <summary>
       /// Starts from the table href. A key column appends "/value", and any other column replaces
       /// its "{name}" placeholder. For href "/a/{Id}/b" with non-key Id=7 and key K=3, the path
       /// becomes "/a/7/b/3". If both braces remain, the path falls back to the parent href.
       /// </summary>
       public string BuildResourcePath() {
         resourcePath = tableInfo.hA(BatchRequestProcessor.HrefKey);
         using (ColumnEnumerator<ColumnValue> enumerator = SelectedColumns.v()) {
            while (enumerator.MoveNext()) {
               ColumnValue value = enumerator.Current;

               bool isKey = value.Attribute.Ra() && PropertyNameValidator.KR(value.Attribute.s(), tableInfo.hA(BatchRequestProcessor.KeyColumnNameKey));
               if (isKey) {
                  if (retrieveMode) {
                     hasLinkedEntity = true;
                  }

                  resourcePath = resourcePath + "/" + value.Value;

               } else {
                  resourcePath = resourcePath.Replace("{" + value.Attribute.s() + "}", value.Value);
               }
            }
         }

         // Counts as resolved when either "{" or "}" is absent.
         bool resolved = resourcePath.IndexOf("{") == -1 ||
            resourcePath.IndexOf("}") == -1;
         if (!resolved) {
            bool hasFallback = !hasLinkedEntity && !PropertyNameValidator.aE(tableInfo.hA(BatchRequestProcessor.ParentHrefKey));
            // TypeMapper.O gets the unresolved path only when there is no parent href or a linked
            // entity was found; the parent href is assigned after it in both cases.
            if (!hasFallback) {
               string[] path = new string[1];
               path[0] = resourcePath;

               TypeMapper.O(path);
            }

            resourcePath = tableInfo.hA(BatchRequestProcessor.ParentHrefKey);
         }

         string result = resourcePath;
         return result;
      }
       /// <summary>
       /// Resets resourcePath to the parent href (kind 1 with a parent href) or the href. Returns
       /// whether every non-key selected column has a "{name}" placeholder in that path. A
       /// non-empty columnName must also match a selected column. With no non-key selected columns
       /// the result is false.
       /// </summary>
       private bool PathContainsParameters(string columnName) {
         resourcePath = mode == (SqlNodeKind)1 && !PropertyNameValidator.aE(tableInfo.hA(BatchRequestProcessor.ParentHrefKey))
            ? tableInfo.hA(BatchRequestProcessor.ParentHrefKey)
            : tableInfo.hA(BatchRequestProcessor.HrefKey);
         bool hasColumn = false, allInPath = false, first = true;
         using (ColumnEnumerator<ColumnValue> enumerator = SelectedColumns.v()) {
            while (enumerator.MoveNext()) {
               ColumnValue value = enumerator.Current;

               hasColumn = hasColumn || PropertyNameValidator.KR(value.Attribute.s(), columnName);

               bool isKey = value.Attribute.Ra() && PropertyNameValidator.KR(value.Attribute.s(), tableInfo.hA(BatchRequestProcessor.KeyColumnNameKey));
               if (!isKey) {
                  allInPath = first ? resourcePath.Contains("{" + value.Attribute.s() + "}") : allInPath && resourcePath.Contains("{" + value.Attribute.s() + "}");

                  first = false;
               }
            }
         }

         bool result = PropertyNameValidator.aE(columnName) ? allInPath : hasColumn && allInPath;
         return result;
      }
       private bool HasSelectedValue(ColumnValue value) {
         using (ColumnEnumerator<ColumnValue> values = SelectedColumns.v()) {
            while (values.MoveNext()) {
               ColumnValue current = values.Current;
               if (current.Attribute.s().Equals(value.Attribute.s()) && string.Equals(current.Value, value.Value)) {
                  return true;
               }
            }
         }

         return false;
      }
       private bool PathContainsAllParameters() {
         bool result = PathContainsParameters("");
         return result;
      }
       /// <summary>
       /// Operators 1 to 6 and 11 are supported; GetOperatorText maps the same set.
       /// </summary>
       private bool IsSupportedOperator(ComparisonOperator comparison) {
            bool supported = (ComparisonOperator)3 == comparison || (ComparisonOperator)5 == comparison || (ComparisonOperator)2 == comparison
               || (ComparisonOperator)4 == comparison || (ComparisonOperator)1 == comparison || (ComparisonOperator)6 == comparison
               || (ComparisonOperator)11 == comparison;

         return supported;
      }
       /// <summary>
       /// The field option wins; the column name is used when it is empty.
       /// </summary>
       private string GetFieldName(ColumnInfo column) {
         string field = column.hA(BatchRequestProcessor.FieldOption);

         string result;
         if (!PropertyNameValidator.aE(field)) {
            result = field;
         } else {
            result = column.s();
         }

         return result;
      }
       /// <summary>
       /// A missing reference means the table's API name; "root" means "" (no prefix).
       /// </summary>
       private string GetReference(ColumnInfo column) {
         string reference = column.hA("other:reference");

         string result;
         if (reference == null) {
            result = apiName;
         } else {
            if (reference.Equals("root")) {
               result = "";
            } else {
               result = reference;
            }
         }

         return result;
      }
       private string GetOperatorText(ComparisonOperator comparison) {
         string result;
         if ((ComparisonOperator)1 == comparison) {
            result = "=";
         } else {
            if ((ComparisonOperator)2 == comparison) {
               result = ">=";
            } else {
               if ((ComparisonOperator)3 == comparison) {
                  result = ">";
               } else {
                  if ((ComparisonOperator)4 == comparison) {
                     result = "<=";
                  } else {
                     if ((ComparisonOperator)5 == comparison) {
                        result = "<";
                     } else {
                        if ((ComparisonOperator)6 == comparison) {
                           result = "!=";
                        } else {
                           if ((ComparisonOperator)11 == comparison) {
                              result = " LIKE ";
                           } else {
                              // Null only for operators that IsSupportedOperator already rejects.
                              result = null;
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
       /// Rebuilds the path, then returns the part after "/latest" first and the part before it
       /// plus "/latest" second; parts needs at least two entries or parts[1] throws.
       /// </summary>
       public string[] SplitLatestPath() {
         BuildResourcePath();
         string[] parts = PropertyNameValidator.hU(resourcePath, "/latest");
         string childPath = parts[1];
         string basePath = parts[0] + "/latest";
         string[] result = new string[2];
         result[0] = childPath;
         result[1] = basePath;

         return result;
      }
       public void SetIncludeFields(bool include) {
         includeFields = include;
      }
       /// <summary>
       /// Columns with Ra() true, in dataSource order.
       /// </summary>
       protected internal ColumnInfo[] GetNonPrimaryAttributes() {
         ResultList<ColumnInfo> matches = new ResultList<ColumnInfo>();
         ColumnInfo[] columns = dataSource.U();
         for (int index = 0; index < columns.Length; index++) {
            ColumnInfo column = columns[index];

            if (column.Ra()) {
               matches.Add(column);
            }
         }

         ColumnInfo[] result = new ColumnInfo[matches.R()];
         for (int index = 0; index < matches.R(); index++) {
            result[index] = matches.y(index);
         }

         return result;
      }
       /// <summary>
       /// Cached once set; the loop does not stop at a match, so the last root column with Ra()
       /// true wins, and the result stays as it was when none match.
       /// </summary>
       public string GetPrimaryEntityName() {

         if (PropertyNameValidator.aE(primaryEntityName)) {
            ColumnInfo[] columns = dataSource.U();
            int index = 0;
            while (index < columns.Length) { ColumnInfo column = columns[index++];

               bool isRootKey = column.Ra() && PropertyNameValidator.KR(column.hA("other:reference"), "root");
               if (isRootKey) {
                  primaryEntityName = column.s();
               }
            }
         }

         string result = primaryEntityName;
         return result;
      }
       /// <summary>
       /// Writes only when a "Finder" entry exists, and removes it from the caller's map so the
       /// loop does not repeat it. {Finder: F, a: 1} gives "&amp;finder=F;a=1".
       /// </summary>
       public void AppendFinderParams(PropertyMap parameters, SqlTextBuilder query) {
         if (parameters.R() == 0) {
            return;
         }

         if (!parameters.ContainsKey("Finder")) {
            return;
         }

         string finder = parameters.a("Finder").ToString();
         parameters.Remove("Finder");

         query.SS("&" + "finder=" + finder);

         ChildIterator keys = parameters.U();
         while (keys.Xm()) {
            string key = keys.oz().ToString();
            query.SS(";" + key + "=" + parameters.a(key));
         }
      }

       public ItemList2<FilterIssue> GetIssues() {
            ItemList2<FilterIssue> result = Issues;
            return result;
        }

       public string GetFallbackPath() {
            string result = parentHref;
            return result;
        }

        public void SetMode(SqlNodeKind kind)
        {
            mode = kind;
        }

        /// <summary>
        /// A column paired with the text value that fills its path placeholder or search term.
        /// </summary>
        public sealed class ColumnValue {
            public ColumnInfo Attribute = null;

            public string Value = "";
        }
   }
}
