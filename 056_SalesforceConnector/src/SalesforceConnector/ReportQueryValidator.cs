/*
 * Checks, part by part, whether the connector's query writers can express each piece of a parsed
 * query; the PGX overrides each return a bool per part. Initialize must run first: it stores the
 * expression, creates a QueryStatementWrapper in validation mode, reads the display-name settings,
 * flags OrderItemsRest and computes canPushAll. Most visitors then return false at once for
 * OrderItemsRest. Otherwise they ask one of the wrapper's plan writers to write into a scratch
 * builder and accept when text comes out, treating a ConfigurationError as a refusal. Nodes found
 * in the wrapper's scope objects are handed to p with a PuS clause kind after b(PuZ.Partial).
 */
using System;

namespace SalesforceConnector {
    internal class ReportQueryValidator : PGX {

        /// <summary>
        /// Created in Initialize with forValidation true. Its lazily built plan supplies the
        /// writers used to test each clause.
        /// </summary>
        private QueryStatementWrapper queryWrapper;
        private IOffsetExpression query;

        /// <summary>
        /// For a ColumnRef, this returns false when an aggregate is not allowed, when the object's
        /// metadata has a column whose Q() is "ReportFilter", or when a ConfigurationError is
        /// thrown, for example by WriteAggregate. PSt fields are refused outright, and every other
        /// case is left to the base class.
        /// </summary>
        protected internal override bool AcceptRow(FieldDescriptor field) {

            if (isOrderItemsRest) {
                return false;
            }

            try {
                if (field is ColumnRef) {
                    string sObjectName = ColumnResolver.FindOwner(query.PN(), null).U();
                    ColumnListBuilder mObjectMetadata = MetadataHelper.Xe(G, sObjectName);
                    // Objects matched by SafeStringUtil.z against "__b", or listed in eventObjects
                    // under their resolved name, refuse any aggregate function below.
                    bool filterableCheckStatus = SafeStringUtil.z(((IQueryObject)query).b(), "__b", false);
                    if (!filterableCheckStatus) {
                        foreach (string sName in eventObjects) {
                            if (SafeStringUtil.yA(sName, SalesforceCommand.ResolveConceptualName(useDisplayNames, G, sObjectName))) {
                                filterableCheckStatus = true;
                            }
                        }
                    }

                    if (IsAggregateFunction(field.j())) {

                        if (filterableCheckStatus) {
                            return false;
                        } else if (((ColumnRef)field).n().U() == 1) {
                            IReportFilterNode exprColumn = ((ColumnRef)field).n().E(0);
                            if (exprColumn is EntityFieldDescriptor && !(exprColumn is CountStarField)) {
                                mObjectMetadata = MetadataHelper.Xe(G, ((EntityFieldDescriptor)exprColumn).p());
                                bool isCountOfId = SalesforceCommand.IsIdField(mObjectMetadata.E(((EntityFieldDescriptor)exprColumn).j())) && SafeStringUtil.yA(field.j(), "COUNT");
                                if (!(isCountOfId
                                    || SafeStringUtil.yH(mObjectMetadata.E(((EntityFieldDescriptor)exprColumn).j()).FM("aggregatable"), true))) {
                                    return false;
                                }
                            }
                        }
                    }

                    ColumnDescriptor[] attributes = mObjectMetadata.XY();
                    for (int i = 0; i < attributes.Length; i++) {
                        if (SafeStringUtil.yA(attributes[i].Q(), "ReportFilter")) {
                            return false;
                        }
                    }

                    queryWrapper.GetJoinInfo().WriteAggregate(query, (ColumnRef)field, new QueryTextBuilder(), true);
                } else {
                    if (field is PSt) {
                        return false;
                    }
                }
                return base.AcceptRow(field);
            } catch (ConfigurationError) {
                return false;
            }

        }

        /// <summary>
        /// Only these five names count as aggregates; any other function skips the aggregate checks
        /// in AcceptRow.
        /// </summary>
        private bool IsAggregateFunction(string name) {
            bool bResult = SafeStringUtil.yA(name, "MAX") || SafeStringUtil.yA(name, "MIN") || SafeStringUtil.yA(name, "AVG") || SafeStringUtil.yA(name, "SUM") || SafeStringUtil.yA(name, "COUNT");
            return bResult;
        }

