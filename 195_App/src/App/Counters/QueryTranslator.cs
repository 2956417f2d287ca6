/*
 * Checks a parsed query source against table-family rules and records errors instead of throwing.
 * ValidateQuery runs three passes in order. FindFamily picks the family root from the first
 * eligible regular table. CheckTables walks the source, its tables, joins and nested tables,
 * collecting familyTables and joinedTables and stopping at the first failure. CheckConditions then
 * requires every family table to appear in an accepted join when there is more than one.
 * enhancedSqlMode only selects which join check runs, and the getters expose the results, which
 * AliasBuilder reads after validation.
 */
using System;

namespace App.Counters {
    internal class QueryTranslator {
        private SchemaRegistry registry;
        /// <summary>
        /// Both join checks look these up by lower-cased S() first and lower-cased H() second.
        /// </summary>
        private KeyIndex<string, ColumnInfo2> columnInfos;
        private SchemaSource query;
        /// <summary>
        /// Filled only by CheckTable; each S()/H() pair is listed once.
        /// </summary>
        private ItemList<TableReference> familyTables;
        /// <summary>
        /// Used as a set: keys are the lower-cased S() of tables in an accepted join, values are
        /// empty, and CheckConditions reads it.
        /// </summary>
        private KeyIndex<string, string> joinedTables;
        /// <summary>
        /// Holds the source object of each error, not its text; only the first message survives, in
        /// firstError.
        /// </summary>
        private ItemList<object> errorSources;
        private string firstError;
        private bool inFamily;
        private bool hasOrphanTable;
        private bool enhancedSqlMode;
        private string familyRoot;
        /// <summary>
        /// Set by CheckTable when NameMatcher.k matches a table against its full name, and null
        /// otherwise.
        /// </summary>
        private string rootAlias;

        public QueryTranslator(KeyIndex<string, ColumnInfo2> columnInfos, SchemaRegistry registry, SchemaSource query) {
            this.columnInfos = columnInfos;
            this.registry = registry;
            this.query = query;
            this.familyTables = new ItemList<TableReference>();
            this.joinedTables = new KeyIndex<string, string>();
            this.errorSources = new ItemList<object>();
            this.firstError = null;
            this.inFamily = false;
            this.familyRoot = null;
            this.rootAlias = null;
        }

        public void SetEnhancedSqlMode(bool enabled) {
            this.enhancedSqlMode = enabled;
        }

        public string GetFirstError() {
            return this.firstError;
        }

        public ItemList<object> GetMessages() {
            return this.errorSources;
        }

        /// <summary>
        /// Every error adds its source, but firstError keeps only the first message. Later messages
        /// are lost, and GetMessages returns sources rather than text.
        /// </summary>
        private void AddError(string message, object source) {
            if (this.firstError == null) {
                this.firstError = message;
            }
            this.errorSources.Add(source);
        }

        /// <summary>
        /// Must run before GetFamilyTables, GetAliasRoot or the join data are used. Errors from
        /// FindFamily do not stop it; only a missing family or a failed CheckTables does.
        /// </summary>
        public void ValidateQuery() {
            this.FindFamily(this.query);
            // Without a family root, none of the later checks apply.
            if (!this.inFamily) {
                return;
            }
            if (!this.CheckTables(this.query)) {
                return;
            }
            this.CheckConditions();
        }

        public bool IsInFamily() {
            return this.inFamily;
        }

        public string GetAliasRoot() {
            // Falls back to familyRoot plus '$root', so a root 'Orders' gives 'Orders$root'. If
            // familyRoot is still null, C# concatenation gives just '$root'.
            if (this.rootAlias == null) {
                return this.familyRoot + ("$root");
            }
            return this.rootAlias;
        }

        public string GetFamilyRoot() {
            return this.familyRoot;
        }

        public bool BelongsToFamily(TableReference table) {
            if (!this.inFamily) {
                return false;
            }
            return KeywordValidator.tw(table.S(), this.familyRoot);
        }

        public ItemList<TableReference> GetFamilyTables() {
            return this.familyTables;
        }

        public bool HasOrphanTable() {
            return this.hasOrphanTable;
        }

        private bool IsRegularTable(TableReference table) {
            // A table is regular when neither TempTableRules.H nor TempTableRules.g holds for its
            // S(). Other tables count as orphans in InspectTable and skip the family checks in
            // CheckTable.
            return !TempTableRules.H(table.S()) && !TempTableRules.g(table.S());
        }

