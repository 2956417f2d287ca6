/*
 * Wraps one parsed statement and exposes values derived from it, mostly by delegating to a
 * QueryPlan built on first use. EnsureInitialized builds the plan once, and only for
 * DescribeProvider statements; it records the object name, whether the relationship graph has
 * joins and whether the graph root is an outer operation. For PrZ statements it only copies
 * statement.b() into objectName. Most getters call EnsureInitialized first and then read the plan.
 * GetStartTime and GetEndTime instead walk the filter tree of a PrZ statement for date bounds. The
 * parameters list given to the QueryPlan is the same list GetScopeObjects returns.
 */
using System;

namespace SalesforceConnector {
    internal class QueryStatementWrapper : MbE {
        /// <summary>
        /// Stays null unless the statement is a DescribeProvider, so plan-based getters require
        /// that statement kind.
        /// </summary>
        private QueryPlan plan = null;
        private readonly IQueryObject statement;
        private readonly IConnection connection;
        /// <summary>
        /// The same list is passed to the QueryPlan and returned unchanged by GetScopeObjects.
        /// </summary>
        private readonly ItemList<object> parameters;
        private readonly bool forValidation;
        /// <summary>
        /// True when either UseDisplayNames or StripCustomSuffix is set. It is passed to the plan
        /// and to field-name resolution in GetPolymorphicRelations.
        /// </summary>
        private readonly bool useDisplayNames;
        /// <summary>
        /// Memo for GetCachedName, filled from the plan on first use.
        /// </summary>
        private string cachedName = null;
        private string objectName = null;
        /// <summary>
        /// Date bounds set by ParseDateRange from DateFormatter output. A bound is an empty string
        /// when its date text could not be converted.
        /// </summary>
        private string endTime = null;
        private string startTime = null;
        /// <summary>
        /// Guards EnsureInitialized so the plan is built at most once.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// This flag and isOuterQuery are set only when the statement has Po entries and the graph
        /// has relationships; otherwise both stay false.
        /// </summary>
        private bool hasAggregates = false;
        private bool isOuterQuery = false;

        public QueryStatementWrapper(IConnection connection, IQueryObject statement, bool forValidation) {
            this.statement = statement;
            this.connection = connection;
            this.forValidation = forValidation;
            parameters = new ItemList<object>();
            useDisplayNames = ((ConfigProvider)connection).Yh("UseDisplayNames", false) || ((ConfigProvider)connection).Yh("StripCustomSuffix", false);
        }

        public string GetDisplayName() {
            EnsureInitialized();
            string sName = plan.GetConceptualText();
            return sName;
        }

        public string GetAlias() {
            EnsureInitialized();
            string sAlias = plan.GetConceptualDetail();
            return sAlias;
        }

        public string GetCachedName() {
            EnsureInitialized();

            string sName;
            // Null means not fetched yet, so a null result from the plan is fetched again on the
            // next call.
            if (cachedName != null) {
                sName = cachedName;
            } else {
                cachedName = plan.GetTableName();
                sName = cachedName;
            }
            return sName;
        }

        public string GetFieldAlias() {
            EnsureInitialized();
            string sAlias = plan.GetReferenceText();
            return sAlias;
        }

        public string GetSourceName() {
            EnsureInitialized();
            string sSourceName = plan.GetChildText();
            return sSourceName;
        }

        public string GetStartTime() {

            // Only PrZ statements parse, and only while this bound is null or empty, so a missing
            // bound is parsed again on each call. The columns from MetadataHelper.rr are the only
            // column names ParseDateRange accepts. One parse can set both bounds.
            if (statement is PrZ && (startTime == null || startTime.Equals(""))) {
                EnsureInitialized();
                string[] columns = MetadataHelper.rr(connection, statement.PN(), connection.TM());
                ParseDateRange(statement.Ph(), columns);
            }
            string sStartTime = startTime;
            return sStartTime;
        }

        public string GetEndTime() {

            if (statement is PrZ && (this.endTime == null || this.endTime.Equals(""))) {
                EnsureInitialized();
                string[] columns = MetadataHelper.rr(connection, statement.PN(), connection.TM());
                ParseDateRange(statement.Ph(), columns);
            }
            string sEndTime = this.endTime;
            return sEndTime;
        }

        public bool IsSemiJoinTarget() {
            EnsureInitialized();
            // True only for PSN statements. EnsureInitialized still runs first so objectName is
            // set.
            bool bResult = statement is PSN;
            return bResult;
        }