        /// <summary>
        /// Builds the wrapper plan, copies its join flag into hasAggregates and passes each
        /// RelatedEntity scope object to p as a join. A ConfigurationError from any step records
        /// scopeProcessed as false, and CanSkipNode reads that flag.
        /// </summary>
        protected internal override bool ProcessScopeObjects(RelatedEntity entity) {

            if (isOrderItemsRest) {
                return false;
            }

            try {
                queryWrapper.Refresh();
                hasAggregates = queryWrapper.HasAggregates();

                using (ItemCursor<object> cursor = queryWrapper.GetScopeObjects().S()) {
                    while (cursor.MoveNext()) {
                        object o = cursor.Current;
                        if (o is RelatedEntity) {
                            b(PuZ.Partial);
                            p(o, PuS.Join);
                        }
                    }
                }

                queryWrapper.GetCachedName();

                return scopeProcessed = true;
            } catch (ConfigurationError) {
                return scopeProcessed = false;
            }
        }

        protected internal override bool VisitSubquery(EntityDefinition entity) {

            // Entities where c() or z() holds and t() is not null pass v() to p as a join before
            // the base class decides.
            if ((entity.c() || entity.z()) && entity.t() != null) {
                p(entity.v(), PuS.Join);
                b(PuZ.Partial);
            }

            return base.VisitSubquery(entity);
        }

        /// <summary>
        /// Accepts a sort item only when WriteOrderItem writes text for it; any exception counts as
        /// a refusal.
        /// </summary>
        protected internal override bool VisitFieldFilter(IReportSortItem item) {

            if (isOrderItemsRest) {
                return false;
            }

            QueryTextBuilder sbWhere = new QueryTextBuilder();
            string sTableName = ColumnResolver.FindOwner(query.PN(), null).U();
            try {
                queryWrapper.GetFilterInfo().WriteOrderItem(item, sbWhere, sTableName);
            } catch (Exception) {
                return false;
            }
            return sbWhere.p() > 0;
        }

        /// <summary>
        /// Server-side grouping is tried only when canPushAll holds and the ServerSideAggregation
        /// setting, given to yH with true, holds. A tooling object returns false immediately,
        /// before any push-down. When grouping yields no text or throws a ConfigurationError, the
        /// node's scope objects are pushed as aggregate parts and false is returned.
        /// </summary>
        protected internal override bool VisitAggregate(IReportFilterNode node) {

            if (isOrderItemsRest) {
                return false;
            }

            bool lFlag = false;
            try {
                if (canPushAll && SafeStringUtil.yH(G.sG("ServerSideAggregation"), true)) {
                    if (IsToolingObject()) {
                        return false;
                    }

                    QueryTextBuilder lClause = new QueryTextBuilder();
                    AggregateMetadata lConfig = G.Tk(query);

                    queryWrapper.GetOrderInfo().WriteGroupExpression(lClause, node, lConfig);
                    lFlag = lClause.p() > 0;
                }
            } catch (ConfigurationError) {
                lFlag = false;
            }

            if (!lFlag) {
                try {
                    PushDownNode(node, PuS.Aggregate);
                } catch (Exception) {
                    return false;
                }
            }
            return lFlag;
        }

        /// <summary>
        /// With no PZ entries, the table is passed to p as an order-by part and refused. Otherwise
        /// GetAlias builds the plan, the scope objects under R() are pushed, and the result is
        /// true. A ConfigurationError falls back to the refusal path.
        /// </summary>
        protected internal override bool VisitOrderBy(IQueryTable table) {

            if (isOrderItemsRest) {
                return false;
            }

            try {
                if (query.PZ() == null || query.PZ().U() == 0) {
                    p(table, PuS.OrderBy);
                    return false;
                }

                queryWrapper.GetAlias();
                PushDownNode(((DescribeProvider)query).R(), PuS.OrderBy);
                return true;
            } catch (ConfigurationError) {
                p(table, PuS.OrderBy);
                return false;
            }
        }

        /// <summary>
        /// The WHERE check runs once. finally sets whereVisited even on an early return, so later
        /// calls with any node get whereResult; an early tooling refusal leaves it false.
        /// </summary>
        protected internal override bool VisitProjection(IReportFilterNode node) {

            if (isOrderItemsRest) {
                try {
                    return IsOrderIdFilter(node, false);
                } catch (ConfigurationError) {
                    return false;
                }
            }

            if (!whereVisited) {
                try {

                    if (!(node is IReportFilterItem)) {
                        try {
                            if (IsToolingObject()) {
                                return false;
                            }
                        } catch (Exception) {
                            return false;
                        }
                    }

                    queryWrapper.GetDisplayName();
                    PushDownNode(query.Ph(), PuS.Where);
                    return whereResult = true;
                } catch (Exception) {
                    return whereResult = false;
                } finally {
                    whereVisited = true;
                }
            }

            return whereResult;
        }