        private void FindFamily(SchemaSource source) {
            // When C() is non-null with m() above zero, the source is rejected before any table is
            // inspected. inFamily then stays false and ValidateQuery ends right after.
            if (source.C() != null && source.C().m() > 0) {
                this.AddError(("WITH clause is not supported without enhanced SQL mode"), source.C());
                return;
            }
            ColumnCollection<JoinClause> joins = null;
            ColumnCollection<TableReference> tables = null;
            var fromClause = source as FromClause;
            if (fromClause != null) {
                joins = fromClause.QJ();
                var fromTables = source as FromTableQuery;
                if (fromTables != null) {
                    tables = fromTables.y();
                }
            }
            // cR() is inspected first, then the listed tables, then each join's j(). The first
            // eligible table in that order becomes the family root.
            if (source.cR() != null) {
                this.InspectTable(source.cR());
            }
            if (tables != null) {
                using (var cursor = tables.D()) {
                    while (cursor.MoveNext()) {
                        this.InspectTable(cursor.Current);
                    }
                }
            }
            if (joins != null) {
                using (var cursor = joins.D()) {
                    while (cursor.MoveNext()) {
                        var join = cursor.Current;
                        if (join.j() != null) {
                            this.InspectTable(join.j());
                        }
                    }
                }
            }
        }

        private void InspectTable(TableReference table) {
            // Tables with a non-null y() are skipped entirely; they neither root a family nor
            // count as orphans.
            if (table.y() != null) {
                return;
            }
            bool isNestedMarker = false;
            // A nested B() is reported but still inspected recursively, so its tables can root the
            // family. If the outer S() starts with 'mj123456790', the outer table itself is kept
            // from becoming root.
            if (table.B() != null) {
                this.AddError(("Nested joins are not supported without enhanced SQL mode"), table);
                if (table.S().StartsWith(("mj123456790"))) {
                    isNestedMarker = true;
                }
                this.InspectTable(table.B());
            }
            // A non-null r() is reported and ends the inspection, so such a table neither roots a
            // family nor marks an orphan.
            if (table.r() != null) {
                this.AddError(("Table valued functions are not supported"), table);
                return;
            }
            if (table.W() != null) {
                var joined = table.W().j();
                if (joined != null) {
                    this.InspectTable(joined);
                }
            }
            if (this.IsRegularTable(table)) {
                if (!isNestedMarker) {
                    var flavor = this.registry.GetFlavorField(table.S());
                    // Only the first regular table whose flavor fails KeywordValidator.ji sets the
                    // root. Once inFamily is true, later tables leave familyRoot alone.
                    if (!(KeywordValidator.ji(flavor) || this.inFamily)) {
                        this.inFamily = true;
                        this.familyRoot = this.registry.GetFullTableName(table.S());
                    }
                }
            } else {
                // Non-regular tables only set hasOrphanTable; they never stop validation.
                this.hasOrphanTable = true;
            }
        }

        /// <summary>
        /// Returns false only when the criteria cannot be checked (not an EqualityCriteria, or
        /// either side not a ColumnBinding) or the chosen key check fails. A non-INNER join or a
        /// non-equal operator is recorded, but checking continues.
        /// </summary>
        private bool CheckJoin(JoinClause join) {
            if (join.p() != JoinKind.Inner) {
                this.AddError(("Non-INNER joins on child tables are not supported without enhanced SQL mode"), join);
            }
            var criteria = join.E() as EqualityCriteria;
            if (criteria == null) {
                this.AddError(("Complex criteria on child table joins are not supported without enhanced SQL mode"), join);
                return false;
            }
            if (criteria.m() != ComparisonOperator.Equal) {
                this.AddError(("Non-equals comparisons in child table joins are not supported without enhanced SQL mode"), join);
            }
            var left = criteria.k() as ColumnBinding;
            if (left == null) {
                this.AddError(("Complex criteria on child table joins are not supported without enhanced SQL mode"), join);
                return false;
            }
            var right = criteria.o() as ColumnBinding;
            if (right == null) {
                this.AddError(("Complex criteria on child table joins are not supported without enhanced SQL mode"), join);
                return false;
            }
            // Enhanced mode checks a parent-child link; otherwise both sides must be key columns.
            if (this.enhancedSqlMode) {
                return this.CheckParentChildJoin(left, right, join);
            }
            return this.CheckKeyJoin(left, right, join);
        }