        public string GetRelationAlias() {

            EnsureInitialized();
            string name = plan.GetRelationshipGraph().BuildJoinColumnList();
            return name;
        }

        /// <summary>
        /// Only triggers lazy initialization. HasAggregates does not initialize on its own, so it
        /// reports false until Refresh or another initializing getter has run.
        /// </summary>
        public void Refresh() {

            EnsureInitialized();
            return;
        }

        public bool HasAggregates() {

            return hasAggregates;
        }

        public bool IsOuterQuery() {

            EnsureInitialized();
            return isOuterQuery;
        }

        public string GetQueryAlias() {

            EnsureInitialized();
            string sAlias = plan.GetWhereClause();
            return sAlias;
        }

        /// <summary>
        /// Maps a relationship key to an XML fragment that pairs a field with its AS name, for
        /// dotted select columns. The first branch takes lowered names where "__r." appears after
        /// the start and its dot is the first dot, with text after it. For example, "owner__r.name"
        /// qualifies, while "a.b__r.c" fails because its first dot comes earlier and falls to the
        /// second branch.
        /// </summary>
        public ConnectorTypeMap<string, string> GetRelationshipValues() {

            ConnectorTypeMap<string, string> aliases = new ConnectorTypeMap<string, string>();

            for (int i = 0; i < statement.PB().U(); i++) {
                string sTableColumnsRow = statement.PB().E(i).j();
                string sTableColumnsRowLower = sTableColumnsRow.ToLower();

                if (sTableColumnsRowLower.IndexOf("__r.") > 0 && sTableColumnsRowLower.IndexOf("__r.") + 3 == sTableColumnsRowLower.IndexOf(".") && sTableColumnsRowLower.Length > sTableColumnsRowLower.IndexOf(".") + 1) {
                    string sPrefix = ColumnPathHelper.d(sTableColumnsRowLower, 0, sTableColumnsRowLower.IndexOf('.'));
                    sTableColumnsRowLower = ColumnPathHelper.TP(sTableColumnsRowLower, sPrefix.Length + 1);
                    string sAlias = GetAsName(i);
                    // Columns without an AS name add nothing, because GetAsName yields an empty
                    // string for them.
                    if (!sAlias.Equals("")) {
                        aliases.hA(sPrefix, SafeStringUtil.kB("<{0}>{1}</{0}>", new string[] { SafeStringUtil.PX(sTableColumnsRowLower), sAlias }));
                    }
                } else if (sTableColumnsRow.IndexOf(".") > 0) {
                    string[] sTableColumnPair = SafeStringUtil.yD(sTableColumnsRow, true, '.');
                    if (sTableColumnPair.Length == 2 && !SafeStringUtil.yA(sTableColumnPair[0], statement.b())) {
                        string sAlias = GetAsName(i);
                        if (!sAlias.Equals("")) {
                            aliases.hA(sTableColumnPair[0] + "@evdefen_relation", SafeStringUtil.kB("<{0}>{1}</{0}>", new string[] { sTableColumnPair[1], sAlias }));
                        }
                    }
                }
            }

            ConnectorTypeMap<string, string> relationHash = aliases;
            return relationHash;
        }

        //Returns list of polymorphic related objects
        public ItemList<ColumnMapping> GetPolymorphicRelations() {

            // First pass: keeps selected columns whose IsPolymorphic metadata holds, recording the
            // resolved field name, the AS name and RelationShipName.
            ItemList<ColumnMapping> children = new ItemList<ColumnMapping>();
            ColumnListBuilder objects = MetadataHelper.Xe(connection, statement.b());

            EnumerableList<FieldDescriptor> cols = statement.PB();
            for (int i = 0; i < cols.U(); i++) {
                string sColumnName = cols.E(i).j();
                string sLookup = cols.E(i).R();
                ColumnDescriptor meta;
                if (objects.i(sColumnName, sLookup)) {
                    meta = objects.E(sColumnName);
                    bool bPoly = SafeStringUtil.yH(meta.FM("IsPolymorphic"), false);
                    if (bPoly) {
                        ColumnMapping child = new ColumnMapping();
                        child.CatalogName = SalesforceCommand.ResolveFieldName(useDisplayNames, objects, sColumnName);
                        child.SchemaName = GetAsName(i);
                        child.DataType = meta.FM("RelationShipName");
                        children.Add(child);
                    }
                }
            }

            // Second pass: looks for selected companion columns named <field>Type and
            // <field>ExternalFieldName, so for WhatId these are WhatIdType and
            // WhatIdExternalFieldName. A child is returned only when SafeStringUtil.Pd is false
            // for both aliases.
            ItemList<ColumnMapping> newChildren = new ItemList<ColumnMapping>();
            using (ItemCursor<ColumnMapping> cursor = children.S()) {
                while (cursor.MoveNext()) {
                    ColumnMapping child = cursor.Current;

                    string sTypeCol = child.CatalogName + "Type";
                    string sExtFieldCol = child.CatalogName + "ExternalFieldName";
                    for (int k = 0; k < cols.U(); k++) {
                        // When a companion name is selected more than once, the last match's alias
                        // is kept.
                        if (SafeStringUtil.yA(sTypeCol, cols.E(k).j())) {
                            child.TableName = GetAsName(k);
                        } else if (SafeStringUtil.yA(sExtFieldCol, cols.E(k).j())) {
                            child.ColumnName = GetAsName(k);
                        }
                    }

                    if (!SafeStringUtil.Pd(child.TableName) && !SafeStringUtil.Pd(child.ColumnName)) {
                        newChildren.Add(child);
                    }
                }
            }

            return newChildren;
        }