        /// <summary>
        /// Recurses through boolean nodes, NOT nodes and both sides of comparisons. A node found in
        /// the wrapper's scope objects is passed to p with the clause kind, and the recursion does
        /// not descend below it.
        /// </summary>
        private void PushDownNode(IReportFilterNode node, PuS clause) {
            if (node != null) {
                if (queryWrapper.GetScopeObjects().Contains(node)) {
                    b(PuZ.Partial);
                    p(node, clause);
                } else if (node is IReportBooleanFilter) {
                    PushDownNode(((IReportBooleanFilter)node).i(), clause);
                    PushDownNode(((IReportBooleanFilter)node).y(), clause);
                } else if (node is NotCriterion) {
                    PushDownNode(((NotCriterion)node).O(), clause);
                } else if (node is IReportFilterItem) {
                    PushDownNode(((IReportFilterItem)node).t(), clause);
                    PushDownNode(((IReportFilterItem)node).S(), clause);
                }
            }
        }

        /// <summary>
        /// True only when every leaf, joined by And, is a non-negated OrderId comparison using
        /// Equal. An Or node returns false because neither side is checked. For example, "OrderId =
        /// x AND OrderId = y" passes, while "NOT OrderId = x" does not.
        /// </summary>
        private bool IsOrderIdFilter(IReportFilterNode node, bool negated) {
            if (node is IReportBooleanFilter) {
                IReportBooleanFilter filter = (IReportBooleanFilter)node;
                BooleanOperator op = filter.m();
                bool left = false;
                bool right = false;
                if (op == BooleanOperator.And) {
                    left = IsOrderIdFilter(filter.i(), negated);
                    right = IsOrderIdFilter(filter.y(), negated);
                }
                return right && left;
            }

            if (node is NotCriterion) {
                return IsOrderIdFilter(((NotCriterion)node).O(), true);
            }

            IReportFilterItem item = (IReportFilterItem)node;
            ReportFilterOperator filterOp = item.L();
            FieldPair leftField = new FieldPair();
            FieldPair rightField = new FieldPair();
            ColumnListBuilder metadata = MetadataHelper.Xe(G, ((IQueryObject)query).b());
            if (MetadataHelper.X(item, leftField, rightField, metadata, filterOp, null)) {
                return SafeStringUtil.yA(leftField.XX(), "OrderId") && filterOp == ReportFilterOperator.Equal && !negated;
            }
            return false;
        }