        /// <summary>
        /// Accepts a join between a parent and its child, on the parent's key column and the
        /// child's parent reference. The parent is the side whose flavor is contained in the
        /// other's, so flavors 'p' and 'p.c' make the 'p' side the parent. When the flavors are
        /// equal, the second binding is taken as parent.
        /// </summary>
        private bool CheckParentChildJoin(ColumnBinding first, ColumnBinding second, JoinClause join) {
            var firstTable = this.ResolveTable(first.cf());
            var secondTable = this.ResolveTable(second.cf());
            string firstFlavor;
            string secondFlavor;
            try {
                firstFlavor = this.registry.GetFlavorField(firstTable.S());
                secondFlavor = this.registry.GetFlavorField(secondTable.S());
            }
            catch (ComparisonException) {
                this.AddError(("Cannot resolve joined constituent to source table"), join);
                return false;
            }
            ColumnBinding parentColumn;
            ColumnBinding childColumn;
            TableReference parentTable;
            TableReference childTable;
            if (firstFlavor.Contains(secondFlavor)) {
                parentTable = secondTable;
                parentColumn = second;
                childTable = firstTable;
                childColumn = first;
            } else if (secondFlavor.Contains(firstFlavor)) {
                parentTable = firstTable;
                parentColumn = first;
                childTable = secondTable;
                childColumn = second;
            } else {
                this.AddError(("Cannot determine relationship between tables"), join);
                return false;
            }
            // Containment alone is not enough: the child's GetQualifiedName must also match the
            // parent's S() under KeywordValidator.tw.
            var expectedParent = this.registry.GetQualifiedName(childTable.S());
            if (!KeywordValidator.tw(expectedParent, parentTable.S())) {
                this.AddError(("Expected parent table different than actual table"), join);
                return false;
            }
            // Column info is looked up by lower-cased S(), then lower-cased H(). Either side
            // missing, or having an N() of 0, fails the join.
            var parentInfo = this.columnInfos.r(parentTable.S().ToLower());
            if (parentInfo == null) {
                parentInfo = this.columnInfos.r(parentTable.H().ToLower());
            }
            var childInfo = this.columnInfos.r(childTable.S().ToLower());
            if (childInfo == null) {
                childInfo = this.columnInfos.r(childTable.H().ToLower());
            }
            if (!(parentInfo != null && parentInfo.N() != 0 && childInfo != null && childInfo.N() != 0)) {
                this.AddError(("Cannot perform subquery child table join without enhanced SQL mode"), join);
                return false;
            }
            var parentKey = parentInfo.F(parentColumn.y());
            var childReference = childInfo.F(childColumn.y());
            // The parent side must pass CouchbaseContext.IsKeyColumn and the child side
            // IsParentReference; the roles come from the flavor test above.
            if (!(CouchbaseContext.IsKeyColumn(parentKey) && CouchbaseContext.IsParentReference(childReference))) {
                this.AddError(("Child joins that are not on keys are not supported without enhanced SQL mode"), join);
                return false;
            }
            // Only accepted joins mark their tables in joinedTables, which CheckConditions needs
            // later.
            this.joinedTables.g(parentTable.S().ToLower(), "");
            this.joinedTables.g(childTable.S().ToLower(), "");
            return true;
        }

        /// <summary>
        /// Both columns must be key columns per CouchbaseContext, and neither resolved table may
        /// have a non-null y(). Which side is the parent does not matter here.
        /// </summary>
        private bool CheckKeyJoin(ColumnBinding first, ColumnBinding second, JoinClause join) {
            var firstTable = this.ResolveTable(first.cf());
            var secondTable = this.ResolveTable(second.cf());
            var firstInfo = this.columnInfos.r(firstTable.S().ToLower());
            if (firstInfo == null) {
                firstInfo = this.columnInfos.r(firstTable.H().ToLower());
            }
            var secondInfo = this.columnInfos.r(secondTable.S().ToLower());
            if (secondInfo == null) {
                secondInfo = this.columnInfos.r(secondTable.H().ToLower());
            }
            if (!(firstInfo != null && firstInfo.N() != 0 && firstTable.y() == null && secondInfo != null && secondInfo.N() != 0 && secondTable.y() == null)) {
                this.AddError(("Cannot perform subquery child table join without enhanced SQL mode"), join);
                return false;
            }
            var firstColumn = firstInfo.F(first.y());
            var secondColumn = secondInfo.F(second.y());
            if (!(CouchbaseContext.IsKeyColumn(firstColumn) && CouchbaseContext.IsKeyColumn(secondColumn))) {
                this.AddError(("Child joins that are not on keys are not supported without enhanced SQL mode"), join);
                return false;
            }
            this.joinedTables.g(firstTable.S().ToLower(), "");
            this.joinedTables.g(secondTable.S().ToLower(), "");
            return true;
        }