        /// <summary>
        /// Returns the AS name of the select column at index, or an empty string when reading it
        /// throws. The exception goes to connection.TM().eq when TM() is not null.
        /// </summary>
        private string GetAsName(int index) {
            string sAsName = "";
            try {
                sAsName = statement.PB().E(index).Pl().PX().S("");
            } catch (Exception ex) {
                if (connection.TM() != null) {
                    connection.TM().eq(3, "", ex);
                }
            }
            return sAsName;
        }

        /// <summary>
        /// Returns ct.W() directly for PrA statements and an empty list for any other kind.
        /// Failures are rethrown as SalesforceJobException.
        /// </summary>
        public EnumerableList<ICustomFieldDefinition> GetCreateTableRows() {
            EnumerableList<ICustomFieldDefinition> createTableStatements = new EnumerableList<ICustomFieldDefinition>();
            if (statement is PrA) {
                try {
                    PrA ct = (PrA)statement;
                    return ct.W();
                } catch (Exception ex) {
                    throw new SalesforceJobException("Create table exception: " + SafeStringUtil.qP(ex));
                }
            }
            return createTableStatements;
        }

        /// <summary>
        /// Same pattern for FilteredQuery statements, returning at.y().g().
        /// </summary>
        public EnumerableList<ICustomFieldDefinition> GetAlterTableRows() {
            EnumerableList<ICustomFieldDefinition> alterTableStatements = new EnumerableList<ICustomFieldDefinition>();
            if (statement is FilteredQuery) {
                try {
                    FilteredQuery at = (FilteredQuery)statement;
                    return at.y().g();
                } catch (Exception ex) {
                    throw new SalesforceJobException("Alter table exception: " + SafeStringUtil.qP(ex));
                }
            }
            return alterTableStatements;
        }

        /// <summary>
        /// Throws for anything but FilteredQuery, unlike the two list getters above, which fall
        /// back to an empty list.
        /// </summary>
        public DdlAction GetAlterTableStatement() {
            //only available on alter table
            DdlAction addCol;
            if (statement is FilteredQuery) {
                FilteredQuery at = (FilteredQuery)statement;
                addCol = at.y().y();
            } else {
                throw new SalesforceJobException("Invalid statement type");
            }
            return addCol;
        }

        /// <summary>
        /// objectName starts as ColumnResolver.GetTableName. It becomes the graph's root table when
        /// the statement has Po entries and the graph has relationships. Other statement kinds
        /// cache nothing, so this branch can run on every call.
        /// </summary>
        public void EnsureInitialized() {

            if (statement is DescribeProvider) {
                if (!initialized) {

                    DescribeProvider st = (DescribeProvider)statement;

                    objectName = ColumnResolver.GetTableName(st);
                    plan = new QueryPlan((ConfigProvider)connection, st, parameters, useDisplayNames, forValidation);
                    if (st.Po() != null && st.Po().U() > 0) {
                        RelationshipGraph cs = plan.GetRelationshipGraph();
                        if (cs.GetRelationshipCount() > 0) {
                            hasAggregates = cs.GetJoinCount() > 0;
                            isOuterQuery = cs.GetRootKind() == QueryOperation.Outer;
                            objectName = cs.GetRootTableName();
                        }
                    }
                    initialized = true;
                }
            } else {
                if (statement is PrZ) {
                    objectName = statement.b();
                }
            }
        }