        private bool IsToolingObject() {
            // Only applies when usetoolingapi holds; the resolved object name is compared against
            // toolingObjects. Resolution can throw, which callers catch.
            if (SafeStringUtil.yH(G.sG("usetoolingapi"), false)) {
                foreach (string s in toolingObjects) {
                    if (SafeStringUtil.yA(s, SalesforceCommand.ResolveConceptualName(useDisplayNames, G, ((IQueryObject)query).b()))) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// These fields are set before base.Initialize is called, so anything it triggers already
        /// sees the wrapper, the flags and canPushAll.
        /// </summary>
        protected internal override PGd Initialize(IOffsetExpression expression) {

            query = expression;
            queryWrapper = new QueryStatementWrapper(G, expression, true);

            useDisplayNames = ((ConfigProvider)G).Yh("StripCustomSuffix", false) || ((ConfigProvider)G).Yh("UseDisplayNames", false);

            string sOperation = ((IQueryObject)query).b().ToLower();
            isOrderItemsRest = SafeStringUtil.yA(sOperation, "OrderItemsRest");
            canPushAll = CanPushDownAll(expression);
            PGd result = base.Initialize(expression);
            return result;
        }

        /// <summary>
        /// Refuses for OrderItemsRest and tooling objects. Otherwise a node may be skipped unless
        /// scope processing succeeded and the statement had joins: with scopeProcessed true and
        /// hasAggregates true this returns false.
        /// </summary>
        protected internal override bool CanSkipNode(IReportFilterNode node) {

            if (isOrderItemsRest) {
                return false;
            }

            try {
                if (IsToolingObject()) {
                    return false;
                }
            } catch (Exception) {
                return false;
            }

            return !scopeProcessed || !hasAggregates;
        }

        protected internal override bool ShouldSkipNode(IReportFilterNode node) {
            bool bResult = this.CanSkipNode(node);
            return bResult;
        }

        /// <summary>
        /// Requires PZ entries, no COUNT(*) among the selected entity fields, every selected entity
        /// field also present in PZ under a lowered "table.column" key, and at most 100 select
        /// entries. For example, a selected Name with Name in PZ under the same owner gives the key
        /// "&lt;n()&gt;.name" in both loops.
        /// </summary>
        private bool CanPushDownAll(IOffsetExpression expression) {
            if (expression.PZ() == null || expression.PZ().U() == 0) {
                return false;
            }

            // With no Po entries, every column is keyed under the PN() table; otherwise each
            // column uses its own PC() owner.
            EntityDefinition table = expression.Po().U() == 0 ? expression.PN() : null;

            ConnectorTypeMap<string, object> columns = new ConnectorTypeMap<string, object>();
            using (ItemEnumerator<IReportFilterNode> groupColumns = expression.PZ().n()) {
                while (groupColumns.MoveNext()) {
                    IReportFilterNode node = groupColumns.Current;
                    if (node is EntityFieldDescriptor) {
                        EntityFieldDescriptor c = (EntityFieldDescriptor)node;
                        string g = table != null ? table.n() : c.PC().n();
                        columns.hA(g + "." + c.j().ToLower(), "");
                    }
                }
            }

            using (ItemEnumerator<FieldDescriptor> selectColumns = expression.PB().n()) {
                while (selectColumns.MoveNext()) {
                    FieldDescriptor node = selectColumns.Current;
                    if (node is EntityFieldDescriptor) {
                        string g = table != null ? table.n() : node.PC().n();
                        if (node is CountStarField || !columns.ContainsKey(g + "." + node.j().ToLower())) {
                            return false;
                        }
                    }
                }
            }

            return expression.PB().U() <= 100;
        }

        /// <summary>
        /// Classifies a column after optional display-name resolution; resolution errors keep the
        /// given names. Id columns of EntityDefinition, CustomField or GlobalValueSet and the
        /// tablename column of polymorphiccolumnsrelationships are Unsupported. Any other id column
        /// is Limited with 750, and everything else is None. The first two kinds also call
        /// b(PuZ.Partial). Names are matched with ColumnPathHelper.TD.
        /// </summary>
        protected internal override object ResolveFieldKind(string tableName, string columnName) {

            if (this.useDisplayNames) {
                try {
                    string sName = SalesforceCommand.ResolveConceptualName(true, G, tableName);
                    string sColumn = SalesforceCommand.ResolveInternalName(true, G, tableName, columnName);
                    tableName = sName;
                    columnName = sColumn;
                } catch (ConfigurationError) {
                }
            }

            if ((ColumnPathHelper.TD(tableName, "EntityDefinition") || ColumnPathHelper.TD(tableName, "CustomField") || ColumnPathHelper.TD(tableName, "GlobalValueSet")) && ColumnPathHelper.TD(columnName, "id")) {
                b(PuZ.Partial);
                return new GJq(GJq.de.Unsupported, -1);
            } else if (ColumnPathHelper.TD(columnName, "id")) {
                b(PuZ.Partial);
                return new GJq(GJq.de.Limited, 750);
            } else if (ColumnPathHelper.TD(tableName, "polymorphiccolumnsrelationships") && ColumnPathHelper.TD(columnName, "tablename")) {
                b(PuZ.Partial);
                return new GJq(GJq.de.Unsupported, -1);
            }

            return new GJq(GJq.de.None, -1);
        }

        /// <summary>
        /// whereResult holds the cached VisitProjection answer once whereVisited is true.
        /// </summary>
        private bool whereVisited = false;
        private bool whereResult = false;
        /// <summary>
        /// Set by ProcessScopeObjects and read by CanSkipNode together with hasAggregates.
        /// </summary>
        private bool scopeProcessed = false;
        private bool hasAggregates = false;
        /// <summary>
        /// Replaced in Initialize by CanPushDownAll, so its initial true is never used after setup.
        /// </summary>
        private bool canPushAll = true;
        private bool isOrderItemsRest = false;
        private bool useDisplayNames = false;
        /// <summary>
        /// Objects for which AcceptRow refuses any aggregate function.
        /// </summary>
        private readonly string[] eventObjects = new string[] { "ApiEvent", "BulkApiResultEventStore", "IdentityProviderEventStore", "IdentityVerificationEvent", "LightningUriEvent", "ListViewEvent", "LoginAsEvent", "LoginEvent", "LogoutEvent", "PermissionSetEventStore", "RecordActionHistory", "ReportEvent", "UriEvent" };
        /// <summary>
        /// Tooling objects when usetoolingapi holds: they refuse aggregation, non-comparison WHERE
        /// nodes and node skipping.
        /// </summary>
        private readonly string[] toolingObjects = new string[] { "CompactLayoutInfo", "CompactLayoutItemInfo", "DataType", "EntityDefinition", "EntityLimit", "EntityParticle", "FieldDefinition", "Publisher", "RelationshipDomain", "RelationshipInfo", "SearchLayout", "ServiceFieldDataType", "StandardAction", "TimeSheetTemplate", "UserEntityAccess", "UserFieldAccess" };

        public ReportQueryValidator() {
        }
    }
}
