using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;


namespace SalesforceConnector {


    /// <summary>
    /// the object processing the 'where' clause
    /// <p>the WHERE clause objects are translated into the string for the target SOQL statement.</p>
    /// <p>For example:</p>
    /// SELECT Subject FROM Task WHERE Account.Id = '001000000000001' AND Type = 'Call'
    /// </summary>
    internal class SoqlWhereBuilder {
        // the entity wrapped in the FROM statement
        private readonly string entityName;

        // the value given by the FilterScope criteria
        private string scopeValue;

        // ignoring all unsupported top-level conditions in 'WHERE'
        private readonly bool ignoreUnsupported;

        // flag passed on to the name resolution
        private readonly bool useApiNames;

        // the connection to salesforce
        private readonly ConnectionHandle connection;

        // the query stmt
        private readonly QueryEntry query;

        // the select clause builder
        private readonly SelectClauseBuilder selectBuilder;

        // the field builder
        private readonly RelationshipFieldBuilder fieldBuilder;

        // the entity info wrapped in 'FROM'
        private readonly RelationshipResolver relationships;

        // the criteria validator
        private readonly CriteriaValidator validator;

        // the collection of unsupported criteria
        private readonly ObjectList<object> unsupportedItems;

        // the counter of processed nested queries
        private int subqueryCount = 0;

        // the collection of allowed date literals
        private readonly HashSet<string> dateLiterals = new HashSet<string>();


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection">connection</param>
        /// <param name="query">statement</param>
        /// <param name="unsupportedItems">collection of unsupported criteria</param>
        /// <param name="relationships">table to query</param>
        /// <param name="fieldBuilder">field builder</param>
        /// <param name="selectBuilder">select clause builder</param>
        /// <param name="ignoreUnsupported">ignore unsupported criteria</param>
        /// <param name="useApiNames">flag passed on to the name resolution</param>
        public SoqlWhereBuilder(ConnectionHandle connection, QueryEntry query, ObjectList<object> unsupportedItems, RelationshipResolver relationships, RelationshipFieldBuilder fieldBuilder, SelectClauseBuilder selectBuilder, bool ignoreUnsupported, bool useApiNames) {
            this.query = query;
            this.relationships = relationships;
            this.connection = connection;

            this.ignoreUnsupported = ignoreUnsupported;
            this.useApiNames = useApiNames;
            this.selectBuilder = selectBuilder;
            this.fieldBuilder = fieldBuilder;

            this.unsupportedItems = unsupportedItems;

            // the object wrapped in FROM
            entityName = (relationships != null && !DataUtils.IsNullOrEmpty(relationships.GetParentTableName()) ? relationships.GetParentTableName() : ((ObjectReference)query).GetName());

            //create the criteria validator
            validator = new CriteriaValidator(connection, entityName, useApiNames, (relationships != null && !DataUtils.IsNullOrEmpty(relationships.GetParentObjectName()) ? relationships.GetParentObjectName() : SalesforceDataLoader.ResolveObjectName(useApiNames, (ConnectionSettings)connection, ((ObjectReference)query).GetName())));

            foreach(string literal in new string[] {"YESTERDAY", "TODAY", "TOMORROW", "LAST_WEEK", "THIS_WEEK", "NEXT_WEEK",
                                                        "LAST_MONTH", "THIS_MONTH", "NEXT_MONTH", "LAST_90_DAYS", "NEXT_90_DAYS",
                                                        "THIS_QUARTER", "LAST_QUARTER", "NEXT_QUARTER", "THIS_YEAR", "LAST_YEAR", "NEXT_YEAR",
                                                        "THIS_FISCAL_QUARTER", "LAST_FISCAL_QUARTER", "NEXT_FISCAL_QUARTER", "THIS_FISCAL_YEAR", "LAST_FISCAL_YEAR", "NEXT_FISCAL_YEAR"
            })
                dateLiterals.Add(literal);

            foreach (string literal in new string[] {"LAST_N_DAYS", "NEXT_N_DAYS", "N_DAYS_AGO", "NEXT_N_WEEKS", "LAST_N_WEEKS", "N_WEEKS_AGO",
                                                               "NEXT_N_MONTHS", "LAST_N_MONTHS", "N_MONTHS_AGO", "NEXT_N_QUARTERS", "LAST_N_QUARTERS", "N_QUARTERS_AGO",
                                                               "NEXT_N_YEARS", "LAST_N_YEARS", "N_YEARS_AGO", "NEXT_N_FISCAL_QUARTERS", "LAST_N_FISCAL_QUARTERS", "N_FISCAL_QUARTERS_AGO",
                                                               "NEXT_N_FISCAL_YEARS", "LAST_N_FISCAL_YEARS", "N_FISCAL_YEARS_AGO"
            })
                dateLiterals.Add(literal);
        }


