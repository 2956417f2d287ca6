/*
 * Answers, clause by clause, whether a query on one table can be handled by the CPj builder, and
 * records the parts it cannot handle through base.p and R(hMT.Partial). Ta must run first, because
 * it stores the statement, builds queryBuilder and sets flags the other overrides read. Every
 * later method casts statement and calls queryBuilder. The select, group-by and criteria checks
 * cache their outcome in fields, so repeated calls return the first answer. For the OrderItemsRest
 * table almost everything is rejected, and only criteria made of OrderId equality tests are
 * accepted.
 */
namespace zenrovik {
    internal class CPP : hin {
        private CPj queryBuilder;
        private hLO statement;
        /// <summary>
        /// Rejects hLb items outright. For hPf items it rejects aggregates on non-aggregatable
        /// tables, aggregates over a single plain column that metadata does not mark aggregatable
        /// (COUNT(Id) excepted), and any table whose metadata has a ReportFilter field. A dM thrown
        /// by the metadata lookup or by queryBuilder.Oh also yields false.
        /// </summary>
        protected internal override bool TP(huu item) {
            if (isOrderItemsRest) {
                return false;
            }
            try {
                if (item is hPf) {
                    VX metadata = OP.W(bnf, ((haZ)statement).p());
                    // The table counts as non-aggregatable if fb.nr reports "__b" for it or its
                    // name is in eventLogTables. For example, LoginEvent makes every MAX, MIN,
                    // AVG, SUM or COUNT item unsupported.
                    bool nonAggregatable = fb.nr(((haZ)statement).p(), "__b", false);
                    if (!nonAggregatable) {
                        for (int index = 0; index < eventLogTables.Length; index++) {
                            if (fb.he(eventLogTables[index], ((haZ)statement).p())) {
                                nonAggregatable = true;
                            }
                        }
                    }
                    if (IsAggregateFunction(item.C())) {
                        if (nonAggregatable) {
                            return false;
                        }
                        hPf function = (hPf)item;
                        // Only single-argument calls whose argument is an hPT and not an heL are
                        // checked against column metadata; other argument shapes pass this step.
                        if (function.t().e() == 1) {
                            hua argument = function.t().Y(0);
                            if (argument is hPT && !(argument is heL)) {
                                hPT column = (hPT)argument;
                                // COUNT(Id) is accepted even when Id is not marked aggregatable.
                                bool countOfId = fb.he(column.C(), "Id") && fb.he(item.C(), "COUNT");
                                if (!countOfId && !fb.hk(metadata.s(column.C()).dh("aggregatable"), true)) {
                                    return false;
                                }
                            }
                        }
                    }
                    foreach (hVk field in metadata.p()) {
                        if (fb.he(field.o(), "ReportFilter")) {
                            return false;
                        }
                    }
                    // The XQC results are not kept; only a dM thrown here changes the answer,
                    // through the catch.
                    queryBuilder.Oh(statement, (hPf)item, new XQC(), true);
                } else if (item is hLb) {
                    return false;
                }
                return base.TP(item);
            } catch (dM) {
                return false;
            }
        }
        private bool IsAggregateFunction(string name) {
            bool result = fb.he(name, "MAX") || fb.he(name, "MIN") || fb.he(name, "AVG") || fb.he(name, "SUM") || fb.he(name, "COUNT");
            return result;
        }
        /// <summary>
        /// Supported unless the builder's column list comes out as "*". The outcome is stored in
        /// selectSupported, which Tj reads, and hasComputedColumns records whether the builder
        /// reported v() or x().
        /// </summary>
        protected internal override bool Td(hPe select) {
            if (isOrderItemsRest) {
                return false;
            }
            try {
                queryBuilder.MS(fb.hk(bnf.hy("StripCustomSuffix"), false));
                hik context = (hik)bnf.hE(null);
                string columns = queryBuilder.s(context, (haZ)statement);
                hasComputedColumns = queryBuilder.v() || queryBuilder.x();
                queryBuilder.s();
                if (columns.Equals("*")) {
                    return selectSupported = false;
                }
                // Parts of the select list found in queryBuilder.EE() are marked under Select,
                // then every hPe entry left in EE() is marked too.
                MarkUnsupported(select.e(), hMX.Select);
                using (XbR<object> enumerator = queryBuilder.EE().D()) {
                    while (enumerator.MoveNext()) {
                        object entry = enumerator.Current;
                        if (entry is hPe) {
                            R(hMT.Partial);
                            base.p(entry, hMX.Select);
                        }
                    }
                }
                queryBuilder.W();
                return selectSupported = true;
            } catch (dM) {
                return selectSupported = false;
            }
        }
        /// <summary>
        /// When hg() holds, the table's R() is marked under Select and the query is flagged partial
        /// before the base check runs.
        /// </summary>
        protected internal override bool Tr(hLZ table) {
            if (table.hg()) {
                base.p(table.R(), hMX.Select);
                R(hMT.Partial);
            }
            return base.Tr(table);
        }
        /// <summary>
        /// Join metadata is loaded into the builder only on the first join. Any exception is
        /// swallowed, and the join counts as supported only if the builder added at least one
        /// result.
        /// </summary>
        protected internal override bool TL(hLT join) {
            if (isOrderItemsRest) {
                return false;
            }
            XQC results = new XQC();
            try {
                if (!joinMetadataLoaded) {
                    VX metadata = OP.W(bnf, ((haZ)statement).p());
                    queryBuilder.My(metadata);
                    joinMetadataLoaded = true;
                }
                queryBuilder.b(join, results, ((haZ)statement).p());
            } catch (System.Exception) {
            }
            return results.R() > 0;
        }
        protected internal override bool Ty(hua expression) {
            if (isOrderItemsRest) {
                return false;
            }
            bool supported = false;
            try {
                // Server aggregation needs both serverAggregationAllowed, set in Ta, and the
                // ServerSideAggregation option, which defaults to true.
                if (serverAggregationAllowed && fb.hk(bnf.hy("ServerSideAggregation"), true)) {
                    if (!aggregationMetadataLoaded) {
                        if (IsToolingApiTable()) {
                            // This return skips MarkUnsupported, so the expression is not marked.
                            // aggregationMetadataLoaded also stays false, so the check repeats on
                            // the next call.
                            return false;
                        }
                        VX metadata = OP.W(bnf, ((haZ)statement).p());
                        queryBuilder.My(metadata);
                        aggregationMetadataLoaded = true;
                    }
                    XQC results = new XQC();
                    Rg context = bnf.hE(statement);
                    queryBuilder.F(results, expression, context);
                    supported = results.R() > 0;
                }
            } catch (dM) {
                supported = false;
            }
            if (!supported) {
                MarkUnsupported(expression, hMX.Aggregate);
            }
            return supported;
        }
        /// <summary>
        /// Decided once per query. Without a GROUP BY list, the order is marked unsupported and
        /// false is cached; otherwise the builder's Y() runs and the parts of K() listed in EE()
        /// are marked.
        /// </summary>
        protected internal override bool Tf(huR order) {
            if (isOrderItemsRest) {
                return false;
            }
            try {
                if (!groupByChecked) {
                    groupByChecked = true;
                    if (statement.PE() == null || statement.PE().e() == 0) {
                        base.p(order, hMX.GroupBy);
                        return groupBySupported = false;
                    }
                    queryBuilder.Y();
                    MarkUnsupported(((hLn)statement).K(), hMX.GroupBy);
                    return groupBySupported = true;
                }
                return groupBySupported;
            } catch (dM) {
                base.p(order, hMX.GroupBy);
                return groupBySupported = false;
            }
        }
        /// <summary>
        /// For OrderItemsRest only OrderId equality filters pass. For other tables the first call
        /// decides, and later calls return the cached criteriaSupported.
        /// </summary>
        protected internal override bool Tk(hua criteria) {
            if (isOrderItemsRest) {
                try {
                    return IsOrderIdFilter(criteria, false);
                } catch (dM) {
                    return false;
                }
            }
            if (criteriaChecked) {
                return criteriaSupported;
            }
            try {
                // Only non-comparison criteria are refused on tooling tables; a single huV
                // comparison skips this check.
                if (!(criteria is huV)) {
                    try {
                        if (IsToolingApiTable()) {
                            // This return leaves criteriaSupported at false while finally sets
                            // criteriaChecked, so later calls also return false.
                            return false;
                        }
                    } catch (System.Exception) {
                        return false;
                    }
                }
                queryBuilder.D();
                MarkUnsupported(statement.PO(), hMX.Where);
                return criteriaSupported = true;
            } catch (System.Exception) {
                return criteriaSupported = false;
            } finally {
                criteriaChecked = true;
            }
        }
        /// <summary>
        /// Walks hug, hub and huV trees and marks each subexpression found in queryBuilder.EE(). A
        /// matched node is marked whole and its children are not visited; other node types are left
        /// alone.
        /// </summary>
        private void MarkUnsupported(hua expression, hMX clause) {
            if (expression == null) {
                return;
            }
            if (queryBuilder.EE().Contains(expression)) {
                R(hMT.Partial);
                base.p(expression, clause);
            } else if (expression is hug) {
                hug logical = (hug)expression;
                MarkUnsupported(logical.g(), clause);
                MarkUnsupported(logical.t(), clause);
            } else if (expression is hub) {
                MarkUnsupported(((hub)expression).C(), clause);
            } else if (expression is huV) {
                huV comparison = (huV)expression;
                MarkUnsupported(comparison.C(), clause);
                MarkUnsupported(comparison.F(), clause);
            }
        }
        /// <summary>
        /// An And node passes only if both sides pass, and any other hug operator returns false
        /// because left and right stay false. A hub wrapper recurses with negated set, after which
        /// no comparison below it can pass. For example, OrderId = 5 AND OrderId = 6 passes.
        /// </summary>
        private bool IsOrderIdFilter(hua expression, bool negated) {
            if (expression is hug) {
                hug logical = (hug)expression;
                bool left = false;
                bool right = false;
                if (logical.Q() == hPV.And) {
                    left = IsOrderIdFilter(logical.g(), negated);
                    right = IsOrderIdFilter(logical.t(), negated);
                }
                return right && left;
            }
            if (expression is hub) {
                return IsOrderIdFilter(((hub)expression).C(), true);
            }
            huV comparison = (huV)expression;
            hah comparisonOperator = comparison.Y();
            Mj column = new Mj();
            Mj value = new Mj();
            VX metadata = OP.W(bnf, ((haZ)statement).p());
            // OP.x must resolve the comparison into a column, and only a column named OrderId,
            // compared with hah.Equal and not under a hub, passes.
            if (OP.x(comparison, column, value, metadata, comparisonOperator, (string)null)) {
                return fb.he(column.Ta(), "OrderId") && comparisonOperator == hah.Equal && !negated;
            }
            return false;
        }
        private bool IsToolingApiTable() {
            if (fb.hk(bnf.hy("usetoolingapi"), false)) {
                foreach (string table in toolingApiTables) {
                    if (fb.he(table, ((haZ)statement).p())) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Must run before the other overrides. It stores the statement, creates queryBuilder and
        /// derives per-table flags from the lower-cased table name.
        /// </summary>
        protected internal override hiV Ta(hLO select) {
            statement = select;
            queryBuilder = new CPj(bnf, select);
            queryBuilder.dhs = true;
            queryBuilder.Mc(bnf.Xq());
            string table = ((haZ)statement).p().ToLower();
            isOrderItemsRest = fb.he(table, "OrderItemsRest");
            // This flag is set for picklistvalues, tablerelationships and formulas and is passed
            // to the builder through Mz.
            bool metadataTable = "picklistvalues".Equals(table) || "tablerelationships".Equals(table) || "formulas".Equals(table);
            queryBuilder.Mz(metadataTable);
            try {
                aggregateCompoundFields = fb.hk(bnf.hy("AggregateCompoundFields"), false);
                queryBuilder.MG(aggregateCompoundFields);
                // If a dM is thrown before this line, serverAggregationAllowed keeps its default
                // of true.
                serverAggregationAllowed = SelectsOnlyGroupedColumns(select);
            } catch (dM) {
            }
            return base.Ta(select);
        }
        /// <summary>
        /// Returns false for OrderItemsRest and tooling tables. Otherwise it returns true, unless
        /// Td found the select supported and the builder reported computed columns.
        /// </summary>
        protected internal override bool Tj(hua expression) {
            if (isOrderItemsRest) {
                return false;
            }
            try {
                if (IsToolingApiTable()) {
                    return false;
                }
            } catch (System.Exception) {
                return false;
            }
            return !selectSupported || !hasComputedColumns;
        }
        protected internal override bool TM(hua expression) {
            bool result = this.Tj(expression);
            return result;
        }
        /// <summary>
        /// True only when there is a GROUP BY, every hPT in the select list that is not an heL
        /// appears in it by "table.column" key, and the select list has at most 100 items. For
        /// example, GROUP BY Name with select Name gives the same "&lt;table&gt;.name" key on both
        /// sides; adding an ungrouped Phone column returns false.
        /// </summary>
        private bool SelectsOnlyGroupedColumns(hLO select) {
            if (select.PE() == null || select.PE().e() == 0) {
                return false;
            }
            // When PB() is empty, every column is keyed by the single table PV(); otherwise each
            // column's own Pa() table is used.
            hLZ singleTable = select.PB().e() == 0 ? select.PV() : null;
            XTw<string, object> groupedColumns = new XTw<string, object>();
            using (huk<hua> enumerator = select.PE().F()) {
                while (enumerator.MoveNext()) {
                    hua item = enumerator.Current;
                    if (item is hPT) {
                        hPT column = (hPT)item;
                        string tableName = singleTable != null ? singleTable.s() : column.Pa().s();
                        groupedColumns.qS(string.Concat(tableName, ".", column.C().ToLower()), "");
                    }
                }
            }
            using (huk<huu> enumerator = select.Pn().F()) {
                while (enumerator.MoveNext()) {
                    huu item = enumerator.Current;
                    if (item is hPT) {
                        string tableName = singleTable != null ? singleTable.s() : item.Pa().s();
                        if (item is heL || !groupedColumns.ContainsKey(string.Concat(tableName, ".", item.C().ToLower()))) {
                            return false;
                        }
                    }
                }
            }
            return select.Pn().e() <= 100;
        }
        /// <summary>
        /// The CustomField and GlobalValueSet check must come before the generic id check, or those
        /// id columns would get Batch 750. For example, (Account, id) gives Batch with 750,
        /// (CustomField, id) gives Single with -1, and (Account, name) gives None with -1. Every
        /// non-None result also marks the query partial.
        /// </summary>
        protected internal override object hr(string table, string column) {
            if ((XbZ.Q(table, "CustomField") || XbZ.Q(table, "GlobalValueSet")) && XbZ.Q(column, "id")) {
                R(hMT.Partial);
                return new XPP(XPP.GU.Single, -1);
            }
            if (XbZ.Q(column, "id")) {
                R(hMT.Partial);
                return new XPP(XPP.GU.Batch, 750);
            }
            if (XbZ.Q(table, "polymorphiccolumnsrelationships") && XbZ.Q(column, "tablename")) {
                R(hMT.Partial);
                return new XPP(XPP.GU.Single, -1);
            }
            return new XPP(XPP.GU.None, -1);
        }
        /// <summary>
        /// These once-per-query caches and outcomes are shared between the overrides and are set
        /// only at construction, not reset by Ta.
        /// </summary>
        private bool criteriaChecked = false;
        private bool groupByChecked = false;
        private bool aggregationMetadataLoaded = false;
        private bool joinMetadataLoaded = false;
        private bool criteriaSupported = false;
        private bool groupBySupported = false;
        private bool selectSupported = false;
        private bool hasComputedColumns = false;
        private bool aggregateCompoundFields = false;
        /// <summary>
        /// Starts true, so aggregation stays allowed if Ta's option reading fails.
        /// </summary>
        private bool serverAggregationAllowed = true;
        private bool isOrderItemsRest = false;
        /// <summary>
        /// TP refuses aggregate functions on these tables.
        /// </summary>
        private readonly string[] eventLogTables = new string[]{"ApiEvent", "BulkApiResultEventStore", "IdentityProviderEventStore", "IdentityVerificationEvent", "LightningUriEvent", "ListViewEvent", "LoginAsEvent", "LoginEvent", "LogoutEvent", "PermissionSetEventStore", "RecordActionHistory", "ReportEvent", "UriEvent"};
        /// <summary>
        /// When usetoolingapi is set, these tables make Tj and Ty return false and make Tk refuse
        /// non-comparison criteria.
        /// </summary>
        private readonly string[] toolingApiTables = new string[]{"CompactLayoutInfo", "CompactLayoutItemInfo", "DataType", "EntityDefinition", "EntityLimit", "EntityParticle", "FieldDefinition", "Publisher", "RelationshipDomain", "RelationshipInfo", "SearchLayout", "ServiceFieldDataType", "StandardAction", "TimeSheetTemplate", "UserEntityAccess", "UserFieldAccess"};
        public CPP() {
        }
    }
}