        /// <summary>
        /// Walks the same parts as FindFamily but stops at the first failure. Each join is checked
        /// before its j() table, so a failing join leaves that table out of familyTables.
        /// </summary>
        private bool CheckTables(SchemaSource source) {
            ColumnCollection<JoinClause> joins = null;
            ColumnCollection<TableReference> tables = null;
            var fromClause = source as FromClause;
            if (fromClause != null) {
                joins = fromClause.QJ();
                var fromTables = source as FromTableQuery;
                if (fromTables != null) {
                    tables = fromTables.y();
                }
            }
            if (source.cR() != null) {
                if (!this.CheckTable(source.cR(), source)) {
                    return false;
                }
            }
            if (tables != null) {
                using (var cursor = tables.D()) {
                    while (cursor.MoveNext()) {
                        if (!this.CheckTable(cursor.Current, source)) {
                            return false;
                        }
                    }
                }
            }
            if (joins != null) {
                using (var cursor = joins.D()) {
                    while (cursor.MoveNext()) {
                        var join = cursor.Current;
                        if (!this.CheckJoin(join)) {
                            return false;
                        }
                        if (join.j() != null) {
                            if (!this.CheckTable(join.j(), join)) {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// For a regular table, this enforces a single family, records rootAlias, rejects the same
        /// S() under two different H() values and lists each S()/H() pair once. It then recurses
        /// into B() and W(), passing the table or join as the error source. Non-regular tables go
        /// straight to the recursion.
        /// </summary>
        private bool CheckTable(TableReference table, object source) {
            if (this.IsRegularTable(table)) {
                var fullName = this.registry.GetFullTableName(table.S());
                if (!KeywordValidator.tw(fullName, this.familyRoot)) {
                    this.AddError(("Cannot select tables from multiple families without enhanced SQL mode"), source);
                    return false;
                }
                // This table's H() becomes rootAlias, which GetAliasRoot prefers over familyRoot
                // plus '$root'; a later match overwrites an earlier one.
                if (NameMatcher.k(fullName, table.S())) {
                    this.rootAlias = table.H();
                }
                bool alreadyListed = false;
                using (var iterator = this.familyTables.GetIterator()) {
                    while (iterator.MoveNext()) {
                        var listed = iterator.Current;
                        var sameName = KeywordValidator.tw(listed.S(), table.S());
                        var sameAlias = KeywordValidator.tw(listed.H(), table.H());
                        // Same S() with different H() fails at once. Same S() with same H() is the
                        // same reference seen again and is not listed twice.
                        if (sameName && !sameAlias) {
                            this.AddError(("Cannot query same child table multiple times without enhanced SQL mode"), source);
                            return false;
                        }
                        if (sameName && sameAlias) {
                            alreadyListed = true;
                        }
                    }
                }
                if (!alreadyListed) {
                    this.familyTables.Add(table);
                }
            }
            if (table.B() != null) {
                if (!this.CheckTable(table.B(), table)) {
                    return false;
                }
            }
            if (table.W() != null) {
                var join = table.W();
                if (!this.CheckJoin(table.W())) {
                    return false;
                }
                if (join.j() != null) {
                    if (!this.CheckTable(join.j(), join)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private void CheckConditions() {
            // A lone family table needs no join. With two or more, the first table missing from
            // joinedTables adds one error and stops the scan.
            if (this.familyTables.GetCount() == 1) {
                return;
            }
            using (var iterator = this.familyTables.GetIterator()) {
                while (iterator.MoveNext()) {
                    var table = iterator.Current;
                    if (!this.joinedTables.ContainsKey(table.S().ToLower())) {
                        this.AddError(("All tables in a family must be a part of at least one condition when not using Enhanced SQL mode"), this.query);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// A null binding table resolves to the query's cR(). Otherwise the query's wz(H()) result
        /// is used, falling back to the given table when that result is null.
        /// </summary>
        private TableReference ResolveTable(TableReference table) {
            if (table == null) {
                return this.query.cR();
            }
            var resolved = this.query.wz(table.H());
            if (resolved == null) {
                return table;
            }
            return resolved;
        }
    }
}