        /// <summary>
        /// build SOQL for the criteria of the query
        /// </summary>
        /// <returns>SOQL</returns>
        public string GetWhereClause() {
            return query?.GetCriteria() != null ? this.BuildCriteria(query.GetCriteria(), "", true, true) : "";
        }


        /// <summary>
        /// build SOQL statement based on the <see cref="CriteriaNode"/> object
        /// </summary>
        /// <returns>SOQL criteria</returns>
        public string BuildFilterClause() {
            WhereClauseBuilder clause = new WhereClauseBuilder();

            // grab the where clause
            CriteriaNode criteria = query.GetFilterCriteria();

            // check the criteria of 'IN' in the where clause
            // SELECT AccountId FROM Contact WHERE Name IN (SELECT Name FROM Account);
            // This kind of query is NOT supported in SOQL
            if ((criteria is NestedQueryCriteria)) {
                if (((NestedQueryCriteria)criteria).GetSubquery().GetStatement().HasNestedQuery())
                    QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "sql:in", "The where clause cannot support the 'IN' which has the NestedQuery", ignoreUnsupported);
            }

            //check other statements in query
            if (criteria != null) {
                if (relationships != null && relationships.GetJoinCount() > 0) {
                    ObjectList<string> columnNames = new ObjectList<string>();

                    // only handle the columns directly used in output list
                    foreach (RequestRoute route in relationships.GetRelations()) {
                        if (route.IsRunning()) {
                            if (columnNames.Contains(route.expectedHost.ToLower()) == false)
                                columnNames.Add(route.expectedHost.ToLower());

                            if (DataUtils.EqualsIgnoreCase(route.requestedHost, route.pathInfo.GetName()) == false)
                            if (columnNames.Contains(route.requestedHost.ToLower()) == false)
                                columnNames.Add(route.requestedHost.ToLower());
                        }
                    }

                    // iterate through references/hops
                    foreach (EventEntity table in QueryHelpers.CollectTables((ObjectReference)query)) {
                        // get reference name
                        string tableName = table.GetName();
                        if (DataUtils.ListContains(columnNames, tableName, true) == false) {
                            clause.AppendCondition(BuildCriteria(criteria, tableName, false, false));
                        }
                        else {
                            // stop when criteria on the referenced table cannot be honoured
                            int countBefore = unsupportedItems.GetCount();
                            CheckChildCriteria(criteria, tableName);
                            if (countBefore < unsupportedItems.GetCount()) {
                                return "";
                            }
                        }
                    }
                }
                else {
                    clause.AppendCondition(BuildCriteria(criteria, "", false, false));
                }
            }

            // checking table names
            bool exposeConceptual = DataUtils.ToBool(connection.GetProperty("ExposeConceptualEntities"),false);