        /// <summary>
        /// Walks a GetDeleted filter tree. Comparisons with &gt; or &gt;= on one of the given
        /// columns set startTime, and &lt; or &lt;= set endTime. Boolean nodes check their left
        /// side first, then the operator: Or throws, while And and any other operator pass on to
        /// the right side. For example, "LastModifiedDate &gt; X AND LastModifiedDate &lt; Y" sets
        /// startTime from X and endTime from Y. A later bound in the same direction overwrites an
        /// earlier one, and a null filter changes nothing.
        /// </summary>
        private void ParseDateRange(IQueryTable filter, string[] columns) {

            if (filter != null) {

                if (filter is IReportBooleanFilter) {

                    IReportBooleanFilter c = (IReportBooleanFilter)filter;

                    ParseDateRange((IQueryTable)c.i(), columns);

                    switch (c.m()) {
                        case BooleanOperator.And: break;
                        case BooleanOperator.Or:
                            throw new ConfigurationError("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
                    }

                    ParseDateRange((IQueryTable)c.y(), columns);
                } else {
                    IReportFilterItem c = (IReportFilterItem)filter;
                    string columnName = c.O();
                    string op = c.b();

                    bool matchesDateLastModified = false;
                    if (columns != null) {
                        foreach (string sCol in columns) {
                            if (SafeStringUtil.yA(columnName, sCol)) {
                                matchesDateLastModified = true;
                                break;
                            }
                        }
                    }

                    if (matchesDateLastModified && (op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">="))) {
                        string dateMillis = "";
                        string launch;

                        // Failing to read the literal is a ConfigurationError, but failing to
                        // convert the date only leaves the bound empty.
                        try {
                            launch = c.S().PX().S(null);
                        } catch (Exception ex) {
                            throw new ConfigurationError("", ExceptionFormatter.U(ex));
                        }

                        try {
                            DateFormatter newParam = DateFormatter.m(launch, false, true);
                            dateMillis = newParam.ho("");
                        } catch (Exception) {
                            dateMillis = "";
                        }

                        if (op.Equals("<") || op.Equals("<=")) {
                            endTime = dateMillis;
                        }

                        if (op.Equals(">") || op.Equals(">=")) {
                            startTime = dateMillis;
                        }
                    } else {
                        // Any other column or operator, including "=", rejects the whole query.
                        throw new ConfigurationError("InvalidGetDeletedQuery", "The GetDeleted query should be of the form: GETDELETED FROM TABLE WHERE [last updated column name] > DateTime AND [last updated column name] < DateTime;");
                    }
                }
            }
        }

        public ItemList<int> GetSelectIndexes() {

            EnsureInitialized();
            ItemList<int> indexes = plan.GetColumnIndexes();
            return indexes;
        }

        public OrderByWriter GetFilterInfo() {

            EnsureInitialized();
            // ReportQueryValidator calls WriteOrderItem on this writer to test sort items.
            OrderByWriter writer = plan.GetReferenceBuilder();
            return writer;
        }

        public SelectClauseWriter GetJoinInfo() {
            EnsureInitialized();
            // ReportQueryValidator calls WriteAggregate on this writer to test aggregate columns.
            SelectClauseWriter writer = plan.GetJoinPlanner();
            return writer;
        }

        public GroupByWriter GetOrderInfo() {
            EnsureInitialized();
            // ReportQueryValidator calls WriteGroupExpression on this writer to test grouping.
            GroupByWriter writer = plan.GetChildBuilder();
            return writer;
        }

        //Returns query
        public IQueryObject GetStatement() {

            return statement;
        }

        /// <summary>
        /// Gives the graph's root table once the graph has relationships, the resolved table name
        /// otherwise, and statement.b() for PrZ statements.
        /// </summary>
        public string GetObjectNameValue() {

            EnsureInitialized();
            string sObjectName = objectName;
            return sObjectName;
        }

        /// <summary>
        /// Unlike GetObjectNameValue, this reads the plan, so it needs a DescribeProvider
        /// statement.
        /// </summary>
        public string GetTableName() {

            EnsureInitialized();
            string sTableName = plan.GetConceptualName();
            return sTableName;
        }

        //Returns statement parameters
        public ItemList<object> GetScopeObjects() {

            EnsureInitialized();
            ItemList<object> scopeObjects = parameters;
            return scopeObjects;
        }
    }
}