            if (relationships != null && relationships.GetRelations().GetCount() > 0) {
                if (relationships.GetRelationKind() == RecordKind.Inner) {
                    clause.AppendCondition(BuildNotNullIdClause(relationships.GetRelations()));
                }

                if (exposeConceptual) {
                    foreach (EventEntity table in QueryHelpers.CollectTables((ObjectReference)query)) {
                        // extend the query using the view conditions
                        ObjectMetadata metadata = QueryMetadata.GetObjectMetadata((ConnectionSettings) connection, table.GetName(), true);

                        // the entity raw name
                        string rawName = metadata.GetRawName();

                        // the record type of the view
                        string recordTypeId = metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey);

                        if (DataUtils.IsNullOrEmpty(recordTypeId) == false) {
                            foreach (RequestRoute route in relationships.GetRelations()) {
                                if (route.MatchesRequestedTarget() == false) {
                                    if (route.GetKind() == RecordKind.None && route.MatchesEither() == false && route.IsRunning())
                                        break;

                                    if (DataUtils.EqualsIgnoreCase(rawName, route.pathInfo.GetName())) {
                                        // the main table could be assigned using real name, not the alias
                                        clause.AppendCondition(WhereClauseBuilder.BuildPlainClause("RecordTypeId", "=", "'" + metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey) + "'"));
                                        break;
                                    }
                                    else if (DataUtils.EqualsIgnoreCase(rawName, route.expectedHost) || DataUtils.EqualsIgnoreCase(rawName, route.requestedHost)) {
                                        // for those referenced entities, we need to specify the table name as prefix for the record type condition
                                        clause.AppendCondition(WhereClauseBuilder.BuildPlainClause(DataUtils.Coalesce(route.alias, route.label) + ".RecordTypeId", "=", "'" + metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey) + "'"));
                                        break;
                                    }
                                }
                                else if (QueryHelpers.MatchesLookup(route, table, relationships.GetAmbiguousAliases())) {
                                    clause.AppendCondition(WhereClauseBuilder.BuildPlainClause("RecordTypeId", "=", "'" + metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey) + "'"));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (exposeConceptual) {
                foreach (EventEntity table in QueryHelpers.CollectTables((ObjectReference)query)) {
                    // extend the query using the view conditions
                    ObjectMetadata metadata = QueryMetadata.GetObjectMetadata((ConnectionSettings) connection, table.GetName(), true);

                    if (DataUtils.IsNullOrEmpty(metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey)) == false)
                        clause.AppendCondition(WhereClauseBuilder.BuildPlainClause("RecordTypeId", "=", "'" + metadata.GetAttribute(ConceptualEntitiesReader.RecordTypeIdKey) + "'"));
                }
            }

            return clause.ToString();
        }


        /// <summary>
        /// build SOQL for WHERE clause
        /// </summary>
        /// <param name="criteria">query tree</param>
        /// <param name="referenceName">ref name</param>
        /// <param name="wrapped">wrapped inside sub-query?</param>
        /// <param name="idsQuery">indicate the ids bulk query</param>
        /// <returns>SOQL</returns>
        public string BuildCriteria(CriteriaNode criteria, string referenceName, bool wrapped, bool idsQuery) {
            subqueryCount = 0;

            // process the where clause
            if (criteria == null) {
                return "";
            }
            else if (criteria is LogicalCriteria) {
                // check special criteria related to multiple entities query
                bool hasCurrency = QueryHelpers.ContainsCurrencyRef(criteria);
                bool hasOr = ContainsOr(criteria);

                bool currencyWithOr = hasCurrency && hasOr;
                bool currencyOnly = hasCurrency && !currencyWithOr;

                // process the criteria
                string objectName = DataUtils.Coalesce(referenceName, entityName);
                bool noLinkedEntity = false;

                if (DataUtils.EqualsIgnoreCase(SalesforceDataLoader.ResolveObjectName(useApiNames, (ConnectionSettings) connection, objectName), "ContentDocumentLink")) {
                    FieldTable fields = useApiNames ? QueryMetadata.GetFieldTable((ConnectionSettings) connection, objectName) : null;
                    noLinkedEntity = (HasLinkedEntityIdFilter(criteria, fields) == false);
                }

                return ProcessCriteria(criteria, new FilterSpec(referenceName, wrapped, idsQuery, hasOr, currencyWithOr, currencyOnly, noLinkedEntity));
            }
            else if (criteria is CriteriaWrapper) {
                return BuildCriteria((CriteriaNode) ((CriteriaWrapper) criteria).GetInner(), referenceName, true, idsQuery);
            }
            else {
                return ProcessCriteria(criteria, new FilterSpec(referenceName, wrapped, idsQuery, false, false, false, false));
            }
        }


        /// <summary>
        /// handle the where clause
        /// </summary>
        /// <param name="criteria">query tree</param>
        /// <param name="spec">criteria information</param>
        /// <returns>SOQL result</returns>
        private string ProcessCriteria(CriteriaNode criteria, FilterSpec spec) {
            // check the type and then process the statements
            if (criteria is LogicalCriteria) {
                return ProcessLogical((LogicalCriteria) criteria, spec);
            }
            else if (criteria is CriteriaWrapper) {
                return ProcessCriteria((CriteriaNode) ((CriteriaWrapper) criteria).GetInner(), FilterSpec.CloneWithNegation(spec, true));
            }
            else if (criteria is RequestContext) {
                return ProcessComparison((RequestContext) criteria, spec);
            }
            else {
                unsupportedItems.Add(criteria);
                return "";
            }
        }


        /// <summary>
        /// handle the comparison statement
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="spec">criteria information</param>
        /// <returns>SOQL result</returns>
        private string ProcessComparison(RequestContext criteria, FilterSpec spec) {
            // check the dependent functions and operands
            string error = validator.ValidateComparison(criteria, spec);
            string result;

            if (DataUtils.IsNullOrEmpty(error)) {
                if (criteria is NestedQueryCriteria) {
                    string nested = ProcessNestedQuery((NestedQueryCriteria) criteria, spec);
                    result = DataUtils.Coalesce(nested, "");
                }
                else if (spec.IsWrapped()) {
                    result = ProcessHaving(criteria);
                }
                else {
                    result = ProcessBasicComparison(criteria, spec.IsNegated());
                }
            }
            else {
                QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "", error, ignoreUnsupported);
                result = "";
            }

            return result;
        }


        /// <summary>
        /// handle the AND/OR statement
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="spec">criteria information</param>
        /// <returns>SOQL result</returns>
        private string ProcessLogical(LogicalCriteria criteria, FilterSpec spec) {
            FilterSpec childSpec = FilterSpec.CloneWithNegation(spec,false);
            string left = ProcessCriteria((CriteriaNode) criteria.GetLeft(), childSpec);
            string right = ProcessCriteria((CriteriaNode) criteria.GetRight(), childSpec);

            if (criteria.GetOperator() == LogicalOperator.Or && QueryHelpers.IsSupplementalName(entityName))
            {
                QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "300", "Only AND logic operator is supported in views", ignoreUnsupported);
                return "";
            }
            else {
                if (DataUtils.IsNullOrEmpty(left) == false && DataUtils.IsNullOrEmpty(right) == false) {
                    return WhereClauseBuilder.BuildLogicalClause(left, criteria.GetOperator(), right, (spec.IsNullable()==false));
                }
                else {
                    if (criteria.GetOperator() != LogicalOperator.Or) {
                        if (DataUtils.IsNullOrEmpty(left) == false) {
                            return left;
                        }
                        else if (DataUtils.IsNullOrEmpty(right) == false) {
                            return right;
                        }
                    }
                    return "";
                }
            }
        }


        /// <summary>
        /// process the criteria with inner query requirement
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="spec">criteria information</param>
        /// <returns>SOQL result</returns>
        private string ProcessNestedQuery(NestedQueryCriteria criteria, FilterSpec spec) {
            if (criteria.GetRight() is ParentReferenceCriteria && criteria.GetSubquery() != null) {
                // validate the inner SOQL
                string error = validator.ValidateSubqueryCriteria(criteria, FilterSpec.CloneWithIndex(spec, this.subqueryCount));

                if (DataUtils.IsNullOrEmpty(error) == false) {
                    ParentReferenceCriteria reference = (ParentReferenceCriteria) criteria.GetRight();

                    // log the error message without interrupting the whole work
                    QueryHelpers.CollectOrThrow(unsupportedItems, reference, "", error, ignoreUnsupported);
                }
                else {
                    this.subqueryCount++;
                    return ProcessBasicComparison((RequestContext) criteria, spec.IsNegated());
                }
            }

            return null;
        }


        /// <summary>
        /// process the HAVING criteria
        /// </summary>
        /// <param name="criteria">criteria</param>
        /// <returns>SOQL segment</returns>
        private string ProcessHaving(RequestContext criteria) {
            Expression left = criteria.GetLeft();

            string error = "The HAVING clause can only have aggregate functions in the criteria.";
            if (left is FunctionExpression) {
                error = validator.ValidateHavingClause((FunctionExpression) left, new FilterSpec("", false, true, false, false, false, false));
                if (DataUtils.IsNullOrEmpty(error)) {
                    string functionName = ((FunctionExpression)left).GetName();
                    ColumnEntry column = (ColumnEntry) ((FunctionExpression)left).GetArguments().GetAt(0);
                    string fieldName = fieldBuilder.BuildFieldInfo(column).Select;

                    return WhereClauseBuilder.BuildPlainClause(functionName + "(" + fieldName + ")", ToSoqlOperator(criteria.GetOperator()), criteria.GetRight().GetValue().ToText(null, connection.GetValueConverter().GetCulture()));
                }
            }

            QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "sql:having", error, ignoreUnsupported);
            return "";
        }


        /// <summary>
        /// process the basic comparison statement
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="leftIsColumn">indicate whether table columns or other expression on the left</param>
        /// <returns>SOQL result</returns>
        private string ProcessBasicComparison(RequestContext criteria, bool leftIsColumn) {
            if (criteria == null) {
                return "";
            }
            else {
                Expression left = criteria.GetLeft();
                if (left is FunctionExpression) {
                    // statement with function
                    return ProcessFunctionComparison(criteria, leftIsColumn);
                }
                else if (left is AllDayEventField) {
                    // statement with a field
                    return ProcessFieldComparison(criteria, leftIsColumn);
                }
                else {
                    QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "500", "Complex criteria", ignoreUnsupported);
                    return "";
                }
            }
        }


        /// <summary>
        /// process the statement including functions
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="leftIsColumn">indicate whether table columns or other expression on the left</param>
        /// <returns>SOQL result</returns>
        private string ProcessFunctionComparison(RequestContext criteria, bool leftIsColumn) {
            // check the dependent functions and operands
            string error = validator.ValidateFunctionCriteria(criteria);

            if (DataUtils.IsNullOrEmpty(error) == false) {
                QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "500", error, ignoreUnsupported);
                return "";
            }
            else {
                // get the return type of the function
                int dataType = -1;
                FunctionExpression function = (FunctionExpression) criteria.GetLeft();
                try {
                    dataType = connection.GetFunctionRegistry(null).Find(function).GetReturnType();
                }
                catch (Exception) {
                }

                string functionText = selectBuilder.BuildFunctionExpression(function);
                string value;

                // convert the value without field information
                value = FormatValue(criteria.GetRight(), criteria.GetOperator(), null, dataType);

                return WhereClauseBuilder.BuildGroupedClause(functionText, "=", value, true);
            }
        }


        /// <summary>
        /// process the statement including a field
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <param name="leftIsColumn">indicate whether table columns or other expression on the left</param>
        /// <returns>SOQL result</returns>
        private string ProcessFieldComparison(RequestContext criteria, bool leftIsColumn) {
            // the left
            Expression left = criteria.GetLeft();

            // the field name on the left
            string fieldName = ((AllDayEventField) left).GetFieldName();

            // the right
            Expression right = criteria.GetRight();

            // validate the criteria
            string error = validator.ValidateCriteria(criteria);

            if (DataUtils.IsNullOrEmpty(error) == false) {
                QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "500", error, ignoreUnsupported);
                return "";
            }
            else {
                if (DataUtils.EqualsIgnoreCase(fieldName, "FilterScope")) {
                    // FilterScope changes the scope of the returned data

                    // the operator must be = and the value a constant
                    if (right is ConstantExpression && criteria.GetOperator() == ComparisonOperator.Equal) {
                        // the value is not used in the criteria but kept as the scope
                        this.scopeValue = right.GetValue().GetText(null);
                        return "";
                    }
                    else {
                        throw new SoapFaultException("", "Incorrect filter scope detected.");
                    }
                }
                else {
                    // resolve the name of the field used in SOQL
                    string tableName = DataUtils.Coalesce(((AllDayEventField) left).GetTableName(), entityName);
                    FieldTable fields = QueryMetadata.GetFieldTable((ConnectionSettings) connection, tableName);
                    FieldDescriptor2 field = fields.GetField(fieldName);

                    string soqlName = null;

                    if (fieldBuilder is ChildRelationshipFieldBuilder) {
                        ColumnEntry column = (ColumnEntry) left;
                        RelationshipFieldInfo info = fieldBuilder.BuildFieldInfo(column);
                        soqlName = info.Select;

                        if (DataUtils.IsNullOrEmpty(field.GetAttribute("polymorphicnamepointing")) == false) {
                            // use the type field name to determine the field the criteria is applied on
                            soqlName = BuildTypeFieldName(field, soqlName);
                        }
                    }
                    else {
                        if (DataUtils.IsNullOrEmpty(field.GetAttribute("polymorphicnamepointing")) == false) {
                            soqlName = GetTypeFieldName(field);
                        }
                    }

                    if (soqlName == null) {
                        // use the default column name
                        soqlName = SalesforceDataLoader.ResolveColumnName(useApiNames, fields, fieldName);
                    }

                    if (right is ParentReferenceCriteria) {
                        ICommand command = ((ParentReferenceCriteria) right).GetCommand();
                        QueryStatementAdapter statement = new QueryStatementAdapter(connection, command, ignoreUnsupported);

                        string subquery = WhereClauseBuilder.BuildSubquery(statement.GetTableName(), SalesforceDataLoader.ResolveObjectName(useApiNames, (ConnectionSettings) connection, ((ObjectReference)command).GetName()), statement.GetWhereClause());

                        return WhereClauseBuilder.BuildGroupedClause(soqlName, GetOperatorForField(field, criteria.GetOperator()), subquery, true);
                    }
                    else {
                        // combine field/operator/value to SOQL text segment
                        bool isIdField = SalesforceDataLoader.IsIdOrReference(field);

                        try {
                            string value = FormatValue(right, criteria.GetOperator(), field);
                            return WhereClauseBuilder.BuildClause(soqlName, GetOperatorForField(field, criteria.GetOperator()), value, true, leftIsColumn);
                        }
                        catch (Exception ex) {
                            string message = DataUtils.GetMessage(ex);
                            if ((ex is OperationFailedException) && DataUtils.ContainsText(message, "Invalid Salesforce ID", true) && isIdField) {
                                QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "500", error, ignoreUnsupported);
                                return "";
                            }
                            else {
                                throw;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// handle the type field which is specific to polymorphic relationship
        /// </summary>
        /// <param name="field">relationship</param>
        /// <param name="name">name</param>
        /// <returns>type field name</returns>
        private string BuildTypeFieldName(FieldDescriptor2 field, string name) {
            string[] parts = DataUtils.Split(name, ".");

            if (parts.Length > 1) {
                // to support up-link
                SqlBuilder builder = new SqlBuilder();
                for (int index = 0; index < parts.Length; index++) {
                    if (index == parts.Length - 1) {
                        builder.Append(GetTypeFieldName(field));
                    }
                    else {
                        builder.Append(parts[index]).Append(".");
                    }
                }

                return builder.ToString();
            }
            else {
                return GetTypeFieldName(field);
            }
        }


        /// <summary>
        /// report all criteria on the child relationship in the node
        /// </summary>
        /// <param name="criteria">query stmt</param>
        /// <param name="tableName">table name</param>
        private void CheckChildCriteria(CriteriaNode criteria, string tableName) {
            if (criteria is LogicalCriteria) {
                CheckChildCriteria((CriteriaNode) ((LogicalCriteria) criteria).GetLeft(), tableName);
                CheckChildCriteria((CriteriaNode) ((LogicalCriteria) criteria).GetRight(), tableName);
            }
            else if (criteria is CriteriaWrapper) {
                CheckChildCriteria((CriteriaNode) ((CriteriaWrapper) criteria).GetInner(), tableName);
            }
            else if (criteria is RequestContext) {
                // criteria on the child relationship
                if (QueryHelpers.ContainsFieldRef(tableName, (RequestContext) criteria)) {
                    QueryHelpers.CollectOrThrow(unsupportedItems, criteria, "", "SUBSOQL: Criteria that could not be honoured in p2C relationship queries is found!", ignoreUnsupported);
                }
            }
        }


        /// <summary>
        /// require the Id of each related table to be set
        /// </summary>
        /// <param name="routes">the related tables</param>
        /// <returns>SOQL for that</returns>
        private string BuildNotNullIdClause(ObjectList<RequestRoute> routes) {
            WhereClauseBuilder clause = new WhereClauseBuilder();
            foreach (RequestRoute route in routes) {
                clause.AppendCondition(WhereClauseBuilder.BuildPlainClause(DataUtils.Coalesce(route.alias, route.label) + ".Id", "!=", "NULL"));
            }

            return clause.ToString();
        }


        /// <summary>
        /// check whether the criteria filters LinkedEntityId with '='
        /// </summary>
        /// <param name="criteria">stmt</param>
        /// <param name="fields">fields of the table</param>
        /// <returns>true (yes), false (no)</returns>
        private bool HasLinkedEntityIdFilter(CriteriaNode criteria, FieldTable fields) {
            if (criteria == null) {
                return false;
            }
            else if (criteria is LogicalCriteria) {
                // and, or
                return HasLinkedEntityIdFilter((CriteriaNode) ((LogicalCriteria) criteria).GetLeft(), fields) || HasLinkedEntityIdFilter((CriteriaNode) ((LogicalCriteria) criteria).GetRight(), fields);
            }
            else if (criteria is CriteriaWrapper) {
                // parenthesis
                return HasLinkedEntityIdFilter((CriteriaNode) ((CriteriaWrapper) criteria).GetInner(), fields);
            }
            else if (criteria is RequestContext) {
                // here we could only have basic comparison
                RequestContext comparison = (RequestContext) criteria;
                return (comparison.GetOperator() == ComparisonOperator.Equal && DataUtils.EqualsIgnoreCase(SalesforceDataLoader.ResolveColumnName(useApiNames, fields, comparison.GetColumnName()), "LinkedEntityId"));
            }
            else {
                return false;
            }
        }


        /// <summary>
        /// check whether the statement contains an OR operator
        /// </summary>
        /// <param name="criteria">statement</param>
        /// <returns>true (yes), false (no)</returns>
        private bool ContainsOr(CriteriaNode criteria) {
            if (criteria is LogicalCriteria) {
                if (((LogicalCriteria) criteria).GetOperator() == LogicalOperator.Or) {
                    return true;
                }
                else {
                    return ContainsOr((CriteriaNode) ((LogicalCriteria) criteria).GetLeft()) || ContainsOr((CriteriaNode) ((LogicalCriteria) criteria).GetRight());
                }
            }
            else {
                return false;
            }
        }


        /// <summary>
        /// Append '.Type' to a 'polymorphicnamepointing' relationship name.
        /// </summary>
        /// <param name="field">relationship</param>
        /// <returns>SOQL text</returns>
        private string GetTypeFieldName(FieldDescriptor2 field) {
            return field.GetAttribute("polymorphicnamepointing") + ".Type";
        }


        /// <summary>
        /// process the right operand when it is a list
        /// </summary>
        /// <param name="list">right operand</param>
        /// <param name="op">operator</param>
        /// <param name="field">the left field info</param>
        /// <returns>SOQL statement</returns>
        private string FormatListValue(ListLiteral list, ComparisonOperator op, FieldDescriptor2 field) {
            SqlBuilder builder = new SqlBuilder("(");
            Expression[] items = list.GetItems();

            for (int index = 0; index < items.Length; index++) {
                string value = FormatValue(items[index], op, field);

                if (index > 0) {
                    builder.Append(",");
                }
                builder.Append(value);
            }
            builder.Append(")");

            return builder.ToString();
        }


        /// <summary>
        /// process the right operand when it is a single value
        /// </summary>
        /// <param name="value">right operand</param>
        /// <param name="op">operator</param>
        /// <param name="field">the left field info</param>
        /// <returns>SOQL statement</returns>
        private string FormatValue(Expression value, ComparisonOperator op, FieldDescriptor2 field) {
            string text = FormatValue(value, op, field, -1);
            return text;
        }


        /// <summary>
        /// process the right operand when it is a single value
        /// </summary>
        /// <param name="value">right operand</param>
        /// <param name="op">operator</param>
        /// <param name="field">the left field info</param>
        /// <param name="dataType">data type used when there is no field info</param>
        /// <returns>SOQL statement</returns>
        private string FormatValue(Expression value, ComparisonOperator op, FieldDescriptor2 field, int dataType) {
            // a list of values
            if (value is ListLiteral) {
                return FormatListValue((ListLiteral) value, op, field);
            }

            // the salesforce type of the field
            string sfType = "";

            // whether booleans are compared as booleans
            bool booleansAsStrings = connection.GetBoolProperty("DBAmpBooleansAsStrings", false);

            if (field != null) {
                sfType = field.GetAttribute("sf_type");
            }

            string error = validator.ValidateValueForField(value, op, field);
            if (DataUtils.IsNullOrEmpty(error) == false) {
                throw new OperationFailedException("500", error);
            }

            // the right value type
            int type = (field == null ? dataType : field.GetDataType());

            // grab the value data on the right
            string text = value.GetValue().ToText("", CultureInfo.InvariantCulture);

            if (DataUtils.IsNullOrEmpty(text)) {
                if (value.GetValue().GetNullHandling() == NullHandling.Null) {
                    return "null ";
                }
                else {
                    return "''";
                }
            }
            else {
                if (value is ConstantExpression && SalesforceDataLoader.IsIdOrReference(field)) {
                    // only 15- and 18-character Ids are accepted
                    if (text.Length != 15 && text.Length != 18) {
                        return QueryHelpers.EscapeLiteral("", op);
                    }
                    else {
                        return QueryHelpers.EscapeLiteral(text, op);
                    }
                }
                else {
                    if (type == 8 || type == 7) {
                        double number = (double) connection.GetValueConverter().Convert(text, 8, -1);
                        return DataUtils.FormatDouble(number);
                    }
                    else if (type == 3) {
                        return DataUtils.ToBool(text, false) ? "true" : "false";
                    }
                    else if (type == 16) {
                        // boolean
                        if (booleansAsStrings && DataUtils.EqualsIgnoreCase(sfType, "boolean")) {
                            return DataUtils.ToBool(text, false) ? "true" : "false";
                        }
                        else {
                            return QueryHelpers.EscapeLiteral(text, op);
                        }
                    }
                    else if (type == 17) {
                        return SalesforceDataLoader.FormatTimeValue(text);
                    }
                    else if (type == 5 || type == 6) {
                        // predefined date literals are passed to salesforce directly, other values are converted as dates
                        if ((dateLiterals.Contains(DataUtils.ToUpper(text))) || (DataUtils.ContainsValue(text, ":", false)) && (dateLiterals.Contains(DataUtils.ToUpper(DataUtils.Split(text, ":")[0]))) && IsDateLiteralWithCount(text)) {
                            return text;
                        }
                        else {
                            // process the date string
                            DateFormatter date = DateFormatter.Parse(text, false, true);

                            if (type == 6) {
                                return date.Format("");
                            }
                            else {
                                return date.Format("yyyy-MM-dd");
                            }
                        }
                    }
                    else {
                        return text;
                    }
                }
            }
        }


        /// <summary>
        /// check that a date literal with a count has the form NAME:number
        /// </summary>
        /// <param name="text">value</param>
        /// <returns>true (yes), false (no)</returns>
        private static bool IsDateLiteralWithCount(string text) {
            return Regex.IsMatch(text, @"^\s*[A-Za-z0-9_]+\s*:\s*\d+\s*$");
        }


        /// <summary>
        /// get the operator for the field, for example includes/excludes on multi-select picklists
        /// </summary>
        /// <param name="field">info of the operand</param>
        /// <param name="op">operator</param>
        /// <returns>SOQL operator</returns>
        private string GetOperatorForField(FieldDescriptor2 field, ComparisonOperator op) {
            return GetOperatorForType(field.GetAttribute("other:sf_type"), op);
        }


        /// <summary>
        /// get the operator for the salesforce type, for example includes/excludes on multi-select picklists
        /// </summary>
        /// <param name="sfType">salesforce type of the operand</param>
        /// <param name="op">operator</param>
        /// <returns>SOQL operator</returns>
        private string GetOperatorForType(string sfType, ComparisonOperator op) {
            if (DataUtils.EqualsIgnoreCase(sfType, "multipicklist")) {
                if (op==ComparisonOperator.In) {
                    return "includes";
                }
                else if (op==ComparisonOperator.NotIn) {
                    return "excludes";
                }
            }

            return ToSoqlOperator(op);
        }



        /// <summary>
        /// convert the operator to the specific operator against null value place
        /// </summary>
        /// <param name="op">operator</param>
        /// <returns>SOQL operator after the conversion</returns>
        private string ToSoqlOperator(ComparisonOperator op) {
            if (op == ComparisonOperator.Is) {
                return "=";
            }
            else if (op == ComparisonOperator.IsNot) {
                return "!=";
            }
            else {
                return RequestContext.GetOperatorText(op);
            }
        }


        /// <summary>
        /// the value given by the FilterScope criteria
        /// </summary>
        /// <returns>the scope value</returns>
        public string GetScope() {
            return this.scopeValue;
        }
    }
}
